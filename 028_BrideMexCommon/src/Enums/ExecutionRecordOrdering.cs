namespace BrideMex.Common.Enums
{
    /// <summary>
    /// ASC and Ascending are aliases of TriggerTimeAsc (0), which is also the default.
    /// </summary>
    public enum ExecutionRecordOrdering
    {
        TriggerTimeAsc = 0,
        ASC = TriggerTimeAsc,
        Ascending = TriggerTimeAsc,
        TriggerTimeDesc = 1
    }
}
