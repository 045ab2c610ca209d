/*
 * Runs two kinds of timed callbacks from a one-second System.Threading.Timer. Clock listeners fire
 * at a computed daily, weekly or monthly run time. Alarms fire once a fixed number of seconds has
 * passed since their last run. On each tick, TimeElapsed scans both sorted dictionaries under
 * their own locks and passes matching entries to RunObserver, which packs a TIME event and calls
 * the observer's Update. An optional second timer samples registered event processors against
 * counts kept from the previous sample and writes queue and thread-pool reports to log files.
 * InitializeService creates the timers stopped, so it must run before StartService.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;

namespace ZentaVio
{
    /// <summary>
    /// 计时器服务类
    /// </summary>
    public class DJTimerService : DJService
    {
        public static DJTimerService Instance()
        {
            return DJSingleton<DJTimerService>.Instance();
        }

        /// <summary>
        /// Clock listeners, keyed by the caller's id or by a generated sequence number, in the
        /// order set by the DJComparer. Every reader and writer locks this dictionary object
        /// itself.
        /// </summary>
        private SortedDictionary<string, TimeListenClass> m_listenDic = new SortedDictionary<string, TimeListenClass>(DJComparer<string>.Ascend);
        /// <summary>
        /// Interval alarms, keyed the same way and guarded by locking this dictionary.
        /// </summary>
        private SortedDictionary<string, TimeAlarmClass> m_alarmDic = new SortedDictionary<string, TimeAlarmClass>(DJComparer<string>.Ascend);
        /// <summary>
        /// Processors sampled by WatchProcessor, keyed by their Code. A removed processor stays
        /// here as a null value.
        /// </summary>
        private Dictionary<int, DJEventProcessor> m_watchProcessors = new Dictionary<int, DJEventProcessor>();
        /// <summary>
        /// Each processor's EventCount at the previous sample, keyed by Code. The difference from
        /// the current count gives the events finished in the last interval.
        /// </summary>
        private Hashtable m_watchProcessorOKs = new Hashtable();
        /// <summary>
        /// Finished count of the previous interval per Code, the baseline for the percentage growth
        /// check.
        /// </summary>
        private Hashtable m_watchProcessorFinishs = new Hashtable();
        /// <summary>
        /// Seed passed by reference to FenroDex.GetSequNum to make keys for listeners added without
        /// an id.
        /// </summary>
        private long m_timeSequ = -1;
        /// <summary>
        /// Main timer period in milliseconds, so due times are noticed within about one second.
        /// </summary>
        private int m_checkTime = 1000;  //检测间隔

        /// <summary>
        /// Flags are 0 or 1 and make repeated Initialize, Start and Finish calls return at once.
        /// </summary>
        private int m_isInit;
        private int m_isStart;
        private int m_isShutdown;

        private Timer m_time;
        private Timer m_watchTime;

        public override int InitializeService()
        {
            // A second call returns immediately until FinishService clears the flag.
            if (m_isInit == 1)
            {
                return 1;
            }
            FenroDex.Log("DJTimerService Init By \r\n" + FenroDex.GetStackTrace(), 10, null);
            // Timers left from an earlier cycle are released before new ones are built.
            if (m_time != null)
            {
                m_time.Dispose();
            }
            if (m_watchTime != null)
            {
                m_watchTime.Dispose();
            }
            TimerCallback callback = new TimerCallback(this.TimeElapsed);
            // A due time of -1 creates the timer stopped; nothing fires until StartService calls
            // Change with due time 0. The instance passes itself as the state object, which
            // TimeElapsed checks.
            this.m_time = new Timer(callback, this, -1, this.m_checkTime);

            // The watch timer is created only when WATCHPROCESSOR is non-zero. The same constant
            // later serves as the queue-length threshold, so a negative value keeps the timer but
            // disables that check.
            if (DJConstant.WATCHPROCESSOR != 0)
            {
                TimerCallback callback2 = new TimerCallback(this.TimeElapsedWatch);
                this.m_watchTime = new Timer(callback2, this, -1, DJConstant.WATCHPROCESSORTIME);
            }
            // The handler only logs the change. Run times already computed stay where they are;
            // CaleAllTimeListen and CaleAllAlarmListen rebuild them from the current clock.
            SystemEvents.TimeChanged += new EventHandler(SystemEventsTimeChanged);
            m_isInit = 1;
            return 1;
        }
        /// <summary>
        /// 系统时间变更事件
        /// </summary>
        private void SystemEventsTimeChanged(object sender, EventArgs e)
        {
            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("DJTimerService::SystemEventsTimeChanged OK");
            FenroDex.Log(mesg, 10, "time");
        }
        public override int StartService()
        {
            if (m_isStart == 1)
            {
                return 1;
            }
            if (this.m_time != null)
            {
                // Change(0, period) fires at once and then every period. Threading.Timer does not
                // wait for a slow callback, so passes can overlap and are serialised only by the
                // dictionary locks.
                this.m_time.Change(0, this.m_checkTime);
            }
            if (this.m_watchTime != null)
            {
                this.m_watchTime.Change(0, DJConstant.WATCHPROCESSORTIME);
            }
            m_isStart = 1;
            m_isShutdown = 0;
            return 1;
        }
        /// <summary>
        /// Stops both timers by setting an infinite due time, then releases the watch timer. The
        /// value argument is not read.
        /// </summary>
        public override int SuspendService(int value)
        {
            if (this.m_time != null)
            {
                this.m_time.Change(-1, this.m_checkTime);
            }
            if (this.m_watchTime != null)
            {
                this.m_watchTime.Change(-1, DJConstant.WATCHPROCESSORTIME);
            }
            if (this.m_watchTime != null)
            {
                this.m_watchTime.Dispose();
            }
            return 1;
        }
        public override int FinishService()
        {
            if (m_isShutdown == 1)
            {
                return 1;
            }
            if (this.m_time != null)
            {
                this.m_time.Dispose();
            }
            if (this.m_watchTime != null)
            {
                this.m_watchTime.Dispose();
            }
            // The timers are disposed, so the next InitializeService builds them again.
            SystemEvents.TimeChanged -= new EventHandler(SystemEventsTimeChanged);
            m_isInit = 0;
            m_isStart = 0;
            m_isShutdown = 1;
            return 1;
        }
        /// <summary>
        /// Appends an XML-like snapshot of both dictionaries to mesg and always returns 1. Each
        /// lock is taken in turn, so a tick cannot change entries while they are being listed.
        /// </summary>
        public override int GetCommInfo(System.Text.StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJTimerService>");
            lock (m_listenDic)
            {
                mesg.AppendFormat("<Listens>");
                foreach (KeyValuePair<string, TimeListenClass> pair in this.m_listenDic)
                {
                    TimeListenClass listen = pair.Value;
                    mesg.AppendFormat("<Listen peri='{0}' ", listen.Peri.ToString());
                    mesg.AppendFormat(" delta='{0}'", listen.Delta.ToString());
                    mesg.AppendFormat(" time='{0}'", listen.Time);
                    mesg.AppendFormat(" token='{0}'", listen.Token);
                    mesg.AppendFormat(" nextRunTime='{0} {1}'", DJDateInfo.GetDateInfo(listen.RunDateTime, 0), DJDateInfo.GetTimeInfo(listen.RunDateTime, 0));
                    mesg.AppendFormat(" id='{0}'", pair.Key);
                    mesg.AppendFormat(" /> ");
                }
                mesg.AppendFormat("</Listens>");
            }
            lock (m_alarmDic)
            {
                mesg.AppendFormat("<Alarms>");
                foreach (KeyValuePair<string, TimeAlarmClass> pair in this.m_alarmDic)
                {
                    TimeAlarmClass alarm = pair.Value;
                    // For alarms, nextRunTime is built from BeforeTicks, the moment the alarm was
                    // added or last fired, without the offset added.
                    DateTime runDateTime = new DateTime((long)alarm.BeforeTicks);
                    mesg.AppendFormat("<Alarms ");
                    // Converts the tick interval back to seconds; for example, 300000000 ticks
                    // gives 30.
                    mesg.AppendFormat(" offsetSecond='{0}'", (alarm.Offsetticks / TimeSpan.TicksPerSecond).ToString());
                    mesg.AppendFormat(" nextRunTime='{0} {1}'", DJDateInfo.GetDateInfo(runDateTime, 0), DJDateInfo.GetTimeInfo(runDateTime, 0));
                    mesg.AppendFormat(" token='{0}'", alarm.Token);
                    mesg.AppendFormat(" id='{0}'", pair.Key);
                    mesg.AppendFormat(" /> ");
                }
                mesg.AppendFormat("</Alarms>");
            }
            mesg.AppendFormat("</DJTimerService>");
            return 1;
        }
        /// <summary>
        /// Timer callback on a thread-pool thread. Clock listeners are checked before alarms on
        /// each tick.
        /// </summary>
        public void TimeElapsed(object obj)
        {
            DJTimerService instance = obj as DJTimerService;
            if (instance != null)
            {
                TimeListenElapsed();
                TimeAlarmElapsed();
            }
        }
        public void TimeElapsedWatch(object obj)
        {
            DJTimerService instance = obj as DJTimerService;
            if (instance != null)
            {
                WatchProcessor();
            }
        }
        /// <summary>
        /// Fires each clock listener whose RunDateTime is in the past and moves it on by one
        /// period. Observers run inside the lock on this thread. Monitor locks are re-entrant, so
        /// an observer that adds or removes listeners is not blocked, but it changes the dictionary
        /// while this foreach is enumerating it.
        /// </summary>
        public void TimeListenElapsed()
        {
            DateTime now = FenroDex.GetNow();
            StringBuilder unique = new StringBuilder();
            lock (m_listenDic)
            {
                foreach (KeyValuePair<string, TimeListenClass> pair in this.m_listenDic)
                {
                    TimeListenClass listen = pair.Value;
                    DateTime runTime = listen.RunDateTime;
                    // The test is strictly earlier than now. CaleNextDateTime advances only one
                    // period per pass, so a listener several periods behind fires on consecutive
                    // ticks until it catches up. For example, a one-day listener fires on three
                    // ticks in a row after the clock jumps forward three days.
                    if (listen.RunDateTime.Ticks < now.Ticks)
                    {
                        try
                        {
                            RunObserver(1, listen.Observer, listen.Token);
                        }
                        catch (Exception ex)
                        {
                            FenroDex.Log("DJTimerService::TimeListenElapsed " + ex.ToString(), 10, "time");
                        }
                        // This runs after the try, so the listener advances whether or not the
                        // observer threw. Otherwise a failing observer would fire again on every
                        // tick.
                        CaleNextDateTime(listen);
                    }
                }
            }
        }
        /// <summary>
        /// Fires each alarm whose interval has elapsed since BeforeTicks, checked at the one-second
        /// tick.
        /// </summary>
        public void TimeAlarmElapsed()
        {
            DateTime now = FenroDex.GetNow();
            lock (m_alarmDic)
            {
                foreach (KeyValuePair<string, TimeAlarmClass> pair in this.m_alarmDic)
                {
                    TimeAlarmClass alarm = pair.Value;
                    if (alarm.BeforeTicks + alarm.Offsetticks <= now.Ticks)
                    {
                        // The next interval is measured from this tick, not from the due moment,
                        // so lateness adds up. With a 5-second offset, each firing lands on the
                        // first tick at least 5 seconds after the previous one. Because the reset
                        // comes before the call, a throwing observer still waits a full interval
                        // before it runs again.
                        alarm.BeforeTicks = now.Ticks;
                        try
                        {
                            RunObserver(2, alarm.Observer, alarm.Token);
                        }
                        catch (Exception ex)
                        {
                            FenroDex.Log("DJTimerService::TimeAlarmElapsed " + ex.ToString(), 10, "time");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the TIME event. Kind is 1 for clock listeners and 2 for alarms, Value carries the
        /// listener token, and the parameter table is empty. Exceptions thrown by Update propagate
        /// to the caller.
        /// </summary>
        public void RunObserver(int kind, IDJObserver observer, string token)
        {
            DateTime now = FenroDex.GetNow();
            StringBuilder unique = new StringBuilder();
            // Mesg holds the current time as the four-digit year followed by two-digit month, day,
            // hour, minute and second.
            unique.AppendFormat("{0}{1:00}{2:00}{3:00}{4:00}{5:00}", now.Year.ToString(), now.Month, now.Day, now.Hour, now.Minute, now.Second);
            Hashtable eventParam = new Hashtable();
            DJEventHead eventHead = new DJEventHead();
            eventHead.Urgent = 1;
            eventHead.Kind = kind;
            eventHead.EventName = "TIME";
            eventHead.Mesg = unique.ToString();
            eventHead.Value = token;
            //Invoke Observer
            observer.Update(eventHead, eventParam);
        }
        /// <summary>
        /// 添加计次监听器
        /// </summary>
        /// <param name="node"> 节点 </param>
        /// <param name="observer"> 监听器 </param>
        /// <returns></returns>
        public string AddAlarmListen(XmlNode node, IDJObserver observer)
        {
            string result = string.Empty;
            // timer_offset is read as whole seconds. A value of zero or below adds nothing and the
            // method returns an empty string.
            double offsetSecond = FenroDex.GetDataValueInt(node, "timer_offset", "0");
            if (offsetSecond > 0)
            {
                int initRunValue = FenroDex.GetDataValueInt(node, "timer_initRun", "0");
                // Only the value 1 requests an immediate first run.
                bool initRun = initRunValue == 1 ? true : false;
                string id = FenroDex.GetDataValue(node, "timer_id");
                string token = FenroDex.GetDataValue(node, "timer_token", id);
                result = AddAlarmListen(offsetSecond, initRun, token, id, observer);
            }
            return result;
        }
        /// <summary>
        /// 添加计次监听器
        /// </summary>
        /// <param name="offsetSecond"> 间隔秒数 </param>
        /// <param name="initRun"> 是否立即执行 </param>
        /// <param name="token"> 监听器token </param>
        /// <param name="id"> 监听器索引键值 </param>
        /// <param name="observer"> 监听器 </param>
        /// <returns></returns>
        public string AddAlarmListen(double offsetSecond, bool initRun, string token, string id, IDJObserver observer)
        {
            string result;
            DateTime now = FenroDex.GetNow();
            // An empty id gets a generated sequence number as its key. A non-empty id that already
            // exists replaces that entry, and the earlier observer is dropped.
            string keyToken = string.IsNullOrEmpty(id) ? CheckOutSequNum().ToString() : id;
            TimeAlarmClass alarm = new TimeAlarmClass();
            // Starting BeforeTicks at now means that, without initRun, the first firing comes one
            // full offset after adding.
            alarm.BeforeTicks = now.Ticks;
            // For example, 30 seconds gives 300000000 ticks. Tick values of present-day times
            // exceed 2^53, so the double rounds them to a multiple of 128 ticks, far below the
            // one-second check interval.
            alarm.Offsetticks = offsetSecond * TimeSpan.TicksPerSecond;
            alarm.InitRun = initRun;
            alarm.Observer = observer;
            alarm.Token = token;
            lock (m_alarmDic)
            {
                this.m_alarmDic[keyToken] = alarm;
            }
            // The immediate run happens on the calling thread after this method's lock is
            // released. An exception from the observer reaches the caller, but the alarm stays
            // registered.
            if (initRun)
            {
                RunObserver(2, observer, token);
            }
            result = keyToken;
            return result;
        }
        /// <summary>
        /// 删除计次监听器
        /// </summary>
        /// <param name="key"> 索引键 </param>
        /// <returns></returns>
        public int RemoveAlarmListen(string key)
        {
            // Returns 1 when the key existed and was removed, otherwise 0. A tick in progress
            // finishes its pass first because both use the same lock.
            int result = 0;
            lock (m_alarmDic)
            {
                if (m_alarmDic.ContainsKey(key))
                {
                    m_alarmDic.Remove(key);
                    result = 1;
                }
            }
            return result;
        }
        /// <summary>
        /// 添加定时监听器
        /// </summary>
        /// <param name="node"> 节点 </param>
        /// <param name="observer"> 监听器 </param>
        /// <returns></returns>
        public string AddTimeListen(XmlNode node, IDJObserver observer)
        {
            string result = string.Empty;
            int peri = FenroDex.GetDataValueInt(node, "timer_peri", "0"); //周期
            int delta = FenroDex.GetDataValueInt(node, "timer_delta", "1"); //延迟
            string id = FenroDex.GetDataValue(node, "timer_id"); 
            string token = FenroDex.GetDataValue(node, "timer_token", id);
            string sRandom = FenroDex.GetDataValue(node, "timer_random");
            string time = FenroDex.GetDataValue(node, "timer_time"); //时间
            // GetJoeTime may shift the configured time by a random delay before it is stored. An
            // empty time adds nothing and returns an empty string.
            time = GetJoeTime(time, sRandom);
            if (!string.IsNullOrEmpty(time))
            {
                result = AddTimeListen(peri, delta, time, token, id, observer);
            }
            return result;
        }
        /// <summary>
        /// 添加定时监听器
        /// </summary>
        /// <param name="peri"> 时间粒度值 0 日 10 周 20 月 </param>
        /// <param name="delta"> 时间间隔 天/星期/日期  </param>
        /// <param name="time"> 时间 20:10:30 </param>
        /// <param name="token"> 监听器token </param>
        /// <param name="id"> 监听器索引键值 </param>
        /// <param name="observer"> 监听器实例 </param>
        /// <returns></returns>
        public string AddTimeListen(int peri, int delta, string time, string token, string id, IDJObserver observer)
        {
            string result = null;
            // The first RunDateTime is computed here from peri, delta and time.
            TimeListenClass listen = GetTimeListenClass(peri, delta, time, token);
            if (listen != null)
            {
                listen.Observer = observer;
                // Same key rule as for alarms: an empty id gets a sequence number, and an existing
                // id is overwritten.
                string keyToken = string.IsNullOrEmpty(id) ? CheckOutSequNum().ToString() : id;
                lock (m_listenDic)
                {
                    this.m_listenDic[keyToken] = listen;
                }
                result = keyToken;
            }
            return result;
        }
        /// <summary>
        /// 删除定时监听器
        /// </summary>
        /// <param name="key"> 索引键 </param>
        /// <returns></returns>
        public int RemoveTimeListen(string key)
        {
            // Returns 1 when the key existed and was removed, otherwise 0.
            int result = 0;
            lock (m_listenDic)
            {
                if (m_listenDic.ContainsKey(key))
                {
                    m_listenDic.Remove(key);
                    result = 1;
                }
            }
            return result;
        }
        /// <summary>
        /// 删除定时监听器
        /// </summary>
        /// <param name="likeKey"> 模糊名称</param>
        /// <returns></returns>
        public int RemoveTimeListenLike(string likeKey)
        {
            // Removes every listener whose key contains likeKey as a substring and returns how
            // many were removed. An empty likeKey matches every key.
            int result = 0;
            lock (m_listenDic)
            {
                List<string> removes = new List<string>();
                foreach (KeyValuePair<string, TimeListenClass> pair in m_listenDic)
                {
                    string key = pair.Key;
                    if (key.Contains(likeKey))
                    {
                        removes.Add(key);
                    }
                }
                // Keys are collected first and removed in a second loop, because a
                // SortedDictionary cannot be changed while it is being enumerated.
                foreach (string key in removes)
                {
                    m_listenDic.Remove(key);
                    result++;
                }
            }
            return result;
        }
        /// <summary>
        /// 重新安排所有计次监听器
        /// </summary>
        /// <returns></returns>
        public void CaleAllAlarmListen()
        {
            // Rebuilds every alarm under the lock by re-adding it under its old key. BeforeTicks
            // restarts at now, so each countdown starts over. Alarms with InitRun fire once more
            // at once, while this lock is still held.
            lock (m_alarmDic)
            {
                SortedDictionary<string, TimeAlarmClass> cloneListen = new SortedDictionary<string, TimeAlarmClass>(DJComparer<string>.Ascend);
                foreach (KeyValuePair<string, TimeAlarmClass> pair in this.m_alarmDic)
                {
                    cloneListen.Add(pair.Key, pair.Value);
                }
                m_alarmDic.Clear();
                TimeAlarmClass alarm = null;
                foreach (KeyValuePair<string, TimeAlarmClass> pair in cloneListen)
                {
                    alarm = pair.Value;
                    // Dividing ticks back to seconds keeps fractions, since the value is a double;
                    // for example, 300000000 / 10000000 = 30.
                    AddAlarmListen(alarm.Offsetticks / TimeSpan.TicksPerSecond, alarm.InitRun, alarm.Token, pair.Key, alarm.Observer);
                }
            }
        }
        /// <summary>
        /// 重新安排所有定时监听器
        /// </summary>
        /// <returns></returns>
        public void CaleAllTimeListen()
        {
            // Recomputes each clock listener's RunDateTime from the current clock and its stored
            // period, delta and time, keeping keys and observers. Otherwise RunDateTime only moves
            // by fixed steps from its earlier value.
            lock (m_listenDic)
            {
                SortedDictionary<string, TimeListenClass> cloneListen = new SortedDictionary<string, TimeListenClass>();
                foreach (KeyValuePair<string, TimeListenClass> pair in this.m_listenDic)
                {
                    cloneListen.Add(pair.Key, pair.Value);
                }
                m_listenDic.Clear();
                TimeListenClass listen = null;
                foreach (KeyValuePair<string, TimeListenClass> pair in cloneListen)
                {
                    listen = pair.Value;
                    AddTimeListen(listen.Peri, listen.Delta, listen.Time, listen.Token, pair.Key, listen.Observer);
                }
            }
        }
        /// <summary>
        /// 根据定时信息获得计时监听器信息
        /// </summary>
        /// <param name="peri"> 时间粒度值 0 日 10 周 20 月 </param>
        /// <param name="delta"> 时间间隔 天/星期/日期  </param>
        /// <param name="time"> 时间 20:10:30 </param>
        /// <param name="token"> 监听器token </param>
        /// <returns></returns>
        private TimeListenClass GetTimeListenClass(int peri, int delta, string time, string token)
        {
            TimeListenClass listen = new TimeListenClass();
            listen.Peri = peri;
            listen.Delta = delta;
            listen.Time = time;
            listen.Token = token;
            // A peri that matches none of the cases leaves RunDateTime at DateTime.MinValue. That
            // is always earlier than now, and CaleNextDateTime leaves it unchanged, so such a
            // listener fires on every tick.
            switch (peri)
            {
                case DJConstant.TIME_PERI_LABEL_DAY:
                    {
                        DateTime paramTime = default(DateTime);
                        DateTime now = FenroDex.GetNow();
                        DJDateInfo.ConvertTime(time, out paramTime);
                        // Daily: if the parsed time is already past, the first run moves on by one
                        // day step. Delta is not used here, only between later runs.
                        if (now.Ticks > paramTime.Ticks)
                        {
                            paramTime = paramTime.AddDays(DJConstant.TIME_SIGN_STEP_DAY);
                        }
                        listen.RunDateTime = paramTime;
                        break;
                    }
                case DJConstant.TIME_PERI_LABEL_WEEK:
                    {
                        DateTime paramTime = default(DateTime);
                        DateTime now = FenroDex.GetNow();
                        DJDateInfo.ConvertTime(time, out paramTime);
                        // Weekly: DayOfWeek counts Sunday as 0. The parsed time moves within its
                        // week to weekday delta % WEEK_STEP. For example, a Wednesday (3) with a
                        // remainder of 1 gives a step of -2, back to Monday. If that moment is
                        // already past, the run moves on by one week step.
                        int nowStep = (int)(paramTime.DayOfWeek);
                        int paramStep = delta % DJConstant.WEEK_STEP;
                        paramStep -= nowStep;
                        paramTime = paramTime.AddDays(paramStep);
                        if (now.Ticks > paramTime.Ticks)
                        {
                            paramTime = paramTime.AddDays(DJConstant.TIME_SIGN_STEP_WEEK);
                        }
                        listen.RunDateTime = paramTime;
                        break;
                    }
                case DJConstant.TIME_PERI_LABEL_MONTH:
                    {
                        DateTime paramTime = default(DateTime);
                        StringBuilder date = new StringBuilder();
                        DateTime now = FenroDex.GetNow();
                        // Monthly: builds the first day of the current month, then adds delta
                        // days, so delta 14 gives the 15th. If that is already past, the run moves
                        // on by one month step.
                        date.AppendFormat("{0}{1}01", now.Year.ToString(), System.Convert.ToInt32(now.Month.ToString()));
                        DJDateInfo.ConvertDate(date.ToString(), out paramTime);
                        paramTime = paramTime.AddDays(delta);
                        if (now.Ticks > paramTime.Ticks)
                        {
                            paramTime = paramTime.AddMonths((int)DJConstant.TIME_SIGN_STEP_MONTH);
                        }
                        listen.RunDateTime = paramTime;
                        break;
                    }
            }
            return listen;
        }
        /// <summary>
        /// 下一次计算时间
        /// </summary>
        /// <param name="listen"> 监听器信息 </param>
        /// <returns></returns>
        private void CaleNextDateTime(TimeListenClass listen)
        {
            // Advances from the previous run time rather than from now, so the time of day is
            // kept. Daily runs move by Delta days, so Delta 2 means every other day, and a Delta
            // of 0 leaves the time unchanged. Weekly and monthly runs move by one fixed step.
            DateTime runDateTime = listen.RunDateTime;
            switch (listen.Peri)
            {
                case DJConstant.TIME_PERI_LABEL_DAY:
                    {
                        listen.RunDateTime = listen.RunDateTime.AddDays(listen.Delta);
                        break;
                    }
                case DJConstant.TIME_PERI_LABEL_WEEK:
                    {
                        listen.RunDateTime = listen.RunDateTime.AddDays(DJConstant.TIME_SIGN_STEP_WEEK);
                        break;
                    }
                case DJConstant.TIME_PERI_LABEL_MONTH:
                    {
                        listen.RunDateTime = listen.RunDateTime.AddMonths((int)DJConstant.TIME_SIGN_STEP_MONTH);
                        break;
                    }
            }
        }
        /// <summary>
        /// 生成串号
        /// </summary>
        /// <returns></returns>
        public long CheckOutSequNum()
        {
            return FenroDex.GetSequNum(ref this.m_timeSequ);
        }
        /// <summary>
        /// Adds a random delay to a time string, reading randomValue as total then step. With
        /// 600,60, stepNum is 10 and Random.Next(1, 10) yields 1 to 9, a delay of 60 to 540
        /// seconds. A total equal to one step always adds exactly one step. A total smaller than
        /// the step gives stepNum 0, and Random.Next(1, 0) throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetJoeTime(string time, string randomValue)
        {
            string result = time;
            string[] rands = FenroDex.GetDataValue(randomValue, ",", 0).Split(',');
            int randNum = FenroDex.GetDataValueInt(rands[0], "0");
            int randBase = FenroDex.GetDataValueInt(rands[1], "0");
            if (!string.IsNullOrEmpty(time))
            {
                DateTime paramTime = default(DateTime);
                DJDateInfo.ConvertTime(time, out paramTime);
                // When either number is 0, the time is only parsed and formatted again through
                // DJDateInfo.
                if (randNum != 0 && randBase != 0)
                {
                    int stepNum = randNum / randBase;
                    Random ran = new Random();
                    stepNum = ran.Next(1, stepNum);
                    paramTime = paramTime.AddSeconds(stepNum * randBase);
                }
                result = DJDateInfo.GetTimeInfo(paramTime, 0);
            }
            return result;
        }
        /// <summary>
        /// 监控事件队列执行情况
        /// </summary>
        /// <returns></returns>
        private void WatchProcessor()
        {
            int monitorTiggerFinish = DJConstant.WATCHPROCESSOR;
            int monitorTiggerFinishPercent = DJConstant.WATCHPROCESSOR_FINISH_PERCENT;
            Dictionary<string, StringBuilder> processCoornfoLogs = new Dictionary<string, StringBuilder>();
            Dictionary<string, StringBuilder> processCoornfoSpecs = new Dictionary<string, StringBuilder>();
            Dictionary<string, StringBuilder> processInfo = new Dictionary<string, StringBuilder>();
            Dictionary<string, StringBuilder> processTipInfo = new Dictionary<string, StringBuilder>();
            lock (this.m_watchProcessors)
            {
                foreach (KeyValuePair<int, DJEventProcessor> pair in this.m_watchProcessors)
                {
                    int code = pair.Key;
                    DJEventProcessor processor = pair.Value;
                    // Entries removed by RemoveWatchProcessor remain as null and are skipped.
                    if (processor != null)
                    {
                        string coornfoId = string.Format("{0}_{1}", processor.ToString(), code);
                        string processorThreadId = processor.ThreadId.ToString();
                        string processorKey = coornfoId;

                        int unFinishCount = processor.GetQueueCount();
                        // Hashtable keys are boxed ints compared by value, so Contains finds the
                        // Code stored on the previous pass. A new processor starts from 0.
                        int preFinishCount = m_watchProcessorOKs.Contains(code) ? (int)m_watchProcessorOKs[code] : 0;
                        int prevFinish = m_watchProcessorFinishs.Contains(code) ? (int)m_watchProcessorFinishs[code] : 0;
                        int nowFinishCount = processor.EventCount;
                        // Events finished since the last sample; for example, EventCount 1500 now
                        // and 1200 before gives 300. On the first sample this is the whole
                        // EventCount.
                        int finishCount = Math.Abs(nowFinishCount - preFinishCount);

                        {
                            StringBuilder log = new StringBuilder();
                            if (processor.GetEventNameCountInfo(log, 0, unFinishCount, finishCount))
                            {
                                processInfo[processorKey] = log;               
                            }
                        }
                        {
                            StringBuilder log = new StringBuilder();
                            if (processor.GetCostInfoLog(log, 0))
                            {
                                processCoornfoLogs[processorKey] = log;
                            }
                        }
                        {
                            StringBuilder log = new StringBuilder();
                            if (processor.GetMonitorInfoLog(log, 0))
                            {
                                processCoornfoSpecs[processorKey] = log;                              
                            }
                        }
                        {
                            bool hasOut = false;
                            int gap = finishCount - prevFinish;
                            // Growth of this interval over the last one as a truncated percentage.
                            // For example, 300 now after 200 before gives 100*100/200 = 50. With
                            // no previous interval it is 0, so the first sample never trips this
                            // check.
                            int percent = prevFinish > 0 ? gap * 100 / prevFinish : 0;
                            // hasOut lets each processor write at most one high-load line per
                            // sample. The growth check takes precedence over the queue-length
                            // check.
                            if (hasOut == false)
                            {
                                if (monitorTiggerFinishPercent > 0 && percent > monitorTiggerFinishPercent)
                                {
                                    hasOut = true;
                                    StringBuilder log = new StringBuilder();
                                    log.AppendFormat("{0} , Thread:({1}) , UnFinish:({2}) , Finsih:({3}) , PrevFinsih:({4}) , Percent:({5}) , Process:({6}) \r\n",
                                        FenroDex.GetCurrentTime(1),
                                        processorThreadId.PadLeft( 5, ' ') ,
                                        unFinishCount.ToString().PadLeft( 5, ' ') ,
                                        finishCount.ToString().PadLeft( 5, ' ') ,
                                        prevFinish.ToString().PadLeft( 5, ' ') ,
                                        percent.ToString().PadLeft( 5, ' ') ,
                                        coornfoId
                                        );
                                    processTipInfo[processorKey] = log;
                                }
                            }
                            if (hasOut == false)
                            {
                                // Queue-length alarm: the pending events have reached the
                                // WATCHPROCESSOR threshold.
                                if (monitorTiggerFinish > 0 && unFinishCount >= monitorTiggerFinish )
                                {
                                    hasOut = true;
                                    StringBuilder log = new StringBuilder();
                                    log.AppendFormat("{0} , Thread:({1}) , UnFinish:({2}) , Finsih:({3}) , PrevFinsih:({4}) , Percent:({5}) , Process:({6}) \r\n",
                                        FenroDex.GetCurrentTime(1),
                                        processorThreadId.PadLeft( 5, ' ') ,
                                        unFinishCount.ToString().PadLeft( 5, ' ') ,
                                        finishCount.ToString().PadLeft( 5, ' ') ,
                                        prevFinish.ToString().PadLeft( 5, ' ') ,
                                        percent.ToString().PadLeft( 5, ' ') ,
                                        coornfoId
                                        );
                                    processTipInfo[processorKey] = log;                                    
                                }
                            }
                        }
                        // Baselines are saved after the checks, so each pass compares against the
                        // one before it.
                        m_watchProcessorOKs[code] = nowFinishCount;
                        m_watchProcessorFinishs[code] = finishCount;
                    }
                }
            }
            {
                StringBuilder threadInfo = new StringBuilder();
                // The thread-pool summary is appended to monitor\trace\thread_pool on every
                // sample.
                FenroDex.GetThreadPoolInfo(threadInfo);
                string fileDir = string.Format("monitor\\{0}", "trace");
                {
                    StringBuilder log = new StringBuilder();
                    log.AppendFormat("{0} {1} \r\n", FenroDex.GetCurrentTime(1), threadInfo);
                    string fileName = string.Format("thread_pool");
                    FenroDex.LogToFile(log, fileDir, fileName, DJLogService.NOANY);
                }
            }
            // Cost, spec and event reports each go to one file per processor, named from its
            // ToString and Code and turned into a valid file name.
            foreach (KeyValuePair<string, StringBuilder> pair in processCoornfoLogs)
            {
                var fileName = pair.Key;
                fileName = FenroDex.GetValidFileName(fileName);
                string fileDir = string.Format("monitor\\{0}", "queue\\cost");
                var log = pair.Value;            
                FenroDex.LogToFile(log, fileDir, fileName, DJLogService.NOANY);
            }
            foreach (KeyValuePair<string, StringBuilder> pair in processCoornfoSpecs)
            {
                var fileName = pair.Key;
                fileName = FenroDex.GetValidFileName(fileName);
                string fileDir = string.Format("monitor\\{0}", "queue\\spec");
                var log = pair.Value;            
                FenroDex.LogToFile(log, fileDir, fileName, DJLogService.NOANY);
            }
            {
                foreach (KeyValuePair<string, StringBuilder> pair in processInfo)
                {
                    var fileName = pair.Key;
                    fileName = FenroDex.GetValidFileName(fileName);
                    string fileDir = string.Format("monitor\\{0}", "queue\\event");
                    var log = pair.Value;
                    FenroDex.LogToFile(log, fileDir, fileName, DJLogService.NOANY);
                }
            }
            {
                foreach (KeyValuePair<string, StringBuilder> pair in processTipInfo)
                {
                    // All high-load lines share one file, named from the first two characters of
                    // GetCurrentTime(2).
                    string fileName = FenroDex.GetCurrentTime(2).Substring(0, 2);
                    fileName = FenroDex.GetValidFileName(fileName);
                    string fileDir = string.Format("monitor\\{0}", "queue\\hight");
                    var log = pair.Value;
                    FenroDex.LogToFile(log, fileDir, fileName, DJLogService.NOANY);
                }
            }
        }
        public void AddWatchProcessor(DJEventProcessor processor)
        {
            lock (this.m_watchProcessors)
            {
                // Registers the processor under its Code, replacing any processor already there.
                m_watchProcessors[processor.Code] = processor;
            }
        }
        public void RemoveWatchProcessor(DJEventProcessor processor)
        {
            lock (this.m_watchProcessors)
            {
                // The slot is set to null rather than removed, so the baselines in both Hashtables
                // stay for that Code. A processor later added with the same Code is compared
                // against them.
                m_watchProcessors[processor.Code] = null;
            }
        }
        /// <summary>
        /// Schedule of one clock listener. Peri selects day, week or month handling, Delta and Time
        /// are kept so CaleAllTimeListen can recompute, and RunDateTime is the next due moment.
        /// </summary>
        private class TimeListenClass
        {
            public int Peri;
            public int Delta;
            public string Time;
            public string Token;
            public DateTime RunDateTime;
            public IDJObserver Observer;
        }
        /// <summary>
        /// One interval alarm. BeforeTicks is the creation or last firing time and Offsetticks the
        /// interval, both in ticks held as double.
        /// </summary>
        private class TimeAlarmClass
        {
            public double BeforeTicks;
            public double Offsetticks;
            public bool InitRun;
            public string Token;
            public IDJObserver Observer;
        }
    }
}
