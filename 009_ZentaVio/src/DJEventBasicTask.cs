#region using

using System;
using System.Collections.Generic;
using System.Text;

#endregion

namespace ZentaVio
{
    /// <summary>
    /// class DJEventBasicTask: the event task that DJEventProcessor, DJEventSupplier,
    /// DJEventBasicService and the log processors stand on. SendMessage (DJSource.cs) queues the
    /// content; the worker thread (Svc) takes it into m_content and calls ServiceTask, or, in
    /// batch mode, hands up to BatchLength queued contents to ServiceTasks. An empty wait calls
    /// IdleTask. The life cycle (shutdown, suspend, initialize) is the one of DJSourceBasicTask.
    /// </summary>
    public abstract partial class DJEventBasicTask
    {
        /// <summary>
        /// TaskModeType: MT_SINGLE serves one content per ServiceTask, MT_BATCH serves what is
        /// queued through ServiceTasks.
        /// </summary>
        public enum TaskModeType
        {
            MT_SINGLE = 0,
            MT_BATCH = 1,
        }

        #region member

        private Int32 m_ttimeout = 1000;
        private Int32 m_status = 0;
        private Int32 m_shutdown = 0;
        private Int32 m_suspend = 0;

        protected Int32 m_OK = 0;
        protected Int32 m_fail = 0;
        protected Int32 m_initOK = 0;
        protected Int32 m_initFail = 0;

        private int m_isInit = 0;
        private int m_isStart = 0;
        private int m_taskMode = (int)TaskModeType.MT_SINGLE;
        private int m_batchLength = 100;

        DJPerformanceMeasure m_measure = new DJPerformanceMeasure(10);
        private string m_taskName = null;
        private string m_cookie = null;
        private DJXmlConfig m_config = new DJXmlConfig();

        /// <summary>
        /// the content being served
        /// </summary>
        protected DJEventContent m_content = new DJEventContent();

        #endregion

        #region property

        /// <summary>
        /// milliseconds a worker waits for a content (and sleeps while suspended or not initialized)
        /// </summary>
        public Int32 TTimeout
        {
            get { return m_ttimeout; }
            set { m_ttimeout = value; }
        }

        public Int32 Status
        {
            get { return m_status; }
            set { m_status = value; }
        }

        public Int32 Suspend
        {
            get { return m_suspend; }
        }

        public Int32 Shutdown
        {
            get { return m_shutdown; }
        }

        /// <summary>
        /// 1 once InitializeTask has succeeded; services check it to initialize only once
        /// </summary>
        public int IsInit
        {
            get { return m_isInit; }
        }

        /// <summary>
        /// 1 once StartTask has run; services check it to start only once
        /// </summary>
        public int IsStart
        {
            get { return m_isStart; }
        }

        /// <summary>
        /// TaskModeType as int
        /// </summary>
        public int TaskMode
        {
            get { return m_taskMode; }
            set { m_taskMode = value; }
        }

        /// <summary>
        /// most contents handed to one ServiceTasks call
        /// </summary>
        public int BatchLength
        {
            get { return m_batchLength; }
            set { m_batchLength = value; }
        }

        public string TaskName
        {
            get { return m_taskName; }
            set { m_taskName = value; }
        }

        public string Cookie
        {
            get { return m_cookie; }
            set { m_cookie = value; }
        }

        public DJPerformanceMeasure Measure
        {
            get { return m_measure; }
            set { m_measure = value; }
        }

        public DJXmlConfig Config
        {
            get { return m_config; }
            set { m_config = value; }
        }

        #endregion

        /// <summary>
        /// Base status 0 becomes 1 and counts as a successful init. A negative status set by an
        /// override counts as a failed init. Any status above 1 counts as neither.
        /// </summary>
        public virtual int InitializeTask()
        {
            if (m_status == 0)
            {
                m_status = 1;
            }

            if (m_status == 1)
            {
                FenroDex.IncrementInt(ref m_initOK, 1);
                m_isInit = 1;
            }
            else if (m_status < 0)
            {
                FenroDex.IncrementInt(ref m_initFail, 1);
            }

            return Status;
        }

        public virtual int StartTask(int threads)
        {
            // Clear the shutdown flag before Activate, or new workers would see a stale flag from
            // an earlier FinishTask and exit at once.
            m_shutdown = 0;
            m_isStart = 1;
            Activate(threads);
            return 1;
        }

        public virtual int ServiceTask()
        {
            return 1;
        }

        /// <summary>
        /// serves a batch: each content in turn becomes m_content for ServiceTask
        /// </summary>
        public virtual void ServiceTasks(int count, Queue<Object> contents)
        {
            // The count argument is ignored and every queued content is served. m_content is left
            // holding the last content.
            foreach (object obj in contents)
            {
                m_content = (DJEventContent)obj;
                ServiceTask();
            }
        }

        public virtual int IdleTask()
        {
            return 1;
        }

        public virtual int SuspendTask(int value)
        {
            m_suspend = value;
            return value;
        }

        public virtual int ExitTask()
        {
            Dispose();
            return 0;
        }

