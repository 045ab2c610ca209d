namespace BrideMex.Common.Enums
{
    public enum TradeBuySellType
    {
        /// <summary>
        /// Buy is zero, so an unset field reads as Buy rather than as unknown.
        /// </summary>
        Buy = 0,
        BUY = Buy,
        Bid = Buy,
        Sell = 1,
        SELL = Sell,
        Ask = Sell
    }
}
