namespace BrideMex.Common.ExecuteRecord
{
    /// <summary>
    /// Colour class of an execution record's message column.
    /// </summary>
    public enum ExecutionRecordMessageColor
    {
        White = 0,
        Yellow = 1
    }
}
