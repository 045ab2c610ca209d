/*
 * Shared event hub for tree views: each Push method raises one event with the caller's sender and
 * arguments, so controls holding the same instance can notify the same subscribers.
 */
using BrideMex.Common.Events;
using BrideMex.Common.StrategyEventArgs;
using CyleRix.StrategyTreeView.Interface;



namespace CyleRix.StrategyTreeView.Utility
{
    public class XSTreeEvents : IXSTreeEvents
    {
        /// <summary>
        /// The empty default handlers keep the events non-null when nothing subscribes.
        /// </summary>
        public event TreeItemClickEventHandler TreeItemClick = (a, b) => { };
        public event TreeItemDoubleClickEventHandler TreeItemDoubleClick = (a, b) => { };
        public event TreeItemAllSelectedEventHandler TreeItemMultiSelected = (a, b) => { };
        public event ExecuteStrategiesEventHandler ExecuteStrategies = (a, b) => { };

        public void PushTreeItemClick(object sender, TreeItemClickEventArgs e)
        {
            TreeItemClick?.Invoke(sender, e);
        }

        public void PushTreeItemDoubleClick(object sender, TreeItemDoubleClickEventArgs e)
        {
            TreeItemDoubleClick?.Invoke(sender, e);
        }
        /// <summary>
        /// Forwards to the TreeItemMultiSelected event.
        /// </summary>
        public void PushTreeItemAllSelected(object sender, TreeItemAllSelectedEventArgs e)
        {
            TreeItemMultiSelected?.Invoke(sender, e);
        }

        public void PushExecuteStrategies(object sender, ExecuteStrategiesEventArgs e)
        {
            ExecuteStrategies?.Invoke(sender, e);
        }


    }
}
