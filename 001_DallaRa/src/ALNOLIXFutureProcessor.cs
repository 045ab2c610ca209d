/*
 * Keeps one agent's futures portfolios and the sub-account map for its orders. Events arrive
 * through Update, are queued with SendMessage and are then dispatched by ProcessEvent.
 * InitializeTask registers the configured time listeners, creates a stopped save timer, and
 * reloads the saved config record (account "DATA") and each saved portfolio record from the
 * server's data processor. Order, position and match events update m_subAccounts and m_portfolios;
 * SAVE writes the config and every portfolio back, and CLEARING saves, clears the portfolios and
 * resets the trading day.
 */
using ZentaVio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Threading;

namespace DallaRa
{
	#region ALNOLIXFutureProcessor

	public class ALNOLIXFutureProcessor : DJEventAgendaProcessor, IDJObserver
	{
		/// <summary>
		/// Supplies AgentName for log paths and storage records, and Server for logging and the
		/// data processor; it must be set before InitializeTask runs.
		/// </summary>
		public ALNOLIXAgent Agent { get; set; }

		public String ObserverName { get; set; }

		/// <summary>
		/// Created stopped in InitializeTask, started by StartTask and disposed by FinishTask; each
		/// tick posts a SAVE event.
		/// </summary>
		private Timer				m_time		= null;

		private String				m_logPath	= string.Empty;

		/// <summary>
		/// Restored from saved config, or taken from the first order that arrives while it is
		/// empty; CLEARING empties it only if it was set.
		/// </summary>
		private String				m_tDate		= string.Empty;    // 交易日
		/// <summary>
		/// Raw XML kept so GetRow can write it back verbatim; each portfolio created later in this
		/// class receives it through SetExpenseArgs.
		/// </summary>
		private String				m_expenseArgs = string.Empty;
		/// <summary>
		/// Keyed by the account id, or by "account_subAccount" for sub-account portfolios; the
		/// "DATA" record is skipped when loading, so it never becomes a key here.
		/// </summary>
		private Dictionary<String, ALNOLIXPortfolioFuture> m_portfolios = new Dictionary<String, ALNOLIXPortfolioFuture>();
		/// <summary>
		/// Maps "tDate_aid_orderNo" to a sub-account; SETMATCH and SETMATCHS build the same key
		/// from each match to find where to route it.
		/// </summary>
		private Dictionary<String, String> m_subAccounts = new Dictionary<String, String>();

		/// <summary>
		/// Also the period passed to the timer in StartTask and FinishTask.
		/// </summary>
		private int					m_timeElapsed = 60000; // 定时保存数据的间隔(毫秒)

		/// <summary>
		/// Accepts every event, so all observed events reach Update.
		/// </summary>
		public bool Filter(DJEventHead head, Hashtable itemMap)
		{
			return true;
		}

