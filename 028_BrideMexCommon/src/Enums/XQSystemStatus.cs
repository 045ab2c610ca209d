namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Returned by GetXQSystemStatus. Zero, NONE, comes before any connected state.
    /// </summary>
    public enum XQSystemStatus
    {
        NONE = 0,
        SERVER_CONNECTED = 1,
        EDU_SERVER_CONNECTED = 2,
        DDE_CONNECTED = 3,
        ANALYZING = 4,
        DISCONNECTED = 5
    }
}
