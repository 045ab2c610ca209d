/*
 * Runs web-service tasks handed out by a pool. SendMessage refuses work once the queue reaches the
 * pool's high-water mark, and ProcessEvent dispatches TASKREQUEST and JOBREQUEST to run the
 * context module's check. ProcessEventBefore and ProcessEventAfter bracket each event: they reset
 * per-event state, return any module borrowed for the event, and check this processor back into
 * its pool. Exceptions are logged and turned into an exception response through the owning
 * DJWebService.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Data.SQLite;
using ZentaVio.IO;

namespace ZentaVio.WebService
{
    public class DJWebServiceContentProcessor : DJEventProcessor, IDJTaskContentProcessor, IDJWebServiceContentProcessor
    {
        public IDJTaskPoolProcessor PoolProcessor { get; set; }
        public int Index { get; set; }
        public int Used { get; set; }
        public string ID { get; set; }
        public int CanResourceInit { get; set; }
        public DJWebService Server { get; set; }

        /// <summary>
        /// Emptied at the start of every event.
        /// </summary>
        private StringBuilder m_contetnLogSB = new StringBuilder();
        /// <summary>
        /// InitializeTask fills all 1024 bytes with the character '1'.
        /// </summary>
        private byte[] m_sendBuffer = new byte[1024];

        private DJWebServiceModule m_module = null;

        public DJWebServiceModule Module
        {
            get { return m_module; }
            set { m_module = value; }
        }

        public override int InitializeTask()
        {
            int error = 0;

            XmlNode confNode = Config.ConfNode;

            for (int i = 0; i < m_sendBuffer.Length; i++)
            {
                m_sendBuffer[i] = (byte)'1';
            }

            error = base.InitializeTask();

            return error;
        }

        public override int FinishTask()
        {
            return base.FinishTask();
        }


        public override int ProcessEventBefore()
        {
            #region Statistics
            Measure.Start(0);
            #endregion

            Used = 1;
            // Cleared before each event, so ProcessEventAfter checks in only a module taken during
            // this event.
            m_module = null;
            m_contetnLogSB.Remove(0, m_contetnLogSB.Length);

            return 1;
        }

        public override int ProcessEventAfter()
        {
            #region Check In Module
            if (m_module != null)
            {
                m_module.PoolProcessor.CheckInModule(m_module);
            }
            #endregion

            // Returns this processor to its pool; Used drops to 0 only after that check-in.
            PoolProcessor.CheckInResource(this);
            Used = 0;

            #region Statistics
            Measure.Stop(0);
            #endregion

            return 1;
        }

        public override int SendMessage(DJEventContent content)
        {
            int error = 1;

            DJTaskContent taskContent = content.Obj as DJTaskContent;

            // check channel full
            int maxSize = PoolProcessor.HightWaterMark;
            int currentSize = QueueCount;

            // When the mark is positive and the queue has reached it, the task callback receives
            // -1 and the event is not queued, yet the method still returns 1. Example: with a mark
            // of 10 and 10 queued, the task is rejected; a mark of 0 never rejects.
            if (maxSize > 0 && currentSize >= maxSize)
            {
                taskContent.CallBack(-1, taskContent);
            }
            else
            {
                error = base.SendMessage(content);
            }

            return error;
        }

        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            string eventName = head.EventName;
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);

            // Event names other than these three are ignored.
            switch (eventName)
            {
                case "TASKREQUEST":
                    {
                        ProcessTASKREQUEST(content.Obj as DJTaskContent);
                        break;
                    }
                case "JOBREQUEST":
                    {
                        ProcessJOBREQUEST(content.Obj as DJTaskContent);
                        break;
                    }
                case "CHECK":
                    {
                        ProcessCHECK(head, itemMap);
                        break;
                    }
            }
        }

        public virtual void ProcessCHECK(DJEventHead head, Hashtable itemMap)
        {
           
        }

        public virtual void ProcessTASKREQUEST(DJTaskContent taskContent)
        {
            DJWebServiceContext context = taskContent.Obj as DJWebServiceContext;

            try
            {
                // A module whose Single is 0 is kept in m_module, so ProcessEventAfter checks it
                // back into its pool.
                if (context.Module.Single == 0)
                {
                    m_module = context.Module;
                }

                // Timing, wait count and processor index are stored in QueryMap so they travel
                // with the context into ExecuteCheck.
                context.QueryMap["processor_beginTimeTick"] = taskContent.BeginTimeTick;
                context.QueryMap["processor_enterTimeTick"] = taskContent.EnterTimeTick;

                context.QueryMap["processor_waitCount"] = taskContent.WaitCount;

                context.QueryMap["processor_index"] = this.Index;

                context.Module.ExecuteCheck(context);
            }
            catch (Exception e)
            {               
                StringBuilder log = new StringBuilder();
                log.AppendFormat("DJWebServiceContentProcessor::ProcessTASKREQUEST() Error");
                FenroDex.LogException(log, e);

                // The exception is written into the context, which is then passed to
                // ProcessResponse.
                Server.PrepareExceptionContent(context, e, string.Empty);
                Server.ProcessResponse(context);
            }
        }

        public virtual void ProcessJOBREQUEST(DJTaskContent taskContent)
        {
            DJWebServiceContext context = taskContent.Obj as DJWebServiceContext;

            try
            {
                bool timeOut = false;
                // A task WaitTimeout of -1 falls back to the pool's WaitTimeout. When the result
                // is 0 the job runs regardless of expiry; otherwise it runs only while
                // ExpireTimeTick is later than the current tick.
                int waitTimeOut = (taskContent.WaitTimeout == -1) ? this.PoolProcessor.WaitTimeout : taskContent.WaitTimeout;

                if (waitTimeOut == 0)
                {
                    timeOut = true;
                }
                else
                {
                    if (taskContent.ExpireTimeTick > DateTime.Now.Ticks)
                    {
                        timeOut = true;
                    }
                    else
                    {
                        timeOut = false;
                    }
                }

                if (timeOut)
                {
                    if (context.Module.Single == 0)
                    {
                        m_module = context.Module;
                    }

                    context.QueryMap["processor_beginTimeTick"] = taskContent.BeginTimeTick;
                    context.QueryMap["processor_enterTimeTick"] = taskContent.EnterTimeTick;
                    context.QueryMap["processor_waitCount"] = taskContent.WaitCount;
                    context.QueryMap["processor_index"] = this.Index;

                    context.Module.ExecuteCheck(context);

                }
                else
                {
                    // This -2 path reports a task whose expiry tick has passed.
                    taskContent.CallBack(-2, taskContent);
                }
            }
            catch (Exception e)
            {
                StringBuilder log = new StringBuilder();
                log.AppendFormat("DJWebServiceContentProcessor::ProcessJOBREQUEST() Error");
                FenroDex.LogException(log, e);

                Server.PrepareExceptionContent(context, e, string.Empty);
                Server.ProcessResponse(context);
            }

        }

        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // The tag is left open until " >", so the base class and Measure write their output
            // inside it as attributes.
            mesg.AppendFormat("<DJWebServiceContentProcessor ");
            mesg.AppendFormat(" used='{0}' ", Used.ToString());
            mesg.AppendFormat(" index='{0}' ", Index.ToString());
            mesg.AppendFormat(" id='{0}' ", FenroDex.GetDataValue(ID, string.Empty));
            mesg.AppendFormat(" canResourceInit='{0}'", CanResourceInit.ToString());
            base.GetMonitorInfo(mesg, type);

            #region Statistics
            Measure.GetMonitorInfo(mesg, type, 0);
            #endregion

            mesg.AppendFormat(" >");

            mesg.AppendFormat("</DJWebServiceContentProcessor>");

            return 1;
        }

        public DJWebServiceModule CheckOutModule(string moduleId)
        {
            DJWebServiceModule module = null;

            // The pool must be a DJWebServicePoolProcessor; otherwise the cast gives null and the
            // next call fails.
            DJWebServicePoolProcessor poolProcessor = (this.PoolProcessor as DJWebServicePoolProcessor);

            return module = poolProcessor.CheckOutModule(this, moduleId);
        }

        public void CheckInModule(DJWebServiceModule module)
        {
            DJWebServicePoolProcessor poolProcessor = (this.PoolProcessor as DJWebServicePoolProcessor);
            poolProcessor.CheckInModule(module);
        }

    }
}