		/// <summary>
		/// Wraps only the head in new content and queues it for ProcessEvent; itemMap is not
		/// attached.
		/// </summary>
		public void Update(DJEventHead head, Hashtable itemMap)
		{
			#region ======事件处理======
			DJEventContent content = new DJEventContent();

			content.Head	= head;
			
			SendMessage(content);
			#endregion
		}
		#region ======读取配置文件======
		/// <summary>
		/// Reads the same layout that GetRow writes, so a save followed by a load round-trips; the
		/// "expnseArgs" id must stay spelled identically in both methods.
		/// </summary>
		public void SetConfigNode(XmlNode node)
		{
			/// 设置交易日
			String confName = "tDate";
			XmlNode confNode = node.SelectSingleNode("Config[@id='" + confName + "']/Data/Row");
			// string.Empty is passed as the default for a missing row.
			m_tDate = FenroDex.GetDataValue(confNode, "value", string.Empty);

			confName = "expnseArgs";
			confNode = node.SelectSingleNode("Config[@id='" + confName + "']/Data");
			// OuterXml keeps the <Data> element itself, which GetRow later places inside its
			// Config element as is.
			m_expenseArgs = confNode != null ? confNode.OuterXml : string.Empty;

			/// 设置子账户数据
			confName = "subAccount";
			XmlNodeList nodeList = node.SelectNodes("Config[@id='" + confName + "']/Data/Row");
			for (int i = 0; i < nodeList.Count; i++)
			{
				///设置配置数据
				String key = FenroDex.GetDataValue(nodeList[i], "id", string.Empty);
				String value = FenroDex.GetDataValue(nodeList[i], "value", string.Empty);
				// The indexer overwrites a duplicate id (the last row wins), and existing entries
				// are not removed, so a load merges into the map.
				m_subAccounts[key] = value;
			}
		}
		/// <summary>
		/// Appends &lt;Configs&gt; holding the expense args XML, the trading day and one Row per
		/// sub-account entry; for example, the entry "k"→"v" becomes &lt;Row id='k' value='v'
		/// /&gt;.
		/// </summary>
		public void GetRow(StringBuilder sb)
		{
			sb.Append("<Configs>");

			/// 设置费用参数配置
			String confName = "expnseArgs";
			sb.AppendFormat("<Config id='{0}' >", confName);
			sb.AppendFormat("{0}", m_expenseArgs);
			sb.AppendFormat("</Config>");

			/// 设置交易日
			confName = "tDate";
			sb.AppendFormat("<Config id='{0}' >", confName);
			sb.AppendFormat("<Data>");
			sb.AppendFormat("<Row value='{0}' />", m_tDate);
			sb.AppendFormat("</Data>");
			sb.AppendFormat("</Config>");

			/// 设置子账户配置
			confName = "subAccount";
			sb.AppendFormat("<Config id='{0}' >", confName);
			sb.AppendFormat("<Data>");
			foreach (KeyValuePair<string, string> kvp in m_subAccounts)
			{
				sb.AppendFormat("<Row id='{0}' value='{1}' />", kvp.Key, kvp.Value);
			}
			sb.AppendFormat("</Data>");
			sb.AppendFormat("</Config>");

			sb.Append("</Configs>");
		}
		#endregion

		#region ======任务相关======
		/// <summary>
		/// Registers this processor for each configured time, builds the timer with an infinite due
		/// time so nothing fires before StartTask, then restores the config and portfolios.
		/// Restored portfolios get their state only from their own saved XML, because
		/// SetExpenseArgs is not called for them here.
		/// </summary>
		public override int InitializeTask()
		{
			int ret = 0;

			int allowed = 1;
			
			XmlNode confNode = null;

			/// 载入配置
			XmlNode node = Config.ConfNode;

			// Produces "agent\<AgentName>\future"; the query and event handlers append
			// "\position", "\order", "\match" or "\statement" to it.
			m_logPath = string.Format("agent\\" + Agent.AgentName +"\\future");
			
			XmlNodeList nodeList = node.SelectNodes("Times/Time");
			
			for (int i = 0; i < nodeList.Count; i++)
			{
				confNode = nodeList[i];
				// Passing this as the listener brings TIME events back through Update.
				DJSingleton<DJTimerService>.Instance().AddTimeListen(confNode, this);
			}

			// 初始化定时器相关配置
			TimerCallback fun = new TimerCallback(TimeElapsed);
			m_time = new Timer(fun, this, Timeout.Infinite, m_timeElapsed);	

			///初始化数据
			ALNOLIXData data = new ALNOLIXData();
			data.AgentName = Agent.AgentName;
			data.Type = "F";
			data.Account = "DATA";
			// The saved config is read back from data.Data once this call returns.
			Agent.Server.DataProcessor.GetDataFromFile(data);
			DJXmlConfig xmlConfig = new DJXmlConfig();
			xmlConfig.SetConfigStr(data.Data);
			if (xmlConfig.ConfNode != null)
			{
				SetConfigNode(xmlConfig.ConfNode);
			}

			ALNOLIXData condition = new ALNOLIXData();
			condition.AgentName = Agent.AgentName;
			condition.Type = "F";
			// The condition leaves Account unset and matches every stored "F" record of this
			// agent, including the config record, which is skipped below.
			List<ALNOLIXData> lst = Agent.Server.DataProcessor.GetDataFromFiles(condition);
			foreach (ALNOLIXData item in lst)
			{
				if (item.Account == "DATA") { continue; }
				xmlConfig = new DJXmlConfig();
				xmlConfig.SetConfigStr(item.Data);
				// Records whose XML does not yield a ConfNode are skipped without a portfolio.
				if (xmlConfig.ConfNode != null)
				{
					///初始化数据
					ALNOLIXPortfolioFuture portfolio = new ALNOLIXPortfolioFuture();
					portfolio.SetConfigNode(xmlConfig.ConfNode);
					// A later record with the same Account replaces an earlier one.
					m_portfolios[item.Account] = portfolio;
				}
			}

			if (allowed == 1)
			{
				ret = base.InitializeTask();
			}

			return ret;
		}
		/// <summary>
		/// The callback runs on a thread-pool thread; posting SAVE sends the save through
		/// ProcessEvent like any other event. Head.Value is left unset, so the save carries no
		/// date.
		/// </summary>
		public void TimeElapsed(Object obj)
		{
			DJEventContent content = new DJEventContent();
			content.Head.EventName = "SAVE";
			SendMessage(content);
		}
		public override int StartTask(int threads)
		{
			if (m_time != null)
			{
				// A due time of 0 triggers one save at start, then one every m_timeElapsed
				// milliseconds.
				m_time.Change(0, m_timeElapsed);
			}

			return base.StartTask(threads);
		}
		public override int FinishTask()
		{
			if (m_time != null)
			{
				// Stops further callbacks before the timer is disposed.
				m_time.Change(Timeout.Infinite, m_timeElapsed);
				m_time.Dispose();
			}

			return base.FinishTask();
		}
		#endregion

