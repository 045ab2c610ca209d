/*
 * Tracks one OAuth broker session for an agent and keeps it alive. SETTOKEN stores the access
 * token, the live session token and its expiry tick, then runs a CHECK. CHECK also runs on every
 * idle cycle. It tickles the session through Agent.OAuth and compares the returned session token
 * and authenticated flag with the stored ones. A first session is stored and reported through
 * Agent.SetOAuthSessionChange, lost authentication clears the state through ProcessAUTH, and a
 * changed or expired session creates a new broker session that is re-tickled and sent as SETTOKEN
 * to Agent.WebSocketProcessor. All handlers share the token fields, and Agent must be set before
 * tokens are stored, since logging and session calls go through it.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Web;
using ZentaVio;

namespace CyreLia
{
	/// <summary>
	/// Acts both as a task-driven event processor, dispatching in ProcessEvent, and as an observer
	/// whose Update re-posts notifications through SendMessage.
	/// </summary>
	public class TalteVelOAuthSessionProcessor : DJEventProcessor, IDJObserver
	{
		public TalteVelOAuthSessionProcessor()
		{
		}

		public string ObserverName
		{
			get;
			set;
		}

		public TalteVelAgent Agent
		{
			get;
			set;
		}

		/// <summary>
		/// Accepts every notification, so each call that reaches Update is forwarded.
		/// </summary>
		public bool Filter(DJEventHead head, Hashtable itemMap)
		{
			return true;
		}

		/// <summary>
		/// Only the head is carried over; the item map passed in is not put into the new content.
		/// </summary>
		public void Update(DJEventHead head, Hashtable itemMap)
		{
			DJEventContent djv = new DJEventContent();
			djv.Head = head;
			SendMessage(djv);
		}

		/// <summary>
		/// Registers this processor with the shared timer service using the same config node that
		/// supplies the timer settings below.
		/// </summary>
		public override int InitializeTask()
		{
			XmlNode confNode = Config.ConfNode;
			var process = DJSingleton<DJTimerService>.Instance();
			process.AddTimeListen(confNode,this);
			// Both timer values are only read back by GetMonitorInfo.
			m_time = FenroDex.GetDataValue(confNode, "timer_time", string.Empty, 0);
			m_time_id = FenroDex.GetDataValue(confNode, "timer_id", string.Empty, 0);
			TTimeout = 10000;
			return base.InitializeTask();
		}

		/// <summary>
		/// ProcessCHECK ignores its arguments, so an empty head and map are enough; each idle cycle
		/// tickles the session whenever both tokens are set.
		/// </summary>
		public override int IdleTask()
		{
			DJEventHead djv = new DJEventHead();
			Hashtable item = new Hashtable();
			ProcessCHECK(djv, item);
			return base.IdleTask();
		}

		public override int StartTask(int threads)
		{
			return base.StartTask(threads);
		}

		public override int SuspendTask(int value)
		{
			return base.SuspendTask(value);
		}

		public override int FinishTask()
		{
			return base.FinishTask();
		}

		/// <summary>
		/// Base monitor info is appended after the timer attributes and before the opening tag is
		/// closed with "&gt;".
		/// </summary>
		public override int GetMonitorInfo(StringBuilder mesg, int type)
		{
			mesg.AppendFormat("<TalteVelOAuthSessionProcessor "); 
			mesg.AppendFormat(" timer_id='{0}'", m_time_id);
			mesg.AppendFormat(" timer_time='{0}'", m_time);
			base.GetMonitorInfo(mesg, type);
			mesg.AppendFormat(" >"); 
			mesg.AppendFormat("</TalteVelOAuthSessionProcessor>");
			return 1;
		}
		
        public override int ProcessEventBefore()
        {
            return 1;
        }

        public override int ProcessEventAfter()
        {
            return 1;
        }

        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            // Names other than the six listed fall to default and are ignored.
            string eventName = FenroDex.GetDataValue(head.EventName, string.Empty, 0);
            switch (eventName)
            {
                case "AUTH":
                    ProcessAUTH(head, itemMap);
                    break;
                case "SETTOKEN":
                    ProcessSETTOKEN(head, itemMap);
                    break;
                case "RESET":
                    ProcessRESET(head, itemMap);
                    break;
                case "CHECK":
                    ProcessCHECK(head, itemMap);
                    break;
                case "CLEAN":
                    ProcessCLEAN(head, itemMap);
                    break;
                case "TIME":
                    ProcessTIME(head, itemMap);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only logs head.Mesg as the time and head.Value as the token; no session state changes.
        /// </summary>
        private void ProcessTIME(DJEventHead head, Hashtable itemMap)
		{
			string time = head.Mesg;
			string token = head.Value;
			StringBuilder mesg = new StringBuilder();
			mesg.AppendFormat("TalteVelOAuthSessionProcessor::ProcessTIME (Token:{0})(Time:{1})", token, time);
			Agent.Server.LogInfoMessage(mesg.ToString(), "session", 10, "agent\\" + Agent.AgentName);
		}

		/// <summary>
		/// Clears local state only; callers decide whether the agent is told through
		/// SetOAuthSessionChange.
		/// </summary>
		private void Reset()
		{
			m_access_token = string.Empty;
			m_live_session_token = string.Empty;
			m_session_token = string.Empty;
			m_live_session_token_expire_tick = 0;
			m_authenticated = 0;
		}

		/// <summary>
		/// Keeps only the last four characters of values longer than eight. For example,
		/// "abcdefghij" (10 chars) gives "***ghij", a 5-char value gives "***", and null or empty
		/// is returned unchanged.
		/// </summary>
		private static string MaskToken(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			return value.Length > 8 ? "***" + value.Substring(value.Length - 4) : "***";
		}

		/// <summary>
		/// Expects head.Value = access token, head.Mesg = live session token and djv.Obj = boxed
		/// long expiry tick. A null or non-long Obj makes the cast throw before any field is
		/// logged.
		/// </summary>
		private void ProcessSETTOKEN(DJEventHead head, Hashtable itemMap)
		{
			DJEventContent djv = FenroDex.GetDJEventContent(head, itemMap);
			m_access_token = head.Value;
			m_live_session_token =  head.Mesg;
			m_live_session_token_expire_tick = (long)djv.Obj;
			string expires = string.Empty;
			if (m_live_session_token_expire_tick > 0)
			{
				// The tick is a DateTime tick count (100 ns units), so it converts straight back
				// into a date for the log text; 0 means no expiry and leaves the text empty.
				DateTime ds = new DateTime(m_live_session_token_expire_tick);
				expires = string.Format("{0} {1}", DJDateInfo.GetDateInfo(ds, 1), DJDateInfo.GetTimeInfo(ds, 10));
			}
			StringBuilder mesg00 = new StringBuilder();
			mesg00.AppendFormat("TalteVelOAuthSessionProcessor::ProcessSETTOKEN OK (access_token:{0})(live_session_token:{1}(live_session_expire:{2})(session_token:{3})",
				MaskToken(m_access_token), MaskToken(m_live_session_token), expires, MaskToken(m_session_token));
			Agent.Server.LogInfoMessage(mesg00.ToString(), "session", 10, "agent\\" + Agent.AgentName);
			StringBuilder mesg01 = new StringBuilder();
			mesg01.AppendFormat("TalteVelOAuthSessionProcessor::ProcessSETTOKEN OK (access_token:{0})(live_session_token:{1}(live_session_expire:{2})(session_token:{3})",
				MaskToken(m_access_token), MaskToken(m_live_session_token), expires, MaskToken(m_session_token));
			Agent.Server.LogInfoMessage(mesg01.ToString(), "change", 10, "agent\\" + Agent.AgentName);
			// Tickles the new token at once instead of waiting for the next idle cycle.
			ProcessCHECK(head, itemMap);
		}

		private void ProcessRESET(DJEventHead head, Hashtable itemMap)
		{
		}

		private void ProcessCLEAN(DJEventHead head, Hashtable itemMap)
		{
			Reset();
			StringBuilder mesg = new StringBuilder();
			// Reset runs first, so this line logs the cleared values: empty strings and
			// authenticated 0.
			mesg.AppendFormat("TalteVelOAuthSessionProcessor::ProcessCLEAN OK (access_token:{0})(live_session_token:{1}(session_token:{2})(authenticated:{3})", m_access_token, m_live_session_token, m_session_token, m_authenticated);
			Agent.Server.LogInfoMessage(mesg.ToString(), "session", 10, "agent\\" + Agent.AgentName);
		}

		/// <summary>
		/// Reached from an AUTH event and from ProcessCHECK when a tickle reports not
		/// authenticated. Either way the state is cleared and the agent gets empty tokens with
		/// authenticated 0.
		/// </summary>
		private void ProcessAUTH(DJEventHead head, Hashtable itemMap)
		{
			Reset();
			StringBuilder mesg00 = new StringBuilder();
			mesg00.AppendFormat("TalteVelOAuthSessionProcessor::ProcessAUTH Other Broker Session Error ");
			Agent.Server.LogInfoMessage(mesg00.ToString(), "change", 10, "agent\\" + Agent.AgentName);
			StringBuilder mesg01 = new StringBuilder();
			mesg01.AppendFormat("TalteVelOAuthSessionProcessor::ProcessAUTH Other Broker Session Error ");
			Agent.Server.LogInfoMessage(mesg01.ToString(), "all", 10, "agent\\" + Agent.AgentName);
			Agent.SetOAuthSessionChange(string.Empty, string.Empty, 0);
		}
		
		/// <summary>
		/// Does nothing, not even logging, unless both the access token and the live session token
		/// are set. After a successful tickle it picks one case and sets ischange: 100 for a first
		/// session, 1 for lost authentication, 2 for a changed session and 3 for an expired
		/// session. Cases 2 and 3 rebuild the broker session. A failed first tickle changes
		/// nothing.
		/// </summary>
		private void ProcessCHECK(DJEventHead head, Hashtable itemMap)
		{
			// After a new broker session, up to 6 tickles are tried and each failure sleeps 1000
			// ms. Six failures therefore block this thread about 6000 ms.
			int number = 6;
			int sleeptime = 1000;
			// Snapshots the stored values so they can be compared and logged as old_ after the
			// fields change.
			string session_token = m_session_token;
			int authenticated = m_authenticated;
			int expire = 0;
			// Expiry counts only when a tick is known. A tick of 0 never expires.
			if (m_live_session_token_expire_tick > 0 && DateTime.Now.Ticks > m_live_session_token_expire_tick)
			{
				expire = 1;
			}
			string expires = string.Empty;
			if (m_live_session_token_expire_tick > 0)
			{
				DateTime ds = new DateTime(m_live_session_token_expire_tick);
				expires = string.Format("{0} {1}", DJDateInfo.GetDateInfo(ds, 1), DJDateInfo.GetTimeInfo(ds, 10));
			}
			int ischange = 0;
			if (!string.IsNullOrEmpty(m_access_token) && !string.IsNullOrEmpty(m_live_session_token))
			{
				TalteVelOAuth.TickleBundle bundle = Agent.OAuth.SessionTickle(m_live_session_token, m_access_token);
				if (bundle.isOk)
				{
					int ischangesession = 0;
					string result_session = bundle.session;
					int result_authenticated = bundle.authenticated ? 1 :0;
					// For example, stored "A"/1 with tickle result "A"/1 and no expiry skips every
					// branch; only the final log is written, with authChange 0.
					if (session_token != result_session || authenticated != result_authenticated|| expire == 1)
					{
						// An empty stored session means no session has been accepted yet, so the
						// tickle result is adopted as is.
						if (string.IsNullOrEmpty(session_token))
						{
							ischange = 100;
							m_session_token = result_session;
							m_authenticated = result_authenticated;
							StringBuilder mesg00 = new StringBuilder();
							mesg00.AppendFormat("TalteVelOAuthSessionProcessor::ProcessCHECK First Broker Session OK (access_token:{0})(live_session_token:{1})(live_session_expire:{2})(session_token:{3})(authenticated:{4})",
								MaskToken(m_access_token), MaskToken(m_live_session_token), expires, MaskToken(m_session_token), m_authenticated);
							Agent.Server.LogInfoMessage(mesg00.ToString(), "change", 10, "agent\\" + Agent.AgentName);
							Agent.SetOAuthSessionChange(m_access_token,m_session_token,m_authenticated);
						}
						else if(result_authenticated == 0)
						{
							// The stored session exists but the server reports it unauthenticated.
							// A fresh empty event is built only to satisfy ProcessAUTH's
							// signature.
							ischange = 1;
							StringBuilder mesg00 = new StringBuilder();
							mesg00.AppendFormat("TalteVelOAuthSessionProcessor::ProcessCHECK Other Broker Session Error 1 (access_token:{0})(live_session_token:{1})(live_session_expire:{2})(session_token:{3})(authenticated:{4})",
								MaskToken(m_access_token), MaskToken(m_live_session_token), expires, MaskToken(m_session_token), m_authenticated);
							Agent.Server.LogInfoMessage(mesg00.ToString(), "change", 10, "agent\\" + Agent.AgentName);
							DJEventContent djv = new DJEventContent();
							ProcessAUTH(djv.Head, FenroDex.GetDJEventItemMap(djv));
						}
						else
						{
							// Authenticated but the session differs or the live token expired;
							// expiry takes precedence in the code recorded.
							if (expire == 1)
							{
								ischange = 3;
							}
							else
							{
								ischange = 2;
							}
							ischangesession = 1;
						}
						
						if (ischangesession == 1)
						{
							string access_token = string.Empty;
							string session = string.Empty;
							long tick = 0;
							int compete = 6;
							// Only the returned session and tick are kept on success; a non-empty
							// error string means failure.
							string error = Agent.CreateBrokerSession(string.Empty, string.Empty, 20000,compete,
							ref access_token, ref session, ref tick);
							if (!string.IsNullOrEmpty(error))
							{
								StringBuilder mesg00 = new StringBuilder();
								mesg00.AppendFormat("TalteVelOAuthSessionProcessor::ProcessCHECK Chnage Session ({0}) Error ", ischange);
								Agent.Server.LogInfoMessage(mesg00.ToString(), "change", 10, "agent\\" + Agent.AgentName);
								// Reset runs before the notification, so the agent receives empty
								// tokens and 0.
								Reset();
								Agent.SetOAuthSessionChange(m_access_token, m_session_token, m_authenticated);
							}
							else
							{
								m_live_session_token = session;
								m_live_session_token_expire_tick = tick;
								expires = string.Empty;
								if (m_live_session_token_expire_tick > 0)
								{
									DateTime ds = new DateTime(m_live_session_token_expire_tick);
									expires = string.Format("{0} {1}", DJDateInfo.GetDateInfo(ds, 1), DJDateInfo.GetTimeInfo(ds, 10));
								}
								bool isok = false;
								// Stops at the first successful tickle and adopts its session and
								// authenticated flag; bundle then holds the last attempt, which
								// the final log reports.
								for(int i = 0;i < number; ++i)
								{
									if (!isok)
									{
										bundle = Agent.OAuth.SessionTickle(m_live_session_token,m_access_token);
										isok = bundle.isOk;
										if (!isok)
										{
											System.Threading.Thread.Sleep(sleeptime);
										}
										else
										{
											m_session_token = bundle.session;
											m_authenticated = bundle.authenticated ? 1 : 0;
											break;
										}
									}
								}
								StringBuilder mesg00 = new StringBuilder();
								mesg00.AppendFormat("TalteVelOAuthSessionProcessor::ProcessCHECK Chnage Session {0} OK (access_token:{1})(live_session_token:{2})(live_session_expire:{3})(session_token:{4})(authenticated:{5})(OK:{6})",
									ischange,
									MaskToken(m_access_token), MaskToken(m_live_session_token), expires, MaskToken(m_session_token), m_authenticated,isok);
								Agent.Server.LogInfoMessage(mesg00.ToString(), "change", 10, "agent\\" + Agent.AgentName);
								if (isok)
								{
									// The new token is pushed only when the session is non-blank
									// and authenticated is 1. Here Mesg carries the session token,
									// not the live session token.
									if (!string.IsNullOrWhiteSpace(m_session_token) &&
										m_authenticated == 1)
									{
										DJEventContent ds = new DJEventContent();
										ds.Head.EventName = "SETTOKEN";
										ds.Head.Value = m_access_token;
										ds.Head.Mesg = m_session_token;
										Agent.WebSocketProcessor.SendMessage(ds);
									}
									else
									{
										Reset();
										Agent.SetOAuthSessionChange(string.Empty, string.Empty, 0);										
									}
								}
								else
								{
									Reset();
									Agent.SetOAuthSessionChange(string.Empty, string.Empty, 0);
								}
							}
						}
					}
					// bundle may have been replaced by the retry loop, so response reflects the
					// last tickle made, while new_ values come from the first one.
					StringBuilder mesg01 = new StringBuilder();
					mesg01.AppendFormat("TalteVelOAuthSessionProcessor::ProcessCHECK OK (authChange:{0})(session_token:{1})(authenticated:{2}) \r\n", ischange, MaskToken(m_session_token), m_authenticated);
					mesg01.AppendFormat("(access_token:{0})(live_session_token:{1})(live_session_expire:{2})\r\n", MaskToken(m_access_token), MaskToken(m_live_session_token), expires);
					mesg01.AppendFormat("(old_session_token:{0})(new_session_token:{1})\r\n", MaskToken(session_token), MaskToken(result_session));
					mesg01.AppendFormat("(old_authenticated:{0})(new_authenticated:{1})\r\n", authenticated, result_authenticated);
					mesg01.AppendFormat("(response:{0})\r\n", bundle.response);
					Agent.Server.LogInfoMessage(mesg01.ToString(), "session", 10, "agent\\" + Agent.AgentName);
				}
			}
		}

		/// <summary>
		/// Timer settings from config, kept as text for monitor output only.
		/// </summary>
		private string m_time = string.Empty;
		private string m_time_id = string.Empty;
		private string m_access_token = string.Empty;
        private string m_live_session_token = string.Empty;
        /// <summary>
        /// Empty until the first successful tickle; ProcessCHECK uses that to tell a first session
        /// from a change.
        /// </summary>
        private string m_session_token = string.Empty;
        private long m_live_session_token_expire_tick = 0;
        /// <summary>
        /// Either 0 or 1, mirroring the tickle's authenticated flag.
        /// </summary>
        private int m_authenticated = 0;
		
	}
}
