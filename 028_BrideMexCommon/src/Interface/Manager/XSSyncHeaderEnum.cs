namespace BrideMex.Interface.Manager
{
    /// <summary>
    /// SyncHeader_AutoTrade is another name for AutoTrade, and both are zero.
    /// </summary>
    public enum XSSyncHeaderEnum
    {
        AutoTrade = 0,
        SyncHeader_AutoTrade = AutoTrade,
        SyncHeader_UserFile = 1
    }
}
