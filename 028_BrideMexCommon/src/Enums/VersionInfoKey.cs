namespace BrideMex.Common.Enums
{
    public enum VersionInfoKey
    {
        /// <summary>
        /// Each key has its own value. Zero is ATTradeReportWaitingTimeVer, not Version.
        /// </summary>
        ATTradeReportWaitingTimeVer = 0,
        Interactive_FieldVersion = 1,
        ModifyTime = 2,
        SymbolProfitVersion = 3,
        UserDataVersion = 4,
        Version = 5
    }
}
