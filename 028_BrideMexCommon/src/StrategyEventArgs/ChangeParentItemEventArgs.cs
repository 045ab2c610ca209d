/*
 * Event data for moving an item under a different parent, identified by the item's id together
 * with its old and new parent ids.
 */
using System;
using BrideMex.Common.StrategyTreeView;

namespace BrideMex.Common.StrategyEventArgs
{
    public class ChangeParentItemEventArgs : EventArgs
    {
        /// <summary>
        /// 項目ID
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// 已變更的舊Parentid
        /// </summary>
        public string OldParentItemId { get; set; }

        /// <summary>
        /// 被變更的新Parentid
        /// </summary>
        public string NewParentItemId { get; set; }
    }
}
