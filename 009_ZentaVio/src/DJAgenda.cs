/*
 * Tracks whether the current time falls inside a configured window that repeats by day, week,
 * month, quarter, half year or year, and reports changes. SetConfig, run from InitializeService
 * after timer_id is read, registers a time listener and an alarm listener with the DJTimerService
 * singleton only when the matching settings change, then recomputes the window. The alarm uses the
 * timer id plus "_suspend", and Update sends such events to ProcessSUSPEND while all others go to
 * ProcessTIME. When ProcessSUSPEND finds the running state flipped it stores and logs it and, if
 * Push equals Const_one, passes a CHANGERUNNING head to CallbackChangeRunning.
 */
using System;
using System.Collections;
using System.Xml;
using System.Text;
using static ZentaVio.DJDefine;

namespace ZentaVio
{
    public class DJAgenda : DJService, IDJObserver
    {
        //0.中断,1.运行中
        private Int32 m_running = STATUS_ONE;
        /// <summary>
        /// Only when this equals Const_one does a running-state change reach CallbackChangeRunning.
        /// </summary>
        private Int32 m_push = STATUS_ONE;
        private String m_time = string.Empty;
        private String m_time_id = string.Empty;
        private String m_time_begin = string.Empty;
        private String m_time_end = string.Empty;
        private String m_time_begin_delta = string.Empty;
        private String m_time_end_delta = string.Empty;
        private String m_time_peri = string.Empty;
        /// <summary>
        /// Current or next window boundaries chosen by ProcessSUSPEND; they stay at MinValue and
        /// MaxValue until both begin and end are configured.
        /// </summary>
        private DateTime m_beginDT = DateTime.MinValue;
        private DateTime m_endDT = DateTime.MaxValue;

        public String ObserverName { get; set; }
        public DJAgendaCallback CallbackChangeRunning { get; set; }
        public DJAgendaCallback CallbackTime { get; set; }

        public String Time { get { return m_time; } }
        public String Time_Begin { get { return m_time_begin; } }
        public String Time_End { get { return m_time_end; } }
        public DateTime Time_Begin_Current { get { return m_beginDT; } }
        public DateTime Time_End_Current { get { return m_endDT; } }
        public Int32 Runing { get { return m_running; } }
        public Int32 Push { get { return m_push; } set { m_push = value; } }

        /// <summary>
        /// Accepts every event.
        /// </summary>
        public Boolean Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }

        public void Update(DJEventHead head, Hashtable itemMap)
        {
            Int32 Kind = head.Kind;
            string Value = FenroDex.GetDataValue(head.Value, string.Empty);
            // Kind 2 with a value containing "_suspend" is the alarm registered by SetConfig or
            // SetAlarmListen; every other event is only passed to CallbackTime and logged through
            // ProcessTIME.
            if ((Kind == 2) && (Value.Contains("_suspend")))
            {
                ProcessSUSPEND();
            }
            else
                ProcessTIME(head, itemMap);
        }

        public override Int32 InitializeService()
        {
            m_time_id = FenroDex.GetDataValue(Config.ConfNode, "timer_id", string.Empty);
            SetConfig(Config.ConfNode);
            return Const_one;
        }

        public override Int32 StartService()
        {
            return Const_one;
        }

        public override Int32 SuspendService(Int32 value)
        {
            return Const_one;
        }

        public override Int32 FinishService()
        {
            return Const_one;
        }