		#region ======EventAgendaProcessor::虚函数======
		public override int ProcessEventBefore()
		{
			// Paired with the Stop in ProcessEventAfter to time each event handled.
			Measure.Start((int)DJMEASURE.ProcessEvent);

			return 1;
		}

		public override int ProcessEventAfter()
		{
			Measure.Stop((int)DJMEASURE.ProcessEvent);

			return 1;
		}

		/// <summary>
		/// Writes an element named after this class; attributes from GetOtherMonitorInfo come
		/// before those from the base class.
		/// </summary>
		public override int GetMonitorInfo(StringBuilder mesg, int type)
		{
			mesg.AppendFormat("<{0} ", "ALNOLIXFutureProcessor");
			GetOtherMonitorInfo(mesg, type);
			base.GetMonitorInfo(mesg, type);

			mesg.AppendFormat(" >");

			mesg.AppendFormat("</{0}>", "ALNOLIXFutureProcessor");
			return 1;
		}

		/// <summary>
		/// Empty hook for subclasses that add monitor attributes.
		/// </summary>
		public virtual void GetOtherMonitorInfo(StringBuilder mesg, int type)
		{

		}
		#endregion

		#region ======事件处理======
		/// <summary>
		/// Event names that are not listed fall to the default case and are ignored.
		/// </summary>
		public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
		{
			String eventName = head.EventName;
			switch (eventName)
			{
				#region ======事件处理======
				case "CLEAN":
					{
						ProcessCLEAN(head, itemMap);
						break;
					}
				case "CLEARING":
					{
						ProcessCLEARING(head, itemMap);
						break;
					}
				case "SAVE":
					{
						ProcessSAVE(head, itemMap);
						break;
					}
				case "SETEXPENSEARGS":
					{
						ProcessSETEXPENSEARGS(head, itemMap);
						break;
					}
				case "SETORDERS":
					{
						ProcessSETORDERS(head, itemMap);
						break;
					}
				case "SETPOSITIONS":
					{
						ProcessSETPOSITIONS(head, itemMap);
						break;
					}
				case "SETMATCH":
					{
						ProcessSETMATCH(head, itemMap);
						break;
					}
				case "SETMATCHS":
					{
						ProcessSETMATCHS(head, itemMap);
						break;
					}
				case "TIME":
					{
						ProcessTIME(head, itemMap);
						break;
					}
				case "GETOBJECTINFO":
					{
						ProcessGETOBJECTINFO(head, itemMap);
						break;
					}
				#endregion
				default:
					{
						break;
					}
			}
		}
		private void ProcessCLEAN(DJEventHead head, Hashtable itemMap)
		{
			// Only logs the date carried in Value; no state changes.
			String date = head.Value;

			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXFutureProcessor::ProcessCLEAN OK ({0})", date);
			
			Agent.Server.LogInfoMessage(mesg.ToString(), "all", 10, m_logPath);
		}

