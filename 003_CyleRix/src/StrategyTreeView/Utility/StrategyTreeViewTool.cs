/*
 * Keeps per-node strategy counts and search state on a strategy tree, and finds a node's top
 * ancestor. KeyWordCompare sets each leaf's count to 1 or 0 by name match, and
 * RefreshTreeViewItemCount sums leaf counts up through folders and parents, giving the values that
 * ResetIcon reads.
 */
using BrideMex.Common.StrategyTreeView;
using CyleRix.StrategyTreeView.Components;

namespace CyleRix.StrategyTreeView.Utility
{
    public static class StrategyTreeViewTool
    {
        #region 【 方法 】

        /// <summary>
        /// 刷新 树形控件 的数量（显示）
        /// </summary>
        public static void RefreshTreeViewItemCount(StrategyTreeViewItem item)
        {
            if (item == null)
            {
                return;
            }

            // 判断节点类型
            if (!(item.Header is StrategyTreeItemData))
            {
                item.StrategyCount = 0;
                return;
            }

            // 如果不是层次节点，都要累加
            if (item.OriginalSource.ItemType != TreeViewItemType.LeafItem)
            {
                item.StrategyCount = 0;
                foreach (StrategyTreeViewItem childItem in item.Items)
                {
                    RefreshTreeViewItemCount(childItem);
                    item.StrategyCount += childItem.StrategyCount;
                }
            }
        }

        /// <summary>
        /// 查找顶级节点
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static StrategyTreeViewItem FindRootTreeViewItem(StrategyTreeViewItem item)
        {
            // Walks up while the parent's exact type is StrategyTreeViewItem and returns the last
            // such node; a node whose Parent is null returns null, not itself.
            if (item == null || item.Parent == null)
            {
                return null;
            }
            if (item.Parent.GetType().Equals(typeof(StrategyTreeViewItem)))
            {
                return FindRootTreeViewItem(item.Parent as StrategyTreeViewItem);
            }
            else
            {
                return item;
            }
        }

        /// <summary>
        /// 比较是否匹配关键字
        /// </summary>
        /// <param name="item"></param>
        /// <param name="code"></param>
        public static void KeyWordCompare(StrategyTreeViewItem item, string code)
        {
            if (!(item.Header is StrategyTreeItemData data))
            {
                return;
            }

            // 如果是search
            code = code ?? string.Empty;
            // Null code counts as empty. An empty code matches every leaf name, since IndexOf of
            // an empty string is 0, so each leaf counts 1; ParentItem nodes keep their
            // IsSearchMode.
            if (item.OriginalSource.ItemType != TreeViewItemType.ParentItem)
            {
                item.IsSearchMode = (code != string.Empty);
            }

            if (item.OriginalSource.ItemType == TreeViewItemType.LeafItem)
            {
                if (data.ItemName.IndexOf(code, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    item.StrategyCount = 1;
                }
                else
                {
                    item.StrategyCount = 0;
                }
            }

        }


        #endregion

    }
}
