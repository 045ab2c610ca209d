/*
 * Fans out timer events to all client agents. InitializeTask registers each Times/Time node with
 * the shared timer service, with this processor as the listener, and ProcessEvent handles only
 * TIME and GETOBJECTINFO. A TIME event's Value is split at '_' into an event name and a value, and
 * that pair is sent to every agent that ALNOLIXClientServer.GetAgents() returns.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZentaVio;

namespace JalsaZo
{
    public class ALNOLIXClientProcessor : DJEventAgendaProcessor, IDJObserver
    {
        public string ObserverName { get; set; }
        public ALNOLIXClientServer Server { get; set; }
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }
        /// <summary>
        /// Passes only the head to this processor's SendMessage; itemMap is dropped.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = new DJEventContent();
            content.Head = head;
            SendMessage(content);
        }
        public override int InitializeTask()
        {
            int rc = 0;
            int isSuccess = 1;
            XmlNode timeNode = null;
            XmlNode conNode = this.Config.ConfNode;

            #region 设定时间处理
            XmlNodeList times = conNode.SelectNodes("Times/Time");
            for (int i = 0; i < times.Count; i++)
            {
                timeNode = times[i];
                DJTimerService ts = DJSingleton<DJTimerService>.Instance();
                ts.AddTimeListen(timeNode, this);
            }
            #endregion
            if (isSuccess == 1)
            {
                rc = base.InitializeTask();
            }
            return rc;
        }
        /// <summary>
        /// Starts measure slot 0 here; ProcessEventAfter stops it, so the pair brackets each event.
        /// </summary>
        public override int ProcessEventBefore()
        {
            this.Measure.Start(0);
            return 1;
        }
        public override int ProcessEventAfter()
        {
            Measure.Stop(0);
            return 1;
        }
        /// <summary>
        /// GetOtherMonitorInfo and the base write between '&lt;ALNOLIXClientProcessor ' and '
        /// &gt;', so they must append attributes only.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<ALNOLIXClientProcessor ");
            GetOtherMonitorInfo(mesg, type);
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            mesg.AppendFormat("</ALNOLIXClientProcessor>");
            return 1;
        }
        public virtual void GetOtherMonitorInfo(StringBuilder mesg, int type)
        {

        }
        /// <summary>
        /// Events other than TIME and GETOBJECTINFO are ignored.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            string eName = head.EventName;
            switch (eName)
            {
                case "TIME":
                    {
                        ProcessTIME(head, itemMap);
                    }
                    break;
                case "GETOBJECTINFO":
                    {
                        ProcessGETOBJECTINFO(head, itemMap);
                    }
                    break;
            }
        }
        /// <summary>
        /// Turns one timer token into an event for every agent. Example: the token 'CLEARING_T'
        /// sends event CLEARING with Value T to each agent, while a token without '_' sends its
        /// whole text as the event name with an empty Value. Only the first two parts are read.
        /// </summary>
        public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            int kind = head.Kind;
            string mesg = head.Mesg;
            string timeToken = head.Value;
            string[] timeTokens = FenroDex.GetStringSplitArray(timeToken, '_');
            string time = timeTokens.Length > 0 ? timeTokens[0] : string.Empty;
            string date = timeTokens.Length > 1 ? timeTokens[1] : string.Empty;
            // GetAgents is called on the class, so this fan-out does not use the Server property.
            Dictionary<string, ALNOLIXClientAgent> dict = ALNOLIXClientServer.GetAgents();
            foreach (KeyValuePair<string, ALNOLIXClientAgent> valuePair in dict)
            {
                ALNOLIXClientAgent item = valuePair.Value;
                DJEventContent content = new DJEventContent();
                content.Head.EventName = time;
                content.Head.Value = date;
                item.SendMessage(content);
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientProcessor::ProcessTIME OK (Token:{0})", timeToken);
            FenroDex.Log(sb.ToString(), 10, null);
        }
    }
}
