using System;
using BrideMex.Common.Enums;

namespace BrideMex.Common.Events
{
    /// <summary>
    /// StartTime and EndTime are plain strings and are not parsed or checked here.
    /// </summary>
    public class ScheduleChangeEventArgs : EventArgs
    {
        public string ID { get; set; }

        public bool Enable { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public ScheduleFieldChanged fieldChanged { get; set; }
    }
}
