/*
 * Reads its configuration node and builds one timer agenda per Times/Time entry, a time processor,
 * and, when their nodes exist, a stock processor and a future processor. Lifecycle calls (start,
 * suspend, finish, monitor) go first to those child processors and then to the base class.
 * Incoming events from IDJObserver.Update, from the agendas' callback and from Clear are queued
 * with SendMessage, and ProcessEvent later dispatches them by EventName. The public Set methods
 * forward caller data to a processor as named events. The Query methods first fetch data through
 * QueryCallback and forward any non-empty reply, and the Get methods read text back from a
 * processor. InitializeTask has to run before the rest, because every other method reaches the
 * processors it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using ZentaVio;

namespace DallaRa
{
    /// <summary>
    /// ALNOLIXAgent
    /// </summary>
    public class ALNOLIXAgent : DJEventAgendaProcessor, IDJObserver
    {
        private object m_lockObj = new object();
        
        /// <summary>
        /// Encoding handed to CreateOKXml by every Get method; its HeaderName becomes the encoding
        /// attribute of the XML declaration, which is utf-8 for UTF-8.
        /// </summary>
        private System.Text.Encoding m_encoding = System.Text.Encoding.UTF8;

        /// <summary>
        /// Server属性
        /// </summary>
        public ALNOLIXServer Server { get; set; }

        /// <summary>
        /// 发生错误时调用CallBack
        /// </summary>
        public ALNOLIXAgentErrorCallback ErrorCallback { get; set; }

        /// <summary>
        /// 通知OK时调用CallBack
        /// </summary>
        public ALNOLIXAgentOKCallback OKCallback { get; set; }

        /// <summary>
        /// 查询
        /// </summary>
        public ALNOLIXAgentQueryCallback QueryCallback { get; set; }

        /// <summary>
        /// Agent name. InitializeTask appends it to each timer id, each QueryCallback call passes
        /// it as the first argument, and every log call builds its log path from it as
        /// agent\&lt;name&gt;, so it should be set before InitializeTask.
        /// </summary>
        private string m_agentName = String.Empty;
        /// <summary>
        /// 名称
        /// </summary>
        public string AgentName
        {
            get { return m_agentName; }
            set { m_agentName = value; }
        }

        /// <summary>
        /// 时间
        /// </summary>
        ALNOLIXTimeProcessor m_timeProcessor = null;

        /// <summary>
        /// Time
        /// </summary>
        public ALNOLIXTimeProcessor TimeProcessor
        {
            // Read-only view of the time processor; it is null until InitializeTask creates it,
            // and nothing outside that method assigns it.
            get { return m_timeProcessor; }
        }

        /// <summary>
        /// 股票
        /// </summary>
        ALNOLIXStockProcessor m_stockProcessor = null;

        /// <summary>
        /// 期货
        /// </summary>
        ALNOLIXFutureProcessor m_futureProcessor = null;

        /// <summary>
        /// Agendas built from the Times/Time nodes. The list is filled only in InitializeTask and
        /// is only ever appended to, so calling InitializeTask twice would hold both sets.
        /// </summary>
        private List<DJAgenda> m_agendas = new List<DJAgenda>();

        #region IDJObserver接口实现
        /// <summary>
        /// 观察器名
        /// </summary>
        public string ObserverName { get; set; }

        /// <summary>
        /// 是否加工处理
        /// </summary>
        /// <param name="head">EventHead</param>
        /// <param name="itemMap">EventHead对应的内容Hash表</param>
        /// <returns>true:</returns>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            //全部处理
            return true;
        }

        /// <summary>
        /// 加工处理
        /// </summary>
        /// <param name="head">EventHead</param>
        /// <param name="itemMap">EventHead对应的内容Hash表</param>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            // Only the head is attached to the new content; itemMap is not copied, so its entries
            // do not travel with this message into ProcessEvent.
            DJEventContent content = new DJEventContent();

            content.Head = head;
            //将获得的消息放入队列
            SendMessage(content);
        }
        #endregion

        #region DJEventBasicTask实现
        /// <summary>
        /// 初始化
        /// </summary>
        public override int InitializeTask()
        {
            // rtnValue stays 0 unless the base initialization runs. result is set to 1 and not
            // changed below, so the base call at the end is reached whenever the steps before it
            // do not throw.
            int rtnValue = 0;
            int result = 1;
            XmlNode xmlNode = null;
            XmlNodeList xmlNodeList = null;

            // Root configuration node taken from the base class; every SelectNodes and
            // SelectSingleNode path below is relative to it.
            XmlNode rootNode = Config.ConfNode;

            //Time
            xmlNodeList = rootNode.SelectNodes("Times/Time");
            // One agenda is built for each Times/Time child node. With no such nodes the loop is
            // skipped, the list stays empty, and initialization goes on to the processors.
            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                xmlNode = xmlNodeList[i];

                string agendaName = FenroDex.GetDataValue(xmlNode, "timer_id", String.Empty, 0);
                // The timer id gets the agent name appended with an underscore, so timer id T1 on
                // agent A gives T1_A; an absent timer_id yields the String.Empty default and
                // therefore _A.
                agendaName = String.Format("{0}_{1}", agendaName, m_agentName);

                DJAgenda agenda = new DJAgenda();

                // The agenda takes its own settings from the same Time node that supplied the
                // timer id.
                agenda.Config.SetConfig(xmlNode);

                // When the agenda reports a running-status change, this callback rebuilds content
                // from head and itemMap and renames the event to STATUSCHANGERUNNING. It then
                // queues the content on this agent, so ProcessEvent later routes it to
                // ProcessSTATUSCHANGERUNNING.
                agenda.CallbackChangeRunning = delegate(DJEventHead head, Hashtable itemMap)
                {
                    //Running状态变更
                    DJEventContent djEventContent = FenroDex.GetDJEventContent(head, itemMap);

                    djEventContent.Head.EventName = "STATUSCHANGERUNNING";

                    SendMessage(djEventContent);
                };

                // Push is 0 while InitializeService runs and is set to 1 only after it returns, so
                // the agenda is initialized under the value 0 and left running with 1.
                agenda.Push = 0;
                agenda.InitializeService();
                agenda.Push = 1;

                m_agendas.Add(agenda);
            }

            // TimeProcessor
            xmlNode = rootNode.SelectSingleNode("TimeProcessor");

            // The time processor is built without checking that its node exists, unlike the stock
            // and future processors, so after InitializeTask it is non-null. CreateOKXml,
            // CreateErrorXml and QueryNow depend on that. Its Agent back-reference is assigned
            // before its own InitializeTask call.
            m_timeProcessor = new ALNOLIXTimeProcessor();
            m_timeProcessor.Config.SetConfig(xmlNode);
            m_timeProcessor.Agent = this;
            m_timeProcessor.InitializeTask();

            // StockProcessor
            xmlNode = rootNode.SelectSingleNode("StockProcessor");
            // Stock handling is optional: without a StockProcessor node m_stockProcessor stays
            // null, and the lifecycle and monitor methods skip it.
            if (xmlNode != null)
            {
                m_stockProcessor = new ALNOLIXStockProcessor();

                m_stockProcessor.Config.SetConfig(xmlNode);

                m_stockProcessor.Agent = this;
                m_stockProcessor.InitializeTask();
            }

            // FutureProcessor
            xmlNode = rootNode.SelectSingleNode("FutureProcessor");
            // Future handling follows the same rule: a missing FutureProcessor node leaves
            // m_futureProcessor null, and only the null-checked paths skip it.
            if (xmlNode != null)
            {
                m_futureProcessor = new ALNOLIXFutureProcessor();

                m_futureProcessor.Config.SetConfig(xmlNode);

                m_futureProcessor.Agent = this;
                m_futureProcessor.InitializeTask();
            }

            // Every child is initialized before the base class, and only the base result is
            // returned; the children's InitializeTask results are not checked.
            if (result == 1)
            {
                rtnValue = base.InitializeTask();
            }

            return rtnValue;
        }

        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="threads">启动线程数</param>
        /// <returns>成功：1，失败：0</returns>
        public override int StartTask(int threads)
        {
            // Each existing child is started with exactly one thread whatever threads holds;
            // threads only reaches the base call. The children start in the order time, stock,
            // future, and all of them start before the base.
            if (m_timeProcessor != null)
            {
                m_timeProcessor.StartTask(1);
            }

            if (m_stockProcessor != null)
            {
                m_stockProcessor.StartTask(1);
            }

            if (m_futureProcessor != null)
            {
                m_futureProcessor.StartTask(1);
            }

            return base.StartTask(threads);
        }

        /// <summary>
        /// 停止/恢复
        /// </summary>
        /// <param name="value">1：停止 2：恢复</param>
        /// <returns>成功：1，失败：0</returns>
        public override int SuspendTask(int value)
        {
            // value goes unchanged to the stock, future and then time processor, and the base
            // result is returned. The time processor comes last here, while StartTask starts it
            // first.
            if (m_stockProcessor != null)
            {
                m_stockProcessor.SuspendTask(value);
            }

            if (m_futureProcessor != null)
            {
                m_futureProcessor.SuspendTask(value);
            }

            if (m_timeProcessor != null)
            {
                m_timeProcessor.SuspendTask(value);
            }

            return base.SuspendTask(value);
        }

        /// <summary>
        /// 结束
        /// </summary>
        public override int FinishTask()
        {
            // Children are finished in the order stock, future, time, then a completion line is
            // logged, then the base finishes. Server must be assigned by now, because
            // LogInfoMessage is called on it.
            if (m_stockProcessor != null)
            {
                m_stockProcessor.FinishTask();
            }

            if (m_futureProcessor != null)
            {
                m_futureProcessor.FinishTask();
            }

            if (m_timeProcessor != null)
            {
                m_timeProcessor.FinishTask();
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::FinishTask OK");
            Server.LogInfoMessage(sb.ToString(), "all", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return base.FinishTask();
        }

        /// <summary>
        /// 获取监视信息
        /// </summary>
        /// <param name="mesg">监视信息</param>
        /// <param name="type">监视类型</param>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // The monitor output is an XML fragment: base attributes go inside the opening
            // <ALNOLIXAgent tag, and each existing child processor nests its own element before the
            // closing tag. Always returns 1.
            mesg.AppendFormat("<ALNOLIXAgent ");

            base.GetMonitorInfo(mesg, type);

            mesg.AppendFormat(" >");

            // Child elements are appended in the order time, stock, future, and a null processor
            // adds nothing. With only the time processor, the output is the opening tag with the
            // base attributes, then that processor's element, then </ALNOLIXAgent>.
            if (m_timeProcessor != null)
            {
                m_timeProcessor.GetMonitorInfo(mesg, type);
            }

            if (m_stockProcessor != null)
            {
                m_stockProcessor.GetMonitorInfo(mesg, type);
            }

            if (m_futureProcessor != null)
            {
                m_futureProcessor.GetMonitorInfo(mesg, type);
            }

            mesg.AppendFormat("</ALNOLIXAgent>");

            return 1;
        }
        #endregion

        #region DJEventAgendaProcessor实现

        /// <summary>
        /// 事件处理之前
        /// </summary>
        public override int ProcessEventBefore()
        {
            // Starts Measure slot 0; ProcessEventAfter stops the same slot, so both methods must
            // keep using index 0 for the pair to match.
            Measure.Start(0);

            return 1;
        }

        /// <summary>
        /// 事件处理之后
        /// </summary>
        public override int ProcessEventAfter()
        {
            //输出Measure信息
            Measure.Stop(0);

            return 1;
        }

        /// <summary>
        /// 事件处理
        /// </summary>
        /// <param name="head">EventHead</param>
        /// <param name="itemMap">EventHead对应的内容Hash表</param>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            // Dispatch uses exact, case-sensitive string equality. Any other name, or a null
            // EventName, matches no branch and is dropped without logging.
            string eventName = head.EventName;
            
            if (eventName == "CLEAN")
            {
                ProcessCLEAN(head, itemMap);
                return;
            }

            if (eventName == "CLEARING")
            {
                ProcessCLEARING(head, itemMap);
                return;
            }

            if (eventName == "STATUSCHANGERUNNING")
            {
                ProcessSTATUSCHANGERUNNING(head, itemMap);
                return;
            }

            if (eventName == "TIME")
            {
                ProcessTIME(head, itemMap);
                return;
            }

            if (eventName == "GETOBJECTINFO")
            {
                ProcessGETOBJECTINFO(head, itemMap);
                return;
            }
        }

        /// <summary>
        /// 消息 - 清理
        /// </summary>
        public void Clear()
        {
            // Clear does no cleanup itself. It queues a CLEAN event on this agent, and the work
            // happens later, when ProcessEvent hands that event to ProcessCLEAN.
            DJEventContent djEventContent = new DJEventContent();

            djEventContent.Head.EventName = "CLEAN";

            SendMessage(djEventContent);
        }

        /// <summary>
        /// 事件处理 - 清理
        /// </summary>
        /// <param name="head">EventHead</param>
        /// <param name="itemMap">EventHead对应的内容Hash表</param>
        private void ProcessCLEAN(DJEventHead head, Hashtable itemMap)
        {
            // A fresh content object carrying only the event name is forwarded, so the incoming
            // Value and itemMap are not passed on. The same object instance is sent to the stock
            // processor and to the future processor.
            DJEventContent djEventContent = new DJEventContent();
            djEventContent.Head.EventName = head.EventName;

            //Stock
            if (m_stockProcessor != null)
            {
                m_stockProcessor.SendMessage(djEventContent);
            }

            //Future
            if (m_futureProcessor != null)
            {
                m_futureProcessor.SendMessage(djEventContent);
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::ProcessCLEAN OK ");
            Server.LogInfoMessage(sb.ToString(), "all", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));
        }

        /// <summary>
        /// 消息 - 行情清空
        /// </summary>
        /// <param name="head">EventHead(Value以STOCK或FUTURE开头)</param>
        /// <param name="itemMap">EventHead对应的内容Hash表</param>
        private void ProcessCLEARING(DJEventHead head, Hashtable itemMap)
        {
            // head.Value picks the target by prefix: STOCK_A goes to the stock processor and
            // FUTURE_B to the future processor. Any other value sends nothing but still logs OK,
            // and a null Value throws at StartsWith.
            string clearDataName = head.Value;
            
            DJEventContent djEventContent = new DJEventContent();
            djEventContent.Head.EventName = head.EventName;
            djEventContent.Head.Value = clearDataName;

            if (clearDataName.StartsWith("STOCK") == true)
            {
                //Stock
                m_stockProcessor.SendMessage(djEventContent);
            }
            else if (clearDataName.StartsWith("FUTURE") == true)
            {
                //Future
                m_futureProcessor.SendMessage(djEventContent);
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::ProcessCLEARING OK ({0})", clearDataName);
            Server.LogInfoMessage(sb.ToString(), "all", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));
        }

        /// <summary>
        /// 事件处理 - Running状态变更
        /// </summary>
        /// <param name="head">EventHead</param>
        /// <param name="itemMap">EventHead对应的内容Hash表</param>
        private void ProcessSTATUSCHANGERUNNING(DJEventHead head, Hashtable itemMap)
        {
            // Running-status changes are only logged; nothing else in this class reacts to them.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::ProcessSTATUSCHANGERUNNING OK ");
            Server.LogInfoMessage(sb.ToString(), "all", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));
        }

        /// <summary>
        /// 事件处理 - 时间
        /// </summary>
        /// <param name="head">EventHead</param>
        /// <param name="itemMap">EventHead对应的内容Hash表</param>
        public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            // head.Value carries the timer id, and the id is only written to the log line.
            string timerId = head.Value;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::ProcessTIME OK (Token:{0})", timerId);
            Server.LogInfoMessage(sb.ToString(), "all", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));
        }
        #endregion

        #region 特殊处理

        /// <summary>
        /// Writes an XML declaration and then a Result element with Code 0 and a ServerTime
        /// attribute. ServerTime joins the time processor's DateValue and TimeValue with a hyphen,
        /// and the element wraps the text already in rowSB. The method needs m_timeProcessor to be
        /// non-null.
        /// </summary>
        private void CreateOKXml(StringBuilder sb, Encoding encoding, StringBuilder rowSB)
        {
            sb.AppendFormat("<?xml version='1.0' encoding='{0}'?>", encoding.HeaderName);
            sb.AppendFormat("<Result Code='0' ServerTime='{0}-{1}' >"
                                , DJDateInfo.GetDateInfo(m_timeProcessor.DateValue, 10) 
                                , DJDateInfo.GetTimeInfo(m_timeProcessor.TimeValue, 2));
            sb.Append(rowSB);
            sb.AppendFormat("</Result>");
        }

        /// <summary>
        /// Uses the same declaration and Result wrapper as CreateOKXml, but the body is one Error
        /// element. code, errMesg and extraMesg each pass through FenroDex.XmlEncode before going
        /// into single-quoted attributes.
        /// </summary>
        public void CreateErrorXml(StringBuilder sb, Encoding encoding, string code, string errMesg, string extraMesg)
        {
            sb.AppendFormat("<?xml version='1.0' encoding='{0}'?>", encoding.HeaderName);
            sb.AppendFormat("<Result Code='0' ServerTime='{0}-{1}' >"
                                , DJDateInfo.GetDateInfo(m_timeProcessor.DateValue, 10)
                                , DJDateInfo.GetTimeInfo(m_timeProcessor.TimeValue, 2));

            sb.AppendFormat("<Error Code='{0}' Msg='{1}' ExtraMsg='{2}' />", 
                                FenroDex.XmlEncode(code), FenroDex.XmlEncode(errMesg), FenroDex.XmlEncode(extraMesg));

            sb.AppendFormat("</Result>");
        }

        /// <summary>
        /// 设置股票费用参数
        /// </summary>
        /// <param name="data">参数(<Data>...</Data>)</param>
        /// <returns>成功:1 失败:0</returns>
        public int SetStockExpenseArgs(string data)
        {
            // Returns 1 on every path that returns: null or empty data, a parse that leaves
            // ConfNode null, or a document without a Data element sends nothing but still logs and
            // reports 1.
            int rtnValue = 1;

            StringBuilder sb;
            
            if (!String.IsNullOrEmpty(data))
            {
                DJXmlConfig djXmlConfig = new DJXmlConfig();
                djXmlConfig.SetConfigStr(data, null);
                
                if (djXmlConfig.ConfNode != null)
                {
                    // The //Data path searches the whole parsed document, so the first Data
                    // element at any depth is used. For <Root><Data>..</Data></Root>, only the
                    // Data element's outer XML is forwarded.
                    XmlNode xmlNode = djXmlConfig.ConfNode.SelectSingleNode("//Data");
                    if (xmlNode != null)
                    {
                        DJEventContent djEventContent = new DJEventContent();

                        // The stock processor receives SETEXPENSEARGS with the Data element's
                        // OuterXml as Mesg; Value is left unset.
                        djEventContent.Head.EventName = "SETEXPENSEARGS";
                        djEventContent.Head.Mesg = xmlNode.OuterXml;

                        m_stockProcessor.SendMessage(djEventContent);
                    }
                }
            }

            sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::SetStockExpenseArgs OK ({0})", data);
            // Set and Get methods log under the category xq_agent, while the Query methods use
            // agent_xq.
            Server.LogInfoMessage(sb.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 设置股票委托
        /// </summary>
        /// <param name="data">委托</param>
        /// <param name="aid">aid</param>
        /// <returns>成功:1 失败:0</returns>
        public int SetStockOrders(string data, string aid)
        {
            // data is forwarded untouched as Mesg and aid as Value under SETORDERS. Nothing is
            // validated, and 1 is returned once SendMessage returns.
            int rtnValue = 1;

            DJEventContent djEventContent = new DJEventContent();

            djEventContent.Head.EventName = "SETORDERS";
            djEventContent.Head.Value = aid;
            djEventContent.Head.Mesg = data;

            m_stockProcessor.SendMessage(djEventContent);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::SetStockOrders OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 设置股票持仓
        /// </summary>
        /// <param name="data">持仓</param>
        /// <param name="aid">aid</param>
        /// <param name="subAccount">subAccount</param>
        /// <returns>成功:1 失败:0</returns>
        public int SetStockPositions(string data, string aid, string subAccount)
        {
            int rtnValue = 1;

            DJEventContent djEventContent = new DJEventContent();

            djEventContent.Head.EventName = "SETPOSITIONS";
            // Positions are keyed by aid alone when subAccount is null or empty, and by
            // aid_subAccount otherwise, so aid 1001 with subAccount 2 gives 1001_2. The Get
            // methods build the same key, so reads address the entries these writes name.
            djEventContent.Head.Value = String.IsNullOrEmpty(subAccount) ? aid : String.Format("{0}_{1}", aid, subAccount);
            djEventContent.Head.Mesg = data;

            m_stockProcessor.SendMessage(djEventContent);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::SetStockPositions OK (aid:{0})(subAccount:{1})(data:{2})", aid, subAccount, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 设置股票成交
        /// </summary>
        /// <param name="data">成交</param>
        /// <param name="aid">aid</param>
        /// <returns>成功:1 失败:0</returns>
        public int SetStockMatch(string data, string aid)
        {
            int rtnValue = 1;

            DJEventContent djEventContent = new DJEventContent();

            // A single match is sent as SETMATCH, while SetStockMatchs and the match Query methods
            // use SETMATCHS; Value is the bare aid with no sub-account.
            djEventContent.Head.EventName = "SETMATCH";
            djEventContent.Head.Value = aid;
            djEventContent.Head.Mesg = data;

            m_stockProcessor.SendMessage(djEventContent);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::SetStockMatch OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 设置股票成交列表
        /// </summary>
        /// <param name="data">Matchs</param>
        /// <param name="aid">aid</param>
        /// <returns>成功:1 失败:0</returns>
        public int SetStockMatchs(string data, string aid)
        {
            int rtnValue = 1;

            DJEventContent djEventContent = new DJEventContent();

            // List form of SetStockMatch: the whole match list travels in Mesg under SETMATCHS,
            // keyed only by aid.
            djEventContent.Head.EventName = "SETMATCHS";
            djEventContent.Head.Value = aid;
            djEventContent.Head.Mesg = data;

            m_stockProcessor.SendMessage(djEventContent);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::SetStockMatchs OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 得到股票成交列表
        /// </summary>
        /// <param name="tradeId">tradeId</param>
        /// <param name="aid">aid</param>
        /// <param name="subAccount">subAccount</param>
        /// <returns>成交列表</returns>
        public string GetStockMatchs(string tradeId, string aid, string subAccount)
        {
            string rtnValue = String.Empty;

            // The delegate writes into rtnValue through the closure. The method returns whatever
            // rtnValue holds after GetObjectInofSafe returns, which is the rows the processor
            // wrote into rowSB, or String.Empty if the delegate has not assigned it.
            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder rowSB = new StringBuilder();
                StringBuilder sb = new StringBuilder();

                // Same key rule as SetStockPositions: aid, or aid_subAccount when subAccount is
                // non-empty.
                string subAccountTemp = String.IsNullOrEmpty(subAccount) ? aid : String.Format("{0}_{1}", aid, subAccount);
                m_stockProcessor.GetMatchs(rowSB, tradeId, subAccountTemp);
                CreateOKXml(sb, m_encoding, rowSB);

                rtnValue = rowSB.ToString();
            }
                        , null);

            StringBuilder strSB = new StringBuilder();
            // The returned data is logged in full, so a large match list produces an equally large
            // log line.
            strSB.AppendFormat("ALNOLIXAgent::GetStockMatchs OK (tradeId:{0})(aid:{1})(subAccount:{2})(data:{3})", new Object[] { tradeId, aid, subAccount, rtnValue });
            Server.LogInfoMessage(strSB.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 得到股票对账单
        /// </summary>
        /// <param name="tradeId">tradeId</param>
        /// <param name="aid">aid</param>
        /// <param name="subAccount">subAccount</param>
        /// <returns>对账单</returns>
        public string GetStockStatements(string tradeId, string aid, string subAccount)
        {
            // Follows the GetStockMatchs pattern but asks the stock processor for statements with
            // the same tradeId and aid/sub-account key.
            string rtnValue = String.Empty;

            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder rowSB = new StringBuilder();
                StringBuilder sb = new StringBuilder();

                string subAccountTemp = String.IsNullOrEmpty(subAccount) ? aid : String.Format("{0}_{1}", aid, subAccount);
                m_stockProcessor.GetStatements(rowSB, tradeId, subAccountTemp);
                CreateOKXml(sb, m_encoding, rowSB);

                rtnValue = rowSB.ToString();
            }
                        , null);

            StringBuilder strSB = new StringBuilder();
            strSB.AppendFormat("ALNOLIXAgent::GetStockStatements OK (tradeId:{0})(aid:{1})(subAccount:{2})(data:{3})", new Object[] { tradeId, aid, subAccount, rtnValue });
            Server.LogInfoMessage(strSB.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 得到股票持仓
        /// </summary>
        /// <param name="kind">kind</param>
        /// <param name="tradeId">tradeId</param>
        /// <param name="aid">aid</param>
        /// <param name="subAccount">subAccount</param>
        public string GetStockPositions(int kind, string tradeId, string aid, string subAccount)
        {
            // Same pattern again; kind is passed unchanged to the stock processor's GetPositions
            // and is also logged.
            string rtnValue = String.Empty;

            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder rowSB = new StringBuilder();
                StringBuilder sb = new StringBuilder();

                string subAccountTemp = String.IsNullOrEmpty(subAccount) ? aid : String.Format("{0}_{1}", aid, subAccount);
                m_stockProcessor.GetPositions(rowSB, kind, tradeId, subAccountTemp);
                CreateOKXml(sb, m_encoding, rowSB);

                rtnValue = rowSB.ToString();
            }
                        , null);

            StringBuilder strSB = new StringBuilder();
            strSB.AppendFormat("ALNOLIXAgent::GetStockPositions OK (kind:{0})(tradeId:{1})(aid:{2})(subAccount:{3})(data:{4})", new Object[] { kind, tradeId, aid, subAccount, rtnValue });
            Server.LogInfoMessage(strSB.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 发送查询股票委托消息
        /// </summary>
        /// <param name="aid">aid</param>
        public void QueryStockOrders(string aid)
        {
            //请求数据
            string context = "eQueryAll";
            // Without a QueryCallback, nothing is fetched and only the log line is written. With
            // one, the callback is called inline with the agent name, the context eQueryAll and
            // the data aid=<aid>, so aid 1001 sends aid=1001.
            string data = String.Format("aid={0}", aid);
            string rtnValue = String.Empty;

            if (QueryCallback != null)
            {
                //数据获得
                rtnValue = QueryCallback(m_agentName, context, data);

                // A null or empty reply is not forwarded. Any other reply is sent as-is as a
                // SETORDERS event, the same event SetStockOrders builds from caller data.
                if (!String.IsNullOrEmpty(rtnValue))
                {
                    DJEventContent djEventContent = new DJEventContent();

                    djEventContent.Head.EventName = "SETORDERS";
                    djEventContent.Head.Value = aid;
                    djEventContent.Head.Mesg = rtnValue;

                    m_stockProcessor.SendMessage(djEventContent);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::QueryStockOrders OK ({0})({1})({2})", context, data, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));
        }

        /// <summary>
        /// 发送查询股票成交消息
        /// </summary>
        /// <param name="aid">aid</param>
        public void QueryStockMatchs(string aid)
        {
            //请求数据
            string context = "eMatch";
            // The match query uses the context eMatch, and any non-empty reply is forwarded as
            // SETMATCHS keyed by aid.
            string data = String.Format("aid={0}", aid);
            string rtnValue = String.Empty;

            if (QueryCallback != null)
            {

                //数据获得
                rtnValue = QueryCallback(m_agentName, context, data);

                if (!String.IsNullOrEmpty(rtnValue))
                {
                    DJEventContent djEventContent = new DJEventContent();

                    djEventContent.Head.EventName = "SETMATCHS";
                    djEventContent.Head.Value = aid;
                    djEventContent.Head.Mesg = rtnValue;

                    m_stockProcessor.SendMessage(djEventContent);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::QueryStockMatchs OK ({0})({1})({2})", context, data, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));
        }

        /// <summary>
        /// 发送查询股票历史成交消息
        /// </summary>
        /// <param name="aid">aid</param>
        /// <param name="startDate">startDate</param>
        /// <param name="endDate">endDate</param>
        public void QueryStockMatchHists(string aid, string startDate, string endDate)
        {
            //请求数据
            string context = "eMatchHist";
            // The three fields are joined with &, so aid 1001 with startDate S and endDate E gives
            // aid=1001&startDate=S&endDate=E. The values are inserted as given, without escaping.
            string data = String.Format("aid={0}&startDate={1}&endDate={2}", aid, startDate, endDate);
            string rtnValue = String.Empty;

            if (QueryCallback != null)
            {

                //数据获得
                rtnValue = QueryCallback(m_agentName, context, data);

                if (!String.IsNullOrEmpty(rtnValue))
                {
                    DJEventContent djEventContent = new DJEventContent();

                    // Historical matches share the SETMATCHS event name and the aid key with
                    // current matches.
                    djEventContent.Head.EventName = "SETMATCHS";
                    djEventContent.Head.Value = aid;
                    djEventContent.Head.Mesg = rtnValue;

                    m_stockProcessor.SendMessage(djEventContent);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::QueryStockMatchHists OK ({0})({1})({2})", context, data, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));
        }
        #endregion

        #region 期货接口


        /// <summary>
        /// 设置期货费用参数
        /// </summary>
        /// <param name="data">参数(<Data>...</Data>)</param>
        /// <returns>成功:1 失败:0</returns>
        public int SetFutureExpenseArgs(string data)
        {
            // Mirror of SetStockExpenseArgs, but the SETEXPENSEARGS event goes to the future
            // processor; the same empty-input and missing-Data cases send nothing and still return
            // 1.
            int rtnValue = 1;

            StringBuilder sb;

            if (!String.IsNullOrEmpty(data))
            {
                DJXmlConfig djXmlConfig = new DJXmlConfig();
                djXmlConfig.SetConfigStr(data, null);

                if (djXmlConfig.ConfNode != null)
                {
                    // The //Data search behaves as in the stock version: it takes the first Data
                    // element anywhere in the parsed document.
                    XmlNode xmlNode = djXmlConfig.ConfNode.SelectSingleNode("//Data");
                    if (xmlNode != null)
                    {
                        DJEventContent djEventContent = new DJEventContent();

                        djEventContent.Head.EventName = "SETEXPENSEARGS";
                        djEventContent.Head.Mesg = xmlNode.OuterXml;

                        m_futureProcessor.SendMessage(djEventContent);
                    }
                }
            }

            sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::SetFutureExpenseArgs OK ({0})", data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 设置期货委托
        /// </summary>
        /// <param name="data">委托</param>
        /// <param name="aid">aid</param>
        /// <returns>成功:1 失败:0</returns>
        public int SetFutureOrders(string data, string aid)
        {
            // Futures use the same SETORDERS event name as stocks; only the receiving processor
            // differs.
            int rtnValue = 1;

            DJEventContent djEventContent = new DJEventContent();

            djEventContent.Head.EventName = "SETORDERS";
            djEventContent.Head.Value = aid;
            djEventContent.Head.Mesg = data;

            m_futureProcessor.SendMessage(djEventContent);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::SetFutureOrders OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 设置期货持仓
        /// </summary>
        /// <param name="data">持仓</param>
        /// <param name="aid">aid</param>
        /// <param name="subAccount">subAccount</param>
        /// <returns>成功:1 失败:0</returns>
        public int SetFuturePositions(string data, string aid, string subAccount)
        {
            int rtnValue = 1;

            DJEventContent djEventContent = new DJEventContent();

            djEventContent.Head.EventName = "SETPOSITIONS";
            // Same position key rule as the stock side: aid alone, or aid_subAccount when
            // subAccount is non-empty.
            djEventContent.Head.Value = String.IsNullOrEmpty(subAccount) ? aid : String.Format("{0}_{1}", aid, subAccount);
            djEventContent.Head.Mesg = data;

            m_futureProcessor.SendMessage(djEventContent);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::SetFuturePositions OK (aid:{0})(subAccount:{1})(data:{2})", aid, subAccount, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 设置期货成交
        /// </summary>
        /// <param name="data">成交</param>
        /// <param name="aid">aid</param>
        /// <returns>成功:1 失败:0</returns>
        public int SetFutureMatch(string data, string aid)
        {
            int rtnValue = 1;

            DJEventContent djEventContent = new DJEventContent();

            // A single future match goes out as SETMATCH keyed by aid, as on the stock side.
            djEventContent.Head.EventName = "SETMATCH";
            djEventContent.Head.Value = aid;
            djEventContent.Head.Mesg = data;

            m_futureProcessor.SendMessage(djEventContent);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::SetFutureMatch OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 设置期货成交列表
        /// </summary>
        /// <param name="data">Matchs</param>
        /// <param name="aid">aid</param>
        /// <returns>成功:1 失败:0</returns>
        public int SetFutureMatchs(string data, string aid)
        {
            int rtnValue = 1;

            DJEventContent djEventContent = new DJEventContent();

            // Future match list under SETMATCHS, the same name the future match Query methods
            // send.
            djEventContent.Head.EventName = "SETMATCHS";
            djEventContent.Head.Value = aid;
            djEventContent.Head.Mesg = data;

            m_futureProcessor.SendMessage(djEventContent);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::SetFutureMatchs OK (aid:{0})(data:{1})", aid, data);
            Server.LogInfoMessage(sb.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 得到期货成交列表
        /// </summary>
        /// <param name="tradeId">tradeId</param>
        /// <param name="aid">aid</param>
        /// <param name="subAccount">subAccount</param>
        /// <returns>成交列表</returns>
        public string GetFutureMatchs(string tradeId, string aid, string subAccount)
        {
            string rtnValue = String.Empty;

            // The result comes back through the closure as in GetStockMatchs, but the rows are
            // read from the future processor.
            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder rowSB = new StringBuilder();
                StringBuilder sb = new StringBuilder();

                string subAccountTemp = String.IsNullOrEmpty(subAccount) ? aid : String.Format("{0}_{1}", aid, subAccount);
                m_futureProcessor.GetMatchs(rowSB, tradeId, subAccountTemp);
                CreateOKXml(sb, m_encoding, rowSB);

                rtnValue = rowSB.ToString();
            }
        , null);

            StringBuilder strSB = new StringBuilder();
            strSB.AppendFormat("ALNOLIXAgent::GetFutureMatchs OK (tradeId:{0})(aid:{1})(subAccount:{2})(data:{3})", new Object[] { tradeId, aid, subAccount, rtnValue });
            Server.LogInfoMessage(strSB.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 得到期货对账单
        /// </summary>
        /// <param name="tradeId">tradeId</param>
        /// <param name="aid">aid</param>
        /// <param name="subAccount">subAccount</param>
        /// <returns>对账单</returns>
        public string GetFutureStatements(string tradeId, string aid, string subAccount)
        {
            string rtnValue = String.Empty;

            // Future statements are read with the same tradeId and aid/sub-account key rule as the
            // stock version.
            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder rowSB = new StringBuilder();
                StringBuilder sb = new StringBuilder();

                string subAccountTemp = String.IsNullOrEmpty(subAccount) ? aid : String.Format("{0}_{1}", aid, subAccount);
                m_futureProcessor.GetStatements(rowSB, tradeId, subAccountTemp);
                CreateOKXml(sb, m_encoding, rowSB);

                rtnValue = rowSB.ToString();
            }
                        , null);

            StringBuilder strSB = new StringBuilder();
            strSB.AppendFormat("ALNOLIXAgent::GetFutureStatements OK (tradeId:{0})(aid:{1})(subAccount:{2})(data:{3})", new Object[] { tradeId, aid, subAccount, rtnValue });
            Server.LogInfoMessage(strSB.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 得到期货持仓
        /// </summary>
        /// <param name="kind">kind</param>
        /// <param name="tradeId">tradeId</param>
        /// <param name="aid">aid</param>
        /// <param name="subAccount">subAccount</param>
        public string GetFuturePositions(int kind, string tradeId, string aid, string subAccount)
        {
            string rtnValue = String.Empty;

            // kind is passed unchanged to the future processor's GetPositions, and the rows it
            // writes become the return value.
            GetObjectInofSafe(delegate(Object state)
            {
                StringBuilder rowSB = new StringBuilder();
                StringBuilder sb = new StringBuilder();

                string subAccountTemp = String.IsNullOrEmpty(subAccount) ? aid : String.Format("{0}_{1}", aid, subAccount);
                m_futureProcessor.GetPositions(rowSB, kind, tradeId, subAccountTemp);
                CreateOKXml(sb, m_encoding, rowSB);

                rtnValue = rowSB.ToString();
            }
            , null);

            StringBuilder strSB = new StringBuilder();
            strSB.AppendFormat("ALNOLIXAgent::GetFuturePositions OK (kind:{0})(tradeId:{1})(aid:{2})(subAccount:{3})(data:{4})", new Object[] { kind, tradeId, aid, subAccount, rtnValue });
            Server.LogInfoMessage(strSB.ToString(), "xq_agent", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));

            return rtnValue;
        }

        /// <summary>
        /// 发送查询期货委托消息
        /// </summary>
        /// <param name="aid">aid</param>
        public void QueryFutureOrders(string aid)
        {
            //请求数据
            string context = "efQueryAll";
            // Futures use the context efQueryAll, in place of eQueryAll, with the same aid=<aid>
            // data; a non-empty reply becomes SETORDERS for the future processor.
            string data = String.Format("aid={0}", aid);
            string rtnValue = String.Empty;

            if (QueryCallback != null)
            {
                //数据获得
                rtnValue = QueryCallback(m_agentName, context, data);

                if (!String.IsNullOrEmpty(rtnValue))
                {
                    DJEventContent djEventContent = new DJEventContent();

                    djEventContent.Head.EventName = "SETORDERS";
                    djEventContent.Head.Value = aid;
                    djEventContent.Head.Mesg = rtnValue;

                    m_futureProcessor.SendMessage(djEventContent);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::QueryFutureOrders OK ({0})({1})({2})", context, data, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));
        }

        /// <summary>
        /// 发送查询期货成交消息
        /// </summary>
        /// <param name="aid">aid</param>
        public void QueryFutureMatchs(string aid)
        {
            //请求数据
            string context = "efMatch";
            // Current future matches are queried with the context efMatch, and a non-empty reply
            // is forwarded as SETMATCHS.
            string data = String.Format("aid={0}", aid);
            string rtnValue = String.Empty;

            if (QueryCallback != null)
            {

                //数据获得
                rtnValue = QueryCallback(m_agentName, context, data);

                if (!String.IsNullOrEmpty(rtnValue))
                {
                    DJEventContent djEventContent = new DJEventContent();

                    djEventContent.Head.EventName = "SETMATCHS";
                    djEventContent.Head.Value = aid;
                    djEventContent.Head.Mesg = rtnValue;

                    m_futureProcessor.SendMessage(djEventContent);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::QueryFutureMatchs OK ({0})({1})({2})", context, data, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));
        }

        /// <summary>
        /// 发送查询期货历史成交消息
        /// </summary>
        /// <param name="aid">aid</param>
        /// <param name="startDate">startDate</param>
        /// <param name="endDate">endDate</param>
        public void QueryFutureMatchHists(string aid, string startDate, string endDate)
        {
            //请求数据
            string context = "efMatchHist";
            // Same query-string layout as QueryStockMatchHists under the context efMatchHist; the
            // reply also goes out as SETMATCHS.
            string data = String.Format("aid={0}&startDate={1}&endDate={2}", aid, startDate, endDate);
            string rtnValue = String.Empty;

            if (QueryCallback != null)
            {

                //数据获得
                rtnValue = QueryCallback(m_agentName, context, data);

                if (!String.IsNullOrEmpty(rtnValue))
                {
                    DJEventContent djEventContent = new DJEventContent();

                    djEventContent.Head.EventName = "SETMATCHS";
                    djEventContent.Head.Value = aid;
                    djEventContent.Head.Mesg = rtnValue;

                    m_futureProcessor.SendMessage(djEventContent);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::QueryFutureMatchHists OK ({0})({1})({2})", context, data, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));
        }

        #endregion

        /// <summary>
        /// 发送时间获得消息
        /// </summary>
        public void QueryNow()
        {
            //请求数据
            string context = "GetTime";
            // The time query sends the context GetTime with empty data; only a non-empty reply
            // reaches the time processor.
            string data = String.Empty;
            string rtnValue = String.Empty;

            if (QueryCallback != null)
            {
                //数据获得
                rtnValue = QueryCallback(m_agentName, context, data);

                if (!String.IsNullOrEmpty(rtnValue))
                {
                    DJEventContent djEventContent = new DJEventContent();

                    // The reply goes to the time processor as a NOW event with the reply as Mesg.
                    // CreateOKXml and CreateErrorXml read DateValue and TimeValue from this same
                    // processor.
                    djEventContent.Head.EventName = "NOW";
                    djEventContent.Head.Mesg = rtnValue;

                    m_timeProcessor.SendMessage(djEventContent);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXAgent::QueryNow OK ({0})({1})({2})", context, data, rtnValue);
            Server.LogInfoMessage(sb.ToString(), "agent_xq", ALNOLIXDebugLogConst.LEVEL_10, String.Format("agent\\{0}", m_agentName));
        }
    }
}
