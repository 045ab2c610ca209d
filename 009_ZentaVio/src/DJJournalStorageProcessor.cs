/*
 * Turns task log events into journal rows and serves them back as XML. Each event passes through
 * ProcessEventBefore, ProcessEvent and ProcessEventAfter in turn. Before clears m_record, a LOG
 * event from SCHEDULER or DAEMON fills it, and After writes it to the DJJournalStorageDB created
 * in InitializeTask. Startup and every TIME event purge rows older than remainDate. GetLog reads
 * one date back from the same store and formats it as nested Log elements.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Security;

namespace ZentaVio
{
    public class DJJournalStorageProcessor : DJEventProcessor , IDJObserver
    {
        #region interface
        private DJJournalStorageDB m_storage;
        private int m_remainDate;

        /// <summary>
        /// Holds the record built by the current event until ProcessEventAfter stores it; null
        /// means there is nothing to store.
        /// </summary>
        private DJLogStorageRecord m_record;

        public string ObserverName { get; set; }
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            // Every event is accepted.
            return true;
        }

        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content;

            content = new DJEventContent();
            content.Head = head;

            // Only the head is passed on; itemMap is not put into the content.
            SendMessage(content);
        }

        #region interface :obtain options
        public override int InitializeTask()
        {
            m_storage = new DJJournalStorageDB();
            m_storage.Config.SetConfig(Config.ConfNode);
            m_storage.Init();

            // Number of days of journal to keep, read as an integer with "7" as the default and
            // passed to PurgeRecord as its delta.
            m_remainDate = FenroDex.GetDataValueInt(Config.ConfNode, "remainDate", "7");

            #region add time listen
            DJTimerService ts = DJSingleton<DJTimerService>.Instance();
            // Registers this processor with the shared timer service, using the same config node.
            ts.AddTimeListen(Config.ConfNode,this);

            // This value is only used in the GetMonitorInfo output.
            m_time = FenroDex.GetDataValue(Config.ConfNode, "timer_time", string.Empty, 0);
            #endregion

            // The purge runs once at startup, so old rows are dropped even before the first TIME
            // event.
            m_storage.PurgeRecord(m_remainDate);

            return base.InitializeTask();
        }

        public override int IdleTask()
        {
            m_storage.IdleCheckCommit();

            return 1;
        }

        public override int ExitTask()
        {

            m_storage.Close();
            return base.ExitTask();
        }

        public override int ProcessEventBefore()
        {
            // Resetting here means ProcessEventAfter writes only a record built by the current
            // event, never one left over from an earlier event.
            m_record = null;
            return 1;
        }

        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            switch (head.EventName)
            {
                case "LOG":
                    ProcessLog(head, itemMap);
                    break;
                case "TIME":
                    ProcessTime(head, itemMap);
                    break;
                default:
                    break;
            }
        }

        public override int ProcessEventAfter()
        {
            // TIME events, unknown event names and LOG events from other sources leave m_record
            // null, so nothing is inserted for them.
            if (m_record != null)
            {
                m_storage.SetRecord(m_record);

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJLogStorageProcessor::ProcessEventAfter ({0})", m_record.Message);
                FenroDex.Log(sb, 10);

            }

            return 1;
        }
        #region action
        private void ProcessTime(DJEventHead head, Hashtable itemMap)
        {
            string now = head.Mesg;
            string token = head.Value;

            // Each TIME event repeats the startup purge with the same remainDate offset.
            m_storage.PurgeRecord(m_remainDate);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("DJLogStorageProcessor::ProcessTime (Token:{0})(Time:{1})", token,now);
            FenroDex.Log(sb, 10);

        }

        private void ProcessLog(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);

            string token = head.Mesg;
            if (token == "SCHEDULER")
            {
                // Obj is expected to be a DJTaskResultInfo; if it is not, e is null and the
                // following lines throw.
                DJTaskResultInfo e = content.Obj as DJTaskResultInfo;
                m_record = new DJLogStorageRecord();
                m_record.Date = DJDateInfo.GetDate(e.Date);
                m_record.Time = e.Time;
                // Scheduler entries store the command and its output separated by CRLF; Type,
                // State and Value stay null and are saved as empty strings.
                m_record.Message = e.Command + "\r\n" + e.Message;
                m_record.Kind = e.Id;
                return;
            }
            if (token == "DAEMON")
            {
                DJTaskResultInfo e = content.Obj as DJTaskResultInfo;
                m_record = new DJLogStorageRecord();
                m_record.Date = DJDateInfo.GetDate(e.Date);
                m_record.Time = e.Time;
                // Daemon entries store only the message.
                m_record.Message = e.Message;
                m_record.Kind = e.Id;
                return;
            }
        }

        #endregion
        #endregion
        public string GetLog(string date, string kind, string state)
        {
            string rtnValue = null;

            List<DJLogStorageRecord> list = m_storage.GetRecords(DJDateInfo.GetDate(date), kind, state);

            StringBuilder sb = new StringBuilder();
            // count is the number of rows, and each row is written as a nested Log element inside
            // this outer one.
            sb.AppendFormat("<Log count='{0}' >", list.Count.ToString() );
            foreach (DJLogStorageRecord record in list)
            {
                // Attribute values are escaped for XML, and the stored integer date is formatted
                // back to text with DJDateInfo.GetDate.
                sb.AppendFormat("<Log key='{0}' date='{1}' kind='{2}' type='{3}'  state='{4}' value='{5}' time='{6}'>",
                    SecurityElement.Escape(record.Key),
                    DJDateInfo.GetDate( record.Date, 0),
                    SecurityElement.Escape(record.Kind),
                    SecurityElement.Escape(record.Type),
                    SecurityElement.Escape(record.State),
                    SecurityElement.Escape(record.Value),
                    SecurityElement.Escape(record.Time)
                    );
                // A "]]>" inside the message would end the CDATA section early, so it is split
                // across two sections; "a]]>b" becomes "a]]]]><![CDATA[>b", and a null message
                // gives an empty section.
                sb.AppendFormat("<![CDATA[{0}]]></Log>", record.Message == null ? null : record.Message.Replace("]]>", "]]]]><![CDATA[>"));
            }
            sb.AppendFormat("</Log>");

            rtnValue = sb.ToString();

            return rtnValue;
        }

        private string m_time = string.Empty;
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            int rtnValue = 1;

            // Opens a self-closing element, lets the base class append its own content with type
            // 0, then closes the element; the method returns 1 whatever type is passed.
            mesg.AppendFormat("<DJLogStorageProcessor timer_time='{0}' ", m_time);
            base.GetMonitorInfo(mesg, 0);
            mesg.AppendFormat(" />");
            
            return rtnValue;
        }

        #endregion
    }
}
