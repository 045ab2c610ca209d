namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Normal and SECURITIES share Stock's value, and every FUTURE form shares Futures' value.
    /// </summary>
    public enum TradeAccountType
    {
        None = 0,
        NONE = None,
        Stock = 1,
        SECURITIES = Stock,
        Normal = Stock,
        Futures = 2,
        FUTURES = Futures,
        FUTURE = Futures,
        ATACC_FUTURE = Futures,
        CommissionBroker = 3,
        FuturesBroker = 4,
        Physical = 5,
        XQSIM = 6
    }
}
