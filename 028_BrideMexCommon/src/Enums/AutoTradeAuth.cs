namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Aliases share a value, so ToString may print either name. The default is Authorized, while
    /// None is 9.
    /// </summary>
    public enum AutoTradeAuth
    {
        Authorized = 0,
        AUTHORIZED = Authorized,
        Trial = 1,
        PROBATION = Trial,
        ATAUTH_ALL = 2,
        Adding = 3,
        AutoTradeMediaPlayerTrial = 4,
        AutoTradeMediaPlayerTrialContinue = 5,
        AutoTradeRenew = 6,
        Disabled = 7,
        Login = 8,
        None = 9,
        Normal = 10,
        NotOpen = 11,
        Open = 12,
        Use = 13
    }
}
