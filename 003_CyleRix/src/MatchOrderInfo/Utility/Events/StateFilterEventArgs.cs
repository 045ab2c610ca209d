/*
 * Event data carrying one StateFilterEnum value for state-filter notifications.
 */
using System;
using CyleRix.MatchOrderInfo.Enums;

namespace CyleRix.MatchOrderInfo.Utility.Events
{
    public class StateFilterEventArgs : EventArgs
    {
        public StateFilterEnum StateType { get; set; }
    }
}
