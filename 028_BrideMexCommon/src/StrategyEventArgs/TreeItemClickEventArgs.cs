/*
 * Event data for a single click on a tree item: its system category, item type and id. It has the
 * same shape as the double-click arguments.
 */
using System;
using BrideMex.Common.StrategyTreeView;

namespace BrideMex.Common.StrategyEventArgs
{
    public class TreeItemClickEventArgs : EventArgs
    {
        /// <summary>
        /// 系統化分類
        /// </summary>
        public TreeViewSystemType SystemType { get; set; }

        /// <summary>
        /// 選單項目類型
        /// </summary>
        public TreeViewItemType ItemType { get; set; }

        /// <summary>
        /// 主Key
        /// </summary>
        public string ItemId { get; set; }
    }
}
