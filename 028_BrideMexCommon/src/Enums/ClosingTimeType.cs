namespace BrideMex.Common.Enums
{
    /// <summary>
    /// default(ClosingTimeType) is ClosingTime, 0; SettlementTime is 1.
    /// </summary>
    public enum ClosingTimeType
    {
        ClosingTime = 0,
        SettlementTime = 1
    }
}
