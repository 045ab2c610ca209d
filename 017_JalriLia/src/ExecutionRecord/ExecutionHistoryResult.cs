/*
 * Carries the outcome of an execution-history request: OK and Message report success or failure,
 * and both lists start empty rather than null.
 */
using System;
using System.Collections.Generic;

using BrideMex.Common.ExecuteRecord;

namespace JalriLia.ExecutionRecord
{
    public class ExecutionHistoryResult
    {
        public bool OK { get; set; }
        public string Message { get; set; } = string.Empty;
        public string StrategyID { get; set; } = string.Empty;
        public List<DateTime> ExecutionHistory { get; set; } = new List<DateTime>(0);
        public List<ExecutionRecordItem> ExecutionDetails { get; set; } = new List<ExecutionRecordItem>(0);
    }
}
