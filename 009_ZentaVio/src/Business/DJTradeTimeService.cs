/*
 * Keeps, for each trade code in a comma-separated list, a calendar of work days and a current
 * trading-state record, and rebuilds both on timer events. InitializeService registers the
 * configured timers and then runs CalculateTradeTime, which builds exchange data and session
 * configs (both supplied by overrides of the virtual methods) and the per-day records in
 * m_holidays. CreateTradeTimeInfo then places the current moment among the session windows and
 * stores one DJTradeTimeInfo per code in m_tradeTimeInfos. CreateHistory and CreateTradeTimeInfo
 * handle each code twice: as itself and as its integer value plus 10000. The steps must run in
 * this order, because each one reads the dictionaries the previous one filled, and each rebuild
 * swaps in a whole new dictionary.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Messaging;

namespace ZentaVio.Business
{
    /// <summary>
    /// 交易日时间管理服务
    /// </summary>
    public class DJTradeTimeService : DJEventProcessor, IDJService, IDJObserver
    {

        #region 成员属性
        /// <summary>
        /// 交易码
        /// </summary>
        private String m_tts = String.Empty;

        /// <summary>
        /// 工作日信息（上一个交易日）
        /// </summary>
        private int m_previousTradeDays = 20;

        /// <summary>
        /// 工作日信息（下一个交易日）
        /// </summary>
        private int m_nextTradeDays = 20;

        /// <summary>
        /// sessionID - DJTradeTimeSession
        /// </summary>
        private Dictionary<string, Dictionary<int, DJTradeTimeSession>> m_tradeTimeSessions = new Dictionary<string, Dictionary<int, DJTradeTimeSession>>();

        /// <summary>
        /// exchid - conid
        /// </summary>
        private Dictionary<string, string> m_exchIDs = new Dictionary<string, string>();

        /// <summary>
        /// date - case
        /// </summary>
        private Dictionary<string, Dictionary<int, DJTradeTimeHoliday>> m_holidays = new Dictionary<string, Dictionary<int, DJTradeTimeHoliday>>();

        /// <summary>
        /// TT - DJTradeTimeInfo
        /// </summary>
        private Dictionary<string, DJTradeTimeInfo> m_tradeTimeInfos = new Dictionary<string, DJTradeTimeInfo>();
        #endregion

        #region 成员属性
        /// <summary>
        /// 交易码
        /// </summary>
        public object Token { get; set; }

        /// <summary>
        /// 服务名
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// 观察者名
        /// </summary>
        public string ObserverName { get; set; }

        /// <summary>
        /// 上K线交易日的天数
        /// </summary>
        public int PreviousTradeDays
        {
            // Starts at 20. InitializeService overwrites it from the previousDays entry of the
            // config node, passing the current value as the fallback text.
            get { return m_previousTradeDays; }
        }

        /// <summary>
        /// 下K线交易日的天数
        /// </summary>
        public int NextTradeDays
        {
            // Starts at 20. InitializeService overwrites it from the nextDays entry in the same
            // way as PreviousTradeDays.
            get { return m_nextTradeDays; }
        }

        /// <summary>
        /// 交易码
        /// </summary>
        public String TTs
        {
            // When tts is null or empty, CalculateTradeTime, SetTimeListen, CreateHistory and
            // CreateTradeTimeInfo fall back to this list. GetTradeTimeInfos and
            // GetTradeTimeInfoMessage always walk it.
            get { return m_tts; }
            // Setting the list rebuilds nothing by itself. New codes take effect when
            // CalculateTradeTime and CreateTradeTimeInfo next run, for example from ProcessTIME.
            set { m_tts = value; }
        }

        /// <summary>
        /// sessionID - DJTradeTimeSession
        /// </summary>
        public Dictionary<string, Dictionary<int, DJTradeTimeSession>> TradeTimeSessions
        {
            // Maps a trade code to its sessions, keyed by an int. CreateTimeOtherInfoBefore and
            // CreateTimeOtherInfoAfter read key 0, and CreateTimeOtherInfo reads a key it derives
            // from a Sessiion number, so the keys have to line up with those numbers. The base
            // CreateTradeTimeSession adds nothing, so the entries come from an override or from
            // this setter.
            get { return m_tradeTimeSessions; }
            set { m_tradeTimeSessions = value; }
        }

        /// <summary>
        /// exchid - conid
        /// </summary>
        public Dictionary<string, string> ExchIDs
        {
            get { return m_exchIDs; }
            set { m_exchIDs = value; }
        }

        /// <summary>
        /// date - case
        /// </summary>
        public Dictionary<string, Dictionary<int, DJTradeTimeHoliday>> Holidays
        {
            // Maps a trade code, and each derived code plus 10000, to day records. The records are
            // keyed by the integer form of the date text that DJDateInfo.GetDate(day, 10)
            // produces. CreateHistory replaces the whole outer dictionary at the end of each run.
            get { return m_holidays; }
            set { m_holidays = value; }
        }

        /// <summary>
        /// TT - DJTradeTimeInfo
        /// </summary>
        public Dictionary<string, DJTradeTimeInfo> TradeTimeInfos
        {
            // Maps a trade code to the last state that CalculateTradeTimeInfo computed.
            // CreateTradeTimeInfo fills a copy and swaps it in whole, so readers see either the
            // old dictionary or the new one.
            get { return m_tradeTimeInfos; }
            set { m_tradeTimeInfos = value; }
        }
        #endregion

        #region 成员方法
        /// <summary>
        /// 过滤
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="itemMap">消息体</param>
        /// <returns></returns>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            // Returns true for any head and body.
            return true;
        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="itemMap">消息体</param>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            // Wraps only the event head in a fresh DJEventContent and hands it to SendMessage;
            // anything in itemMap is not carried along.
            DJEventContent e;
            e = default(DJEventContent);
            e.Head = head;
            SendMessage(e);
        }
        /// <summary>
        /// 启动服务初始化
        /// </summary>
        /// <returns>0：成功 !0：失败</returns>
        public virtual int InitializeService()
        {
            // In the chain below, a positive value counts as success. Each later step runs only
            // while the previous one returned more than zero, and the first zero or negative
            // result is returned unchanged.
            int iResult = 1;
            XmlNode timeConfig = null;
            XmlNode confNode = Config.ConfNode;

            #region 设置定时监听参数
            //加载时间监听服务
            XmlNodeList xnList = confNode.SelectNodes("Times/Time");
            for (int xnIndex = 0; xnIndex < xnList.Count; xnIndex++)
            {
                timeConfig = xnList[xnIndex];
                DJTimerService service = DJSingleton<DJTimerService>.Instance();
                service.AddTimeListen(timeConfig, this);
            }
            #endregion

            #region 设置交易码列表
            // The current values of 20 are passed as fallback text, so a config without
            // previousDays or nextDays keeps them.
            m_previousTradeDays =
                FenroDex.GetDataValueInt(confNode, "previousDays", m_previousTradeDays.ToString());
            m_nextTradeDays = 
                FenroDex.GetDataValueInt(confNode, "nextDays", m_nextTradeDays.ToString());
            #endregion

            TTimeout = 1000;
            
            // The order matters: CreateTradeTimeInfo looks up both m_tradeTimeSessions and
            // m_holidays, which CalculateTradeTime fills. Passing null makes both calls use the
            // TTs list.
            if (iResult > 0) iResult = CalculateTradeTime(null);
            if (iResult > 0) iResult = CreateTradeTimeInfo(null, DateTime.Now);
            // InitializeTask is reached whenever the calendar build succeeded, because
            // CreateTradeTimeInfo returns 1 in every case.
            if (iResult > 0) iResult = InitializeTask();

            return iResult;
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        private void Clear()
        {
        }
        /// <summary>
        /// 计算交易时间
        /// </summary>
        /// <param name="tts">交易码串</param>
        /// <returns>计算结果</returns>
        public int CalculateTradeTime(string tts)
        {
            // Rebuilds the calendar for the codes in tts, or for the TTs list when tts is null or
            // empty. The result is positive only when every step succeeded, and the timer listens
            // are reset only in that case.
            int iResult = 1;

            Clear();
            // The base CreateExchInfo and CreateTradeTimeSession return 1 without doing anything.
            // Without an override, the chain reaches CreateHistory with whatever sessions are
            // already stored.
            if (iResult > 0) iResult = CreateExchInfo();
            if (iResult > 0) iResult = CreateTradeTimeSession(tts);
            // CreateHistory returns 0 only when neither a code nor a derived code produced a
            // calendar; a single success is enough for the chain to continue.
            if (iResult > 0) iResult = CreateHistory(tts, DateTime.Now);

            if (iResult > 0) SetTimeListen(tts);

            return iResult;
        }

        /// <summary>
        /// 创建时间监听
        /// </summary>
        /// <param name="tts">交易码</param>
        /// <returns></returns>
        private void SetTimeListen(string tts)
        {
            // Registers one timer per session of each listed code, at five minutes past that
            // session's EndTime, so a rebuild follows each session close. All earlier listens of
            // this kind are removed first, so repeated calls replace the listens rather than add
            // to them.
            Dictionary<string, Dictionary<int, DJTradeTimeSession>> tradeTimeSessions = m_tradeTimeSessions;
            string listenName = "TRADETIMESERVICE";

            DJTimerService service = DJSingleton<DJTimerService>.Instance();
            service.RemoveTimeListenLike(listenName);

            tts = String.IsNullOrEmpty(tts) ? m_tts : tts;
            // Only the codes in this split list get listens; the derived codes that CreateHistory
            // also builds are not added here. An empty list yields a single empty code.
            foreach (String tt in tts.Split(','))
            {
                // Codes without a session entry are skipped without logging.
                if (tradeTimeSessions.ContainsKey(tt))
                {
                    Dictionary<int, DJTradeTimeSession> sessions = tradeTimeSessions[tt];
                    foreach (KeyValuePair<int, DJTradeTimeSession> kvp in sessions)
                    {
                        // Example: code 0 with session key 1 gives the name 0_1_TRADETIMESERVICE.
                        // The name contains listenName, which is what the removal at the top of
                        // this method matches on its next call.
                        String name = tt + "_" + kvp.Key + "_" + listenName;
                        DateTime dt = DateTime.Now;
                        DJDateInfo.ConvertTime(kvp.Value.EndTime.ToString(), out dt);  //15:10-16:00
                        // The five minutes are added after EndTime is converted, so an EndTime of
                        // 15:00:00 schedules the listen at 15:05:00.
                        String timeInfo = DJDateInfo.GetTimeInfo(dt.AddMinutes(5), 0);    //15:15:00

                        //每个交易结束后5分钟来清理缓存
                        service.AddTimeListen(0, 1, timeInfo, tt, name, this);
                    }
                }
            }
        }

        /// <summary>
        /// 创建交易所
        /// </summary>
        /// <returns>创建结果</returns>
        public virtual int CreateExchInfo()
        {
            // Returns 1 without changing any state; any exchange data has to come from an
            // override.
            return 1;
        }

        /// <summary>
        /// 创建交易时间段
        /// </summary>
        /// <param name="tts">交易码</param>
        /// <returns>创建结果</returns>
        public virtual int CreateTradeTimeSession(String tts)
        {
            // Returns 1 without adding sessions. Unless an override or the TradeTimeSessions
            // setter fills m_tradeTimeSessions, CalculateWorkDate finds no codes.
            return 1;
        }

        /// <summary>
        /// 获取历史交易日
        /// </summary>
        /// <param name="tt">交易码</param>
        /// <param name="baseDT">基准时间</param>
        /// <param name="isTW">true:国内股指期货夜盘</param>
        /// <returns>创建结果</returns>
        public virtual SortedDictionary<int, int> GetWorkDates(string tt, DateTime baseDT, bool isTW)
        {
            // Returns an empty dictionary, which makes CalculateWorkDate return null for the code.
            // An override has to return the work dates as values, ascending in key order, because
            // only the values are used and the first and last of them bound the calendar.
            SortedDictionary<int, int> sdWorkDates = new SortedDictionary<int, int>();
            return sdWorkDates;
        }

        /// <summary>
        /// 计算工作日信息
        /// </summary>
        /// <param name="baseDT">基准时间</param>
        /// <returns>创建结果</returns>
        private Dictionary<int, DJTradeTimeHoliday> CalculateWorkDate(string tt, DateTime baseDT, bool isTW)
        {
            // Builds one DJTradeTimeHoliday for every calendar day between the first and last work
            // date from GetWorkDates. Each record gets the session times of that day and its two
            // neighbours. The method then marks the work days and links each day to the work days
            // around it. Returns null when the code has no sessions or GetWorkDates returns
            // nothing.
            Dictionary<int, DJTradeTimeHoliday> holidays = null;
            var tradeTimeSessions = m_tradeTimeSessions;
            if (tradeTimeSessions.ContainsKey(tt))
            {
                //获取baseTime前后的20个交易日
                SortedDictionary<int, int> sdWorkDates = GetWorkDates(tt, baseDT, isTW);
                // An empty work-date set leaves holidays null, which CreateHistory logs as an
                // error for the code.
                if (sdWorkDates.Count > 0)
                {
                    int itemNum = 0;
                    int[] arrayWorkDate = new int[sdWorkDates.Count];
                    foreach (KeyValuePair<int, int> kvp in sdWorkDates)
                    {
                        // DJDateInfo.GetDate turns each date value into a day number that can be
                        // stepped by one. The loops below walk calendar days with ++ and map each
                        // day back to its key with GetDate(day, 10).
                        arrayWorkDate[itemNum++] = DJDateInfo.GetDate(kvp.Value.ToString());
                    }

                    // These are the earliest and latest days only if the values ascend in key
                    // order; every range below depends on that.
                    var startIdx = arrayWorkDate[0];
                    var endIdx = arrayWorkDate[arrayWorkDate.Length - 1];
                    DJTradeTimeHoliday tmpHoliday = null;

                    Dictionary<int, DJTradeTimeHoliday> holidays2 = new Dictionary<int, DJTradeTimeHoliday>();
                    Dictionary<int, DJTradeTimeSession> sessions = tradeTimeSessions[tt];

                    // Creates a record for every calendar day in the range, non-work days
                    // included, so later lookups by day key find an entry for any date inside the
                    // range.
                    for (var i = startIdx; i <= endIdx; ++i)
                    {
                        var j = i;
                        tmpHoliday = new DJTradeTimeHoliday();
                        tmpHoliday.Date = FenroDex.GetDataValueInt(DJDateInfo.GetDate(j, 10), "0");
                        holidays2[tmpHoliday.Date] = tmpHoliday;

                        //此考虑夜盘
                        for (j = j - 1; j <= (i + 1); ++j)
                        {
                            // baseDT is reused here as the date of the day being filled; its
                            // original value is not needed after GetWorkDates.
                            DJDateInfo.ConvertDate(DJDateInfo.GetDate(j, 0), out baseDT);
                            foreach (KeyValuePair<int, DJTradeTimeSession> kvp in sessions)
                            {
                                DJTradeTimeSession tradeTimeSession = kvp.Value;
                                DJTradeTimeSessionDateTime dt = this.CreateTradeTimeSessionDateTime(tradeTimeSession, baseDT);
                                // Copies the session number onto the computed times, because
                                // GetSessionID derives its result from it.
                                dt.Sessiion = tradeTimeSession.Sessiion;

                                tmpHoliday.Sessions.Add(dt);
                            }
                        }
                    }
                    //工作日前后两个工作日
                    int arrayWorkDateLen = arrayWorkDate.Length;
                    // For the work date at position i, the four blocks below write links into day
                    // ranges around it. Example with work days 100, 103 and 104: days 101 to 103
                    // get PreviousWorkDate1 100, day 104 gets PreviousWorkDate2 100, days 100 to
                    // 102 get NextWorkDate1 103 and NextWorkDate2 104, and day 103 gets
                    // NextWorkDate1 104. A work day's NextWorkDate1 is therefore the following
                    // work day, not the day itself.
                    for (int i = 0; i < arrayWorkDate.Length; ++i)
                    {
                        var remoteKey = arrayWorkDate[i];
                        var remoteKey2 = FenroDex.GetDataValueInt(DJDateInfo.GetDate(remoteKey, 10), "0");
                        // Only the work days get IsWork set; this loop leaves that field alone on
                        // every other day.
                        holidays2[remoteKey2].IsWork = true;

                        startIdx = i;
                        endIdx = startIdx + 1;
                        // The bounds checks skip any link that would reach past either end of the
                        // array, so days near the edges of the range keep those link fields unset.
                        if (startIdx >= 0 && endIdx < arrayWorkDateLen)
                        {
                            // Covers the days after work date i, up to and including work date i +
                            // 1; all of them get i as their first previous work date.
                            startIdx = arrayWorkDate[startIdx] + 1;
                            endIdx = arrayWorkDate[endIdx];
                            for (var j = startIdx; j <= endIdx; ++j)
                            {
                                var localKey = FenroDex.GetDataValueInt(DJDateInfo.GetDate(j, 10), "0");
                                holidays2[localKey].PreviousWorkDate1 = remoteKey2;
                            }
                        }
                        startIdx = i + 1;
                        endIdx = startIdx + 1;
                        if (startIdx >= 0 && endIdx < arrayWorkDateLen)
                        {
                            // Covers the days after work date i + 1, up to and including work date
                            // i + 2; all of them get i as their second previous work date.
                            startIdx = arrayWorkDate[startIdx] + 1;
                            endIdx = arrayWorkDate[endIdx];
                            for (var j = startIdx; j <= endIdx; ++j)
                            {
                                var localKey = FenroDex.GetDataValueInt(DJDateInfo.GetDate(j, 10), "0");
                                holidays2[localKey].PreviousWorkDate2 = remoteKey2;
                            }
                        }
                        endIdx = startIdx = i;
                        startIdx = startIdx - 1;
                        if (startIdx >= 0 && endIdx < arrayWorkDateLen)
                        {
                            // Covers the days from work date i - 1 up to the day before work date
                            // i; all of them get i as their first next work date.
                            startIdx = arrayWorkDate[startIdx];
                            endIdx = arrayWorkDate[endIdx] - 1;
                            for (var j = startIdx; j <= endIdx; ++j)
                            {
                                var localKey = FenroDex.GetDataValueInt(DJDateInfo.GetDate(j, 10), "0");
                                holidays2[localKey].NextWorkDate1 = remoteKey2;
                            }
                        }
                        endIdx = startIdx = i - 1;
                        startIdx = startIdx - 1;
                        if (startIdx >= 0 && endIdx < arrayWorkDateLen)
                        {
                            // Covers the days from work date i - 2 up to the day before work date
                            // i - 1; all of them get i as their second next work date.
                            startIdx = arrayWorkDate[startIdx];
                            endIdx = arrayWorkDate[endIdx] - 1;
                            for (var j = startIdx; j <= endIdx; ++j)
                            {
                                var localKey = FenroDex.GetDataValueInt(DJDateInfo.GetDate(j, 10), "0");
                                holidays2[localKey].NextWorkDate2 = remoteKey2;
                            }
                        }
                    }

                    holidays = holidays2;
                }
            }

            return holidays;
        }

        /// <summary>
        /// 计算历史交易日信息
        /// </summary>
        /// <param name="tts">交易码</param>
        /// <param name="baseDT">基准时间</param>
        /// <returns>创建结果</returns>
        private int CreateHistory(string tts, DateTime baseDT)
        {
            // Starts at 0 and becomes 1 as soon as any code or derived code yields a calendar, so
            // the method reports failure only when all of them fail.
            int rc = 0;

            // Copies the existing entries into a new dictionary, so codes outside this call keep
            // their calendars and a failed code keeps its old one. The copy is swapped in at the
            // end.
            Dictionary<string, Dictionary<int, DJTradeTimeHoliday>> wdHolidays = new Dictionary<string, Dictionary<int, DJTradeTimeHoliday>>();
            var holidays = m_holidays;
            foreach (var holiday in holidays)
            {
                wdHolidays[holiday.Key] = holiday.Value;
            }

            tts = String.IsNullOrEmpty(tts) ? m_tts : tts;

            // With an empty list, Split yields one empty code. It is looked up like any other code
            // and usually gives null for both calls, which is logged.
            foreach (String tt in tts.Split(','))
            { 
                String subTT = String.Empty;
                Dictionary<int, DJTradeTimeHoliday> workDates = null;
                subTT = tt;
                // The code itself is built with isTW false.
                workDates = CalculateWorkDate(subTT, baseDT, false);
                if (workDates != null)
                {
                    rc = 1;
                    wdHolidays[subTT] = workDates;
                }
                else
                {
                    StringBuilder sb2 = new StringBuilder();
                    sb2.AppendFormat("DJTradeTimeService::CreateHistory Error (TT:{0})", subTT);
                    FenroDex.Log(sb2, 10);
                }

                // The derived code is the code's integer value plus 10000, built with isTW true;
                // for example, 0 gives 10000 and 2 gives 10002.
                subTT = (FenroDex.GetDataValueInt(tt, "0") + 10000).ToString();
                workDates = CalculateWorkDate(subTT, baseDT, true);
                if (workDates != null)
                {
                    rc = 1;
                    wdHolidays[subTT] = workDates;
                }
                else
                {
                    StringBuilder sb2 = new StringBuilder();
                    sb2.AppendFormat("DJTradeTimeService::CreateHistory Error (TT:{0})", subTT);
                    FenroDex.Log(sb2, 10);
                }
            }

            
            // The swap is the only write to m_holidays in this method, so readers never see the
            // new dictionary while it is still being filled.
            m_holidays = wdHolidays;

            return rc;
        }

        /// <summary>
        /// 计算交易码时间信息
        /// </summary>
        /// <param name="baseDT">基准时间</param>
        /// <returns>创建结果</returns>
        private DJTradeTimeInfo CalculateTradeTimeInfo(string tt, DateTime baseDT)
        {
            // Returns null when either dictionary lacks the code, when baseDT falls in none of the
            // six spans below, or when anything inside the try throws; the error is logged.
            DJTradeTimeInfo info2 = null;
            //构建最新的额交易码维护表
            var tradeTimeSessions = m_tradeTimeSessions;
            var holidays = m_holidays;
            if (tradeTimeSessions.ContainsKey(tt)
                && holidays.ContainsKey(tt))
            {
                //Time该交易码对应的工作日信息
                //key为时间，Value为工作日信息
                var wdHoliday = holidays[tt];

                //获取上一个交易周期的时间范围
                //注意夜盘，比如,23:00-01:00
                var infoSession = this.GetSessionDateTimeRange(tt, baseDT);
                var switchTimeDT = infoSession.SwitchDateTime;
                var startTimeDT = infoSession.StartDateTime;
                var endTimeDT = infoSession.EndDateTime;
                var tradeEndTimeDT = infoSession.TradeEndDateTime;
                try
                {
                    // Shifting today's times by one day builds yesterday's and tomorrow's windows.
                    // The six checks split the time from yesterday's start to tomorrow's start
                    // into in-session, after-session and before-session spans. Example with switch
                    // 09:00, start 09:30 and end 15:00: 08:00 falls in yesterday's after span,
                    // 09:10 in today's before span, 10:00 in today's session, and 16:00 in today's
                    // after span, which runs until 09:00 tomorrow.
                    var startZTimeDT = startTimeDT.AddDays(-1);
                    var endZTimeDT = endTimeDT.AddDays(-1);
                    var switchTimeDT2 = switchTimeDT.AddDays(1);
                    var startTimeDT2 = startTimeDT.AddDays(1);
                    var endTimeDT2 = endTimeDT.AddDays(1);
                    DJTradeTimeInfo info = null;
                    // baseDT2 becomes the start of the chosen window; it picks the day whose
                    // calendar record decides the state below.
                    var baseDT2 = baseDT;
                    if (startZTimeDT <= baseDT && baseDT < endZTimeDT)
                    {
                        info = CreateTimeInfo(tt, startZTimeDT, endZTimeDT, baseDT, tradeEndTimeDT);
                        baseDT2 = startZTimeDT;
                    }
                    else if (endZTimeDT <= baseDT && baseDT < switchTimeDT)
                    {
                        info = CreateTimeInfoAfter(tt, startZTimeDT, endZTimeDT);
                        baseDT2 = startZTimeDT;
                    }
                    else if (switchTimeDT <= baseDT && baseDT < startTimeDT)
                    {
                        info = CreateTimeInfoBefore(tt, startTimeDT, endTimeDT);
                        baseDT2 = startTimeDT;
                    }
                    else if (startTimeDT <= baseDT && baseDT < endTimeDT)
                    {
                        info = CreateTimeInfo(tt, startTimeDT, endTimeDT, baseDT, tradeEndTimeDT);
                        baseDT2 = startTimeDT;
                    }
                    else if (endTimeDT <= baseDT && baseDT < switchTimeDT2)
                    {
                        info = CreateTimeInfoAfter(tt, startTimeDT, endTimeDT);
                        baseDT2 = startTimeDT;
                    }
                    else if (switchTimeDT2 <= baseDT && baseDT < startTimeDT2)
                    {
                        info = CreateTimeInfoBefore(tt, startTimeDT2, endTimeDT2);
                        baseDT2 = startTimeDT2;
                    }

                    if (info != null)
                    {
                        info.TT = tt;
                        info.CreateTime = baseDT;
                        //证券交易日循环！中间 交易 其他时间
                        DateTime infoDT = baseDT2;
                        // Uses the same GetDateInfo(..., 10) text as the calendar keys, so the
                        // lookup finds the record for the day of the window start.
                        int infoKey = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(infoDT, 10), "0");
                        DJTradeTimeHoliday wdInfo = wdHoliday.ContainsKey(infoKey) ? wdHoliday[infoKey] : null;
                        // On a non-work day the before-session texts are used, even when baseDT
                        // lies inside a session window.
                        if (wdInfo != null && wdInfo.IsWork == false)
                        {
                            //处理非交易日
                            CreateTimeOtherInfoBefore(tt, info, baseDT);
                        }
                        else
                        {
                            // Inside any of the three session windows, the state comes from the
                            // current session through CreateTimeOtherInfo. In the before and after
                            // spans, CreateTimeOtherInfoBefore fills the texts from session key 0.
                            if ((startZTimeDT <= baseDT && baseDT < endZTimeDT)
                                || (startTimeDT <= baseDT && baseDT < endTimeDT)
                                || (startTimeDT2 <= baseDT && baseDT < endTimeDT2))
                            {
                                CreateTimeOtherInfo(tt, info, baseDT);
                            }
                            else
                            {
                                CreateTimeOtherInfoBefore(tt, info, baseDT);
                            }
                        }
                    }

                    info2 = info;
                }
                catch (Exception)
                {
                    // Reached, for example, when CreateTimeOtherInfo finds no session under its
                    // derived key, or when an empty session list leaves the end at
                    // DateTime.MinValue and AddDays(-1) overflows. info2 stays null, and
                    // CreateTradeTimeInfo logs the code again.
                    StringBuilder sbInfo = new StringBuilder();
                    sbInfo.AppendFormat("DJTradeTimeService::CalculateTradeTimeInfo Error (TT:{0})(DT:{1})(startTimeDT:{2})(endTimeDT:{3})", tt,baseDT,startTimeDT, endTimeDT);

                    FenroDex.Log(sbInfo.ToString(), 10);
                }
            }
            return info2;
        }

        /// <summary>
        /// 计算交易码时间信息
        /// </summary>
        /// <param name="baseDT">基准时间</param>
        /// <returns>创建结果</returns>
        private int CreateTradeTimeInfo(string tts, DateTime baseDT)
        {
            // Always returns 1. A failure for a code shows only in the log, and that code's
            // previous entry stays in place.
            int rc = 1;

            // Copies the current entries first, so codes outside this call and codes that fail
            // keep their last state. The new dictionary replaces the field in one assignment at
            // the end.
            Dictionary<string, DJTradeTimeInfo> wdTradeTimeInfos = new Dictionary<string, DJTradeTimeInfo>();
            var tradeTimeInfos = m_tradeTimeInfos;
            foreach (var tradeTimeInfo in tradeTimeInfos)
            {
                wdTradeTimeInfos[tradeTimeInfo.Key] = tradeTimeInfo.Value;
            }

            tts = String.IsNullOrEmpty(tts) ? m_tts : tts;

            foreach (String tt in tts.Split(','))
            {
                DJTradeTimeInfo info = null;
                String subTT = String.Empty;
                subTT = tt;
                info = CalculateTradeTimeInfo(subTT, baseDT);
                if (info != null)
                {
                    wdTradeTimeInfos[subTT] = info;
                }
                else
                {
                    StringBuilder sb2 = new StringBuilder();
                    sb2.AppendFormat("DJTradeTimeService::CreateTradeTimeInfo Error (TT:{0})", subTT);
                    FenroDex.Log(sb2, 10);
                }

                // Also recomputes the derived code, the integer value plus 10000, which has its
                // own calendar from CreateHistory.
                subTT = (FenroDex.GetDataValueInt(tt, "0") + 10000).ToString();
                info = CalculateTradeTimeInfo(subTT, baseDT);
                if (info != null)
                {
                    wdTradeTimeInfos[subTT] = info;
                }
                else
                {
                    StringBuilder sb2 = new StringBuilder();
                    sb2.AppendFormat("DJTradeTimeService::CreateTradeTimeInfo Error (TT:{0})", subTT);
                    FenroDex.Log(sb2, 10);
                }
            }

            m_tradeTimeInfos = wdTradeTimeInfos;
            return rc;
        }

        /// <summary>
        /// 创建时间段的时间实例
        /// </summary>
        /// <param name="tradeTimeSession">时间段配置</param>
        /// <param name="baseDT">基准时间</param>
        /// <returns>创建结果</returns>
        private DJTradeTimeSessionDateTime CreateTradeTimeSessionDateTime(DJTradeTimeSession tradeTimeSession, DateTime baseDT)
        {
            // Turns one session's HHmmss integers into DateTimes on baseDT's date. End, retry end
            // and trade end move to the next day when they come before the start on the clock.
            // Example: start 210000 and end 23000 give 21:00:00 on baseDT's date and 02:30:00 on
            // the following day. Values are padded to six digits first, so 93000 reads as
            // 09:30:00.
            DJTradeTimeSessionDateTime tradeTimeSessionDT = null;
            DJTradeTimeSessionDateTime dt = new DJTradeTimeSessionDateTime();

            //生成交易时段时间
            String leftTime = String.Empty;
            leftTime = DJDateInfo.GetTimeInfo(tradeTimeSession.StartTime.ToString().PadLeft(6, '0'), 2);
            int hours = Convert.ToInt32(leftTime.Substring(0, 2));
            int miniutes = Convert.ToInt32(leftTime.Substring(2, 2));
            int seconds = Convert.ToInt32(leftTime.Substring(4, 2));
            DateTime startTimeDT = new DateTime(baseDT.Year, baseDT.Month, baseDT.Day, hours, miniutes, seconds);
            dt.StartDateTime = startTimeDT;

            leftTime = DJDateInfo.GetTimeInfo(tradeTimeSession.SwitchTime.ToString().PadLeft(6, '0'), 2);
            hours = Convert.ToInt32(leftTime.Substring(0, 2));
            miniutes = Convert.ToInt32(leftTime.Substring(2, 2));
            seconds = Convert.ToInt32(leftTime.Substring(4, 2));
            DateTime switchTimeDT = new DateTime(baseDT.Year, baseDT.Month, baseDT.Day, hours, miniutes, seconds);
            // The switch time is moved to the previous day when it is later on the clock than the
            // start. Example: start 09:00 and switch 20:00 give a switch at 20:00 on the previous day,
            // so the switch always comes before the start it belongs to.
            switchTimeDT = (startTimeDT < switchTimeDT) ? switchTimeDT.AddDays(-1) : switchTimeDT;
            dt.SwitchDateTime = switchTimeDT;

            leftTime = DJDateInfo.GetTimeInfo(tradeTimeSession.EndTime.ToString().PadLeft(6, '0'), 2);
            hours = Convert.ToInt32(leftTime.Substring(0, 2));
            miniutes = Convert.ToInt32(leftTime.Substring(2, 2));
            seconds = Convert.ToInt32(leftTime.Substring(4, 2));
            DateTime endTimeDT = new DateTime(baseDT.Year, baseDT.Month, baseDT.Day, hours, miniutes, seconds);
            // The comparison is strict, so an end equal to the start stays on the same day and
            // gives an empty span.
            endTimeDT = (startTimeDT > endTimeDT) ? endTimeDT.AddDays(1) : endTimeDT;
            dt.EndDateTime = endTimeDT;

            leftTime = DJDateInfo.GetTimeInfo(tradeTimeSession.RetryEndTime.ToString().PadLeft(6, '0'), 2);
            hours = Convert.ToInt32(leftTime.Substring(0, 2));
            miniutes = Convert.ToInt32(leftTime.Substring(2, 2));
            seconds = Convert.ToInt32(leftTime.Substring(4, 2));
            DateTime retryEndTimeDT = new DateTime(baseDT.Year, baseDT.Month, baseDT.Day, hours, miniutes, seconds);
            retryEndTimeDT = (startTimeDT > retryEndTimeDT) ? retryEndTimeDT.AddDays(1) : retryEndTimeDT;
            dt.RetryEndDateTime = retryEndTimeDT;

            leftTime = DJDateInfo.GetTimeInfo(tradeTimeSession.TradeEndTime.ToString().PadLeft(6, '0'), 2);
            hours = Convert.ToInt32(leftTime.Substring(0, 2));
            miniutes = Convert.ToInt32(leftTime.Substring(2, 2));
            seconds = Convert.ToInt32(leftTime.Substring(4, 2));
            DateTime tradeEndTimeDT = new DateTime(baseDT.Year, baseDT.Month, baseDT.Day, hours, miniutes, seconds);
            tradeEndTimeDT = (startTimeDT > tradeEndTimeDT) ? tradeEndTimeDT.AddDays(1) : tradeEndTimeDT;
            dt.TradeEndDateTime = tradeEndTimeDT;

            tradeTimeSessionDT = dt;

            return tradeTimeSessionDT;
        }
        /// <summary>
        /// 获取交易码时间段信息
        /// </summary>
        /// <param name="baseDT">基准时间</param>
        /// <returns>输出时间范围</returns>
        public DJTradeTimeSessionDateTime GetSessionDateTimeRange(string tt, DateTime baseDT)
        {

            // Combines all sessions of the code on baseDT's date into one span, taking the
            // earliest switch and start and the latest end and trade end. Throws
            // KeyNotFoundException when the code has no session entry. With an empty session
            // dictionary, start and switch stay at DateTime.MaxValue and the ends at
            // DateTime.MinValue.
            var tradeTimeSessions = m_tradeTimeSessions;

            DJTradeTimeSessionDateTime info = new DJTradeTimeSessionDateTime();

            DateTime switchTimeDT = DateTime.MaxValue;
            DateTime startTimeDT = DateTime.MaxValue;
            DateTime endTimeDT = DateTime.MinValue;
            DateTime tradeEndTimeDT = DateTime.MinValue;

            Dictionary<int, DJTradeTimeSession> sessions = tradeTimeSessions[tt];
            foreach (KeyValuePair<int, DJTradeTimeSession> kvp in sessions)
            {
                DJTradeTimeSessionDateTime dt = this.CreateTradeTimeSessionDateTime(kvp.Value, baseDT);
                var switchTime = dt.SwitchDateTime;
                var startTime = dt.StartDateTime;
                var endTime = dt.EndDateTime;
                var tradeEndTime = dt.TradeEndDateTime;

                // Example: sessions 09:30-11:30 and 13:00-15:00 give start 09:30 and end 15:00, so
                // the gap between the sessions lies inside the combined span.
                switchTimeDT = new DateTime(Math.Min(switchTime.Ticks, switchTimeDT.Ticks));
                startTimeDT = new DateTime(Math.Min(startTime.Ticks, startTimeDT.Ticks));
                endTimeDT = new DateTime(Math.Max(endTime.Ticks, endTimeDT.Ticks));
                tradeEndTimeDT = new DateTime(Math.Max(tradeEndTime.Ticks, tradeEndTimeDT.Ticks));
            }

            info.SwitchDateTime = switchTimeDT;
            info.StartDateTime = startTimeDT;
            info.EndDateTime = endTimeDT;
            info.TradeEndDateTime = tradeEndTimeDT;

            return info;
        }

        /// <summary>
        /// 判断是否为午休时间
        /// </summary>
        /// <param name="tt">交易码</param>
        /// <param name="baseDT">基准时间</param>
        /// <returns>是否为午休时间</returns>
        private bool IsHaltTime(string tt, DateTime baseDT)
        {
            // True when baseDT lies in [TradeEndDateTime, EndDateTime) of any session stored for
            // baseDT's day, which covers that day's neighbours as well. Throws
            // KeyNotFoundException when either dictionary lacks the code; a date outside the
            // calendar gives false.
            bool rc = false;

            var tradeTimeSessions = m_tradeTimeSessions;
            var holidays = m_holidays;

            Dictionary<int, DJTradeTimeSession> sessions = tradeTimeSessions[tt];
            Dictionary<int, DJTradeTimeHoliday> holidayInfos = holidays[tt];
            int tDate = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(baseDT, 10), "0");
            if (holidayInfos.ContainsKey(tDate))
            {
                DJTradeTimeHoliday holiday = holidayInfos[tDate];
                foreach (DJTradeTimeSessionDateTime kvp in holiday.Sessions)
                {
                    if (kvp.TradeEndDateTime <= baseDT && baseDT < kvp.EndDateTime)
                    {
                        rc = true;
                        break;
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// 获取ID
        /// </summary>
        /// <param name="tt">交易码</param>
        /// <param name="baseDT">基准时间</param>
        /// <returns>ID  0，11，12，21，22，31，32，51，52，{30,31,32}</returns>
        private int GetSessionID(string tt, DateTime baseDT)
        {

            // Walks the session times stored for baseDT's day in list order and stops at the first
            // session that is still ahead or that contains baseDT. Before session n it returns (n
            // - 1) * 10 + 5, and inside it n * 10; for example, before session 2 gives 15 and
            // inside session 2 gives 20. Returns -1 when the date has no record or every listed
            // session has ended.
            var tradeTimeSessions = m_tradeTimeSessions;
            var holidays = m_holidays;

            Dictionary<int, DJTradeTimeSession> sessions = tradeTimeSessions[tt];
            Dictionary<int, DJTradeTimeHoliday> holidayInfos = holidays[tt];
            int key = -1;
            int tDate = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(baseDT, 10), "0");
            if (holidayInfos.ContainsKey(tDate))
            {
                DJTradeTimeHoliday holiday = holidayInfos[tDate];
                foreach (DJTradeTimeSessionDateTime kvp in holiday.Sessions)
                {
                    if (baseDT < kvp.StartDateTime)
                    {
                        key = kvp.Sessiion - 1;
                        key = key * 10 + 5;

                        break;
                    }
                    else if (kvp.StartDateTime <= baseDT && baseDT < kvp.EndDateTime)
                    {
                        key = kvp.Sessiion * 10;

                        break;
                    }
                }
            }

            return key;
        }

        /// <summary>
        /// 创建交易码在baseDT之前(09:30之前)的的时间信息
        /// </summary>
        /// <param name="tt">交易码</param>
        /// <param name="info">创建的内容</param>
        /// <param name="baseDT">基准时间</param>
        /// <returns>创建结果</returns>
        public virtual void CreateTimeOtherInfoBefore(string tt, DJTradeTimeInfo info, DateTime baseDT)
        {
            // Uses the session under key 0 for the trade and halt texts, and sets State 1,
            // NextState 0 and a next change at TDate plus that session's start. Requires
            // info.TDate to be set already, which CreateTimeInfoBefore, CreateTimeInfo and
            // CreateTimeInfoAfter do.
            var tradeTimeSessions = m_tradeTimeSessions;

            Dictionary<int, DJTradeTimeSession> sessions = tradeTimeSessions[tt];

            //前09:30的交易时间
            DJTradeTimeSession session = sessions[0];
            // GetTimeInfo(..., 2) formats the padded values the same way as
            // CreateTradeTimeSessionDateTime. TradeEndTime marks the start of the halt text and
            // EndTime its end.
            String strStartTime = DJDateInfo.GetTimeInfo(session.StartTime.ToString().PadLeft(6, '0'), 2);
            String strEndTime = DJDateInfo.GetTimeInfo(session.EndTime.ToString().PadLeft(6, '0'), 2);
            String strTradeEndTime = DJDateInfo.GetTimeInfo(session.RetryEndTime.ToString().PadLeft(6, '0'), 2);
            String strHaltTime = DJDateInfo.GetTimeInfo(session.TradeEndTime.ToString().PadLeft(6, '0'), 2);
            String strSwitchTime = DJDateInfo.GetTimeInfo(session.SwitchTime.ToString().PadLeft(6, '0'), 2);

            info.Session = 0;
            info.TradeTime = strStartTime + "-" + strHaltTime;
            info.HaltTime = strHaltTime + "-" + strEndTime;
            info.State = "1";
            info.NextState = "0";
            info.NextChangTime = DJDateInfo.GetDateInfo(info.TDate.ToString(), 10) + " " + strStartTime;
            info.SwitchTime = DJDateInfo.GetDateInfo(info.TDate.ToString(), 10) + " " + strSwitchTime;
            //检查是否已经超过当前交易日了，往前推一天
            var currentDateTime = FenroDex.GetCurrentDate(10) + " " + FenroDex.GetCurrentTime(2);
            var currentTime = FenroDex.GetDataValueDouble(currentDateTime.Replace(" ", ""), "0");
            var nextChangTime = FenroDex.GetDataValueDouble(info.NextChangTime.Replace(" ", ""), "0");
            if (currentTime > nextChangTime)
            {
                info.NextChangTime = DJDateInfo.GetDate(DJDateInfo.GetDate(info.TDate.ToString()) + 1, 10) + " " + strStartTime;
            }
            // TDateNext is set equal to TDate here, replacing the value that the CreateTimeInfo
            // methods stored.
            info.TDateNext = info.TDate;
        }

        /// <summary>
        /// 创建交易码在baseDT在startDT至endDT的时间范围内的的时间信息
        /// </summary>
        /// <param name="tt">交易码</param>
        /// <param name="info">创建的内容</param>
        /// <param name="baseDT">基准时间</param>
        /// <returns>创建结果</returns>
        public virtual void CreateTimeOtherInfo(string tt, DJTradeTimeInfo info, DateTime baseDT)
        {
            //从sessions换sessions
            var tradeTimeSessions = m_tradeTimeSessions;

            Dictionary<int, DJTradeTimeSession> sessions = tradeTimeSessions[tt];

            // Decodes GetSessionID. A nonzero remainder means baseDT lies before session n, so n
            // is used; otherwise the quotient is the session baseDT is in. For example, 15 gives
            // session 2 with isMiddle true, and 20 gives 2 with isMiddle false. -1 gives 0 with
            // isMiddle false, because C# integer division and remainder truncate toward zero.
            int tSessionId = GetSessionID(tt, baseDT);

            bool isMiddle = ((tSessionId % 10) > 0 ? true : false);
            tSessionId = tSessionId / 10;
            tSessionId = isMiddle ? tSessionId + 1 : tSessionId;
            // Throws KeyNotFoundException when no session has the derived key; the try in
            // CalculateTradeTimeInfo catches it.
            DJTradeTimeSession session = sessions[tSessionId];
            String strStartTime = DJDateInfo.GetTimeInfo(session.StartTime.ToString().PadLeft(6, '0'), 2);
            String strEndTime = DJDateInfo.GetTimeInfo(session.EndTime.ToString().PadLeft(6, '0'), 2);
            String strTradeEndTime = DJDateInfo.GetTimeInfo(session.RetryEndTime.ToString().PadLeft(6, '0'), 2);
            String strHaltTime = DJDateInfo.GetTimeInfo(session.TradeEndTime.ToString().PadLeft(6, '0'), 2);
            String strSwitchTime = DJDateInfo.GetTimeInfo(session.SwitchTime.ToString().PadLeft(6, '0'), 2);
            info.Session = tSessionId;
            info.TradeTime = strStartTime + "-" + strHaltTime;
            info.HaltTime = strHaltTime + "-" + strEndTime;
            info.IsHaltTime = IsHaltTime(tt, baseDT);
            //交易时间盘中状态
            info.IsMiddle = isMiddle;
            var currentDateTime = FenroDex.GetCurrentDate(10) + " " + FenroDex.GetCurrentTime(2);
            var currentTime = FenroDex.GetDataValueDouble(currentDateTime.Replace(" ", ""), "0");
            // Between sessions: State 1 and NextState 0, with the change at the start of the
            // coming session. Inside a session: the halt check picks either State 2 with NextState
            // 1 or State 0 with NextState 2, and the change is at the session end.
            if (isMiddle)
            {
                info.State = "1";
                info.NextState = "0";//0盘前
                info.NextChangTime = DJDateInfo.GetDateInfo(info.TDate.ToString(), 10) + " " + strStartTime;
                //检查是否已经超过当前交易日了，往前推一天
                info.SwitchTime = DJDateInfo.GetDateInfo(info.TDate.ToString(), 10) + " " + strSwitchTime;
                var nextChangeTime = FenroDex.GetDataValueDouble(info.NextChangTime.Replace(" ", ""), "0");
                // Same rollover as in CreateTimeOtherInfoBefore: once the current time has passed
                // the change, it moves one calendar day later.
                if (currentTime > nextChangeTime)
                {
                    info.NextChangTime = DJDateInfo.GetDate(DJDateInfo.GetDate(info.TDate.ToString()) + 1, 10) + " " + strStartTime;
                }
            }
            else
            {
                if (info.IsHaltTime == true)
                {
                    info.State = "2";
                    info.NextState = "1";//1正常交易
                }
                else
                {
                    info.State = "0";
                    info.NextState = "2";//2收盘
                }
                info.NextChangTime = DJDateInfo.GetDateInfo(info.TDate.ToString(), 10) + " " + strEndTime;
                info.SwitchTime = DJDateInfo.GetDateInfo(info.TDate.ToString(), 10) + " " + strSwitchTime;
                var nextChangeTime = FenroDex.GetDataValueDouble(info.NextChangTime.Replace(" ", ""), "0");
                // The in-session change time rolls over in the same way, keeping the session's end
                // time of day.
                if (currentTime > nextChangeTime)
                {
                    info.NextChangTime = DJDateInfo.GetDate(DJDateInfo.GetDate(info.TDate.ToString()) + 1, 10) + " " + strEndTime;
                }
            }
        }

        /// <summary>
        /// 创建交易码在baseDT其后(15:00其后)的时间信息
        /// </summary>
        /// <param name="tt">交易码</param>
        /// <param name="info">创建的内容</param>
        /// <param name="baseDT">基准时间</param>
        /// <returns>创建结果</returns>
        public virtual void CreateTimeOtherInfoAfter(string tt, DJTradeTimeInfo info, DateTime baseDT)
        {
            // Matches CreateTimeOtherInfoBefore except that it sets State 2 and NextState 1 and
            // leaves TDateNext as it is.
            var tradeTimeSessions = m_tradeTimeSessions;

            Dictionary<int, DJTradeTimeSession> sessions = tradeTimeSessions[tt];

            DJTradeTimeSession session = sessions[0];
            String strStartTime = DJDateInfo.GetTimeInfo(session.StartTime.ToString().PadLeft(6, '0'), 2);
            String strEndTime = DJDateInfo.GetTimeInfo(session.EndTime.ToString().PadLeft(6, '0'), 2);
            String strTradeEndTime = DJDateInfo.GetTimeInfo(session.RetryEndTime.ToString().PadLeft(6, '0'), 2);
            String strHaltTime = DJDateInfo.GetTimeInfo(session.TradeEndTime.ToString().PadLeft(6, '0'), 2);
            String strSwitchTime = DJDateInfo.GetTimeInfo(session.SwitchTime.ToString().PadLeft(6, '0'), 2);

            info.Session = 0;
            info.TradeTime = strStartTime + "-" + strHaltTime;
            info.HaltTime = strHaltTime + "-" + strEndTime;
            info.State = "2";
            info.NextState = "1";
            info.NextChangTime = DJDateInfo.GetDateInfo(info.TDate.ToString(), 10) + " " + strStartTime;
            //检查是否已经超过当前交易日了，往前推一天
            info.SwitchTime = DJDateInfo.GetDateInfo(info.TDate.ToString(), 10) + " " + strSwitchTime;
            var currentDateTime = FenroDex.GetCurrentDate(10) + " " + FenroDex.GetCurrentTime(2);
            var currentTime = FenroDex.GetDataValueDouble(currentDateTime.Replace(" ", ""), "0");
            var nextChangeTime = FenroDex.GetDataValueDouble(info.NextChangTime.Replace(" ", ""), "0");
            if (currentTime > nextChangeTime)
            {
                info.NextChangTime = DJDateInfo.GetDate(DJDateInfo.GetDate(info.TDate.ToString()) + 1, 10) + " " + strStartTime;
            }
        }
        
        /// <summary>
        /// 创建新交易码在baseDT之前(09:30之前)的的时间信息
        /// </summary>
        /// <param name="tt">交易码</param>
        /// <param name="startDT">交易码开始时间</param>
        /// <param name="endDT">交易码结束时间</param>
        /// <returns>创建结果</returns>
        public virtual DJTradeTimeInfo CreateTimeInfoBefore(string tt, DateTime startDT, DateTime endDT)
        {
            // Looks up the record for startDT's date. On a work day, TDate is that day and
            // TDateNext its next work day; on any other day both move ahead, to NextWorkDate1 and
            // NextWorkDate2. For a date outside the calendar the date fields stay unset. Throws
            // KeyNotFoundException when the code has no calendar.
            DJTradeTimeInfo info = new DJTradeTimeInfo();
            var holidays = m_holidays;
            Dictionary<int, DJTradeTimeHoliday> wdHoliday = holidays[tt];
            DJTradeTimeHoliday wdHoliday2 = null;
            DJTradeTimeInfo info2 = new DJTradeTimeInfo();
            DateTime infoDT = startDT;
            int infoKey = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(infoDT, 10), "0");
            if (wdHoliday.ContainsKey(infoKey) == true)
            {
                wdHoliday2 = wdHoliday[infoKey];
                if (wdHoliday2.IsWork == true)
                {
                    info2.TDate = wdHoliday2.Date;
                    info2.TDateNext = wdHoliday2.NextWorkDate1;
                    info2.TDateLast = info2.TDate;
                    info2.TDateByTradeEndTime = info2.TDate;
                }
                else
                {
                    info2.TDate = wdHoliday2.NextWorkDate1;
                    info2.TDateNext = wdHoliday2.NextWorkDate2;
                    info2.TDateLast = info2.TDate;
                    info2.TDateByTradeEndTime = info2.TDate;
                }
            }
            info = info2;
            return info;
        }
        /// <summary>
        /// 创建新交易码在baseDT在startDT至endDT的时间范围内的的时间信息
        /// </summary>
        /// <param name="tt">交易码</param>
        /// <param name="startDT">交易码开始时间</param>
        /// <param name="endDT">交易码结束时间</param>
        /// <returns>创建结果</returns>
        public virtual DJTradeTimeInfo CreateTimeInfo(string tt, DateTime startDT, DateTime endDT, DateTime baseDT, DateTime tradeEndDT)
        {
            // Like CreateTimeInfoBefore, except that on a work day TDateByTradeEndTime moves to
            // the next work day once baseDT is past tradeEndDT. Example: with a trade end of
            // 15:00, baseDT 15:10 gives the next work day and 14:50 gives the same day.
            DJTradeTimeInfo info = new DJTradeTimeInfo();

            var holidays = m_holidays;
            Dictionary<int, DJTradeTimeHoliday> wdHoliday = holidays[tt];
            DJTradeTimeHoliday wdHoliday2 = null;
            DJTradeTimeInfo info2 = new DJTradeTimeInfo();
            DateTime infoDT = startDT;
            int infoKey = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(infoDT, 10), "0");
            if (wdHoliday.ContainsKey(infoKey) == true)
            {
                wdHoliday2 = wdHoliday[infoKey];
                if (wdHoliday2.IsWork == true)
                {
                    info2.TDate = wdHoliday2.Date;
                    info2.TDateNext = wdHoliday2.NextWorkDate1;
                    info2.TDateLast = info2.TDate;
                    if (baseDT > tradeEndDT)
                    {
                        info2.TDateByTradeEndTime = wdHoliday2.NextWorkDate1;
                    }
                    else
                    {
                        info2.TDateByTradeEndTime = info2.TDate;
                    }
                }
                else
                {
                    info2.TDate = wdHoliday2.NextWorkDate1;
                    info2.TDateNext = wdHoliday2.NextWorkDate2;
                    info2.TDateLast = info2.TDate;
                    info2.TDateByTradeEndTime = info2.TDate;
                }
            }

            info = info2;

            return info;
        }

        /// <summary>
        /// 创建新交易码在baseDT之后(15:00之后)的的时间信息
        /// </summary>
        /// <param name="tt">交易码</param>
        /// <param name="startDT">交易码开始时间</param>
        /// <param name="endDT">交易码结束时间</param>
        /// <returns>创建结果</returns>
        public virtual DJTradeTimeInfo CreateTimeInfoAfter(string tt, DateTime startDT, DateTime endDT)
        {
            // For a window that has already ended: on a work day, TDate becomes the next work day,
            // TDateNext the one after it and TDateLast the day itself. On other days the result
            // matches CreateTimeInfoBefore.
            DJTradeTimeInfo info = new DJTradeTimeInfo();

            var holidays = m_holidays;
            Dictionary<int, DJTradeTimeHoliday> wdHoliday = holidays[tt];
            DJTradeTimeHoliday wdHoliday2 = null;
            DJTradeTimeInfo info2 = new DJTradeTimeInfo();
            DateTime infoDT = startDT;
            int infoKey = FenroDex.GetDataValueInt(DJDateInfo.GetDateInfo(infoDT, 10), "0");
            if (wdHoliday.ContainsKey(infoKey) == true)
            {
                wdHoliday2 = wdHoliday[infoKey];
                if (wdHoliday2.IsWork == true)
                {
                    info2.TDate = wdHoliday2.NextWorkDate1;
                    info2.TDateNext = wdHoliday2.NextWorkDate2;
                    info2.TDateLast = wdHoliday2.Date;
                    info2.TDateByTradeEndTime = info2.TDate;
                }
                else
                {
                    info2.TDate = wdHoliday2.NextWorkDate1;
                    info2.TDateNext = wdHoliday2.NextWorkDate2;
                    info2.TDateLast = info2.TDate;
                    info2.TDateByTradeEndTime = info2.TDate;
                }
            }

            info = info2;

            return info;
        }

        /// <summary>
        /// 获取交易时间信息
        /// </summary>
        /// <returns>交易时间信息</returns>
        public virtual List<DJTradeTimeInfo> GetTradeTimeInfos()
        {
            // Returns the infos in the order of the TTs list and skips codes without an entry.
            // Derived codes appear only if they are themselves in the list, and the list holds the
            // stored instances.
            List<DJTradeTimeInfo> wdTradeTimeInfos = new List<DJTradeTimeInfo>();
            var tradeTimeInfos = m_tradeTimeInfos;

            //全部数据
            foreach (String tt in m_tts.Split(','))
            {
                if (tradeTimeInfos.ContainsKey(tt))
                {
                    wdTradeTimeInfos.Add(tradeTimeInfos[tt]);
                }
            }

            return wdTradeTimeInfos;
        }

        /// <summary>
        /// 获取交易时间信息
        /// </summary>
        /// <param name="tt">交易码</param>
        /// <returns>交易时间信息</returns>
        public virtual DJTradeTimeInfo GetTradeTimeInfo(string tt)
        {
            // Returns null for an unknown code; a derived code can be requested by its text, for
            // example 10000.
            DJTradeTimeInfo wdTradeTimeInfo = null;
            var tradeTimeInfos = m_tradeTimeInfos;
            if (tradeTimeInfos.ContainsKey(tt))
            {
                wdTradeTimeInfo = tradeTimeInfos[tt];
            }

            return wdTradeTimeInfo;
        }
        

        /// <summary>
        /// 启动服务处理
        /// </summary>
        /// <returns>0：成功 !0：失败</returns>
        public int StartService()
        {
            // Passes 1 to the base processor's StartTask and returns its result.
            return StartTask(1);
        }
        /// <summary>
        /// 启动服务挂起
        /// </summary>
        /// <param name="value">业务参数</param>
        /// <returns>0：成功 !0：失败</returns>
        public int SuspendService(int value)
        {
            return SuspendTask(value);
        }
        /// <summary>
        /// 启动服务清理
        /// </summary>
        /// <returns>0：成功 !0：失败</returns>
        public int FinishService()
        {
            return FinishTask();
        }
        /// <summary>
        /// 获取通讯信息
        /// </summary>
        /// <param name="mesg">消息</param>
        /// <returns>0：成功 !0：失败</returns>
        public int GetCommInfo(StringBuilder mesg, int type)
        {
            // Builds an XML-like fragment: the monitor attributes from GetMonitorInfo go inside
            // the opening tag, followed by one element per trade code. Always returns 1.
            mesg.AppendFormat("<DJTradeTimeService ");
            GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");

            GetTradeTimeInfoMessage(mesg, type);

            mesg.AppendFormat("</DJTradeTimeService>");
            return 1;
        }

        /// <summary>
        /// 获取通讯信息
        /// </summary>
        /// <param name="mesg">消息</param>
        public virtual void GetTradeTimeInfoMessage(StringBuilder mesg, int type)
        {
            var tradeTimeInfos = m_tradeTimeInfos;

            // Every code in TTs gets an element. A code without an info gets an empty element with
            // no attributes, so the element count always matches the list.
            mesg.AppendFormat("<DJTradeTimeInfos>");
            //全部数据
            foreach (String tt in m_tts.Split(','))
            {
                mesg.AppendFormat("<DJTradeTimeInfo ");
                if (tradeTimeInfos.ContainsKey(tt) == true)
                {
                    var info = tradeTimeInfos[tt];
                    mesg.AppendFormat(" createTime='{0}'", info.CreateTime.ToString());
                    mesg.AppendFormat(" TT='{0}'", info.TT.ToString());
                    
                    mesg.AppendFormat(" lastTDate='{0}'", info.TDateLast.ToString());
                    mesg.AppendFormat(" tDate='{0}'", info.TDate.ToString());
                    mesg.AppendFormat(" nextTDate='{0}'", info.TDateNext.ToString());
                    mesg.AppendFormat(" tradeTime='{0}'", info.TradeTime.ToString());
                    mesg.AppendFormat(" haltTime='{0}'", info.HaltTime.ToString());
                    mesg.AppendFormat(" state='{0}'", info.State.ToString());
                    mesg.AppendFormat(" nextState='{0}'", info.NextState.ToString());
                    mesg.AppendFormat(" nextChangTime='{0}'", info.NextChangTime.ToString());
                    mesg.AppendFormat(" switchTime='{0}'", info.SwitchTime.ToString());
                    mesg.AppendFormat(" session='{0}'", info.Session.ToString());
                    mesg.AppendFormat(" middleCanOrder='{0}'", info.MiddleCanOrder.ToString());
                    mesg.AppendFormat(" middleCanCancel='{0}'", info.MiddleCanCancel.ToString());
                }
                mesg.AppendFormat(" />");
            }
            mesg.AppendFormat("</DJTradeTimeInfos>");
        }
        /// <summary>
        /// 空闲模式
        /// </summary>
        /// <returns>处理结果</returns>
        public override int IdleTask()
        {
            // Recomputes the state records at the current time without rebuilding the calendar or
            // the timer listens. m_holidays therefore changes only through CalculateTradeTime,
            // while the state can change here.
            CreateTradeTimeInfo(null, DateTime.Now);
            return 1;
        }
        /// <summary>
        /// 处理业务之前
        /// </summary>
        /// <returns>处理结果</returns>
        public override int ProcessEventBefore()
        {
            return 1;
        }
        /// <summary>
        /// 处理业务之后
        /// </summary>
        /// <returns>处理结果</returns>
        public override int ProcessEventAfter()
        {
            return 1;
        }
        /// <summary>
        /// 处理业务函数
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="itemMap">消息体</param>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            // Dispatches on the event name: TIME rebuilds everything, SYSTEM goes to
            // ProcessSYSTEM, and any other name is ignored.
            switch (FenroDex.GetDataValue(head.EventName, String.Empty, 0))
            {
                case "TIME":
                    ProcessTIME(head, itemMap);
                    break;
                case "SYSTEM":
                    ProcessSYSTEM(head, itemMap);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 处理定时更新消息
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="itemMap">消息体</param>
        public virtual void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            int kind = head.Kind;
            string mesg = head.Mesg;
            string token = head.Value;

            // Runs the full rebuild for the TTs list and then recomputes the state at the current
            // time. Both results are only logged, so a code that fails keeps its previous calendar
            // and state.
            int iResult1 = CalculateTradeTime(null);
            int iResult2 = CreateTradeTimeInfo(null, DateTime.Now);

            StringBuilder sbInfo = new StringBuilder();
            sbInfo.AppendFormat("DJTradeTimeService::ProcessTime (Kind:{0})(Token:{1})(Time:{2})(Result1:{3})(Result2:{4})", kind.ToString(), token,mesg, iResult1, iResult2);

            FenroDex.Log(sbInfo, 10);
        }

        /// <summary>
        /// 处理配置更新消息
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="itemMap">消息体</param>
        private void ProcessSYSTEM(DJEventHead head, Hashtable itemMap)
        {
            Hashtable parsedConfig = new Hashtable();
            DJXmlSaxParse.SerializeS(head.Mesg, ref parsedConfig);
        }

        #region 测试
        private void Test()
        {
            TestCreate("20130130", "0", 4);
            TestCreate("20130130", "2", 4);
        }
        /// <summary>
        /// Appends one record per call; only the last three fields end with a line break.
        /// </summary>
        private void GetTradeTimeInfoMessage(DateTime dt, DJTradeTimeInfo info, StringBuilder sb)
        {
            sb.AppendFormat("Time=[{0}]", DJDateInfo.GetDateTimeInfo(dt, 0, 0));
            sb.AppendFormat("LastTDate=[{0}]", info.TDateLast.ToString());
            sb.AppendFormat("TDate=[{0}]", info.TDate.ToString());
            sb.AppendFormat("NextTDate=[{0}]", info.TDateNext.ToString());
            sb.AppendFormat("TradeTime=[{0}]", info.TradeTime.ToString());
            sb.AppendFormat("HaltTime=[{0}]", info.HaltTime.ToString());
            sb.AppendFormat("State=[{0}]", info.State.ToString());
            sb.AppendFormat("NextState=[{0}]", info.NextState.ToString());
            sb.AppendFormat("NextChangTime=[{0}]\r\n", info.NextChangTime.ToString());
            sb.AppendFormat("SwitchTime=[{0}]\r\n", info.SwitchTime.ToString());
            sb.AppendFormat("Session=[{0}]\r\n", info.Session.ToString());
        }
        /// <summary>
        /// Builds a calendar for the code at the given yyyyMMdd date, then probes the state on each
        /// of the given number of calendar days. For every session the probes are ten minutes
        /// before, at, and ten minutes after its start and its end, plus the same around the first
        /// session's switch time. Each probe goes through CreateTradeTimeInfo, and the report is
        /// written to a text file named after the code.
        /// </summary>
        public StringBuilder TestCreate(String date/*yyyyMMdd*/, String tt, int days)
        {
            StringBuilder sb = new StringBuilder();
            var tradeTimeInfos = m_tradeTimeInfos;
            var tradeTimeSessions = m_tradeTimeSessions;

            DJTradeTimeInfo info = null;

            var baseDT = DateTime.Now;
            DJDateInfo.ConvertDate(date, out baseDT);

            CreateHistory(tt, baseDT);

            for (var j = 0; j < days; j++)
            {
                // The flag makes the switch-time probes run only for the first session of each
                // day.
                var i = false;
                Dictionary<int, DJTradeTimeSession> sessions = tradeTimeSessions[tt];
                foreach (KeyValuePair<int, DJTradeTimeSession> kvp in sessions)
                {
                    DJTradeTimeSessionDateTime dtInfo = this.CreateTradeTimeSessionDateTime(kvp.Value, baseDT);
                    var dt1s = dtInfo.SwitchDateTime;
                    var dt2s = dtInfo.StartDateTime;
                    var dt3s = dtInfo.EndDateTime;
                    var dt = baseDT;
                    if (!i)
                    {
                        dt = dt1s.AddMinutes(-10);
                        CreateTradeTimeInfo(tt, dt);
                        info = tradeTimeInfos[tt];
                        GetTradeTimeInfoMessage(dt, info, sb);
                        dt = dt1s;
                        CreateTradeTimeInfo(tt, dt);
                        info = tradeTimeInfos[tt];
                        GetTradeTimeInfoMessage(dt, info, sb);
                        dt = dt1s.AddMinutes(10);
                        CreateTradeTimeInfo(tt, dt);
                        info = tradeTimeInfos[tt];
                        GetTradeTimeInfoMessage(dt, info, sb);
                        i = true;
                    }

                    dt = dt2s.AddMinutes(-10);
                    CreateTradeTimeInfo(tt, dt);
                    info = tradeTimeInfos[tt];
                    GetTradeTimeInfoMessage(dt, info, sb);

                    dt = dt2s;
                    CreateTradeTimeInfo(tt, dt);
                    info = tradeTimeInfos[tt];
                    GetTradeTimeInfoMessage(dt, info, sb);

                    dt = dt2s.AddMinutes(10);
                    CreateTradeTimeInfo(tt, dt);
                    info = tradeTimeInfos[tt];
                    GetTradeTimeInfoMessage(dt, info, sb);


                    dt = dt3s.AddMinutes(-10);
                    CreateTradeTimeInfo(tt, dt);
                    info = tradeTimeInfos[tt];
                    GetTradeTimeInfoMessage(dt, info, sb);

                    dt = dt3s;
                    CreateTradeTimeInfo(tt, dt);
                    info = tradeTimeInfos[tt];
                    GetTradeTimeInfoMessage(dt, info, sb);

                    dt = dt3s.AddMinutes(10);
                    CreateTradeTimeInfo(tt, dt);
                    info = tradeTimeInfos[tt];
                    GetTradeTimeInfoMessage(dt, info, sb);
                }
                // Moves to the next calendar day, whether or not it is a work day.
                baseDT = baseDT.AddDays(1);
            }

            File.WriteAllText(@"C:\" + tt + ".txt", sb.ToString());

            return sb;
        }
        #endregion
        #endregion

        #region 构造方法
        /// <summary>
        /// 构造方法
        /// </summary>
        public DJTradeTimeService()
            : base()
        {
        }
        #endregion
    }
}