        public override Int32 GetCommInfo(StringBuilder mesg, Int32 type)
        {
            mesg.AppendFormat(" running='{0}' ", m_running.ToString());
            mesg.AppendFormat(" push='{0}' ", m_push.ToString());
            mesg.AppendFormat(" timer_id='{0}' ", m_time_id);
            mesg.AppendFormat(" timer_time='{0}' ", m_time);
            mesg.AppendFormat(" timer_begin='{0}' ", m_time_begin);
            mesg.AppendFormat(" timer_end='{0}' ", m_time_end);
            mesg.AppendFormat(" timer_begin_delta='{0}' ", m_time_begin_delta);
            mesg.AppendFormat(" timer_end_delta='{0}' ", m_time_end_delta);
            mesg.AppendFormat(" timer_peri='{0}' ", m_time_peri);

            // Current boundaries are reported only for a configured begin or end.
            if (!string.IsNullOrEmpty(m_time_begin))
                mesg.AppendFormat(" timer_begin_current='{0}' ", DJDateInfo.GetDateTimeInfo(m_beginDT));
            if (!string.IsNullOrEmpty(m_time_end))
                mesg.AppendFormat(" timer_end_current='{0}' ", DJDateInfo.GetDateTimeInfo(m_endDT));

            return Const_one;
        }

        public void SetAlarmListen(string timer_begin, string timer_end, string begin_delta, string end_delta, string timer_peri)
        {
            DJTimerService ts = DJSingleton<DJTimerService>.Instance();
            // Empty arguments keep the previous setting, so a caller can change one part of the
            // window alone.
            if (!string.IsNullOrEmpty(timer_begin))
                m_time_begin = timer_begin;
            if (!string.IsNullOrEmpty(timer_end))
                m_time_end = timer_end;
            if (!string.IsNullOrEmpty(begin_delta))
                m_time_begin_delta = begin_delta;
            if (!string.IsNullOrEmpty(end_delta))
                m_time_end_delta = end_delta;
            if (!string.IsNullOrEmpty(timer_peri))
                m_time_peri = timer_peri;
            // The alarm listener for this timer id is removed and added again, and ProcessSUSPEND
            // applies the new window right away instead of waiting for the alarm.
            ts.RemoveAlarmListen(m_time_id);
            string suspend_id = m_time_id + "_suspend";
            ts.AddAlarmListen(1d, false, suspend_id, m_time_id, this);
            ProcessSUSPEND();
        }

        public void SetTimeListen(String timer_time)
        {
            DJTimerService ts = DJSingleton<DJTimerService>.Instance();
            m_time = timer_time;
            ts.RemoveTimeListen(m_time_id);
            // AddTimeListen receives the configuration node; the timer_time argument is only
            // stored in m_time.
            ts.AddTimeListen(Config.ConfNode, this);
        }

        public virtual void SetConfig(XmlNode node)
        {
            DJTimerService ts = DJSingleton<DJTimerService>.Instance();
            string timer_time = FenroDex.GetDataValue(node, "timer_time", string.Empty);
            string old_timer_time = m_time;
            // The time listener is re-registered only when timer_time differs from the stored
            // value; on a first call with no timer_time both are empty and nothing is registered.
            if (old_timer_time != timer_time)
            {
                m_time = timer_time;
                ts.RemoveTimeListen(m_time_id);
                ts.AddTimeListen(node, this);
            }
            string timer_begin = FenroDex.GetDataValue(node, "timer_begin", string.Empty);
            string old_timer_begin = m_time_begin;
            string timer_end = FenroDex.GetDataValue(node, "timer_end", string.Empty);
            string old_timer_end = m_time_end;
            string begin_delta = FenroDex.GetDataValue(node, "timer_begin_delta", "1");
            string old_begin_delta = m_time_begin_delta;
            string end_delta = FenroDex.GetDataValue(node, "timer_end_delta", "1");
            string old_end_delta = m_time_end_delta;
            string timer_peri = FenroDex.GetDataValue(node, "timer_peri", "0");
            string old_timer_peri = m_time_peri;
            // The fields start empty while the defaults are "1", "1" and "0", so with those keys
            // absent the first call always registers the alarm and computes the window.
            if ((old_timer_begin != timer_begin) ||
                (old_timer_end != timer_end) ||
                (old_begin_delta != begin_delta) ||
                (old_end_delta != end_delta) ||
                (old_timer_peri != timer_peri))
            {
                m_time_begin = timer_begin;
                m_time_end = timer_end;
                m_time_begin_delta = begin_delta;
                m_time_end_delta = end_delta;
                m_time_peri = timer_peri;
                ts.RemoveAlarmListen(m_time_id);
                string suspend_id = m_time_id + "_suspend";
                ts.AddAlarmListen(1d, false, suspend_id, m_time_id, this);
                ProcessSUSPEND();
            }
        }

