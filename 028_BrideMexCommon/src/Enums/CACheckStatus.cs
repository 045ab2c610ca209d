namespace BrideMex.Common.Enums
{
    /// <summary>
    /// default(CACheckStatus) is CAIsExpire (0), not Success or UnKnown.
    /// </summary>
    public enum CACheckStatus
    {
        CAIsExpire = 0,
        CAPreExpire = 1,
        CAWillExpire = 2,
        Success = 3,
        TradeInfoNotComplete = 4,
        UnKnown = 5
    }
}
