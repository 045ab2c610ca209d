using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using BrideMex.Common.StrategyEventArgs;
using BrideMex.Common.StrategyTreeView;
using CyleRix.StrategyTreeView.Utility;
using static JalriLia.ClassifyTreeManager;

namespace CyleRix.UserControls
{
    /// <summary>
    /// The trade account tree of the left panel: the account items of the order manager tree;
    /// a double-click opens the account's page like a strategy's.
    /// </summary>
    public class TradeAccountTreeView : XSTreeViewBase
    {
        private readonly TreeView _tree = new TreeView();

        public TradeAccountTreeView()
        {
            Content = _tree;
            // The tree is read once, here, so later changes to the source tree are not shown.
            var items = TreeViewManager.GetTreeBySystemType(TreeViewSystemType.OrderManagerUI);
            if (items != null)
            {
                // Only AccountChild items are listed, flat and without their parents.
                foreach (var source in items.Where(i => i.ItemType == TreeViewItemType.AccountChild))
                {
                    // Tag keeps the source item for the double-click.
                    _tree.Items.Add(new TreeViewItem { Header = source.ItemName, Tag = source });
                }
            }
            _tree.MouseDoubleClick += Tree_MouseDoubleClick;
        }

        private void Tree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click anywhere on the tree acts on the selected item.
            var source = (_tree.SelectedItem as TreeViewItem)?.Tag as StrategyTreeItemSource;
            // Nothing is sent without a selection or before EventRoute is set.
            if (source == null || EventRoute == null)
            {
                return;
            }
            EventRoute.PushTreeItemDoubleClick(this, new TreeItemDoubleClickEventArgs
            {
                ItemId = source.ItemId,
                SystemType = source.SystemType,
                ItemType = source.ItemType,
            });
        }
    }
}
