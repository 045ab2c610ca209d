/*
 * Event data carrying a list of strategy ids to execute.
 */
using System;
using System.Collections.Generic;

namespace BrideMex.Common.StrategyEventArgs
{
    public class ExecuteStrategiesEventArgs : EventArgs
    {
        public List<string> strategyIds { get; set; }
    }
}
