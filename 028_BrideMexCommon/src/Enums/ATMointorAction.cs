namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Values are explicit and run from 0 to 5; default(ATMointorAction) is Handle.
    /// </summary>
    public enum ATMointorAction
    {
        Handle = 0,
        HistoryRecord = 1,
        Stop = 2,
        StopAll = 3,
        StopSymbol = 4,
        StrategyDetail = 5
    }
}
