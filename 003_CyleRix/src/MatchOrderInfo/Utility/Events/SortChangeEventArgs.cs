/*
 * Event data carrying one HeaderInfo for sort-change notifications.
 */
using System;

namespace CyleRix.MatchOrderInfo.Utility.Events
{
    public class SortChangeEventArgs : EventArgs
    {
        public HeaderInfo Info { get; set; }
    }
}
