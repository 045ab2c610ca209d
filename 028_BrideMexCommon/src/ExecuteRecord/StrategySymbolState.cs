namespace BrideMex.Common.ExecuteRecord
{
    /// <summary>
    /// How many of a strategy's symbols are in each execution state.
    /// </summary>
    public class StrategySymbolState
    {
        public int TotalCount { get; set; }

        public int ErrorCount { get; set; }

        public int PreparingCount { get; set; }

        public int ExecutingCount { get; set; }

        public int StopCount { get; set; }
    }
}
