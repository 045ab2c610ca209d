#region using

using System;
using System.Collections.Generic;
using System.Text;
using System.Security;

#endregion

namespace ZentaVio
{
    /// <summary>
    /// class DJSourceBasicTask
    /// </summary>
    public abstract class DJSourceBasicTask : DJTaskBase, IDJSourceBasicTask, IBaskTask
    {
        #region embedded class

        #endregion

        #region member

        /// <summary>
        /// ERROR
        /// </summary>
        public const int ERROR = 0;

        /// <summary>
        /// ERROR_NOREDO
        /// </summary>
        public const int ERROR_NOREDO = -1;

        /// <summary>
        /// ERROR_EXITTASK
        /// </summary>
        public const int ERROR_EXITTASK = -2;

        /// <summary>
        /// ERROR_TIMEOUT
        /// </summary>
        public const int ERROR_TIMEOUT = -3;

        /// <summary>
        /// m_ttimeout
        /// </summary>
        private Int32 m_ttimeout = 1000;

        /// <summary>
        /// value which to indicate status
        /// </summary>
        private Int32 m_status = 0;
        /// <summary>
        /// value which to indicate shutdown
        /// </summary>
        private Int32 m_shutdown = 0;

        /// <summary>
        /// value which to indicate suspend
        /// </summary>
        private Int32 m_suspend = 0;

        /// <summary>
        /// m_OK
        /// </summary>
        protected Int32 m_OK = 0;

        /// <summary>
        /// m_fail
        /// </summary>
        protected Int32 m_fail = 0;

        /// <summary>
        /// m_initOK
        /// </summary>
        protected Int32 m_initOK = 0;

        /// <summary>
        /// m_initFail
        /// </summary>
        protected Int32 m_initFail = 0;

        /// <summary>
        /// m_measure
        /// </summary>
        DJPerformanceMeasure m_measure = new DJPerformanceMeasure(10);

        /// <summary>
        /// m_taskList
        /// </summary>
        private List<IDJEventBasicTask> m_taskList = new List<IDJEventBasicTask>();

        /// <summary>
        /// m_taskName
        /// </summary>
        private string m_taskName = null;

        /// <summary>
        /// m_cookie
        /// </summary>
        private string m_cookie = null;

        /// <summary>
        /// m_config
        /// </summary>
        private DJXmlConfig m_config = new DJXmlConfig();

        /// <summary>
        /// m_content
        /// </summary>
        protected DJEventContent m_content = new DJEventContent();

        /// <summary>
        /// m_str StringBuilder
        /// </summary>
        protected StringBuilder m_str = new StringBuilder();

        /// <summary>
        /// m_value StringBuilder
        /// </summary>
        protected StringBuilder m_value = new StringBuilder();

        /// <summary>
        /// m_temp StringBuilder
        /// </summary>
        protected StringBuilder m_temp = new StringBuilder();

        #endregion

        #region property

        /// <summary>
        /// Get/Set value which indicate timeout
        /// </summary>
        public Int32 TTimeout
        {
            get
            {
                // This value is the sleep in milliseconds used while the task is suspended or not
                // yet initialized. It defaults to 1000.
                return m_ttimeout;
            }
            set
            {
                m_ttimeout = value;
            }
        }

        /// <summary>
        /// Get/Set value which indicate status
        /// </summary>
        public Int32 Status
        {
            get
            {
                return m_status;
            }
            set
            {
                m_status = value;
            }
        }

        /// <summary>
        /// get value which indicate suspend
        /// </summary>
        public Int32 Suspend
        {
            get
            {
                return m_suspend;
            }
        }

        /// <summary>
        /// get/set task name
        /// </summary>
        public string TaskName
        {
            get
            {
                return m_taskName;
            }
            set
            {
                m_taskName = value;
            }
        }

        /// <summary>
        /// get/set task remark
        /// </summary>
        public string Cookie
        {
            get
            {
                return m_cookie;
            }
            set
            {
                m_cookie = value;
            }
        }

        /// <summary>
        /// get/set performance measure relate info
        /// </summary>
        public DJPerformanceMeasure Measure
        {
            get
            {
                return m_measure;
            }
            set
            {
                m_measure = value;
            }
        }

        /// <summary>
        /// get/set config
        /// </summary>
        public DJXmlConfig Config
        {
            get
            {
                return m_config;
            }
            set
            {
                m_config = value;
            }
        }