        private void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            // CallbackTime runs before the event is logged.
            if (CallbackTime != null)
                CallbackTime(head, itemMap);
            Int32 kind = head.Kind;
            string token = FenroDex.GetDataValue(head.Mesg, string.Empty);
            string value = FenroDex.GetDataValue(head.Value, string.Empty);
            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("DJAgenda::ProcessTIME (Kind:{0})(Token:{1})(Time:{2})", kind.ToString(), value, token);
            FenroDex.Log(mesg, 10);
        }

        private void ProcessSUSPEND()
        {
            // Without both a begin and an end nothing is computed and the running state keeps its
            // last value.
            if(!string.IsNullOrEmpty(m_time_begin) && !string.IsNullOrEmpty(m_time_end))
            {
                DateTime now = FenroDex.GetNow();
                Int64 nowtick = now.Ticks;
                // Both boundaries are placed in the current period by GetPeriDateTime before being
                // compared with now.
                DateTime begin = GetPeriDateTime(m_time_begin, m_time_peri, m_time_begin_delta);
                DateTime end = GetPeriDateTime(m_time_end, m_time_peri, m_time_end_delta);
                Int32 running = 0;
                //正
                if (end >= begin)
                {
                    // Normal window: running means begin <= now < end; before begin the same
                    // window is kept as the next one, and after end both bounds move forward one
                    // period.
                    Int64 begintick = begin.Ticks;
                    Int64 endtick = end.Ticks;
                    running=(nowtick >= begintick && nowtick < endtick) ? Const_one : Const_zero;
                    if (running == Const_one)
                    {
                        m_beginDT = begin;
                        m_endDT = end;
                    }
                    else
                    {
                        if (nowtick < begintick)
                        {
                            m_beginDT = begin;
                            m_endDT = end;
                        }
                        else
                        {
                            m_beginDT = GetNewDateTime(m_time_peri, begin, Const_one);
                            m_endDT = GetNewDateTime(m_time_peri, end, Const_one);
                        }
                    }
                }
                //反
                else
                {
                    // Window crossing the period boundary, for example begin and end resolving to
                    // 22:00 and 06:00 of the same day with daily repeat: before 06:00 the window
                    // is the one that began yesterday at 22:00, from 22:00 it ends tomorrow at
                    // 06:00.
                    if (running == Const_zero)
                    {
                        //00:00--end
                        Int64 begintick = DateTime.MinValue.Ticks;
                        Int64 endtick = end.Ticks;
                        running = (nowtick >= begintick && nowtick < endtick) ? Const_one : Const_zero;
                        if (running == Const_one)
                        {
                            m_beginDT = GetNewDateTime(m_time_peri, begin, -1);
                            m_endDT = end;
                        }
                    }
                    if (running == Const_zero)
                    {
                        //begin--23:59
                        Int64 begintick = begin.Ticks;
                        Int64 endtick = DateTime.MaxValue.Ticks;
                        running = (nowtick >= begintick && nowtick < endtick) ? Const_one : Const_zero;
                        if (running == Const_one)
                        {
                            m_beginDT = begin;
                            m_endDT = GetNewDateTime(m_time_peri, end, Const_one);
                        }
                    }
                    if (running == Const_zero)
                    {
                        // Between end and begin: not running, and the next window runs from begin
                        // to end one period later.
                        m_beginDT = begin;
                        m_endDT = GetNewDateTime(m_time_peri, end, Const_one);
                    }
                }
                Int32 last_running = m_running;
                // Logging, the stored state and the callback happen only on a change, so repeated
                // alarms with the same result stay silent.
                if (last_running != running)
                {
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJAgenda::ProcessSUSPEND ({0})({1},{2}) ", m_time_id, running.ToString(), last_running.ToString());
                    mesg.AppendFormat("(Now:{0})(Begin:{1})(End:{2})", DJDateInfo.GetDateTimeInfo(DateTime.Now), DJDateInfo.GetDateTimeInfo(m_beginDT), DJDateInfo.GetDateTimeInfo(m_endDT));
                    FenroDex.Log(mesg, 10);
                    m_running = running;
                    if (m_push == Const_one)
                    {
                        DJEventContent content = new DJEventContent();
                        content.Head.EventName = "CHANGERUNNING";
                        content.Head.Value = m_time_id;
                        // Type carries the previous state and Mode the new one.
                        content.Head.Type = last_running;
                        content.Head.Mode = running;
                        if (CallbackChangeRunning != null)
                            CallbackChangeRunning(content.Head, new Hashtable());
                    }
                }
            }
        }

        /// <summary>
        /// 得到相对于时间和万年历的时间
        /// </summary>
        private DateTime GetPeriDateTime(string time, string peri, string deltaValue)
        {
            DateTime dt = DateTime.Now;
            DateTime datetime = DateTime.Now;
            // The parsed time is then moved to the delta-th day of its period; delta comes from
            // timer_begin_delta or timer_end_delta, with "0" as fallback.
            DJDateInfo.ConvertTime(time, out datetime);
            Int32 delta = FenroDex.GetDataValueInt(deltaValue, "0");
            //按星期
            if (peri == "10")
            {
                // Weekly: delta is a DayOfWeek number with Sunday as 0, and the move stays inside
                // the Sunday-started week; a Wednesday (3) with delta 1 goes back 2 days to
                // Monday.
                Int32 dow = (Int32)datetime.DayOfWeek;
                dow = delta - dow;
                datetime = datetime.AddDays(dow);
            }
            //按月
            else if (peri == "20")
            {
                // Monthly: delta is the day of the month; day 15 with delta 1 goes back 14 days to
                // the 1st, and delta 31 in a 30-day month rolls into the 1st of the next month.
                Int32 day = datetime.Day;
                day = delta - day;
                datetime = datetime.AddDays(day);
            }
            //按年
            else if (peri == "50")
            {
                // Yearly: delta is the day of the year. Daily, quarterly and half-yearly periods
                // leave the time unchanged.
                Int32 doy = datetime.DayOfYear;
                doy = delta - doy;
                datetime = datetime.AddDays(doy);
            }
            dt = datetime;
            return dt;
        }

        /// <summary>
        /// 得到相对于时间和万年历的下一个时间
        /// </summary>
        private DateTime GetNewDateTime(string peri, DateTime dt, Int32 dir)
        {
            // Moves dt by dir periods, where dir is Const_one or -1 in ProcessSUSPEND; an unknown
            // period code is treated as daily.
            DateTime datetime = dt;
            //按天
            if (peri == "0")
            {
                datetime = dt.AddDays(dir);
            }
            //按星期
            else if (peri == "10")
            {
                datetime = dt.AddDays(7 * dir);
            }
            //按月
            else if (peri == "20")
            {
                // AddMonths clamps to the month end, so January 31 plus one month gives the last
                // day of February.
                datetime = dt.AddMonths(dir);
            }
            //按季
            else if (peri == "30")
            {
                datetime = dt.AddMonths(3 * dir);
            }
            //按半年
            else if (peri == "40")
            {
                datetime = dt.AddMonths(6 * dir);
            }
            //按年
            else if (peri == "50")
            {
                datetime = dt.AddYears(dir);
            }
            else
            {
                datetime = dt.AddDays(dir);
            }
            return datetime;
        }
    }
}
