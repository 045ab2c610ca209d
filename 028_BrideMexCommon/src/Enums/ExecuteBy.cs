namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Manual has three aliases and AUTO has one. ToString of 0 may return any of Manual's names.
    /// </summary>
    public enum ExecuteBy
    {
        Manual = 0,
        ManualExecute = Manual,
        Excute_MannulAction = Manual,
        USER = Manual,
        AUTO = 1,
        System = AUTO,
        All_Symbol = 2,
        AutoTest = 3,
        Batch = 4,
        ByAutoTradeProgram = 5,
        CommonOneSymbol = 6,
        CommonTotalSymbol = 7,
        Henly = 8,
        OnEntrusted = 9,
        Schedule = 10,
        StrategyOverview = 11,
        Trigger = 12
    }
}
