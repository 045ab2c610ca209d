/*
 * Tracks outstanding HTTP request states until they are removed, expire or are cleared by a timer
 * event. Callers post ADDRESPONSE and REMOVERESPONSE messages through AddResponse and
 * RemoveResponse, and ProcessEvent applies them to Hashtables that map each token to its state and
 * module, each module to its token set, and each module to add and remove counters. After each add
 * or remove, and on IdleTask, ProcessIdleCheck aborts and disposes states whose expiry tick has
 * passed, at most once per interval. A TIME event carrying the configured timer token aborts all
 * tracked states and empties every table. The monitor methods read the same tables to report
 * per-module backlog and activity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace ZentaVio
{
    /// <summary>
    /// 请求结果处理器
    /// </summary>
    public class DJAsyncRequestResultHttpProcessor : DJEventAgendaProcessor, IDJObserver
    {
        private string m_time = string.Empty;
        private string m_time_id = string.Empty;

        /// <summary>
        /// Minimum gap between expiry sweeps, in milliseconds. It is multiplied by 10000 to get
        /// DateTime ticks, so 1000 ms is 10,000,000 ticks. The same value is passed to the base
        /// class as TTimeout.
        /// </summary>
        private int m_timeCheck = 1000;
        /// <summary>
        /// The tick after which ProcessIdleCheck may sweep again; starting at 0 lets the first call
        /// sweep.
        /// </summary>
        private long m_executeTimeTick = 0L;
        /// <summary>
        /// Per-module counts of adds and removes since the last GetMonitorInfoLog call, which reads
        /// them and sets them back to 0.
        /// </summary>
        private Hashtable m_moduleAdds = new Hashtable();
        private Hashtable m_moduleRemoves = new Hashtable();
        /// <summary>
        /// Maps a module id to a Hashtable of that module's outstanding tokens, each stored as both
        /// key and value; its Count is the module's backlog.
        /// </summary>
        private Hashtable m_modules = new Hashtable();
        /// <summary>
        /// Maps a token to its module id, so RemoveModuleCount can find the set that holds the
        /// token.
        /// </summary>
        private Hashtable m_tokens = new Hashtable();

        private Hashtable m_requestStates = new Hashtable();
        private object m_lockObj = new object();

        public string ObserverName { get; set; }
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }

        /// <summary>
        /// Posts the head to this processor as a new message so ProcessEvent handles the
        /// notification; itemMap is not passed on.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent message = new DJEventContent();
            message.Head = head;
            this.SendMessage(message);
        }

        /// <summary>
        /// 初始化任务
        /// </summary>
        /// <returns></returns>
        public override int InitializeTask()
        {
            m_time = FenroDex.GetDataValue(this.Config.ConfNode, "timer_time", string.Empty);
            m_time_id = FenroDex.GetDataValue(this.Config.ConfNode, "timer_id", string.Empty);
            this.TTimeout = m_timeCheck;
            return base.InitializeTask();
        }

        /// <summary>
        /// Each idle pass runs the throttled expiry sweep before the base idle handling.
        /// </summary>
        public override int IdleTask()
        {
            this.ProcessIdleCheck();
            return base.IdleTask();
        }

        /// <summary>
        /// 启动任务
        /// </summary>
        /// <param name="threads"></param>
        /// <returns></returns>
        public override int StartTask(int threads)
        {
            return base.StartTask(threads);
        }

        /// <summary>
        /// 结束任务
        /// </summary>
        /// <returns></returns>
        public override int FinishTask()
        {
            return base.FinishTask();
        }

        /// <summary>
        /// 输出监控信息
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public override int GetMonitorInfo(System.Text.StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJAsyncRequestResultHttpProcessor ");
            // Writes one State element per tracked token; expireTime appears only when the state
            // has a positive expiry tick.
            mesg.AppendFormat(" statesCount='{0}'", m_requestStates.Count);
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");

            mesg.AppendFormat("<States>");
            foreach (DictionaryEntry pair in m_requestStates)
            {
                string token = pair.Key.ToString();
                DJHttpRequestState state = pair.Value as DJHttpRequestState;
                mesg.AppendFormat("<State ");
                mesg.AppendFormat(" token='{0}'", token);
                string expireTime = "0";
                if (state.ExpireTimeTick > 0)
                {
                    DateTime et = new DateTime(state.ExpireTimeTick);
                    expireTime = DJDateInfo.GetDateTimeInfo(et, 10);
                    mesg.AppendFormat(" expireTime='{0}'", expireTime);
                }
                mesg.AppendFormat(" />");
            }
            mesg.AppendFormat("</States>");

            this.GetUnFinishInfo(mesg, type);

            mesg.AppendFormat("</DJAsyncRequestResultHttpProcessor>");

            return 1;
        }

        /// <summary>
        /// 获取未完成计数
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type"></param>
        public void GetUnFinishInfo(System.Text.StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<Counts>");

            // One Count element per module seen since the last TIME clear. This includes modules
            // whose token set is now empty, because modules are never dropped from m_modules
            // individually.
            foreach (DictionaryEntry pair in m_modules)
            {
                Hashtable tokenMap = pair.Value as Hashtable;
                string poolId = pair.Key.ToString();
                int count = tokenMap.Count;
                mesg.AppendFormat("<Count ");
                mesg.AppendFormat(" poolId='{0}'", poolId);
                mesg.AppendFormat(" count='{0}'", count.ToString());
                mesg.AppendFormat(" />");
            }

            mesg.AppendFormat("</Counts>");

        }

        /// <summary>
        /// 获取监控日志信息
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public override bool GetMonitorInfoLog(System.Text.StringBuilder mesg, int type)
        {
            // Writes one line per module and returns true only if at least one module was listed.
            // Reading the add and remove counters also resets them to 0, so each call reports
            // activity since the previous call, while queue is the current backlog. Example: 3
            // adds, 1 remove and 2 pending give add:(3  ) , remove:(1  ) , queue:(2  ), with each
            // number padded to width 3.
            bool flag = false;

            string curTime = FenroDex.GetCurrentTime();
            foreach (DictionaryEntry pair in m_modules)
            {
                Hashtable tokenMap = pair.Value as Hashtable;
                string poolId = pair.Key.ToString();
                int count = tokenMap.Count;
                int addn = 0;
                if (m_moduleAdds.ContainsKey(poolId))
                {
                    addn = (int)m_moduleAdds[poolId];
                    m_moduleAdds[poolId] = 0;
                }
                int removen = 0;
                if (m_moduleRemoves.ContainsKey(poolId))
                {
                    removen = (int)m_moduleRemoves[poolId];
                    m_moduleRemoves[poolId] = 0;
                }
                mesg.AppendFormat("{0} , poolId:({1}) , add:({2}) , remove:({3}) , queue:({4}) \r\n"
                    , curTime, poolId
                    , addn.ToString().PadRight(3, ' ')
                    , removen.ToString().PadRight(3, ' ')
                    , count.ToString().PadRight(3, ' '));

                flag = true;
            }

            return flag;
        }

        /// <summary>
        /// 服务前处理过程
        /// </summary>
        /// <returns></returns>
        public override int ProcessEventBefore()
        {
            return 1;
        }

        /// <summary>
        /// 服务后处理过程
        /// </summary>
        /// <returns></returns>
        public override int ProcessEventAfter()
        {
            return 1;
        }

        /// <summary>
        /// 处理事件服务
        /// </summary>
        /// <param name="head">事件抬头</param>
        /// <param name="itemMap">事件数据集</param>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            // ADDRESPONSE and REMOVERESPONSE each trigger an expiry sweep afterwards, subject to
            // the throttle. CHECK is accepted but does nothing, and names not listed here are
            // ignored.
            string eventName = FenroDex.GetDataValue(head.EventName);
            switch (eventName)
            {
                case "ADDRESPONSE":
                    this.ProcessADDRESPONSE(head, itemMap);
                    this.ProcessIdleCheck();
                    break;
                case "REMOVERESPONSE":
                    this.ProcessREMOVERESPONSE(head, itemMap);
                    this.ProcessIdleCheck();
                    break;
                case "CHECK":
                    break;
                case "GETOBJECTINFO":
                    this.ProcessGETOBJECTINFO(head, itemMap);
                    break;
                case "TIME":
                    this.ProcessTIME(head, itemMap);
                    break;
                case "CHANGERUNNING":
                    this.ProcessCHANGERUNNING(head, itemMap);
                    break;
            }
        }

        /// <summary>
        /// 处理请求过期
        /// </summary>
        public void ProcessIdleCheck()
        {
            // Sweeps only once the throttle tick has passed; a state with ExpireTimeTick of 0 or
            // less is never expired here.
            long curTimeTick = DateTime.Now.Ticks;

            List<string> removeTokens = new List<string>();
            //判断是否执行空闲事件
            if (m_executeTimeTick < curTimeTick)
            {
                //处理过期请求
                if (m_requestStates.Count > 0)
                {
                    // Expired tokens are collected first and removed afterwards, because changing
                    // a Hashtable while foreach enumerates it throws InvalidOperationException.
                    List<string> expireTokens = new List<string>();
                    foreach (DictionaryEntry pair in m_requestStates)
                    {
                        string token = pair.Key.ToString();
                        DJHttpRequestState state = pair.Value as DJHttpRequestState;
                        if (state.ExpireTimeTick > 0)
                        {
                            if (state.ExpireTimeTick <= curTimeTick)
                                expireTokens.Add(token);
                        }
                    }

                    foreach (string token in expireTokens)
                    {
                        DJHttpRequestState state = m_requestStates[token] as DJHttpRequestState;
                        // IsTimeout is set before Abort and Dispose, so the state already carries
                        // the timeout flag when they run.
                        state.IsTimeout = 1;
                        state.Abort();
                        state.Dispose();

                        m_requestStates.Remove(token);
                        // The module backlog entry and the m_tokens entry are released together
                        // with the state, and each expiry is logged under async/expire_http.
                        this.RemoveModuleCount(token);
                        string expireTime = "0";
                        if (state.ExpireTimeTick > 0)
                        {
                            DateTime et = new DateTime(state.ExpireTimeTick);
                            expireTime = DJDateInfo.GetDateTimeInfo(et, 10);
                        }
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        sb.AppendFormat("DJAsyncRequestResultHttpProcessor::ProcessIdleCheck Expire ({0})({1})", string.Format("{0}", expireTime), token);
                        FenroDex.Log(sb, 10, "async", "expire_http");
                    }


                }

                // The next sweep is scheduled from the clock after the work finishes, not from
                // curTimeTick. Example: finishing at tick T allows the next sweep once the clock
                // passes T + 10,000,000, one second later.
                m_executeTimeTick = DateTime.Now.Ticks + m_timeCheck * 10000;
            }
        }

        /// <summary>
        /// 移除请求
        /// </summary>
        /// <param name="token">请求TOKEN</param>
        public void RemoveResponse(string token)
        {
            // Only queues the removal; the tables change later, when ProcessEvent handles
            // REMOVERESPONSE.
            DJEventContent message = new DJEventContent();
            message.Head.EventName = "REMOVERESPONSE";
            message.Head.Value = token;
            this.SendMessage(message);
        }

        /// <summary>
        /// 移除请求处理
        /// </summary>
        /// <param name="head">事件抬头</param>
        /// <param name="itemMap">事件数据集</param>
        private void ProcessREMOVERESPONSE(DJEventHead head, Hashtable itemMap)
        {
            // Drops the state and its module bookkeeping without calling Abort or Dispose, unlike
            // the expiry and TIME paths. RemoveModuleCount runs even when the token had no stored
            // state.
            DJEventContent message = FenroDex.GetDJEventContent(head, itemMap);
            string token = message.Head.Value;
            if (m_requestStates.Contains(token))
            {
                m_requestStates.Remove(token);
            }
            this.RemoveModuleCount(token);
        }

        /// <summary>
        /// 添加请求
        /// </summary>
        /// <param name="moduleId">模块ID</param>
        /// <param name="token">请求TOKEN</param>
        /// <param name="state">请求状态</param>
        public void AddResponse(string moduleId, string token, DJHttpRequestState state)
        {
            // The module id travels in Mesg, the token in Value, and the state in a one-element
            // object array in Obj; ProcessADDRESPONSE reads them back in that layout.
            DJEventContent message = new DJEventContent();
            message.Head.EventName = "ADDRESPONSE";
            message.Head.Mesg = moduleId;
            message.Head.Value = token;
            message.Obj = new object[] { state };
            this.SendMessage(message);
        }

        /// <summary>
        /// 添加请求
        /// </summary>
        /// <param name="head">事件抬头</param>
        /// <param name="itemMap">事件数据集</param>
        private void ProcessADDRESPONSE(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent message = FenroDex.GetDJEventContent(head, itemMap);
            string moduleId = message.Head.Mesg;
            string token = message.Head.Value;
            object[] objs = message.Obj as object[];
            DJHttpRequestState state = objs[0] as DJHttpRequestState;

            // A state added with no expiry gets one 30 seconds from now, so a zero expiry never
            // keeps a request tracked with no deadline.
            if (state.ExpireTimeTick == 0)
            {
                //默认30秒
                state.ExpireTimeTick = DateTime.Now.AddSeconds(30).Ticks;
            }

            // Adding a token that is already tracked replaces its state and module mapping, and
            // the module's add counter still rises by one.
            m_requestStates[token] = state;
            m_tokens[token] = moduleId;
            this.AddModuleCount(moduleId, token);
        }

        /// <summary>
        /// Current backlog of a module: the size of its token set, or 0 for a module not seen since
        /// the last clear.
        /// </summary>
        public int GetModuleCount(string moduleId)
        {
            int count = 0;
            Hashtable tokenMap = m_modules[moduleId] as Hashtable;
            if (tokenMap != null)
            {
                count = tokenMap.Count;
            }
            return count;
        }

        private int AddModuleCount(string moduleId, string token)
        {
            int result = 1;
            // The first add for a module creates its token set and sets both counters to 0, so the
            // int cast on the add counter below always finds a value.
            if (!m_modules.Contains(moduleId))
            {
                m_modules[moduleId] = new Hashtable();
                m_moduleAdds[moduleId] = 0;
                m_moduleRemoves[moduleId] = 0;
            }
            Hashtable tokenMap = m_modules[moduleId] as Hashtable;
            tokenMap[token] = token;

            int addn = (int)m_moduleAdds[moduleId];
            m_moduleAdds[moduleId] = addn + 1;
            return result;
        }

        private int RemoveModuleCount(string token)
        {
            int result = 1;
            // The module is found through m_tokens. If m_modules has no entry for that id, the
            // indexer yields null and no counter changes, but the token is still removed from
            // m_tokens. The remove counter rises whenever the module set exists, even if the token
            // was not in it.
            string moduleId = FenroDex.GetDataValue(m_tokens, token);
            Hashtable tokenMap = m_modules[moduleId] as Hashtable;
            if (tokenMap != null)
            {
                tokenMap.Remove(token);
                int removen = 0;
                if (m_moduleRemoves.ContainsKey(moduleId))
                {
                    removen = (int)m_moduleRemoves[moduleId];
                }
                m_moduleRemoves[moduleId] = removen + 1;
            }
            if (m_tokens.ContainsKey(token))
            {
                m_tokens.Remove(token);
            }
            return result;
        }

        /// <summary>
        /// 超时事件
        /// </summary>
        /// <param name="head">事件抬头</param>
        /// <param name="itemMap">事件数据集</param>
        public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            // Unlike the expiry sweep, this aborts every tracked state whatever its expiry tick.
            // It then empties all tables, including the counters that GetMonitorInfoLog reports.
            string time = head.Mesg;
            string token = head.Value;
            // The timer service sends timer_token as the value, which defaults to timer_id.
            if (token != FenroDex.GetDataValue(this.Config.ConfNode, "timer_token", m_time_id))
                return;
            foreach (DictionaryEntry pair in m_requestStates)
            {
                DJHttpRequestState state = pair.Value as DJHttpRequestState;
                if (state == null)
                    continue;
                state.IsTimeout = 1;
                state.Abort();
                state.Dispose();
            }
            // The tables are cleared only after the loop, since clearing them during the foreach
            // would invalidate the enumerator.
            m_requestStates.Clear();
            m_modules.Clear();
            m_moduleAdds.Clear();
            m_moduleRemoves.Clear();
            m_tokens.Clear();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat(
                "DJAsyncRequestResultHttpProcessor::ProcessTime (Token:{0})(Time:{1})",
                token,
                time);
            FenroDex.Log(sb, 10);
        }

        /// <summary>
        /// 步骤检查
        /// </summary>
        /// <param name="head">事件抬头</param>
        /// <param name="itemMap">事件数据集</param>
        private void ProcessCHECK(DJEventHead head, Hashtable itemMap)
        {
            // Runs the same expiry sweep as ProcessIdleCheck but without the once-per-interval
            // throttle, and logs under its own method name.
            long curTimeTick = DateTime.Now.Ticks;
            //处理过期请求
            if (m_requestStates.Count > 0)
            {
                List<string> expireTokens = new List<string>();
                foreach (DictionaryEntry pair in m_requestStates)
                {
                    string token = pair.Key.ToString();
                    DJHttpRequestState state = pair.Value as DJHttpRequestState;
                    if (state.ExpireTimeTick > 0)
                    {
                        if (state.ExpireTimeTick <= curTimeTick)
                            expireTokens.Add(token);
                    }
                }

                foreach (string token in expireTokens)
                {
                    DJHttpRequestState state = m_requestStates[token] as DJHttpRequestState;
                    state.IsTimeout = 1;
                    state.Abort();
                    state.Dispose();

                    m_requestStates.Remove(token);
                    this.RemoveModuleCount(token);
                    string expireTime = "0";
                    if (state.ExpireTimeTick > 0)
                    {
                        DateTime et = new DateTime(state.ExpireTimeTick);
                        expireTime = DJDateInfo.GetDateTimeInfo(et, 10);
                    }
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.AppendFormat("DJAsyncRequestResultHttpProcessor::ProcessCHECK Expire ({0})({1})", string.Format("{0}", expireTime), token);
                    FenroDex.Log(sb, 10, "async", "expire_http");
                }


            }
        }


    }
}
