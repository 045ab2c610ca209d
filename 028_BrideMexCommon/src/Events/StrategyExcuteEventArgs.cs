using System;

namespace BrideMex.Common.Events
{
    public class StrategyExcuteEventArgs : EventArgs
    {
        public string StrategyID { get; set; }
    }
}
