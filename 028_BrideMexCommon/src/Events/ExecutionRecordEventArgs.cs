using System;
using System.Collections.Generic;
using BrideMex.Common.ExecuteRecord;

namespace BrideMex.Common.Events
{
    /// <summary>
    /// New execution records of one strategy.
    /// </summary>
    public class ExecutionRecordEventArgs : EventArgs
    {
        public string StrategyID { get; }

        public List<ExecutionRecordItem> Records { get; }

        /// <summary>
        /// Stores the given list itself, not a copy, so later changes by the raiser are seen by
        /// handlers.
        /// </summary>
        public ExecutionRecordEventArgs(string strategyID, List<ExecutionRecordItem> records)
        {
            StrategyID = strategyID;
            Records = records;
        }
    }
}