		/// <summary>
		/// For example, with m_tDate "T" this saves records dated T, clears each portfolio, empties
		/// m_tDate and then saves again with no date. With an empty m_tDate only the undated save
		/// runs; the log still shows the day captured at entry.
		/// </summary>
		private void ProcessCLEARING(DJEventHead head, Hashtable itemMap)
		{
			String tDate = m_tDate;
			
			if (!String.IsNullOrEmpty(tDate))
			{
				DJEventContent c = new DJEventContent();
				c.Head.Value = tDate;

				// The date travels in Head.Value; ProcessSAVE does not read the item map.
				ProcessSAVE(c.Head, FenroDex.GetDJEventItemMap(c));
				foreach (KeyValuePair<String, ALNOLIXPortfolioFuture> kvp in m_portfolios)
				{
					kvp.Value.Clearing();
				}
                // The next SETORDERS sets the new trading day from its first order.
                m_tDate = string.Empty;
			}

			{
				DJEventContent c = new DJEventContent();
				// The undated save records the cleared portfolios and the emptied trading day.
				ProcessSAVE(c.Head, FenroDex.GetDJEventItemMap(c));
				StringBuilder mesg = new StringBuilder();
				mesg.AppendFormat("ALNOLIXFutureProcessor::ProcessCLEARING ({0})", tDate);

				Agent.Server.LogInfoMessage(mesg.ToString(), "all", 10, m_logPath);
			}
		}

		private void ProcessSAVE(DJEventHead head, Hashtable itemMap)
		{
			// Empty for timer saves and for the second save in CLEARING.
			String tDate = head.Value;

			StringBuilder sbCONFIGS = new StringBuilder();
			GetRow(sbCONFIGS);
			ALNOLIXData data0 = new ALNOLIXData();
			data0.AgentName = Agent.AgentName;
			data0.Date = tDate;
			data0.Type = "F";
			data0.Account = "DATA";
			data0.Data = sbCONFIGS.ToString();
			DJEventContent content = new DJEventContent();
			content.Head.EventName = "SAVE";
			content.Obj = data0;
			// The config goes as a single SAVE message with Account "DATA", matching the record
			// InitializeTask loads first.
			Agent.Server.DataProcessor.SendMessage(content);

			List<ALNOLIXData> lst = new List<ALNOLIXData>();
			foreach (KeyValuePair<String, ALNOLIXPortfolioFuture> kvp in m_portfolios)
			{
				String portfolio = kvp.Key;
				ALNOLIXPortfolioFuture item = kvp.Value;
				StringBuilder mesg = new StringBuilder();
				item.GetRow(mesg);
				
				ALNOLIXData data1 = new ALNOLIXData();
				data1.AgentName = Agent.AgentName;
				data1.Date = tDate;
				data1.Type = "F";
				data1.Account = portfolio;
				data1.Data = mesg.ToString();
				lst.Add(data1);
			}
			content = new DJEventContent();
			content.Head.EventName = "SAVES";
			content.Obj = lst;
			// All portfolios go together in one SAVES message; with no portfolios the list is
			// empty and is still sent.
			Agent.Server.DataProcessor.SendMessage(content);
		}
		private void ProcessSETEXPENSEARGS(DJEventHead head, Hashtable itemMap)
		{
			String argsStr		= head.Mesg;

			// Only the stored args change; existing portfolios keep theirs, while GetRow persists
			// the new value and later-created portfolios receive it.
			m_expenseArgs = argsStr;

			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXFutureProcessor::ProcessSETEXPENSEARGS ({0})", argsStr);

			Agent.Server.LogInfoMessage(mesg.ToString(), "all", 10, m_logPath);
		}
		/// <summary>
		/// Only logs the token; no state changes here.
		/// </summary>
		public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
		{
			/// 处理时间事件
			String time = head.Value;
			StringBuilder Mesg = new StringBuilder();
			Mesg.AppendFormat("ALNOLIXFutureProcessor::ProcessTIME OK (Token:{0})", time);
			Agent.Server.LogInfoMessage(Mesg.ToString(), "all", 10, m_logPath);
		}

