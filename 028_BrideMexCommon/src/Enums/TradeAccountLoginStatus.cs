namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Returned by CheckAccountLoginStatus. The ON_ and XSZC_ states are separate values.
    /// </summary>
    public enum TradeAccountLoginStatus
    {
        Unkown = 0,
        OFF = 1,
        ON_LOGIN = 2,
        ON_OPEN_NODE = 3,
        ON_PROCC_LOGIN = 4,
        ON_REJECT = 5,
        XSZC_TRADE_ACCSTATUS_DISABLED = 6,
        XSZC_TRADE_ACCSTATUS_DISCONNECTED = 7,
        XSZC_TRADE_ACCSTATUS_LOGINED = 8,
        XSZC_TRADE_ACCSTATUS_LOGINING = 9,
        XSZC_TRADE_ACCSTATUS_LOGIN_FAILED = 10,
        XSZC_TRADE_ACCSTATUS_LOGOUT = 11
    }
}
