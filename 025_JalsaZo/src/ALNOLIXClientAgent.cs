/*
 * Connects an outside client to three internal processors: one for time, one for stock and one for
 * futures. InitializeTask builds them from the agent's configuration, plus one timer per
 * Times/Time node, and the lifecycle methods pass start, suspend and finish on to them. The Set*
 * methods push caller data into the stock or futures processor as named events. The Query* methods
 * fetch data through QueryCallback and forward it the same way, and the Get* methods read results
 * back and log them. Events the agent itself receives, whether from timers, observed sources or
 * Clear, go through its own queue and are dispatched in ProcessEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Net.Sockets;
using System.Threading;
using ZentaVio;

namespace JalsaZo
{

    /// <summary>
    /// Works both as an event agenda processor with its own queue and as an observer; anything it
    /// observes is re-posted to that queue, so all handling goes through ProcessEvent.
    /// </summary>
    public class ALNOLIXClientAgent : DJEventAgendaProcessor, IDJObserver
    {
        /// <summary>
        /// Null until InitializeTask, which creates it whether or not a TimeProcessor node exists;
        /// CreateOKXml and CreateErrorXml read its DateValue and TimeValue for the ServerTime
        /// attribute.
        /// </summary>
        ALNOLIXClientTimeProcessor m_timeProcessor = null;
        /// <summary>
        /// Created only when the configuration has a StockProcessor node. The lifecycle and CLEAN
        /// paths check it for null, but the stock Set*, Get* and Query* methods send to it
        /// directly, so they need that node to be configured.
        /// </summary>
        ALNOLIXClientStockProcessor m_stockProcessor = null;
        /// <summary>
        /// Created only when a FutureProcessor node exists; the futures Set*, Get* and Query*
        /// methods call it without a null check, so they need that node too.
        /// </summary>
        ALNOLIXClientFutureProcessor m_futureProcessor = null;

        public ALNOLIXClientServer Server { get; set; }
        public ALNOLIXClientAgentErrorCallback ErrorCallback { get; set; }
        public ALNOLIXClientAgentOKCallback OKCallback { get; set; }
        /// <summary>
        /// Called by the Query* methods with the agent name, an action name and an argument string.
        /// A non-empty reply is forwarded to a processor; with no callback set, the queries only
        /// log.
        /// </summary>
        public ALNOLIXClientAgentQueryCallback QueryCallback { get; set; }

        object m_lockObj = new object();
        /// <summary>
        /// Only its HeaderName is used, for the encoding attribute of the XML declaration.
        /// </summary>
        Encoding m_encoding = Encoding.UTF8;

        string m_agentName = string.Empty;
        /// <summary>
        /// Appended to each timer id and used in every log path, e.g. agent\A1 for the name A1.
        /// </summary>
        public string AgentName { get { return m_agentName; } set { m_agentName = value; } }
        public ALNOLIXClientTimeProcessor TimeProcessor { get { return m_timeProcessor; } }

        /// <summary>
        /// Keeps a reference to each timer built in InitializeTask.
        /// </summary>
        List<DJAgenda> m_agendas = new List<DJAgenda>();

        // Observer Interface
        public string ObserverName { get; set; }

        /// <summary>
        /// Returns true for every head and item map.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }

        /// <summary>
        /// Copies only the head into a fresh content, leaving itemMap behind, and posts it to this
        /// agent's own queue so ProcessEvent handles it like any other queued event.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent item = new DJEventContent();
            item.Head = head;
            SendMessage(item);
        }

        // Agent 의 초기화 에서 이벤트를 받을 스레드를 정의한다.
        public override int InitializeTask()
        {
            int rtnValue = 0;
            int enable = 1;

            XmlNode eoNode = null;
            XmlNodeList eoNodes = null;
            XmlNode curNode = this.Config.ConfNode;

            // Each Times/Time node becomes one timer; with no such nodes the loop does nothing and
            // no timers exist.
            eoNodes = curNode.SelectNodes("Times/Time");
            for (int i = 0; i < eoNodes.Count; i++)
            {
                eoNode = eoNodes[i];

                string timerId = FenroDex.GetDataValue(eoNode, "timer_id", string.Empty, 0);
                timerId = string.Format("{0}_{1}", timerId, m_agentName);

                DJAgenda timer = new DJAgenda();
                timer.Config.SetConfig(eoNode);
                // A timer state change is copied into a new event, renamed STATUSCHANGERUNNING and
                // queued to this agent, where ProcessSTATUSCHANGERUNNING logs it.
                timer.CallbackChangeRunning = delegate(DJEventHead head, Hashtable itemMap)
                {
                    DJEventContent item = FenroDex.GetDJEventContent(head, itemMap);
                    item.Head.EventName = "STATUSCHANGERUNNING";
                    SendMessage(item);
                };
                timer.Push = 0;
                timer.InitializeService();
                timer.Push = 1;
                m_agendas.Add(timer);
            }

            // Unlike the stock and futures nodes, this one is not checked: the time processor is
            // built even when the TimeProcessor node is missing, and SetConfig then receives null.
            eoNode= curNode.SelectSingleNode("TimeProcessor");
            m_timeProcessor = new ALNOLIXClientTimeProcessor();
            m_timeProcessor.Config.SetConfig(eoNode);
            m_timeProcessor.Agent = this;
            m_timeProcessor.InitializeTask();

            eoNode = curNode.SelectSingleNode("StockProcessor");
            if (eoNode != null)
            {
                m_stockProcessor = new ALNOLIXClientStockProcessor();
                m_stockProcessor.Config.SetConfig(eoNode);
                m_stockProcessor.Agent = this;
                m_stockProcessor.InitializeTask();
            }

            eoNode = curNode.SelectSingleNode("FutureProcessor");
            if (eoNode != null)
            {
                m_futureProcessor = new ALNOLIXClientFutureProcessor();
                m_futureProcessor.Config.SetConfig(eoNode);
                m_futureProcessor.Agent = this;
                m_futureProcessor.InitializeTask();
            }

            if (enable == 1)
            {
                // Base initialisation runs last, after every timer and processor has been built.
                rtnValue = base.InitializeTask();
            }

            return rtnValue;
        }

        // Agent 를 시작한다.
        public override int StartTask(int threads)
        {
            // Processor StartTask
            if (m_timeProcessor != null) { m_timeProcessor.StartTask(1); }
            if (m_stockProcessor != null) { m_stockProcessor.StartTask(1); }
            if (m_futureProcessor != null) { m_futureProcessor.StartTask(1); }

            // Processors are started with one thread each before the agent's own threads start;
            // the threads argument applies only to the agent.
            return base.StartTask(threads);
        }

        // Agent 를 종료대기한다.
        public override int SuspendTask(int value)
        {
            // Processor SuspendTask
            if (m_stockProcessor != null) { m_stockProcessor.SuspendTask(value); }
            if (m_futureProcessor != null) { m_futureProcessor.SuspendTask(value); }
            if (m_timeProcessor != null) { m_timeProcessor.SuspendTask(value); }

            // Suspend and finish go in the order stock, futures, time, with the agent's base last.
            return base.SuspendTask(value);
        }

        // Agent 의 해제수행
        public override int FinishTask()
        {
            // Processor FinishTask
            if (m_stockProcessor != null) { m_stockProcessor.FinishTask(); }
            if (m_futureProcessor != null) { m_futureProcessor.FinishTask(); }
            if (m_timeProcessor != null) { m_timeProcessor.FinishTask(); }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::FinishTask OK");
            // Every method here logs the same way: a fixed message with category, level 10 and the
            // path agent\ plus the agent name.
            Server.LogInfoMessage(sb.ToString(), "all", 10, @"agent\" + m_agentName);

            return base.FinishTask();
        }

        // Processor 의 진단정보 수집
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // The processors' monitor output is nested inside the agent's own element, and base
            // attributes go into the opening tag. That is why base.GetMonitorInfo is called
            // between "<ALNOLIXClientAgent " and " >".
            mesg.AppendFormat("<ALNOLIXClientAgent ");
            // Base attributes go into the opening tag, giving for example <ALNOLIXClientAgent
            // attrs >, with the processors' elements nested before the closing tag.
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");

            // Absent processors are skipped, and the method returns 1 whatever the processors
            // write.
            if (m_timeProcessor != null) { m_timeProcessor.GetMonitorInfo(mesg, type); }
            if (m_stockProcessor != null) { m_stockProcessor.GetMonitorInfo(mesg, type); }
            if (m_futureProcessor != null) { m_futureProcessor.GetMonitorInfo(mesg, type); }

            mesg.AppendFormat("</ALNOLIXClientAgent>");

            return 1;
        }
        // 한건의 이벤트를 수행하기 전 단계로 속도 측정을 시작한다.
        public override int ProcessEventBefore()
        {
            // Slot 0 of Measure is started here and stopped in ProcessEventAfter, bracketing the
            // handling of one event.
            Measure.Start(0);

            return 1;
        }

        // 한건의 이벤트를 수행을 마친 단계로 속도 측정을 끝낸다.
        public override int ProcessEventAfter()
        {
            Measure.Stop(0);

            return 1;
        }

        // Agent 의 이벤트 수행부 (수신자)
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            string eventName = head.EventName;

            // Event names not listed fall through the switch and are dropped without logging;
            // GETOBJECTINFO is left to the base class.
            switch (eventName)
            {
                case "CLEAN":
                    //  End of Day 를 듣는쓰레드
                    this.ProcessCLEAN(head, itemMap);
                    break;
                case "CLEARING":
                    //  날짜가 바뀔때를 듣는 쓰레드
                    this.ProcessCLEARING(head, itemMap);
                    break;
                case "STATUSCHANGERUNNING":
                    this.ProcessSTATUSCHANGERUNNING(head, itemMap);
                    break;
                case "TIME":
                    // Timer 에서 발생된 시간이벤트를 듣는 쓰레드
                    this.ProcessTIME(head, itemMap);
                    break;
                case "GETOBJECTINFO":
                    // ThreadList 에서 발생된 진단정보 요구를 듣는 쓰레드
                    base.ProcessGETOBJECTINFO(head, itemMap);
                    break;
            }
        }

        public void Clear()
        {
            // Queues CLEAN to this agent instead of calling the processors; ProcessCLEAN later
            // forwards it from the agent's queue.
            DJEventContent item = new DJEventContent();
            item.Head.EventName = "CLEAN";

            SendMessage(item);
        }

        void ProcessCLEAN(DJEventHead head, Hashtable itemMap)
        {
            // The new content carries only the event name, so the processors get CLEAN without a
            // value or item map; the time processor is not sent it.
            DJEventContent item = new DJEventContent();
            item.Head.EventName = head.EventName;

            if (m_stockProcessor != null) { m_stockProcessor.SendMessage(item); }
            if (m_futureProcessor != null) { m_futureProcessor.SendMessage(item); }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::ProcessCLEAN OK ");
            Server.LogInfoMessage(sb.ToString(), "all", 10, @"agent\" + m_agentName);
        }

        void ProcessCLEARING(DJEventHead head, Hashtable itemMap)
        {
            string eventValue = head.Value;

            DJEventContent item = new DJEventContent();
            item.Head.EventName = head.EventName;
            item.Head.Value = eventValue;

            // Routing is by prefix: a value starting with STOCK goes to the stock processor, one
            // starting with FUTURE goes to the futures processor, and anything else is only
            // logged.
            if (eventValue.StartsWith("STOCK"))
            {
                m_stockProcessor.SendMessage(item);
            }
            else if (eventValue.StartsWith("FUTURE"))
            {
                m_futureProcessor.SendMessage(item);
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::ProcessCLEARING OK ({0})", eventValue);
            Server.LogInfoMessage(sb.ToString(), "all", 10, @"agent\" + m_agentName);
        }

        void ProcessSTATUSCHANGERUNNING(DJEventHead head, Hashtable itemMap)
        {
            string strValue = head.Value;
            int intValue = head.Type;
            int mode = head.Mode;

            // Only the fixed text is logged; the agent takes no other action on a timer state
            // change.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::ProcessSTATUSCHANGERUNNING OK ");
            Server.LogInfoMessage(sb.ToString(), "all", 10, @"agent\" + m_agentName);
        }

        public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            int kind = head.Kind;
            string mesg = head.Mesg;
            string strValue = head.Value;

            // Logs the timer's Value as the token and does nothing else.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::ProcessTIME OK (Token:{0})", strValue);
            Server.LogInfoMessage(sb.ToString(), "all", 10, @"agent\" + m_agentName);
        }

        // 정상 응답 Xml 을 만든다
        void CreateOKXml(StringBuilder sb, Encoding encoding, StringBuilder rowSB)
        {
            // Wraps rowSB in a Result element whose ServerTime joins the time processor's
            // formatted date and time with a hyphen.
            sb.AppendFormat("<?xml version='1.0' encoding='{0}'?>", encoding.HeaderName);
            sb.AppendFormat("<Result Code='0' ServerTime='{0}-{1}' >"
                , DJDateInfo.GetDateInfo(m_timeProcessor.DateValue, 10)
                , DJDateInfo.GetTimeInfo(m_timeProcessor.TimeValue, 2));
            sb.Append(rowSB);
            sb.AppendFormat("</Result>");
        }

        // 오류 응답 Xml 을 만든다
        public void CreateErrorXml(StringBuilder sb, Encoding encoding, string code, string errMesg, string extraMesg)
        {
            // Builds the same envelope as CreateOKXml, but with one Error element in place of
            // rows, so it also depends on m_timeProcessor being created.
            sb.AppendFormat("<?xml version='1.0' encoding='{0}'?>", encoding.HeaderName);
            sb.AppendFormat("<Result Code='0' ServerTime='{0}-{1}' >"
                , DJDateInfo.GetDateInfo(m_timeProcessor.DateValue, 10)
                , DJDateInfo.GetTimeInfo(m_timeProcessor.TimeValue, 2));
            sb.AppendFormat("<Error Code='{0}' Msg='{1}' ExtraMsg='{2}' />"
                , FenroDex.XmlEncode(code), FenroDex.XmlEncode(errMesg), FenroDex.XmlEncode(extraMesg));
            sb.AppendFormat("</Result>");
        }

        // ##------------------------------------------
        // ## 주식
        // ##------------------------------------------

        public int SetStockExpenseArgs(string data)
        { // <?xml version='1.0' encoding='EUC-KR'?><Result Code='0' ><Data><GetExpense Order="Buy" TradeId="TR" AppKey="AK" StockCode="005930" ExpenseBuyFactor="0.3" ExpenseSellFactor="0.3" /><GetExpense Order="Sell" TradeId="TR" AppKey="AK" StockCode="005930" ExpenseBuyFactor="0.3" ExpenseSellFactor="0.3" /></Data></Result>
            // Always returns 1, whether or not anything was forwarded.
            int rtnValue = 1;

            // Empty data, a ConfNode left null, or a document with no Data element sends nothing,
            // but the call still logs and returns 1.
            if (!string.IsNullOrEmpty(data))
            {
                DJXmlConfig config = new DJXmlConfig();
                config.SetConfigStr(data, null);
                if (config.ConfNode != null)
                {
                    // The //Data path takes the first Data element anywhere in the document, and
                    // only that element's outer XML is forwarded as Mesg.
                    XmlNode dataNode = config.ConfNode.SelectSingleNode("//Data");
                    if (dataNode != null)
                    {
                        DJEventContent item = new DJEventContent();
                        item.Head.EventName = "SETEXPENSEARGS";
                        item.Head.Mesg = dataNode.OuterXml;
                        m_stockProcessor.SendMessage(item);
                    }
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::SetStockExpenseArgs OK ({0})", data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public int SetStockOrders(string data, string aid)
        {
            int rtnValue = 1;

            // Data goes unparsed in Mesg with aid in Value; the processor, not this method,
            // interprets it.
            DJEventContent item = new DJEventContent();
            item.Head.EventName = "SETORDERS";
            item.Head.Value = aid;
            item.Head.Mesg = data;
            m_stockProcessor.SendMessage(item);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::SetStockOrders OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public int SetStockPositions(string data, string aid, string subAccount)
        {
            int rtnValue = 1;

            DJEventContent item = new DJEventContent();
            item.Head.EventName = "SETPOSITIONS";
            // The key joins aid and subAccount with an underscore: aid A1 with subAccount 02 gives
            // A1_02, while a null or empty subAccount leaves just A1. The Get* methods build their
            // key the same way.
            item.Head.Value = string.IsNullOrEmpty(subAccount) ? aid : string.Format("{0}_{1}", aid, subAccount);
            item.Head.Mesg = data;
            m_stockProcessor.SendMessage(item);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::SetStockPositions OK (aid:{0})(subAccount:{1})(data:{2})", aid, subAccount, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public int SetStockMatch(string data, string aid)
        {
            int rtnValue = 1;

            // Sends SETMATCH, a different event name from the SETMATCHS that SetStockMatchs and
            // the match queries send.
            DJEventContent item = new DJEventContent();
            item.Head.EventName = "SETMATCH";
            item.Head.Value = aid;
            item.Head.Mesg = data;
            m_stockProcessor.SendMessage(item);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::SetStockMatch OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public int SetStockMatchs(string data, string aid)
        {
            int rtnValue = 1;

            DJEventContent item = new DJEventContent();
            item.Head.EventName = "SETMATCHS";
            item.Head.Value = aid;
            item.Head.Mesg = data;
            m_stockProcessor.SendMessage(item);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::SetStockMatchs OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public string GetStockMatchs(string tradeId, string aid, string subAccount)
        {
            string rtnValue = string.Empty;

            // The delegate writes into the captured rtnValue, so the method returns whatever that
            // variable holds once GetObjectInofSafe returns, or the empty string if the delegate
            // has not run.
            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder innerSB = new StringBuilder();
                StringBuilder xmlSB = new StringBuilder();

                string combinedAid = string.IsNullOrEmpty(subAccount) ? aid : string.Format("{0}_{1}", aid, subAccount);
                // The lookup key is aid alone, or aid_subAccount when subAccount is non-empty.
                m_stockProcessor.GetMatchs(innerSB, tradeId, combinedAid);

                CreateOKXml(xmlSB, m_encoding, innerSB);
                rtnValue = innerSB.ToString();
            }, null);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::GetStockMatchs OK (tradeId:{0})(aid:{1})(subAccount:{2})(data:{3})", tradeId, aid, subAccount, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public string GetStockStatements(string tradeId, string aid, string subAccount)
        {
            string rtnValue = string.Empty;

            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder innerSB = new StringBuilder();
                StringBuilder xmlSB = new StringBuilder();

                string combinedAid = string.IsNullOrEmpty(subAccount) ? aid : string.Format("{0}_{1}", aid, subAccount);
                m_stockProcessor.GetStatements(innerSB, tradeId, combinedAid);

                CreateOKXml(xmlSB, m_encoding, innerSB);
                rtnValue = innerSB.ToString();
            }, null);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::GetStockStatements OK (tradeId:{0})(aid:{1})(subAccount:{2})(data:{3})", tradeId, aid, subAccount, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public string GetStockPositions(int kind, string tradeId, string aid, string subAccount)
        {
            string rtnValue = string.Empty;

            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder innerSB = new StringBuilder();
                StringBuilder xmlSB = new StringBuilder();

                string combinedAid = string.IsNullOrEmpty(subAccount) ? aid : string.Format("{0}_{1}", aid, subAccount);
                // kind is passed through unchanged; this method gives it no meaning.
                m_stockProcessor.GetPositions(innerSB, kind, tradeId, combinedAid);

                CreateOKXml(xmlSB, m_encoding, innerSB);
                rtnValue = innerSB.ToString();
            }, null);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::GetStockPositions OK (kind:{0})(tradeId:{1})(aid:{2})(subAccount:{3})(data:{4})", kind, tradeId, aid, subAccount, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public void QueryStockOrders(string aid)
        {
            // Asks QueryCallback for eQueryAll with arguments such as aid=A1. A non-empty reply
            // goes to the stock processor as SETORDERS, the same event SetStockOrders sends.
            string action = "eQueryAll";
            string arguments = string.Format("aid={0}", aid);
            string queryData = string.Empty;

            if (QueryCallback != null)
            {
                queryData = QueryCallback(m_agentName, action, arguments);
                if (!string.IsNullOrEmpty(queryData))
                {
                    DJEventContent item = new DJEventContent();
                    item.Head.EventName = "SETORDERS";
                    item.Head.Value = aid;
                    item.Head.Mesg = queryData;
                    m_stockProcessor.SendMessage(item);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::QueryStockOrders OK ({0})({1})({2})", action, arguments, queryData);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", 10, @"agent\" + m_agentName);
        }

        public void QueryStockMatchs(string aid)
        {
            // A non-empty eMatch reply enters the stock processor as SETMATCHS, the same path as
            // SetStockMatchs.
            string action = "eMatch";
            string arguments = string.Format("aid={0}", aid);
            string queryData = string.Empty;

            if (QueryCallback != null)
            {
                queryData = QueryCallback(m_agentName, action, arguments);
                if (!string.IsNullOrEmpty(queryData))
                {
                    DJEventContent item = new DJEventContent();
                    item.Head.EventName = "SETMATCHS";
                    item.Head.Value = aid;
                    item.Head.Mesg = queryData;
                    m_stockProcessor.SendMessage(item);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::QueryStockMatchs OK ({0})({1})({2})", action, arguments, queryData);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", 10, @"agent\" + m_agentName);
        }

        public void QueryStockMatchHists(string aid, string startDate, string endDate)
        {
            string action = "eMatchHist";
            // For aid A1 and dates D1 and D2 the arguments read aid=A1&startDate=D1&endDate=D2;
            // the reply is also sent as SETMATCHS, so history arrives the same way as current
            // matches.
            string arguments = string.Format("aid={0}&startDate={1}&endDate={2}", aid, startDate, endDate);
            string queryData = string.Empty;

            if (QueryCallback != null)
            {
                queryData = QueryCallback(m_agentName, action, arguments);
                if (!string.IsNullOrEmpty(queryData))
                {
                    DJEventContent item = new DJEventContent();
                    item.Head.EventName = "SETMATCHS";
                    item.Head.Value = aid;
                    item.Head.Mesg = queryData;
                    m_stockProcessor.SendMessage(item);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::QueryStockMatchHists OK ({0})({1})({2})", action, arguments, queryData);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", 10, @"agent\" + m_agentName);
        }

        // ##------------------------------------------
        // ## 선물
        // ##------------------------------------------

        public int SetFutureExpenseArgs(string data)
        { // <?xml version='1.0' encoding='EUC-KR'?><Result Code='0' ><Data><GetExpense Order="Buy" AppKey="NH" ProductCode="101C9R1" ExpenseBuyFactor="0.000003" ExpenseSellFactor="0.000003" /><GetExpense Order="Sell" AppKey="NH" ProductCode="101C9R1" ExpenseBuyFactor="0.000003" ExpenseSellFactor="0.000003" /></Data></Result>

            // Same parsing and rules as SetStockExpenseArgs, but the Data element goes to the
            // futures processor.
            int rtnValue = 1;

            if (!string.IsNullOrEmpty(data))
            {
                DJXmlConfig config = new DJXmlConfig();
                config.SetConfigStr(data, null);
                if (config.ConfNode != null)
                {
                    XmlNode dataNode = config.ConfNode.SelectSingleNode("//Data");
                    if (dataNode != null)
                    {
                        DJEventContent item = new DJEventContent();
                        item.Head.EventName = "SETEXPENSEARGS";
                        item.Head.Mesg = dataNode.OuterXml;
                        m_futureProcessor.SendMessage(item);
                    }
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::SetFutureExpenseArgs OK ({0})", data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public int SetFutureOrders(string data, string aid)
        {
            int rtnValue = 1;

            DJEventContent item = new DJEventContent();
            item.Head.EventName = "SETORDERS";
            item.Head.Value = aid;
            item.Head.Mesg = data;
            m_futureProcessor.SendMessage(item);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::SetFutureOrders OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public int SetFuturePositions(string data, string aid, string subAccount)
        {
            int rtnValue = 1;

            DJEventContent item = new DJEventContent();
            item.Head.EventName = "SETPOSITIONS";
            // Same aid_subAccount key rule as SetStockPositions.
            item.Head.Value = string.IsNullOrEmpty(subAccount) ? aid : string.Format("{0}_{1}", aid, subAccount);
            item.Head.Mesg = data;
            m_futureProcessor.SendMessage(item);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::SetFuturePositions OK (aid:{0})(subAccount:{1})(data:{2})", aid, subAccount, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public int SetFutureMatch(string data, string aid)
        {
            int rtnValue = 1;

            DJEventContent item = new DJEventContent();
            item.Head.EventName = "SETMATCH";
            item.Head.Value = aid;
            item.Head.Mesg = data;
            m_futureProcessor.SendMessage(item);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::SetFutureMatch OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public int SetFutureMatchs(string data, string aid)
        {
            int rtnValue = 1;

            DJEventContent item = new DJEventContent();
            item.Head.EventName = "SETMATCHS";
            item.Head.Value = aid;
            item.Head.Mesg = data;
            m_futureProcessor.SendMessage(item);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::SetFutureMatchs OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public string GetFutureMatchs(string tradeId, string aid, string subAccount)
        {
            string rtnValue = string.Empty;

            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder innerSB = new StringBuilder();
                StringBuilder xmlSB = new StringBuilder();

                string combinedAid = string.IsNullOrEmpty(subAccount) ? aid : string.Format("{0}_{1}", aid, subAccount);
                // The lookup key is aid, or aid_subAccount when subAccount is non-empty, as in the
                // stock getters.
                m_futureProcessor.GetMatchs(innerSB, tradeId, combinedAid);

                CreateOKXml(xmlSB, m_encoding, innerSB);
                rtnValue = innerSB.ToString();
            }, null);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::GetFutureMatchs OK (tradeId:{0})(aid:{1})(subAccount:{2})(data:{3})", tradeId, aid, subAccount, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public string GetFutureStatements(string tradeId, string aid, string subAccount)
        {
            string rtnValue = string.Empty;

            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder innerSB = new StringBuilder();
                StringBuilder xmlSB = new StringBuilder();

                string combinedAid = string.IsNullOrEmpty(subAccount) ? aid : string.Format("{0}_{1}", aid, subAccount);
                m_futureProcessor.GetStatements(innerSB, tradeId, combinedAid);

                CreateOKXml(xmlSB, m_encoding, innerSB);
                rtnValue = innerSB.ToString();
            }, null);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::GetFutureStatements OK (tradeId:{0})(aid:{1})(subAccount:{2})(data:{3})", tradeId, aid, subAccount, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public string GetFuturePositions(int kind, string tradeId, string aid, string subAccount)
        {
            string rtnValue = string.Empty;

            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder innerSB = new StringBuilder();
                StringBuilder xmlSB = new StringBuilder();

                string combinedAid = string.IsNullOrEmpty(subAccount) ? aid : string.Format("{0}_{1}", aid, subAccount);
                m_futureProcessor.GetPositions(innerSB, kind, tradeId, combinedAid);

                CreateOKXml(xmlSB, m_encoding, innerSB);
                rtnValue = innerSB.ToString();
            }, null);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::GetFuturePositions OK (kind:{0})(tradeId:{1})(aid:{2})(subAccount:{3})(data:{4})", kind, tradeId, aid, subAccount, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", 10, @"agent\" + m_agentName);

            return rtnValue;
        }

        public void QueryFutureOrders(string aid)
        {
            // efQueryAll is the futures counterpart of eQueryAll; a non-empty reply goes to the
            // futures processor as SETORDERS.
            string action = "efQueryAll";
            string arguments = string.Format("aid={0}", aid);
            string queryData = string.Empty;

            if (QueryCallback != null)
            {
                queryData = QueryCallback(m_agentName, action, arguments);
                if (!string.IsNullOrEmpty(queryData))
                {
                    DJEventContent item = new DJEventContent();
                    item.Head.EventName = "SETORDERS";
                    item.Head.Value = aid;
                    item.Head.Mesg = queryData;
                    m_futureProcessor.SendMessage(item);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::QueryFutureOrders OK ({0})({1})({2})", action, arguments, queryData);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", 10, @"agent\" + m_agentName);
        }

        public void QueryFutureMatchs(string aid)
        {
            string action = "efMatch";
            string arguments = string.Format("aid={0}", aid);
            string queryData = string.Empty;

            if (QueryCallback != null)
            {
                queryData = QueryCallback(m_agentName, action, arguments);
                if (!string.IsNullOrEmpty(queryData))
                {
                    DJEventContent item = new DJEventContent();
                    item.Head.EventName = "SETMATCHS";
                    item.Head.Value = aid;
                    item.Head.Mesg = queryData;
                    m_futureProcessor.SendMessage(item);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::QueryFutureMatchs OK ({0})({1})({2})", action, arguments, queryData);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", 10, @"agent\" + m_agentName);
        }

        public void QueryFutureMatchHists(string aid, string startDate, string endDate)
        {
            string action = "efMatchHist";
            // Builds the same aid, startDate and endDate argument string as the stock history
            // query; a non-empty reply goes to the futures processor as SETMATCHS.
            string arguments = string.Format("aid={0}&startDate={1}&endDate={2}", aid, startDate, endDate);
            string queryData = string.Empty;

            if (QueryCallback != null)
            {
                queryData = QueryCallback(m_agentName, action, arguments);
                if (!string.IsNullOrEmpty(queryData))
                {
                    DJEventContent item = new DJEventContent();
                    item.Head.EventName = "SETMATCHS";
                    item.Head.Value = aid;
                    item.Head.Mesg = queryData;
                    m_futureProcessor.SendMessage(item);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::QueryFutureMatchHists OK ({0})({1})({2})", action, arguments, queryData);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", 10, @"agent\" + m_agentName);
        }

        // ##------------------------------------------
        // ## 통합
        // ##------------------------------------------

        public void QueryNow()
        {
            // Asks QueryCallback for GetTime with no arguments and gives a non-empty reply to the
            // time processor as NOW; this is the only query sent to that processor.
            string action = "GetTime";
            string arguments = string.Empty;
            string queryData = string.Empty;

            if (QueryCallback != null)
            {
                queryData = QueryCallback(m_agentName, action, arguments);
                if (!string.IsNullOrEmpty(queryData))
                {
                    DJEventContent item = new DJEventContent();
                    item.Head.EventName = "NOW";
                    item.Head.Mesg = queryData;
                    m_timeProcessor.SendMessage(item);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientAgent::QueryNow OK ({0})({1})({2})", action, arguments, queryData);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", 10, @"agent\" + m_agentName);
        }
    }
}