		/// <summary>
		/// Appends the rows of the account's matching trades to sb; for an unknown account sb is
		/// left as is. The log records all of sb, including text that was in it before the call.
		/// </summary>
		public void GetMatchs(StringBuilder sb, String tradeId, String account)
		{
			if (m_portfolios.ContainsKey(account))
			{
				foreach(ALNOLIXObjectFutureMatch item in m_portfolios[account].GetMatchs(tradeId))
				{
					item.GetRow(sb);
				}
			}
			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXPortfolioProcessor::GetMatchs xq_agent OK (account:{0})(data:{1})", account, sb);
			Agent.Server.LogInfoMessage(mesg.ToString(), account, 10, m_logPath +"\\position");
		}
		public void GetStatements(StringBuilder sb, String tradeId, String account)
		{
			if (m_portfolios.ContainsKey(account))
			{
				ALNOLIXPortfolioFuture portfolio = m_portfolios[account];
				// For each statement, the rows of its offset statements are wrapped in <Sub> and
				// handed to that statement's GetRow.
				foreach (ALNOLIXObjectFutureStatement item in portfolio.GetStatements(tradeId))
				{
					StringBuilder sbSub = new StringBuilder();
					sbSub.Append("<Sub>");

					foreach (ALNOLIXObjectFutureOffsetStatement subItem in portfolio.GetOffsetStatements(item))
					{
						subItem.GetRow(sbSub);
					}

					sbSub.Append("</Sub>");

					item.GetRow(sb, sbSub);
				}
			}
			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXPortfolioProcessor::GetStatements xq_agent OK (account:{0})(data:{1})", account, sb);
			Agent.Server.LogInfoMessage(mesg.ToString(), account, 10, m_logPath + "\\statement");
		}
		public void GetPositions(StringBuilder sb, int kind, String tradeId, String account)
		{
			if (m_portfolios.ContainsKey(account))
			{
				// kind and tradeId are passed to the portfolio unchanged; each position writes its
				// own row.
				foreach (KeyValuePair<String, ALNOLIXObjectFuturePosition> item in m_portfolios[account].GetPositions(kind, tradeId))
				{
					item.Value.GetRow(sb);
				}
			}
			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXPortfolioProcessor::GetPositions xq_agent OK (account:{0})(kind:{1})(data:{2})", account, kind, sb);
			Agent.Server.LogInfoMessage(mesg.ToString(), account, 10, m_logPath + "\\position");
		}
		/// <summary>
		/// 原始单
		/// </summary>
		/// <param name="head"></param>
		/// <param name="itemMap"></param>
		private void ProcessSETORDERS(DJEventHead head, Hashtable itemMap)
		{
			// Mesg holds the orders XML, and Value is the account id used here only for logging;
			// every Row anywhere in the document is read.
			String xml = head.Mesg;
			String aid = head.Value;

			/// 处理原始单
			DJXmlConfig xmlConfig = new DJXmlConfig();
			xmlConfig.SetConfigStr(xml);
			if (xmlConfig.ConfNode != null)
			{
				StringBuilder sbMesg = new StringBuilder();
				sbMesg.AppendFormat("ALNOLIXPortfolioProcessor::ProcessSETORDERS OK \r\n");

				XmlNodeList nodeList = xmlConfig.ConfNode.SelectNodes("//Row");
				foreach (XmlNode node in nodeList)
				{
					ALNOLIXObjectFutureOrder order = ALNOLIXObjectFutureOrder.Create(node);

                    // Only the first order seen while the day is empty sets it; later orders leave
                    // it unchanged.
                    m_tDate = string.IsNullOrEmpty(m_tDate) ? order.TDate.ToString() : m_tDate;

					if (!String.IsNullOrEmpty(order.SubAccount))
					{
						// For example, TDate "T", Aid "A" and OrderNo "7" give "T_A_7"; a repeated
						// order overwrites its entry, and orders with no sub-account are not
						// recorded.
						String key = String.Format("{0}_{1}_{2}", order.TDate, order.Aid, order.OrderNo);
						String subAccount = order.SubAccount;

						/// 储存数据
						m_subAccounts[key] = subAccount;
						sbMesg.AppendFormat("{0} , {1}\r\n", key, subAccount);
					}
				}
				Agent.Server.LogInfoMessage(sbMesg.ToString(), "subAccount", 10, m_logPath);
			}

			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXPortfolioProcessor::ProcessSETORDERS xq_agent OK (aid:{0})(tDate:{1})(data:{2})", aid, m_tDate, xml);

			Agent.Server.LogInfoMessage(mesg.ToString(), aid, 10, m_logPath + "\\order");
		}
		private void ProcessSETPOSITIONS(DJEventHead head, Hashtable itemMap)
		{
			// Value has the form "account_subAccount"; for example, "A_S" gives sub-account "S",
			// which is stamped on every position, and the portfolio is keyed by the whole string
			// "A_S".
			String xml = head.Mesg;
			String aid = head.Value;

			String[] sp = FenroDex.GetStringSplitArray(aid, '_');
			String account = sp.Length > 0 ? sp[0] : string.Empty;
			String subAccount = sp.Length > 1 ? sp[1] : string.Empty;

			/// 处理持仓
			DJXmlConfig xmlConfig = new DJXmlConfig();
			xmlConfig.SetConfigStr(xml);
			// An empty Value or XML that does not parse changes nothing, though the event is still
			// logged.
			if (!String.IsNullOrEmpty(aid) && xmlConfig.ConfNode != null)
			{
				if (!m_portfolios.ContainsKey(aid))
				{
					m_portfolios[aid] = new ALNOLIXPortfolioFuture();
					m_portfolios[aid].SetExpenseArgs(m_expenseArgs);
				}

				ALNOLIXPortfolioFuture portfolio = m_portfolios[aid];
				List<ALNOLIXObjectFuturePosition> lstPositions = new List<ALNOLIXObjectFuturePosition>();
				foreach(XmlNode node in xmlConfig.ConfNode.SelectNodes("//Row"))
				{
					ALNOLIXObjectFuturePosition position = ALNOLIXObjectFuturePosition.Create(node);
					position.SubAccount = subAccount;
					lstPositions.Add(position);
				}
				// The current matches are read before Clear(1) and replayed with SetMatchs after
				// the new positions, so they are applied again on top of the new snapshot.
				List<ALNOLIXObjectFutureMatch> lstMatchs = portfolio.GetMatchs(string.Empty);
				lstMatchs.Sort();
				portfolio.Clear(1);
				portfolio.SetPositions(lstPositions, 1);
				portfolio.SetMatchs(lstMatchs);
			}

			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXPortfolioProcessor::ProcessSETPOSITIONS xq_agent OK (accounts:{0})(data:{1})", aid, xml);

			Agent.Server.LogInfoMessage(mesg.ToString(), aid, 10, m_logPath + "\\position");
		}
		/// <summary>
		/// 原始单
		/// </summary>
		/// <param name="head"></param>
		/// <param name="itemMap"></param>
		private void ProcessSETMATCH(DJEventHead head, Hashtable itemMap)
		{
			String xml = head.Mesg;
			String aid = head.Value;

			/// 处理原始单
			DJXmlConfig xmlConfig = new DJXmlConfig();
			xmlConfig.SetConfigStr(xml);
			if (!String.IsNullOrEmpty(aid) && xmlConfig.ConfNode != null)
			{
				// Every row goes, as a clone, into the bucket for aid; a row whose order key maps
				// to a sub-account also goes into the "aid_sub" bucket. For example, aid "A" and
				// sub-account "S" feed both portfolio "A" and portfolio "A_S".
				Dictionary<String, List<XmlNode>> mapAccounts = new Dictionary<string, List<XmlNode>>();

				XmlNodeList nodeList = xmlConfig.ConfNode.SelectNodes("//Row");
				foreach(XmlNode node in nodeList)
				{
					{
						String accounts = aid;
						if(!mapAccounts.ContainsKey(accounts))
						{
							mapAccounts[accounts] = new List<XmlNode>();
						}
						mapAccounts[accounts].Add(node.Clone());
					}

					ALNOLIXObjectFutureMatch match = ALNOLIXObjectFutureMatch.Create(node);
					// Built from the match's own Aid, not from the event's Value, and must match
					// the format used in ProcessSETORDERS.
					String key = String.Format("{0}_{1}_{2}", match.TDate, match.Aid, match.OrderNo);
					String subAccount = FenroDex.GetDataValue(m_subAccounts, key);

					if (!String.IsNullOrEmpty(subAccount))
					{
						String accounts = String.Format("{0}_{1}", aid, subAccount);
						if(!mapAccounts.ContainsKey(accounts))
						{
							mapAccounts[accounts] = new List<XmlNode>();
						}
						mapAccounts[accounts].Add(node);
					}
				}

				foreach(KeyValuePair<String, List<XmlNode>> kvp in mapAccounts)
				{
					SetMatch(kvp.Value, kvp.Key);
				}
			}

			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXPortfolioProcessor::ProcessSETMATCH xq_agent OK (aid:{0})(data:{1})", aid, xml);

			Agent.Server.LogInfoMessage(mesg.ToString(), aid, 10, m_logPath + "\\match");
		}