        public virtual int FinishTask()
        {
            // Set the flag before Interrupt, so a worker woken from GetQ or Sleep sees the
            // shutdown. The resulting ThreadInterruptedException is not counted as a failure.
            m_shutdown = 1;
            Interrupt();
            return 0;
        }

        public virtual void BeginTask()
        {
        }

        public virtual void EndTask()
        {
        }

        /// <summary>
        /// worker thread body
        /// </summary>
        public override void Svc()
        {
            try
            {
                BeginTask();
                while (true)
                {
                    // Shutdown is checked first on every pass. The loop ends only when ExitTask
                    // returns 0, so an override that returns anything else keeps the worker
                    // running.
                    if (m_shutdown == 1)
                    {
                        if (ExitTask() == 0)
                            break;
                    }

                    // A suspended worker sleeps TTimeout and retries. With TTimeout 0 this branch
                    // is skipped and a suspended worker keeps serving.
                    if (m_ttimeout != 0 && m_suspend == 1)
                    {
                        System.Threading.Thread.Sleep(m_ttimeout);
                        continue;
                    }

                    if (m_status == 0)
                    {
                        InitializeTask();
                    }

                    // Only an override can leave status at 0 after InitializeTask. The worker then
                    // retries every TTimeout instead of serving.
                    if (m_ttimeout != 0 && m_status == 0)
                    {
                        System.Threading.Thread.Sleep(m_ttimeout);
                        continue;
                    }

                    DJEventContent content = new DJEventContent();
                    if (GetQ(ref content, m_ttimeout) > 0)
                    {
                        Int32 status = 1;
                        if (m_taskMode == (int)TaskModeType.MT_BATCH)
                        {
                            Queue<Object> contents = new Queue<Object>();
                            contents.Enqueue(content);
                            // Room for BatchLength - 1 more contents next to the one already
                            // taken. BatchLength 100 gives 99 + 1 = 100. BatchLength 1 or less
                            // still gives one slot, so up to 2.
                            DJEventContent[] more = new DJEventContent[Math.Max(m_batchLength - 1, 1)];
                            int count = GetQs(ref more);
                            // One non-blocking retry when GetQs found nothing.
                            if (count == 0 && GetQ(ref content, 0) > 0)
                            {
                                more[0] = content;
                                count = 1;
                            }
                            for (int i = 0; i < count; i++)
                            {
                                contents.Enqueue(more[i]);
                            }
                            // In batch mode status stays 1, so the -2 and -3 checks below apply
                            // only to single mode.
                            ServiceTasks(contents.Count, contents);
                        }
                        else
                        {
                            m_content = content;
                            status = ServiceTask();
                        }
                        // Counted once per pass, so a batch of 100 adds 1, not 100.
                        FenroDex.IncrementInt(ref m_OK, 1);

                        // -2 stops the worker. -3 stops it only if IdleTask also returns -1.
                        if (status == -2)
                            break;
                        if (status == -3 && IdleTask() == -1)
                            break;
                    }
                    else
                    {
                        // The wait was cut short by shutdown. Go back to the top so ExitTask runs
                        // instead of IdleTask.
                        if (m_shutdown == 1)
                            continue;
                        if (IdleTask() == -1)
                            break;
                    }
                }
                // EndTask runs on both the normal and the exception path.
                EndTask();
            }
            catch (Exception ex)
            {
                if (!(ex is System.Threading.ThreadInterruptedException))
                {
                    FenroDex.IncrementInt(ref m_fail, 1);
                    System.Diagnostics.Trace.TraceError("{0} worker stopped: {1}", TaskName, ex);
                }
                // ExitTask runs here only when a shutdown was requested. Otherwise the exception
                // just ends this worker.
                if (m_shutdown == 1)
                    ExitTask();
                EndTask();
            }
            // Back to 0 so a restarted worker runs InitializeTask again.
            Status = 0;
        }

        public virtual int GetMonitorInfo(StringBuilder mesg, Int32 type)
        {
            mesg.AppendFormat(" taskName='{0}'", TaskName);
            mesg.AppendFormat(" shutdown='{0}'", m_shutdown.ToString());
            mesg.AppendFormat(" status='{0}'", m_status.ToString());
            mesg.AppendFormat(" suspend='{0}'", m_suspend.ToString());
            mesg.AppendFormat(" queue='{0}'", GetQueueCount().ToString());
            mesg.AppendFormat(" IOK='{0}'", m_initOK.ToString());
            mesg.AppendFormat(" IFailed='{0}'", m_initFail.ToString());
            mesg.AppendFormat(" OK='{0}'", m_OK.ToString());
            mesg.AppendFormat(" Failed='{0}'", m_fail.ToString());
            mesg.AppendFormat(" cookie='{0}'", Cookie);
            mesg.AppendFormat(" timeout='{0}'", m_ttimeout.ToString());
            // Type 0 gives counters only. Type 1 or more adds the performance measure.
            if (type >= 1)
                m_measure.GetMonitorInfo(mesg, type);
            return 1;
        }
    }
}
