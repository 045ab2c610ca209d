namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Values are explicit; default(BackTestPositionType) is FromCurrentPosition, 0.
    /// </summary>
    public enum BackTestPositionType
    {
        FromCurrentPosition = 0,
        FromFuturesValue = 1
    }
}
