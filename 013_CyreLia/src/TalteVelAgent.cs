/*
 * Drives one broker OAuth login and session for a host server, and answers the host's account,
 * trade, position and market-data queries. Calls that touch the session post named events through
 * SendMessage, then block on a numbered future in m_futures. The ProcessEvent handlers complete
 * that future on the event thread, so caller and handler meet only through the token and the
 * shared m_oAuthState. Login runs on dedicated STA threads that host the account, alert and login
 * forms; the form callbacks start worker threads that create the broker session, load accounts and
 * subscriptions, and report back through EMESSAGE or OKMESSAGE events carrying the same token.
 * Query methods read the current tokens from m_oAuthState, call TalteVelOAuth in a bounded retry
 * loop, and wrap the JSON or an error code in a Result XML string. InitializeTask must run first,
 * because it builds m_oAuth, m_oAuthState and the two child processors that the other members use.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Windows.Forms;

using ZentaVio;
using TalteVelUI;
using LitJson;

namespace CyreLia
{
    /// <summary>
    /// Acts as an event processor: its own events arrive through ProcessEvent on the processor's
    /// thread, while the public methods may be called from other threads and hand work over with
    /// SendMessage. As an IDJObserver it also relays events it observes into its own queue.
    /// </summary>
    public class TalteVelAgent : DJEventAgendaProcessor, IDJObserver
    {
        /// <summary>
        /// Serializes the form-based flows (Logout, LaunchSubscriptionAlert, LaunchLoginAlert,
        /// LaunchAccount and the login-form branch of LaunchLogin2), so only one of them waits on a
        /// form at a time. Monitor locks are re-entrant, so LaunchLoginAlert can call LaunchLogin2
        /// while it already holds this lock.
        /// </summary>
        private object m_lockObj                                                        = new object();

        /// <summary>
        /// Attempt count and pause in milliseconds shared by every retry loop in this class;
        /// InitializeTask may override both from UI/APIRetry. Each loop sleeps after every failed
        /// attempt, the last one included. With the defaults, a call that keeps failing costs six
        /// attempts and six 500 ms pauses, about three seconds plus the time of the calls.
        /// </summary>
        private int m_retryCount                                                        = 6;
        private int m_retrySleep                                                        = 500 ;
        /// <summary>
        /// The UI element of the configuration, set in InitializeTask. Retry settings, portfolio
        /// account types, the form configurations and the subscription rules are all read from it.
        /// </summary>
        private XmlNode m_uiConfigNode                                                  = null;

        /// <summary>
        /// Sets used as lookups, with each key also stored as its value. Paper and fin account
        /// types come from the PortfolioAccounts attributes. Fin account ids are collected during
        /// login for accounts whose type matches a fin type, and CheckFinAccount maps those ids to
        /// "All".
        /// </summary>
        private Dictionary<string, string> m_portfolioAccountsPaperTypes                = new Dictionary<string,string>();
        private Dictionary<string, string> m_portfolioAccountsFinTypes                  = new Dictionary<string,string>();
        /// <summary>
        /// Filled in LoginFormNavigationCompleted and not cleared by ProcessCLEAN, so ids recorded
        /// at an earlier login stay mapped to "All".
        /// </summary>
        private Dictionary<string, string> m_portfolioAccountsFinAccounts               = new Dictionary<string,string>();

        /// <summary>
        /// Field names that MarkDataSnapshot insists on seeing in a reply whenever the caller asked
        /// for them. They come from the comma list in the Snapshot element's must attribute.
        /// </summary>
        private string[] m_snapshotFields                                               = new string[0];

        /// <summary>
        /// Only written into log lines at the end of LoginFormNavigationCompleted.
        /// </summary>
        private string m_loginFormCloseKind                                             = "2";

        /// <summary>
        /// Read first from the root configuration, then overridden by the value attribute of
        /// UI/CheckOtherSession when that is present. The title and message are read from the same
        /// node.
        /// </summary>
        private string m_checkOtherSession                                              = "1";
        private string m_checkOtherSessionTitle                                         = string.Empty;
        private string m_checkOtherSessionMessage                                       = string.Empty;

        /// <summary>
        /// When "1", an error that a waiting caller receives through its future is also passed to
        /// ErrorCallback. Otherwise only errors without a future token reach the callback. Loaded
        /// from the LOGINMESSAGEMSN message entry.
        /// </summary>
        private string m_loginErrorMessageMsn                                           = string.Empty;

        /// <summary>
        /// Suffix for timer ids and log folders, so several agents in one process keep separate
        /// timers and logs. It must be set before InitializeTask, which writes it into the timer
        /// ids.
        /// </summary>
        private string m_agentName                                                      = string.Empty;

        /// <summary>
        /// Meeting point between a thread that posts an event and the handler or form callback that
        /// answers it. The caller calls InitFuture with a token, passes the token in the event,
        /// blocks in GetFuture with a timeout, then calls ClearFuture. The answering side calls
        /// SetFuture with the same token and a string result.
        /// </summary>
        private DJFutureManager<string> m_futures                                       = new DJFutureManager<string>();
        private string m_futurePrefix                                                   = string.Empty; 
        /// <summary>
        /// Counter behind CheckOutFutureToken. It is advanced with Interlocked, so concurrent
        /// callers get distinct tokens.
        /// </summary>
        private int m_futureToken                                                       = 0;
        /// <summary>
        /// Path of the persisted OAuth state. It is only filled when the stateSave setting is
        /// non-empty.
        /// </summary>
        private string m_oAuthStateFilename                                             = string.Empty;


        /// <summary>
        /// Shared session state: tokens and their secret, session, authenticated flag, accounts,
        /// selected account and subscriptions. Event handlers and login worker threads write it,
        /// and public query methods read it directly on the caller's thread.
        /// </summary>
        private TalteVelOAuthState  m_oAuthState                                      = null;

        /// <summary>
        /// OAuth and REST client for the broker API; every network call in this class goes through
        /// it.
        /// </summary>
        private TalteVelOAuth m_oAuth                                                 = null;
        private List<DJAgenda> m_agendas                                                = new List<DJAgenda>();

        /// <summary>
        /// Child processors fed through their own SendMessage. The session processor receives
        /// SETTOKEN and CLEAN. The web-socket processor receives SETTOKEN, CLEAN, ADDTOPICMK and
        /// REMOVETOPICMK.
        /// </summary>
        private TalteVelOAuthSessionProcessor m_authSessionProcessor                  = null;
        private TalteVelOAuthWebSocketProcessor m_webSocketProcessor                  = null;


        /// <summary>
        /// Host server used for the message table, the JSON helpers, configuration values and
        /// logging. It must be assigned before InitializeTask, which reads from it straight away.
        /// </summary>
        public TalteVelServer Server { get; set; }

        /// <summary>
        /// Error and OK callbacks receive the agent name, the object name, the code looked up for
        /// the message id, and the Data XML text.
        /// </summary>
        public TalteVelAgentErrorCallback ErrorCallback { get; set; }
        public TalteVelAgentOKCallback OKCallback { get; set; }
        /// <summary>
        /// Receives the agent name and the raw JSON of each web-socket message.
        /// </summary>
        public TalteVelAgentWebSocketCallback WebSocketCallback { get; set; }


        public TalteVelOAuthState OAuthState { get { return m_oAuthState; } }
        public TalteVelOAuth OAuth { get { return m_oAuth; } }

        public TalteVelOAuthSessionProcessor AuthSessionProcessor { get { return m_authSessionProcessor; } }
        public TalteVelOAuthWebSocketProcessor WebSocketProcessor { get { return m_webSocketProcessor; } }

        public string AgentName { get { return m_agentName; }  set { m_agentName = value; } }

        public string ObserverName { get; set; }
        /// <summary>
        /// Accepts every observed event.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap) { return true; }
        /// <summary>
        /// Relays an observed event into this agent's own queue. Only the head is copied; the item
        /// map is not passed on.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = new DJEventContent();
            content.Head = head;

            SendMessage(content);
        }

        /// <summary>
        /// Reads the configuration and builds the agendas, the OAuth client, the state and both
        /// child processors, then initializes the base processor. The order matters: m_agentName
        /// must already be set, and the Session and WebSocket timer ids are rewritten in their
        /// config nodes before the child processors read those nodes.
        /// </summary>
        public override int InitializeTask()
        {
            int flag = 0;
            int rt = 1;
            XmlNode tNode = null;
            XmlNodeList tNodeList = null;

            XmlNode confNode = Config.ConfNode;

            // The LOGINMESSAGEMSN/ERROR text becomes m_loginErrorMessageMsn; the current value is
            // passed as the fallback.
            string logMapStr = Server.WebService.GetMessage("LOGINMESSAGEMSN", "ERROR");
            m_loginErrorMessageMsn = FenroDex.GetDataValue(logMapStr, m_loginErrorMessageMsn);

            // Snapshot/must is a comma list; for example "a,b" yields the required fields a and b.
            XmlNode snapshotNode = confNode.SelectSingleNode("Snapshot");
            string snapshotFieldsFixed = FenroDex.GetDataValue(snapshotNode, "must", string.Empty);
            m_snapshotFields = FenroDex.GetStringSplitArray(snapshotFieldsFixed, ',');


            // Root-level checkOtherSession is read first; the UI/CheckOtherSession node below can
            // override it.
            m_checkOtherSession = FenroDex.GetDataValue(confNode, "checkOtherSession", m_checkOtherSession);


            // The configuration must contain a UI element, because the next line dereferences the
            // node that is found here.
            m_uiConfigNode = Config.ConfNode.SelectSingleNode("UI");
            XmlNode apiRetryNode = m_uiConfigNode.SelectSingleNode("APIRetry");
            // APIRetry attributes override the retry count and sleep; the current values are
            // passed in as fallback strings.
            m_retryCount = FenroDex.GetDataValueInt(apiRetryNode, "count", m_retryCount.ToString());
            m_retrySleep = FenroDex.GetDataValueInt(apiRetryNode, "sleep", m_retrySleep.ToString());

            XmlNode portFolioNode = m_uiConfigNode.SelectSingleNode("PortfolioAccounts");
            // Each comma-separated paper type becomes a key of the lookup, and duplicates collapse
            // into one entry.
            string portfolioAccountsPaperTypes = FenroDex.GetDataValue(portFolioNode, "paperType", string.Empty);
            string[] portfolioAccountsPaperTypesArr = FenroDex.GetStringSplitArray(portfolioAccountsPaperTypes, ',');
            for(int i = 0; i < portfolioAccountsPaperTypesArr.Length; i++)
            {
                string key = portfolioAccountsPaperTypesArr[i];
                m_portfolioAccountsPaperTypes[key] = key;
            }

            // Fin types are later matched against the upper-cased account type with the
            // dictionary's default, case-sensitive comparer. So only types written in upper case
            // here can ever match.
            string portfolioAccountsFinTypes = FenroDex.GetDataValue(portFolioNode, "finType", string.Empty);
            string[] portfolioAccountsFinTypesArr = FenroDex.GetStringSplitArray(portfolioAccountsFinTypes, ',');
            for(int i = 0; i < portfolioAccountsFinTypesArr.Length; i++)
            {
                string key = portfolioAccountsFinTypesArr[i];
                m_portfolioAccountsFinTypes[key] = key;
            }

            // These attributes override the root-level checkOtherSession and set the title and
            // message, each keeping its current value as the fallback.
            XmlNode checkOtherSessionNode = m_uiConfigNode.SelectSingleNode("CheckOtherSession");
            m_checkOtherSession = FenroDex.GetDataValue(checkOtherSessionNode, "value", m_checkOtherSession);
            m_checkOtherSessionTitle = FenroDex.GetDataValue(checkOtherSessionNode, "title", m_checkOtherSessionTitle);
            m_checkOtherSessionMessage = FenroDex.GetDataValue(checkOtherSessionNode, "message", m_checkOtherSessionMessage);


            // Any non-empty stateSave value turns persistence on. The file path does not come from
            // configuration; GetStateFilename fixes it next to the assembly.
            string saveState = FenroDex.GetDataValue(confNode, "stateSave", string.Empty);
            if (!string.IsNullOrEmpty(saveState))
            {
                m_oAuthStateFilename = GetStateFilename();
            } 
            // Each Times/Time node becomes an agenda. Its running-state changes come back into
            // this agent as STATUSCHANGERUNNING events.
            tNodeList = confNode.SelectNodes("Times/Time");
            for (int i = 0; i < tNodeList.Count; i++)
            {
                tNode =  tNodeList[i];

                string timerId = FenroDex.GetDataValue(tNode, "timer_id", string.Empty);
                timerId = string.Format("{0}_{1}", timerId, m_agentName);
                DJAgenda aAgenda = new DJAgenda();
                aAgenda.Config.SetConfig(tNode);
                // The callback copies the head and items into a new event and renames it, so the
                // agenda's notification is handled on this agent's event thread rather than the
                // agenda's own.
                aAgenda.CallbackChangeRunning = (head, itemMap) =>{
                    DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
                    content.Head.EventName = "STATUSCHANGERUNNING";
                    SendMessage(content);
                };
                aAgenda.Push = 0;
                aAgenda.InitializeService();
                aAgenda.Push = 1;

                m_agendas.Add(aAgenda);
            }

            // The OAuth client gets back-references to the server and this agent before Init runs.
            m_oAuth = new TalteVelOAuth();
            m_oAuth.Server = Server;
            m_oAuth.Agent = this;
            m_oAuth.Init();

            // When a state file is configured, the saved state is loaded; a null result from Load
            // is replaced by a fresh state.
            if (!string.IsNullOrEmpty(m_oAuthStateFilename))
            {
                m_oAuthState = TalteVelOAuthState.Load(m_oAuthStateFilename) ?? new TalteVelOAuthState();
            } else
            {
                m_oAuthState = new TalteVelOAuthState();
            }

            // The Session node's timer_id is rewritten in place before the session processor reads
            // the node. For example "sess" on agent "A" becomes "sess_A". Running InitializeTask a
            // second time on the same configuration would append the suffix again.
            tNode = confNode.SelectSingleNode("Session");
            string sessionTimerId = FenroDex.GetDataValue(tNode, "timer_id", string.Empty);
            sessionTimerId = string.Format("{0}_{1}", sessionTimerId, m_agentName);
            FenroDex.SetAttribute(tNode, "timer_id", sessionTimerId);

            // The session processor is configured and initialized here but only started in
            // StartTask.
            m_authSessionProcessor = new TalteVelOAuthSessionProcessor();
            m_authSessionProcessor.Config.SetConfig(tNode);
            m_authSessionProcessor.Agent = this;
            m_authSessionProcessor.InitializeTask();

            // The WebSocket node gets the same per-agent timer_id suffix as the Session node
            // before its processor is built.
            tNode = confNode.SelectSingleNode("WebSocket");
            string webSocketTimerId = FenroDex.GetDataValue(tNode, "timer_id", string.Empty);
            webSocketTimerId = string.Format("{0}_{1}", webSocketTimerId, m_agentName);
            FenroDex.SetAttribute(tNode, "timer_id", webSocketTimerId);

            m_webSocketProcessor = new TalteVelOAuthWebSocketProcessor();
            m_webSocketProcessor.Config.SetConfig(tNode);
            m_webSocketProcessor.Agent = this;
            m_webSocketProcessor.InitializeTask();

            if (rt == 1)
            {
                // Base initialization runs last, after the children exist, and its result becomes
                // the method's result.
                flag = base.InitializeTask();
            }

            return flag;
        }

        /// <summary>
        /// Builds state/state.json under the folder of the running assembly; for example an
        /// assembly in C:\app gives C:\app\state\state.json. The folder is not created here.
        /// </summary>
        private string GetStateFilename()
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            string assemblyPath = System.IO.Path.GetDirectoryName(thisAssembly.Location);
            assemblyPath = System.IO.Path.Combine(assemblyPath, "state");
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(assemblyPath, "state.json"));
        }
        /// <summary>
        /// The children are started before the base processor. The null checks cover a start
        /// without a prior InitializeTask.
        /// </summary>
        public override int StartTask(int threads)
        {
            if(m_authSessionProcessor != null) { m_authSessionProcessor.StartTask(threads); }
            if(m_webSocketProcessor != null) { m_webSocketProcessor.StartTask(threads); }
            return base.StartTask(threads);
        }
        /// <summary>
        /// Suspend runs in the opposite order to start: web socket, then session, then the base
        /// processor.
        /// </summary>
        public override int SuspendTask(int value)
        {
            if (m_webSocketProcessor != null) { m_webSocketProcessor.SuspendTask(value); }
            if (m_authSessionProcessor != null) { m_authSessionProcessor.SuspendTask(value); }
            return base.SuspendTask(value);
        }
        /// <summary>
        /// Finish uses the same order as suspend and logs before the base processor finishes.
        /// </summary>
        public override int FinishTask()
        {
            if (m_webSocketProcessor != null) { m_webSocketProcessor.FinishTask(); }
            if (m_authSessionProcessor != null) { m_authSessionProcessor.FinishTask(); }

            StringBuilder mm = new StringBuilder();
            mm.AppendFormat("TalteVelAgent::FinishTask OK");
            Server.LogInfoMessage(mm.ToString(), "login", 10, "agent\\" + m_agentName);

            return base.FinishTask();
        }
        /// <summary>
        /// Writes the monitor element: base attributes go inside the opening tag, then each child's
        /// monitor output is nested inside it. The method returns 1 in every case.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<TalteVelAgent ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            if (m_webSocketProcessor != null) { m_webSocketProcessor.GetMonitorInfo(mesg, type); }
            if (m_authSessionProcessor != null) { m_authSessionProcessor.GetMonitorInfo(mesg, type); }

            mesg.AppendFormat("</TalteVelAgent>");

            return 1;
        }
        /// <summary>
        /// This hook and ProcessEventAfter bracket every handled event with measure slot 0, timing
        /// the handlers.
        /// </summary>
        public override int ProcessEventBefore()
        {
            Measure.Start(0);
            return 1;
        }
        public override int ProcessEventAfter()
        {
            Measure.Stop(0);
            return 1;
        }
        /// <summary>
        /// Dispatches queued events by name. Names that are not listed are ignored.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            switch (head.EventName)
            {
                case "EMESSAGE":
                    {
                        ProcessEMESSAGE(head, itemMap);
                    }
                    break;
                case "OKMESSAGE":
                    {
                        ProcessOKMESSAGE(head, itemMap);
                    }
                    break;
                case "WEBSOCKETMESSAGE":
                    {
                        ProcessWEBSOCKETMESSAGE(head, itemMap);
                    }
                    break;
                case "OAUTHSESSIONCREATEBROKER":
                    {
                        ProcessOAUTHSESSIONCREATEBROKER(head, itemMap);
                    }
                    break;
                case "OAUTHACCOUNTINFO":
                    {
                        ProcessOAUTHACCOUNTINFO(head, itemMap);
                    }
                    break;
                case "OAUTHACCOUNTSUBSCRIPTIONS":
                    {
                        ProcessOAUTHACCOUNTSUBSCRIPTIONS(head, itemMap);
                    }
                    break;
                case "OAUTHSESSIONCHANGE":
                    {
                        ProcessOAUTHSESSIONCHANGE(head, itemMap);
                    }
                    break;
                case "CLEAN":
                    {
                        ProcessCLEAN(head, itemMap);
                    }
                    break;
                case "STATUSCHANGERUNNING":
                    {
                        ProcessSTATUSCHANGERUNNING(head, itemMap);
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
        /// Posts an error result for handling on the event thread. Head.Value packs
        /// "objName:id:future_token", for example "login:CPAPI_X:42", and ProcessEMESSAGE splits it
        /// back on ':'. None of the three parts may contain a colon, or the fields shift.
        /// </summary>
        public void SetEMessage(string access_token, string objName, string id, string data, string future_token)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "EMESSAGE";
            content.Head.Value = string.Format("{0}:{1}:{2}", objName, id, future_token);
            content.Head.Mesg = data;

            SendMessage(content);
        }
        /// <summary>
        /// Builds a Data element with state -1, using the message table and the current state, then
        /// posts it.
        /// </summary>
        public void SetEMessage(string access_token, string objName, string id, string future_token)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<Data ");
            CreateMessage(sb, "-1", m_oAuthState, access_token, objName, id);
            sb.AppendFormat("/>");

            SetEMessage(access_token, objName, id, sb.ToString(), future_token);
        }
        public void SetOKMessage(string access_token, string objName, string id, string data, string future_token)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "OKMESSAGE";
            content.Head.Value = string.Format("{0}:{1}:{2}", objName, id, future_token);
            content.Head.Mesg = data;

            SendMessage(content);
        }
        /// <summary>
        /// Same as the error variant, but with state 0, and the result goes to the OK handler.
        /// </summary>
        public void SetOKMessage(string access_token, string objName, string id, string future_token)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<Data ");
            CreateMessage(sb, "0", m_oAuthState, access_token, objName, id);
            sb.AppendFormat("/>");

            SetOKMessage(access_token, objName, id, sb.ToString(), future_token);
        }
        /// <summary>
        /// Appends the attributes shared by all result elements: the token given by the caller, the
        /// stored access token and session, a state flag, the object name, and the code and text
        /// looked up for id. Any {%ID%} in the text is replaced by the current account; for example
        /// "Account {%ID%}" for account A becomes "Account A". Values are placed inside single
        /// quotes as they are.
        /// </summary>
        private void CreateMessage(StringBuilder sb, string state, TalteVelOAuthState agentState, string access_token, string objName, string id)
            {
            string code = Server.WebService.GetMessage(id, "CODE");
            string message = Server.WebService.GetMessage(id, "MSG");

            string account = m_oAuthState.Account;
            message = message.Replace("{%ID%}", account);

            sb.AppendFormat(" new_access_token='{0}' access_token='{1}' broker_session='{2}' state='{3}'  objName='{4}' code='{5}' message='{6}' ", access_token, agentState.AccessToken, agentState.Session, state, objName, code, message);
        }
        /// <summary>
        /// Packs the tokens into the head and the JSON into Obj, so the text is not split or parsed
        /// on the way.
        /// </summary>
        public void SetWebSocketMessage(string access_token, string session_token, string data)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "WEBSOCKETMESSAGE";
            content.Head.Value = access_token;
            content.Head.Mesg = session_token;
            content.Obj = data;

            SendMessage(content);
        }
        /// <summary>
        /// Posts a session change with authenticated in Head.Type. ProcessOAUTHSESSIONCHANGE treats
        /// a change from 1 to 0 as lost authentication.
        /// </summary>
        public void SetOAuthSessionChange(string access_token, string session, int authenticated)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "OAUTHSESSIONCHANGE";
            content.Head.Value = access_token;
            content.Head.Mesg = session;
            content.Head.Type = authenticated;

            SendMessage(content);
        }
        /// <summary>
        /// Only queues CLEAN. Logout and the state reset happen later on the event thread, so state
        /// read right after Clear may still be the old state.
        /// </summary>
        public void Clear()
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "CLEAN";
            SendMessage(content);
        }

        /// <summary>
        /// Missing parts of the packed value default to empty. When a future token is present, the
        /// waiting caller receives the Data XML as its result. The error callback fires only for
        /// unsolicited errors, or in addition when m_loginErrorMessageMsn is "1".
        /// </summary>
        private void ProcessEMESSAGE(DJEventHead head, Hashtable itemMap)
        {
            string[] values = FenroDex.GetStringSplitArray(head.Value, ':');
            string objName = values.Length > 0 ? values[0] : string.Empty;
            string id = values.Length > 1 ? values[1] : string.Empty;
            string futureToken = values.Length > 2 ? values[2] : string.Empty;

            string mesg = head.Mesg;
            string code = Server.WebService.GetMessage(id, "CODE");
            string message = Server.WebService.GetMessage(id, "MSG");

            if (!string.IsNullOrEmpty(futureToken))
            {
                m_futures.SetFuture(futureToken, mesg);
            }

            if (string.IsNullOrEmpty(futureToken) || m_loginErrorMessageMsn == "1")
            {
                if (ErrorCallback != null)
                {
                    ErrorCallback(m_agentName, objName, code, mesg);
                }
            }

            StringBuilder rs = new StringBuilder();
            rs.AppendFormat("TalteVelAgent::ProcessEMESSAGE OK (objName:{0})(code:{1})(message:{2})(data:{3})(future:{4})(callback:{5})(loginErrorMessageMsn:{6})", objName, code, message, mesg, futureToken, ErrorCallback, m_loginErrorMessageMsn);
            Server.LogInfoMessage(rs.ToString(), "err", 10, "message\\" + m_agentName);
        }
        /// <summary>
        /// Unlike the error path, the OK callback fires whether or not a caller is waiting on the
        /// future.
        /// </summary>
        private void ProcessOKMESSAGE(DJEventHead head, Hashtable itemMap)
        {
            string[] values = FenroDex.GetStringSplitArray(head.Value, ':');
            string objName = values.Length > 0 ? values[0] : string.Empty;
            string id = values.Length > 1 ? values[1] : string.Empty;
            string futureToken = values.Length > 2 ? values[2] : string.Empty;

            string mesg = head.Mesg;
            string code = Server.WebService.GetMessage(id, "CODE");
            string message = Server.WebService.GetMessage(id, "MSG");

            if (!string.IsNullOrEmpty(futureToken))
            {
                m_futures.SetFuture(futureToken, mesg);
            }

            if (OKCallback != null)
            {
                OKCallback(m_agentName, objName, code, mesg);
            }


            StringBuilder rs = new StringBuilder();
            rs.AppendFormat("TalteVelAgent::ProcessOKMESSAGE OK (objName:{0})(code:{1})(message:{2})(data:{3})(future:{4})(callback:{5})", objName, code, message, mesg, futureToken, OKCallback);
            Server.LogInfoMessage(rs.ToString(), "ok", 10, "message\\" + m_agentName);
        }
        /// <summary>
        /// Passes the web-socket JSON to WebSocketCallback. The tokens in the head and the stored
        /// tokens are only logged; the state is not changed here.
        /// </summary>
        private void ProcessWEBSOCKETMESSAGE(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            string access_token = head.Value;
            string session_token = head.Mesg;

            string jsonMessage = content.Obj as string;
            jsonMessage = FenroDex.GetDataValue(jsonMessage, string.Empty);

            string odl_access_token = m_oAuthState.AccessToken;
            string old_session_token = m_oAuthState.Session;

            if (WebSocketCallback != null)
            {
                WebSocketCallback(m_agentName, jsonMessage);
            }

            StringBuilder rs = new StringBuilder();
            rs.AppendFormat("TalteVelAgent::ProcessWEKSOCKETMESSAGE OK");
            rs.AppendFormat("(old_session_token:{0})", old_session_token);
            rs.AppendFormat("(new_session_token:{0})", session_token);
            rs.AppendFormat("(message:{0})", jsonMessage);
            Server.LogInfoMessage(rs.ToString(), "websocket", 10, "message\\" + m_agentName);
        }
        /// <summary>
        /// Runs up to five session-setup steps, each chosen by one bit of head.Type: 1 gets the
        /// access token, 2 gets the live session token, 4 runs session init with "true", 8 runs it
        /// with "false", and 16 hands the tokens to the session processor. A step runs only while
        /// code is still empty, so the first failure skips the rest. For example, type 23
        /// (16+4+2+1) runs steps 1, 2, 3 and 5. The final code, empty on success, completes the
        /// future.
        /// </summary>
        private void ProcessOAUTHSESSIONCREATEBROKER(DJEventHead head, Hashtable itemMap)
        {
            string[] values = FenroDex.GetStringSplitArray(head.Value, ':');
            string oauth_token = values.Length > 0 ? values[0] : string.Empty;
            string oauth_verifier = values.Length > 1 ? values[1] : string.Empty;
            string futureToken = head.Mesg;
            int type = head.Type;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            int state = 0;
            string code = string.Empty;

            bool isAccessTokenOK = false;
            if (string.IsNullOrEmpty(code))
            {
                // A skipped step counts as success, so a type without bit 1 relies on the access
                // token already in m_oAuthState.
                if ((type & (int)Math.Pow(2, 0)) > 0)
                {
                    // Both OAuth parameters are required; without them the step fails with a
                    // parameter error and makes no network call.
                    if (!string.IsNullOrEmpty(oauth_token) && !string.IsNullOrEmpty(oauth_verifier))
                    {
                        state = 0;
                        // Retries until CreateOAuthAccessToken returns a value above zero,
                        // sleeping after every failed try, including the last one.
                        for (int i = 0; i < retryCount; i++)
                        {
                            if (state <= 0)
                            {
                                state = CreateOAuthAccessToken(oauth_token, oauth_verifier);
                                StringBuilder rs = new StringBuilder();
                                rs.AppendFormat("TalteVelAgent::ProcessOAUTHSESSIONCREATEBROKER AccessToken (oauth_token:{0})(type:{1})(result:{2})(index:{3})", oauth_token, type, state, i.ToString());
                                Server.LogInfoMessage(rs.ToString(), "change", 10, "agent\\" + m_agentName);

                                if (state <= 0)
                                {
                                    Thread.Sleep(retrySleep);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        if (state > 0)
                        {
                            isAccessTokenOK = true;
                        }
                        else
                        {
                            code = "CPAPI_CREATE_ACCESS_TOKEN_ERROR";
                        }
                    } else
                    {
                        code = "CPAPI_CREATE_PARAM_ERROR";
                    }
                }
                else
                {
                    isAccessTokenOK = true;
                }
            }

            bool isLiveSessionOK = false;
            if (string.IsNullOrEmpty(code))
            {
                // Bit 2 builds the live session token from the access token and secret that step 1
                // or an earlier login stored.
                if ((type & (int)Math.Pow(2, 1)) > 0)
                {
                    state = 0;
                    for (int i = 0; i < retryCount; i++)
                    {
                        if (state <= 0)
                        {
                            state = CreateOAuthLiveSessionToken();
                            StringBuilder rs = new StringBuilder();
                            rs.AppendFormat("TalteVelAgent::ProcessOAUTHSESSIONCREATEBROKER Live Session Token (type:{0})(result:{1})(index:{2})", type, state, i.ToString());
                            Server.LogInfoMessage(rs.ToString(), "change", 10, "agent\\" + m_agentName);

                            if (state <= 0)
                            {
                                Thread.Sleep(retrySleep);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    if (state > 0)
                    {
                        isLiveSessionOK = true;
                    }
                    else
                    {
                        code = "CPAPI_CREATE_SESSION_ERROR";
                    }
                } else
                {
                    isLiveSessionOK = true;
                }
            }

            bool isSSODHInitOK = false;
            if (string.IsNullOrEmpty(code))
            {
                // Bit 4 initializes the broker session with "true".
                if ((type & (int)Math.Pow(2, 2)) > 0)
                {
                    state = 0;
                    for (int i = 0; i < retryCount; i++)
                    {
                        if (state <= 0)
                        {
                            state = CreateOAuthSessionSSODHInit("true");
                            StringBuilder rs = new StringBuilder();
                            rs.AppendFormat("TalteVelAgent::ProcessOAUTHSESSIONCREATEBROKER Session Init ((type:{0})(result:{1})(index:{2})", type, state, i.ToString());
                            Server.LogInfoMessage(rs.ToString(), "change", 10, "agent\\" + m_agentName);

                            // Only negative results sleep and retry here. A result of zero ends
                            // the loop at once, and because it is not above zero it still sets the
                            // broker-session error code below.
                            if (state < 0)
                            {
                                Thread.Sleep(retrySleep);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    if (state > 0)
                    {
                        isSSODHInitOK = true;
                    }
                    else
                    {
                        code = "CPAPI_CREATE_BROKER_SESSION_ERROR";
                    }
                }
                else
                {
                    isSSODHInitOK = true;
                }
            }

            bool isSSODHInitFalseOK = false;
            if (string.IsNullOrEmpty(code))
            {
                // Bit 8 is the same initialization with "false", and it follows the same zero and
                // negative rules.
                if ((type & (int)Math.Pow(2, 3)) > 0)
                {
                    state = 0;
                    for (int i = 0; i < retryCount; i++)
                    {
                        if (state <= 0)
                        {
                            state = CreateOAuthSessionSSODHInit("false");
                            StringBuilder rs = new StringBuilder();
                            rs.AppendFormat("TalteVelAgent::ProcessOAUTHSESSIONCREATEBROKER Session Init False ((type:{0})(result:{1})(index:{2})", type, state, i.ToString());
                            Server.LogInfoMessage(rs.ToString(), "change", 10, "agent\\" + m_agentName);

                            if (state < 0)
                            {
                                Thread.Sleep(retrySleep);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    if (state > 0)
                    {
                        isSSODHInitFalseOK = true;
                    }
                    else
                    {
                        code = "CPAPI_CREATE_BROKER_SESSION_ERROR";
                    }
                }
                else
                {
                    isSSODHInitFalseOK = true;
                }
            }

            if (string.IsNullOrEmpty(code))
            {
                // Bit 16 hands the fresh access token, live session token and expiry tick to the
                // session processor as SETTOKEN; the expiry tick travels in Obj.
                if ((type & (int)Math.Pow(2, 4)) > 0)
                {
                    StringBuilder rs = new StringBuilder();
                    rs.AppendFormat("TalteVelAgent::ProcessOAUTHSESSIONCREATEBROKER Set Token ((type:{0})", type);
                    Server.LogInfoMessage(rs.ToString(), "change", 10, "agent\\" + m_agentName);

                    DJEventContent dec = new DJEventContent();
                    dec.Head.EventName = "SETTOKEN";
                    dec.Head.Value = m_oAuthState.AccessToken;
                    dec.Head.Mesg = m_oAuthState.LiveSessionToken;
                    dec.Obj = m_oAuthState.LiveSessionTokenExpireTick;
                    m_authSessionProcessor.SendMessage(dec);
                }
            }

            // An empty code tells the waiting caller that every selected step succeeded; otherwise
            // the code names the step that failed.
            if (!string.IsNullOrEmpty(futureToken))
            {
                m_futures.SetFuture(futureToken, code);
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelAgent::ProcessOAUTHSESSIONCREATEBROKER OK (type:{0})(code:{1})(isAccessTokenOK:{2})(isLiveSessionOK:{3})(isSSODHInitOK:{4})(isSSODHInitFalseOK:{5})", type, code, isAccessTokenOK, isLiveSessionOK, isSSODHInitOK, isSSODHInitFalseOK);
            Server.LogInfoMessage(sb.ToString(), "change", 10, "agent\\" + m_agentName);
        }
        /// <summary>
        /// Head.Type picks the query: 0 for portfolio accounts, 1 for session accounts, 10 for
        /// portfolio sub-accounts. Any other type answers with an empty string. The future is set
        /// without checking the token, so every caller must supply one.
        /// </summary>
        private void ProcessOAUTHACCOUNTINFO(DJEventHead head, Hashtable itemMap)
        {
            int type = head.Type;
            string futureToken = head.Mesg;

            string accounts = string.Empty;
            if (type == 0)
            {
                accounts = GetOAuthPortfolioAccounts();
            } else if (type == 1)
            {
                accounts = GetOAuthSessionAccounts();
            } else if (type == 10)
            {
                accounts = GetOAuthPortfolioSubAccounts();
            }

            m_futures.SetFuture(futureToken, accounts);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelAgent::ProcessOAUTHACCOUNTINFO OK (type:{0})(data:{1})", type, accounts);
            Server.LogInfoMessage(sb.ToString(), "all", 10, "agent\\" + m_agentName);
        }
        /// <summary>
        /// Answers with the raw subscriptions reply; head.Type is only logged.
        /// </summary>
        private void ProcessOAUTHACCOUNTSUBSCRIPTIONS(DJEventHead head, Hashtable itemMap)
        {
            int type = head.Type;
            string futureToken = head.Mesg;

            string subscriptions = string.Empty;
            subscriptions = GetOAuthSessionSubscriptions();

            m_futures.SetFuture(futureToken, subscriptions);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelAgent::ProcessOAUTHACCOUNTSUBSCRIPTIONS OK (type:{0})(data:{1})", type, subscriptions);
            Server.LogInfoMessage(sb.ToString(), "all", 10, "agent\\" + m_agentName);
        }
        /// <summary>
        /// Overwrites the access token, session and authenticated flag with the event's values,
        /// keeping the old ones only for comparison and logging.
        /// </summary>
        private void ProcessOAUTHSESSIONCHANGE(DJEventHead head, Hashtable itemMap)
        {
            string access_token = head.Value;
            string session = head.Mesg;
            int authenticated = head.Type;

            string old_access_token = m_oAuthState.AccessToken;
            string old_session = m_oAuthState.Session;
            int old_athenticated = m_oAuthState.Authenticated;

            m_oAuthState.AccessToken = access_token;
            m_oAuthState.Session = session;
            m_oAuthState.Authenticated = authenticated;

            // Only a drop from authenticated 1 to 0 raises CPSYSTEM_AUTH_ERROR. The message has no
            // future token, so ProcessEMESSAGE hands it to ErrorCallback; it is queued and handled
            // after this event.
            if(old_athenticated == 1 && authenticated == 0)
            {
                SetEMessage(old_access_token, "system", "CPSYSTEM_AUTH_ERROR", string.Empty);
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelAgent::ProcessOAUTHSESSIONCHANGE OK");
            sb.AppendFormat("(session:{0})(athenticated:{1})", m_oAuthState.Session, m_oAuthState.Authenticated);
            Server.LogInfoMessage(sb.ToString(), "change", 10, "agent\\" + m_agentName);


            // The web socket follows the session: when both values are empty the session is gone
            // and the socket is cleaned; otherwise it receives the new token and session.
            if (m_webSocketProcessor != null)
            {
                if (string.IsNullOrEmpty(access_token) && string.IsNullOrEmpty(session))
                {
                    DJEventContent dec = new DJEventContent();
                    dec.Head.EventName = "CLEAN";
                    m_webSocketProcessor.SendMessage(dec);
                } else
                {
                    DJEventContent dec = new DJEventContent();
                    dec.Head.EventName = "SETTOKEN";
                    dec.Head.Value = access_token;
                    dec.Head.Mesg = session;
                    m_webSocketProcessor.SendMessage(dec);
                }
            }


            StringBuilder rs = new StringBuilder();
            rs.AppendFormat("TalteVelAgent::ProcessOAUTHSESSIONCHANGE OK \r\n");
            rs.AppendFormat("(old_session:{0})(old_athenticated:{1})\r\n", old_session, old_athenticated);
            rs.AppendFormat("(new_session:{0})(new_athenticated:{1})\r\n", m_oAuthState.Session, m_oAuthState.Authenticated);
            Server.LogInfoMessage(rs.ToString(), "all", 10, "agent\\" + m_agentName);
        }
        /// <summary>
        /// Logs out at the broker only when both the access token and the live session token are
        /// present, then cleans both children and resets the shared state. The reset comes last
        /// because Logout needs the tokens it would erase.
        /// </summary>
        private void ProcessCLEAN(DJEventHead head, Hashtable itemMap)
        {
            if (!string.IsNullOrEmpty(m_oAuthState.AccessToken) && !string.IsNullOrEmpty(m_oAuthState.LiveSessionToken))
            {
                bool res = OAuth.Logout(m_oAuthState.LiveSessionToken, m_oAuthState.AccessToken);

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::ProcessCLEAN Logout  (Result:{0})", res);
                Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);
            }

            DJEventContent dc = new DJEventContent();
            dc.Head.EventName = "CLEAN";
            m_authSessionProcessor.SendMessage(dc);

            DJEventContent dce = new DJEventContent();
            dce.Head.EventName = "CLEAN";
            m_webSocketProcessor.SendMessage(dce);

            m_oAuthState.Reset();

            StringBuilder sb1 = new StringBuilder();
            sb1.AppendFormat("TalteVelAgent::ProcessCLEAN OK ");
            Server.LogInfoMessage(sb1.ToString(), "all", 10, "agent\\" + m_agentName);
        }

        private void ProcessSTATUSCHANGERUNNING(DJEventHead head, Hashtable itemMap)
        {
            string timerId = head.Value;
            int state = head.Type;
            int mode = head.Mode;

        }


        /// <summary>
        /// Asks the event thread for the session accounts (type 1) with a 20-second timeout and
        /// returns the selectedAccount field. It returns an empty string when the reply is empty or
        /// cannot be parsed.
        /// </summary>
        private string GetSelectedAccount()
        {
            string rs = string.Empty;
            string accounts = GetAccountInfoBrokerSession(20000);
            if (!string.IsNullOrEmpty(accounts))
            {
                try
                {
                    JsonData _jsonData = JsonMapper.ToObject(accounts);
                    if (_jsonData != null)
                    {
                        string selectedAccount = Server.GetJsonDataString(_jsonData, "selectedAccount");

                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("TalteVelAgent::GetSelectedAccount SelectedAccount({0})", selectedAccount);
                        Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);
                        rs = selectedAccount;
                    } else
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("TalteVelAgent::GetSelectedAccount Parse Error (accounts:{0})", accounts);
                        Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);
                    }
                }
                catch(Exception ex)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("TalteVelAgent::GetSelectedAccount Parse Error (accounts:{0})", accounts);
                    FenroDex.LogException(sb, ex);
                }
            }

            return rs;
        }

        /// <summary>
        /// Serializes the whole shared state, tokens and account list included, with LitJson. Only
        /// the length is logged, and the result is empty if serialization throws.
        /// </summary>
        public string GetAuthToken()
        {
            string rs = string.Empty;

            try
            {
                rs = JsonMapper.ToJson(m_oAuthState);

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::GetAuthToken OK (length:{0})", (rs ?? string.Empty).Length);
                Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::GetAuthToken Error ");
                FenroDex.LogException(sb, ex);
            }

            return rs;
        }
        /// <summary>
        /// Queues the topic for the web-socket processor. This method itself checks nothing about
        /// the session.
        /// </summary>
        public void AddStreamTopicMarkData(string topic)
        {
            DJEventContent dcontent = new DJEventContent();

            dcontent.Head.EventName = "ADDTOPICMK";
            dcontent.Head.Value     = topic;

            m_webSocketProcessor.SendMessage(dcontent);
        }
        /// <summary>
        /// Counterpart of AddStreamTopicMarkData; the removal is queued the same way.
        /// </summary>
        public void RemoveStreamTopicMarkData(string topic)
        {
            DJEventContent dcontent = new DJEventContent();

            dcontent.Head.EventName = "REMOVETOPICMK";
            dcontent.Head.Value     = topic;

            m_webSocketProcessor.SendMessage(dcontent);
        }
        /// <summary>
        /// Requests the contract rule and returns a Result element holding a single Row with only
        /// the increment field. isBuy 1 is sent as "true", and any other value as "false". Without
        /// all three session values no request is made, and the empty-data error is returned.
        /// </summary>
        public string ContractRuleByConId(string conid, int isBuy)
        {
            string rs = string.Empty;
            string response = string.Empty;
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            conid = FenroDex.GetDataValue(conid, string.Empty);
            string isBuyStr = (isBuy == 1) ? "true" : "false";
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session))
            {
                // Retries while the reply is empty or "[]". A good reply breaks out early.
                for (int i = 0; i < retryCount; i++)
                {
                    if (string.IsNullOrEmpty(response) || response == "[]")
                    {
                        response = OAuth.ContractRuleByConId(conid, isBuyStr, liveSessionToken, accessToken);

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::ContractRuleByConId Response({0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                        if (string.IsNullOrEmpty(response) || response == "[]")
                        {
                            Thread.Sleep(retrySleep);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            // A reply that is still "[]" after every retry is not empty, so it goes on to parsing
            // rather than to the empty-data error.
            if (string.IsNullOrEmpty(response))
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                try
                {
                    JsonData _jsonData = JsonMapper.ToObject(response);
                    if (_jsonData != null)
                    {
                        // Only increment is taken from the rule; the rest of the reply is dropped.
                        string increment = Server.GetJsonDataString(_jsonData, "increment");

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("<Row increment='{0}'/>", increment);

                        sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                        sb.Append("<Data>");
                        sb.Append(sb1);
                        sb.Append("</Data>");
                        sb.Append("</Result>");
                    }
                    else
                    {
                        code = "CPAPI_PARSE_DATA_ERROR";

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::ContractRuleByConId  Parse Error (response:{0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);
                    }
                }
                catch (Exception ex)
                {
                    code = "CPAPI_PARSE_DATA_ERROR";

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::ContractRuleByConId Parse Error (response:{0})", response);
                    FenroDex.LogException(sb1, ex);
                }
            }

            // Any error replaces what was built so far with an Error element that carries the code
            // and the XML-encoded message from the message table.
            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }
        /// <summary>
        /// Looks up contract details by conid and returns the raw JSON inside CDATA. Parsing here
        /// only checks that the reply is valid JSON.
        /// </summary>
        public string MarkDataSymbolInfoByConId(string conid)
        {
            string rs = string.Empty;
            string response = string.Empty;
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            conid = FenroDex.GetDataValue(conid, string.Empty);
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            // All three session values must be present, or the method goes straight to the
            // empty-data error.
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session))
            {
                for (int i = 0; i < retryCount; i++)
                {
                    if (string.IsNullOrEmpty(response) || response == "[]" )
                    {
                        response = OAuth.MarkDataSymbolInfoByConId(conid, liveSessionToken, accessToken);

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataSymbolInfo Response({0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                        if (string.IsNullOrEmpty(response) || response == "[]")
                        {
                            Thread.Sleep(retrySleep);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(response))
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                try
                {
                    // A reply that fails to parse ends in the catch block with the parse-data
                    // error instead of being returned.
                    JsonData _jsonData = JsonMapper.ToObject(response);
                    if (_jsonData != null)
                    {
                        sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                        sb.Append("<Data><![CDATA[");
                        sb.Append(response);
                        sb.Append("]]></Data>");
                        sb.Append("</Result>");
                    }
                    else
                    {
                        code = "CPAPI_PARSE_DATA_ERROR";

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataSymbolInfo  Parse Error (response:{0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);
                    }
                }
                catch (Exception ex)
                {
                    code = "CPAPI_PARSE_DATA_ERROR";

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::MarkDataSymbolInfo Parse Error (response:{0})", response);
                    FenroDex.LogException(sb1, ex);
                }
            }

            // The error Result keeps the same outer element and timestamp format as the success
            // Result, so callers read both the same way.
            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }
        /// <summary>
        /// Searches contracts by symbol and security type, with the same retry rule and CDATA
        /// wrapping as the other market-data lookups.
        /// </summary>
        public string MarkDataSymbolSearch(string symbol, string secType)
        {
            string rs = string.Empty;
            string response = string.Empty;
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            // Null inputs are normalized through GetDataValue before they are sent.
            symbol = FenroDex.GetDataValue(symbol, string.Empty);
            secType = FenroDex.GetDataValue(secType, string.Empty);
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session))
            {
                for (int i = 0; i < retryCount; i++)
                {
                    if (string.IsNullOrEmpty(response) || response == "[]")
                    {
                        response = OAuth.MarkDataSymbolSearch(symbol, secType, liveSessionToken, accessToken);

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataSymbolSearch Response({0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);
                        if (string.IsNullOrEmpty(response) || response == "[]")
                        {
                            Thread.Sleep(retrySleep);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(response))
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                try
                {
                    JsonData _jsonData = JsonMapper.ToObject(response);
                    if (_jsonData != null)
                    {
                        sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                        sb.Append("<Data><![CDATA[");
                        sb.Append(response);
                        sb.Append("]]></Data>");
                        sb.Append("</Result>");
                    }
                    else
                    {
                        code = "CPAPI_PARSE_DATA_ERROR";

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataSymbolSearch  Parse Error (response:{0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);
                    }
                }
                catch (Exception ex)
                {
                    code = "CPAPI_PARSE_DATA_ERROR";

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::MarkDataSymbolSearch Parse Error (response:{0})", response);
                    FenroDex.LogException(sb1, ex);
                }
            }

            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }
        /// <summary>
        /// Looks up contract information by issuer id and security type. The reply is returned
        /// unchanged inside CDATA once it parses.
        /// </summary>
        public string MarkDataSymbolInfo(string issuerId, string sectype)
        {
            string rs = string.Empty;
            string response = string.Empty;
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            issuerId = FenroDex.GetDataValue(issuerId, string.Empty);
            sectype = FenroDex.GetDataValue(sectype, string.Empty);
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session))
            {
                for (int i = 0; i < retryCount; i++)
                {
                    if (string.IsNullOrEmpty(response) || response == "[]")
                    {
                        response = OAuth.MarkDataSymbolInfo(issuerId, sectype, liveSessionToken, accessToken);

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataSymbolInfo Response({0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);
                        if (string.IsNullOrEmpty(response) || response == "[]")
                        {
                            Thread.Sleep(retrySleep);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(response))
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                try
                {
                    JsonData _jsonData = JsonMapper.ToObject(response);
                    if (_jsonData != null)
                    {
                        sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                        sb.Append("<Data><![CDATA[");
                        sb.Append(response);
                        sb.Append("]]></Data>");
                        sb.Append("</Result>");
                    }
                    else
                    {
                        code = "CPAPI_PARSE_DATA_ERROR";

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataSymbolInfo  Parse Error (response:{0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);
                    }
                }
                catch (Exception ex)
                {
                    code = "CPAPI_PARSE_DATA_ERROR";

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::MarkDataSymbolInfo Parse Error (response:{0})", response);
                    FenroDex.LogException(sb1, ex);
                }
            }

            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }
        /// <summary>
        /// Beta snapshot request. Unlike MarkDataSnapshot, it does not check that the required
        /// fields are present, so the first non-empty reply is accepted.
        /// </summary>
        public string MarkDataSnapshotBeta(string conids, string fields)
        {
            string rs = string.Empty;
            string response = string.Empty;
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            conids = FenroDex.GetDataValue(conids, string.Empty);
            fields = FenroDex.GetDataValue(fields, string.Empty);
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session))
            {
                for (int i = 0; i < retryCount; i++)
                {
                    if (string.IsNullOrEmpty(response) || response == "[]")
                    {
                        response = OAuth.MarkDataSnapshotBeta(conids, fields, liveSessionToken, accessToken);

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataSnapshotBeta Response({0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);
                        if (string.IsNullOrEmpty(response) || response == "[]")
                        {
                            Thread.Sleep(retrySleep);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(response))
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                try
                {
                    JsonData _jsonData = JsonMapper.ToObject(response);
                    if (_jsonData != null)
                    {
                        sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                        sb.Append("<Data><![CDATA[");
                        sb.Append(response);
                        sb.Append("]]></Data>");
                        sb.Append("</Result>");
                    }
                    else
                    {
                        code = "CPAPI_PARSE_DATA_ERROR";

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataSnapshotBeta  Parse Error (response:{0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);
                    }
                }
                catch (Exception ex)
                {
                    code = "CPAPI_PARSE_DATA_ERROR";

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::MarkDataSnapshotBeta Parse Error (response:{0})", response);
                    FenroDex.LogException(sb1, ex);
                }
            }

            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }
        /// <summary>
        /// Snapshot request that also waits until the reply contains every required field the
        /// caller asked for. Fields in m_snapshotFields that were not requested are ignored.
        /// </summary>
        public string MarkDataSnapshot(string conids, string fields)
        {
            string rs = string.Empty;
            string response = string.Empty;
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            conids = FenroDex.GetDataValue(conids, string.Empty);
            fields = FenroDex.GetDataValue(fields, string.Empty);
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session))
            {
                for (int i = 0; i < retryCount; i++)
                {
                    if (string.IsNullOrEmpty(response) || response == "[]")
                    {
                        response = OAuth.MarkDataSnapshot(conids, fields, liveSessionToken, accessToken);

                        // Builds the set of requested field names, skipping empty items; for
                        // example fields "a,,b" gives {a, b}.
                        Dictionary<string, string> m_fieldMap = new Dictionary<string, string>();

                        string[] fieldArr = FenroDex.GetStringSplitArray(fields, ',');
                        for(int j = 0; j < fieldArr.Length; j++)
                        {
                            string key = fieldArr[j];
                            if (!string.IsNullOrEmpty(key))
                            {
                                m_fieldMap[key] = key;
                            }
                        }

                        // A reply counts as complete only if each required and requested field
                        // appears as a JSON key. This is checked by a plain text search for
                        // "name":, not by parsing.
                        bool isCheck = true;
                        for (int j = 0; j < m_snapshotFields.Length; j++)
                        {
                            string key = m_snapshotFields[j];
                            if (m_fieldMap.ContainsKey(key))
                            {
                                string key2 = string.Format("\"{0}\":", key);
                                if (!response.Contains(key2))
                                {
                                    isCheck = false;
                                    break;
                                }
                            }
                        }

                        // On any failed attempt except the last, the reply is dropped and the
                        // request repeated. On the last attempt the reply is kept: with six tries,
                        // a sixth reply that still lacks a required field is returned as success
                        // rather than as empty.
                        if (string.IsNullOrEmpty(response) || response == "[]" || !isCheck)
                        {
                            if (i + 1 != retryCount)
                            {
                                response = string.Empty;
                            }

                            Thread.Sleep(retrySleep);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }


            if (string.IsNullOrEmpty(response))
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                try
                {
                    JsonData _jsonData = JsonMapper.ToObject(response);
                    if (_jsonData != null)
                    {
                        sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                        sb.Append("<Data><![CDATA[");
                        sb.Append(response);
                        sb.Append("]]></Data>");
                        sb.Append("</Result>");
                    }
                    else
                    {
                        code = "CPAPI_PARSE_DATA_ERROR";

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataSnapshot  Parse Error (response:{0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);
                    }
                }
                catch (Exception ex)
                {
                    code = "CPAPI_PARSE_DATA_ERROR";

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::MarkDataSnapshot Parse Error (response:{0})", response);
                    FenroDex.LogException(sb1, ex);
                }
            }

            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }
        /// <summary>
        /// Historical bars for one contract. All five parameters are passed on after null
        /// normalization.
        /// </summary>
        public string MarkDataHistory(string conid, string exchange, string period, string bar, string outsideRth)
        {
            string rs = string.Empty;
            string response = string.Empty;
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            conid = FenroDex.GetDataValue(conid, string.Empty);
            exchange = FenroDex.GetDataValue(exchange, string.Empty);
            period = FenroDex.GetDataValue(period, string.Empty);
            bar = FenroDex.GetDataValue(bar, string.Empty);
            outsideRth = FenroDex.GetDataValue(outsideRth, string.Empty);
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session))
            {
                for (int i = 0; i < retryCount; i++)
                {
                    if (string.IsNullOrEmpty(response) || response == "[]")
                    {
                        response = OAuth.MarkDataHistory(conid, exchange, period, bar, outsideRth, liveSessionToken, accessToken);

                        // Unlike the other lookups, a "[]" reply is cleared to empty here, so a
                        // history that stays empty ends with the empty-data error rather than an
                        // empty success.
                        if (string.IsNullOrEmpty(response) || response == "[]")
                        {
                            response = string.Empty;
                            Thread.Sleep(retrySleep);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(response))
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                try
                {
                    JsonData _jsonData = JsonMapper.ToObject(response);
                    if (_jsonData != null)
                    {
                        sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                        sb.Append("<Data><![CDATA[");
                        sb.Append(response);
                        sb.Append("]]></Data>");
                        sb.Append("</Result>");
                    }
                    else
                    {
                        code = "CPAPI_PARSE_DATA_ERROR";

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataHistory  Parse Error (response:{0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);
                    }
                }
                catch (Exception ex)
                {
                    code = "CPAPI_PARSE_DATA_ERROR";

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::MarkDataHistory Parse Error (response:{0})", response);
                    FenroDex.LogException(sb1, ex);
                }
            }

            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }
        /// <summary>
        /// Cancels market data for one contract. Any result of zero or more is success. Starting at
        /// -1 means missing session values also produce the empty-data error.
        /// </summary>
        public string MarkDataCancelSingle(string conid)
        {
            string rs = string.Empty;
            int response = -1;
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            conid = FenroDex.GetDataValue(conid, string.Empty);
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session))
            {
                for (int i = 0; i < retryCount; i++)
                {
                    if (response < 0)
                    {
                        response = OAuth.MarkDataCancelSingle(conid, liveSessionToken, accessToken);

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataCancelSingle result({0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);

                        if (response < 0)
                        {
                            Thread.Sleep(retrySleep);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            if (response < 0)
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                // The success Result has no Data element; the caller only needs the outcome.
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.Append("</Result>");
            }

            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }
        /// <summary>
        /// Cancels all market-data subscriptions, with the same integer success rule and retries as
        /// MarkDataCancelSingle.
        /// </summary>
        public string MarkDataCancelAll()
        {
            string rs = string.Empty;
            int response = -1;
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session))
            {
                for (int i = 0; i < retryCount; i++)
                {
                    if (response < 0)
                    {
                        response = OAuth.MarkDataCancelAll(liveSessionToken, accessToken);

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::MarkDataCancelAll result({0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "mk", 10, "agent\\" + m_agentName);

                        if (response < 0)
                        {
                            Thread.Sleep(retrySleep);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            if (response < 0)
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.Append("</Result>");
            }

            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }

        /// <summary>
        /// Replaces an id that was recorded as a fin account at login with "All", so requests for
        /// it cover every account. Other ids pass through unchanged.
        /// </summary>
        public string CheckFinAccount(string aid)
        {
            string aidCheckedAccount = aid;
            if (m_portfolioAccountsFinAccounts.ContainsKey(aid))
            {
                aidCheckedAccount = "All";
            }

            return aidCheckedAccount;
        }
        /// <summary>
        /// Fetches recent trades and returns one Row per trade, sorted on the converted trade time
        /// in descending key order. The broker request has no account parameter, so an account is
        /// selected on the session first, and the rows are then filtered by the id the caller asked
        /// for.
        /// </summary>
        public string eTrans(string aid)
        {
            string rs = string.Empty;
            string response = string.Empty;
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            aid = FenroDex.GetDataValue(aid, string.Empty);
            // requestedAid keeps the caller's id for filtering rows, while aid may become "All"
            // for the account switch.
            string requestedAid = aid;
            aid = CheckFinAccount(aid);
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session))
            {
                StringBuilder sb1 = new StringBuilder();
                sb1.AppendFormat("TalteVelAgent::eTrans SelectAccount({0}) Aid({1})", m_oAuthState.SelectAccount, aid);
                Server.LogInfoMessage(sb1.ToString(), "eTrans", 10, "agent\\" + m_agentName);

                // The selected account is fetched once and cached in the state; later calls
                // compare against the cached value.
                if (string.IsNullOrEmpty(m_oAuthState.SelectAccount))
                {
                    m_oAuthState.SelectAccount = GetSelectedAccount();

                    StringBuilder sb11 = new StringBuilder();
                    sb11.AppendFormat("TalteVelAgent::eTrans Get SelectAccount({0}) Aid({1})", m_oAuthState.SelectAccount, aid);
                    Server.LogInfoMessage(sb11.ToString(), "eTrans", 10, "agent\\" + m_agentName);

                }

                if (!string.IsNullOrEmpty(aid))
                {
                    // The session is switched only when the target differs from the cached
                    // selection, which saves a request when the same account is asked for again.
                    if (m_oAuthState.SelectAccount != aid)
                    {
                        int ret = OAuth.SwitchAccount(aid, liveSessionToken, accessToken);
                        // A failed switch clears the cache, so the next call asks for the selected
                        // account again instead of trusting a stale value.
                        m_oAuthState.SelectAccount = (ret == 1) ? aid : string.Empty;

                        StringBuilder sb12 = new StringBuilder();
                        sb12.AppendFormat("TalteVelAgent::eTrans SwitchAccount Set({0}) SelectAccount({1}) Aid({2})", ret, m_oAuthState.SelectAccount, aid);
                        Server.LogInfoMessage(sb12.ToString(), "eTrans", 10, "agent\\" + m_agentName);
                    }
                }

                for (int i = 0; i < retryCount; i++)
                {
                    if (string.IsNullOrEmpty(response) || response == "[]")
                    {
                        response = OAuth.Trades(liveSessionToken, accessToken);

                        StringBuilder sb13 = new StringBuilder();
                        sb13.AppendFormat("TalteVelAgent::eTrans Response({0})", response);
                        Server.LogInfoMessage(sb13.ToString(), "eTrans", 10, "agent\\" + m_agentName);
                        if (string.IsNullOrEmpty(response) || response == "[]")
                        {
                            Thread.Sleep(retrySleep);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(response))
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                try
                {
                    // The descending comparer makes the later key come first when the rows are
                    // written out.
                    SortedDictionary<string, string> sd = new SortedDictionary<string, string>(DJComparer<string>.Descend);

                    JsonData _jsonData = JsonMapper.ToObject(response);
                    int ctr = 0;
                    if (_jsonData != null)
                    {
                        sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                        sb.Append("<Data>");
                        foreach (JsonData jObj in _jsonData)
                        {
                            StringBuilder opSb = new StringBuilder();
                            opSb.Append("<Row ");

                            string accountIsVg = Server.GetJsonDataString(jObj, "account");
                            // When an id was requested, rows for other accounts are skipped; an
                            // empty id keeps every row.
                            if (!string.IsNullOrEmpty(requestedAid) && requestedAid != accountIsVg)
                            {
                                continue;
                            }

                            valueStr = Server.GetJsonDataString(jObj, "account");
                            opSb.AppendFormat(" AID='{0}' ", valueStr);

                            valueStr = Server.GetJsonDataString(jObj, "sec_type");
                            opSb.AppendFormat(" Cate='{0}' ", valueStr);


                            valueStr = Server.GetJsonDataString(jObj, "exchange");
                            opSb.AppendFormat(" ExchID='{0}' ", valueStr);


                            valueStr = Server.GetJsonDataString(jObj, "symbol");
                            opSb.AppendFormat(" StockID='{0}' ", valueStr);


                            valueStr = Server.GetJsonDataString(jObj, "company_name");
                            opSb.AppendFormat(" StockName='{0}' ", valueStr);


                            valueStr = Server.GetJsonDataString(jObj, "currency");
                            opSb.AppendFormat(" Currency='{0}' ", string.Empty);


                            valueStr = Server.GetJsonDataString(jObj, "conid");
                            opSb.AppendFormat(" ConID='{0}' ", valueStr);


                            valueStr = Server.GetJsonDataString(jObj, "trade_time");
                            // The trade time is converted by the server helper, and the converted
                            // text also serves as the sort key.
                            valueStr = Server.GetDJTimeByFixTime(valueStr);
                            opSb.AppendFormat(" TradeTime='{0}' ", valueStr);
                            string key = valueStr;


                            valueStr = Server.GetJsonDataString(jObj, "side");
                            opSb.AppendFormat(" BS='{0}' ", valueStr);


                            valueStr = Server.GetJsonDataString(jObj, "price");
                            opSb.AppendFormat(" Price='{0}' ", valueStr);


                            int valueInt = 0;
                            // Qty is the integer reading of size, and QtyExt below is the double
                            // reading, so a fractional size survives in QtyExt.
                            valueInt = Server.GetJsonDataInt(jObj, "size");
                            opSb.AppendFormat(" Qty='{0}' ", valueInt.ToString());


                            double valueDouble = 0.0;
                            valueDouble = Server.GetJsonDataDouble(jObj, "size");
                            opSb.AppendFormat(" QtyExt='{0}' ", valueDouble.ToString());


                            valueDouble = Server.GetJsonDataDouble(jObj, "net_amount");
                            // Net amount is formatted with two decimals in the current culture;
                            // for example 1234.5 becomes 1234.50.
                            opSb.AppendFormat(" TradeMoney='{0:0.00}' ", valueDouble);


                            valueDouble = Server.GetJsonDataDouble(jObj, "commission");
                            opSb.AppendFormat(" IBCommission='{0}' ", valueDouble.ToString());

                            opSb.Append("/>");


                            // The zero-padded counter keeps keys unique when trade times are
                            // equal. For example, two trades at time T get "T 00000" and "T
                            // 00001", and the descending order puts "T 00001" first. Skipped rows
                            // do not advance the counter.
                            key = string.Format("{0} {1}", key, ctr.ToString().PadLeft(5, '0'));


                            sd[key] = opSb.ToString();

                            ctr = ctr + 1;
                        }

                        foreach (KeyValuePair<string, string> pair in sd)
                        {
                            string d = pair.Value;

                            sb.Append(d);
                        }

                        sb.Append("</Data>");
                        sb.Append("</Result>");
                    }
                    else
                    {
                        code = "CPAPI_PARSE_DATA_ERROR";

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::eTrans  Parse Error (response:{0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "eTrans", 10, "agent\\" + m_agentName);
                    }
                }
                catch (Exception ex)
                {
                    code = "CPAPI_PARSE_DATA_ERROR";

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::eTrans Parse Error (response:{0})", response);
                    FenroDex.LogException(sb1, ex);
                }
            }

            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }

        /// <summary>
        /// Single-position lookup. It needs both an account, after the fin mapping, and a conid;
        /// rows are sorted ascending by contract description.
        /// </summary>
        public string eUnGain(string aid, string conid)
        {
            string rs = string.Empty;
            string response = string.Empty;
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            aid = FenroDex.GetDataValue(aid, string.Empty);
            string requestedAid = aid;
            aid = CheckFinAccount(aid);
            conid = FenroDex.GetDataValue(conid, string.Empty);
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            // Empty aid or conid skips the request just as missing session values do, and the
            // result is the empty-data error.
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session) && !string.IsNullOrEmpty(aid) && !string.IsNullOrEmpty(conid))
            {
                for (int i = 0; i < retryCount; i++)
                {
                    if (string.IsNullOrEmpty(response) || response == "[]")
                    {
                        response = OAuth.GetPosition(aid, conid, liveSessionToken, accessToken);

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::eUnGain Response({0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "position", 10, "agent\\" + m_agentName);
                        if (string.IsNullOrEmpty(response) || response == "[]")
                        {
                            Thread.Sleep(retrySleep);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(response))
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                try
                {
                    SortedDictionary<string, string> sd = new SortedDictionary<string, string>(DJComparer<string>.Ascend);

                    JsonData _jsonData = JsonMapper.ToObject(response);
                    int ctr = 0;
                    if (_jsonData != null)
                    {
                        sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                        sb.Append("<Data>");

                        foreach (JsonData jObj in _jsonData)
                        {
                            StringBuilder opSb = new StringBuilder();
                            opSb.Append("<Row ");

                            // Rows for accounts other than the requested one are skipped, which
                            // matters when aid was widened to "All".
                            string accountIsVg = Server.GetJsonDataString(jObj, "acctId");
                            if (!string.IsNullOrEmpty(requestedAid) && requestedAid != accountIsVg)
                            {
                                continue;
                            }

                            valueStr = Server.GetJsonDataString(jObj, "acctId");
                            opSb.AppendFormat(" AID='{0}' ", valueStr);

                            valueStr = Server.GetJsonDataString(jObj, "assetClass");
                            opSb.AppendFormat(" Cate='{0}' ", valueStr);

                            string contractDesc = Server.GetJsonDataString(jObj, "contractDesc");
                            opSb.AppendFormat(" StockID='{0}' ", contractDesc);


                            valueStr = Server.GetJsonDataString(jObj, "currency");
                            opSb.AppendFormat(" Currency='{0}' ", valueStr);

                            valueStr = Server.GetJsonDataString(jObj, "conid");
                            opSb.AppendFormat(" ConID='{0}' ", valueStr);

                            valueStr = Server.GetJsonDataString(jObj, "avgPrice");
                            opSb.AppendFormat(" Price='{0}' ", valueStr);


                            // Quantity is reported unsigned, and the sign goes to BS. For example,
                            // position -25 gives Qty 25 and BS "S", while a zero position counts
                            // as "B".
                            int position = Server.GetJsonDataInt(jObj, "position");
                            valueStr = Math.Abs(position).ToString();
                            opSb.AppendFormat(" Qty='{0}' ", valueStr);


                            double valueDouble = Server.GetJsonDataDouble(jObj, "position");
                            valueStr = Math.Abs(valueDouble).ToString();
                            opSb.AppendFormat(" QtyExt='{0}' ", valueStr);


                            string bs = valueDouble >= 0 ? "B" : "S";
                            opSb.AppendFormat(" BS='{0}' ", bs);


                            valueStr = Server.GetJsonDataString(jObj, "mktValue");
                            opSb.AppendFormat(" MarkValue='{0}' ", valueStr);


                            valueStr = Server.GetJsonDataString(jObj, "mktPrice");
                            opSb.AppendFormat(" MarkPrice='{0}' ", valueStr);

                            opSb.Append("/>");


                            // Key is the contract description plus a counter, so equal
                            // descriptions stay apart and keep their arrival order.
                            string key = string.Format("{0} {1}", contractDesc, ctr.ToString().PadLeft(5, '0'));


                            sd[key] = opSb.ToString();

                            ctr = ctr + 1;
                        }

                        foreach (KeyValuePair<string, string> pair in sd)
                        {
                            string d = pair.Value;

                            sb.Append(d);
                        }

                        sb.Append("</Data>");
                        sb.Append("</Result>");
                    }
                    else
                    {
                        code = "CPAPI_PARSE_DATA_ERROR";

                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::eUnGain  Parse Error (response:{0})", response);
                        Server.LogInfoMessage(sb1.ToString(), "position", 10, "agent\\" + m_agentName);

                    }
                }
                catch (Exception ex)
                {
                    code = "CPAPI_PARSE_DATA_ERROR";

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::eUnGain Parse Error (response:{0})", response);
                    FenroDex.LogException(sb1, ex);
                }
            }

            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }
        /// <summary>
        /// Collects every page of positions for the account, then merges them into one Row list
        /// sorted ascending by contract description. Filtering uses the requested id, while the
        /// request may use "All" for a fin account.
        /// </summary>
        public string eUnGains(string aid)
        {
            string rs = string.Empty;

            int pageId = 0;
            string response = string.Empty;
            List<string> responses = new List<string>();
            string code = string.Empty;
            StringBuilder sb = new StringBuilder();
            string valueStr = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            aid = FenroDex.GetDataValue(aid, string.Empty);
            string requestedAid = aid;
            aid = CheckFinAccount(aid);
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            string accessToken = m_oAuthState.AccessToken;
            string session = m_oAuthState.Session;
            if (!string.IsNullOrEmpty(liveSessionToken) && !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(session) && !string.IsNullOrEmpty(aid))
            {
                try
                {
                    // Fetches page 0, 1, 2 and so on, going on only while a page holds more rows
                    // than the pageSize field of its first row. For example, with pageSize 100, a
                    // page of 101 rows leads to the next page, while 100 rows stops. An empty or
                    // unparsable page also stops the loop.
                    while (pageId >= 0)
                    {
                        response = GetPositions(aid, pageId.ToString(), liveSessionToken, accessToken);

                        if (!string.IsNullOrEmpty(response))
                        {
                            JsonData _jsonData1 = JsonMapper.ToObject(response);
                            if (_jsonData1 != null)
                            {
                                responses.Add(response);

                                int rowCount = _jsonData1.Count;
                                int pageSize = 0;
                                foreach (JsonData jObj in _jsonData1)
                                {
                                    pageSize = Server.GetJsonDataInt(jObj, "pageSize");
                                    break;
                                }

                                if (rowCount > pageSize)
                                {
                                    pageId++;
                                }
                                else
                                {
                                    pageId = -1;
                                }
                            }
                            else
                            {
                                pageId = -1;

                                StringBuilder sb1 = new StringBuilder();
                                sb1.AppendFormat("TalteVelAgent::eUnGains  Parse Error (pageId:{0})(response:{1})", pageId, response);
                                Server.LogInfoMessage(sb1.ToString(), "position", 10, "agent\\" + m_agentName);
                            }
                        }
                        else
                        {
                            pageId = -1;

                            StringBuilder sb1 = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::eUnGains  Parse Error (pageId:{0})(response:{1})", pageId, response);
                            Server.LogInfoMessage(sb1.ToString(), "position", 10, "agent\\" + m_agentName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::eUnGains Parse Error (response:{0})", response);
                    FenroDex.LogException(sb1, ex);
                }

            }

            // No collected pages means missing session values, no account, or a first page that
            // never arrived.
            if (responses.Count == 0)
            {
                code = "CPAPI_PARSE_DATA_EMPTY";
            }
            else
            {
                try
                {

                    sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                    sb.Append("<Data>");

                    SortedDictionary<string, string> sd = new SortedDictionary<string, string>(DJComparer<string>.Ascend);
                    int ctr = 0;
                    // The counter runs across all pages, so keys stay unique even when the same
                    // contract appears on two pages.
                    foreach (string responseSplit in responses)
                    {
                        JsonData _jsonData1 = JsonMapper.ToObject(responseSplit);
                        if (_jsonData1 != null)
                        {
                            foreach (JsonData jObj in _jsonData1)
                            {
                                StringBuilder opSb = new StringBuilder();
                                opSb.Append("<Row ");

                                string accountIsVg = Server.GetJsonDataString(jObj, "acctId");
                                if (!string.IsNullOrEmpty(requestedAid) && requestedAid != accountIsVg)
                                {
                                    continue;
                                }

                                valueStr = Server.GetJsonDataString(jObj, "acctId");
                                opSb.AppendFormat(" AID='{0}' ", valueStr);

                                valueStr = Server.GetJsonDataString(jObj, "assetClass");
                                opSb.AppendFormat(" Cate='{0}' ", valueStr);


                                valueStr = Server.GetJsonDataString(jObj, "listingExchange");
                                opSb.AppendFormat(" ExchID='{0}' ", valueStr);


                                string contractDesc = Server.GetJsonDataString(jObj, "contractDesc");
                                opSb.AppendFormat(" StockID='{0}' ", contractDesc);


                                valueStr = Server.GetJsonDataString(jObj, "name");
                                opSb.AppendFormat(" StockName='{0}' ", valueStr);


                                valueStr = Server.GetJsonDataString(jObj, "currency");
                                opSb.AppendFormat(" Currency='{0}' ", valueStr);


                                valueStr = Server.GetJsonDataString(jObj, "conid");
                                opSb.AppendFormat(" ConID='{0}' ", valueStr);


                                valueStr = Server.GetJsonDataString(jObj, "avgPrice");
                                opSb.AppendFormat(" Price='{0}' ", valueStr);


                                int position = Server.GetJsonDataInt(jObj, "position");
                                valueStr = Math.Abs(position).ToString();
                                opSb.AppendFormat(" Qty='{0}' ", valueStr);


                                double valueDouble = Server.GetJsonDataDouble(jObj, "position");
                                valueStr = Math.Abs(valueDouble).ToString();
                                opSb.AppendFormat(" QtyExt='{0}' ", valueStr);


                                string bs = valueDouble >= 0 ? "B" : "S";
                                opSb.AppendFormat(" BS='{0}' ", bs);


                                valueStr = Server.GetJsonDataString(jObj, "mktValue");
                                opSb.AppendFormat(" MarkValue='{0}' ", valueStr);


                                valueStr = Server.GetJsonDataString(jObj, "mktPrice");
                                opSb.AppendFormat(" MarkPrice='{0}' ", valueStr);

                                opSb.Append("/>");


                                string key = string.Format("{0} {1}", contractDesc, ctr.ToString().PadLeft(5, '0'));


                                sd[key] = opSb.ToString();

                                ctr = ctr + 1;
                            }
                        }
                    }

                    foreach (KeyValuePair<string, string> pair in sd)
                    {
                        string d = pair.Value;

                        sb.Append(d);

                    }

                    sb.Append("</Data>");
                    sb.Append("</Result>");
                }
                catch (Exception ex)
                {
                    code = "CPAPI_PARSE_DATA_ERROR";

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::eUnGains Parse Error (response:{0})", response);
                    FenroDex.LogException(sb1, ex);
                }
            }

            if (!string.IsNullOrEmpty(code))
            {
                string err = Server.WebService.GetMessage(code, "CODE");
                string errMSg = Server.WebService.GetMessage(code, "MSG");

                sb.Remove(0, sb.Length);
                sb.AppendFormat("<Result Code='0' ServerTime='{0}' >", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                sb.AppendFormat("<Error  Code='{0}' Msg='{1}' />", err, FenroDex.XmlEncode(errMSg));
                sb.Append("</Result>");
            }

            rs = sb.ToString();

            return rs;
        }
        /// <summary>
        /// Retries one page while its reply is empty or "[]". The last reply is returned even if it
        /// is still "[]", which parses as an empty page and ends the paging in eUnGains.
        /// </summary>
        private string GetPositions(string aid, string pageId, string liveSessionToken, string asscessToken)
        {
            string rs = string.Empty;

            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;

            string response = string.Empty;
            for (int i = 0; i < retryCount; i++)
            {
                if (string.IsNullOrEmpty(response) || response == "[]")
                {
                    response = OAuth.GetPositions(aid, pageId.ToString(), liveSessionToken, asscessToken);

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::GetPositions Response({0})", response);
                    Server.LogInfoMessage(sb1.ToString(), "position", 10, "agent\\" + m_agentName);
                    if (string.IsNullOrEmpty(response) || response == "[]")
                    {
                        Thread.Sleep(retrySleep);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            rs = response;

            return rs;
        }

        /// <summary>
        /// Looks up a bond by conid and flattens the first secdef entry into a Row element with
        /// conid, currency, names, exchange, symbol, class, face value, ISIN and lot size. Unlike
        /// the other lookups it does not check the session values before calling. On any failure
        /// the Row holds whatever keys were filled, possibly none.
        /// </summary>
        public string GetIBBondInfoByConid(string conid)
        {
            string rs                               = string.Empty;

            Hashtable itemMap                       = new Hashtable();
            string response                         = string.Empty;
            string code                             = string.Empty;
            StringBuilder sb                        = new StringBuilder();
            string valueStr                         = string.Empty;

            int retryCount                          = m_retryCount;
            int retrySleep                          = m_retrySleep;

            conid                                   = FenroDex.GetDataValue(conid, string.Empty);
            string liveSessionToken                 = m_oAuthState.LiveSessionToken;
            string accessToken                      = m_oAuthState.AccessToken;
            for (int i = 0; i < retryCount; i++)
            {
                if (string.IsNullOrEmpty(response) || response == "[]")
                {
                    response                        = OAuth.MarkDataSymbolInfoByConId(conid, liveSessionToken, accessToken);

                    StringBuilder rs1               = new StringBuilder();
                    rs1.AppendFormat("TalteVelAgent::GetIBBondInfoByConid Conid:({0}) Result:({1})", conid, response);
                    Server.LogInfoMessage(rs1.ToString(), "comm", 10, "agent\\" + m_agentName);

                    if (string.IsNullOrEmpty(response) || response == "[]")
                    {
                        Thread.Sleep(retrySleep);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(response))
            {
                StringBuilder rs1                   = new StringBuilder();
                rs1.AppendFormat("TalteVelAgent::GetIBBondInfoByConid Response Empty Error Conid:({0}) Result:({1})", conid, response);
                Server.LogInfoMessage(rs1.ToString(), "comm", 10, "agent\\" + m_agentName);
            }
            else
            {
                try
                {
                    JsonData _jsonData1             = JsonMapper.ToObject(response);
                    if (_jsonData1 != null)
                    {
                        // Only the first secdef entry is used, because the loop breaks after it.
                        JsonData jsonData1          = Server.GetJsonDataJData(_jsonData1, "secdef");
                        if(jsonData1 != null)
                        {
                            foreach (JsonData jObj in jsonData1)
                            {
                                itemMap["conid"]    = Server.GetJsonDataString(jObj, "conid");
                                itemMap["currency"] = Server.GetJsonDataString(jObj, "currency");
                                itemMap["bondName"] = Server.GetJsonDataString(jObj, "bondName");
                                itemMap["fullName"] = Server.GetJsonDataString(jObj, "fullName");
                                itemMap["exchange"] = Server.GetJsonDataString(jObj, "listingExchange");
                                itemMap["symbol"]   = Server.GetJsonDataString(jObj, "name");
                                itemMap["cate"]     = Server.GetJsonDataString(jObj, "assetClass");

                                JsonData bond       = Server.GetJsonDataJData(jObj, "bond");
                                itemMap["faceValue"] = Server.GetJsonDataDouble(bond, "principalValue").ToString();

                                // The first security id whose type is ISIN supplies the isin key;
                                // other id types are ignored.
                                JsonData securityIds = Server.GetJsonDataJData(bond, "si");
                                if (securityIds != null)
                                {
                                    foreach (JsonData securityId in securityIds)
                                    {
                                        string idType = Server.GetJsonDataString(securityId, "is");
                                        if(idType == "ISIN")
                                        {
                                            itemMap["isin"] = Server.GetJsonDataString(securityId, "id");
                                            break;
                                        }
                                    }
                                }

                                JsonData bondContracts = Server.GetJsonDataJData(bond, "bondContract");
                                if(bondContracts != null)
                                {
                                    // lotSize comes from mt of the first hb item of the first bond
                                    // contract; every later contract and item is ignored.
                                    foreach (JsonData bondContract in bondContracts)
                                    {
                                        JsonData hb     = Server.GetJsonDataJData(bondContract, "hb");
                                        if(hb != null)
                                        {
                                            foreach (JsonData hbItem in hb)
                                            {
                                                itemMap["lotSize"] = Server.GetJsonDataDouble(hbItem, "mt").ToString();
                                                break;
                                            }
                                        }

                                        break;
                                    }
                                }

                                break;
                            }
                        }
                      
                        StringBuilder sb1                           = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::GetIBBondInfoByConid Bond OK  Conid:({0}) Result:({1})", conid, response);
                        Server.LogInfoMessage(sb1.ToString(), "comm", 10, "agent\\" + m_agentName);
                    }
                    else
                    {
                        StringBuilder sb1           = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::GetIBBondInfoByConid Bond Parse Error 1 Conid:({0}) Result:({1})", conid, response);
                        Server.LogInfoMessage(sb1.ToString(), "comm", 10, "agent\\" + m_agentName);
                    }

                    
                }
                catch (Exception ex)
                {
                    StringBuilder sb1               = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::GetIBBondInfoByConid Bond Parse Error 2 Conid:({0}) Result:({1})", conid, response);
                    FenroDex.LogException(sb1, ex);
                }
            }

            // Builds the Row from the table, which may be empty.
            rs                                      = FenroDex.CreateXmlStringFormHashTable("Row", itemMap);
            return rs;
        }
        

        /// <summary>
        /// Takes the form lock, so a logout waits for any running login or alert flow to finish,
        /// then only queues CLEAN.
        /// </summary>
        public void Logout()
        {
            lock (m_lockObj)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::Logout OK ");
                Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

                Clear();
            }
        }

        /// <summary>
        /// Shows the subscription alert form on its own STA thread and waits for its answer. State
        /// "1" opens the configured subscription URL. The method returns an empty string in every
        /// case; the outcome is only logged.
        /// </summary>
        public string LaunchSubscriptionAlert(int timeout)
        {
            string rs                               = string.Empty;
            lock (m_lockObj)
            {
                StringBuilder sb                    = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::LaunchSubscriptionAlert OK ");
                Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

                // A timeout of zero means 864,000,000 ms, which is ten days.
                timeout                             = (timeout == 0) ? 864000000 : timeout;
                string token                        = CheckOutFutureToken();
                m_futures.InitFuture(token);

                TalteVelAlertForm alertForm       = new TalteVelAlertForm();
                object[] ps                         = new object[] { token, alertForm };
                // A form needs an STA thread with its own message loop, so the alert runs on a new
                // thread while this one blocks on the future.
                Thread MessagePump                  = new Thread(new ParameterizedThreadStart(SubscriptionAlertMessagePumpProcessor));
                MessagePump.SetApartmentState(ApartmentState.STA);
                MessagePump.Start(ps);

                // The future resolves to "1" when the page asks to close, and to "-1" when the
                // user closes the window or the pump fails. An empty result means the wait timed
                // out.
                string state                        = m_futures.GetFuture(token, timeout);
                m_futures.ClearFuture(token);

                if (string.IsNullOrEmpty(state))
                {
                    try
                    {
                        // Interrupt only affects the pump thread while it is blocked in a wait;
                        // the form itself is closed below.
                        MessagePump.Interrupt();
                        StringBuilder sb1           = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchSubscriptionAlert Interrupt OK ");
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sb1           = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchSubscriptionAlert Interrupt Error ");
                        FenroDex.LogException(sb1, ex);
                    }

                    try
                    {
                        StringBuilder sb1           = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchSubscriptionAlert Timeout Close (IsClose:{0}) ", alertForm.IsClose);
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                        // IsClose 0 means the form is still open. It is closed through Invoke,
                        // because only its own thread may touch it.
                        if (alertForm.IsClose == 0)
                        {
                            DJUIForm.DJUIFormClosedInvoke closedInvoke = new DJUIForm.DJUIFormClosedInvoke(alertForm.DJUIFormClosed);
                            alertForm.Invoke(closedInvoke);
                            sb1                     = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::LaunchSubscriptionAlert Timeout Close OK ");
                            Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                        }
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sb1           = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchSubscriptionAlert Timeout Close Error ");
                        FenroDex.LogException(sb1, ex);
                    }
                }
                else if (state == "1")
                {
                    // The subscription URL is opened with the shell's default handler, so nothing
                    // happens when the value is empty.
                    XmlNode alertSubscriptionConfig = (m_uiConfigNode != null) ? m_uiConfigNode.SelectSingleNode("Subscription/Url") : null;
                    string url                      = FenroDex.GetDataValue(alertSubscriptionConfig, "value", string.Empty);
                    if (! string.IsNullOrEmpty(url))
                    {
                        try
                        {
                            StringBuilder sb1       = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::LaunchSubscriptionAlert Subscriptions Process Begin ");
                            Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);

                            System.Diagnostics.Process.Start(url);

                            sb1                     = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::LaunchSubscriptionAlert Subscriptions Process End ");
                            Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                        }
                        catch (Exception ex)
                        {
                            StringBuilder sb1       = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::LaunchSubscriptionAlert Subscriptions Process Error ");
                            FenroDex.LogException(sb1, ex);
                        }
                    }
                }
                else
                {
                    StringBuilder sb1               = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::LaunchSubscriptionAlert Subscriptions Error ({0}) ", state);
                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                }
            }

            return rs;
        }
        /// <summary>
        /// Runs on the STA pump thread: it configures the alert form from Subscription/AlertForm,
        /// wires the callbacks, and runs the message loop until the form closes. Any exception sets
        /// the future to "-1", so the launcher does not wait out its full timeout.
        /// </summary>
        private void SubscriptionAlertMessagePumpProcessor(object obj)
        {
            object[] parameters                                     = obj as object[];
            string token                                            = parameters[0] as string;
            TalteVelAlertForm alertForm                           = parameters[1] as TalteVelAlertForm;

            string requestToken                                     = string.Empty;

            try
            {
                XmlNode alertSubscriptionWebViewConfig              = (m_uiConfigNode != null) ? m_uiConfigNode.SelectSingleNode("Subscription/AlertForm/WebView") : null;
                string alertUrl                                     = FenroDex.GetDataValue(alertSubscriptionWebViewConfig, "url", string.Empty);
                Thread alertFormThread                              = null;
                
                Application.EnableVisualStyles();                   
                // SetCompatibleTextRenderingDefault throws InvalidOperationException once any
                // window exists in the process, which is the case from the second form onward, so
                // the exception is ignored.
                try
                {
                    Application.SetCompatibleTextRenderingDefault(false);
                }
                catch (InvalidOperationException)
                {
                }

                XmlNode alertSubscriptionConfig                     = (m_uiConfigNode != null) ? m_uiConfigNode.SelectSingleNode("Subscription/AlertForm") : null;
                alertForm.Config.SetConfig(alertSubscriptionConfig);
                alertForm.Url                                       = alertUrl;
                alertForm.Init();

                StringBuilder sb                                    = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::SubscriptionAlertMessagePumpProcessor Alert Form Init OK (alertUrl:{0})", alertUrl);
                Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

                #region FormClosedCallBack
                // Finish stays 0 unless a navigation step closed the form on purpose, so 0 here
                // means the user closed it.
                alertForm.FormClosedCallback                        = () =>
                {
                    bool rt                                         = true;

                    StringBuilder sb1                               = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::SubscriptionAlertMessagePumpProcessor FormClosedCallback Close OK (Finish:{0})", alertForm.Finish);
                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    if (alertForm.Finish == 0)
                    {
                        m_futures.SetFuture(token, "-1");
                        // The navigation worker is interrupted after three seconds on a pool
                        // thread, so the closing UI thread is not held up.
                        ThreadPool.QueueUserWorkItem(state=>{
                            try
                            {
                                if(alertFormThread != null)
                                {
                                    Thread.Sleep(3000);
                                    alertFormThread.Interrupt();
                                    StringBuilder sb11      = new StringBuilder();
                                    sb11.AppendFormat("TalteVelAgent::SubscriptionAlertMessagePumpProcessor FormClosedCallback Interrupt OK ");
                                    Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                                }
                            }
                            catch (Exception ex)
                            {
                                StringBuilder sb11          = new StringBuilder();
                                sb11.AppendFormat("TalteVelAgent::SubscriptionAlertMessagePumpProcessor FormClosedCallback Interrupt Error");
                                FenroDex.LogException(sb11, ex);
                            }
                        } );
                    }

                    return rt;
                };
                #endregion

                #region NavigationCompletedCallback

                // Navigation handling runs on a new thread, so Process.Start and the closing
                // Invoke do not block the form's loop. The thread is remembered for the interrupt
                // above, and a later navigation replaces it.
                alertForm.NavigationCompletedCallback               = (url, state) =>
                {
                    alertFormThread                                 = new Thread(delegate()
                    {
                        
                        try
                        {
                            SubscriptionAlertFormNavigationCompleted(alertForm, token, state);
                        }
                        catch (Exception ex)
                        {
                            m_futures.SetFuture(token, "-1");
                            StringBuilder sb22                      = new StringBuilder();
                            sb22.AppendFormat("TalteVelAgent::SubscriptionAlertMessagePumpProcessor LoginFormNavigationCompleted Error ");
                            FenroDex.LogException(sb22, ex);
                        }
                    } );

                    alertFormThread.Start();
                };

                #endregion


                Application.Run(alertForm);
                Application.Exit();

                StringBuilder sb2                                   = new StringBuilder();
                sb2.AppendFormat("TalteVelAgent::SubscriptionAlertMessagePumpProcessor Alert Form Finish OK ");
                Server.LogInfoMessage(sb2.ToString(), "login", 10, "agent\\" + m_agentName);
            }
            catch (Exception ex)
            {
                m_futures.SetFuture(token, "-1");
                StringBuilder sb                                    = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::SubscriptionAlertMessagePumpProcessor Error (oauth_token:{0})", requestToken);
                FenroDex.LogException(sb, ex);
                Application.Exit();
            }
        }
        /// <summary>
        /// State "2" opens the help URL and leaves the form open. State "1" reports "1" to the
        /// launcher and closes the form. Any other state does nothing.
        /// </summary>
        private void SubscriptionAlertFormNavigationCompleted(TalteVelAlertForm alertForm, string token, string state)
        {
            StringBuilder sb                                        = new StringBuilder();
            sb.AppendFormat("TalteVelAgent::SubscriptionAlertFormNavigationCompleted Verifier OK (state:{0})", state);
            Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

            #region HELP

            if (state == "2")
            {
                XmlNode alertSubscriptionHelpUrlConfig              = (m_uiConfigNode != null) ? m_uiConfigNode.SelectSingleNode("Subscription/HelpUrl") : null;
                string redirectUrl                                  = FenroDex.GetDataValue(alertSubscriptionHelpUrlConfig, "value", string.Empty);

                if (!string.IsNullOrEmpty(redirectUrl))
                {
                    try
                    {
                        StringBuilder sb1                           = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::SubscriptionAlertFormNavigationCompleted Help Process Begin ");
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                        System.Diagnostics.Process.Start(redirectUrl);
                        sb1                                         = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::SubscriptionAlertFormNavigationCompleted Help Process End ");
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sb1                           = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::SubscriptionAlertFormNavigationCompleted Help Process Error ");
                        FenroDex.LogException(sb1, ex);
                    }
                }
            }

            #endregion

            #region CLOSE

            else if (state == "1")
            {
                try
                {
                    StringBuilder sb1                               = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::SubscriptionAlertFormNavigationCompleted Alert Form Close (state:{0})(isClose:{1})", state, alertForm.IsClose);
                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    // The future is set before the form closes, so the launcher can go on even if
                    // closing fails.
                    m_futures.SetFuture(token, "1");
                    if (alertForm.IsClose == 0)
                    {
                        // Finish is set before closing, so the closed callback does not report a
                        // user cancel.
                        alertForm.Finish                            = 1;
                        DJUIForm.DJUIFormClosedInvoke closedInvoke  = new DJUIForm.DJUIFormClosedInvoke(alertForm.DJUIFormClosed);
                        alertForm.Invoke(closedInvoke);
                        sb1                                         = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::SubscriptionAlertFormNavigationCompleted Alert Form Close OK (state:{0})", state);
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    }
                }
                catch (Exception ex)
                {
                    StringBuilder sb1                               = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::SubscriptionAlertFormNavigationCompleted Alert Close Error (state:{0})", state);
                    FenroDex.LogException(sb1, ex);
                }
            }

            #endregion
        }
        /// <summary>
        /// Shows the login alert form and maps its answer to a result. Empty means timeout and "-1"
        /// means error; "3" continues into the OAuth login form. Any other state gives the alert
        /// error. The timeout and error cases return a Data element built from the message table.
        /// </summary>
        private string LaunchLoginAlert(int timeout)
        {
            string rs = string.Empty;
            lock (m_lockObj)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::LaunchLoginAlert OK ");
                Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

                // Any previous session is cleared before the alert opens, so the flow starts from
                // a blank state.
                Clear();

                timeout = (timeout == 0) ? 864000000 : timeout;
                string token = CheckOutFutureToken();
                m_futures.InitFuture(token);

                TalteVelAlertForm alertForm = new TalteVelAlertForm();
                object[] ps = new object[] { token, alertForm };
                Thread MessagePump = new Thread(new ParameterizedThreadStart(LoginAlertMessagePumpProcessor));
                MessagePump.SetApartmentState(ApartmentState.STA);
                MessagePump.Start(ps);

                string state = m_futures.GetFuture(token, timeout);
                m_futures.ClearFuture(token);

                if (string.IsNullOrEmpty(state))
                {
                    try
                    {
                        MessagePump.Interrupt();
                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchLoginAlert Interrupt OK ");
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchLoginAlert Interrupt Error ");
                        FenroDex.LogException(sb1, ex);
                    }

                    try
                    {
                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchLoginAlert Timeout Close (IsClose:{0}) ", alertForm.IsClose);
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                        if (alertForm.IsClose == 0)
                        {
                            DJUIForm.DJUIFormClosedInvoke closedInvoke = new DJUIForm.DJUIFormClosedInvoke(alertForm.DJUIFormClosed);
                            alertForm.Invoke(closedInvoke);
                            sb1 = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::LaunchLoginAlert Timeout Close OK ");
                            Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                        }
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchLoginAlert Timeout Close Error ");
                        FenroDex.LogException(sb1, ex);
                    }


                    string errortype = "login";
                    string error = "CPAPI_CREATE_ADDBROKER_ALERT_TIMEOUT";
                    string access_token = m_oAuthState.AccessToken;
                    StringBuilder sb11 = new StringBuilder();
                    sb11.AppendFormat("<Data ");
                    CreateMessage(sb11, "-1", m_oAuthState, access_token, errortype, error);
                    sb11.AppendFormat("/>");
                    rs = sb11.ToString();
                }
                else if (state == "-1")
                {
                    string errortype = "login";
                    string error = "CPAPI_CREATE_ADDBROKER_ALERT_ERROR";
                    string access_token = m_oAuthState.AccessToken;
                    StringBuilder sb11 = new StringBuilder();
                    sb11.AppendFormat("<Data ");
                    CreateMessage(sb11, "-1", m_oAuthState, access_token, errortype, error);
                    sb11.AppendFormat("/>");
                    rs = sb11.ToString();
                } else if (state == "3")
                {
                    // State "3" continues into the OAuth login form inside the same lock, which
                    // this thread can re-enter. Mode 3 skips both the account form and the alert.
                    rs = LaunchLogin2(timeout, 3);
                } else
                {
                    string errortype = "login";
                    string error = "CPAPI_CREATE_ADDBROKER_ALERT_ERROR";
                    string access_token = m_oAuthState.AccessToken;
                    StringBuilder sb11 = new StringBuilder();
                    sb11.AppendFormat("<Data ");
                    CreateMessage(sb11, "-1", m_oAuthState, access_token, errortype, error);
                    sb11.AppendFormat("/>");
                    rs = sb11.ToString();
                }
            }

            return rs;
        }
        /// <summary>
        /// Pump thread for the login alert: it configures the form from LoginAlertForm, and each
        /// navigation hands the URL's close flag and the form's state to
        /// LoginAlertFormNavigationCompleted on a worker thread.
        /// </summary>
        private void LoginAlertMessagePumpProcessor(object obj)
        {
            object[] parameters = obj as object[];
            string token = parameters[0] as string;
            TalteVelAlertForm alertForm = parameters[1] as TalteVelAlertForm;

            string requestToken = string.Empty;
            try
            {
                XmlNode alertWebViewConfig = (m_uiConfigNode != null) ? m_uiConfigNode.SelectSingleNode("LoginAlertForm/WebView") : null;
                string alertUrl = FenroDex.GetDataValue(alertWebViewConfig, "url", string.Empty);
                Thread alertFormThread = null;

                Application.EnableVisualStyles();
                try
                {
                    Application.SetCompatibleTextRenderingDefault(false);
                }
                catch (InvalidOperationException)
                {
                }

                XmlNode loginConfig = (m_uiConfigNode != null) ? m_uiConfigNode.SelectSingleNode("LoginAlertForm") : null;
                alertForm.Config.SetConfig(loginConfig);
                alertForm.Url = alertUrl;
                alertForm.Init();

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::LoginAlertMessagePumpProcessor Alert Form Init OK (alertUrl:{0})", alertUrl);
                Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

                #region FormClosedCallBack
                alertForm.FormClosedCallback = () =>
                {
                    bool rt = true;

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::LoginAlertMessagePumpProcessor FormClosedCallback Close OK (Finish:{0})", alertForm.Finish);
                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    // A user close reports "-1", which LaunchLoginAlert turns into the alert
                    // error.
                    if (alertForm.Finish == 0)
                    {
                        m_futures.SetFuture(token, "-1");
                        ThreadPool.QueueUserWorkItem(state => {
                            try
                            {
                                if (alertFormThread != null)
                                {
                                    Thread.Sleep(3000);
                                    alertFormThread.Interrupt();
                                    StringBuilder sb11 = new StringBuilder();
                                    sb11.AppendFormat("TalteVelAgent::LoginAlertMessagePumpProcessor FormClosedCallback Interrupt OK ");
                                    Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                                }
                            }
                            catch (Exception ex)
                            {
                                StringBuilder sb11 = new StringBuilder();
                                sb11.AppendFormat("TalteVelAgent::LoginAlertMessagePumpProcessor FormClosedCallback Interrupt Error");
                                FenroDex.LogException(sb11, ex);
                            }
                        });
                    }

                    return rt;
                };
                #endregion

                #region NavigationCompletedCallback

                alertForm.NavigationCompletedCallback = (url, state) =>
                {
                    alertFormThread = new Thread(delegate ()
                    {

                        try
                        {
                            // The close flag is read from the navigated URL's query-style
                            // parameters; a missing flag is empty, and the form then stays open.
                            NameValueCollection nvc = HttpUtility.ParseQueryString(url);
                            Hashtable htParams = FenroDex.CreateHashTableFormNameValueCollection(nvc);
                            string close = FenroDex.GetDataValue(htParams, "close", string.Empty);
                            LoginAlertFormNavigationCompleted(alertForm, token, state, close);
                        }
                        catch (Exception ex)
                        {
                            m_futures.SetFuture(token, "-1");
                            StringBuilder sb11 = new StringBuilder();
                            sb11.AppendFormat("TalteVelAgent::LoginAlertMessagePumpProcessor LoginFormNavigationCompleted Error ");
                            FenroDex.LogException(sb11, ex);
                        }
                    });

                    alertFormThread.Start();
                };

                #endregion


                Application.Run(alertForm);
                Application.Exit();

                StringBuilder sb2 = new StringBuilder();
                sb2.AppendFormat("TalteVelAgent::LoginAlertMessagePumpProcessor Alert Form Finish OK ");
                Server.LogInfoMessage(sb2.ToString(), "login", 10, "agent\\" + m_agentName);
            }
            catch (Exception ex)
            {
                m_futures.SetFuture(token, "-1");
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::LoginAlertMessagePumpProcessor Error (oauth_token:{0})", requestToken);
                FenroDex.LogException(sb, ex);
                Application.Exit();
            }
        }
        private void LoginAlertFormNavigationCompleted(TalteVelAlertForm alertForm, string token, string state, string close)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelAgent::LoginAlertFormNavigationCompleted Verifier OK (state:{0})(close:{1})", state, close);
            Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

            try
            {
                StringBuilder sb1 = new StringBuilder();
                sb1.AppendFormat("TalteVelAgent::LoginAlertFormNavigationCompleted Alert Form Close (state:{0})(close:{1})(isClose:{2})", state, close, alertForm.IsClose);
                Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);

                XmlNode alertConfig = (m_uiConfigNode != null) ? m_uiConfigNode.SelectSingleNode("LoginAlertForm/State[@id='" + state + "']") : null;
                string redirectUrl = FenroDex.GetDataValue(alertConfig, "url", string.Empty);
                if (!string.IsNullOrEmpty(redirectUrl))
                {
                    try
                    {
                        sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LoginAlertFormNavigationCompleted Process Begin ");
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);

                        System.Diagnostics.Process.Start(redirectUrl);

                        sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LoginAlertFormNavigationCompleted Process End ");
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    }
                    catch (Exception ex)
                    {
                        sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LoginAlertFormNavigationCompleted Process Error ");
                        FenroDex.LogException(sb1, ex);
                    }
                }

                // Without close "1", a state may open its URL while the form stays open, waiting
                // for a later navigation.
                if (close == "1")
                {
                    m_futures.SetFuture(token, state);
                    if (alertForm.IsClose == 0)
                    {
                        alertForm.Finish = 1;
                        DJUIForm.DJUIFormClosedInvoke closedInvoke = new DJUIForm.DJUIFormClosedInvoke(alertForm.DJUIFormClosed);
                        alertForm.Invoke(closedInvoke);
                        sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LoginAlertFormNavigationCompleted Alert Form Close OK (state:{0})(close:{1})", state, close);
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    }
                }
            }
            catch (Exception ex)
            {
                StringBuilder sb1 = new StringBuilder();
                sb1.AppendFormat("TalteVelAgent::LoginAlertFormNavigationCompleted Alert Close Error (state:{0})", state);
                FenroDex.LogException(sb1, ex);
            }
        }


        /// <summary>
        /// Shows the account form and waits for a uid or an error value. Empty means timeout or a
        /// user close. "-1" or "-2" give the parameter error. Any other value is a uid and yields a
        /// success Data element.
        /// </summary>
        private string LaunchAccount(int timeout)
        {
            string rs = string.Empty;
            lock (m_lockObj)
            {

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::LaunchAccount OK ");
                Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

                Clear();

                timeout = (timeout == 0) ? 864000000 : timeout;
                string token = CheckOutFutureToken();
                m_futures.InitFuture(token);

                TalteVelAccountForm accountForm = new TalteVelAccountForm();
                object[] ps = new object[] { token, accountForm };
                Thread MessagePump = new Thread(new ParameterizedThreadStart(AccountMessagePumpProcessor));
                MessagePump.SetApartmentState(ApartmentState.STA);
                MessagePump.Start(ps);

                string state = m_futures.GetFuture(token, timeout);
                m_futures.ClearFuture(token);

                if (string.IsNullOrEmpty(state))
                {
                    try
                    {
                        MessagePump.Interrupt();
                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchAccount Interrupt OK ");
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchAccount Interrupt Error ");
                        FenroDex.LogException(sb1, ex);
                    }

                    try
                    {
                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchAccount Timeout Close (IsClose:{0}) ", accountForm.IsClose);
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                        if (accountForm.IsClose == 0)
                        {
                            DJUIForm.DJUIFormClosedInvoke closedInvoke = new DJUIForm.DJUIFormClosedInvoke(accountForm.DJUIFormClosed);
                            accountForm.Invoke(closedInvoke);
                            sb1 = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::LaunchAccount Timeout Close OK ");
                            Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                        }
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::LaunchAccount Timeout Close Error ");
                        FenroDex.LogException(sb1, ex);
                    }


                    string errortype = "login";
                    string error = "CPAPI_CREATE_ADDBROKER_ALERT_TIMEOUT";
                    string access_token = m_oAuthState.AccessToken;
                    StringBuilder sb11 = new StringBuilder();
                    sb11.AppendFormat("<Data ");
                    CreateMessage(sb11, "-1", m_oAuthState, access_token, errortype, error);
                    sb11.AppendFormat("/>");
                    rs = sb11.ToString();
                }
                else if (state == "-1" || state == "-2")
                {
                    // "-1" comes from a failed pump or an empty uid, and "-2" from choosing OAuth
                    // in the form.
                    string errortype = "login";
                    string error = "CPAPI_CREATE_PARAM_ERROR";
                    string access_token = m_oAuthState.AccessToken;
                    StringBuilder sb11 = new StringBuilder();
                    sb11.AppendFormat("<Data ");
                    CreateMessage(sb11, "-1", m_oAuthState, access_token, errortype, error);
                    sb11.AppendFormat("/>");
                    rs = sb11.ToString();
                }
                else
                {
                    // Any other value is the uid returned by the form; it is written as both id
                    // and ids, with isPaper 1.
                    rs += string.Format("<Data  state='0'  objName='login' code='0' message='Create Login Verifier OK'  id='{0}'  isPaper='1' ids='{0}' access='ACCESS_TOKEN_PLACEHOLDER' session='SESSION_TOKEN_PLACEHOLDER' />", state);
                }    
            }

            StringBuilder sb2 = new StringBuilder();
            sb2.AppendFormat("TalteVelAgent::LaunchAccount OK (data:{0})", rs);
            Server.LogInfoMessage(sb2.ToString(), "login", 10, "agent\\" + m_agentName);

            return rs;
        }
        /// <summary>
        /// Pump thread for the account form. Closing, choosing OAuth, and submitting a uid each
        /// complete the future once, guarded by Finish.
        /// </summary>
        private void AccountMessagePumpProcessor(object obj)
        {
            object[] parameters = obj as object[];
            string token = parameters[0] as string;
            TalteVelAccountForm accountForm = parameters[1] as TalteVelAccountForm;

            string requestToken = string.Empty;
            try
            {
                Application.EnableVisualStyles();
                try
                {
                    Application.SetCompatibleTextRenderingDefault(false);
                }
                catch (InvalidOperationException)
                {
                }

                XmlNode accountConfig = (m_uiConfigNode != null) ? m_uiConfigNode.SelectSingleNode("AccountForm") : null;
                accountForm.Config.SetConfig(accountConfig);
                accountForm.Init();

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::AccountMessagePumpProcessor Account Form Init OK ");
                Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

                #region FormClosedCallBack
                accountForm.FormClosedCallback = () =>
                {
                    bool rt = true;

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::AccountMessagePumpProcessor FormClosedCallback Close OK (Finish:{0})", accountForm.Finish);
                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    if (accountForm.Finish == 0)
                    {
                        // Closing without submitting yields an empty result, which LaunchAccount
                        // handles the same way as a timeout.
                        m_futures.SetFuture(token, string.Empty);
                    }

                    return rt;
                };
                #endregion

                #region OAuthSubmitCallback

                accountForm.OAuthSubmitCallback = () =>
                {
                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::AccountMessagePumpProcessor OAuthSubmitCallback OK (Finish:{0})", accountForm.Finish);
                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);

                    // Finish guards against a second answer if the form closes after a submit.
                    if (accountForm.Finish == 0)
                    {
                        m_futures.SetFuture(token, "-2");
                    }

                    if (accountForm.IsClose == 0)
                    {
                        accountForm.Finish = 1;
                        DJUIForm.DJUIFormClosedInvoke closedInvoke = new DJUIForm.DJUIFormClosedInvoke(accountForm.DJUIFormClosed);
                        accountForm.Invoke(closedInvoke);
                        sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::AccountMessagePumpProcessor OAuthSubmitCallback Close OK ");
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    }
                };

                #endregion

                #region LoginSubmitCallback

                accountForm.LoginSubmitCallback = (string uid, string mina) => {

                    // An empty uid becomes "-1", which LaunchAccount reports as a parameter error.
                    uid = string.IsNullOrEmpty(uid)?"-1":uid;
                    
                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::AccountMessagePumpProcessor LoginSubmitCallback OK (Finish:{0})", accountForm.Finish);
                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);

                    if (accountForm.Finish == 0)
                    {
                        m_futures.SetFuture(token, uid);
                    }

                    if (accountForm.IsClose == 0)
                    {
                        accountForm.Finish = 1;
                        DJUIForm.DJUIFormClosedInvoke closedInvoke = new DJUIForm.DJUIFormClosedInvoke(accountForm.DJUIFormClosed);
                        accountForm.Invoke(closedInvoke);
                        sb1 = new StringBuilder();
                        sb1.AppendFormat("TalteVelAgent::AccountMessagePumpProcessor LoginSubmitCallback Close OK ");
                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    }
                };

                #endregion


                Application.Run(accountForm);
                Application.Exit();

                StringBuilder sb2 = new StringBuilder();
                sb2.AppendFormat("TalteVelAgent::AccountMessagePumpProcessor Account Form Finish OK ");
                Server.LogInfoMessage(sb2.ToString(), "login", 10, "agent\\" + m_agentName);
            }
            catch (Exception ex)
            {
                m_futures.SetFuture(token, "-1");

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::AccountMessagePumpProcessor Error (oauth_token:{0})", requestToken);
                FenroDex.LogException(sb, ex);

                Application.Exit();
            }
        }

        /// <summary>
        /// Mode 1: the account form when it is configured, otherwise the OAuth login form, with no
        /// login alert.
        /// </summary>
        public string LaunchLogin(int timeout)
        {
            string rs = string.Empty;
            rs = LaunchLogin2(timeout, 1);
            return rs;
        }
        /// <summary>
        /// Chooses the login route by mode: 1 and 2 try the account form first, 2 may then show the
        /// login alert, and 3 goes straight to the OAuth login form. The login-form branch parses
        /// the reply, clears the session on failure, and on a subscription error shows a message
        /// box or schedules the subscription alert.
        /// </summary>
        public string LaunchLogin2(int timeout, int mode)
        {
            string rs = string.Empty;

            XmlNode accountLoginConfig = (m_uiConfigNode != null) ? m_uiConfigNode.SelectSingleNode("AccountForm") : null;
            bool isHasAccountLogin = false;
            if ((mode == 1 || mode == 2) && accountLoginConfig != null) { isHasAccountLogin = true; }

            XmlNode alertLoginConfig = (m_uiConfigNode != null) ? m_uiConfigNode.SelectSingleNode("LoginAlertForm") : null;
            string loginAlert = Server.GetConfigDataValue("loginAlert");
            bool isHasAlertLogin = false;
            // A loginAlert value of "0" in the server configuration turns the alert off; any other
            // value leaves it on.
            if (mode == 2 && alertLoginConfig != null && loginAlert != "0") { isHasAlertLogin = true; }

            if (isHasAccountLogin)
            {
                rs = LaunchAccount(timeout);
                // If the account form's result contains "E9101", it is discarded and the flow
                // falls through to the alert or the OAuth login form; any other result is returned
                // as it is.
                if(rs.Contains("E9101"))
                {
                    rs = string.Empty;
                } else
                {
                    return rs;
                }
            }

            if (isHasAlertLogin)
            {
                rs = LaunchLoginAlert(timeout);
            }
            else
            {
                lock (m_lockObj)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("TalteVelAgent::LaunchLogin OK ");
                    Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

                    Clear();

                    timeout = (timeout == 0) ? 864000000 : timeout;
                    // The login form path checks out its own future; LoginFormNavigationCompleted
                    // and the form's closed callback answer it through SetEMessage or
                    // SetOKMessage.
                    string token = CheckOutFutureToken();
                    m_futures.InitFuture(token);

                    TalteVelLoginForm loginForm = new TalteVelLoginForm();
                    object[] ps = new object[] { token, loginForm };
                    Thread MessagePump = new Thread(new ParameterizedThreadStart(MessagePumpProcessor));
                    MessagePump.SetApartmentState(ApartmentState.STA);
                    MessagePump.Start(ps);

                    string state = m_futures.GetFuture(token, timeout);
                    m_futures.ClearFuture(token);

                    // A timeout returns the timeout error element without the parse below, so the
                    // session is not cleared on this path.
                    if (string.IsNullOrEmpty(state))
                    {
                        try
                        {
                            MessagePump.Interrupt();
                            StringBuilder sb1 = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::LaunchLogin Interrupt OK ");
                            Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                        }
                        catch (Exception ex)
                        {
                            StringBuilder sb1 = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::LaunchLogin Interrupt Error ");
                            FenroDex.LogException(sb1, ex);
                        }

                        try
                        {
                            StringBuilder sb1 = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::LaunchLogin Timeout Close (IsClose:{0}) ", loginForm.IsClose);
                            Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                            if (loginForm.IsClose == 0)
                            {
                                DJUIForm.DJUIFormClosedInvoke closedInvoke = new DJUIForm.DJUIFormClosedInvoke(loginForm.DJUIFormClosed);
                                loginForm.Invoke(closedInvoke);
                                sb1 = new StringBuilder();
                                sb1.AppendFormat("TalteVelAgent::LaunchLogin Timeout Close OK ");
                                Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                            }
                        }
                        catch (Exception ex)
                        {
                            StringBuilder sb1 = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::LaunchLogin Timeout Close Error ");
                            FenroDex.LogException(sb1, ex);
                        }

                        string errortype = "login";
                        string error = "CPAPI_CREATE_LOGIN_TIMEOUT_ERROR";
                        string access_token = m_oAuthState.AccessToken;
                        StringBuilder sb11 = new StringBuilder();
                        sb11.AppendFormat("<Data ");
                        CreateMessage(sb11, "-1", m_oAuthState, access_token, errortype, error);
                        sb11.AppendFormat("/>");
                        state = sb11.ToString();
                    }
                    else
                    {
                        Hashtable htState = new Hashtable();
                        // The reply is the Data element produced by SetEMessage or SetOKMessage;
                        // its attributes are parsed into a table.
                        DJXmlSaxParse.SerializeS(state, ref htState);
                        string subError = FenroDex.GetDataValue(htState, "subcript_error", string.Empty);
                        string isPaper = FenroDex.GetDataValue(htState, "isPaper", string.Empty);
                        string rtState = FenroDex.GetDataValue(htState, "state", string.Empty);
                        // Any state other than "0" clears the half-built session.
                        if(rtState != "0")
                        {
                            StringBuilder sb1 = new StringBuilder();
                            sb1.AppendFormat("TalteVelAgent::LaunchLogin State Error ({0}) ", rtState);
                            Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);

                            Clear();
                        }
                        if (subError == "1")
                        {
                            XmlNode alertSubscriptionConfig = null;
                            string title = string.Empty;
                            string message = string.Empty;
                            // For a paper account, a message configured in PaperAccountMessageBox
                            // is shown instead of the alert form.
                            if (isPaper == "1")
                            {
                                alertSubscriptionConfig = m_uiConfigNode.SelectSingleNode("Subscription/PaperAccountMessageBox");
                                if (alertSubscriptionConfig != null)
                                {
                                    title = FenroDex.GetDataValue(alertSubscriptionConfig, "title", string.Empty);
                                    message = FenroDex.GetDataValue(alertSubscriptionConfig, "message", string.Empty);
                                }
                            }
                            if (string.IsNullOrEmpty(message))
                            {
                                alertSubscriptionConfig = m_uiConfigNode.SelectSingleNode("Subscription/AlertForm");
                                if (alertSubscriptionConfig != null)
                                {
                                    // The subscription alert runs on a pool thread, which cannot
                                    // enter m_lockObj until this block exits. The login result is
                                    // therefore returned first, and the alert follows about a
                                    // second later with a ten-day timeout.
                                    ThreadPool.QueueUserWorkItem(o=>{
                                        Thread.Sleep(1000);
                                        LaunchSubscriptionAlert(0);
                                        StringBuilder sb1 = new StringBuilder();
                                        sb1.AppendFormat("TalteVelAgent::LaunchLogin Start SubscriptionAlert Form ");
                                        Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                                    });
                                    
                                }
                            }
                            else
                            {
                                try
                                {
                                    StringBuilder sb1 = new StringBuilder();
                                    sb1.AppendFormat("TalteVelAgent::LaunchLogin Subscriptions MessageBox Begin ");
                                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);

                                    // The message box blocks this thread, and so the caller, until
                                    // the user confirms it.
                                    TalteVelTopMostMessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                                    sb1 = new StringBuilder();
                                    sb1.AppendFormat("TalteVelAgent::LaunchLogin Subscriptions MessageBox End ");
                                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                                }
                                catch (Exception ex)
                                {
                                    StringBuilder sb1 = new StringBuilder();
                                    sb1.AppendFormat("TalteVelAgent::LaunchLogin Subscriptions MessageBox Error ");
                                    FenroDex.LogException(sb1, ex);
                                }

                            }

                        }
                    }

                    rs = state;
                }
            }

            return rs;
        }
        /// <summary>
        /// Pump thread for the OAuth login form: it fetches an authorize URL, shows the form, and
        /// hands the redirect's oauth_token and verifier to LoginFormNavigationCompleted on a
        /// worker thread. Every failure path answers the future with an error Data element, so the
        /// launcher is not left waiting.
        /// </summary>
        private void MessagePumpProcessor(object obj)
        {
            object[] parameters = obj as object[];
            string token = parameters[0] as string;
            TalteVelLoginForm loginForm = parameters[1] as TalteVelLoginForm;

            string requestToken = string.Empty;
            try
            {
                // Getting the authorize URL first requests a new request token over the network.
                // If that fails, the caller receives CPAPI_CREATE_LOGIN_URL_ERROR and no form is
                // shown.
                string authUrl = GetAuthUrl(ref requestToken);
                if (string.IsNullOrEmpty(authUrl))
                {
                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::MessagePumpProcessor Login authUrl Error (authUrl:{0})(request_token:{1})", authUrl, requestToken);
                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    SetEMessage(string.Empty, "login", "CPAPI_CREATE_LOGIN_URL_ERROR", token);
                    return;
                }

                Thread loginFormThread = null;

                Application.EnableVisualStyles();
                try
                {
                    Application.SetCompatibleTextRenderingDefault(false);
                }
                catch (InvalidOperationException)
                {
                }

                XmlNode loginConfig = (m_uiConfigNode != null) ? m_uiConfigNode.SelectSingleNode("LoginForm") : null;
                loginForm.Config.SetConfig(loginConfig);
                loginForm.LoginUrl = authUrl;
                loginForm.Init();

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::MessagePumpProcessor Login Form Init OK (authUrl:{0})(request_token:{1})", authUrl, requestToken);
                Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

                #region FormClosedCallBack
                loginForm.FormClosedCallback = () =>
                {
                    bool rt = true;

                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::MessagePumpProcessor FormClosedCallback Close OK  (request_token:{0})(closeFinish:{1})", requestToken, loginForm.LoginFinish);
                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                    // LoginFinish 0 means the user closed the form before the verifier was
                    // processed.
                    if (loginForm.LoginFinish == 0)
                    {
                        SetEMessage(string.Empty, "login", "CPAPI_CREATE_LOGIN_VERIFIER_ERROR", token);
                        ThreadPool.QueueUserWorkItem(state => {
                            try
                            {
                                if (loginFormThread != null)
                                {
                                    Thread.Sleep(3000);
                                    loginFormThread.Interrupt();
                                    StringBuilder sb11 = new StringBuilder();
                                    sb11.AppendFormat("TalteVelAgent::MessagePumpProcessor FormClosedCallback Interrupt OK (request_token:{0})", requestToken);
                                    Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                                }
                            }
                            catch (Exception ex)
                            {
                                StringBuilder sb11 = new StringBuilder();
                                sb11.AppendFormat("TalteVelAgent::MessagePumpProcessor FormClosedCallback Interrupt Error (request_token:{0})", requestToken);
                                FenroDex.LogException(sb11, ex);
                            }
                        });
                    }

                    return rt;
                };
                #endregion

                #region NavigationCompletedCallback

                // Processing runs on its own thread, because it makes many network calls and waits
                // on futures that the event thread must answer.
                loginForm.NavigationCompletedCallback = (url, oauth_token, oauth_verifier) =>
                {
                    loginFormThread = new Thread(delegate ()
                    {
                        
                        try
                        {
                            LoginFormNavigationCompleted(loginForm, token, requestToken, oauth_token, oauth_verifier);
                        }
                        catch (Exception ex)
                        {
                            SetEMessage(string.Empty, "login", "CPAPI_CREATE_LOGIN_EXCEPTION_ERROR", token);
                            StringBuilder sb11 = new StringBuilder();
                            sb11.AppendFormat("TalteVelAgent::MessagePumpProcessor LoginFormNavigationCompleted Error (request_token:{0})", requestToken);
                            FenroDex.LogException(sb11, ex);
                        }
                    });

                    loginFormThread.Start();
                };

                #endregion


                Application.Run(loginForm);
                Application.Exit();

                StringBuilder sb2 = new StringBuilder();
                sb2.AppendFormat("TalteVelAgent::MessagePumpProcessor Login Form Finish OK (request_token:{0})", requestToken);
                Server.LogInfoMessage(sb2.ToString(), "login", 10, "agent\\" + m_agentName);
            }
            catch (Exception ex)
            {
                SetEMessage(string.Empty, "login", "CPAPI_CREATE_LOGIN_EXCEPTION_ERROR", token);

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelAgent::MessagePumpProcessor Error (oauth_token:{0})", requestToken);
                FenroDex.LogException(sb, ex);

                Application.Exit();
            }
        }
        /// <summary>
        /// Completes a login from the verifier: creates the broker session, loads accounts
        /// (sub-accounts before and after a session tickle, then session accounts), checks the
        /// required subscriptions, and answers the launcher's future with an OK or error Data
        /// element. The form is closed at the end on every outcome.
        /// </summary>
        private void LoginFormNavigationCompleted(TalteVelLoginForm loginForm, string token, string request_token, string oauth_token, string oauth_verifier)
        {
            Dictionary<string, string> papers = m_portfolioAccountsPaperTypes;
            Dictionary<string, string> fins = m_portfolioAccountsFinTypes;
            int retryCount = m_retryCount;
            int retrySleep = m_retrySleep;
            string closekind = m_loginFormCloseKind;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted Verifier OK (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})", request_token, oauth_token, oauth_verifier);
            Server.LogInfoMessage(sb.ToString(), "login", 10, "agent\\" + m_agentName);

            string accessToken = string.Empty;
            string liveSessionToken = string.Empty;
            long liveSessionTokenExpireTick = 0;
            // Type 23 runs access token, live session, session init "true" and SETTOKEN, and skips
            // session init "false".
            int createSessionType    = 16 + 4 + 2 + 1;
            string code = CreateBrokerSession(oauth_token, oauth_verifier, 20000, createSessionType, ref accessToken, ref liveSessionToken, ref liveSessionTokenExpireTick);

            if (!string.IsNullOrEmpty(code))
            {
                StringBuilder sb1 = new StringBuilder();
                sb1.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted CreateBrokerSession Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(code:{3})(createSessionType:{4})", request_token, oauth_token, oauth_verifier, code, createSessionType);
                Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                // On failure two errors are posted: a session error with no token, for
                // ErrorCallback, then a login error that answers the waiting launcher.
                SetEMessage(string.Empty, "session", code, string.Empty);

                code = "CPAPI_CREATE_LOGIN_BROKER_SESSION_ERROR";
                SetEMessage(string.Empty, "login", code, token);
            }
            else
            {
                StringBuilder sb1 = new StringBuilder();
                sb1.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted CreateBrokerSession OK (request_token:{0})(oauth_token:{1})(createSessionType:{2})", request_token, oauth_token, createSessionType);
                Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);


                string access_token = m_oAuthState.LiveSessionToken;
                string live_session_token = accessToken;

                bool finishAccounts = false;

                #region GetAccountInfoLiveSession

                // Accounts are loaded only when the state holds none. Replies of "{}" count as
                // empty and are retried.
                if (m_oAuthState.Accounts.Count == 0)
                {
                    string accounts = string.Empty;
                    for (int i = 0; i < retryCount; i++)
                    {
                        if (string.IsNullOrEmpty(accounts) || accounts == "{}")
                        {
                            accounts = GetSubAccountInfoLiveSession(20000);

                            StringBuilder sb11 = new StringBuilder();
                            sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetSubAccountInfoLiveSession (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})(index:{4})", request_token, oauth_token, oauth_verifier, accounts, i.ToString());
                            Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);

                            if (string.IsNullOrEmpty(accounts) || accounts == "{}")
                            {
                                Thread.Sleep(retrySleep);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(accounts) || accounts == "{}")
                    {
                        StringBuilder sb11 = new StringBuilder();
                        sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetSubAccountInfoLiveSession Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})", request_token, oauth_token, oauth_verifier, accounts);
                        Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                    }
                    else
                    {
                        try
                        {
                            JsonData _jsonData = JsonMapper.ToObject(accounts);
                            if (_jsonData != null)
                            {
                                StringBuilder sb12 = new StringBuilder();
                                List<string> conids = new List<string>();
                                foreach (JsonData dict in _jsonData)
                                {

                                    string accountService = Server.GetJsonDataString(dict, "id");
                                    sb12.AppendFormat("{0},", accountService);

                                    string accountTypeItem = Server.GetJsonDataString(dict, "type");
                                    // Every account takes the paper flag that was stored with the
                                    // access token.
                                    int fis = m_oAuthState.IsPaper;
                                    // An account is fin when its upper-cased type is among the
                                    // configured fin types; such ids are also recorded for
                                    // CheckFinAccount.
                                    int fin = fins.ContainsKey(accountTypeItem.ToUpper()) ? 1 : 0;

                                    TalteVelOAuthAccount oa = new TalteVelOAuthAccount();
                                    oa.Account = accountService;
                                    oa.IsPaper = fis;
                                    oa.IsFin = fin;
                                    m_oAuthState.Accounts.Add(oa);

                                    if (fin == 1)
                                    {
                                        m_portfolioAccountsFinAccounts[accountService] = accountService;
                                    }
                                }

                                // The first account becomes the default account used in messages
                                // and in the {%ID%} substitution.
                                var aItem = (m_oAuthState.Accounts.Count > 0) ? m_oAuthState.Accounts[0] : null;
                                m_oAuthState.Account = (aItem != null) ? aItem.Account : m_oAuthState.Account;

                                StringBuilder sb11 = new StringBuilder();
                                sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetSubAccountInfoLiveSession Parse OK (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})(account:{4})(isPaper:{5})", request_token, oauth_token, oauth_verifier, sb12, m_oAuthState.Account, m_oAuthState.IsPaper);
                                Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                            }
                            else
                            {
                                StringBuilder sb11 = new StringBuilder();
                                sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetSubAccountInfoLiveSession Parse Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})", request_token, oauth_token, oauth_verifier, accounts);
                                Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                            }
                        }
                        catch (Exception ex)
                        {
                            StringBuilder sb11 = new StringBuilder();
                            sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetSubAccountInfoLiveSession Parse Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})", request_token, oauth_token, oauth_verifier, accounts);
                            FenroDex.LogException(sb11, ex);
                        }
                    }
                }
                #endregion

                int touchAuthenticated  = 0;
                string sessionToken     = string.Empty;
                access_token            = m_oAuthState.LiveSessionToken;
                live_session_token      = accessToken;
                finishAccounts          = false;
                // Tickles the session until a reply is OK; that reply supplies the session id and
                // authenticated flag and stores the session in the state.
                for (int i = 0; i < retryCount; i++)
                {
                    if (!finishAccounts)
                    {
                        TalteVelOAuth.TickleBundle tickleBundle   = OAuth.SessionTickle(access_token, live_session_token);

                        StringBuilder sb11                          = new StringBuilder();
                        sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted SessionTickle (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(response:{3})(index:{4})", request_token, oauth_token, oauth_verifier, tickleBundle.response, i.ToString());
                        Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);

                        finishAccounts                              = tickleBundle.isOk;
                        if(!finishAccounts)
                        {
                            Thread.Sleep(retrySleep);
                        } else
                        {
                            sessionToken                            = tickleBundle.session;
                            touchAuthenticated                      = tickleBundle.authenticated?1:0;
                            m_oAuthState.Session                    = sessionToken;

                            break;
                        }
                        
                    }
                }

                // Login fails unless a tickle succeeded, reported authenticated, and returned a
                // session.
                if(touchAuthenticated == 0 || string.IsNullOrEmpty(sessionToken))
                {
                    code                                            = "CPAPI_CREATE_LOGIN_SESSION_TICKLE_ERROR";
                    SetEMessage(string.Empty, "login", code, token);

                    StringBuilder sb11                              = new StringBuilder();
                    sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted Session Tickle Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(authenticated:{3})(session:{4})", request_token, oauth_token, oauth_verifier, touchAuthenticated, sessionToken);
                    Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);

                }
                else
                {
                    #region GetAccountInfoLiveSession 2

                    // Second attempt at the sub-accounts, for when the first ran before the
                    // session was ready.
                    if (m_oAuthState.Accounts.Count == 0)
                    {
                        string accounts = string.Empty;
                        for (int i = 0; i < retryCount; i++)
                        {
                            if (string.IsNullOrEmpty(accounts) || accounts == "{}")
                            {
                                accounts = GetSubAccountInfoLiveSession(20000);

                                StringBuilder sb11 = new StringBuilder();
                                sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetSubAccountInfoLiveSession 2 (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})(index:{4})", request_token, oauth_token, oauth_verifier, accounts, i.ToString());
                                Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);

                                if (string.IsNullOrEmpty(accounts) || accounts == "{}")
                                {
                                    Thread.Sleep(retrySleep);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(accounts) || accounts == "{}")
                        {
                            StringBuilder sb11 = new StringBuilder();
                            sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetSubAccountInfoLiveSession 2 Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})", request_token, oauth_token, oauth_verifier, accounts);
                            Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                        }
                        else
                        {
                            try
                            {
                                JsonData _jsonData = JsonMapper.ToObject(accounts);
                                if (_jsonData != null)
                                {
                                    StringBuilder sb12 = new StringBuilder();
                                    List<string> accountIds = new List<string>();
                                    foreach (JsonData dict in _jsonData)
                                    {
                                        string accountService = Server.GetJsonDataString(dict, "id");
                                        sb12.AppendFormat("{0},", accountService);

                                        string accountTypeItem = Server.GetJsonDataString(dict, "type");
                                        int fis = m_oAuthState.IsPaper;
                                        int fin = fins.ContainsKey(accountTypeItem.ToUpper()) ? 1 : 0;

                                        TalteVelOAuthAccount oa = new TalteVelOAuthAccount();
                                        oa.Account = accountService;
                                        oa.IsPaper = fis;
                                        oa.IsFin = fin;
                                        m_oAuthState.Accounts.Add(oa);

                                        if (fin == 1)
                                        {
                                            m_portfolioAccountsFinAccounts[accountService] = accountService;
                                        }
                                    }

                                    var aItem = (m_oAuthState.Accounts.Count > 0) ? m_oAuthState.Accounts[0] : null;
                                    m_oAuthState.Account = (aItem != null) ? aItem.Account : m_oAuthState.Account;

                                    StringBuilder sb11 = new StringBuilder();
                                    sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetSubAccountInfoLiveSession 2 Parse OK (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})(account:{4})(isPaper:{5})", request_token, oauth_token, oauth_verifier, sb12, m_oAuthState.Account, m_oAuthState.IsPaper);
                                    Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                                }
                                else
                                {
                                    StringBuilder sb11 = new StringBuilder();
                                    sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetSubAccountInfoLiveSession 2 Parse Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})", request_token, oauth_token, oauth_verifier, accounts);
                                    Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                                }
                            }
                            catch (Exception ex)
                            {
                                StringBuilder sb11 = new StringBuilder();
                                sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetSubAccountInfoLiveSession 2 Parse Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})", request_token, oauth_token, oauth_verifier, accounts);
                                FenroDex.LogException(sb11, ex);
                            }
                        }
                    }
                    #endregion

                    bool isAccountsInfo = false;

                    #region GetAccountInfoBrokerSession

                    // Last fallback: session accounts, where the "accounts" array is read and the
                    // "All" entry skipped. The paper flag comes from the reply's isPaper, and
                    // selectedAccount primes the cache that eTrans uses.
                    if (m_oAuthState.Accounts.Count == 0)
                    {
                        string accounts = string.Empty;
                        for (int i = 0; i < retryCount; i++)
                        {
                            if (string.IsNullOrEmpty(accounts) || accounts == "{}")
                            {
                                accounts = GetAccountInfoBrokerSession(20000);

                                StringBuilder sb11 = new StringBuilder();
                                sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountInfoBrokerSession (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})(index:{4})", request_token, oauth_token, oauth_verifier, accounts, i.ToString());
                                Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);

                                if (string.IsNullOrEmpty(accounts) || accounts == "{}")
                                {
                                    Thread.Sleep(retrySleep);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(accounts) || accounts == "{}")
                        {
                            StringBuilder sb11 = new StringBuilder();
                            sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountInfoBrokerSession Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})", request_token, oauth_token, oauth_verifier, accounts);
                            Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                        }
                        else
                        {
                            try
                            {
                                JsonData _jsonData = JsonMapper.ToObject(accounts);
                                if (_jsonData != null)
                                {
                                    if (_jsonData.Inst_Object.ContainsKey("accounts"))
                                    {
                                        isAccountsInfo = true;

                                        JsonData jsonData1 = _jsonData["accounts"];
                                        StringBuilder sb11 = new StringBuilder();
                                        List<string> conids = new List<string>();
                                        foreach (JsonData jObj in jsonData1)
                                        {
                                            string accountItem = jObj.ToString();
                                            if (accountItem == "All")
                                                continue;

                                            sb11.AppendFormat("{0},", accountItem);

                                            int finz = (Server.GetJsonDataBool(_jsonData, "isPaper")) ? 1 : 0;

                                            TalteVelOAuthAccount oa = new TalteVelOAuthAccount();
                                            oa.Account = accountItem;
                                            oa.IsPaper = finz;
                                            m_oAuthState.Accounts.Add(oa);
                                        }

                                        var aItem = (m_oAuthState.Accounts.Count > 0) ? m_oAuthState.Accounts[0] : null;
                                        m_oAuthState.Account = (aItem != null) ? aItem.Account : m_oAuthState.Account;

                                        m_oAuthState.SelectAccount = Server.GetJsonDataString(_jsonData, "selectedAccount");

                                        StringBuilder sb12 = new StringBuilder();
                                        sb12.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountInfoBrokerSession Parse OK (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})(account:{4})(isPaper:{5})", request_token, oauth_token, oauth_verifier, sb11, m_oAuthState.Account, m_oAuthState.IsPaper);
                                        Server.LogInfoMessage(sb12.ToString(), "login", 10, "agent\\" + m_agentName);
                                    }
                                    else
                                    {
                                        StringBuilder sb12 = new StringBuilder();
                                        sb12.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountInfoBrokerSession Parse Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})", request_token, oauth_token, oauth_verifier, accounts);
                                        Server.LogInfoMessage(sb12.ToString(), "login", 10, "agent\\" + m_agentName);
                                    }
                                }
                                else
                                {
                                    StringBuilder sb12 = new StringBuilder();
                                    sb12.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountInfoBrokerSession Parse Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})", request_token, oauth_token, oauth_verifier, accounts);
                                    Server.LogInfoMessage(sb12.ToString(), "login", 10, "agent\\" + m_agentName);
                                }
                            }
                            catch (Exception ex)
                            {
                                StringBuilder sb12 = new StringBuilder();
                                sb12.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountInfoBrokerSession Parse Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})", request_token, oauth_token, oauth_verifier, accounts);
                                FenroDex.LogException(sb12, ex);
                            }
                        }
                    }

                    if(!isAccountsInfo)
                    {
                        GetAccountInfoBrokerSession(20000);
                    }

                    #endregion

                    #region SUBSCRIPTION
                    // Subscription rules: add defaults to "1", id2 lists the required ids, and
                    // mode defaults to "1".
                    XmlNode alerSubscriptionConfig = m_uiConfigNode.SelectSingleNode("Subscription");
                    string isAdd = FenroDex.GetDataValue(alerSubscriptionConfig, "add", "1");
                    string ids2 = FenroDex.GetDataValue(alerSubscriptionConfig, "id2", string.Empty);
                    string mode = FenroDex.GetDataValue(alerSubscriptionConfig, "mode", "1");
                    string vers = FenroDex.GetDataValue(alerSubscriptionConfig, "ver", string.Empty);
                    // Subscriptions are fetched only when id2 names required ids. "ERROR" replies
                    // are retried just like empty ones.
                    if (!string.IsNullOrEmpty(ids2))
                    {
                        string accounts = string.Empty;
                        for (int i = 0; i < retryCount; i++)
                        {
                            if (string.IsNullOrEmpty(accounts) || accounts == "ERROR")
                            {
                                accounts = m_oAuth.SessionSubscriptions(access_token, live_session_token);

                                StringBuilder sb11 = new StringBuilder();
                                sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountSubscriptions (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(accounts:{3})(index:{4})", request_token, oauth_token, oauth_verifier, accounts, i.ToString());
                                Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);

                                if (string.IsNullOrEmpty(accounts) || accounts == "ERROR")
                                {
                                    Thread.Sleep(retrySleep);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(accounts))
                        {
                            StringBuilder sb11 = new StringBuilder();
                            sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountSubscriptions Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(subscriptions:{3})", request_token, oauth_token, oauth_verifier, accounts);
                            Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                        }
                        else if (accounts == "ERROR")
                        {
                            // When the request kept answering "ERROR" and add is "1", the required
                            // ids are taken as the subscription set and SubIdAdd marks them as
                            // assumed. The check below then passes, but the subscriptions reported
                            // in the OK data stay empty.
                            if(isAdd == "1" && !string.IsNullOrEmpty(ids2))
                            {
                                Dictionary<string, string> subscriptions = new Dictionary<string, string>();
                                string[] subscriptionsArr = FenroDex.GetStringSplitArray(ids2, ',');
                                for (int j = 0; j < subscriptionsArr.Length; j++)
                                {
                                    string key = subscriptionsArr[j];
                                    if (!string.IsNullOrEmpty(key))
                                    {
                                        subscriptions[key] = key;
                                    }
                                }
                                m_oAuthState.Subscriptions = subscriptions;
                                m_oAuthState.SubIdAdd = 1;
                            }

                            StringBuilder sb11 = new StringBuilder();
                            sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountSubscriptions Http Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(subscriptions:{3})", request_token, oauth_token, oauth_verifier, accounts);
                            Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                        }
                        else
                        {
                            try
                            {
                                JsonData _jsonData = JsonMapper.ToObject(accounts);
                                if (_jsonData != null)
                                {
                                    if (_jsonData.Inst_Object.ContainsKey("subscriptions"))
                                    {
                                        JsonData jsonData1 = _jsonData["subscriptions"];
                                        StringBuilder sb12 = new StringBuilder();
                                        Dictionary<string, string> subscriptions = new Dictionary<string, string>();
                                        foreach (JsonData jObj in jsonData1)
                                        {
                                            string subscriptionItem = jObj.ToString();
                                            sb12.AppendFormat("{0},", subscriptionItem);
                                            // Each subscription id becomes a key of the new set,
                                            // which replaces the previous set as a whole.
                                            subscriptions[subscriptionItem] = subscriptionItem;
                                        }
                                        m_oAuthState.Subscriptions = subscriptions;

                                        StringBuilder sb13 = new StringBuilder();
                                        sb13.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountSubscriptions Parse OK (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(subscriptions:{3})", request_token, oauth_token, oauth_verifier, sb12);
                                        Server.LogInfoMessage(sb13.ToString(), "login", 10, "agent\\" + m_agentName);
                                    }
                                    else
                                    {
                                        StringBuilder sb12 = new StringBuilder();
                                        sb12.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountSubscriptions Parse Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(subscriptions:{3})", request_token, oauth_token, oauth_verifier, accounts);
                                        Server.LogInfoMessage(sb12.ToString(), "login", 10, "agent\\" + m_agentName);
                                    }
                                }
                                else
                                {

                                    StringBuilder sb12 = new StringBuilder();
                                    sb12.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountSubscriptions Parse Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(subscriptions:{3})", request_token, oauth_token, oauth_verifier, accounts);
                                    Server.LogInfoMessage(sb12.ToString(), "login", 10, "agent\\" + m_agentName);
                                }
                            }
                            catch (Exception ex)
                            {
                                StringBuilder sb12 = new StringBuilder();
                                sb12.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted GetAccountSubscriptions Parse Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(subscriptions:{3})", request_token, oauth_token, oauth_verifier, accounts);
                                FenroDex.LogException(sb12, ex);
                            }
                        }
                    }

                    #endregion


                    if(m_oAuthState.Accounts.Count > 0)
                    {
                        string accountIds                               = m_oAuthState.Account;
                        int isPaper                                     = m_oAuthState.IsPaper;

                        List<string> accountIdsList                     = new List<string>();
                        foreach (TalteVelOAuthAccount oAccount in m_oAuthState.Accounts)
                        {
                            accountIdsList.Add(oAccount.Account);
                        }
                        // All account ids joined by '-'; for example accounts A and B give "A-B".
                        string accounts                                 = string.Join("-", accountIdsList.ToArray());

                        int subError                                    = 0;
             
                        if(!string.IsNullOrEmpty(ids2))
                        {
                            // Mode "1" needs at least one required id, and mode "2" needs all of
                            // them. For example, with id2 "A,B" and subscriptions {A}, mode 1
                            // passes and mode 2 fails.
                            if(mode == "1")
                            {
                                subError                                    = 1;
                                string[] subscriptionssArr                  = FenroDex.GetStringSplitArray(ids2, ',');
                                for (int j = 0; j < subscriptionssArr.Length; j++)
                                {
                                    string key                              = subscriptionssArr[j];
                                    if (!string.IsNullOrEmpty(key))
                                    {
                                        if (m_oAuthState.Subscriptions.ContainsKey(key))
                                        {
                                            subError                        = 0;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (mode == "2")
                            {
                                subError                                    = 0;
                                string[] subscriptionssArr                  = FenroDex.GetStringSplitArray(ids2, ',');
                                for (int j = 0; j < subscriptionssArr.Length; j++)
                                {
                                    string key                              = subscriptionssArr[j];
                                    if (!string.IsNullOrEmpty(key))
                                    {
                                        if (!m_oAuthState.Subscriptions.ContainsKey(key))
                                        {
                                            subError                        = 1;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // A paper account whose PaperAccountMessageBox is configured always gets
                        // the subscription error, so LaunchLogin2 shows that message.
                        if(m_oAuthState.IsPaper == 1)
                        {
                            XmlNode paperAlerSubscriptionConfig = m_uiConfigNode.SelectSingleNode("Subscription/PaperAccountMessageBox");
                            if (paperAlerSubscriptionConfig != null)
                            {
                                subError                                = 1;
                            }
                        }

                        if (subError == 0)
                        {
                            string errortype                                = "login";
                            string error                                    = "CPAPI_CREATE_LOGIN_VERIFIER_OK";
                            StringBuilder sb11                              = new StringBuilder();

                            string subscriptions                            = (m_oAuthState.SubIdAdd == 0) ? string.Join(",", m_oAuthState.Subscriptions.Keys) : string.Empty;
                            sb11.AppendFormat("<Data ");
                            CreateMessage(sb11, "0", m_oAuthState, access_token, errortype, error);
                            sb11.AppendFormat(" id='{0}' ", accountIds);
                            sb11.AppendFormat(" isPaper='{0}' ", isPaper);
                            sb11.AppendFormat(" ids='{0}' ", accounts);
                            sb11.AppendFormat(" subscriptions='{0}' ", subscriptions);
                            sb11.AppendFormat(" access='{0}' ", accessToken);
                            sb11.AppendFormat(" session='{0}' ", liveSessionToken);
                            sb11.AppendFormat("/>");

                            StringBuilder sb111 = new StringBuilder();
                            sb111.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted OK (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(data:{3})", request_token, oauth_token, oauth_verifier, sb11.ToString());
                            Server.LogInfoMessage(sb111.ToString(), "login", 10, "agent\\" + m_agentName);

                            // The OK element answers the waiting launcher through the future and
                            // also reaches OKCallback.
                            SetOKMessage(string.Empty, errortype, error, sb11.ToString(), token);
                        }
                        else
                        {
                            string errortype                                = "login";
                            string error                                    = "CPAPI_CREATE_LOGIN_SUBSCRIPTIONS_ERROR";
                            StringBuilder sb11                              = new StringBuilder();

                            sb11.AppendFormat("<Data ");
                            CreateMessage(sb11, "-1", m_oAuthState, access_token, errortype, error);
                            sb11.AppendFormat(" subcript_error='{0}' ", "1");
                            sb11.AppendFormat(" id='{0}' ", accountIds);
                            sb11.AppendFormat(" isPaper='{0}' ", isPaper);
                            sb11.AppendFormat(" ids='{0}' ", accounts);
                            sb11.AppendFormat(" subscriptions='{0}' ", string.Join(",", m_oAuthState.Subscriptions.Keys));
                            sb11.AppendFormat(" accounts='{0}' ", accounts);
                            sb11.AppendFormat(" accessToken='{0}' ", accessToken);
                            sb11.AppendFormat(" liveSessionToken='{0}' ", liveSessionToken);
                            sb11.AppendFormat("/>");

                            StringBuilder sb111 = new StringBuilder();
                            sb111.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted Subscriptions Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(data:{3})", request_token, oauth_token, oauth_verifier, sb11.ToString());
                            Server.LogInfoMessage(sb111.ToString(), "login", 10, "agent\\" + m_agentName);

                            // The error element carries subcript_error='1' and isPaper, which
                            // LaunchLogin2 reads to choose between the paper message box and the
                            // subscription alert.
                            SetEMessage(string.Empty, errortype, error, sb11.ToString(), token);
                        }
                    }
                    else
                    {
                        string accountIds                           = string.Empty;
                        int isPaper                                 = m_oAuthState.IsPaper;
                        string errortype                                = "login";
                        string error                                    = "CPAPI_CREATE_LOGIN_ACCOUNTINFO_ERROR";
                        StringBuilder sb11                              = new StringBuilder();

                        sb11.AppendFormat("<Data ");
                        CreateMessage(sb11, "-1", m_oAuthState, access_token, errortype, error);
                        sb11.AppendFormat(" id='{0}' ", accountIds);
                        sb11.AppendFormat(" isPaper='{0}' ", isPaper);
                        sb11.AppendFormat(" subscriptions='{0}' ", string.Join(",", m_oAuthState.Subscriptions.Keys));
                        sb11.AppendFormat(" accounts='{0}' ", string.Empty);                        
                        sb11.AppendFormat(" accessToken='{0}' ", accessToken);
                        sb11.AppendFormat(" liveSessionToken='{0}' ", liveSessionToken);
                        sb11.AppendFormat("/>");

                        StringBuilder sb111 = new StringBuilder();
                        sb111.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted Accounts Length Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(data:{3})", request_token, oauth_token, oauth_verifier, sb11.ToString());
                        Server.LogInfoMessage(sb111.ToString(), "login", 10, "agent\\" + m_agentName);

                        // The waiting launcher receives a standard Data element built from the
                        // message table; the detailed element above is only logged.
                        SetEMessage(string.Empty, "login", "CPAPI_CREATE_LOGIN_ACCOUNTINFO_ERROR", token);                        
                    }
                }
            }

            // Runs on every outcome. LoginFinish is set before closing, so the closed callback
            // does not post a second, verifier error.
            try
            {
                StringBuilder sb11 = new StringBuilder();
                sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted Login Form Close (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(closekind:{3})(isClose:{4})", request_token, oauth_token, oauth_verifier, closekind, loginForm.IsClose);
                Server.LogInfoMessage(sb11.ToString(), "login", 10, "agent\\" + m_agentName);
                if (loginForm.IsClose == 0)
                {
                    loginForm.LoginFinish = 1;
                    DJUIForm.DJUIFormClosedInvoke closedInvoke = new DJUIForm.DJUIFormClosedInvoke(loginForm.DJUIFormClosed);
                    loginForm.Invoke(closedInvoke);
                    StringBuilder sb1 = new StringBuilder();
                    sb1.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted Login Form Close OK (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(closekind{3})", request_token, oauth_token, oauth_verifier, closekind);
                    Server.LogInfoMessage(sb1.ToString(), "login", 10, "agent\\" + m_agentName);
                }
            }
            catch(Exception ex)
            {
                StringBuilder sb11 = new StringBuilder();
                sb11.AppendFormat("TalteVelAgent::LoginFormNavigationCompleted Login Close Error (request_token:{0})(oauth_token:{1})(oauth_verifier:{2})(closekind{3})", request_token, oauth_token, oauth_verifier, closekind);
                FenroDex.LogException(sb11, ex);
            }
        }
        /// <summary>
        /// Same as the overload below, but the request token is dropped.
        /// </summary>
        public string GetAuthUrl() 
        {
            string rs                               = string.Empty;
            string token                            = string.Empty;
            rs                                      = GetOAuthAuthorizeUrl(ref token);
            return rs;
        }
        public string GetAuthUrl(ref string requestToken)
        {
            string rs = string.Empty;
            rs = GetOAuthAuthorizeUrl(ref requestToken);
            return rs;
        }
        /// <summary>
        /// Creates the access token and live session (type 3) through the event thread and waits up
        /// to the timeout, 20 seconds when zero is passed. The tokens are copied from the state
        /// whatever the outcome; the returned code is empty on success.
        /// </summary>
        public string CreateSession(string oauth_token, string oauth_verifier, int timeout, ref string accessToken, ref string liveSessionToken)
        {
            string rs                               = string.Empty;
            liveSessionToken                        = string.Empty;
            accessToken                             = string.Empty;
            timeout                                 = (timeout == 0) ? 20000 : timeout;
            string token                            = CheckOutFutureToken();
            m_futures.InitFuture(token);

            DJEventContent content                  = new DJEventContent();
            content.Head.EventName                  = "OAUTHSESSIONCREATEBROKER";
            content.Head.Value                      = string.Format("{0}:{1}", oauth_token, oauth_verifier);
            content.Head.Mesg                       = token;
            content.Head.Type                       = 2 + 1;
            SendMessage(content);

            string code                             = m_futures.GetFuture(token, timeout);
            m_futures.ClearFuture(token);

            accessToken                             = m_oAuthState.AccessToken;
            liveSessionToken                        = m_oAuthState.LiveSessionToken;

            rs                                      = code;

            return rs;
        }
        /// <summary>
        /// Like CreateSession, but the caller chooses the step bits and also gets the live session
        /// token's expiry tick.
        /// </summary>
        public string CreateBrokerSession(string oauth_token, string oauth_verifier, int timeout, int type, ref string accessToken, ref string liveSessionToken, ref long liveSessionTokenExpireTick)
        {
            string rs                               = string.Empty;
            liveSessionToken                        = string.Empty;
            accessToken                             = string.Empty;
            timeout                                 = (timeout == 0) ? 20000 : timeout;
            string token                            = CheckOutFutureToken();
            m_futures.InitFuture(token);

            DJEventContent content                  = new DJEventContent();
            content.Head.EventName                  = "OAUTHSESSIONCREATEBROKER";
            content.Head.Value                      = string.Format("{0}:{1}", oauth_token, oauth_verifier);
            content.Head.Mesg                       = token;
            content.Head.Type                       = type;
            SendMessage(content);

            string code                             = m_futures.GetFuture(token, timeout);
            m_futures.ClearFuture(token);

            accessToken                             = m_oAuthState.AccessToken;
            liveSessionToken                        = m_oAuthState.LiveSessionToken;
            liveSessionTokenExpireTick              = m_oAuthState.LiveSessionTokenExpireTick;

            rs                                      = code;

            return rs;
        }
        /// <summary>
        /// The next four methods share one pattern: check out a token, post the query, block until
        /// the event thread answers or the timeout, 20 seconds by default, passes. A timeout
        /// returns whatever GetFuture yields for an unanswered token.
        /// </summary>
        public string GetAccountInfoLiveSession(int timeout)
        {
            string rs                               = string.Empty;
            timeout                                 = (timeout == 0) ? 20000 : timeout;
            string token                            = CheckOutFutureToken();
            m_futures.InitFuture(token);

            DJEventContent content                  = new DJEventContent();
            content.Head.EventName                  = "OAUTHACCOUNTINFO";
            content.Head.Mesg                       = token;
            content.Head.Type                       = 0;
            SendMessage(content);

            string code                             = m_futures.GetFuture(token, timeout);
            m_futures.ClearFuture(token);

            rs                                      = code;
            
            return rs;
        }

        /// <summary>
        /// Type 1 asks for the session accounts; GetSelectedAccount and the login fallback read
        /// this reply.
        /// </summary>
        public string GetAccountInfoBrokerSession(int timeout)
        {
            string rs                               = string.Empty;
            timeout                                 = (timeout == 0) ? 20000 : timeout;
            string token                            = CheckOutFutureToken();
            m_futures.InitFuture(token);

            DJEventContent content                  = new DJEventContent();
            content.Head.EventName                  = "OAUTHACCOUNTINFO";
            content.Head.Mesg                       = token;
            content.Head.Type                       = 1;
            SendMessage(content);

            string code                             = m_futures.GetFuture(token, timeout);
            m_futures.ClearFuture(token);

            rs                                      = code;

            return rs;
        }
        /// <summary>
        /// Type 10 asks for the portfolio sub-accounts, the first account source tried at login.
        /// </summary>
        public string GetSubAccountInfoLiveSession(int timeout)
        {
            string rs                               = string.Empty;
            timeout                                 = (timeout == 0) ? 20000 : timeout;
            string token                            = CheckOutFutureToken();
            m_futures.InitFuture(token);

            DJEventContent content                  = new DJEventContent();
            content.Head.EventName                  = "OAUTHACCOUNTINFO";
            content.Head.Mesg                       = token;
            content.Head.Type                       = 10;
            SendMessage(content);

            string code                             = m_futures.GetFuture(token, timeout);
            m_futures.ClearFuture(token);

            rs                                      = code;

            return rs;
        }
        public string GetAccountSubscriptions(int timeout)
        {
            string rs                               = string.Empty;
            timeout                                 = (timeout == 0) ? 20000 : timeout;
            string token                            = CheckOutFutureToken();
            m_futures.InitFuture(token);

            DJEventContent content                  = new DJEventContent();
            content.Head.EventName                  = "OAUTHACCOUNTSUBSCRIPTIONS";
            content.Head.Mesg                       = token;
            SendMessage(content);

            string code                             = m_futures.GetFuture(token, timeout);
            m_futures.ClearFuture(token);

            rs                                      = code;

            return rs;
        }

        /// <summary>
        /// Requests a new request token and builds the authorize URL from it. If no request token
        /// is obtained, both the URL and the token come back empty.
        /// </summary>
        private string GetOAuthAuthorizeUrl(ref string requestToken)
        {
            string rs                               = string.Empty;
            TalteVelOAuth oauth                   = m_oAuth;
            requestToken                            = string.Empty;
            requestToken                            = oauth.OAuthRequestToken();
            if (!string.IsNullOrEmpty(requestToken))
            {
                rs                                  = oauth.GetOAuthAuthorizeUrl(requestToken);
            }
            return rs;
        }
        /// <summary>
        /// On success it stores the paper flag, access token and secret, then saves the state file,
        /// so a restart can reuse them. It returns 1 on success and 0 otherwise.
        /// </summary>
        private int CreateOAuthAccessToken(string oauth_token, string oauth_verifier)
        {
            int rs = 0;
            TalteVelOAuth oauth = m_oAuth;
            var bundle = oauth.OAuthAccessToken(oauth_token, oauth_verifier);
            if (bundle.isOk)
            {
                m_oAuthState.IsPaper = (bundle.is_paper) ? 1 : 0;
                m_oAuthState.AccessToken = bundle.access_token;
                m_oAuthState.AccessTokenSecret = bundle.access_token_secret;
                m_oAuthState.Save(m_oAuthStateFilename);
                rs = 1;             
            }
            return rs;
        }
        /// <summary>
        /// Builds the live session token from the stored access token and secret, and stores it
        /// with its expiry tick before saving. It returns 1 on success and 0 otherwise.
        /// </summary>
        private int CreateOAuthLiveSessionToken()
        {
            int rs = 0;
            TalteVelOAuth oauth = m_oAuth;
            string accessToken = m_oAuthState.AccessToken;
            string accessTokenSecret = m_oAuthState.AccessTokenSecret;
            var bundle = oauth.OAuthLiveSessionToken(accessToken, accessTokenSecret);
            if (bundle.isOk)
            {
                m_oAuthState.LiveSessionTokenExpireTick = bundle.ExpireTick;
                m_oAuthState.LiveSessionToken = bundle.live_session_token;
                m_oAuthState.Save(m_oAuthStateFilename);
                rs = 1;
            }
            return rs;
        }
        private string GetOAuthPortfolioAccounts()
        {
            string rs = string.Empty;
            TalteVelOAuth oauth = m_oAuth;
            string accessToken = m_oAuthState.AccessToken;
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            var bundle = oauth.GetPortfolioAccounts(liveSessionToken, accessToken);
            rs = bundle;
            return rs;
        }
        private string GetOAuthPortfolioSubAccounts()
        {
            string rs = string.Empty;
            TalteVelOAuth oauth = m_oAuth;
            string accessToken = m_oAuthState.AccessToken;
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            var bundle = oauth.GetPortfolioSubAccounts(liveSessionToken, accessToken);
            rs = bundle;
            return rs;
        }
        /// <summary>
        /// compete is passed on as the string "true" or "false", and the broker's integer result is
        /// returned as it is. The caller treats above zero as success, below zero as a retry, and
        /// zero as a final failure.
        /// </summary>
        private int CreateOAuthSessionSSODHInit(string compete)
        {
            int rs = 0;
            TalteVelOAuth oauth = m_oAuth;
            string accessToken = m_oAuthState.AccessToken;
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            rs = oauth.SessionSSODHInit(compete, liveSessionToken, accessToken);
            return rs;
        }

        private string GetOAuthSessionAccounts()
        {
            string rs = string.Empty;
            TalteVelOAuth oauth = m_oAuth;
            string accessToken = m_oAuthState.AccessToken;
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            var bundle = oauth.SessionAccounts(liveSessionToken, accessToken);
            rs = bundle;
            return rs;
        }
        private string GetOAuthSessionSubscriptions()
        {
            string rs = string.Empty;
            TalteVelOAuth oauth = m_oAuth;
            string accessToken = m_oAuthState.AccessToken;
            string liveSessionToken = m_oAuthState.LiveSessionToken;
            var bundle = oauth.SessionSubscriptions(liveSessionToken, accessToken);
            rs = bundle;
            return rs;
        }

        /// <summary>
        /// Returns the prefix plus a counter value between 1 and 99999, skipping 0. For example,
        /// when the counter reaches 100000 it wraps to 0, a second increment gives 100001, and the
        /// token becomes "1". A token can repeat after 99999 further checkouts.
        /// </summary>
        public string CheckOutFutureToken()
        {
            string rs = string.Empty;
            int token = Interlocked.Increment(ref m_futureToken) % 100000;
            token = (token == 0) ? Interlocked.Increment(ref m_futureToken) % 100000 : token;
            rs = m_futurePrefix + token.ToString();
            return rs;
        }
    }
}
