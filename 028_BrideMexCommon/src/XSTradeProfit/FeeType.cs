namespace BrideMex.Common.XSTradeProfit
{
    /// <summary>
    /// The numbers are explicit, so reordering the members does not change the integer value of any
    /// of them.
    /// </summary>
    public enum FeeType
    {
        Future = 0,
        NoFee = 1,
        PercentFee = 2,
        PriceFee = 3,
        Security = 4
    }
}
