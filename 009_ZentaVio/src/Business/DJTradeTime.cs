/*
 * Plain data holders for trading-time schedules. They cover sessions as integer times, the same
 * sessions as DateTime values, a per-date record with neighbouring work dates and its own session
 * list, and a snapshot of trading state with a field-by-field Clone. Only the per-date record
 * links to another type, by owning a list of DateTime sessions.
 */
using System;
using System.Collections.Generic;

namespace ZentaVio.Business
{
    /// <summary>
    /// Every boundary defaults to zero, so a zero field means the value was never set.
    /// </summary>
    public class DJTradeTimeSession
    {
        public int Sessiion = 0;
        public int SwitchTime = 0;
        public int StartTime = 0;
        public int EndTime = 0;
        public int RetryEndTime = 0;
        public int TradeEndTime = 0;
    }

    /// <summary>
    /// DateTime.MinValue is the default for each boundary and marks one that was never assigned.
    /// </summary>
    public class DJTradeTimeSessionDateTime 
    { 
        public int Sessiion = 0; 
        public DateTime SwitchDateTime = DateTime.MinValue; 
        public DateTime StartDateTime = DateTime.MinValue; 
        public DateTime EndDateTime = DateTime.MinValue; 
        public DateTime RetryEndDateTime = DateTime.MinValue;
        public DateTime TradeEndDateTime = DateTime.MinValue;
    }

    /// <summary>
    /// Two previous and two next work dates are kept around Date, each defaulting to zero.
    /// </summary>
    public class DJTradeTimeHoliday
    {
        public int Date = 0;
        public bool IsWork = false;
        public int PreviousWorkDate2 = 0;
        public int PreviousWorkDate1 = 0;
        public int NextWorkDate1 = 0;
        public int NextWorkDate2 = 0;
        /// <summary>
        /// Each instance creates its own list, so Sessions is never shared and starts empty rather
        /// than null.
        /// </summary>
        public List<DJTradeTimeSessionDateTime> Sessions = new List<DJTradeTimeSessionDateTime>();
    }

    public class DJTradeTimeInfo
    {
        /// <summary>
        /// This is taken from the local clock when the object is built, and Clone copies it so a
        /// copy keeps the original timestamp.
        /// </summary>
        public DateTime CreateTime = DateTime.Now;
        public string TT = string.Empty;
        public string SubTT = string.Empty;
        public string TradeTime = string.Empty;
        public string HaltTime = string.Empty;
        public string State = string.Empty;
        public string NextState = string.Empty;
        public string NextChangTime = string.Empty;
        public string SwitchTime = string.Empty;
        public string Type = string.Empty;
        public int TDateLast = 0;
        public int TDate = 0;
        public int TDateByTradeEndTime = 0;
        public int TDateNext = 0;
        public int PreCanOrder = 0;
        public int PreCanCancel = 0;
        public int MiddleCanOrder = 0;
        public int MiddleCanCancel = 0;
        public int Session = 0;
        public bool IsMiddle = false;
        public bool IsHaltTime = false;
        public string IDList = string.Empty;

        /// <summary>
        /// Every field is a string, int, bool or DateTime, so this field-by-field copy shares
        /// nothing mutable with the source. A new field must be added here too, or clones will
        /// silently keep its default.
        /// </summary>
        public DJTradeTimeInfo Clone()
        {
            DJTradeTimeInfo rInfo = new DJTradeTimeInfo();
            rInfo.CreateTime = this.CreateTime;
            rInfo.TT = this.TT; 
            rInfo.SubTT = this.SubTT;
            rInfo.TradeTime = this.TradeTime;
            rInfo.HaltTime = this.HaltTime;
            rInfo.State = this.State;
            rInfo.NextState = this.NextState;
            rInfo.NextChangTime = this.NextChangTime;
            rInfo.SwitchTime = this.SwitchTime;
            rInfo.Type = this.Type;
            rInfo.TDateLast = this.TDateLast;
            rInfo.TDate = this.TDate;
            rInfo.TDateByTradeEndTime = this.TDateByTradeEndTime;
            rInfo.TDateNext = this.TDateNext;
            rInfo.PreCanOrder = this.PreCanOrder;
            rInfo.PreCanCancel = this.PreCanCancel;
            rInfo.MiddleCanOrder = this.MiddleCanOrder;
            rInfo.MiddleCanCancel = this.MiddleCanCancel;
            rInfo.Session = this.Session;
            rInfo.IsMiddle = this.IsMiddle;
            rInfo.IsHaltTime = this.IsHaltTime;
            rInfo.IDList = this.IDList;

            return rInfo;
        }
    }
   
}