		/// <summary>
		/// For a bare aid the split yields no second part, so those matches carry an empty
		/// SubAccount. Matches are sorted, then applied one at a time through portfolio.SetMatch.
		/// </summary>
		private void SetMatch(List<XmlNode> nodes, string accounts)
		{
			/// 处理持仓
			String[] sp = FenroDex.GetStringSplitArray(accounts, '_');
			String account = sp.Length > 0 ? sp[0] : string.Empty;
			String subAccount = sp.Length > 1 ? sp[1] : string.Empty;

			if (!m_portfolios.ContainsKey(accounts))
			{
				m_portfolios[accounts] = new ALNOLIXPortfolioFuture();
				m_portfolios[accounts].SetExpenseArgs(m_expenseArgs);
			}

			ALNOLIXPortfolioFuture portfolio = m_portfolios[accounts];

			StringBuilder sbMesg = new StringBuilder();
			List<ALNOLIXObjectFutureMatch> lstMatchs = new List<ALNOLIXObjectFutureMatch>();
			foreach (XmlNode node in nodes)
			{
				sbMesg.AppendFormat("{0}\r\n", node.OuterXml);
				ALNOLIXObjectFutureMatch match = ALNOLIXObjectFutureMatch.Create(node);
				match.SubAccount = subAccount;
				// Filled before Sort runs, so every match carries its tick when the list is
				// ordered.
				match.MatchTimTick = GetTimeTick(match.MatchDate, match.MatchTime);
				lstMatchs.Add(match);
			}
			lstMatchs.Sort();

			foreach (ALNOLIXObjectFutureMatch match in lstMatchs)
			{
				portfolio.SetMatch(match);
			}

			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXPortfolioProcessor::SetMatch xq_agent OK (accounts:{0})(data:{1})", accounts, sbMesg);

			Agent.Server.LogInfoMessage(mesg.ToString(), accounts, 10, m_logPath + "\\match");
		}

