/*
 * Keeps per-account stock portfolios for one client agent, fed by order, position and fill
 * messages and saved as XML records through the server's data processor. ProcessEvent dispatches
 * events by name to handlers that share four pieces of state: m_portfolios, the trading date
 * m_tDate, the expense settings and the m_subAccounts map. SETORDERS fills that map, so that later
 * SETMATCH and SETMATCHS fills can go both to the account's portfolio and to an
 * "account_subAccount" portfolio. InitializeTask rebuilds settings and portfolios from saved
 * records. StartTask starts a one-minute timer that posts SAVE events, and CLEARING saves, calls
 * Clearing on each portfolio and empties the trading date. GetMatchs, GetStatements and
 * GetPositions render one portfolio's rows as XML for callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Xml;
using ZentaVio;

namespace JalsaZo
{
    /// <summary>
    /// Works both as an event processor and as an observer: Update forwards observed heads through
    /// the same SendMessage call that TimeElapsed uses to post SAVE.
    /// </summary>
    public class ALNOLIXClientStockProcessor : DJEventAgendaProcessor, IDJObserver 
    {
        /// <summary>
        /// Must be set before InitializeTask, which reads Agent.AgentName and Agent.Server without
        /// a null check.
        /// </summary>
        public ALNOLIXClientAgent Agent { get; set; }

        public string ObserverName { get; set; }

        /// <summary>
        /// InitializeTask creates this timer stopped, StartTask starts it, and FinishTask stops and
        /// disposes it.
        /// </summary>
        private System.Threading.Timer m_time;

        /// <summary>
        /// Accepts every notification, whatever the head and items.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }

        /// <summary>
        /// Only the head is forwarded and itemMap is dropped, so handlers see only head fields such
        /// as EventName, Value and Mesg.
        /// </summary>
        public void Update(DJEventHead head, System.Collections.Hashtable itemMap)
        {
            DJEventContent ec = new DJEventContent();
            ec.Head = head;
            this.SendMessage(ec);
        }


        /// <summary>
        /// Set in InitializeTask to "agent\&lt;AgentName&gt;\stock". The message and query handlers
        /// add subfolders such as "\position", "\order", "\match" and "\statement".
        /// </summary>
        private string m_logPath = string.Empty;

        /// <summary>
        /// Trading date as text. It is taken from the first order of SETORDERS while empty, used as
        /// the save date in CLEARING and then emptied. It is also persisted in the DATA record.
        /// </summary>
        private string m_tDate = string.Empty;

        /// <summary>
        /// Raw XML of the expense settings. Only portfolios created afterwards by SETPOSITIONS,
        /// SetMatch or SetMatchs receive it, at creation. Portfolios that already exist or were
        /// loaded at start are not touched here when it changes.
        /// </summary>
        private string m_expenseArgs = string.Empty;

        /// <summary>
        /// Keyed by account, or by "account_subAccount" for sub-account portfolios. The key is
        /// saved as the record's Account, and "DATA" is reserved for the settings record.
        /// </summary>
        private Dictionary<string, ALNOLIXPortfolioStock> m_portfolios = new Dictionary<string, ALNOLIXPortfolioStock>();

        /// <summary>
        /// Maps "TDate_Aid_OrderNo" to a sub-account. It is filled by SETORDERS and SetConfigNode
        /// and read when fills are split. No code here removes entries, and every DATA record saves
        /// the whole map.
        /// </summary>
        private Dictionary<string, string> m_subAccounts = new Dictionary<string, string>();

        /// <summary>
        /// Timer period in milliseconds: 60000 means one SAVE event per minute.
        /// </summary>
        private int m_timeElapsed = 60000;

        /// <summary>
        /// Reads the settings layout that GetRow writes, looking for Config children of node by id.
        /// Sub-account rows are merged into the existing map, so equal ids are overwritten and
        /// other entries are kept.
        /// </summary>
        public void SetConfigNode(XmlNode node)
        {
            // tDate
            string id = "tDate";
            XmlNode tDate = node.SelectSingleNode("Config[@id='" + id + "']/Data/Row");
            m_tDate = FenroDex.GetDataValue(tDate, "value", string.Empty);

            // expenseArgs
            string id1 = "expnseArgs";
            // The whole Data element is kept as text, tags included, so GetRow can write it back
            // unchanged. This id must match the one GetRow writes. A missing Config gives an empty
            // string.
            XmlNode expenseArgs = node.SelectSingleNode("Config[@id='" + id1 + "']/Data");
            m_expenseArgs = (expenseArgs == null) ? string.Empty : expenseArgs.OuterXml;

            // subAccount
            string id2 = "subAccount";
            XmlNodeList subAccounts = node.SelectNodes("Config[@id='" + id2 + "']/Data/Row");
            for (int i = 0; i < subAccounts.Count; i++)
            {
                var order = FenroDex.GetDataValue(subAccounts[i], "id", string.Empty);
                var subAccount = FenroDex.GetDataValue(subAccounts[i], "value", string.Empty);
                // If the same id appears twice, the later row wins.
                m_subAccounts[order] = subAccount;
            }
        }

        /// <summary>
        /// Builds the settings XML that ProcessSAVE stores as the DATA record and SetConfigNode
        /// reads back. It has a Configs root holding the expnseArgs, tDate and subAccount Config
        /// elements.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Configs>");

            sb.AppendFormat("<Config id='{0}' >", "expnseArgs");
            // m_expenseArgs already holds its own Data element, so no Data wrapper is added here,
            // unlike the other two configs.
            sb.AppendFormat("{0}", m_expenseArgs);
            sb.AppendFormat("</Config>");

            sb.AppendFormat("<Config id='{0}' >", "tDate");
            sb.AppendFormat("<Data>");
            sb.AppendFormat("<Row value='{0}' />", m_tDate);
            sb.AppendFormat("</Data>");
            sb.AppendFormat("</Config>");

            sb.AppendFormat("<Config id='{0}' >", "subAccount");
            sb.AppendFormat("<Data>");
            foreach (KeyValuePair<string, string> kvp in m_subAccounts)
            {
                // For key K and sub-account S this writes <Row id='K' value='S' />, which
                // SetConfigNode reads back as the same map entry.
                sb.AppendFormat("<Row id='{0}' value='{1}' />", kvp.Key, kvp.Value);
            }
            sb.AppendFormat("</Data>");
            sb.AppendFormat("</Config>");

            sb.Append("</Configs>");
        }


        //====================================================================
        // task
        //
        public override int InitializeTask()
        {
            // Nothing below changes nReturn from 1, so base.InitializeTask always runs after the
            // local setup and its result is returned.
            int nReturn = 1;
            int i = 0;

            XmlNode node = null;
            XmlNode ConfNode = Config.ConfNode;

            this.m_logPath = string.Format(@"agent\" + Agent.AgentName + "\\stock");

            // Each Times/Time node of this task's config is registered with the shared
            // DJTimerService singleton, with this processor as the listener.
            XmlNodeList TimeNodes = ConfNode.SelectNodes("Times/Time");
            for (i = 0; i < TimeNodes.Count; i++)
            {
                node = TimeNodes[i];
                DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
                timerService.AddTimeListen(node, this);
            }

            TimerCallback timerDelegate = new TimerCallback(TimeElapsed);
            // A due time of Timeout.Infinite creates the timer without starting it. The 60000 ms
            // period takes effect only once StartTask calls Change.
            m_time = new System.Threading.Timer(timerDelegate, this, Timeout.Infinite, m_timeElapsed);

            // Restores settings from the record with Type "S" and Account "DATA", which is the
            // record ProcessSAVE sends first. If its data does not parse, ConfNode is null and the
            // settings stay empty.
            ALNOLIXClientData djData = new ALNOLIXClientData();
            djData.AgentName = Agent.AgentName;
            djData.Type = "S";
            djData.Account = "DATA";
            Agent.Server.DataProcessor.GetDataFromFile(djData);
            DJXmlConfig djConfig = new DJXmlConfig();
            djConfig.SetConfigStr(djData.Data);
            if (djConfig.ConfNode != null)
            {
                this.SetConfigNode(djConfig.ConfNode);
            }

            ALNOLIXClientData djDataA = new ALNOLIXClientData();
            djDataA.AgentName = Agent.AgentName;
            djDataA.Type = "S";
            // Loads every saved record of type "S". Each record that parses, other than "DATA",
            // becomes the portfolio for items.Account. The settings come from the "DATA" record above.
            List<ALNOLIXClientData> djDatas = Agent.Server.DataProcessor.GetDataFromFiles(djDataA);
            foreach (ALNOLIXClientData items in djDatas)
            {
                DJXmlConfig itemsConfig = new DJXmlConfig();
                itemsConfig.SetConfigStr(items.Data);
                // Records whose data does not parse are skipped. A later record with the same
                // Account replaces an earlier one in the map.
                if (itemsConfig.ConfNode != null && items.Account != "DATA")
                {
                    ALNOLIXPortfolioStock portfolio = new ALNOLIXPortfolioStock();
                    portfolio.SetConfigNode(itemsConfig.ConfNode);
                    m_portfolios[items.Account] = portfolio;
                }
            }

            if (nReturn == 1)
            {
                nReturn = base.InitializeTask();
            }

            return nReturn;
        }

        /// <summary>
        /// Runs on a thread-pool thread each period and posts a SAVE event instead of calling
        /// ProcessSAVE directly. Head.Value is not set here, so these periodic saves do not carry
        /// m_tDate as their Date.
        /// </summary>
        public void TimeElapsed(object obj)
        {
            DJEventContent ec = new DJEventContent();

            ec.Head.EventName = "SAVE";
            this.SendMessage(ec);
        }

        public override int StartTask(int threads)
        {
            if (m_time != null)
            {
                // A due time of 0 fires the first SAVE at once, then one every m_timeElapsed ms.
                m_time.Change(0, m_timeElapsed);
            }

            return base.StartTask(threads);
        }

        public override int FinishTask()
        {
            if (m_time != null)
            {
                // The timer is stopped before it is disposed. A callback that is already running
                // can still post one SAVE.
                m_time.Change(Timeout.Infinite, m_timeElapsed);
                m_time.Dispose();
            }

            return base.FinishTask();
        }

        public override int ProcessEventBefore()
        {
            // Starts slot 0 of Measure. ProcessEventAfter stops the same slot, so the pair times
            // the work done between them.
            this.Measure.Start(0);

            return 1;
        }

        public override int ProcessEventAfter()
        {
            this.Measure.Stop(0);

            return 1;
        }

        //====================================================================
        // monitor
        //
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // Attributes from GetOtherMonitorInfo and the base class must be written before " >"
            // closes the start tag. The element is then closed with no children.
            mesg.AppendFormat("<ALNOLIXClientStockProcessor ");
            this.GetOtherMonitorInfo(mesg, type);
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");

            mesg.AppendFormat("</ALNOLIXClientStockProcessor>");

            return 1;
        }

        /// <summary>
        /// Lets subclasses add attributes to the monitor element. It adds nothing here.
        /// </summary>
        public virtual void GetOtherMonitorInfo(StringBuilder mesg, int type)
        {
        }

        //====================================================================
        // process event
        //
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            // Names are matched exactly and case-sensitively. Unknown names fall to default and
            // are dropped without a log line.
            switch (head.EventName)
            {
                case "CLEAN":
                    this.ProcessCLEAN(head, itemMap);
                    break;
                case "CLEARING":
                    this.ProcessCLEARING(head, itemMap);
                    break;
                case "SAVE":
                    this.ProcessSAVE(head, itemMap);
                    break;
                case "SETEXPENSEARGS":
                    this.ProcessSETEXPENSEARGS(head, itemMap);
                    break;
                case "SETORDERS":
                    this.ProcessSETORDERS(head, itemMap);
                    break;
                case "SETPOSITIONS":
                    this.ProcessSETPOSITIONS(head, itemMap);
                    break;
                case "SETMATCH":
                    this.ProcessSETMATCH(head, itemMap);
                    break;
                case "SETMATCHS":
                    this.ProcessSETMATCHS(head, itemMap);
                    break;
                case "TIME":
                    this.ProcessTIME(head, itemMap);
                    break;
                case "GETOBJECTINFO":
                    base.ProcessGETOBJECTINFO(head, itemMap);
                    break;
                default:
                    break;
            }
        }

        private void ProcessCLEAN(DJEventHead head, Hashtable itemMap)
        {
            // Only logs Value; no portfolio or setting changes.
            string fValue = head.Value;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientStockProcessor::ProcessCLEAN OK ({0})", fValue);
            Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);

        }

        /// <summary>
        /// The order of steps matters. With a trading date set, the state is saved under that date
        /// before Clearing runs on any portfolio, so the pre-clearing data is stored under that
        /// date. m_tDate is then emptied, and a second save with no Value stores the cleared state
        /// with an empty tDate. Without a trading date, only the second save runs.
        /// </summary>
        private void ProcessCLEARING(DJEventHead head, Hashtable itemMap)
        {
            // Copied first so the log line still shows the date after m_tDate has been emptied.
            string tDate = this.m_tDate;
            if (String.IsNullOrEmpty(tDate) == false)
            {
                DJEventContent ec = new DJEventContent();
                ec.Head.Value = tDate;
                // ProcessSAVE is called directly rather than posted through SendMessage, so this
                // save finishes before any Clearing call.
                this.ProcessSAVE(ec.Head, FenroDex.GetDJEventItemMap(ec));

                foreach (KeyValuePair<string, ALNOLIXPortfolioStock> kvp in m_portfolios)
                {
                    ALNOLIXPortfolioStock stock = kvp.Value;
                    stock.Clearing();
                }
                // An empty m_tDate lets the next SETORDERS take the new date from its first order.
                this.m_tDate = string.Empty;
            }

            {
                DJEventContent ec = new DJEventContent();

                this.ProcessSAVE(ec.Head, FenroDex.GetDJEventItemMap(ec));
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientStockProcessor::ProcessCLEARING ({0})", tDate);
            Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);

        }

        /// <summary>
        /// Sends two messages to the data processor. The first is a SAVE carrying the settings as
        /// the DATA record. The second is one SAVES carrying one record per portfolio, keyed by
        /// account. head.Value becomes the Date of every record, and itemMap is not read.
        /// </summary>
        private void ProcessSAVE(DJEventHead head, Hashtable itemMap)
        {
            string fValue = head.Value;

            StringBuilder sb = new StringBuilder();

            this.GetRow(sb);

            ALNOLIXClientData djData = new ALNOLIXClientData();
            djData.AgentName = Agent.AgentName;
            djData.Date = fValue;
            djData.Type = "S";
            djData.Account = "DATA";
            djData.Data = sb.ToString();
            DJEventContent avdrData = new DJEventContent();
            avdrData.Head.EventName = "SAVE";
            avdrData.Obj = djData;
            Agent.Server.DataProcessor.SendMessage(avdrData);

            // With no portfolios, the SAVES message carries an empty list.
            List<ALNOLIXClientData> djDatas = new List<ALNOLIXClientData>();
            foreach (KeyValuePair<string, ALNOLIXPortfolioStock> kvp in m_portfolios)
            {
                var accounts = kvp.Key;
                var stock = kvp.Value;

                StringBuilder sba = new StringBuilder();
                stock.GetRow(sba);

                ALNOLIXClientData djDataA = new ALNOLIXClientData();
                djDataA.AgentName = Agent.AgentName;
                djDataA.Date = fValue;
                djDataA.Type = "S";
                // The dictionary key, including any "_subAccount" suffix, becomes Account, which
                // InitializeTask uses again as the map key.
                djDataA.Account = accounts;
                djDataA.Data = sba.ToString();
                djDatas.Add(djDataA);
            }

            DJEventContent avdrDatas = new DJEventContent();
            avdrDatas.Head.EventName = "SAVES";
            avdrDatas.Obj = djDatas;
            Agent.Server.DataProcessor.SendMessage(avdrDatas);

            {
                StringBuilder sba = new StringBuilder();
                sba.AppendFormat("ALNOLIXClientStockProcessor::ProcessSAVE OK (TDate:{0})", fValue);
                Agent.Server.LogInfoMessage(sba.ToString(), "all", 10, m_logPath);
            }
        }

        private void ProcessSETEXPENSEARGS(DJEventHead head, Hashtable itemMap)
        {
            // Stored exactly as given and persisted by the next save. SetConfigNode reads only a
            // Data element under this Config, so the value survives a restart only when Mesg is
            // itself a Data element.
            string fMesg = head.Mesg;

            m_expenseArgs = fMesg;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientStockProcessor::ProcessSETEXPENSEARGS ({0})", fMesg);
            Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);
        }

        public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            // Only logs the token carried in Value.
            int fKind = head.Kind;
            string fMesg = head.Mesg;
            string fValue = head.Value;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientStockProcessor::ProcessTIME OK (Token:{0})", fValue);
            this.Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);
        }


        public void GetMatchs(StringBuilder sb, string tradeId, string account)
        {
            // For a known account, appends the XML row of each match for tradeId to sb. An unknown
            // account appends nothing but is still logged. The log shows all of sb, including
            // anything the caller had already put in it.
            if (m_portfolios.ContainsKey(account))
            {
                ALNOLIXPortfolioStock portfolio = m_portfolios[account];
                List<ALNOLIXObjectStockMatch> matchs = portfolio.GetMatchs(tradeId);
                foreach (ALNOLIXObjectStockMatch match in matchs)
                {
                    match.GetRow(sb);
                }
            }
            StringBuilder sba = new StringBuilder();
            sba.AppendFormat("ALNOLIXClientPortfolioProcessor::GetMatchs xq_agent OK (account:{0})(data:{1})", account, sb);
            this.Agent.Server.LogInfoMessage(sba.ToString(), account, 10, m_logPath + "\\position");
        }

        public void GetStatements(StringBuilder sb, string tradeId, string account)
        {
            // For each statement, its offset statements are first rendered into a Sub block, which
            // is passed with sb to statement.GetRow. An empty offset list still produces
            // <Sub></Sub>. Unknown accounts append nothing and are still logged.
            if (m_portfolios.ContainsKey(account))
            {
                ALNOLIXPortfolioStock portfolio = m_portfolios[account];
                List<ALNOLIXObjectStockStatement> statements = portfolio.GetStatements(tradeId);
                foreach (ALNOLIXObjectStockStatement statement in statements)
                {
                    StringBuilder sba = new StringBuilder();
                    sba.Append("<Sub>");
                    List<ALNOLIXObjectStockOffsetStatement> offsets = portfolio.GetOffsetStatements(statement);
                    foreach (ALNOLIXObjectStockOffsetStatement offset in offsets)
                    {
                        offset.GetRow(sba);
                    }
                    sba.Append("</Sub>");
                    statement.GetRow(sb, sba);
                }
            }
            StringBuilder sbaa = new StringBuilder();
            sbaa.AppendFormat("ALNOLIXClientPortfolioProcessor::GetStatements xq_agent OK (account:{0})(data:{1})", account, sb);
            this.Agent.Server.LogInfoMessage(sbaa.ToString(), account, 10, m_logPath + "\\statement");

        }

        public void GetPositions(StringBuilder sb, int kind, string tradeId, string account)
        {
            // Same pattern as GetMatchs: kind and tradeId go to the portfolio's GetPositions, each
            // returned position writes its row into sb, and the call is logged under the account.
            if (m_portfolios.ContainsKey(account))
            {
                ALNOLIXPortfolioStock portfolio = m_portfolios[account];
                Dictionary<string, ALNOLIXObjectStockPosition> positions = portfolio.GetPositions(kind, tradeId);
                foreach (KeyValuePair<string, ALNOLIXObjectStockPosition> kvp in positions)
                {
                    ALNOLIXObjectStockPosition position = kvp.Value;
                    position.GetRow(sb);
                }
            }
            StringBuilder sba = new StringBuilder();
            sba.AppendFormat("ALNOLIXClientPortfolioProcessor::GetPositions xq_agent OK (account:{0})(kind:{1})(data:{2})", account, kind, sb);
            Agent.Server.LogInfoMessage(sba.ToString(), account, 10, m_logPath + "\\position");
        }

        private void ProcessSETORDERS(DJEventHead head, Hashtable itemMap)
        {
            // Reads the order rows in Mesg only to learn the trading date and which orders belong
            // to sub-accounts; no portfolio changes. Value only names the log. This event must be
            // handled before the fills of these orders arrive, because ProcessSETMATCH and
            // ProcessSETMATCHS look up sub-accounts in m_subAccounts when they split rows.
            string fMesg = head.Mesg;
            string fValue = head.Value;

            DJXmlConfig djConfig = new DJXmlConfig();
            djConfig.SetConfigStr(fMesg);
            if (djConfig.ConfNode != null)
            {
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("ALNOLIXClientPortfolioProcessor::ProcessSETORDERS OK \r\n");
                    // "//Row" selects Row elements at any depth of the parsed message.
                    XmlNodeList nodes = djConfig.ConfNode.SelectNodes("//Row");
                    foreach (XmlNode node in nodes)
                    {
                        ALNOLIXObjectStockOrder order = ALNOLIXObjectStockOrder.Create(node);

                        // Only the first order seen while m_tDate is empty sets it. Later orders,
                        // even with another TDate, leave it unchanged until CLEARING empties it.
                        m_tDate = string.IsNullOrEmpty(m_tDate) ? order.TDate.ToString() : m_tDate;

                        if (string.IsNullOrEmpty(order.SubAccount) == false)
                        {
                            // Example: TDate T, Aid "A1" and OrderNo "7" give the key "T_A1_7". A
                            // fill with the same three values later maps back to this sub-account.
                            string key = string.Format("{0}_{1}_{2}", order.TDate, order.Aid, order.OrderNo);
                            string value = order.SubAccount;
                            this.m_subAccounts[key] = value;

                            sb.AppendFormat("{0} , {1}\r\n", key, value);
                        }
                    }
                    // Only orders that carry a sub-account appear in this log.
                    Agent.Server.LogInfoMessage(sb.ToString(), "subAccount", 10, m_logPath);
                }
            }
            StringBuilder sba = new StringBuilder();
            sba.AppendFormat("ALNOLIXClientPortfolioProcessor::ProcessSETORDERS xq_agent OK (aid:{0})(tDate:{1})(data:{2})", fValue, m_tDate, fMesg);
            Agent.Server.LogInfoMessage(sba.ToString(), fValue, 10, m_logPath + "\\order");
        }

        private void ProcessSETPOSITIONS(DJEventHead head, Hashtable itemMap)
        {
            // Replaces the positions of the portfolio named by Value, which may be "account" or
            // "account_subAccount". When Value is empty or Mesg does not parse, the only effect is
            // the log line.
            string fMesg = head.Mesg;
            string fValue = head.Value;

            // For Value "A1_S2", "S2" is stamped on every position; for "A1" the stamp is empty.
            // Either way the portfolio key is the whole Value.
            string[] items = FenroDex.GetStringSplitArray(fValue, '_');
            string accounts = (items.Length > 0) ? items[0] : string.Empty;
            string subAccounts = (items.Length > 1) ? items[1] : string.Empty;

            DJXmlConfig djConfig = new DJXmlConfig();
            djConfig.SetConfigStr(fMesg);
            if ((string.IsNullOrEmpty(fValue) == false) && djConfig.ConfNode != null)
            {
                if (!m_portfolios.ContainsKey(fValue))
                {
                    m_portfolios[fValue] = new ALNOLIXPortfolioStock();
                    // A new portfolio receives the current expense settings before any data.
                    m_portfolios[fValue].SetExpenseArgs(m_expenseArgs);
                }
                ALNOLIXPortfolioStock portfolio = m_portfolios[fValue];

                List<ALNOLIXObjectStockPosition> nows = new List<ALNOLIXObjectStockPosition>();
                XmlNodeList nodes = djConfig.ConfNode.SelectNodes("//Row");
                foreach (XmlNode node in nodes)
                {
                    ALNOLIXObjectStockPosition position = ALNOLIXObjectStockPosition.Create(node);
                    // OrderType 0 gives DayTradeType 1; every other OrderType gives 2.
                    position.DayTradeType = (position.OrderType == 0) ? 1 : 2;
                    position.SubAccount = subAccounts;

                    nows.Add(position);
                }

                // The existing matches are read and sorted before Clear(1), then passed to
                // SetMatchs after the new positions are set, so they are applied again on top of
                // the new position snapshot.
                List<ALNOLIXObjectStockMatch> matchs = portfolio.GetMatchs(string.Empty);
                matchs.Sort();

                portfolio.Clear(1);

                portfolio.SetPositions(nows, 1);

                portfolio.SetMatchs(matchs);
            }
            StringBuilder sba = new StringBuilder();
            sba.AppendFormat("ALNOLIXClientPortfolioProcessor::ProcessSETPOSITIONS xq_agent OK (accounts:{0})(data:{1})", fValue, fMesg);
            Agent.Server.LogInfoMessage(sba.ToString(), fValue, 10, m_logPath + "\\position");
        }

        private void ProcessSETMATCH(DJEventHead head, Hashtable itemMap)
        {
            // Routes each fill row in Mesg to the portfolio named by Value. When the row's order
            // has a known sub-account, the row also goes to "Value_subAccount". Example: with
            // Value "A1", a row whose TDate_Aid_OrderNo key maps to "S2" goes into both "A1" and
            // "A1_S2", while a row with no entry goes only into "A1". Each group is then applied
            // by SetMatch.
            string fMesg = head.Mesg;
            string fValue = head.Value;

            DJXmlConfig djConfig = new DJXmlConfig();
            djConfig.SetConfigStr(fMesg);
            if (string.IsNullOrEmpty(fValue) == false && djConfig.ConfNode != null)
            {
                Dictionary<string, List<XmlNode>> matchsL = new Dictionary<string, List<XmlNode>>();

                //切分匹配
                XmlNodeList nodes = djConfig.ConfNode.SelectNodes("//Row");
                foreach (XmlNode node in nodes)
                {
                    string key = fValue;
                    if (!matchsL.ContainsKey(key))
                        matchsL[key] = new List<XmlNode>();
                    // The account's group receives a clone and the sub-account group receives the
                    // original node, so the two groups hold separate node objects.
                    matchsL[key].Add(node.Clone());

                    ALNOLIXObjectStockMatch match = ALNOLIXObjectStockMatch.Create(node);
                    string matchKey = string.Format("{0}_{1}_{2}", match.TDate, match.Aid, match.OrderNo);
                    // The key is built from the fill's own TDate, Aid and OrderNo, in the same
                    // format SETORDERS uses when it stores sub-accounts.
                    string subAccount = FenroDex.GetDataValue(m_subAccounts, matchKey, string.Empty);
                    if (!string.IsNullOrEmpty(subAccount))
                    {
                        string key2 = string.Format("{0}_{1}", fValue, subAccount);
                        if (!matchsL.ContainsKey(key2))
                            matchsL[key2] = new List<XmlNode>();
                        matchsL[key2].Add(node);
                    }
                }

                foreach (KeyValuePair<string, List<XmlNode>> kvp in matchsL)
                {
                    this.SetMatch(kvp.Value, kvp.Key);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientPortfolioProcessor::ProcessSETMATCH xq_agent OK (aid:{0})(data:{1})", fValue, fMesg);
            this.Agent.Server.LogInfoMessage(sb.ToString(), fValue, 10, m_logPath + "\\match");
        }

        private void SetMatch(List<XmlNode> nodes, string accounts)
        {
            // Applies one group of fill rows to the portfolio for accounts, creating the portfolio
            // if needed. The text after '_' is stamped as SubAccount on each match, or left empty
            // for a plain account.
            string[] items = FenroDex.GetStringSplitArray(accounts, '_');
            string accountId = (items.Length > 0) ? items[0] : string.Empty;
            string subAccount = (items.Length > 1) ? items[1] : string.Empty;

            if (m_portfolios.ContainsKey(accounts) == false)
            {
                m_portfolios[accounts] = new ALNOLIXPortfolioStock();
                m_portfolios[accounts].SetExpenseArgs(m_expenseArgs);
            }

            ALNOLIXPortfolioStock portfolio = m_portfolios[accounts];

            StringBuilder sba = new StringBuilder();

            List<ALNOLIXObjectStockMatch> matchs = new List<ALNOLIXObjectStockMatch>();
            foreach (XmlNode node in nodes)
            {
                sba.AppendFormat("{0}\r\n", node.OuterXml);

                ALNOLIXObjectStockMatch match = ALNOLIXObjectStockMatch.Create(node);
                match.SubAccount = subAccount;
                // Tick times are filled in before the list is sorted. The sorted matches are then
                // applied one at a time with SetMatch(match, 1).
                match.MatchTimTick = GetTimeTick(match.MatchDate, match.MatchTime);

                matchs.Add(match);
            }
            matchs.Sort();
            foreach (ALNOLIXObjectStockMatch match in matchs)
            {
                portfolio.SetMatch(match, 1);
            }

            StringBuilder sbaa = new StringBuilder();
            sbaa.AppendFormat("ALNOLIXClientPortfolioProcessor::SetMatch xq_agent OK (accounts:{0})(data:{1})", accounts, sba);
            this.Agent.Server.LogInfoMessage(sbaa.ToString(), accounts, 10, m_logPath + "\\match");
        }

        private void ProcessSETMATCHS(DJEventHead head, Hashtable itemMap)
        {
            // Splits rows exactly as ProcessSETMATCH does. The only difference is that SetMatchs
            // hands each group to the portfolio as one list.
            string fMesg = head.Mesg;
            string fValue = head.Value;

            DJXmlConfig djConfig = new DJXmlConfig();
            djConfig.SetConfigStr(fMesg);
            if (string.IsNullOrEmpty(fValue) == false && djConfig.ConfNode != null)
            {
                Dictionary<string, List<XmlNode>> matchsL = new Dictionary<string, List<XmlNode>>();

                //切分匹配
                XmlNodeList nodes = djConfig.ConfNode.SelectNodes("//Row");
                foreach (XmlNode node in nodes)
                {
                    string key = fValue;
                    if (!matchsL.ContainsKey(key))
                        matchsL[key] = new List<XmlNode>();
                    matchsL[key].Add(node.Clone());

                    ALNOLIXObjectStockMatch match = ALNOLIXObjectStockMatch.Create(node);
                    string matchKey = string.Format("{0}_{1}_{2}", match.TDate, match.Aid, match.OrderNo);
                    string subAccount = FenroDex.GetDataValue(m_subAccounts, matchKey, string.Empty);
                    if (!string.IsNullOrEmpty(subAccount))
                    {
                        string key2 = string.Format("{0}_{1}", fValue, subAccount);
                        if (!matchsL.ContainsKey(key2))
                            matchsL[key2] = new List<XmlNode>();
                        matchsL[key2].Add(node);
                    }
                }

                foreach (KeyValuePair<string, List<XmlNode>> kvp in matchsL)
                {
                    this.SetMatchs(kvp.Value, kvp.Key);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientPortfolioProcessor::ProcessSETMATCHS xq_agent OK (aid:{0})(data:{1})", fValue, fMesg);
            this.Agent.Server.LogInfoMessage(sb.ToString(), fValue, 10, m_logPath + "\\match");
        }

        private void SetMatchs(List<XmlNode> nodes, string accounts)
        {
            // Builds, stamps and sorts matches as SetMatch does, but passes the whole sorted list
            // to portfolio.SetMatchs in one call instead of applying each match separately.
            string[] items = FenroDex.GetStringSplitArray(accounts, '_');
            string accountId = (items.Length > 0) ? items[0] : string.Empty;
            string subAccount = (items.Length > 1) ? items[1] : string.Empty;

            if (m_portfolios.ContainsKey(accounts) == false)
            {
                m_portfolios[accounts] = new ALNOLIXPortfolioStock();
                m_portfolios[accounts].SetExpenseArgs(m_expenseArgs);
            }

            ALNOLIXPortfolioStock portfolio = m_portfolios[accounts];

            StringBuilder sba = new StringBuilder();

            List<ALNOLIXObjectStockMatch> matchs = new List<ALNOLIXObjectStockMatch>();
            foreach (XmlNode node in nodes)
            {
                sba.AppendFormat("{0}\r\n", node.OuterXml);
                ALNOLIXObjectStockMatch match = ALNOLIXObjectStockMatch.Create(node);
                match.SubAccount = subAccount;
                match.MatchTimTick = GetTimeTick(match.MatchDate, match.MatchTime);
                matchs.Add(match);
            }
            matchs.Sort();
            portfolio.SetMatchs(matchs);

            StringBuilder sbaa = new StringBuilder();
            sbaa.AppendFormat("ALNOLIXClientPortfolioProcessor::SetMatchs xq_agent OK (accounts:{0})(data:{1})", accounts, sba);
            this.Agent.Server.LogInfoMessage(sbaa.ToString(), accounts, 10, m_logPath + "\\match");
        }

        private long GetTimeTick(string date, string time)
        {
            // Combines a date string with a time string in HHmmssfff form into DateTime ticks,
            // counted in 100 ns units. Example: "93015250" is padded to "093015250", giving
            // 09:30:15.250 on that date. Non-digit text makes Convert.ToInt32 throw
            // FormatException. An hour, minute or second out of range makes the DateTime
            // constructor throw ArgumentOutOfRangeException.
            DateTime tDate = new DateTime();
            DJDateInfo.ConvertDate(date, out tDate);
            // Padding restores a leading zero that was dropped for hours below 10. A string that
            // already has nine or more characters is left as it is, and only its first nine
            // characters are read.
            time = time.PadLeft(9, '0');
            int hour = Convert.ToInt32(time.Substring(0, 2));
            int min = Convert.ToInt32(time.Substring(2, 2));
            int sec = Convert.ToInt32(time.Substring(4, 2));
            int ms = Convert.ToInt32(time.Substring(6, 3));

            DateTime dateTime = new DateTime(tDate.Year, tDate.Month, tDate.Day, hour, min, sec, ms);
            return dateTime.Ticks;
        }

    }
}
