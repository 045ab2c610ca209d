/*
 * Runs each queued DJEventContent through a before, process and after pipeline. Each event is
 * timed against configured cost limits and counted by name for monitoring. When batchTimeCheck is
 * positive, SendMessage parks ordinary events in a shared list instead of queueing them. A timer
 * then periodically queues a BATCHPROCESS event, and the BATCHPROCESS handlers drain that list and
 * service each entry. GetObjectInofSafe lets another thread run a callback on this processor's
 * queue and wait for it through a DJFutureManager token. InitializeTask must run before StartTask,
 * which arms the batch timer; FinishTask disposes it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Threading;
using System.Collections;

namespace ZentaVio
{
    /// <summary>
    /// Subclasses supply the work by overriding ProcessEvent(content) or ProcessEvent(head,
    /// itemMap). ProcessEventBefore must return a positive value for an event to be processed at
    /// all.
    /// </summary>
    public abstract class DJEventProcessor : DJEventBasicTask, IDJEventProcessor, IDJSendMessage
    {
        /// <summary>
        /// Pending GetObjectInofSafe waits, keyed by token; ProcessGETOBJECTINFO completes them.
        /// </summary>
        private DJFutureManager<object> m_futures = new DJFutureManager<object>();

        /// <summary>
        /// Created only when batchTimeCheck is positive; null means batching is off and SendMessage
        /// queues every event directly.
        /// </summary>
        private Timer m_batchTimer = null;
        /// <summary>
        /// Batch timer period in milliseconds, read from the "batchTimeCheck" config value; zero or
        /// less disables batching.
        /// </summary>
        private int m_batchTimeCheck = 0;
        /// <summary>
        /// Tick before which TimeElapsed will not queue another BATCHPROCESS; each batch run sets
        /// it one period ahead of its finish.
        /// </summary>
        private long m_executeTimeTick = 0;
        /// <summary>
        /// Start tick of the event now inside ServiceContent, 0 while idle; GetCostInfoLog reads it
        /// from another thread to spot a long-running event.
        /// </summary>
        private long m_nowEventTick = 0;
        private string m_nowEventName = string.Empty;
        /// <summary>
        /// Guards m_batchContents, which SendMessage fills from callers' threads while
        /// CheckBatchContents swaps it out during batch processing.
        /// </summary>
        private object m_batchLockObj = new object();
        private List<DJEventContent> m_batchContents = new List<DJEventContent>();

        /// <summary>
        /// Event name to running count (a boxed int), updated by SetEventNameCount only when
        /// WATCHPROCESSOR is nonzero.
        /// </summary>
        private Hashtable m_eventNameCounts = new Hashtable();
        /// <summary>
        /// Counts seen at the previous GetEventNameCountInfo call, so each report shows only the
        /// increase since then.
        /// </summary>
        private Hashtable m_eventNameCountPrevs = new Hashtable();

        /// <summary>
        /// Millisecond limits, where 0 disables each. MaxCost1 covers the time from the head's
        /// TickBegin until service starts. MaxCost2 covers ProcessEvent itself. MaxCost3 is the
        /// in-flight limit checked by GetCostInfoLog.
        /// </summary>
        private int m_maxCost1 = 0;
        private int m_maxCost2 = 0;
        private int m_maxCost3 = 0;
        /// <summary>
        /// Total of all events counted by SetEventNameCount.
        /// </summary>
        private int m_eventCount = 0;

        /// <summary>
        /// Incremented by FenroDex.GetToken to build the tokens for GetObjectInofSafe.
        /// </summary>
        private int m_token;     // 函数库层, 唯一自增标识
        private int m_code;      // 函数库层, 当前函数库标识
        private int m_threadId;     // 函数库层, 当前线程Id

        protected DJEventProcessor()
        {
        }

        #region Properties
        public DJFutureManager<object> Futures
        {
            get { return m_futures;}
        }

        public int Code
        {
            get { return m_code;}
        }

        public int ThreadId
        {
            get { return m_threadId;}
        }

        public int BatchTimeCheck
        {
            get { return m_batchTimeCheck; }
            set { m_batchTimeCheck = value; }
        }

        public int MaxCost1
        {
            get { return m_maxCost1; }
            set { m_maxCost1 = value; }
        }

        public int MaxCost2
        {
            get { return m_maxCost2; }
            set { m_maxCost2 = value; }
        }

        public int MaxCost3
        {
            get { return m_maxCost3; }
            set { m_maxCost3 = value; }
        }

        public int EventCount
        {
            get{ return m_eventCount;}
            set { m_eventCount = value;}
        }
        #endregion

        /// <summary>
        /// The batch period falls back to its current field value when config lacks it; the three
        /// cost limits fall back to the DJConstant defaults.
        /// </summary>
        public override int InitializeTask()
        {
            // 读取配置文件
            XmlNode conf = Config.ConfNode;

            // Becomes the Code property and is written into the thread log by BeginTask.
            m_code = Math.Abs(GetHashCode());

            // Registers for watching only when WATCHPROCESSOR is nonzero; FinishTask removes the
            // registration under the same test.
            if ((DJConstant.WATCHPROCESSOR) != 0)
            {
                // Watch Processor                
                DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
                timerService.AddWatchProcessor(this);
            }

            // Batch
            m_batchTimeCheck = FenroDex.GetDataValueInt(conf, "batchTimeCheck", m_batchTimeCheck.ToString());
            if (m_batchTimeCheck > 0)
            {
                TimerCallback timerCallback = new TimerCallback(TimeElapsed);
                // The timer is created dormant (due time Infinite) with period batchTimeCheck, so
                // no BATCHPROCESS is queued until StartTask starts it.
                m_batchTimer = new Timer(timerCallback, this, Timeout.Infinite, m_batchTimeCheck);
            }

            m_maxCost1 = FenroDex.GetDataValueInt(conf, "maxCost1", DJConstant.MAXCOST1.ToString());
            m_maxCost2 = FenroDex.GetDataValueInt(conf, "maxCost2", DJConstant.MAXCOST2.ToString());
            m_maxCost3 = FenroDex.GetDataValueInt(conf, "maxCost3", DJConstant.MAXCOST3.ToString());

            // A status of 0 is raised to 1 before base initialisation; any other value set earlier
            // is kept.
            if (Status == 0)
            {
                Status = 1;
            }

            return base.InitializeTask();
        }

        public override int ServiceTask()
        {
            // m_content holds the content the base task handed over for this call.
            return ServiceContent(m_content);
        }

        // 批量服务任务，短暂性，快速执行
        public override void ServiceTasks(int count, Queue<Object> contents)
        {
            // Services each content in order. m_content is set first so handlers that read it,
            // such as the parameterless ProcessGETOBJECTINFO, see the current item.
            foreach (object obj in contents)
            {
                DJEventContent content = (DJEventContent)obj;
                m_content = content;
                ServiceContent(content);
            }
        }

        /// <summary>
        /// Returns the ProcessEventBefore result when that is zero or less, in which case the event
        /// is skipped; otherwise it returns ProcessEventAfter's result. If anything throws, the
        /// exception is logged and the last status assigned is returned, or -1 if none was.
        /// </summary>
        private int ServiceContent(DJEventContent content)
        {
            int status = -1;

            try
            {
                // Recorded before any work so GetCostInfoLog can time this event while it is still
                // running.
                m_nowEventTick = DateTime.Now.Ticks;
                m_nowEventName = content.Head.EventName;
                // Stage "1" measures the span from the head's TickBegin up to now, before any
                // processing.
                CheckMaxCost("1", m_maxCost1, "task", content.Head.TickBegin, this.ToString(), content.Head.EventName, string.Empty);

                // 预处理
                status = ProcessEventBefore();
                if (status <= 0)
                {
                    return status;
                }

                // Stage "2" timing starts after ProcessEventBefore, so its limit covers
                // ProcessEvent alone.
                long tickBegin = DateTime.Now.Ticks;
                string eventName = content.Head.EventName;

                // 事件处理                
                ProcessEvent(content);

                CheckMaxCost("2", m_maxCost2, "task", tickBegin, this.ToString(), eventName, string.Empty);

                // 后处理
                status = ProcessEventAfter();
				
				// 设置执行个数
				ProcessSetEventCount(content);
            }
            catch (Exception exp)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.Append("ServiceTask Error");                
                FenroDex.LogException(mesg.ToString(), exp, 10, null);
            }
            finally
            {
                // Cleared in finally so a failed event does not keep looking in-flight to
                // GetCostInfoLog.
                m_nowEventTick = 0;
            }

            return status;
        }

        /// <summary>
        /// Virtual so a subclass can count under another name or not count at all.
        /// </summary>
        public virtual void ProcessSetEventCount(DJEventContent content)
        {
            string eventName = content.Head.EventName;
            SetEventNameCount(eventName);
        }
        
        public void SetEventNameCount(string eventName)
        {
            if ((DJConstant.WATCHPROCESSOR) != 0)
            {
                // The name passes through FenroDex.GetDataValue before it is used as the key.
                eventName = FenroDex.GetDataValue(eventName, string.Empty, 0);
                if (!m_eventNameCounts.Contains(eventName))
                {
                    // A first sighting is seeded with 0 so the unboxing cast below never meets
                    // null.
                    m_eventNameCounts[eventName] = 0;
                }
                
                m_eventNameCounts[eventName] = (int)m_eventNameCounts[eventName] + 1;
                m_eventCount++;
            }
        }

        /// <summary>
        /// Runs on the worker thread, so m_threadId identifies that thread in later cost and count
        /// logs.
        /// </summary>
        public override void BeginTask()
        {
            m_threadId = Thread.CurrentThread.ManagedThreadId;

            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("DJEventProcessor::StartTask ({0})(Thread Id:{1})(Code :{2})", ToString(), m_threadId, m_code);
            FenroDex.Log(mesg.ToString(), 10, "monitor", "thread");

            base.BeginTask();
        }

        public override int StartTask(int threads)
        {
            // Timer Grogress
            if (m_batchTimer != null)
            {
                // A due time of 0 fires the first tick at once, then every batchTimeCheck
                // milliseconds.
                m_batchTimer.Change(0, m_batchTimeCheck);
            }

            return base.StartTask(threads);
        }

        public override int FinishTask()
        {
            if ((DJConstant.WATCHPROCESSOR) != 0)
            {
                // Watch Processor
                DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
                timerService.RemoveWatchProcessor(this);
            }

            if (m_batchTimer != null)
            {
                m_batchTimer.Dispose();
            }

            return base.FinishTask();
        }

        /// <summary>
        /// With no batch timer, every event goes to the base queue. With one, BATCHPROCESS always
        /// goes to the queue. Any other event for which CanAddBatchMessage returns DJ_OK is
        /// appended to m_batchContents, and DJ_OK is returned without queueing it. A non-OK answer
        /// sends the event to the queue immediately.
        /// </summary>
        public override int SendMessage(DJEventContent content)
        {
            string evenetName = content.Head.EventName;

            if (m_batchTimer != null)
            {
                if (evenetName == "BATCHPROCESS")
                {
                    return base.SendMessage(content);
                }
                else
                {
                    if (CanAddBatchMessage(evenetName) == DJConstant.DJ_OK)
                    {
                        lock (m_batchLockObj)
                        {
                            m_batchContents.Add(content);
                        }
                    }
                    else
                    {
                        return base.SendMessage(content);
                    }

                    return DJConstant.DJ_OK;
                }
            }
            else
            {
                return base.SendMessage(content);
            }
        }

        //加入批处理检查/////////////////////////////////////////////////////////BEGIN
        public virtual int CanAddBatchMessage(string eventName)
        {
            // The default admits every event to the batch; overrides can send chosen names
            // straight to the queue.
            return DJDefine.DJ_OK;
        }

        //事件花费时间检查
        public virtual void CheckMaxCost(string action, int maxCost, string service, long beginTick, string obj, string eventName, string data)
        {
            // Skipped when the limit is 0 or the begin tick is unset. DateTime ticks are 100 ns,
            // so dividing by 10000 gives milliseconds. For example, a begin tick 25,000,000 ticks
            // ago gives a cost of 2500, which is logged if maxCost is 2000.
            if ((maxCost > 0) && (beginTick > 0))
            {
                long tickEnd = DateTime.Now.Ticks;
                long cost = (tickEnd - beginTick)/10000;
                if (cost > maxCost)
                {                    
                    // Entries go to the monitor\cost file together with the queue length and
                    // thread-pool figures.
                    string fileName = string.Format("monitor\\{0}", "cost");

                    StringBuilder stats = new StringBuilder();
                    FenroDex.GetThreadPoolInfo(stats);
                    int unFinish = GetQueueCount();

                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("{0} , Action:({1}) , UnFinish:({2}) , Cost:({3}) , Thread Id:({4}) , Obj:({5}) , Event:({6}) , Data:({7}) , ThreadPoolInfo:({8})\r\n", FenroDex.GetCurrentTime(1), action, unFinish.ToString().PadLeft(5), cost.ToString().PadLeft(4), m_threadId, obj, eventName, data, stats);
                    FenroDex.LogToFile(mesg, fileName, service, DJLogService.NOANY);
                }
            }
        }
        //加入批处理检查/////////////////////////////////////////////////////////END

        public virtual void ProcessEvent(DJEventContent content)
        {
            // Converts the content into its item map and hands it to the head/map overload, which
            // does nothing unless overridden.
            Hashtable itemMap = FenroDex.GetDJEventItemMap(content);
            ProcessEvent(content.Head, itemMap);
        }

        public virtual void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
        }

        public virtual int ProcessEventBefore()
        {
            // Any value of 0 or less makes ServiceContent skip ProcessEvent, ProcessEventAfter and
            // the count for this event.
            return DJDefine.DJ_OK;
        }

        public virtual int ProcessEventAfter()
        {
            return DJDefine.DJ_OK;
        }

        /// <summary>
        /// Timer-thread callback. It queues a BATCHPROCESS only once the tick set by the last batch
        /// run has passed. For example, with batchTimeCheck 500, a batch finishing at tick T blocks
        /// sends until T + 5,000,000. The event goes through SendMessage, whose name check puts it
        /// on the base queue.
        /// </summary>
        private void TimeElapsed(Object obj)
        {
            long tick = DateTime.Now.Ticks;
            if (m_executeTimeTick < tick)
            {
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "BATCHPROCESS";
                SendMessage(content);
            }
        }

        /// <summary>
        /// Copies the counts table; if the copy throws, the table stays empty. When names exist, it
        /// appends one line with the time, thread, unfinished and finished figures, and each name's
        /// increase since the last call. For example, a count of 120 after 100 prints "A:(   20)".
        /// Each call moves the baseline forward. It returns false and appends nothing when there
        /// are no counts.
        /// </summary>
        public virtual bool GetEventNameCountInfo(StringBuilder mesg, int type, int unFinish, int finish)
        {
            bool bHasMesg = true;

            Hashtable eventNameCountsTemp = new Hashtable();
            try
            {
                eventNameCountsTemp = new Hashtable(m_eventNameCounts);
            }
            catch (Exception)
            {
            }

            if (eventNameCountsTemp.Count > 0)
            {
                mesg.AppendFormat("{0} , Thread:({1}) , UnFinish:({2}) , Finish:({3})", 
                    FenroDex.GetCurrentTime(1), m_threadId.ToString().PadLeft(5), unFinish.ToString().PadLeft(5), finish.ToString().PadLeft(5));
                foreach (DictionaryEntry de in eventNameCountsTemp)
                {
                    string eventName = de.Key.ToString();
                    int eventCount = (int)de.Value;

                    int eventCountPrev = 0;
                    if (m_eventNameCountPrevs.ContainsKey(eventName))
                    {
                        eventCountPrev = (int)m_eventNameCountPrevs[eventName];
                    }
                    m_eventNameCountPrevs[eventName] = eventCount;

                    int evenCountM = eventCount - eventCountPrev;
                    mesg.AppendFormat(" , {0}:({1})", eventName, evenCountM.ToString().PadLeft(5));
                }
                mesg.AppendFormat(" \r\n");
            }
            else
            {
                bHasMesg = false;
            }

            return bHasMesg;
        }

        /// <summary>
        /// Meant for polling from outside the worker thread. It copies the limit and the current
        /// event's start tick into locals, then appends a line only if an event has run longer than
        /// MaxCost3 milliseconds. It returns true when a line was appended.
        /// </summary>
        public virtual bool GetCostInfoLog(StringBuilder mesg, int type)
        {
            bool bSuccess = false;

            long maxCost3 = m_maxCost3;
            long nowTick = m_nowEventTick;

            if ((maxCost3 > 0) && (nowTick > 0))
            {
                long tickEnd = DateTime.Now.Ticks;
                long cost = (tickEnd - nowTick) / 10000;
                if (cost > maxCost3)
                {
                    StringBuilder stats = new StringBuilder();
                    FenroDex.GetThreadPoolInfo(stats);
                    int unFinish = GetQueueCount();

                    mesg.AppendFormat("{0} , Action:({1}) , UnFinish:({2}) , Cost:({3}) , Thread Id:({4}) , Obj:({5}) , Event:({6}) , Data:({7}) , ThreadPoolInfo:({8})\r\n",
                        FenroDex.GetCurrentTime(1), string.Empty, unFinish.ToString().PadLeft(5), cost.ToString().PadLeft(4), m_threadId, string.Empty, m_nowEventName, string.Empty, stats);

                    bSuccess = true;
                }
            }

            return bSuccess;
        }

        public virtual bool GetMonitorInfoLog(StringBuilder mesg, int type)
        {
            bool bSuccess = false;

            return bSuccess;
        }

        /// <summary>
        /// Runs GetMonitorInfo on the processor's own queue and waits for it. If the callback has
        /// not run when GetObjectInofSafe stops waiting, DJ_OK is returned.
        /// </summary>
        public int GetMonitorInfoSafe(StringBuilder mesg, int type)
        {
            int rtnValue = DJConstant.DJ_OK;
            GetObjectInofSafe(delegate(object state)
                {
                    rtnValue = GetMonitorInfo(mesg, type); 
                },
                null);
            return rtnValue;
        }

        // Notice: 在同一队列中处理事件
        public void GetObjectInofSafe(DJEventProcessorCallback callback, Object cookie)
        {
            string token = FenroDex.GetToken(ref m_token, 100);
            DJDJEventProcessorCallbackState state = new DJDJEventProcessorCallbackState();
            state.Callback = callback;
            // The cookie rides in state.Token and comes back as the callback's argument.
            state.Token = cookie;

            DJEventContent content = new DJEventContent();
            // ProcessGETOBJECTINFO reads the token from Head.Value and the callback state from
            // Obj. With batching on and the default CanAddBatchMessage, this event joins the batch
            // and runs at the next BATCHPROCESS.
            content.Head.EventName = "GETOBJECTINFO";
            content.Head.Value = token;
            content.Obj = state;

            // The future must exist before the event is sent, or a quick handler's SetFuture would
            // find no entry and be ignored.
            m_futures.InitFuture(token);
            SendMessage(content);

            // The handler stores "1", so null here means nothing arrived within 10000 ms; the
            // future is cleared in both cases.
            object obj = m_futures.GetFuture(token, 10000);
            m_futures.ClearFuture(token);

            if (obj == null)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.Append("DJEventProcessor::GetObjectInofSafe() Timeout Error ");
                FenroDex.Log(mesg, 10, null);
            }
        }

        // 原来的写法
        public void ProcessBATCHPROCESS(DJEventHead head, Hashtable itemMap)
        {
            ProcessBATCHPROCESS();
        }

        public void ProcessBATCHPROCESS(DJEventContent content)
        {
            ProcessBATCHPROCESS();
        }

        public void ProcessBATCHPROCESS()
        {
            // Takes the whole pending list in one swap, so events arriving during this run wait
            // for the next batch.
            List<DJEventContent> contents = CheckBatchContents();
            foreach (DJEventContent content in contents)
            {
                // m_content is set per item so handlers that read it see the batched event.
                m_content = content;
                ServiceContent(content);
            }

            // Sets the earliest next BATCHPROCESS one period ahead of now, converting milliseconds
            // to ticks (×10000).
            m_executeTimeTick = DateTime.Now.Ticks + m_batchTimeCheck * 10000;
        }

        /// <summary>
        /// Receives the whole drained list at once, for handlers that process a batch together.
        /// </summary>
        public delegate void BATCHPROCESSSCallback(List<DJEventContent> contents);

        // 调用委托的写法
        public void ProcessBATCHPROCESS(BATCHPROCESSSCallback callback)
        {
            // The callback runs only for a non-empty batch and its exceptions are logged. Items
            // drained before a failure are not put back.
            try
            {
                List<DJEventContent> contents = CheckBatchContents();
                if (contents.Count > 0)
                {
                    callback(contents);
                }
            }
            catch(Exception exp)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.Append("ProcessBATCHPROCESS Error");
                FenroDex.LogException(mesg.ToString(), exp, 10, null);
            }

            m_executeTimeTick = DateTime.Now.Ticks + m_batchTimeCheck * 10000;
        }

        private List<DJEventContent> CheckBatchContents()
        {
            List<DJEventContent> rtnValue = null;

            List<DJEventContent> minCheckList = new List<DJEventContent>();
            List<DJEventContent> xctCheckList = new List<DJEventContent>();
            // Swaps in a fresh list under the lock and returns the old one. Callers then iterate
            // it without the lock while SendMessage appends to the new list.
            lock (m_batchLockObj)
            {
                minCheckList = m_batchContents;
                m_batchContents = xctCheckList;
            }

            rtnValue = minCheckList;

            return rtnValue;
        }

        /// <summary>
        /// Rebuilds the content to reach the callback state and runs the callback on this
        /// processor's thread. It then stores "1" so the waiting GetObjectInofSafe returns. If the
        /// callback throws, SetFuture is not reached and the waiter gives up after its timeout.
        /// </summary>
        public void ProcessGETOBJECTINFO(DJEventHead head, Hashtable itemMap)
        {
            int type = head.Type;
            string token = head.Value;

            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            DJDJEventProcessorCallbackState state = content.Obj as DJDJEventProcessorCallbackState;
            if (state != null)
            {
                state.Callback(state.Token);
            }

            Futures.SetFuture(token, "1");
        }

        /// <summary>
        /// Same as the head/map form but reads m_content, so it only works while ServiceContent is
        /// handling this very event.
        /// </summary>
        public void ProcessGETOBJECTINFO()
        {
            int type = m_content.Head.Type;
            string token = m_content.Head.Value;

            DJDJEventProcessorCallbackState state = m_content.Obj as DJDJEventProcessorCallbackState;
            if (state != null)
            {
                state.Callback(state.Token);
            }

            Futures.SetFuture(token, "1");
        }
    }
}
