/*
 * Event data holding a list of item id strings for a selection event.
 */
using System;
using System.Collections.Generic;

namespace BrideMex.Common.StrategyEventArgs
{
    public class TreeItemAllSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// 刪除列表
        /// </summary>
        public List<string> SelectedList { get; set; }
    }
}
