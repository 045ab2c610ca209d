/*
 * Manages one WebSocket channel to the agent's OAuth WebSocket URL and responds to events that
 * ProcessEvent dispatches by name. Token events open, close or renew the channel, and topic events
 * add or remove subscriptions. Receive and close events handle what the connection reports. The
 * handlers share the stored access and session tokens, the m_sessionOK flag and the topic map.
 * Topics go out as 's' or 'u' frames only while the session is authenticated, and the whole map is
 * resent once an 'sts' message reports authentication. InitializeTask must run before the other
 * task and event methods, because it creates m_connectServer, which they all use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Xml;

using ZentaVio;
using ZentaVio.IO;
using LitJson;

namespace CyreLia
{
    /// <summary>
    /// Acts both as an event processor, through ProcessEvent, and as an observer, through Update.
    /// Update turns each observed event into an event for this same processor.
    /// </summary>
    public class TalteVelOAuthWebSocketProcessor : DJEventProcessor, IDJObserver
    {
        /// <summary>
        /// Starts TRUE and becomes FALSE only when the probe in InitializeTask finds no
        /// Sec-WebSocket-Version header. While it is FALSE, ProcessSETTOKEN ignores every token
        /// change, so no channel is ever opened.
        /// </summary>
        int m_supportWS = DJConstant.TRUE;
        /// <summary>
        /// Key under which the single WebSocket channel is registered. Every send, close, status
        /// and URL lookup in this class addresses the peer through this key.
        /// </summary>
        private string m_peerKey = "1000";
        /// <summary>
        /// TRUE only after an 'sts' message reports authenticated true, and reset to FALSE on every
        /// WEBSOCKETCLOSE. Topic changes are sent straight away only while this is TRUE; otherwise
        /// they are just stored.
        /// </summary>
        private int m_sessionOK = DJConstant.FALSE;
        /// <summary>
        /// Used as MaxConnection both for the listening server config and for each outgoing
        /// connection config.
        /// </summary>
        private int m_maxConnection = 100000;
        /// <summary>
        /// Timer settings read in InitializeTask. They are only echoed back as attributes by
        /// GetMonitorInfo.
        /// </summary>
        private string m_time = string.Empty;
        private string m_time_id = string.Empty;

        /// <summary>
        /// Both tokens start empty. The empty pair is what lets ProcessSETTOKEN take its create
        /// path, and ProcessCLEAN returns them to that state.
        /// </summary>
        private string m_access_token = string.Empty;
        private string m_session_token = string.Empty;

        /// <summary>
        /// Set of topic marks, with each key equal to its value. The set is kept across disconnects
        /// and CLEAN, so SendSubscriptAll resends it after the next successful authentication.
        /// </summary>
        private Dictionary<string, string> m_topicMarkDatas = new Dictionary<string, string>();

        /// <summary>
        /// Created in InitializeTask. Before that runs it is null, so StartTask, SuspendTask,
        /// FinishTask, GetMonitorInfo and every event handler depend on that first call.
        /// </summary>
        private MELVINIXAsyncConnectServer<MELVINIXAsyncResourceManager, TalteVelWebSocketAsyncConnect> m_connectServer;

        public MELVINIXAsyncConnectServer<MELVINIXAsyncResourceManager, TalteVelWebSocketAsyncConnect> ConnectServer
        {
            get { return m_connectServer; }
        }

        public string PeerKey
        {
            get { return m_peerKey; }
        }



        /// <summary>
        /// Setting this directly only changes the stored value. It opens or closes no channel; only
        /// ProcessSETTOKEN does that.
        /// </summary>
        public string AccessToken
        {
            get { return m_access_token; }
            set { m_access_token = value; }
        }

        /// <summary>
        /// Like AccessToken, the setter changes only the stored value and does not touch the
        /// channel.
        /// </summary>
        public string SessionToken
        {
            get { return m_session_token; }
            set { m_session_token = value; }
        }

        /// <summary>
        /// Hides a token for logging. Null or empty comes back unchanged, up to four characters
        /// becomes "****", and a longer token keeps its first four characters. For example,
        /// "abcdef123" becomes "abcd****" and "abc" becomes "****".
        /// </summary>
        internal static string MaskToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return token;
            }
            if (token.Length <= 4)
            {
                return "****";
            }
            return token.Substring(0, 4) + "****";
        }

        #region IDJObserver 成员

        public string ObserverName { get; set; }

        public TalteVelAgent Agent { get; set; }

        /// <summary>
        /// Accepts every event, so Update is called for each one observed.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }

        /// <summary>
        /// Copies only the event head into a new content and hands it to SendMessage, so
        /// ProcessEvent later handles it by its event name. The item map is not carried over.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content;
            content = new DJEventContent();
            content.Head = head;
            this.SendMessage(content);
            return;
        }

        #endregion


        #region EventProcessor
        /// <summary>
        /// Registers this processor with the timer service for the config node. It then builds the
        /// connection server from the sendBufferSize and receiveBufferSize settings, falling back
        /// to the library defaults when they are absent. Finally, if a WebSocket URL is configured,
        /// it probes whether WebSocket requests can be built.
        /// </summary>
        public override int InitializeTask()
        {
            // GetConfig
            XmlNode element = this.Config.ConfNode;
            // The timer service receives the whole config node, so it reads its own settings from
            // it. The timer_time and timer_id values below are kept here only for monitoring.
            DJTimerService timeService = DJSingleton<DJTimerService>.Instance();
            timeService.AddTimeListen(element, this);

            // OnCheckTime
            m_time = FenroDex.GetDataValue(element, "timer_time", string.Empty, 0);
            m_time_id = FenroDex.GetDataValue(element, "timer_id", string.Empty, 0);

            // This config is for the server container. The outgoing connection gets its own
            // config, with remote address and port, in CreateConnect.
            MELVINIXConnConfig connConfig = new MELVINIXConnConfig();
            connConfig.MaxConnection = m_maxConnection;
            connConfig.SendBufferSize = FenroDex.GetDataValueInt(element, "sendBufferSize", DJConstant.IO_SEND_BUFFER_SIZE.ToString());
            connConfig.ReceiveBufferSize = FenroDex.GetDataValueInt(element, "receiveBufferSize", DJConstant.IO_RECEIVE_BUFFER_SIZE.ToString());

            m_connectServer = new MELVINIXAsyncConnectServer<MELVINIXAsyncResourceManager, TalteVelWebSocketAsyncConnect>();
            m_connectServer.ConnConfig = connConfig;
            m_connectServer.Config.SetConfig(element);
            m_connectServer.InitializeTask();

            // The probe runs only when a URL is set. With an empty URL, m_supportWS stays TRUE and
            // later SETTOKEN events still try to connect.
            string wsUrl = Agent.OAuth.WebSocketUrl;
            if (string.IsNullOrEmpty(wsUrl) == false)
            {
                try
                {
                    TalteVelWebSocket wsClient = new TalteVelWebSocket();
                    HttpWebRequest webRequest = wsClient.CreateWebSocket(wsUrl);
                    // The probe checks only that the built request carries a Sec-WebSocket-Version
                    // header; no network exchange is done here. If the header is missing,
                    // WebSocket support is switched off for the lifetime of this processor.
                    string[] swArray = webRequest.Headers.GetValues("Sec-WebSocket-Version");
                    if (swArray == null || swArray.Length == 0)
                    {
                        m_supportWS = DJConstant.FALSE;
                    }

                    // Dumps every request header as "(key:value)" lines into the log, so the
                    // outcome of the probe can be checked.
                    StringBuilder webHeaderS = new StringBuilder();
                    string[] headerKeys = webRequest.Headers.AllKeys;
                    foreach(string key in headerKeys)
                    {
                        string headerKey = key;
                        string headerValue = webRequest.Headers[key];
                        webHeaderS.AppendFormat("({0}:{1})\r\n", headerKey, headerValue);
                    }

                    string message = (m_supportWS == DJConstant.FALSE) ? "Error" : "OK";
                    StringBuilder messageS = new StringBuilder();
                    messageS.AppendFormat("TalteVelOAuthWebSocketProcessor::InitializeTask {0} (supportWS:{1})({2})",
                        message, m_supportWS, webHeaderS);
                    Agent.Server.LogInfoMessage(messageS.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);
                }
                catch(Exception err)
                {
                    StringBuilder message = new StringBuilder();
                    message.AppendFormat("TalteVelOAuthWebSocketProcessor::InitializeTask WebSocket Check Error ");
                    FenroDex.LogException(message, err, (int)EVMETECLogRank.LR_WARNING);
                }
            }


            // Finish
            return base.InitializeTask();
        }

        /// <summary>
        /// Builds, but does not register, one outgoing connection. Callers must pass the result to
        /// Container.AddChannel. RemoteIP is set to the full WebSocket URL, remotePort defaults to
        /// 0 and the buffer sizes fall back to the library defaults. The connection gets a
        /// back-reference to this processor, the agent's user agent and both tokens. It is keyed
        /// with m_peerKey so the keyed lookups in this class find it.
        /// </summary>
        public TalteVelWebSocketAsyncConnect CreateConnect(XmlNode node, string accessToken, string sessionToken)
        {
            TalteVelWebSocketAsyncConnect connect = null;

            MELVINIXConnConfig connConfig = new MELVINIXConnConfig();
            connConfig.MaxConnection = m_maxConnection;
            connConfig.RemoteIP = Agent.OAuth.WebSocketUrl;
            connConfig.RemotePort = FenroDex.GetDataValueInt(node, "remotePort", "0");
            connConfig.SendBufferSize = FenroDex.GetDataValueInt(node, "sendBufferSize", DJConstant.IO_SEND_BUFFER_SIZE.ToString());
            connConfig.ReceiveBufferSize = FenroDex.GetDataValueInt(node, "receiveBufferSize", DJConstant.IO_RECEIVE_BUFFER_SIZE.ToString());

            TalteVelWebSocketAsyncConnect clientConnect = new TalteVelWebSocketAsyncConnect();
            clientConnect.OAuthWebSocketProcessor = this;
            clientConnect.UserAgent = Agent.OAuth.UserAgent;
            clientConnect.AccessToken = accessToken;
            clientConnect.SessionToken = sessionToken;

            clientConnect.ConnConfig = connConfig;
            clientConnect.Config.SetConfig(node);
            clientConnect.Key = m_peerKey;

            connect = clientConnect;

            // Finish
            return connect;
        }

        public override int IdleTask()
        {
            return base.IdleTask();
        }

        /// <summary>
        /// Starts the connection server with a single thread, whatever count is passed in. The
        /// count is used only for this processor's own base start.
        /// </summary>
        public override int StartTask(int threads)
        {
            m_connectServer.StartTask(1);

            // Finish
            return base.StartTask(threads);
        }

        public override int SuspendTask(int value)
        {
            m_connectServer.SuspendTask(value);

            return base.SuspendTask(value);
        }

        public override int FinishTask()
        {
            m_connectServer.FinishTask();

            return base.FinishTask();
        }

        /// <summary>
        /// Appends this processor's monitor XML element: an opening tag with the timer attributes
        /// and whatever base.GetMonitorInfo appends, then the connection server's own output nested
        /// inside, then the closing tag.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<TalteVelOAuthWebSocketProcessor ");
            mesg.AppendFormat(" timer_id='{0}'", m_time_id);
            mesg.AppendFormat(" timer_time='{0}'", m_time);

            // Called before " >" closes the start tag, so anything the base appends ends up inside
            // that tag.
            base.GetMonitorInfo(mesg, type);

            mesg.AppendFormat(" >");
            m_connectServer.GetMonitorInfo(mesg, type);
            mesg.AppendFormat("</TalteVelOAuthWebSocketProcessor>");

            return DJConstant.TRUE;
        }

        /// <summary>
        /// Returns the Status of the peer registered under m_peerKey, or -1 when no such peer
        /// exists, for example before the first SETTOKEN or after the channel was removed.
        /// </summary>
        public int GetConnectStatus()
        {
            int status = -1;

            TalteVelWebSocketAsyncConnect conn = m_connectServer.GetPeerByKey(m_peerKey);
            status = (conn != null) ? conn.Status : -1;

            // Finish
            return status;
        }

        /// <summary>
        /// Returns the Url of the keyed peer, or an empty string when no peer is registered under
        /// m_peerKey.
        /// </summary>
        public string GetConnectLocalIP()
        {
            string url = "";
            TalteVelWebSocketAsyncConnect conn = m_connectServer.GetPeerByKey(m_peerKey);
            if(conn != null)
            {
                url = conn.Url;
            }
            return url;
        }

        #endregion

        #region virtual
        public override int ProcessEventBefore()
        {
            return DJConstant.TRUE;
        }

        public override int ProcessEventAfter()
        {
            return DJConstant.TRUE;
        }

        /// <summary>
        /// Dispatches on the event name; names not listed here are ignored. Apart from TIME, each
        /// handler reads its input from head.Value and head.Mesg rather than from the item map,
        /// except WEBSOCKETRECEIVE, which also takes the payload from the event content.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            // Info
            string eventName = FenroDex.GetDataValue(head.EventName, string.Empty, 0);
            switch (eventName)
            {
                case "ADDTOPICMK":
                    this.ProcessADDTOPICMK(head, itemMap);
                    break;
                case "REMOVETOPICMK":
                    this.ProcessREMOVETOPICMK(head, itemMap);
                    break;
                case "WEBSOCKETRECEIVE":
                    this.ProcessWEBSOCKETRECEIVE(head, itemMap);
                    break;
                case "WEBSOCKETCLOSE":
                    this.ProcessWEBSOCKETCLOSE(head, itemMap);
                    break;
                case "SETTOKEN":
                    this.ProcessSETTOKEN(head, itemMap);
                    break;
                case "RESET":
                    this.ProcessRESET(head, itemMap);
                    break;
                case "CLEAN":
                    this.ProcessCLEAN(head, itemMap);
                    break;
                case "TIME":
                    this.ProcessTIME(head, itemMap);
                    break;
                default:
                    break;
            }
            return;
        }

        #endregion

        #region ProcessMessage
        /// <summary>
        /// Only logs the event, with head.Value as the token and head.Mesg as the time. It changes
        /// no state.
        /// </summary>
        private void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            // CheckTime
            string token = head.Value;
            string time  = head.Mesg;
            StringBuilder messageS = new StringBuilder();
            messageS.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessTIME (Token:{0})(Time:{1})",
                                  token, time);
            Agent.Server.LogInfoMessage(messageS.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

            return;
        }

        /// <summary>
        /// Called once an 'sts' message reports authenticated true. At that point every stored
        /// topic mark is subscribed on the connection.
        /// </summary>
        private void SendSubscriptAll()
        {
            this.SendSubscriptMarkData();
        }

        /// <summary>
        /// Sends one "s"-prefixed frame for each stored mark, encoded with the connection's
        /// ENCODING. For example, mark "M1" goes out as "sM1". With an empty map nothing is sent or
        /// logged.
        /// </summary>
        private void SendSubscriptMarkData()
        {
            foreach (KeyValuePair<string, string> pair in m_topicMarkDatas)
            {
                string message = pair.Value;
                message = string.Format("s{0}", message);

                // SessionData
                StringBuilder messageS = new StringBuilder();
                messageS.AppendFormat("send:(session:{0})(message:{1})", MaskToken(m_session_token), message);
                Agent.Server.LogInfoMessage(messageS.ToString(), "websocket_send", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                StringBuilder message1 = new StringBuilder();
                message1.AppendFormat("TalteVelOAuthWebSocketProcessor::SendSubscriptMarkData OK\r\n");
                message1.AppendFormat("(access_token:{0})(session_token:{1})\r\n",
                    MaskToken(m_access_token), MaskToken(m_session_token));
                message1.AppendFormat("(message:{0})\r\n", message);
                Agent.Server.LogInfoMessage(message1.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                // SessionData
                DJEventContent sendMessage = new DJEventContent();
                sendMessage.Head.EventName = "SEND";
                sendMessage.Obj = TalteVelWebSocketAsyncConnect.ENCODING.GetBytes(message);
                m_connectServer.SendMessageByKey(m_peerKey, sendMessage);
            }
        }

        /// <summary>
        /// Mirror of SendSubscriptMarkData: each stored mark goes out as a "u"-prefixed frame, so
        /// "M1" is sent as "uM1". The map itself is left unchanged.
        /// </summary>
        private void SendUnsubscriptMarkData()
        {
            foreach (KeyValuePair<string, string> pair in m_topicMarkDatas)
            {
                string message = pair.Value;
                message = string.Format("u{0}", message);

                // SessionData
                StringBuilder messageS = new StringBuilder();
                messageS.AppendFormat("send:(session:{0})(message:{1})", MaskToken(m_session_token), message);
                Agent.Server.LogInfoMessage(messageS.ToString(), "websocket_send", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                StringBuilder message1 = new StringBuilder();
                message1.AppendFormat("TalteVelOAuthWebSocketProcessor::SendUnsubscriptMarkData OK\r\n");
                message1.AppendFormat("(access_token:{0})(session_token:{1})\r\n",
                    MaskToken(m_access_token), MaskToken(m_session_token));
                message1.AppendFormat("(message:{0})\r\n", message);
                Agent.Server.LogInfoMessage(message1.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                // SessionData
                DJEventContent sendMessage = new DJEventContent();
                sendMessage.Head.EventName = "SEND";
                sendMessage.Obj = TalteVelWebSocketAsyncConnect.ENCODING.GetBytes(message);
                m_connectServer.SendMessageByKey(m_peerKey, sendMessage);
            }
        }

        /// <summary>
        /// Adds the mark in head.Value to the topic map. An empty or already stored mark is
        /// ignored, so a duplicate never produces a second subscribe frame.
        /// </summary>
        private void ProcessADDTOPICMK(DJEventHead head, Hashtable itemMap)
        {
            string markList = head.Value;
            Dictionary<string, string> topicMarkDatas = m_topicMarkDatas;

            // Process
            if (string.IsNullOrEmpty(markList) == false)
            {
                if (topicMarkDatas.ContainsKey(markList) == false)
                {
                    // The mark is stored even when the session is not authenticated, so
                    // SendSubscriptAll can send it after authentication.
                    topicMarkDatas[markList] = markList;

                    if (m_sessionOK == DJConstant.TRUE)
                    {
                        // markList is overwritten with the prefixed frame, so the closing log
                        // shows "sM1" when a frame was sent and the bare mark otherwise.
                        markList = string.Format("s{0}", markList);

                        // SessionData
                        StringBuilder messageS = new StringBuilder();
                        messageS.AppendFormat("send:(session:{0})(message:{1})", MaskToken(m_session_token), markList);
                        Agent.Server.LogInfoMessage(messageS.ToString(), "websocket_send", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                        // SessionData
                        DJEventContent sendMessage = new DJEventContent();
                        sendMessage.Head.EventName = "SEND";
                        sendMessage.Obj = TalteVelWebSocketAsyncConnect.ENCODING.GetBytes(markList);
                        m_connectServer.SendMessageByKey(m_peerKey, sendMessage);
                    }
                }
            }

            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessADDTOPICMK OK (sessionOK:{0})\r\n", m_sessionOK);
            mesg.AppendFormat("(access_token:{0})(session_token:{1})\r\n",
                MaskToken(m_access_token), MaskToken(m_session_token));
            mesg.AppendFormat("(message:{0})\r\n", markList);
            Agent.Server.LogInfoMessage(mesg.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);
            return;
        }

        /// <summary>
        /// Removes the mark in head.Value from the map. An unsubscribe frame is sent only if the
        /// mark was stored and the session is authenticated; otherwise the removal is just local.
        /// </summary>
        private void ProcessREMOVETOPICMK(DJEventHead head, Hashtable itemMap)
        {
            string markList = head.Value;
            Dictionary<string, string> topicMarkDatas = m_topicMarkDatas;

            // Process
            if (string.IsNullOrEmpty(markList) == false)
            {
                if (topicMarkDatas.ContainsKey(markList) == true)
                {
                    topicMarkDatas.Remove(markList);

                    if (m_sessionOK == DJConstant.TRUE)
                    {
                        // As in ProcessADDTOPICMK, the variable now holds "u" plus the mark, and
                        // that is what the final log shows.
                        markList = string.Format("u{0}", markList);

                        // SessionData
                        StringBuilder messageS = new StringBuilder();
                        messageS.AppendFormat("send:(session:{0})(message:{1})", MaskToken(m_session_token), markList);
                        Agent.Server.LogInfoMessage(messageS.ToString(), "websocket_send", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                        // SessionData
                        DJEventContent sendMessage = new DJEventContent();
                        sendMessage.Head.EventName = "SEND";
                        sendMessage.Obj = TalteVelWebSocketAsyncConnect.ENCODING.GetBytes(markList);
                        m_connectServer.SendMessageByKey(m_peerKey, sendMessage);
                    }
                }
            }

            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessREMOVETOPICMK OK (sessionOK:{0})\r\n", m_sessionOK);
            mesg.AppendFormat("(access_token:{0})(session_token:{1})\r\n",
                MaskToken(m_access_token), MaskToken(m_session_token));
            mesg.AppendFormat("(message:{0})\r\n", markList);
            Agent.Server.LogInfoMessage(mesg.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);
            return;
        }

        /// <summary>
        /// Handles one message received on the channel. The head tokens are used only in the final
        /// log; the stored tokens are what get sent and forwarded.
        /// </summary>
        private void ProcessWEBSOCKETRECEIVE(DJEventHead head, Hashtable itemMap)
        {
            // Token
            string new_access_token = head.Value;
            string new_session_token = head.Mesg;
            string old_access_token = m_access_token;
            string old_session_token = m_session_token;

            // Message
            string message = string.Empty;
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            byte[] messageBuffer = content.Obj as byte[];
            // The payload is decoded with the same ENCODING used for sending. An empty result
            // skips all handling and only the summary log is written.
            message = TalteVelWebSocketAsyncConnect.ENCODING.GetString(messageBuffer);

            if(string.IsNullOrEmpty(message) == false)
            {
                // SessionData
                try
                {
                    StringBuilder messageS = new StringBuilder();
                    messageS.AppendFormat("rece:(session:{0})(message:{1})", MaskToken(m_session_token), message);
                    Agent.Server.LogInfoMessage(messageS.ToString(), "websocket_recv", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                    // Any parse or lookup error is caught below and logged, and the message is
                    // then not forwarded.
                    JsonData jsonResult = JsonMapper.ToObject(message);
                    JsonData jsonArgs   = Agent.Server.GetJsonDataJData(jsonResult, "args");
                    string topic        = Agent.Server.GetJsonDataString(jsonResult, "topic");
                    string status       = Agent.Server.GetJsonDataString(jsonResult, "message");
                    string heartBeat    = Agent.Server.GetJsonDataString(jsonResult, "hb");
                    bool forward = true;

                    // The server asks for the session: the reply is the JSON {"session":"<stored
                    // session token>"}. The log copy carries only the masked token. This message
                    // is not forwarded to the agent.
                    if (status == "waiting for session")
                    {
                        forward = false;
                        string auth = "{\"session\":\"" + m_session_token + "\"}";
                        string authLog = "{\"session\":\"" + MaskToken(m_session_token) + "\"}";

                        DJEventContent sendMessage = new DJEventContent();
                        sendMessage.Head.EventName = "SEND";
                        sendMessage.Obj = TalteVelWebSocketAsyncConnect.ENCODING.GetBytes(auth);
                        m_connectServer.SendMessageByKey(m_peerKey, sendMessage);

                        StringBuilder sendMessageS = new StringBuilder();
                        sendMessageS.AppendFormat("send:(session:{0})(message:{1})", MaskToken(m_session_token), authLog);
                        Agent.Server.LogInfoMessage(sendMessageS.ToString(), "websocket_send", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                        StringBuilder loginMessage = new StringBuilder();
                        loginMessage.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessWEBSOCKETRECEIVE Receive:(waiting for session , Send({0}) ", authLog);
                        Agent.Server.LogInfoMessage(loginMessage.ToString(), "login", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);
                    }
                    else if (topic == "system" && string.IsNullOrEmpty(heartBeat) == false)
                    {
                        forward = false;
                    }
                    else if (topic == "sts")
                    {
                        // Only an 'sts' message whose args contain 'authenticated' changes
                        // m_sessionOK. Every 'sts' message is dropped either way.
                        if (jsonArgs != null && jsonArgs.Inst_Object.ContainsKey("authenticated"))
                        {
                            bool authenticated = Agent.Server.GetJsonDataBool(jsonArgs, "authenticated");

                            m_sessionOK = authenticated ? DJConstant.TRUE : DJConstant.FALSE;
                            if (m_sessionOK == DJConstant.TRUE)
                            {
                                // With the session now authenticated, every stored topic is
                                // subscribed again, including ones added while the session was
                                // down.
                                this.SendSubscriptAll();
                            }

                            // Not authenticated: ask the session processor to check the token again
                            if (authenticated == false)
                            {
                                DJEventContent checkMessage = new DJEventContent();
                                checkMessage.Head.EventName = "CHECK";
                                Agent.AuthSessionProcessor.SendMessage(checkMessage);
                            }
                        }
                        forward = false;
                    }

                    // Anything not handled above reaches the agent together with the currently
                    // stored tokens.
                    if (forward)
                    {
                        Agent.SetWebSocketMessage(m_access_token, m_session_token, message);
                    }
                }
                catch(Exception ex)
                {
                    StringBuilder message1 = new StringBuilder();
                    message1.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessWEBSOCKETRECEIVE Error ");
                    FenroDex.LogException(message1, ex, (int)EVMETECLogRank.LR_WARNING);
                }
            }

            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessWEBSOCKETRECEIVE OK (sessionOK:{0})\r\n", m_sessionOK);
            mesg.AppendFormat("(access_token:{0})(session_token:{1})\r\n",
                MaskToken(m_access_token), MaskToken(m_session_token));
            mesg.AppendFormat("(old_access_token:{0})(old_session_token:{1})\r\n",
                MaskToken(old_access_token), MaskToken(old_session_token));
            mesg.AppendFormat("(new_access_token:{0})(new_session_token:{1})\r\n",
                MaskToken(new_access_token), MaskToken(new_session_token));
            mesg.AppendFormat("(message:{0})\r\n", message);
            Agent.Server.LogInfoMessage(mesg.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);
            return;
        }

        /// <summary>
        /// Runs when the channel reports closing. It always clears m_sessionOK, so topic changes
        /// are only stored until the next authentication. A new channel is opened only when
        /// head.Value equals the stored access token and a session token is stored.
        /// </summary>
        private void ProcessWEBSOCKETCLOSE(DJEventHead head, Hashtable itemMap)
        {
            // Token
            string new_access_token = head.Value;
            string new_session_token = head.Mesg;
            string old_access_token = m_access_token;
            string old_session_token = m_session_token;

            // Change
            m_sessionOK = DJConstant.FALSE;

            // After CLEAN the stored session is empty, so no reconnect happens. After a renew in
            // ProcessSETTOKEN, a close that carries the old access token no longer matches, so it
            // does not open a second channel.
            if ((old_access_token == new_access_token) && (string.IsNullOrEmpty(m_session_token) == false))
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessWEBSOCKETCLOSE ReConnect OK (session_token:{0})", MaskToken(m_session_token));
                Agent.Server.LogInfoMessage(mesg.ToString(), "change", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                // Connect
                XmlNode element = this.Config.ConfNode;
                TalteVelWebSocketAsyncConnect connect = this.CreateConnect(element, m_access_token, m_session_token);
                m_connectServer.Container.AddChannel(connect);
            }

            StringBuilder message1 = new StringBuilder();
            message1.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessWEBSOCKETCLOSE OK (sessionOK:{0})\r\n", m_sessionOK);
            message1.AppendFormat("(access_token:{0})(session_token:{1})\r\n",
                MaskToken(m_access_token), MaskToken(m_session_token));
            message1.AppendFormat("(old_access_token:{0})(old_session_token:{1})\r\n",
                MaskToken(old_access_token), MaskToken(old_session_token));
            message1.AppendFormat("(new_access_token:{0})(new_session_token:{1})\r\n",
                MaskToken(new_access_token), MaskToken(new_session_token));
            Agent.Server.LogInfoMessage(message1.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);
            return;
        }

        /// <summary>
        /// Drives the connection from a token change. It opens a channel from the empty state,
        /// closes the channel when the session changes under the same access token, renews the
        /// channel when the access token changes, and otherwise only stores the session.
        /// </summary>
        private void ProcessSETTOKEN(DJEventHead head, Hashtable itemMap)
        {
            // When the InitializeTask probe disabled WebSocket support, the tokens are not even
            // stored; only a log line is written.
            if(m_supportWS == DJConstant.FALSE)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessSETTOKEN OK (Not Support WebSocket)");
                Agent.Server.LogInfoMessage(mesg.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);
                return;
            }

            string new_access_token = head.Value;
            string new_session_token = head.Mesg;
            string old_access_token = m_access_token;
            string old_session_token = m_session_token;

            //...Create
            if ((string.IsNullOrEmpty(old_access_token) == true) && (string.IsNullOrEmpty(old_session_token) == true))
            {
                if((string.IsNullOrEmpty(new_access_token)== false) && (string.IsNullOrEmpty(new_session_token) == false))
                {
                    m_access_token = new_access_token;
                    m_session_token = new_session_token;

                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessSETTOKEN Connect Socket OK (session_token:{0})", MaskToken(m_session_token));
                    Agent.Server.LogInfoMessage(mesg.ToString(), "change", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                    // Connect
                    XmlNode element = this.Config.ConfNode;
                    TalteVelWebSocketAsyncConnect connect = this.CreateConnect(element, m_access_token, m_session_token);
                    m_connectServer.Container.AddChannel(connect);
                }
            }

            //...Close
            if(old_access_token == new_access_token)
            {
                if(new_session_token != old_session_token)
                {
                    m_session_token = new_session_token;

                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessSETTOKEN Close Socket OK (session_token:{0})", MaskToken(m_session_token));
                    Agent.Server.LogInfoMessage(mesg.ToString(), "change", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                    m_connectServer.Container.CloseChannelByKey(m_peerKey);
                }
                else
                {
                    m_session_token = new_session_token;

                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessSETTOKEN Same Session OK (session_token:{0})", MaskToken(m_session_token));
                    Agent.Server.LogInfoMessage(mesg.ToString(), "change", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);
                }
            }
            else if ((string.IsNullOrEmpty(old_access_token) == false) && (string.IsNullOrEmpty(new_access_token) == false) && (string.IsNullOrEmpty(new_session_token) == false))
            {
                // The access token changed. Both tokens are stored, the old channel is closed and a
                // new channel is added here, because the close path only reconnects when the close
                // event carries the stored access token.
                m_access_token = new_access_token;
                m_session_token = new_session_token;

                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessSETTOKEN Renew Socket OK (session_token:{0})", MaskToken(m_session_token));
                Agent.Server.LogInfoMessage(mesg.ToString(), "change", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

                m_connectServer.Container.CloseChannelByKey(m_peerKey);

                XmlNode element = this.Config.ConfNode;
                TalteVelWebSocketAsyncConnect connect = this.CreateConnect(element, m_access_token, m_session_token);
                m_connectServer.Container.AddChannel(connect);
            }

            StringBuilder message1 = new StringBuilder();
            message1.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessSETTOKEN OK\r\n");
            message1.AppendFormat("(access_token:{0})(session_token:{1})\r\n",
                MaskToken(m_access_token), MaskToken(m_session_token));
            message1.AppendFormat("(old_access_token:{0})(old_session_token:{1})\r\n",
                MaskToken(old_access_token), MaskToken(old_session_token));
            message1.AppendFormat("(new_access_token:{0})(new_session_token:{1})\r\n",
                MaskToken(new_access_token), MaskToken(new_session_token));
            Agent.Server.LogInfoMessage(message1.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);
            return;
        }

        /// <summary>
        /// Closes the keyed channel but keeps both tokens. If a WEBSOCKETCLOSE event carrying the
        /// stored access token follows, ProcessWEBSOCKETCLOSE reconnects with the same session.
        /// </summary>
        private void ProcessRESET(DJEventHead head, Hashtable itemMap)
        {
            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessRESET OK (session_token:{0})", MaskToken(m_session_token));
            Agent.Server.LogInfoMessage(mesg.ToString(), "change", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

            StringBuilder message1 = new StringBuilder();
            message1.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessRESET OK");
            message1.AppendFormat("(access_token:{0})(session_token:{1})",
                MaskToken(m_access_token), MaskToken(m_session_token));
            Agent.Server.LogInfoMessage(message1.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

            m_connectServer.Container.CloseChannelByKey(m_peerKey);
        }


        /// <summary>
        /// Clears both tokens before closing the channel. With an empty session,
        /// ProcessWEBSOCKETCLOSE will not reconnect, and the next SETTOKEN takes the create path.
        /// The topic map is kept. Because the tokens are already cleared, both log lines show them
        /// empty.
        /// </summary>
        private void ProcessCLEAN(DJEventHead head, Hashtable itemMap)
        {
            m_access_token = string.Empty;
            m_session_token = string.Empty;

            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessCLEAN Close Socket OK (session_token:{0})", m_session_token);
            Agent.Server.LogInfoMessage(mesg.ToString(), "change", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

            StringBuilder message1 = new StringBuilder();
            message1.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessCLEAN Close Socket OK");
            message1.AppendFormat("(access_token:{0})(session_token:{1})",
                m_access_token, m_session_token);
            Agent.Server.LogInfoMessage(message1.ToString(), "websocket", (int)EVMETECLogRank.LR_WARNING, "agent\\" + Agent.AgentName);

            m_connectServer.Container.CloseChannelByKey(m_peerKey);
        }

        #endregion
    }
}
