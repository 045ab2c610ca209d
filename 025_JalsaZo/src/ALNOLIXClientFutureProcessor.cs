/*
 * Keeps one agent's futures portfolios in memory and saves them. InitializeTask reads the agent's
 * DATA record back into the settings: trading date, expense arguments and the order-to-sub-account
 * map. It then rebuilds one ALNOLIXPortfolioFuture for every other saved account record. After
 * that, events arrive through ProcessEvent. SETORDERS fills the sub-account map, which SETMATCH
 * and SETMATCHS use to post a trade to the plain account and, when its order has a sub-account,
 * also to the 'account_sub' portfolio. SETPOSITIONS resets positions. CLEARING, SAVE and the
 * one-minute timer write everything back through Agent.Server.DataProcessor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Xml;
using ZentaVio;

namespace JalsaZo
{
    /// <summary>
    /// Is both an event agenda processor and an observer; as an observer it accepts every
    /// notification, because Filter returns true, and passes it to its own event handling.
    /// </summary>
    public class ALNOLIXClientFutureProcessor : DJEventAgendaProcessor, IDJObserver
    {
        /// <summary>
        /// Must be set before InitializeTask. Its AgentName builds the log path and the key of
        /// every saved record, and its Server supplies the data processor and the logger.
        /// </summary>
        public ALNOLIXClientAgent Agent { get; set; }
        public string ObserverName { get; set; }
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }
        /// <summary>
        /// Wraps only the head in a new content and passes it to this processor's own SendMessage,
        /// the same way TimeElapsed posts SAVE; itemMap is not carried over.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = new DJEventContent();
            content.Head = head;
            SendMessage(content);
        }

        /// <summary>
        /// Set by InitializeTask to agent\&lt;AgentName&gt;\future; the Get* and SET* handlers log
        /// into the position, statement, order and match subfolders below it.
        /// </summary>
        private string m_logPath = string.Empty;

        #region 配置

        /// <summary>
        /// Trading date of the current session. It is restored from the DATA record, otherwise
        /// taken from the first order of a SETORDERS while empty, and emptied again by CLEARING.
        /// </summary>
        private string m_tDate = string.Empty;
        /// <summary>
        /// Expense settings kept as raw XML. They are given to a portfolio only when SETPOSITIONS,
        /// SetMatch or SetMatchs create it, so changing this value leaves existing portfolios
        /// untouched.
        /// </summary>
        private string m_expenseArgs = string.Empty;
        /// <summary>
        /// Keyed by the account string as received, either a plain account or 'account_sub'.
        /// ProcessSAVE stores each key as its own record, with the key as the record's Account.
        /// </summary>
        private Dictionary<string, ALNOLIXPortfolioFuture> m_portfolios = new Dictionary<string, ALNOLIXPortfolioFuture>();
        /// <summary>
        /// Maps an order key '{TDate}_{Aid}_{OrderNo}' to its sub-account. It is filled by
        /// SETORDERS and by the DATA record, and read when matches are grouped by portfolio.
        /// </summary>
        private Dictionary<string, string> m_subAccounts = new Dictionary<string, string>();
        /// <summary>
        /// Reads the layout that GetRow writes, so the ids tDate, expnseArgs and subAccount must be
        /// spelled the same in both. expnseArgs is kept as the OuterXml of its whole Data element,
        /// which GetRow puts back inside the Config as it is; a missing Data element gives an empty
        /// string. Sub-account rows are merged into the current map, and a repeated id keeps its
        /// last value.
        /// </summary>
        public void SetConfigNode(XmlNode node)
        {
            string id = "tDate";
            XmlNode row = node.SelectSingleNode(string.Format("Config[@id='{0}']/Data/Row", id));
            m_tDate = FenroDex.GetDataValue(row, "value");
            id = "expnseArgs";
            XmlNode data = node.SelectSingleNode(string.Format("Config[@id='{0}']/Data", id));
            m_expenseArgs = data != null ? data.OuterXml : string.Empty;
            id = "subAccount";
            XmlNodeList subAccountRows = node.SelectNodes(string.Format("Config[@id='{0}']/Data/Row", id));
            for (int i = 0; i < subAccountRows.Count; i++)
            {
                string key = FenroDex.GetDataValue(subAccountRows[i], "id");
                string value = FenroDex.GetDataValue(subAccountRows[i], "value");
                m_subAccounts[key] = value;
            }
        }
        /// <summary>
        /// Writes the settings as one Configs element with three Config children, in the shape
        /// SetConfigNode reads; sub-account rows follow the dictionary's enumeration order.
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Configs>");
            sb.AppendFormat("<Config id='{0}' >", "expnseArgs");
            sb.AppendFormat("{0}", m_expenseArgs);
            sb.AppendFormat("</Config>");
            sb.AppendFormat("<Config id='{0}' >", "tDate");
            sb.AppendFormat("<Data>");
            sb.AppendFormat("<Row value='{0}' />", m_tDate);
            sb.AppendFormat("</Data>");
            sb.AppendFormat("</Config>");
            sb.AppendFormat("<Config id='{0}' >", "subAccount");
            sb.AppendFormat("<Data>");
            foreach (KeyValuePair<string, string> subAccount in m_subAccounts)
            {
                sb.AppendFormat("<Row id='{0}' value='{1}' />", subAccount.Key, subAccount.Value);
            }
            sb.AppendFormat("</Data>");
            sb.AppendFormat("</Config>");
            sb.Append("</Configs>");
        }

        #endregion

        /// <summary>
        /// Save interval in milliseconds: 60,000, which is one minute.
        /// </summary>
        private int m_timeElapsed = 1000 * 60;
        public override int InitializeTask()
        {
            int rc = 0;
            int isSuccess = 1;
            XmlNode timeNode = null;
            XmlNode conNode = this.Config.ConfNode;
            m_logPath = string.Format("agent\\{0}\\future", Agent.AgentName);

            #region 设定时间处理
            // Each Times/Time node is registered with the shared DJTimerService, with this
            // processor as the listener.
            XmlNodeList times = conNode.SelectNodes("Times/Time");
            for (int i = 0; i < times.Count; i++)
            {
                timeNode = times[i];
                DJTimerService ts = DJSingleton<DJTimerService>.Instance();
                ts.AddTimeListen(timeNode, this);
            }
            TimerCallback timeCB = new TimerCallback(TimeElapsed);
            // A due time of -1 (Timeout.Infinite) creates the timer stopped, and StartTask starts
            // it, so no periodic SAVE is posted before the task runs.
            m_time = new System.Threading.Timer(timeCB, this, -1, m_timeElapsed);
            #endregion

            #region 读取配置
            // Loads the agent's settings record (Type F, Account DATA) and applies it only when
            // its text parses into a config node; otherwise the settings keep their empty
            // defaults.
            ALNOLIXClientData data = new ALNOLIXClientData();
            data.AgentName = Agent.AgentName;
            data.Type = "F";
            data.Account = "DATA";
            Agent.Server.DataProcessor.GetDataFromFile(data);
            DJXmlConfig dataConfig = new DJXmlConfig();
            dataConfig.SetConfigStr(data.Data);
            if (dataConfig.ConfNode != null)
            {
                SetConfigNode(dataConfig.ConfNode);
            }
            #endregion

            #region 重建仓位
            // Rebuilds every saved Type F portfolio of this agent, keyed by the record's Account,
            // so an 'account_sub' record comes back as its own portfolio.
            ALNOLIXClientData pdata = new ALNOLIXClientData();
            pdata.AgentName = Agent.AgentName;
            pdata.Type = "F";
            List<ALNOLIXClientData> pdatas = Agent.Server.DataProcessor.GetDataFromFiles(pdata);
            foreach (ALNOLIXClientData pd in pdatas)
            {
                if (pd.Account == "DATA")
                {
                    continue;
                }
                DJXmlConfig pConfig = new DJXmlConfig();
                pConfig.SetConfigStr(pd.Data);
                if (pConfig.ConfNode != null)
                {
                    ALNOLIXPortfolioFuture portfolio = new ALNOLIXPortfolioFuture();
                    portfolio.SetConfigNode(pConfig.ConfNode);
                    // This lookup also returns the "DATA" record, which is skipped above so it is
                    // never stored as a portfolio.
                    m_portfolios[pd.Account] = portfolio;
                }
            }
            #endregion
            if (isSuccess == 1)
            {
                rc = base.InitializeTask();
            }
            return rc;
        }
        private System.Threading.Timer m_time;
        /// <summary>
        /// Runs on a thread-pool thread every minute. It only posts a SAVE event whose head Value
        /// is empty, so the save itself runs inside ProcessEvent and its records carry an empty
        /// Date.
        /// </summary>
        public void TimeElapsed(object obj)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "SAVE";
            SendMessage(content);
        }
        /// <summary>
        /// Fires the save timer at once (due time 0) and then every m_timeElapsed milliseconds,
        /// before the base task is started.
        /// </summary>
        public override int StartTask(int threads)
        {
            if (m_time != null)
            {
                m_time.Change(0, m_timeElapsed);
            }
            return base.StartTask(threads);
        }
        /// <summary>
        /// Stops the timer's schedule and disposes it before the base finishes, so the timer posts
        /// no new SAVE while the task shuts down.
        /// </summary>
        public override int FinishTask()
        {
            if (m_time != null)
            {
                m_time.Change(-1, m_timeElapsed);
                m_time.Dispose();
            }
            return base.FinishTask();
        }
        /// <summary>
        /// Start(0) here and Stop(0) in ProcessEventAfter bracket the handling of each event on
        /// measure slot 0; both return 1.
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
        /// Opens the element, lets GetOtherMonitorInfo and then the base append, and closes it.
        /// Whatever they append lands inside the opening tag before ' &gt;', so an override of
        /// GetOtherMonitorInfo must write attributes only.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<ALNOLIXClientFutureProcessor ");
            GetOtherMonitorInfo(mesg, type);
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            mesg.AppendFormat("</ALNOLIXClientFutureProcessor>");
            return 1;
        }
        public virtual void GetOtherMonitorInfo(StringBuilder mesg, int type)
        {

        }
        /// <summary>
        /// Dispatches on the event name; any name not listed falls through and is ignored.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            string eName = head.EventName;
            switch (eName)
            {
                case "CLEAN":
                    {
                        ProcessCLEAN(head, itemMap);
                    }
                    break;
                case "CLEARING":
                    {
                        ProcessCLEARING(head, itemMap);
                    }
                    break;
                case "SAVE":
                    {
                        ProcessSAVE(head, itemMap);
                    }
                    break;
                case "SETEXPENSEARGS":
                    {
                        ProcessSETEXPENSEARGS(head, itemMap);
                    }
                    break;
                case "SETORDERS":
                    {
                        ProcessSETORDERS(head, itemMap);
                    }
                    break;
                case "SETPOSITIONS":
                    {
                        ProcessSETPOSITIONS(head, itemMap);
                    }
                    break;
                case "SETMATCH":
                    {
                        ProcessSETMATCH(head, itemMap);
                    }
                    break;
                case "SETMATCHS":
                    {
                        ProcessSETMATCHS(head, itemMap);
                    }
                    break;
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
        /// Only logs the date in head.Value; no state changes.
        /// </summary>
        private void ProcessCLEAN(DJEventHead head, Hashtable itemMap)
        {
            string clearingDate = head.Value;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientFutureProcessor::ProcessCLEAN OK ({0})", clearingDate);
            Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);
        }
        /// <summary>
        /// With a trading date set, it first saves all records stamped with that date, then runs
        /// Clearing on every portfolio and empties m_tDate. In every case it then saves again with
        /// an empty date, so the latest records hold the state after clearing. Example: with
        /// m_tDate = T, the records are saved as T, cleared, and saved with no date; with m_tDate
        /// empty, only the second save runs.
        /// </summary>
        private void ProcessCLEARING(DJEventHead head, Hashtable itemMap)
        {
            string tDate = m_tDate;
            if (!string.IsNullOrEmpty(tDate))
            {
                DJEventContent saveContent = new DJEventContent();
                saveContent.Head.Value = tDate;
                this.ProcessSAVE(saveContent.Head, FenroDex.GetDJEventItemMap(saveContent));
                foreach (KeyValuePair<string, ALNOLIXPortfolioFuture> portfolio in m_portfolios)
                {
                    ALNOLIXPortfolioFuture p = portfolio.Value;
                    p.Clearing();
                }
                // Emptied so that the next SETORDERS takes the new trading date from its first
                // order.
                m_tDate = string.Empty;
            }
            DJEventContent content = new DJEventContent();
            this.ProcessSAVE(content.Head, FenroDex.GetDJEventItemMap(content));
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientFutureProcessor::ProcessCLEARING ({0})", tDate);
            Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);
        }
        /// <summary>
        /// Sends two messages to the data processor, both stamped with head.Value as Date. The
        /// first is a SAVE carrying the settings record (Account DATA); the second is a SAVES
        /// carrying a list with one record per portfolio. With no portfolios, the SAVES list is
        /// empty but is still sent.
        /// </summary>
        private void ProcessSAVE(DJEventHead head, Hashtable itemMap)
        {
            string tDate = head.Value;
            //配置
            {
                StringBuilder sb = new StringBuilder();
                GetRow(sb);
                ALNOLIXClientData data = new ALNOLIXClientData();
                data.AgentName = Agent.AgentName;
                data.Date = tDate;
                data.Type = "F";
                data.Account = "DATA";
                data.Data = sb.ToString();
                DJEventContent saveContent = new DJEventContent();
                saveContent.Head.EventName = "SAVE";
                saveContent.Obj = data;
                Agent.Server.DataProcessor.SendMessage(saveContent);
            }
            //投资组合
            {
                List<ALNOLIXClientData> datas = new List<ALNOLIXClientData>();
                foreach (KeyValuePair<string, ALNOLIXPortfolioFuture> portfolio in m_portfolios)
                {
                    string account = portfolio.Key;
                    ALNOLIXPortfolioFuture p = portfolio.Value;
                    StringBuilder sb = new StringBuilder();
                    p.GetRow(sb);
                    ALNOLIXClientData data = new ALNOLIXClientData();
                    data.AgentName = Agent.AgentName;
                    data.Date = tDate;
                    data.Type = "F";
                    data.Account = account;
                    data.Data = sb.ToString();
                    datas.Add(data);
                }
                DJEventContent saveContent = new DJEventContent();
                saveContent.Head.EventName = "SAVES";
                saveContent.Obj = datas;
                Agent.Server.DataProcessor.SendMessage(saveContent);
            }
            StringBuilder messageSb = new StringBuilder();
            messageSb.AppendFormat("ALNOLIXClientFutureProcessor::ProcessSAVE OK (TDate:{0})", tDate);
            Agent.Server.LogInfoMessage(messageSb.ToString(), "all", 10, m_logPath);
        }
        /// <summary>
        /// Replaces the expense arguments with head.Mesg; only portfolios created after this
        /// receive them, and the next save stores the new value in the DATA record.
        /// </summary>
        private void ProcessSETEXPENSEARGS(DJEventHead head, Hashtable itemMap)
        {
            string args = head.Mesg;
            m_expenseArgs = args;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientFutureProcessor::ProcessSETEXPENSEARGS ({0})", args);
            Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);
        }
        /// <summary>
        /// Only logs the timer token from head.Value.
        /// </summary>
        public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            int kind = head.Kind;
            string mesg = head.Mesg;
            string timeToken = head.Value;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientFutureProcessor::ProcessTIME OK (Token:{0})", timeToken);

            Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);
        }
        /// <summary>
        /// Appends the match rows of the portfolio keyed by account (plain or 'account_sub') to the
        /// caller's builder; an unknown account appends nothing. The log line embeds the whole
        /// builder, including any text the caller wrote before.
        /// </summary>
        public void GetMatchs(StringBuilder sb, string tradeId, string account)
        {
            if (m_portfolios.ContainsKey(account))
            {
                ALNOLIXPortfolioFuture p = m_portfolios[account];
                List<ALNOLIXObjectFutureMatch> ms = p.GetMatchs(tradeId);
                foreach (ALNOLIXObjectFutureMatch m in ms)
                {
                    m.GetRow(sb);
                }
            }
            StringBuilder sb2 = new StringBuilder();
            sb2.AppendFormat("ALNOLIXClientPortfolioProcessor::GetMatchs xq_agent OK (account:{0})(data:{1})", account, sb);
            Agent.Server.LogInfoMessage(sb2.ToString(), account, 10, m_logPath + "\\position");
        }
        /// <summary>
        /// Each statement's offset statements are first written into a separate Sub block, which is
        /// then handed to that statement's own GetRow together with sb.
        /// </summary>
        public void GetStatements(StringBuilder sb, string tradeId, string account)
        {
            if (m_portfolios.ContainsKey(account))
            {
                ALNOLIXPortfolioFuture p = m_portfolios[account];
                List<ALNOLIXObjectFutureStatement> ss = p.GetStatements(tradeId);
                foreach (ALNOLIXObjectFutureStatement s in ss)
                {
                    StringBuilder sub = new StringBuilder();
                    sub.Append("<Sub>");
                    List<ALNOLIXObjectFutureOffsetStatement> oss = p.GetOffsetStatements(s);
                    foreach (ALNOLIXObjectFutureOffsetStatement os in oss)
                    {
                        os.GetRow(sub);
                    }
                    sub.Append("</Sub>");
                    s.GetRow(sb, sub);
                }
            }
            StringBuilder sb2 = new StringBuilder();
            sb2.AppendFormat("ALNOLIXClientPortfolioProcessor::GetStatements xq_agent OK (account:{0})(data:{1})", account, sb);
            Agent.Server.LogInfoMessage(sb2.ToString(), account, 10, m_logPath + "\\statement");
        }
        /// <summary>
        /// Works like GetMatchs, but writes the rows of the positions dictionary returned for kind
        /// and tradeId, in the dictionary's enumeration order.
        /// </summary>
        public void GetPositions(StringBuilder sb, int kind, string tradeId, string account)
        {
            if (m_portfolios.ContainsKey(account))
            {
                ALNOLIXPortfolioFuture p = m_portfolios[account];
                Dictionary<string, ALNOLIXObjectFuturePosition> ps = p.GetPositions(kind, tradeId);
                foreach (KeyValuePair<string, ALNOLIXObjectFuturePosition> position in ps)
                {
                    ALNOLIXObjectFuturePosition pt = position.Value;
                    pt.GetRow(sb);
                }
            }
            StringBuilder sb2 = new StringBuilder();
            sb2.AppendFormat("ALNOLIXClientPortfolioProcessor::GetPositions xq_agent OK (account:{0})(kind:{1})(data:{2})", account, kind, sb);
            Agent.Server.LogInfoMessage(sb2.ToString(), account, 10, m_logPath + "\\position");
        }
        /// <summary>
        /// head.Mesg holds the order XML and head.Value the aid. Every Row anywhere in the document
        /// becomes an order, and the first order fills m_tDate if it is empty. Each order with a
        /// sub-account records its order key, so a later match of that order can be routed.
        /// Example: TDate T, Aid A1, OrderNo 7 and SubAccount S give the key 'T_A1_7', which maps
        /// to S. Orders without a sub-account leave the map unchanged.
        /// </summary>
        private void ProcessSETORDERS(DJEventHead head, Hashtable itemMap)
        {
            string data = head.Mesg;
            string aid = head.Value;
            DJXmlConfig config = new DJXmlConfig();
            config.SetConfigStr(data);
            if (config.ConfNode != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("ALNOLIXClientPortfolioProcessor::ProcessSETORDERS OK \r\n");
                XmlNodeList nodes = config.ConfNode.SelectNodes("//Row");
                foreach (XmlNode node in nodes)
                {
                    ALNOLIXObjectFutureOrder order = ALNOLIXObjectFutureOrder.Create(node);
                    m_tDate = string.IsNullOrEmpty(m_tDate) ? order.TDate.ToString() : m_tDate;
                    if (!string.IsNullOrEmpty(order.SubAccount))
                    {
                        string key = string.Format("{0}_{1}_{2}", order.TDate, order.Aid, order.OrderNo);
                        string value = order.SubAccount;
                        m_subAccounts[key] = value;
                        sb.AppendFormat("{0} , {1}\r\n", key, value);
                    }
                }
                // This sub-account log is written only when the order XML parsed.
                Agent.Server.LogInfoMessage(sb.ToString(), "subAccount", 10, m_logPath);
            }
            StringBuilder sb2 = new StringBuilder();
            sb2.AppendFormat("ALNOLIXClientPortfolioProcessor::ProcessSETORDERS xq_agent OK (aid:{0})(tDate:{1})(data:{2})", aid, m_tDate, data);
            Agent.Server.LogInfoMessage(sb2.ToString(), aid, 10, m_logPath + "\\order");
        }
        /// <summary>
        /// head.Value is 'account' or 'account_sub'. The whole string keys the portfolio, and the
        /// part after '_' is stamped on each new position. The portfolio's current matches are
        /// taken before Clear(1) and handed back to SetMatchs after the new positions are set, so
        /// this order of calls keeps the matches already received across the reset.
        /// </summary>
        private void ProcessSETPOSITIONS(DJEventHead head, Hashtable itemMap)
        {
            string data = head.Mesg;
            string accounts = head.Value;
            string[] accountss = FenroDex.GetStringSplitArray(accounts, '_');
            string account = accountss.Length > 0 ? accountss[0] : string.Empty;
            string subAccount = accountss.Length > 1 ? accountss[1] : string.Empty;
            DJXmlConfig config = new DJXmlConfig();
            config.SetConfigStr(data);
            if (!string.IsNullOrEmpty(accounts) && config.ConfNode != null)
            {
                // A portfolio seen for the first time is created here with the current expense
                // arguments.
                if (!m_portfolios.ContainsKey(accounts))
                {
                    m_portfolios[accounts] = new ALNOLIXPortfolioFuture();
                    m_portfolios[accounts].SetExpenseArgs(m_expenseArgs);
                }
                ALNOLIXPortfolioFuture portfolio = m_portfolios[accounts];
                List<ALNOLIXObjectFuturePosition> positions = new List<ALNOLIXObjectFuturePosition>();
                XmlNodeList nodes = config.ConfNode.SelectNodes("//Row");
                foreach (XmlNode node in nodes)
                {
                    ALNOLIXObjectFuturePosition position = ALNOLIXObjectFuturePosition.Create(node);
                    position.SubAccount = subAccount;
                    positions.Add(position);
                }
                List<ALNOLIXObjectFutureMatch> matchs = portfolio.GetMatchs(string.Empty);
                // Sorted by the match type's own ordering before being handed back, as SetMatch
                // and SetMatchs also do.
                matchs.Sort();
                portfolio.Clear(1);
                portfolio.SetPositions(positions, 1);
                portfolio.SetMatchs(matchs);
            }
            StringBuilder sb2 = new StringBuilder();
            sb2.AppendFormat("ALNOLIXClientPortfolioProcessor::ProcessSETPOSITIONS xq_agent OK (accounts:{0})(data:{1})", accounts, data);
            Agent.Server.LogInfoMessage(sb2.ToString(), accounts, 10, m_logPath + "\\position");
        }
        /// <summary>
        /// Groups the Row elements by target portfolio. Every row goes to the plain head.Value
        /// account, and a row whose order has a recorded sub-account also goes to 'account_sub'.
        /// Example: head.Value A, with the row's order key mapped to S, sends the row to portfolios
        /// A and A_S; without a mapping it goes only to A.
        /// </summary>
        private void ProcessSETMATCH(DJEventHead head, Hashtable itemMap)
        {
            string data = head.Mesg;
            string accounts = head.Value;
            DJXmlConfig config = new DJXmlConfig();
            config.SetConfigStr(data);
            if (!string.IsNullOrEmpty(accounts) && config.ConfNode != null)
            {
                Dictionary<string, List<XmlNode>> dics = new Dictionary<string, List<XmlNode>>();
                XmlNodeList nodes = config.ConfNode.SelectNodes("//Row");
                foreach (XmlNode node in nodes)
                {
                    {
                        string orderAccounts = accounts;
                        if (!dics.ContainsKey(orderAccounts))
                        {
                            dics[orderAccounts] = new List<XmlNode>();
                        }
                        // The plain-account list gets a clone, so the two groups never share one
                        // node object.
                        dics[orderAccounts].Add(node.Clone());
                    }
                    {
                        ALNOLIXObjectFutureMatch match = ALNOLIXObjectFutureMatch.Create(node);
                        //运算也要考虑子账户
                        string orderKey = string.Format("{0}_{1}_{2}", match.TDate, match.Aid, match.OrderNo);
                        string subAccount = FenroDex.GetDataValue(m_subAccounts, orderKey);
                        if (!string.IsNullOrEmpty(subAccount))
                        {
                            string orderAccounts = string.Format("{0}_{1}", accounts, subAccount);
                            if (!dics.ContainsKey(orderAccounts))
                            {
                                dics[orderAccounts] = new List<XmlNode>();
                            }
                            dics[orderAccounts].Add(node);
                        }
                    }
                }
                // Each group is applied through SetMatch, which creates its portfolio if needed.
                foreach (KeyValuePair<string, List<XmlNode>> ms in dics)
                {
                    SetMatch(ms.Value, ms.Key);
                }
            }
            StringBuilder sb2 = new StringBuilder();
            sb2.AppendFormat("ALNOLIXClientPortfolioProcessor::ProcessSETMATCH xq_agent OK (aid:{0})(data:{1})", accounts, data);
            Agent.Server.LogInfoMessage(sb2.ToString(), accounts, 10, m_logPath + "\\match");
        }
        /// <summary>
        /// Takes the sub-account from the part of the key after '_' and stamps it on every match.
        /// It converts each node into a match with its time tick, sorts the matches and hands them
        /// to portfolio.SetMatch one at a time; the node XML is gathered only for the log.
        /// </summary>
        private void SetMatch(List<XmlNode> nodes, string accounts)
        {
            string[] accountss = FenroDex.GetStringSplitArray(accounts, '_');
            string account = accountss.Length > 0 ? accountss[0] : string.Empty;
            string subAccount = accountss.Length > 1 ? accountss[1] : string.Empty;
            if (!m_portfolios.ContainsKey(accounts))
            {
                m_portfolios[accounts] = new ALNOLIXPortfolioFuture();
                m_portfolios[accounts].SetExpenseArgs(m_expenseArgs);
            }
            ALNOLIXPortfolioFuture portfolio = m_portfolios[accounts];
            StringBuilder data = new StringBuilder();
            List<ALNOLIXObjectFutureMatch> matchs = new List<ALNOLIXObjectFutureMatch>();
            foreach (XmlNode node in nodes)
            {
                data.AppendFormat("{0}\r\n", node.OuterXml);
                {
                    ALNOLIXObjectFutureMatch match = ALNOLIXObjectFutureMatch.Create(node);
                    match.SubAccount = subAccount;
                    match.MatchTimTick = GetTimeTick(match.MatchDate, match.MatchTime);
                    matchs.Add(match);
                }
            }
            //使用排序便于计算，不然都需要在portfolio.SetMatch中进行排序处理
            matchs.Sort();
            foreach (ALNOLIXObjectFutureMatch match in matchs)
            {
                portfolio.SetMatch(match);
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientPortfolioProcessor::SetMatch xq_agent OK (accounts:{0})(data:{1})", accounts, data);
            Agent.Server.LogInfoMessage(sb.ToString(), accounts, 10, m_logPath + "\\match");
        }


        /// <summary>
        /// Uses the same grouping as ProcessSETMATCH, but each group goes to SetMatchs, which
        /// passes the whole list in one call.
        /// </summary>
        private void ProcessSETMATCHS(DJEventHead head, Hashtable itemMap)
        {
            string data = head.Mesg;
            string accounts = head.Value;
            DJXmlConfig config = new DJXmlConfig();
            config.SetConfigStr(data);
            if (!string.IsNullOrEmpty(accounts) && config.ConfNode != null)
            {
                Dictionary<string, List<XmlNode>> dics = new Dictionary<string, List<XmlNode>>();
                XmlNodeList nodes = config.ConfNode.SelectNodes("//Row");
                foreach (XmlNode node in nodes)
                {
                    {
                        string orderAccounts = accounts;
                        if (!dics.ContainsKey(orderAccounts))
                        {
                            dics[orderAccounts] = new List<XmlNode>();
                        }
                        dics[orderAccounts].Add(node.Clone());
                    }
                    {
                        ALNOLIXObjectFutureMatch match = ALNOLIXObjectFutureMatch.Create(node);
                        //运算也要考虑子账户
                        string orderKey = string.Format("{0}_{1}_{2}", match.TDate, match.Aid, match.OrderNo);
                        string subAccount = FenroDex.GetDataValue(m_subAccounts, orderKey);
                        if (!string.IsNullOrEmpty(subAccount))
                        {
                            string orderAccounts = string.Format("{0}_{1}", accounts, subAccount);
                            if (!dics.ContainsKey(orderAccounts))
                            {
                                dics[orderAccounts] = new List<XmlNode>();
                            }
                            dics[orderAccounts].Add(node);
                        }
                    }
                }
                foreach (KeyValuePair<string, List<XmlNode>> ms in dics)
                {
                    SetMatchs(ms.Value, ms.Key);
                }
            }
            StringBuilder sb2 = new StringBuilder();
            sb2.AppendFormat("ALNOLIXClientPortfolioProcessor::ProcessSETMATCHS xq_agent OK (aid:{0})(data:{1})", accounts, data);
            Agent.Server.LogInfoMessage(sb2.ToString(), accounts, 10, m_logPath + "\\match");
        }
        private void SetMatchs(List<XmlNode> nodes, string accounts)
        {
            string[] accountss = FenroDex.GetStringSplitArray(accounts, '_');
            string account = accountss.Length > 0 ? accountss[0] : string.Empty;
            string subAccount = accountss.Length > 1 ? accountss[1] : string.Empty;
            if (!m_portfolios.ContainsKey(accounts))
            {
                m_portfolios[accounts] = new ALNOLIXPortfolioFuture();
                m_portfolios[accounts].SetExpenseArgs(m_expenseArgs);
            }
            ALNOLIXPortfolioFuture portfolio = m_portfolios[accounts];
            StringBuilder data = new StringBuilder();
            List<ALNOLIXObjectFutureMatch> matchs = new List<ALNOLIXObjectFutureMatch>();
            foreach (XmlNode node in nodes)
            {
                data.AppendFormat("{0}\r\n", node.OuterXml);
                {
                    ALNOLIXObjectFutureMatch match = ALNOLIXObjectFutureMatch.Create(node);
                    match.SubAccount = subAccount;
                    match.MatchTimTick = GetTimeTick(match.MatchDate, match.MatchTime);
                    matchs.Add(match);
                }
            }
            matchs.Sort();
            // The whole sorted list goes to the portfolio in one call, whereas SetMatch loops over
            // portfolio.SetMatch.
            portfolio.SetMatchs(matchs);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientPortfolioProcessor::SetMatchs xq_agent OK (accounts:{0})(data:{1})", accounts, data);
            Agent.Server.LogInfoMessage(sb.ToString(), accounts, 10, m_logPath + "\\match");
        }
        /// <summary>
        /// Builds a DateTime from the date and a time written as HHmmssfff and returns its ticks
        /// (100-nanosecond units since the start of year 1), so matches can be ordered by a single
        /// number. Example: time 93015500 is padded to 093015500 and read as 09:30:15.500.
        /// </summary>
        private long GetTimeTick(string date, string time)
        {
            DateTime day = new DateTime();
            DJDateInfo.ConvertDate(date, out day);
            // Left padding restores the leading zero of morning hours. A string longer than 9
            // characters is not cut, and only its first 9 characters are read. Non-digits make
            // Convert.ToInt32 throw, and out-of-range parts make the DateTime constructor throw.
            time = time.PadLeft(9, '0');
            int hour = Convert.ToInt32(time.Substring(0, 2));
            int minute = Convert.ToInt32(time.Substring(2, 2));
            int second = Convert.ToInt32(time.Substring(4, 2));
            int millisecond = Convert.ToInt32(time.Substring(6, 3));
            DateTime t = new DateTime(day.Year, day.Month, day.Day, hour, minute, second, millisecond);
            return t.Ticks;
        }
    }
}
