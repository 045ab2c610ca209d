/*
 * Event data that carries only the id of the deleted item.
 */
using System;
using BrideMex.Common.StrategyTreeView;

namespace BrideMex.Common.StrategyEventArgs
{
    public class DeleteItemEventArgs : EventArgs
    {
        /// <summary>
        /// 主Key
        /// </summary>
        public string ItemId { get; set; }
    }
}
