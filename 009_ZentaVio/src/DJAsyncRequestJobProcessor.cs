/*
 * Runs callbacks delivered as JOB events: ProcessJOB pulls the DJAsyncRequestJobObj out of the
 * event content and invokes its CallBack, and other event names are ignored. ProcessEventBefore
 * and ProcessEventAfter start and stop Measure with index 0 around each event, and GetMonitorInfo
 * wraps the base report in a DJAsyncRequestJobProcessor element.
 */
using System;
using System.Text;
using System.Collections;
using static ZentaVio.DJDefine;

namespace ZentaVio
{
    public class DJAsyncRequestJobProcessor : DJEventProcessor
    {
        public DJAsyncRequestProcessor Processor { get; set; }

        public override Int32 InitializeTask()
        {
            Int32 rt = 0;

            rt = base.InitializeTask();

            return rt;
        }

        public override Int32 FinishTask()
        {
            return base.FinishTask();
        }

        public override Int32 ProcessEventBefore()
        {
            Measure.Start(0);
            return Const_one;
        }

        public override Int32 ProcessEventAfter()
        {
            Measure.Stop(0);
            return Const_one;
        }

        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            string EventName = head.EventName;
            switch (EventName)
            {
                case "JOB": ProcessJOB(head, itemMap); break;
                default: break;
            }
        }

        private void ProcessJOB(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent con = FenroDex.GetDJEventContent(head, itemMap);
            // The content object must be a DJAsyncRequestJobObj with a callback set; otherwise the
            // call throws a NullReferenceException.
            DJAsyncRequestJobObj job = con.Obj as DJAsyncRequestJobObj;
            job.CallBack();
        }

        public override Int32 GetMonitorInfo(StringBuilder mesg, Int32 type)
        {
            mesg.AppendFormat("<DJAsyncRequestJobProcessor ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat("</DJAsyncRequestJobProcessor>");
            return Const_one;
        }
    }
}
