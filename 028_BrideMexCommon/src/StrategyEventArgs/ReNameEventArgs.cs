/*
 * Event data for renaming an item: the id of the item and its new name.
 */
using System;

namespace BrideMex.Common.StrategyEventArgs
{
    public class ReNameEventArgs : EventArgs
    {
        /// <summary>
        /// 被更新的項目Key
        /// </summary>
        public string ItemId { set; get; }

        /// <summary>
        /// 新的項目名稱
        /// </summary>
        public string NewItemName { set; get; }
    }
}
