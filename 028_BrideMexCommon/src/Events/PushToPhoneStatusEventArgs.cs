/*
 * Bundles a strategy tree item source with a boolean status, handed to handlers matching the
 * delegate below.
 */
using BrideMex.Common.StrategyTreeView;

namespace BrideMex.Common.Events
{
    public class PushToPhoneStatusEventArgs
    {
        public StrategyTreeItemSource Source { get; set; }
        public bool Status { get; set; }
    }

    public delegate void PushToPhoneStatusEventHandler(object sender, PushToPhoneStatusEventArgs e);
}