        /// <summary>
        /// get list to eventTask
        /// </summary>
        public List<IDJEventBasicTask> TaskList
        {
            get
            {
                return m_taskList;
            }
        }

        #endregion

        /// <summary>
        /// 回收非託管資源
        /// </summary>
        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        /// <summary>
        /// 確認任務是否存活
        /// </summary>
        /// <returns></returns>        
        public virtual int ServiceTask()
        {
            DispatchEvent();
            return 1;
        }

        /// <summary>
        /// 啟動任務
        /// </summary>
        /// <returns></returns>        
        public virtual int StartTask(int threads)
        {
            // The shutdown flag is cleared before the threads start, so a task that was finished
            // earlier runs again. Activate, however, starts threads only once per instance.
            m_shutdown = 0;
            Activate(threads);
            return 1;
        }

        /// <summary>
        /// 結束任務
        /// </summary>
        /// <returns></returns>        
        public virtual int FinishTask()
        {
            // The flag is read at the top of the Svc loop. Interrupt wakes threads that are
            // sleeping, so they notice it without waiting out the timeout.
            m_shutdown = 1;
            Interrupt();
            // Returns 0 to match the ExitTask convention, where 0 makes the Svc loop break.
            return 0;
        }

        /// <summary>
        /// 一般初始化
        /// </summary>
        /// <returns></returns>        
        public virtual int InitializeTask()
        {
            // A status of 0 means not initialized. This base version always succeeds, moving the
            // status to 1 and counting it in IOK. A negative status is counted in IFailed.
            if (m_status == 0)
            {
                m_status = 1;
            }

            if (m_status == 1)
            {
                FenroDex.IncrementInt(ref m_initOK, 1);
            }
            else if (m_status < 0)
            {
                FenroDex.IncrementInt(ref m_initFail, 1);
            }

            return Status;
        }

        /// <summary>
        /// idle service
        /// </summary>
        /// <returns></returns>        
        public virtual int IdleTask()
        {
            return 1;
        }

        /// <summary>
        /// 停止工作前的動作
        /// </summary>
        /// <returns></returns>        
        public virtual int ExitTask()
        {
            // Returning 0 makes the Svc loop stop. An override that returns any other value keeps
            // the loop running after shutdown.
            Dispose();
            return 0;
        }

        /// <summary>
        /// 暫停|恢復工作
        /// </summary>
        /// <returns></returns>        
        public virtual int SuspendTask(int value)
        {
            // The Svc loop treats only the value 1 as suspended. Any other value lets work
            // continue.
            m_suspend = value;
            return value;
        }

        /// <summary>
        /// 隨Svc同時啟動
        /// </summary>
        public virtual void BeginTask()
        {

        }

        /// <summary>
        /// 隨Svc結束
        /// </summary>
        public virtual void EndTask()
        {

        }

        /// <summary>
        /// 執行緒Service
        /// </summary>
        /// <returns></returns>   
        public override void Svc()
        {
            // This is the worker thread body. In each pass it checks, in order, shutdown, suspend,
            // initialization and then one unit of work.
            try
            {
                BeginTask();
                while (true)
                {
                    //*******( shutdown , exit )*******

                    if (m_shutdown == 1)
                    {
                        if (ExitTask() == 0)		// force to exit 
                            break;
                    }


                    // With m_ttimeout set to 0, suspend and uninitialized states are not waited
                    // on, and the loop goes straight on to ServiceTask.
                    if (m_ttimeout != 0 && m_suspend == 1)
                    {
                        System.Threading.Thread.Sleep(m_ttimeout);
                        continue;		// suspended   *@@
                    }


                    //*******( initialize )*******

                    if (m_status == 0)
                    {
                        InitializeTask();
                    }


                    if (m_ttimeout != 0 && m_status == 0)
                    {
                        System.Threading.Thread.Sleep(m_ttimeout);		////未初始化之前先睡 m_ttimeout 毫秒
                        continue;	//* @@
                    }


                    // A fixed 10 ms pause between service calls keeps a loop in which ServiceTask
                    // always returns at once from spinning a CPU.
                    System.Threading.Thread.Sleep(10);
                    //*******( service job )*******

                    Int32 status = ServiceTask();

                    // A positive result continues, and -2 ends the loop. A result of -3 calls
                    // IdleTask, which ends the loop when it returns -1. Any other value simply
                    // loops again.
                    if (status > 0)		// return task normal
                        continue;

                    if (status == -2)
                        break;

                    if (status == -3)
                    {
                        if (IdleTask() == -1)
                            break;
                    }

                }
                EndTask();
            }
            catch (Exception ex)
            {
                // An exception, including an interrupt during sleep, ends the thread. Dispose
                // still runs if a shutdown was requested. Other errors are traced and counted in Failed.
                if (!(ex is System.Threading.ThreadInterruptedException))
                {
                    FenroDex.IncrementInt(ref m_fail, 1);
                    System.Diagnostics.Trace.TraceError("{0} worker stopped: {1}", TaskName, ex);
                }
                if (m_shutdown == 1)
                    ExitTask();
                EndTask();
            }
            // The status is reset so that the next start initializes again.
            Status = 0;
        }

