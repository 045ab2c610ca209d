namespace BrideMex.Common.ExecuteRecord
{
    /// <summary>
    /// Colour class of an execution record's type column.
    /// </summary>
    public enum ExecutionRecordActionTypeColor
    {
        Normal = 0,
        Buy = 1,
        Sell = 2,
        Other = 3
    }
}
