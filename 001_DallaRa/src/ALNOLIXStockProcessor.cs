/*
 * Keeps per-account stock portfolios and a few shared settings, and updates them from queued
 * events. Order, position and match messages arrive as XML in an event head and are turned into
 * portfolio updates. Orders only record which sub-account each order number belongs to, and later
 * matches use that record to be applied both to the main account and to an
 * account-plus-sub-account portfolio. State is restored from stored records in InitializeTask,
 * written back by SAVE every minute once StartTask runs, and snapshotted under the trading date
 * before CLEARING resets the portfolios.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;

using ZentaVio;
using System.Linq;

namespace DallaRa
{
    /// <summary>
    /// Events reach it through Update or the timer, are queued with SendMessage, and are then
    /// handled one at a time in ProcessEvent. The public Get* query methods read m_portfolios
    /// directly rather than going through the queue.
    /// </summary>
    public class ALNOLIXStockProcessor : DJEventAgendaProcessor, IDJObserver
    {
        /// <summary>
        /// Log folder under the agent's name. It is empty until InitializeTask builds it.
        /// </summary>
        private string m_logPath = string.Empty;

        /// <summary>
        /// Save timer. It is created paused in InitializeTask, started by StartTask and stopped and
        /// disposed by FinishTask.
        /// </summary>
        private Timer m_time;

        /// <summary>
        /// Trading date. It is taken from the first order seen while it is empty, used as the
        /// record date for the pre-clearing snapshot, and emptied again by CLEARING.
        /// </summary>
        private string m_tDate = string.Empty;
        /// <summary>
        /// Raw XML handed to every portfolio created after it is set. It is written back as-is
        /// inside its Config element by GetRow, so it must itself be a Data element for
        /// SetConfigNode to find it again.
        /// </summary>
        private string m_expenseArgs = string.Empty;
        /// <summary>
        /// Keyed by the account string from the event head, either "aid" or "aid_sub". For example,
        /// key "A1_S2" holds sub-account S2 of A1.
        /// </summary>
        private Dictionary<string, ALNOLIXPortfolioStock> m_portfolios = new Dictionary<string, ALNOLIXPortfolioStock>();
        /// <summary>
        /// Maps "{TDate}_{Aid}_{OrderNo}" to a sub-account name. Entries are added by SETORDERS and
        /// by the saved config and are never removed here, so a later entry for the same key
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<string, string> m_subAccounts = new Dictionary<string, string>();
        
        /// <summary>
        /// 1000 * 60 * 1 = 60000 ms, so a SAVE is queued once a minute.
        /// </summary>
        private int m_timeElapsed = 1000 * 60 * 1;
        
        /// <summary>
        /// Must be set before InitializeTask, which reads AgentName and Server from it.
        /// </summary>
        public ALNOLIXAgent Agent { get; set; }

        #region IDJObserver
        public string ObserverName { get; set; }

        /// <summary>
        /// Accepts every event, so Update receives everything the observed source sends.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }

        /// <summary>
        /// Only the head is forwarded. The itemMap argument is dropped, so handlers can rely only
        /// on head fields such as EventName, Value and Mesg.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            // 构造事件
            DJEventContent evt = new DJEventContent();

            evt.Head = head;

            // 推送至后台线程
            this.SendMessage(evt);
        }
        #endregion

        /// <summary>
        /// Reads back the three Config sections that GetRow writes, so the ids here must match the
        /// ids written there. A missing tDate row gives an empty date, and a missing expnseArgs
        /// section gives empty args. Sub-account rows are merged into the existing map rather than
        /// replacing it.
        /// </summary>
        public void SetConfigNode(XmlNode node)
        {
            string path = "tDate";
            XmlNode tDateNode = node.SelectSingleNode(string.Format("Config[@id='{0}']/Data/Row", path));
            m_tDate = FenroDex.GetDataValue(tDateNode, "value", string.Empty);

            string path1 = "expnseArgs";
            XmlNode expnseArgsNode = node.SelectSingleNode(string.Format("Config[@id='{0}']/Data", path1));
            m_expenseArgs = expnseArgsNode != null ? expnseArgsNode.OuterXml : string.Empty;

            string path2 = "subAccount";
            XmlNodeList rowNodes = node.SelectNodes(string.Format("Config[@id='{0}']/Data/Row", path2));
            for (int i = 0; i < rowNodes.Count; i++)
            {
                string id = FenroDex.GetDataValue(rowNodes[i], "id", string.Empty);
                string value = FenroDex.GetDataValue(rowNodes[i], "value", string.Empty);
                m_subAccounts[id] = value;
            }
        }

        /// <summary>
        /// Writes the processor's own state in the layout SetConfigNode parses, wrapped in a
        /// Configs root. ProcessSAVE stores this text under account "DATA".
        /// </summary>
        public void GetRow(StringBuilder sb)
        {
            sb.Append("<Configs>");

            sb.AppendFormat("<Config id='{0}' >", "expnseArgs");
            sb.AppendFormat("{0}", this.m_expenseArgs);
            sb.AppendFormat("</Config>", new object[] { });

            sb.AppendFormat("<Config id='{0}' >", "tDate");
            sb.AppendFormat("<Data>", new object[] { });
            sb.AppendFormat("<Row value='{0}' />", this.m_tDate);
            sb.AppendFormat("</Data>", new object[] { });
            sb.AppendFormat("</Config>", new object[] { });

            sb.AppendFormat("<Config id='{0}' >", "subAccount");
            sb.AppendFormat("<Data>", new object[] { });
            foreach (var kvp in m_subAccounts)
            {
                sb.AppendFormat("<Row id='{0}' value='{1}' />", kvp.Key, kvp.Value);
            }
            sb.AppendFormat("</Data>", new object[] { });
            sb.AppendFormat("</Config>", new object[] { });
            sb.Append("</Configs>");
        }

        /// <summary>
        /// Returns base.InitializeTask()'s result, or -1 if that branch is skipped. Saved state is
        /// loaded before the base is initialised.
        /// </summary>
        public override int InitializeTask()
        {
            int rv = -1;
            int count = 1;

            // 添加Timer监听
            XmlNode xlNode = null;
            XmlNode node = base.Config.ConfNode;
            m_logPath = string.Format("agent\\{0}\\stock", Agent.AgentName);

            // Each Times/Time node registers this processor with the timer service. Those
            // callbacks arrive as TIME events through Update.
            XmlNodeList times = node.SelectNodes("Times/Time");
            for (int i = 0; i < times.Count; i++)
            {
                xlNode = times[i];
                DJSingleton<DJTimerService>.Instance().AddTimeListen(xlNode, this);
            }

            TimerCallback tcb = new TimerCallback(TimeElapsed);
            // The due time is Infinite, so the timer is built here but stays idle until StartTask
            // changes it.
            m_time = new Timer(tcb, this, Timeout.Infinite, m_timeElapsed);

            //获取历史数据
            ALNOLIXData dataObj = new ALNOLIXData();
            dataObj.AgentName = Agent.AgentName;
            dataObj.Type = "S";
            dataObj.Account = "DATA";
            // The record with account "DATA" holds the processor's own settings. It is loaded
            // first, so sub-account mappings and expense args are restored before any portfolio.
            Agent.Server.DataProcessor.GetDataFromFile(dataObj);
            DJXmlConfig xc = new DJXmlConfig();
            xc.SetConfigStr(dataObj.Data);
            if (xc.ConfNode != null)
            {
                SetConfigNode(xc.ConfNode);
            }

            ALNOLIXData portfolioObj = new ALNOLIXData();
            portfolioObj.AgentName = Agent.AgentName;
            portfolioObj.Type = "S";
            // Every stored "S" record except "DATA" is one portfolio, keyed by its account. An
            // account that was literally named "DATA" would therefore never be reloaded as a
            // portfolio.
            List<ALNOLIXData> objs = Agent.Server.DataProcessor.GetDataFromFiles(portfolioObj);
            foreach (ALNOLIXData obj in objs)
            {
                if (obj.Account != "DATA")
                {
                    DJXmlConfig portfolioConfig = new DJXmlConfig();
                    portfolioConfig.SetConfigStr(obj.Data);
                    if (portfolioConfig.ConfNode != null)
                    {
                        var portfolio = new ALNOLIXPortfolioStock();
                        portfolio.SetConfigNode(portfolioConfig.ConfNode);
                        m_portfolios[obj.Account] = portfolio;
                    }
                }
            }

            if (count == 1)
            {
                rv = base.InitializeTask();
            }

            return rv;
        }

        /// <summary>
        /// Runs on a timer thread. It touches no state itself and only queues a SAVE, so the save
        /// runs through the same event queue as every other update. The head's Value is not set
        /// here, so the saved record's Date is whatever DJEventHead defaults to.
        /// </summary>
        public void TimeElapsed(object obj)
        {
            DJEventContent evt = new DJEventContent();
            evt.Head.EventName = "SAVE";
            this.SendMessage(evt);
        }

        public override int StartTask(int threads)
        {
            if (m_time != null)
            {
                // A due time of 0 fires the first SAVE immediately, then once per period.
                m_time.Change(0, m_timeElapsed);
            }

            return base.StartTask(threads);
        }

        public override int FinishTask()
        {
            if (m_time != null)
            {
                // Stops further callbacks before disposing. m_time keeps its reference after
                // disposal.
                m_time.Change(Timeout.Infinite, m_timeElapsed);
                m_time.Dispose();
            }

            return base.FinishTask();
        }

        #region Measure
        /// <summary>
        /// Together with ProcessEventAfter, this brackets each handled event with Measure slot 0,
        /// so the measured time covers one ProcessEvent call.
        /// </summary>
        public override int ProcessEventBefore()
        {
            base.Measure.Start(0);
            return 1;
        }

        public override int ProcessEventAfter()
        {
            base.Measure.Stop(0);
            return 1;
        }

        /// <summary>
        /// The derived and base outputs are written before the closing " &gt;", so they end up
        /// inside the opening tag and must consist of attribute text only.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<ALNOLIXStockProcessor ", new object[] { });

            GetOtherMonitorInfo(mesg, type);

            base.GetMonitorInfo(mesg, type);

            mesg.AppendFormat(" >", new object[] { });
            mesg.AppendFormat("</ALNOLIXStockProcessor>", new object[] { });

            return 1;
        }

        public virtual void GetOtherMonitorInfo(StringBuilder mesg, int type)
        {
        }
        #endregion

        #region Process Event

        /// <summary>
        /// Event names not listed here are ignored without any log entry.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            switch (head.EventName)
            {
                case "CLEAN":
                    {
                        this.ProcessCLEAN(head, itemMap);
                        break;
                    }
                case "CLEARING":
                    {
                        this.ProcessCLEARING(head, itemMap);
                        break;
                    }
                case "SAVE":
                    {
                        this.ProcessSAVE(head, itemMap);
                        break;
                    }
                case "SETEXPENSEARGS":
                    {
                        this.ProcessSETEXPENSEARGS(head, itemMap);
                        break;
                    }
                case "SETORDERS":
                    {
                        this.ProcessSETORDERS(head, itemMap);
                        break;
                    }
                case "SETPOSITIONS":
                    {
                        this.ProcessSETPOSITIONS(head, itemMap);
                        break;
                    }
                case "SETMATCH":
                    {
                        this.ProcessSETMATCH(head, itemMap);
                        break;
                    }
                case "SETMATCHS":
                    {
                        this.ProcessSETMATCHS(head, itemMap);
                        break;
                    }
                case "TIME":
                    {
                        this.ProcessTIME(head, itemMap);
                        break;
                    }
                case "GETOBJECTINFO":
                    {
                        this.ProcessGETOBJECTINFO(head, itemMap);
                        break;
                    }
            }
        }

        /// <summary>
        /// Changes no state. It only logs the request id from the head.
        /// </summary>
        private void ProcessCLEAN(DJEventHead head, Hashtable itemMap)
        {
            string requestId = head.Value;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXStockProcessor::ProcessCLEAN OK ({0})", requestId);
            Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);
        }

        /// <summary>
        /// The dated save runs before Clearing, so the snapshot stored under the trading date holds
        /// the pre-clearing portfolios. ProcessSAVE turns everything into strings before returning,
        /// so the later Clearing calls cannot alter that snapshot.
        /// </summary>
        private void ProcessCLEARING(DJEventHead head, Hashtable itemMap)
        {
            // 保持之前统计数据
            string tDate = this.m_tDate;
            if (!string.IsNullOrEmpty(tDate))
            {
                DJEventContent evt = new DJEventContent();
                evt.Head.Value = tDate;
                this.ProcessSAVE(evt.Head, FenroDex.GetDJEventItemMap(evt));                

                foreach (var kvp in m_portfolios)
                {
                    kvp.Value.Clearing();
                }
                this.m_tDate = string.Empty;
            }
            {
                DJEventContent evt = new DJEventContent();
                this.ProcessSAVE(evt.Head, FenroDex.GetDJEventItemMap(evt));
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("ALNOLIXStockProcessor::ProcessCLEARING ({0})", tDate);
                Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);
            }
        }

        /// <summary>
        /// head.Value becomes the Date of every record written. One SAVE carries the processor's
        /// own state under account "DATA", and one SAVES carries a list with one record per
        /// portfolio. Both are queued to the data processor rather than written here.
        /// </summary>
        private void ProcessSAVE(DJEventHead head, Hashtable itemMap)
        {
            string requestId = head.Value;

            StringBuilder sb = new StringBuilder();
            this.GetRow(sb);

            ALNOLIXData data = new ALNOLIXData();

            data.AgentName = Agent.AgentName;
            data.Date = requestId;
            data.Type = "S";
            data.Account = "DATA";
            data.Data = sb.ToString();
            DJEventContent evt = new DJEventContent();
            evt.Head.EventName = "SAVE";
            evt.Obj = data;
            Agent.Server.DataProcessor.SendMessage(evt);

            List<ALNOLIXData> objs = new List<ALNOLIXData>();
            foreach (var kvp in m_portfolios)
            {
                string account = kvp.Key;
                ALNOLIXPortfolioStock portfolio = kvp.Value;
                StringBuilder sb1 = new StringBuilder();
                portfolio.GetRow(sb1);

                ALNOLIXData obj = new ALNOLIXData();
                obj.AgentName = Agent.AgentName;
                obj.Date = requestId;
                obj.Type = "S";
                obj.Account = account;
                obj.Data = sb1.ToString();
                objs.Add(obj);
            }
            DJEventContent evt1 = new DJEventContent();
            evt1.Head.EventName = "SAVES";
            evt1.Obj = objs;
            Agent.Server.DataProcessor.SendMessage(evt1);
        }

        /// <summary>
        /// Replaces the stored args with the message text verbatim. Portfolios that already exist
        /// are not updated by this event, and only ones created later get the new args. The new
        /// value is persisted at the next SAVE.
        /// </summary>
        private void ProcessSETEXPENSEARGS(DJEventHead head, Hashtable itemMap)
        {
            string mesg = head.Mesg;
            m_expenseArgs = mesg;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXStockProcessor::ProcessSETEXPENSEARGS ({0})", mesg);
            Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);
        }

        /// <summary>
        /// Handles the timer-service ticks registered in InitializeTask, and only logs their token.
        /// </summary>
        public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            string requestId = head.Value;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXStockProcessor::ProcessTIME OK (Token:{0})", requestId);
            Agent.Server.LogInfoMessage(sb.ToString(), "all", 10, m_logPath);
        }

        /// <summary>
        /// Appends the matching rows for tradeId to the caller's builder. An unknown account leaves
        /// the builder unchanged. The log line prints the whole builder, including anything the
        /// caller had already put in it.
        /// </summary>
        public void GetMatchs(StringBuilder sb, string tradeId, string account)
        {
            if (this.m_portfolios.ContainsKey(account))
            {
                var matchs = this.m_portfolios[account].GetMatchs(tradeId);
                foreach (var match in matchs)
                {
                    match.GetRow(sb);
                }
            }
            StringBuilder sb1 = new StringBuilder();
            sb1.AppendFormat("ALNOLIXPortfolioProcessor::GetMatchs xq_agent OK (account:{0})(data:{1})", account, sb);
            Agent.Server.LogInfoMessage(sb1.ToString(), account, 10, m_logPath + "\\position");
        }

        /// <summary>
        /// For each statement it builds a Sub block from the offset statements the portfolio links
        /// to that statement, and passes the block to the statement's GetRow. A statement with no
        /// offsets still gets an empty "&lt;Sub&gt;&lt;/Sub&gt;".
        /// </summary>
        public void GetStatements(StringBuilder sb, string tradeId, string account)
        {
            if (this.m_portfolios.ContainsKey(account))
            {
                var portfolio = this.m_portfolios[account];
                List<ALNOLIXObjectStockStatement> statements = portfolio.GetStatements(tradeId);
                foreach (var statement in statements)
                {
                    StringBuilder sbStatement = new StringBuilder();
                    sbStatement.Append("<Sub>");
                    var offsetStatements = portfolio.GetOffsetStatements(statement);
                    foreach (var offsetStatement in offsetStatements)
                    {
                        offsetStatement.GetRow(sbStatement);
                    }
                    sbStatement.Append("</Sub>");
                    statement.GetRow(sb, sbStatement);
                }
            }
            StringBuilder sb1 = new StringBuilder();
            sb1.AppendFormat("ALNOLIXPortfolioProcessor::GetStatements xq_agent OK (account:{0})(data:{1})", account, sb);
            Agent.Server.LogInfoMessage(sb1.ToString(), account, 10, m_logPath + "\\statement");
        }

        /// <summary>
        /// The portfolio returns key/value pairs, and only the values are written. kind is passed
        /// through unchanged to the portfolio's GetPositions and to the log.
        /// </summary>
        public void GetPositions(StringBuilder sb, int kind, string tradeId, string account)
        {
            if (this.m_portfolios.ContainsKey(account))
            {
                var positions = this.m_portfolios[account].GetPositions(kind, tradeId);
                foreach (var position in positions)
                {
                    position.Value.GetRow(sb);
                }
            }
            StringBuilder sb1 = new StringBuilder();
            sb1.AppendFormat("ALNOLIXPortfolioProcessor::GetPositions xq_agent OK (account:{0})(kind:{1})(data:{2})", account, kind, sb);
            Agent.Server.LogInfoMessage(sb1.ToString(), account, 10, m_logPath + "\\position");
        }

        /// <summary>
        /// Orders are not stored in any portfolio. They only fix the trading date and record which
        /// sub-account each order belongs to, for later match routing. If the message is not
        /// parseable XML, nothing changes, but the event is still logged.
        /// </summary>
        private void ProcessSETORDERS(DJEventHead head, Hashtable itemMap)
        {
            string mesg = head.Mesg;
            string aid = head.Value;
            DJXmlConfig xc = new DJXmlConfig();
            xc.SetConfigStr(mesg);
            if (xc.ConfNode != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("ALNOLIXPortfolioProcessor::ProcessSETORDERS OK \r\n", new object[] { });
                // "//Row" finds Row elements at any depth, not only direct children.
                var rows = xc.ConfNode.SelectNodes("//Row");
                foreach (XmlNode row in rows)
                {
                    ALNOLIXObjectStockOrder order = ALNOLIXObjectStockOrder.Create(row);
                    // Only the first order seen while the date is empty sets it. Later orders with
                    // other dates do not move it until CLEARING empties it.
                    m_tDate = string.IsNullOrEmpty(m_tDate) ? order.TDate.ToString() : m_tDate;
                    if (!string.IsNullOrEmpty(order.SubAccount))
                    {
                        // This is the same key format ProcessSETMATCH builds from a match. For
                        // example, TDate T, Aid 7 and OrderNo 12 give "T_7_12", so a match for
                        // that order finds its sub-account here.
                        string key = string.Format("{0}_{1}_{2}", order.TDate, order.Aid, order.OrderNo);
                        string value = order.SubAccount;
                        m_subAccounts[key] = value;

                        sb.AppendFormat("{0} , {1}\r\n", key, value);
                    }
                }
                Agent.Server.LogInfoMessage(sb.ToString(), "subAccount", 10, m_logPath);
            }

            StringBuilder sb1 = new StringBuilder();
            sb1.AppendFormat("ALNOLIXPortfolioProcessor::ProcessSETORDERS xq_agent OK (aid:{0})(tDate:{1})(data:{2})", aid, m_tDate, mesg);
            Agent.Server.LogInfoMessage(sb1.ToString(), aid, 10, m_logPath + "\\order");
        }

        /// <summary>
        /// head.Value is both the portfolio key and the source of the sub-account, which is the
        /// part after the first '_'. For example, "A1_S2" gives sub-account "S2", and "A1" gives an
        /// empty one. An empty key or unparseable XML skips the update but is still logged.
        /// </summary>
        private void ProcessSETPOSITIONS(DJEventHead head, Hashtable itemMap)
        {
            string mesg = head.Mesg;
            string accounts = head.Value;
            string[] accountIds = FenroDex.GetStringSplitArray(accounts, '_');
            string subAccount = accountIds.Length > 1 ? accountIds[1] : string.Empty;

            DJXmlConfig xc = new DJXmlConfig();
            xc.SetConfigStr(mesg);
            if (!string.IsNullOrEmpty(accounts) && xc.ConfNode != null)
            {
                if (!m_portfolios.ContainsKey(accounts))
                {
                    m_portfolios[accounts] = new ALNOLIXPortfolioStock();
                    m_portfolios[accounts].SetExpenseArgs(m_expenseArgs);
                }
                ALNOLIXPortfolioStock portfolio = m_portfolios[accounts];
                var positions = new List<ALNOLIXObjectStockPosition>();
                var rows = xc.ConfNode.SelectNodes("//Row");
                foreach (XmlNode row in rows)
                {
                    ALNOLIXObjectStockPosition position = ALNOLIXObjectStockPosition.Create(row);
                    // OrderType 0 maps to DayTradeType 1, and any other value maps to 2.
                    position.DayTradeType = position.OrderType == 0 ? 1 : 2;
                    position.SubAccount = subAccount;
                    positions.Add(position);
                }

                // The existing matches are read out before Clear(1), then handed back with
                // SetMatchs after the new positions are set. Changing this order would lose them
                // or replay them onto the old positions.
                var matchs = portfolio.GetMatchs(string.Empty);
                matchs.Sort();
                portfolio.Clear(1);
                portfolio.SetPositions(positions, 1);
                portfolio.SetMatchs(matchs);
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXPortfolioProcessor::ProcessSETPOSITIONS xq_agent OK (accounts:{0})(data:{1})", accounts, mesg);
            Agent.Server.LogInfoMessage(sb.ToString(), accounts, 10, m_logPath + "\\position");

        }

        /// <summary>
        /// Each row is queued for the main account. A row whose order has a known sub-account is
        /// also queued for "account_sub", and each group is then applied with SetMatch. This only
        /// works if SETORDERS for that order arrived first.
        /// </summary>
        private void ProcessSETMATCH(DJEventHead head, Hashtable itemMap)
        {
            string mesg = head.Mesg;
            string accounts = head.Value;
            DJXmlConfig xc = new DJXmlConfig();
            xc.SetConfigStr(mesg);
            if (!string.IsNullOrEmpty(accounts) && xc.ConfNode != null)
            {
                Dictionary<string, List<XmlNode>> dict = new Dictionary<string, List<XmlNode>>();
                var rows = xc.ConfNode.SelectNodes("//Row");
                foreach (XmlNode row in rows)
                {
                    string key1 = accounts;
                    if (!dict.ContainsKey(key1))
                    {
                        dict[key1] = new List<XmlNode>();
                    }
                    // The main account's list gets a clone, and the sub-account list gets the
                    // original row, so no single XmlNode instance ends up in both lists.
                    dict[key1].Add(row.Clone());

                    var match = ALNOLIXObjectStockMatch.Create(row);
                    // For example, the match for order 12 of aid 7 on date T looks up "T_7_12". If
                    // SETORDERS mapped that key to "S2" and the accounts are "A1", the row is also
                    // queued under "A1_S2".
                    string key = string.Format("{0}_{1}_{2}", match.TDate, match.Aid, match.OrderNo);
                    string value = FenroDex.GetDataValue(m_subAccounts, key, string.Empty);
                    if (!string.IsNullOrEmpty(value))
                    {
                        string key2 = string.Format("{0}_{1}", accounts, value);
                        if (!dict.ContainsKey(key2))
                        {
                            dict[key2] = new List<XmlNode>();

                        }
                        dict[key2].Add(row);
                    }
                }

                foreach (var kvp in dict)
                {
                    SetMatch(kvp.Value, kvp.Key);
                }
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXPortfolioProcessor::ProcessSETMATCH xq_agent OK (aid:{0})(data:{1})", accounts, mesg);
            Agent.Server.LogInfoMessage(sb.ToString(), accounts, 10, m_logPath + "\\match");
        }

        /// <summary>
        /// Creates the portfolio on first use with the current expense args. It then sorts the
        /// group using the match type's own ordering and applies the matches one at a time with
        /// level 1.
        /// </summary>
        private void SetMatch(List<XmlNode> nodes, string accounts)
        {
            string[] accountIds = FenroDex.GetStringSplitArray(accounts, '_');
            // For the key "A1_S2" this gives "S2". For a plain main-account key it gives an empty
            // sub-account.
            string subAccount = accountIds.Length > 1 ? accountIds[1] : string.Empty;

            if (!m_portfolios.ContainsKey(accounts))
            {
                m_portfolios[accounts] = new ALNOLIXPortfolioStock();
                m_portfolios[accounts].SetExpenseArgs(m_expenseArgs);
            }
            ALNOLIXPortfolioStock portfolio = m_portfolios[accounts];

            StringBuilder sb = new StringBuilder();

            List<ALNOLIXObjectStockMatch> matchs = new List<ALNOLIXObjectStockMatch>();
            foreach (var row in nodes)
            {
                sb.AppendFormat("{0}\r\n", row.OuterXml);
                ALNOLIXObjectStockMatch match = ALNOLIXObjectStockMatch.Create(row);
                match.SubAccount = subAccount;
                // The tick value combines MatchDate and MatchTime into one number that can be
                // compared across days.
                match.MatchTimTick = GetTimeTick(match.MatchDate, match.MatchTime);
                matchs.Add(match);
            }
            matchs.Sort();
            foreach (var match in matchs)
            {
                portfolio.SetMatch(match, 1);
            }

            StringBuilder sb1 = new StringBuilder();
            sb1.AppendFormat("ALNOLIXPortfolioProcessor::SetMatch xq_agent OK (accounts:{0})(data:{1})", accounts, sb);
            Agent.Server.LogInfoMessage(sb1.ToString(), accounts, 10, m_logPath + "\\match");
        }

        /// <summary>
        /// Groups rows the same way as ProcessSETMATCH. Each group goes to SetMatchs, which passes
        /// the whole sorted list to the portfolio in one call instead of one match at a time.
        /// </summary>
        private void ProcessSETMATCHS(DJEventHead head, Hashtable itemMap)
        {
            string mesg = head.Mesg;
            string accounts = head.Value;
            DJXmlConfig xc = new DJXmlConfig();
            xc.SetConfigStr(mesg);
            if (!string.IsNullOrEmpty(accounts) && xc.ConfNode != null)
            {
                Dictionary<string, List<XmlNode>> dict = new Dictionary<string, List<XmlNode>>();
                var rows = xc.ConfNode.SelectNodes("//Row");
                foreach (XmlNode row in rows)
                {
                    string key1 = accounts;
                    if (!dict.ContainsKey(key1))
                    {
                        dict[key1] = new List<XmlNode>();
                    }
                    dict[key1].Add(row.Clone());

                    var match = ALNOLIXObjectStockMatch.Create(row);
                    string key = string.Format("{0}_{1}_{2}", match.TDate, match.Aid, match.OrderNo);
                    string value = FenroDex.GetDataValue(m_subAccounts, key, string.Empty);
                    if (!string.IsNullOrEmpty(value))
                    {
                        string key2 = string.Format("{0}_{1}", accounts, value);
                        if (!dict.ContainsKey(key2))
                        {
                            dict[key2] = new List<XmlNode>();

                        }
                        dict[key2].Add(row);
                    }
                }
                foreach (var kvp in dict)
                {
                    SetMatchs(kvp.Value, kvp.Key);
                }
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXPortfolioProcessor::ProcessSETMATCHS xq_agent OK (aid:{0})(data:{1})", accounts, mesg);
            Agent.Server.LogInfoMessage(sb.ToString(), accounts, 10, m_logPath + "\\match");
        }

        private void SetMatchs(List<XmlNode> nodes, string accounts)
        {
            string[] accountIds = FenroDex.GetStringSplitArray(accounts, '_');
            string subAccount = accountIds.Length > 1 ? accountIds[1] : string.Empty;

            if (!m_portfolios.ContainsKey(accounts))
            {
                m_portfolios[accounts] = new ALNOLIXPortfolioStock();
                m_portfolios[accounts].SetExpenseArgs(m_expenseArgs);
            }
            ALNOLIXPortfolioStock portfolio = m_portfolios[accounts];

            StringBuilder sb = new StringBuilder();

            var matchs = new List<ALNOLIXObjectStockMatch>();
            foreach (var row in nodes)
            {
                sb.AppendFormat("{0}\r\n", row.OuterXml);
                ALNOLIXObjectStockMatch match = ALNOLIXObjectStockMatch.Create(row);
                match.SubAccount = subAccount;
                match.MatchTimTick = GetTimeTick(match.MatchDate, match.MatchTime);
                matchs.Add(match);
            }
            matchs.Sort();

            // The portfolio receives the complete list in one call, unlike SetMatch, which feeds
            // matches in one by one.
            portfolio.SetMatchs(matchs);

            StringBuilder sb1 = new StringBuilder();
            sb1.AppendFormat("ALNOLIXPortfolioProcessor::SetMatchs xq_agent OK (accounts:{0})(data:{1})", accounts, sb);
            Agent.Server.LogInfoMessage(sb1.ToString(), accounts, 10, m_logPath + "\\match");
        }

        /// <summary>
        /// The date is converted by DJDateInfo.ConvertDate, and the time is cut into fixed-width
        /// fields and joined into DateTime ticks. Field values outside the valid ranges make the
        /// DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        private long GetTimeTick(string date, string time)
        {
            DateTime dt = new DateTime();
            DJDateInfo.ConvertDate(date, out dt);

            // 注意，交易时间的格式为HHMMSSQQQ，这里需要做处理
            time = time.PadLeft(9, '0');
            int hour = Convert.ToInt32(time.Substring(0, 2));
            int minute = Convert.ToInt32(time.Substring(2, 2));
            int second = Convert.ToInt32(time.Substring(4, 2));
            int millisecond = Convert.ToInt32(time.Substring(6, 3));
            DateTime dt1 = new DateTime(dt.Year, dt.Month, dt.Day, hour, minute, second, millisecond);

            return dt1.Ticks;
        }

        #endregion
    }    
}
