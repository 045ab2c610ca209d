namespace CyreLia
{
    /// <summary>
    /// Log rank passed as the level of the agent's log calls.
    /// </summary>
    public enum EVMETECLogRank
    {
        LR_WARNING = 2,
    }
}
