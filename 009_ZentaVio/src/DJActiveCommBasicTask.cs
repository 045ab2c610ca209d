/*
 * Runs a worker loop that can poll a receive step and drain a queue of method requests, and fans
 * events out to registered listener tasks. StartTask clears the shutdown flag and activates
 * threads running Svc; FinishTask sets the flag and interrupts them, and the loop leaves at its
 * next check once ExitTask returns ERROR. Each pass initializes the task while Status is 0, calls
 * ServiceTask when Direction has the RECV bit, and takes one request from the queue when it has
 * the SEND bit. AsyncSendCommandMessage feeds that queue, and each Call result decides whether the
 * request is counted, retried or ends the loop.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZentaVio
{
    public abstract class DJActiveCommBasicTask : DJTask<IDJMethodRequest>, IDJActiveCommBasicTask
    {
        /// 发送
        public const int SEND            = 1;

        /// 接收
        public const int RECV            = 2;

        /// 执行错误无返回(需要重做)
        public const int ERROR        = 0;

        /// 执行错误无返回(不需要重做)
        public const int ERROR_NOREDO        = -1;

        /// 终止任务
        public const int ERROR_EXITTASK    = -2;

        /// <summary>
        /// Returned by ServiceTask to make Svc call IdleTask; the loop ends only if IdleTask then
        /// returns ERROR_NOREDO.
        /// </summary>
        public const int ERROR_TIMEOUT     = -3;

        /// 任务执行超时
        private Int32 m_ttimeout = 1000;

        /// <summary>
        /// Wait passed to GetQ on every SEND pass of Svc.
        /// </summary>
        private Int32 m_dequeueTimeout = 1000;

        /// <summary>
        /// Set from the timeout setting by the service wrapper; Svc itself does not read it.
        /// </summary>
        public Int32 TTimeout {
            get { return m_ttimeout; }
            set { m_ttimeout = value; }
        }

        /// <summary>
        /// 0 means not yet initialized: Svc calls InitializeTask whenever it sees 0, and resets it
        /// to 0 when the loop ends so a later start initializes again.
        /// </summary>
        private int m_status = 0;
        public Int32 Status {
            get { return m_status; }
            set { m_status = value; }
        }

        private Int32 m_shutdown = 0;
        private Int32 m_suspend = 0;
        /// <summary>
        /// Counters of dispatched events (m_OK), queued request results (m_MOK, m_MFail) and
        /// initialization outcomes (m_initOK, m_initFail), all raised through
        /// FenroDex.IncrementInt.
        /// </summary>
        protected Int32 m_OK = 0;
        protected Int32 m_fail = 0;

        protected Int32 m_MOK = 0;
        protected Int32 m_MFail = 0;

        protected Int32 m_initOK = 0;
        protected Int32 m_initFail = 0;

        public String TaskName {
            get { return m_taskName; }
            set { m_taskName = value; }
        }
        private string m_taskName;

        private string m_cookie;

        public String Cookie {
            get { return m_cookie; }
            set { m_cookie = value; }
        }

        public Int32 DequeueTimeout {
            get { return m_dequeueTimeout; }
            set { m_dequeueTimeout = value; }
        }
        private DJPerformanceMeasure m_measure = new DJPerformanceMeasure(10);
        /// <summary>
        /// Bit mask of SEND (1) and RECV (2); the default runs only the queue branch of Svc, and 3
        /// runs both branches in each pass.
        /// </summary>
        private Int32 m_direction = SEND;

        public Int32 Direction {
            get { return m_direction; }
            set { m_direction = value; }
        }

        private DJConnConfigStruct m_connConfig;

        public DJConnConfigStruct ConnConfig {
            get { return m_connConfig; }
            set { m_connConfig = value; }
        }
        public DJPerformanceMeasure Measure {
            get { return m_measure; }
            set { m_measure = value; }
        }
        private DJXmlConfig m_config = new DJXmlConfig();
        public DJXmlConfig Config {
            get { return m_config; }
            set { m_config = value; }
        }

        private List<IDJEventBasicTask> m_taskList = new List<IDJEventBasicTask>();
        public List<IDJEventBasicTask> TaskList {
            get { return m_taskList; }
        }
        protected StringBuilder m_str = new StringBuilder();
        protected StringBuilder m_value = new StringBuilder();
        protected StringBuilder m_temp = new StringBuilder();
        protected DJEventContent m_content;

        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        public virtual Int32 ServiceTask()
        {
            // The base receive step does nothing and reports ERROR, which Svc treats as neither
            // exit nor timeout.
            return ERROR;
        }

        public virtual Int32 StartTask(Int32 threads)
        {
            // Cleared before Activate so threads started here do not see a shutdown left over from
            // an earlier FinishTask.
            m_shutdown = 0;
            Activate(threads);
            return SEND;
        }

        public virtual Int32 FinishTask()
        {
            // Read at the top of each Svc pass; with the base ExitTask returning ERROR the loop
            // breaks there.
            m_shutdown = 1;
            Interrupt();
            return ERROR;
        }

        public virtual Int32 InitializeTask()
        {
            // A subclass may set Status before calling this: 0 becomes SEND and counts as a
            // successful init, any negative value counts as a failure, and other positive values
            // count as neither.
            if (m_status == 0)
                m_status = SEND;
            if (m_status == SEND)
                FenroDex.IncrementInt(ref m_initOK, 1);
            else if (m_status < 0)
                FenroDex.IncrementInt(ref m_initFail, 1);
            return Status;
        }

        public virtual Int32 IdleTask()
        {
            return SEND;
        }

        public virtual Int32 ExitTask()
        {
            // Disposes the task; returning ERROR is what makes Svc leave its loop on shutdown.
            Dispose();
            return ERROR;
        }

        public virtual Int32 SuspendTask(Int32 value)
        {
            m_suspend = value;
            return m_suspend;
        }

        public virtual void BeginTask()
        {
        }

        public virtual void EndTask()
        {
        }

        public override void Svc()
        {
            try
            {
                BeginTask();
                while (true)
                {
                    // Shutdown is checked only at the start of a pass, so a pass already inside
                    // ServiceTask or GetQ finishes first.
                    if (m_shutdown == SEND)
                        if (ExitTask() == ERROR)
                            break;
                    if (Status == 0)
                        InitializeTask();
                    Int32 rt;
                    if ((m_direction & RECV) != 0)
                    {
                        try
                        {
                            rt = ServiceTask();
                        }
                        catch (Exception e)
                        {
                            Trace.TraceError(e.ToString());
                            rt = ERROR;
                        }
                        // ERROR_EXITTASK ends the loop; ERROR, ERROR_NOREDO and positive results
                        // just continue to the SEND branch.
                        if (rt == ERROR_EXITTASK)
                            break;
                        if (rt == ERROR_TIMEOUT)
                            if (IdleTask() == ERROR_NOREDO)
                                break;
                    }
                    if ((m_direction & SEND) != 0)
                    {
                        IDJMethodRequest request = null;

                        // Only a positive result means a request was taken; otherwise this pass
                        // ends and the loop starts over.
                        rt = GetQ(ref request, m_dequeueTimeout);

                        if (rt > 0)
                        {

                            try
                            {
                                rt = request.Call();
                            }
                            catch (Exception e)
                            {
                                Trace.TraceError(e.ToString());
                                // An exception from Call counts as a failure that is not retried.
                                rt = ERROR_NOREDO;
                            }
                            // Positive results count as success; 0 counts as a failure and puts
                            // the request back with UnGetQ for a later pass; ERROR_NOREDO counts
                            // as a failure only; ERROR_EXITTASK counts as success and ends the
                            // loop; other negatives such as ERROR_TIMEOUT are neither counted nor
                            // retried.
                            if (rt > 0)
                                FenroDex.IncrementInt(ref m_MOK, 1);
                            else if (rt == 0)
                            {
                                FenroDex.IncrementInt(ref m_MFail, 1);
                                UnGetQ(request);
                            }
                            else if (rt == ERROR_NOREDO)
                                FenroDex.IncrementInt(ref m_MFail, 1);
                            else if (rt == ERROR_EXITTASK)
                            {
                                FenroDex.IncrementInt(ref m_MOK, 1);
                                break;
                            }
                        }

                    }
                }
                EndTask();
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                // After an unexpected exception the task is disposed only if shutdown was
                // requested; EndTask runs on both the normal and the exception path.
                if (m_shutdown == 1)
                    ExitTask();
                EndTask();
            }
            Status = 0;
        }

        public virtual Int32 AddTask(IDJEventBasicTask task)
        {
            lock (m_taskList)
            {
                // Duplicates are ignored, and the same lock guards the iteration in DispatchEvent.
                if (!m_taskList.Contains(task))
                {
                    m_taskList.Add(task);
                }
            }
            return SEND;
        }

        public virtual Int32 RemoveTask(IDJEventBasicTask task)
        {
            lock (m_taskList)
            {
                if (m_taskList.Contains(task))
                {
                    m_taskList.Remove(task);
                }
            }
            return SEND;
        }

        public virtual Int32 DispatchEvent()
        {
            // SendMessage handlers must not call AddTask or RemoveTask, since the list is being
            // enumerated under this lock; every registered task receives the same m_content
            // object, and m_OK rises once per dispatch, not once per task.
            lock (m_taskList)
            {
                foreach (IDJEventBasicTask task in m_taskList)
                {
                    task.SendMessage(m_content);
                }
            }
            FenroDex.IncrementInt(ref m_OK, 1);
            return SEND;
        }

        public virtual Int32 SendCommandMessage(Int32 type, Int32 source, String mesg, StringBuilder input)
        {
            return SEND;
        }

        public virtual Int32 AsyncSendCommandMessage(Int32 type, Int32 source, String mesg, StringBuilder input, DJFuture<Int32> future)
        {
            // Packs the arguments, with this task as owner, into a request that the Svc SEND
            // branch later runs through Call; the method returns as soon as the request is queued.
            DJActiveCommandRequest request = new DJActiveCommandRequest();
            request.Task = this;
            request.Type = type;
            request.Source = source;
            request.Mesg = mesg;
            request.Input = input;
            request.Future = future;
            PutQ(request);
            return SEND;
        }

        public virtual Int32 AsyncSendCommandMessage(IDJMethodRequest request)
        {
            PutQ(request);
            return SEND;
        }

        public virtual Int32 GetMonitorInfo(StringBuilder mesg, Int32 type)
        {
            return SEND;
        }
    }
}