		/// <summary>
		/// Buckets rows exactly as ProcessSETMATCH does; the difference is that SetMatchs hands
		/// each bucket's whole sorted list to the portfolio in one call.
		/// </summary>
		private void ProcessSETMATCHS(DJEventHead head, Hashtable itemMap)
		{
			String xml			= head.Mesg;
			String aid			= head.Value;

			/// 处理原始单
			DJXmlConfig xmlConfig = new DJXmlConfig();
			xmlConfig.SetConfigStr(xml);
			if (!String.IsNullOrEmpty(aid) && xmlConfig.ConfNode != null)
			{
				Dictionary<String, List<XmlNode>> mapAccounts = new Dictionary<string, List<XmlNode>>();

				XmlNodeList nodeList = xmlConfig.ConfNode.SelectNodes("//Row");
				foreach(XmlNode node in nodeList)
				{
					{
						String accounts = aid;
						if(!mapAccounts.ContainsKey(accounts))
						{
							mapAccounts[accounts] = new List<XmlNode>();
						}
						mapAccounts[accounts].Add(node.Clone());
					}

					ALNOLIXObjectFutureMatch match = ALNOLIXObjectFutureMatch.Create(node);
					String key = String.Format("{0}_{1}_{2}", match.TDate, match.Aid, match.OrderNo);
					String subAccount = FenroDex.GetDataValue(m_subAccounts, key);

					if (!String.IsNullOrEmpty(subAccount))
					{
						String accounts = String.Format("{0}_{1}", aid, subAccount);
						if(!mapAccounts.ContainsKey(accounts))
						{
							mapAccounts[accounts] = new List<XmlNode>();
						}
						mapAccounts[accounts].Add(node);
					}
				}

				foreach(KeyValuePair<String, List<XmlNode>> kvp in mapAccounts)
				{
					SetMatchs(kvp.Value, kvp.Key);
				}
			}

			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXPortfolioProcessor::ProcessSETMATCHS xq_agent OK (aid:{0})(data:{1})", aid, xml);

			Agent.Server.LogInfoMessage(mesg.ToString(), aid, 10, m_logPath + "\\match");
		}

