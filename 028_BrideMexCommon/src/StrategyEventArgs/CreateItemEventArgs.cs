using System;
using BrideMex.Common.StrategyTreeView;

namespace BrideMex.Common.StrategyEventArgs
{
    /// <summary>
    /// Carries the source item and its parent when a tree item is created.
    /// </summary>
    public class CreateItemEventArgs : EventArgs
    {
        /// <summary>
        /// 來源表格的主Key
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// 來源父項目的主Key
        /// </summary>
        public string ParentItemId { get; set; }

        /// <summary>
        /// 建立的對象的值，有可能為null
        /// 在交易策略的時候會是string型態的ScriptID
        /// 由新建立的ScriptItem類來往下傳
        /// </summary>
        public object StrategyContent { get; set; }
    }
}