        /// <summary>
        /// add listener
        /// </summary>
        /// <param name="task">event task</param>
        /// <returns></returns>  
        public virtual int AddTask(IDJEventBasicTask task)
        {
            System.Collections.Generic.List<IDJEventBasicTask> taskList = m_taskList;
            // The list itself is the lock, shared with RemoveTask and DispatchEvent. Adding the
            // same listener twice leaves it registered once.
            System.Threading.Monitor.Enter(taskList);
            try
            {
                if (!m_taskList.Contains(task))
                {
                    m_taskList.Add(task);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(taskList);
            }
            return 1;
        }

        /// <summary>
        /// remove listener
        /// </summary>
        /// <param name="task">event task</param>
        /// <returns></returns>  
        public virtual int RemoveTask(IDJEventBasicTask task)
        {
            System.Collections.Generic.List<IDJEventBasicTask> taskList = m_taskList;
            System.Threading.Monitor.Enter(taskList);
            try
            {
                if (m_taskList.Contains(task))
                {
                    m_taskList.Remove(task);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(taskList);
            }
            return 1;
        }

        /// <summary>
        /// 使需求被發送
        /// </summary>
        /// <returns></returns>   
        public virtual int DispatchEvent()
        {
            System.Collections.Generic.List<IDJEventBasicTask> taskList = m_taskList;
            System.Threading.Monitor.Enter(taskList);
            try
            {
                // Every listener receives the same m_content reference while the list lock is
                // held, so listeners cannot be added or removed during a dispatch.
                foreach (IDJEventBasicTask task in m_taskList)
                {
                    task.SendMessage(m_content);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(taskList);
            }

            // The OK counter increases once per dispatch, whatever the number of listeners.
            FenroDex.IncrementInt(ref m_OK, 1);
            return 1;
        }

        /// <summary>
        /// MonitorInfo
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type"></param>
        /// <returns></returns>  
        public virtual int GetMonitorInfo(StringBuilder mesg, Int32 type)
        {
            mesg.AppendFormat(" taskName='{0}'", TaskName);
            mesg.AppendFormat(" shutdown='{0}'", m_shutdown.ToString());
            mesg.AppendFormat(" status='{0}'", m_status.ToString());
            mesg.AppendFormat(" suspend='{0}'", m_suspend.ToString());
            mesg.AppendFormat(" taskCount='{0}'", m_taskList.Count.ToString());
            mesg.AppendFormat(" IOK='{0}'", m_initOK.ToString());
            mesg.AppendFormat(" IFailed='{0}'", m_initFail.ToString());
            mesg.AppendFormat(" OK='{0}'", m_OK.ToString());
            mesg.AppendFormat(" Failed='{0}'", m_fail.ToString());
            mesg.AppendFormat(" cookie='{0}'", Cookie);
            mesg.AppendFormat(" timeout='{0}'", m_ttimeout.ToString());
            // Measure details are added only for a type of 1 or more.
            if (type >= 1)
                m_measure.GetMonitorInfo(mesg, type);
            return 1;
        }
    }

    /// <summary>
    /// class DJEventBasicTask
    /// </summary>
    public abstract partial class DJEventBasicTask : DJTask<DJEventContent>, IDJEventBasicTask
    {
        /// <summary>
        /// SendMessage
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>  
        public virtual int SendMessage(DJEventContent content)
        {
            PutQ(content);
            return 1;
        }
    }
}
