namespace BrideMex.Common.Enums
{
    public enum TradeProcSOrderActions
    {
        /// <summary>
        /// Buy and Sell have the same values, zero and one, as in TradeBuySellType.
        /// </summary>
        Buy = 0,
        Sell = 1,
        Modify = 2,
        Cancel = 3
    }
}
