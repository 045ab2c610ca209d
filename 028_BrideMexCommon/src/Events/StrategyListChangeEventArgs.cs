using System;
using BrideMex.Common.Enums;

namespace BrideMex.Common.Events
{
    public class StrategyListChangeEventArgs : EventArgs
    {
        public StrategyListChangeEnum ChangeType { get; set; }

        public string ParentId { get; set; } = string.Empty;
    }
}
