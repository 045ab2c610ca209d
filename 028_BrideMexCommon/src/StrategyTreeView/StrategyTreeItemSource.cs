using BrideMex.Common.Attributes;

namespace BrideMex.Common.StrategyTreeView
{
    /// <summary>
    /// Persisted tree node; ParentItemId links it to another node's ItemId.
    /// </summary>
    public class StrategyTreeItemSource
    {
        /// <summary>
        /// 是否為根節點
        /// </summary>
        public bool IsRoot { get; set; }

        /// <summary>
        /// 系統化分類
        /// </summary>
        public TreeViewSystemType SystemType { get; set; }

        /// <summary>
        /// 選單項目類型
        /// </summary>
        public TreeViewItemType ItemType { get; set; }

        /// <summary>
        /// 選單項目子分類
        /// </summary>
        public TreeViewItemSubType SubType { get; set; }

        /// <summary>
        /// 主Key
        /// </summary>
        [StoragePrimaryKey]
        public string ItemId { get; set; }

        /// <summary>
        /// 父級的主Key
        /// </summary>
        public string ParentItemId { get; set; }

        /// <summary>
        /// 項目名稱
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 是否為系統腳本
        /// </summary>
        public bool IsSystem { get; set; }

        /// <summary>
        /// 交易系統策略執行時間
        /// </summary>
        public string StartTime { get; set; }
    }
}
