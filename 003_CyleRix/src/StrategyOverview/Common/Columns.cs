namespace CyleRix.StrategyOverview.Common
{
    // Column kinds of the strategy overview list. Each is a marker: its type names the column in
    // the stored column set, and the header object built for it implements it.
    public interface ISelectColumn { }
    public interface IActionColumn { }
    public interface INameColumn { }
    public interface ITotalPositionColumn { }
    public interface ITotalPositionLongColumn { }
    public interface ITotalPositionShortColumn { }
    public interface IFilledPositionColumn { }
    public interface IFilledPositionLongColumn { }
    public interface IFilledPositionShortColumn { }
    public interface ITotalProfitColumn { }
    public interface IExecuteStateColumn { }
    public interface IAccountColumn { }
    public interface ISchedulerInfoColumn { }

    // Cell kinds: the overview view's DataTemplates are keyed by these types (DataType) and the
    // dynamic column behaviour picks a column's cell template by them.
    public interface ISelectCell { }
    public interface IStopCell { }
    public interface INameCell { }
    public interface ITotalProfitCell { }
    public interface IAccountCell { }
    public interface ISchedulerInfoCell { }
    public interface IExecuteStateCell { }
    public interface ITotalPositionCell { }
    public interface ITotalPositionLongCell { }
    public interface ITotalPositionShortCell { }
    public interface IFilledPositionCell { }
    public interface IFilledPositionLongCell { }
    public interface IFilledPositionShortCell { }
}
