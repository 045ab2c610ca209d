/*
 * Runs a pool of worker processors of type T that take jobs and report back through a callback. At
 * start-up, InitializeTask reads the configuration and builds the initial workers, which are then
 * started, suspended and finished together with the pool. There are two ways in. Task content
 * checks out any idle worker from a stack and may wait or poll until an expiry tick. Job content
 * always goes to a fixed worker chosen by its index. When the idle stack runs out, the pool can
 * grow in steps up to taskMax by copying its collections and swapping them in. Callers get -1 when
 * no worker is available and -2 when the expiry tick has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Threading;

namespace ZentaVio
{
    /// <summary>
    /// One unit of work handed to a worker, together with its timing, routing and callback state.
    /// </summary>
    public class DJTaskContent
    {
        /// <summary>
        /// -1 means "use the pool's waitTimeout". ProcessTASKCONTENT and SendTaskContent resolve it
        /// that way. The AddTaskContent overloads never set it, so they always get the pool value.
        /// </summary>
        public int WaitTimeout = -1;
        /// <summary>
        /// Absolute deadline in DateTime ticks. AddTaskContent sets it to now plus waitTimeout
        /// milliseconds.
        /// </summary>
        public long ExpireTimeTick { get; set; }
        public long BeginTimeTick { get; set; }
        public long EnterTimeTick { get; set; }
        /// <summary>
        /// Counts failed attempts to get a worker, both the first one and each 10 ms poll in
        /// DoTaskContentNoResource.
        /// </summary>
        public int WaitCount { get; set; }
        public string Token { get; set; }
        public object Obj { get; set; }
        public object Info { get; set; }
        public IDJTaskPoolProcessor PoolProcessor { get; set; }
        /// <summary>
        /// The worker that was given the content. It is set just before the TASKREQUEST or
        /// JOBREQUEST message is sent.
        /// </summary>
        public IDJTaskContentProcessor Processor { get; set; }
        /// <summary>
        /// Called with -1 when no worker could be obtained or prepared, and with -2 when the
        /// deadline had already passed or passed while polling.
        /// </summary>
        public DJTaskContentCallBack CallBack { get; set; }
    }

    public class DJTaskPoolProcessor<T> : DJEventProcessor, IDJTaskPoolProcessor where T : class, IDJTaskContentProcessor, new()
    {
        //基本参数
        private string m_id = string.Empty;
        /// <summary>
        /// Pool default wait in milliseconds. 0 makes task content run at once on the caller's
        /// thread, and failure is reported straight away instead of waiting.
        /// </summary>
        private int m_waitTimeout = 0;
        /// <summary>
        /// Used only when waitTimeout is non-zero. 0 flags the event result as 0; any other value
        /// makes the handler poll for a free worker until the deadline.
        /// </summary>
        private int m_waitKind = 0;
        /// <summary>
        /// Growth limit for CheckOutResource. With the default 0 and task=1, the count of 1 is
        /// already above 0, so the pool never grows.
        /// </summary>
        private int m_taskMax = 0;
        /// <summary>
        /// How many workers one growth step adds, capped by the room left under taskMax.
        /// </summary>
        private int m_taskStep = 10;
        private int m_hightWaterMark = 0;
        private string m_poolType = string.Empty;
        private int m_single = 0;
        private string m_memo;

        //派生参数
        private Stack<T> m_resources = new Stack<T>();
        /// <summary>
        /// Every worker, keyed by a contiguous index from 0. CreateProcessor depends on this, since
        /// it takes Count as the next free key.
        /// </summary>
        private Dictionary<int, T> m_processors = new Dictionary<int, T>();
        /// <summary>
        /// The same workers in descending key order, for monitor output.
        /// </summary>
        private SortedDictionary<int, T> m_sortProcessors = new SortedDictionary<int, T>(DJComparer<int>.Descend);
        /// <summary>
        /// The same workers keyed by the index as a string. CreateProcessor replaces the whole
        /// table instead of editing it, so a reader that holds the old reference keeps a stable
        /// view.
        /// </summary>
        private Hashtable m_monitorProcessors = new Hashtable();
        private byte[] m_sendBuffer = new byte[1024];
        /// <summary>
        /// Result returned by ProcessEventAfter. It is reset to 1 before each event and set to 0
        /// only by DoTaskContentNoResource when waitKind is 0.
        /// </summary>
        private int m_result;


        public string ID { get { return m_id; } }
        public int WaitTimeout { get { return m_waitTimeout; } }
        public Dictionary<int,T> Processors { get { return m_processors; } }
        public int TotalProcessor { get { return m_processors.Count; } }
        public int HightWaterMark { get { return m_hightWaterMark; } }
        public string PoolType { get { return m_poolType; } }
        public int Single { get { return m_single; } }
        public Hashtable MonitorProcessors { get { return m_monitorProcessors; } }

        /// <summary>
        /// Reads the pool settings from the config node, then creates `task` workers. Each one is
        /// pushed to the idle stack and registered in all three collections under the same index.
        /// </summary>
        public override int InitializeTask()
        {
            XmlNode node = base.Config.ConfNode;
            for (int i = 0; i < m_sendBuffer.Length; ++i)
            {
                m_sendBuffer[i] = (byte)'1';
            }
            m_id = FenroDex.GetDataValue(node, "id", "999");
            m_waitTimeout = FenroDex.GetDataValueInt(node, "waitTimeout", "0");
            m_waitKind = FenroDex.GetDataValueInt(node, "waitKind", "0");
            m_memo = FenroDex.GetDataValue(node, "memo", string.Empty);

            string id = m_id;
            int task = FenroDex.GetDataValueInt(node, "task", "1");
            int resourceInit = FenroDex.GetDataValueInt(node, "resourceInit", task.ToString());
            // A resourceInit of -1, or no resourceInit at all (it defaults to task), marks every
            // initial worker.
            resourceInit = (resourceInit == -1 ? task : resourceInit);
            
            //动态参数
            m_taskMax = FenroDex.GetDataValueInt(node, "taskMax", m_taskMax.ToString());
            m_taskStep = FenroDex.GetDataValueInt(node, "taskStep", m_taskStep.ToString());
            m_hightWaterMark = FenroDex.GetDataValueInt(node, "hightWaterMark", m_hightWaterMark.ToString());
            m_poolType = FenroDex.GetDataValue(node, "poolType", m_poolType.ToString());
            m_single = FenroDex.GetDataValueInt(node, "single", m_single.ToString());
            if(!string.IsNullOrEmpty(id) )
            {
                for (int i = 0; i < task; ++i)
                {
                    T processor = CreateContentProcessor(node);
                    processor.PoolProcessor = this;
                    processor.Index = i;
                    processor.ID = m_id;
                    // Marks the last resourceInit workers. For example, with task=5 and
                    // resourceInit=2, only i=3 (5-3=2) and i=4 get 1.
                    processor.CanResourceInit = ((task - i <= resourceInit) ? 1 : 0);
                    processor.Config.SetConfig(node);
                    processor.InitializeTask();
                    m_resources.Push(processor);
                    m_processors.Add(i, processor);
                    m_sortProcessors.Add(i, processor);
                    m_monitorProcessors.Add(i.ToString(), processor);
                }
            }
            return base.InitializeTask();
        }

        /// <summary>
        /// Factory hook used for both initial and grown workers. The default just calls T's
        /// parameterless constructor.
        /// </summary>
        public virtual T CreateContentProcessor(XmlNode node)
        {
            return new T();
        }        

        /// <summary>
        /// Sends a CHECK event to every worker. It reads the current table reference once, so a
        /// concurrent swap by CreateProcessor does not change the set being walked.
        /// </summary>
        public void TimeElapsed(object obj)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "CHECK";
            Hashtable copyProcessors = m_monitorProcessors;
            foreach (DictionaryEntry lpEntry in copyProcessors)
            {
                T processor = lpEntry.Value as T;
                processor.SendMessage(content);
            }
        }

        /// <summary>
        /// Starts each worker with one thread before the pool itself. Workers added later by
        /// CreateProcessor are started as they are created.
        /// </summary>
        public override int StartTask(int threads)
        {
            foreach (KeyValuePair<int, T> item in m_processors)
            {
                item.Value.StartTask(1);
            }
            return base.StartTask(threads);
        }

        public override int SuspendTask(int value)
        {
            foreach (KeyValuePair<int, T> item in m_processors)
            {
                item.Value.SuspendTask(value);
            }
            return base.SuspendTask(value);
        }

        public override int FinishTask()
        {
            foreach (KeyValuePair<int, T> item  in m_processors)
            {
                item.Value.FinishTask();
            }
            return base.FinishTask();
        }

        /// <summary>
        /// Marks the event as successful and starts timing slot 0. ProcessEventAfter stops that
        /// slot and returns m_result.
        /// </summary>
        public override int ProcessEventBefore()
        {
            m_result = 1;
            Measure.Start(0);
            return 1;
        }

        public override int ProcessEventAfter()
        {
            Measure.Stop(0);
            return m_result;
        }

        /// <summary>
        /// Routes events by name. Names with no case, such as BUILDRESOURCE, do nothing here.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            switch (head.EventName)
            {
                case "TASKCONTENT":
                    {
                        DJEventContent eventContent = FenroDex.GetDJEventContent(head, itemMap);
                        ProcessTASKCONTENT(eventContent);
                    }
                    break;
                case "JOBCONTENT":
                    ProcessJOBCONTENT(head, itemMap);
                    break;
                case "BATCHPROCESS":
                    ProcessBATCHPROCESS(head,itemMap);
                    break;
                case "GETOBJECTINFO":
                    ProcessGETOBJECTINFO(head, itemMap);
                    break;
            }
        }

        /// <summary>
        /// Handles task content. It first checks the deadline, then tries to check out and prepare
        /// a worker, and then dispatches, fails, or waits, depending on the pool settings.
        /// </summary>
        private void ProcessTASKCONTENT(DJEventContent content)
        {
            DJTaskContent taskContent = content.Obj as DJTaskContent;
            taskContent.PoolProcessor = this;
            long timeTick = DateTime.Now.Ticks;
            // The resolved timeout only decides whether the deadline is checked. A value of 0
            // means the content never expires here.
            int waitTimeout = (taskContent.WaitTimeout == -1 ? m_waitTimeout : taskContent.WaitTimeout);
            if (waitTimeout == 0 || taskContent.ExpireTimeTick > timeTick)
            {
                T processor = GetResource();
                if (processor != null)
                {                    
                    int prepareResult = PrepareResource(processor, content);
                    // Preparation returning 0 counts as "no worker", so the same failure or wait
                    // path runs as for an empty pool.
                    if (prepareResult == 0)
                    {
                        processor = default(T);
                    }
                }
                if (processor != null)
                {
                    DoTaskContentResource(processor, content);
                }
                else
                {
                    // This tests the pool's setting, not the resolved per-task value. With a pool
                    // default of 0, a failure is reported immediately through callback -1 and a
                    // log entry.
                    if (m_waitTimeout == 0)
                    {
                        if (taskContent.CallBack != null)
                        {
                            taskContent.CallBack(-1, taskContent);
                        }
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("DJTaskPoolProcessor Pool Resource Error (PoolId:{0}) ", ID);
                        FenroDex.Log(mesg, 10, "resource", "pool_" + ID);
                    }
                    else
                    {
                        taskContent.WaitCount += 1;
                        DoTaskContentNoResource(content);
                    }
                }
            }
            else
            {
                if (taskContent.CallBack != null)
                {
                    taskContent.CallBack(-2, taskContent);
                }
            }
        }

        /// <summary>
        /// Stamps the worker and the enter time on the task. It then sends the task to the worker
        /// as a new TASKREQUEST event, so the original TASKCONTENT event is not reused.
        /// </summary>
        public virtual void DoTaskContentResource(T processor, DJEventContent content)
        {
            DJTaskContent taskContent = content.Obj as DJTaskContent;
            taskContent.Processor = processor;
            taskContent.EnterTimeTick = System.DateTime.Now.Ticks;
            content = new DJEventContent();
            content.Head.EventName = "TASKREQUEST";
            content.Obj = taskContent;
            processor.SendMessage(content);
        }

        /// <summary>
        /// Runs when no worker was available and the pool has a non-zero waitTimeout.
        /// </summary>
        public virtual void DoTaskContentNoResource(DJEventContent content)
        {
            DJTaskContent taskContent = content.Obj as DJTaskContent;
            if (m_waitKind == 0)
            {
                m_result = 0;
            }
            else
            {
                // Polls every 10 ms on the current thread until ExpireTimeTick. Each pass repeats
                // the checkout-and-prepare step from ProcessTASKCONTENT. With a 500 ms timeout
                // this makes roughly 50 attempts before callback -2.
                int timeout = 10;
                Thread.Sleep(timeout);
                bool complete = false;
                for (long timeTick = System.DateTime.Now.Ticks; taskContent.ExpireTimeTick > timeTick; timeTick = System.DateTime.Now.Ticks)
                {
                    T processor = GetResource();
                    if (processor != null)
                    {
                        int prepareResult = PrepareResource(processor, content);
                        if (prepareResult == 0)
                        {
                            processor = default(T);
                        }
                    }
                    if(processor != null)
                    {
                        DoTaskContentResource(processor, content);
                        complete = true;
                        break;
                    }
                    else
                    {
                        Thread.Sleep(timeout);
                        taskContent.WaitCount += 1;
                    }                  
                }
                if (!complete)
                {
                    if (taskContent.CallBack != null)
                    {
                        taskContent.CallBack(-2, taskContent);
                    }
                }
            }
        }

        public virtual void ProcessJOBCONTENT(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            ProcessJOBCONTENT(content);
        }

        /// <summary>
        /// Sends job content to a fixed worker chosen by index, whether or not that worker is idle.
        /// No checkout from the stack happens.
        /// </summary>
        public virtual void ProcessJOBCONTENT(DJEventContent content)
        {
            DJTaskContent taskContent = content.Obj as DJTaskContent;
            taskContent.PoolProcessor = this;
            int index = content.Head.Kind;
            // For example, Kind=7 with 3 workers picks worker 1. C# % keeps the sign, so a
            // negative Kind gives a negative key that the indexer below does not find. An empty
            // pool throws DivideByZeroException.
            index = index % m_processors.Count;
            T processor = m_processors[index];
            taskContent.Processor = processor;
            int prepareResult = PrepareResource(processor, content);
            if (prepareResult == 0)
            {
                // The callback must be non-null here, because it is called without a check.
                taskContent.CallBack(-1, taskContent);
            }
            else
            {
                content = new DJEventContent();
                content.Head.EventName = "JOBREQUEST";
                content.Obj = taskContent;
                processor.SendMessage(content);
            }
        }

        /// <summary>
        /// Writes the pool's attributes, then appends each worker's monitor element in descending
        /// index order through m_sortProcessors.
        /// </summary>
        public override  int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(@"<DJTaskPoolProcessor ");
            mesg.AppendFormat(" id='{0}'", m_id.ToString());
            mesg.AppendFormat(" waitTimeout='{0}'", m_waitTimeout.ToString());
            mesg.AppendFormat(" waitKind='{0}'", m_waitKind.ToString());
            mesg.AppendFormat(" taskMax='{0}'", m_taskMax.ToString());
            mesg.AppendFormat(" taskStep='{0}'", m_taskStep.ToString());
            mesg.AppendFormat(" hightWaterMark='{0}'", m_hightWaterMark.ToString());
            mesg.AppendFormat(" poolType='{0}'", m_poolType.ToString());
            mesg.AppendFormat(" memo='{0}'", m_memo.ToString());
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(@" >");
            mesg.AppendFormat(@"<DJTaskContentProcessors>");
            foreach (KeyValuePair<int, T> item2 in m_sortProcessors)
            {
                T processor = item2.Value;
                processor.GetMonitorInfo(mesg, type);
            }
            mesg.AppendFormat(@"</DJTaskContentProcessors>");
            mesg.AppendFormat(@"</DJTaskPoolProcessor>");
            return 1;
        }

        /// <summary>
        /// Same layout as GetMonitorInfo, except the workers come from the string-keyed table,
        /// whose order is not defined.
        /// </summary>
        public int GetUsageInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(@"<DJTaskPoolProcessor ");
            mesg.AppendFormat(" id='{0}'", m_id.ToString());
            mesg.AppendFormat(" waitTimeout='{0}'", m_waitTimeout.ToString());
            mesg.AppendFormat(" waitKind='{0}'", m_waitKind.ToString());
            mesg.AppendFormat(" taskMax='{0}'", m_taskMax.ToString());
            mesg.AppendFormat(" taskStep='{0}'", m_taskStep.ToString());
            mesg.AppendFormat(" memo='{0}'", m_memo.ToString());
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(@" >");
            Hashtable copyProcessors = m_monitorProcessors;
            mesg.AppendFormat(@"<DJTaskContentProcessors>");
            foreach (DictionaryEntry lpEntry in copyProcessors)
            {
                string key = lpEntry.Key as string;
                T processor = lpEntry.Value as T;
                processor.GetMonitorInfo(mesg, type);
            }
            mesg.AppendFormat(@"</DJTaskContentProcessors>");
            mesg.AppendFormat(@"</DJTaskPoolProcessor>");
            return 1;
        }

        /// <summary>
        /// Counts the workers whose timing slot 0 last ended within the past `second` seconds. With
        /// second=60, a worker that finished 30 s ago counts and one idle for 90 s does not.
        /// </summary>
        public int GetStaticInfo(StringBuilder mesg, int type, int second)
        {
            long lastEnd = DateTime.Now.AddSeconds(second * -1).Ticks;
            string dateInfo = DJDateInfo.GetDateTimeInfo(new DateTime(lastEnd), 10, 1);
            Hashtable copyProcessors = m_monitorProcessors;
            int useCount = 0;
            foreach (DictionaryEntry lpEntry in copyProcessors)
            {
                string key = lpEntry.Key as string;
                T processor = lpEntry.Value as T;
                DJPerformanceInfo lpMeasure = processor.Measure.Item(0);
                if (lpMeasure != null)
                {
                    if (lpMeasure.LastEnd >= lastEnd)
                    {
                        useCount++;
                    }
                }
            }

            mesg.AppendFormat(@"<DJTaskPoolProcessor ");
            mesg.AppendFormat(" id='{0}'", m_id.ToString());
            mesg.AppendFormat(" waitTimeout='{0}'", m_waitTimeout.ToString());
            mesg.AppendFormat(" waitKind='{0}'", m_waitKind.ToString());
            mesg.AppendFormat(" taskMax='{0}'", m_taskMax.ToString());
            mesg.AppendFormat(" taskStep='{0}'", m_taskStep.ToString());
            mesg.AppendFormat(" taskTotal='{0}'", copyProcessors.Count.ToString());
            mesg.AppendFormat(" taskUseCount='{0}'", useCount);
            mesg.AppendFormat(" taskUseTime='{0}'", dateInfo);
            mesg.AppendFormat(" memo='{0}'", m_memo.ToString());
            base.GetMonitorInfo(mesg, type);
            // Self-closing: this summary has no child worker elements.
            mesg.AppendFormat(@" />");
            return 1;
        }

        /// <summary>
        /// Grows the pool by up to taskStep new workers. It is called while the caller holds
        /// lock(m_resources).
        /// </summary>
        private void CreateProcessor()
        {
            XmlNode node = base.Config.ConfNode;
            int total = m_processors.Count;
            int residue = m_taskMax - total;
            // For example, with 5 workers, taskMax=12 and taskStep=10: residue=7 and create=7, so
            // keys 5 through 11 are added and indexStr becomes "5,6,...,11,". When residue is 0 or
            // negative, nothing is created.
            int create = Math.Min(m_taskStep, residue);
            int index = create;
            StringBuilder indexStr = new StringBuilder();
            bool isHash = (index > 0 ? true : false);
            // Works on copies and assigns them back at the end, so code that is already walking
            // the old collections never sees them change during the loop.
            Dictionary<int, T> processors = new Dictionary<int, T>(m_processors);
            SortedDictionary<int, T> sortProcessors = new SortedDictionary<int, T>(m_sortProcessors, DJComparer<int>.Descend);
            while (index > 0)
            {
                int i = processors.Count;
                indexStr.AppendFormat("{0},", i);
                T processor = CreateContentProcessor(node);
                processor.PoolProcessor = this;
                processor.Index = i;
                processor.ID = m_id;
                // Grown workers never get resource-init, and they are started at once because the
                // pool's StartTask loop does not reach them.
                processor.CanResourceInit = 0;
                processor.Config.SetConfig(node);
                processor.InitializeTask();
                processor.StartTask(1);
                m_resources.Push(processor);
                processors.Add(i, processor);
                sortProcessors.Add(i, processor);
                index--;
            }
            m_processors = processors;
            m_sortProcessors = sortProcessors;
            total = m_processors.Count;
            // The string-keyed table is rebuilt only when workers were actually added.
            if (isHash)
            {
                Hashtable copyProcessors = new Hashtable();
                foreach (KeyValuePair<int, T> item in m_sortProcessors)
                {
                    copyProcessors[item.Key.ToString()] = item.Value;
                }
                m_monitorProcessors = copyProcessors;
            }
            StringBuilder mesg = new StringBuilder();
            mesg.Remove(0, mesg.Length);
            mesg.AppendFormat("DJTaskPoolProcessor:: CreateProcessor ({0}) (Total:{1})(Create:{2})(Index:{3})", new Object[]
            {
                m_id
                , total
                , create.ToString()
                , indexStr.ToString()
            });
            FenroDex.Log(mesg.ToString(), 10, null);
        }

        /// <summary>
        /// Pops an idle worker, or tries one growth step when none is left. It returns null when
        /// growth is not allowed or adds nothing.
        /// </summary>
        public T CheckOutResource()
        {
            T processor = default(T);
            lock (m_resources)
            {
                if (m_resources.Count > 0)
                {
                    processor = m_resources.Pop();
                }
                else
                {
                    // Growth is attempted while Count is at most taskMax. At exactly taskMax,
                    // CreateProcessor adds none, so null is returned.
                    if (m_processors.Count > m_taskMax)
                    {
                    }
                    else
                    {
                        CreateProcessor();
                        if (m_resources.Count > 0)
                        {
                            processor = m_resources.Pop();
                        }
                    }
                }
            }
            return processor;
        }

        public void CheckInResource(object obj)
        {
            CheckInResource(obj as T);
        }

        /// <summary>
        /// Returns a worker to the idle stack under the same lock used for checkout. A null is
        /// ignored.
        /// </summary>
        public void CheckInResource(T processor)
        {
            lock (m_resources)
            {
                if (processor != null)
                {
                    m_resources.Push(processor);
                }
            }
        }

        /// <summary>
        /// Hook for choosing a worker. The default is a plain checkout.
        /// </summary>
        public virtual T GetResource()
        {
            return CheckOutResource();
        }

        /// <summary>
        /// Hook for checking or preparing a chosen worker before dispatch. Returning 0 makes the
        /// callers treat it as unavailable. The default accepts every worker.
        /// </summary>
        public virtual int PrepareResource(T processor, DJEventContent content)
        {
            return 1;
        }

        /// <summary>
        /// Builds task content that refers to itself as Obj and sets its deadline to now plus
        /// waitTimeout ms. There are 10,000 ticks per ms, so 500 gives 5,000,000 ticks. It then
        /// submits the content.
        /// </summary>
        public void AddTaskContent(DJTaskContentCallBack callback, int waitTimeout, object info)
        {
            DJTaskContent taskContent = new DJTaskContent();
            taskContent.Obj = taskContent;
            taskContent.Info = info;
            taskContent.ExpireTimeTick = DateTime.Now.Ticks + waitTimeout * 10000L;
            taskContent.CallBack = callback;
            DJEventContent eventContent = new DJEventContent();
            eventContent.Head.EventName = "TASKCONTENT";
            eventContent.Obj = taskContent;
            SendTaskContent(eventContent);
        }

        public void AddTaskContent(DJTaskContentCallBack callback, int waitTimeout)
        {
            AddTaskContent(callback, waitTimeout, null);
        }

        public void AddTaskContent(DJTaskContentCallBack callback)
        {
            AddTaskContent(callback, WaitTimeout);
        }

        public void AddTaskContent(DJTaskContentCallBack callback, object info)
        {
            AddTaskContent(callback, WaitTimeout, info);
        }

        /// <summary>
        /// Like AddTaskContent, but it carries the worker index in Head.Kind and goes through the
        /// fixed-worker job path.
        /// </summary>
        public void AddJobContent(DJTaskContentCallBack callback, int index, int waitTimeout, object info)
        {
            DJTaskContent taskContent = new DJTaskContent();
            taskContent.Obj = taskContent;
            taskContent.Info = info;
            taskContent.ExpireTimeTick = DateTime.Now.Ticks + waitTimeout * 10000L;
            taskContent.CallBack = callback;
            DJEventContent eventContent = new DJEventContent();
            eventContent.Head.Kind = index;
            eventContent.Head.EventName = "JOBCONTENT";
            eventContent.Obj = taskContent;
            SendJobContent(eventContent);
        }

        public void AddJobContent(DJTaskContentCallBack callback, int index, int waitTimeout)
        {
            AddJobContent(callback, index, waitTimeout, null);
        }

        public void AddJobContent(DJTaskContentCallBack callback, int index)
        {
            AddJobContent(callback, index, WaitTimeout);
        }

        public void AddJobContent(DJTaskContentCallBack callback, int index, object info)
        {
            AddJobContent(callback, index, WaitTimeout, info);
        }

        /// <summary>
        /// With a pool waitTimeout of 0, the content is handled on the caller's thread. Otherwise
        /// it is posted as a message whose TASKCONTENT name matches the case in ProcessEvent.
        /// </summary>
        public void SendTaskContent(DJEventContent content)
        {
            DJTaskContent taskContent = content.Obj as DJTaskContent;
            int waitTimeout = (taskContent.WaitTimeout == -1 ? m_waitTimeout : taskContent.WaitTimeout);
            if (m_waitTimeout == 0)
            {
                ProcessTASKCONTENT(content);
            }
            else
            {
                SendMessage(content);
            }
        }

        /// <summary>
        /// Jobs are handled directly on the caller's thread by default.
        /// </summary>
        public virtual void SendJobContent(DJEventContent content)
        {
            ProcessJOBCONTENT(content);
        }

        /// <summary>
        /// Posts a BUILDRESOURCE event carrying the given kind, value and message in its head.
        /// </summary>
        public void SendBuildResource(int kind, string value, string mesg)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "BUILDRESOURCE";
            content.Head.Kind = kind;
            content.Head.Mesg = mesg;
            content.Head.Value = value;
            SendMessage(content);
        }
    }
}
