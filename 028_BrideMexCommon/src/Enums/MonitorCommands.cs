namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Values 5 to 7 are unassigned; casting them gives unnamed values.
    /// </summary>
    public enum MonitorCommands
    {
        ATOnError = 0,
        Initialize = 1,
        RecordHistory = 2,
        TradeServerStateChange = 3,
        UpdateAccountList = 4,
        UpdateStrategyDetailRT = 8,
        UpdateStrategyState = 9
    }
}
