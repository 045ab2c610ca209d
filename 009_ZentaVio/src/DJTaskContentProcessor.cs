/*
 * Processes queued task events for a pool. SendMessage refuses content when this processor's queue
 * has reached the pool's high-water mark, reporting -1 through the content's callback instead of
 * queuing. ProcessEvent dispatches by event name; a TASKREQUEST also marks this processor to be
 * checked back into PoolProcessor when the event ends. ProcessEventBefore clears that mark and
 * starts timing slot 0, and ProcessEventAfter checks in and stops the timing. The mark set in
 * ProcessEvent is cleared in ProcessEventBefore and read in ProcessEventAfter, so the three calls
 * must run in that order for each event.
 */
using System;
using System.Text;
using System.Collections;

namespace ZentaVio
{
    /// <summary>
    /// class DJTaskContentProcessor
    /// </summary>
    public class DJTaskContentProcessor : DJEventProcessor, IDJTaskContentProcessor
    {
        /// <summary>
        /// Set to 1 only for TASKREQUEST events; decides whether ProcessEventAfter returns this
        /// processor to the pool.
        /// </summary>
        private int m_checkInResource;

        /// <summary>
        /// Supplies the high-water mark and default wait timeout and takes back checked-in
        /// processors; it must be set before any message arrives.
        /// </summary>
        public IDJTaskPoolProcessor PoolProcessor { get; set; }

        public Int32 Index { get; set; }

        public Int32 Used { get; set; }

        public String ID { get; set; }

        /// <summary>
        /// 決定哪些processor可以進行resource初始化
        /// </summary>
        public Int32 CanResourceInit { get; set; }        

        public override int InitializeTask()
        {
            return base.InitializeTask();
        }

        public override int ProcessEventBefore()
        {
            // Cleared for every event so a flag left from an earlier TASKREQUEST does not cause a
            // second check-in.
            m_checkInResource = 0;
            Measure.Start(0);
            return 1;
        }

        public override int ProcessEventAfter()
        {
            // Returns this processor to the pool after a TASKREQUEST, then stops the timing
            // started in ProcessEventBefore.
            if (m_checkInResource == 1)
            {
                PoolProcessor.CheckInResource(this);              
            }           

            Measure.Stop(0);
            return 1;
        }

        /// <summary>
        /// 檢查 High Water Mark
        /// </summary>
        /// <returns></returns>
        public virtual int CheckHightWaterMark(DJEventContent content)
        {
            int retCode = 1;

            // A mark of 0 or less turns the check off. Example: mark 100 with 100 items queued
            // gives -1, while 99 queued gives 1.
            int hWaterMark = PoolProcessor.HightWaterMark;
            int queueCount = this.QueueCount;

            //判斷是否有做溢位檢核
            if (hWaterMark > 0)
            {
                //判斷即將放入的容量大小，否超出溢位大小
                if (queueCount >= hWaterMark)
                {
                    retCode = -1;
                }
            }

            return retCode;
        }

        public override int SendMessage(DJEventContent content)
        {
            int retCode = 1;
            // The event's Obj is expected to be a DJTaskContent, whose callback receives the
            // rejection.
            DJTaskContent taskContent = content.Obj as DJTaskContent;
            int hWaterMark = CheckHightWaterMark(content);
            if (hWaterMark < 0)
            {
                // Rejected content is never queued; the callback gets -1 together with the
                // content.
                taskContent.CallBack.Invoke(hWaterMark, taskContent);                
            }
            else
            {
                retCode = base.SendMessage(content);
            }


            return retCode;
        }

        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            string eventName = head.EventName;
            // The content built here is not used; the Process methods below rebuild it from the
            // same head and item map.
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);

            switch (eventName)
            {
                case "TASKREQUEST":
                    {
                        // Set before processing so the check-in still happens even if the request
                        // handler returns early.
                        m_checkInResource = 1;
                        ProcessTASKREQUEST(head, itemMap);
                    }
                    break;
                case "JOBREQUEST":
                    {
                        ProcessJOBREQUEST(head, itemMap);
                    }
                    break;
                case "CHECK":
                    {
                        ProcessCHECK(head, itemMap);
                    }
                    break;
                case "BATCHPROCESS":
                    {
                        ProcessBATCHPROCESS(head, itemMap);
                    }
                    // Other event names are ignored without any callback.
                    break;

            }
        }

        /// <summary>
        /// 處理event for CHECK
        /// </summary>
        /// <param name="head"></param>
        /// <param name="itemMap"></param>
        public virtual void ProcessCHECK(DJEventHead head, Hashtable itemMap)
        {
        }

        /// <summary>
        /// 處理event for TASKREQUEST
        /// </summary>
        /// <param name="head"></param>
        /// <param name="itemMap"></param>
        public virtual void ProcessTASKREQUEST(DJEventHead head, Hashtable itemMap)
        {
            // The callback always receives 1; the content's expiry time is not checked for this
            // event type.
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            DJTaskContent taskContent = content.Obj as DJTaskContent;
            if (taskContent != null)
            {
                taskContent.CallBack.Invoke(1, taskContent);
            }

        }

        /// <summary>
        /// 處理event for JOBREQUEST
        /// </summary>
        /// <param name="head"></param>
        /// <param name="itemMap"></param>
        public virtual void ProcessJOBREQUEST(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            DJTaskContent taskContent = content.Obj as DJTaskContent;
            if (taskContent != null)
            {
                // A content WaitTimeout of -1 means the pool's WaitTimeout applies.
                int pVaildTimeout = taskContent.WaitTimeout == -1 ? PoolProcessor.WaitTimeout : taskContent.WaitTimeout;

                // A timeout of 0 disables expiry, so the job always runs.
                if (pVaildTimeout == 0)
                {
                    taskContent.CallBack.Invoke(1, taskContent);
                }
                else
                {
                    // Compares the stored expiry against the current local time in ticks; a job
                    // that has expired gets -2 and does not run.
                    if (taskContent.ExpireTimeTick > DateTime.Now.Ticks)
                    {
                        taskContent.CallBack.Invoke(1, taskContent);
                    }
                    else
                    {
                        taskContent.CallBack.Invoke(-2, taskContent);//已逾期進行棄置不在執行任務
                    }
                }

            }
        }

        /// <summary>
        /// GetMonitorInfo
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public override int GetMonitorInfo(StringBuilder mesg, Int32 type)
        {
            // Produces one self-closing element: processor attributes first, then the base task
            // attributes with type 0, then measurement data for the requested type.
            mesg.AppendFormat("<DJTaskContentProcessor ");
            mesg.AppendFormat(" used='{0}' ", Used.ToString());
            mesg.AppendFormat(" index='{0}' ", Index.ToString());
            mesg.AppendFormat(" id='{0}' ", FenroDex.GetDataValue(ID));
            mesg.AppendFormat(" canResourceInit='{0}'", CanResourceInit.ToString());            
            base.GetMonitorInfo(mesg, 0);
            Measure.GetMonitorInfo(mesg, type, 0);
            mesg.AppendFormat(" />");
            return 1;
        }
    }
}