		/// <summary>
		/// Same parsing and sorting as SetMatch, but passes the whole list to portfolio.SetMatchs
		/// in one call.
		/// </summary>
		private void SetMatchs(List<XmlNode> nodes, string accounts)
		{
			/// 处理持仓
			String[] sp = FenroDex.GetStringSplitArray(accounts, '_');
			String account = sp.Length > 0 ? sp[0] : string.Empty;
			String subAccount = sp.Length > 1 ? sp[1] : string.Empty;

			if (!m_portfolios.ContainsKey(accounts))
			{
				m_portfolios[accounts] = new ALNOLIXPortfolioFuture();
				m_portfolios[accounts].SetExpenseArgs(m_expenseArgs);
			}

			ALNOLIXPortfolioFuture portfolio = m_portfolios[accounts];

			StringBuilder sbMesg = new StringBuilder();
			List<ALNOLIXObjectFutureMatch> lstMatchs = new List<ALNOLIXObjectFutureMatch>();
			foreach (XmlNode node in nodes)
			{
				sbMesg.AppendFormat("{0}\r\n", node.OuterXml);
				ALNOLIXObjectFutureMatch match = ALNOLIXObjectFutureMatch.Create(node);
				match.SubAccount = subAccount;
				match.MatchTimTick = GetTimeTick(match.MatchDate, match.MatchTime);
				lstMatchs.Add(match);
			}
			lstMatchs.Sort();

			portfolio.SetMatchs(lstMatchs);

			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("ALNOLIXPortfolioProcessor::SetMatchs xq_agent OK (accounts:{0})(data:{1})", accounts, sbMesg);

			Agent.Server.LogInfoMessage(mesg.ToString(), accounts, 10, m_logPath + "\\match");
		}
		/// <summary>
		/// Time is read as HHmmssfff after left-padding to nine digits; for example, "93000500"
		/// becomes "093000500", which is 09:30:00.500 on the converted date. Non-digit text makes
		/// Convert.ToInt32 throw, and out-of-range fields make the DateTime constructor throw.
		/// </summary>
		private Int64 GetTimeTick(String date, String time)
		{
			DateTime d = new DateTime();
			DJDateInfo.ConvertDate(date, out d);
			time = time.PadLeft(9, '0');
			int hour = Convert.ToInt32(time.Substring(0, 2));
			int minute = Convert.ToInt32(time.Substring(2, 2));
			int second = Convert.ToInt32(time.Substring(4, 2));
			int millisecond = Convert.ToInt32(time.Substring(6, 3));

			DateTime dt = new DateTime(d.Year, d.Month, d.Day, hour, minute, second, millisecond);
			
			return dt.Ticks;
		}
		#endregion
	}
	#endregion
}
