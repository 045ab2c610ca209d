/*
 * Acts as a WebSocket client channel in an async channel framework, passing all socket work to a
 * TalteVelWebSocketBase and turning socket activity into agent status reports and processor
 * events. Init links the socket base to this channel, reads the URL from ConnConfig.RemoteIP and
 * copies UserAgent across, so UserAgent has to be set before Init to reach the socket. Start then
 * starts the socket; if that throws, a STARTERROR event is raised and the channel is closed. Each
 * incoming message is logged raw, kept only if it parses as JSON, and forwarded as a
 * WEBSOCKETRECEIVE event that carries the access and session tokens. Outgoing SEND events with a
 * byte[] payload are written and logged, and Close sends a WEBSOCKETCLOSE event ten seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;
using System.Text;
using ZentaVio;
using ZentaVio.IO;
using LitJson;

using TalteVelUI;

namespace CyreLia
{
    public class TalteVelWebSocketAsyncConnect : MELVINIXAsyncChannel
    {
        /// <summary>
        /// Every socket operation here goes through this object; replacing it via ClientSocketBase
        /// before Init means Init configures the replacement instead.
        /// </summary>
        private TalteVelWebSocketBase m_socketBase = new TalteVelWebSocketBase();
        private string m_url = string.Empty;
        private string m_access_token = string.Empty;
        private string m_session_token = string.Empty;
        private string m_userAgent = string.Empty;
        /// <summary>
        /// Shared for every byte/string conversion in this class: raw logging and the JSON check on
        /// receive.
        /// </summary>
        public static Encoding ENCODING = Encoding.UTF8;

        /// <summary>
        /// Must be assigned before any lifecycle callback runs, because every logging and status
        /// path reads its Agent without a null check.
        /// </summary>
        public TalteVelOAuthWebSocketProcessor OAuthWebSocketProcessor { get; set; }

        public TalteVelWebSocketBase ClientSocketBase
        {
            get { return m_socketBase; }
            set { m_socketBase = value; }
        }

        /// <summary>
        /// Read-only; Init is the only place that fills it.
        /// </summary>
        public string Url
        {
            get { return m_url; }
        }

        public string AccessToken
        {
            get { return m_access_token; }
            set { m_access_token = value; }
        }

        public string SessionToken
        {
            get { return m_session_token; }
            set { m_session_token = value; }
        }

        public string UserAgent
        {
            get { return m_userAgent; }
            set { m_userAgent = value; }
        }

        /// <summary>
        /// Closes the socket base before the base channel, then logs and reports CPWEBSOCKET_CLOSE
        /// to the agent.
        /// </summary>
        public override void Close()
        {
            m_socketBase.Close();
            base.Close();

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelOAuthWebSocketProcessor::Close OK");
            GenerateLogMessage(sb);
            OAuthWebSocketProcessor.Agent.Server.LogInfoMessage( sb.ToString(), "websocket", 10, @"agent\" + OAuthWebSocketProcessor.Agent.AgentName );

            OAuthWebSocketProcessor.Agent.SetOKMessage(m_access_token, "ws", "CPWEBSOCKET_CLOSE", string.Empty);
            // The close event is queued on the thread pool and sent after a 10 second sleep, so
            // Close returns at once; the lambda reads the token fields when it runs, not when it
            // is queued.
            ThreadPool.QueueUserWorkItem((state) =>
            {
                Thread.Sleep(10000);
                DJEventContent djtaskContent = new DJEventContent();
                djtaskContent.Head.EventName = "WEBSOCKETCLOSE";
                djtaskContent.Head.Value = m_access_token;
                djtaskContent.Head.Mesg = m_session_token;
                OAuthWebSocketProcessor.SendMessage(djtaskContent);
            });
        }

        /// <summary>
        /// Each lifecycle override follows one pattern: build a log line with token details, log it
        /// under the agent's name, report a status code for the access token, then call the base
        /// implementation.
        /// </summary>
        public override void ProcessSTARTCOMPLETED()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessSTARTCOMPLETED OK");
            GenerateLogMessage(sb);
            OAuthWebSocketProcessor.Agent.Server.LogInfoMessage( sb.ToString(), "websocket", 10, @"agent\" + OAuthWebSocketProcessor.Agent.AgentName );

            OAuthWebSocketProcessor.Agent.SetOKMessage(m_access_token, "ws", "CPWEBSOCKET_CONNECT", string.Empty);
            base.ProcessSTARTCOMPLETED();
        }

        public override void ProcessSTARTERROR()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessSTARTERROR Error");
            GenerateLogMessage(sb);
            OAuthWebSocketProcessor.Agent.Server.LogInfoMessage( sb.ToString(), "websocket", 10, @"agent\" + OAuthWebSocketProcessor.Agent.AgentName );

            // Failures use SetEMessage rather than SetOKMessage, so the agent records them as
            // errors.
            OAuthWebSocketProcessor.Agent.SetEMessage( m_access_token, "ws", "CPWEBSOCKET_CONNECT_ERROR", string.Empty );
            base.ProcessSTARTERROR();
        }

        public override void ProcessSENDCOMPLETED(int count, object token)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessSENDCOMPLETED OK");
            GenerateLogMessage(sb);
            OAuthWebSocketProcessor.Agent.Server.LogInfoMessage( sb.ToString(), "websocket", 10, @"agent\" + OAuthWebSocketProcessor.Agent.AgentName );

            OAuthWebSocketProcessor.Agent.SetOKMessage(m_access_token, "ws", "CPWEBSOCKET_SEND", string.Empty);
            base.ProcessSENDCOMPLETED(count, token);
        }

        public override void ProcessSENDERROR(int count, object token)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelOAuthWebSocketProcessor::ProcessSENDERROR OK");
            GenerateLogMessage(sb);
            OAuthWebSocketProcessor.Agent.Server.LogInfoMessage( sb.ToString(), "websocket", 10, @"agent\" + OAuthWebSocketProcessor.Agent.AgentName );

            OAuthWebSocketProcessor.Agent.SetEMessage(m_access_token, "ws", "CPWEBSOCKET_SEND_ERROR", string.Empty);
            base.ProcessSENDERROR(count, token);
        }

        /// <summary>
        /// Always returns 1; the result of the socket base's Init is only written to the log.
        /// </summary>
        public override int Init()
        {
            int ret = 0;
            m_socketBase.Channel = this;
            MELVINIXConnConfig connConfig = this.ConnConfig;
            // The URL comes from the RemoteIP field of the connection config, with an empty string
            // as the fallback.
            m_url = FenroDex.GetDataValue(connConfig.RemoteIP, string.Empty);
            m_socketBase.Socket = new TalteVelWebSocket();
            m_socketBase.UserAgent = m_userAgent;
            int iText = m_socketBase.Init();

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelOAuthWebSocketProcessor::Init ({0})", iText);
            GenerateLogMessage(sb);
            OAuthWebSocketProcessor.Agent.Server.LogInfoMessage( sb.ToString(), "websocket", 10, @"agent\" + OAuthWebSocketProcessor.Agent.AgentName );

            SendUnFinishMaxCount = 0;
            SendUnFinishMaxSize = 0;
            ret = 1;
            return ret;
        }

        /// <summary>
        /// Builds the log text in a fixed order: masked access and session tokens, then base
        /// channel details, then socket base details.
        /// </summary>
        public override void GenerateLogMessage(StringBuilder sb)
        {
            sb.AppendFormat("(access_token:{0})(session_token:{1})", TalteVelOAuthWebSocketProcessor.MaskToken(m_access_token), TalteVelOAuthWebSocketProcessor.MaskToken(m_session_token) );
            base.GenerateLogMessage(sb);
            m_socketBase.GenerateLogMessage(sb);
        }

        public override void GetMonitorInfo(StringBuilder mesg, int type)
        {
            m_socketBase.GetMonitorInfo(mesg, type);
            base.GetMonitorInfo(mesg, type);
        }

        /// <summary>
        /// Returns 1 only when the socket base's Start returns without throwing; any exception
        /// leaves the result at 0.
        /// </summary>
        public override int Start()
        {
            int ret = 0;
            try
            {
                if (m_url != null)
                {
                    m_socketBase.Start();
                    ret = 1;
                }
            }
            catch (SocketException ex)
            {
                // On failure a worker that points at this channel is sent to the processor in a
                // STARTERROR event, and the channel is closed through its container before the
                // error is logged; the SocketException branch also logs the socket error code.
                MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                worker.Channel = this;
                DJEventContent djtaskContent = new DJEventContent();
                djtaskContent.Head.EventName = "STARTERROR";
                djtaskContent.Obj = worker;
                SendProcessorEvent(djtaskContent);
                Container.CloseChannel(this);
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJClientWebSocketAsyncConnect::Start Error ({0})({1})({2}))", ex.ErrorCode.ToString(), ex.Message, m_url.ToString());
                GenerateLogMessage(sb);
                FenroDex.LogException(sb, ex);
            }
            catch (Exception ex)
            {
                MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                worker.Channel = this;
                DJEventContent djtaskContent = new DJEventContent();
                djtaskContent.Head.EventName = "STARTERROR";
                djtaskContent.Obj = worker;
                SendProcessorEvent(djtaskContent);
                Container.CloseChannel(this);
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJClientWebSocketAsyncConnect::Start Error ({0}))({1})", ex.Message, m_url.ToString());
                GenerateLogMessage(sb);
                FenroDex.LogException(sb, ex);
            }
            return ret;
        }

        public override void StartOK(string serial, string key)
        {
            m_socketBase.StartOK();
            base.StartOK(serial, key);
        }

        /// <summary>
        /// Hook for subclasses: a result of 0 or less makes Begin close the channel instead of
        /// starting to receive. The default accepts.
        /// </summary>
        public virtual int DoAcceptProtocal()
        {
            return 1;
        }

        public override void Begin()
        {
            // The base Begin runs before ReceiveMessage, so the channel has begun before the first
            // receive is posted.
            if (DoAcceptProtocal() > 0)
            {
                base.Begin();
                this.ReceiveMessage();
            }
            else
            {
                Container.CloseChannel(this);
            }
        }

        public override void ReceiveAsync(byte[] buffer, int offset, int count)
        {
            m_socketBase.ReceiveAsync(buffer, offset, count);
        }

        /// <summary>
        /// Only logs the received text, prefixed with the current time, to the agent's raw log
        /// under "receive"; forwarding happens in EndReceiveMessage.
        /// </summary>
        public override void BeginReceiveMessage(byte[] buffer, int offset, int count)
        {
            string message = ENCODING.GetString(buffer, offset, count);
            message = FenroDex.GetCurrentTime(1) + " " + message + "\r\n";
            OAuthWebSocketProcessor.Agent.Server.LogEventMessage(message, "receive", DJLogService.NOANY, @"raw\" + OAuthWebSocketProcessor.Agent.AgentName);
        }

        /// <summary>
        /// Outgoing counterpart of the receive log, called by SendMessage after each send.
        /// </summary>
        public void LogSendMessage(byte[] buffer, int offset, int count)
        {
            string message = ENCODING.GetString(buffer, offset, count);
            message = FenroDex.GetCurrentTime(1) + " " + message + "\r\n";
            OAuthWebSocketProcessor.Agent.Server.LogEventMessage(message, "send", DJLogService.NOANY, @"raw\" + OAuthWebSocketProcessor.Agent.AgentName);
        }

        /// <summary>
        /// Treats the whole received range as one message. The JSON parse serves only as a check
        /// and its result is not used. For example, bytes holding {"a":1} give one DJBuffer with
        /// the same offset and count, while a truncated {"a": throws, is logged, and gives an empty
        /// list, so that input is dropped.
        /// </summary>
        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            List<DJBuffer> ret = new List<DJBuffer>();

            try
            {
                string message = ENCODING.GetString(buffer, offset, count);
                JsonData jsonData = JsonMapper.ToObject(message);
                {
                    DJBuffer iText = new DJBuffer(buffer, offset, count);
                    ret.Add(iText);
                }
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelWebSocketAsyncConnect::SplitReceiveMessage Error ");
                FenroDex.LogException(sb, ex);
            }
            return ret;
        }

        public override int EndReceiveMessage(DJBuffer bjBuffer)
        {
            if (m_session_token == OAuthWebSocketProcessor.SessionToken)
            {
            }
            // The bytes become the event payload, with the access token in Value and the session
            // token in Mesg, the same layout the close event uses. The method always returns 1.
            byte[] text = bjBuffer.GetByte();
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "WEBSOCKETRECEIVE";
            content.Head.Value = m_access_token;
            content.Head.Mesg = m_session_token;
            content.Obj = text;
            OAuthWebSocketProcessor.SendMessage(content);
            return 1;
        }

        /// <summary>
        /// maxSize is not passed on; the socket base gets only the buffer range.
        /// </summary>
        public override void SendAsync(byte[] buffer, int offset, int count, int maxSize)
        {
            m_socketBase.SendAsync(buffer, offset, count);
        }

        /// <summary>
        /// Builds event content from the head and item map and sends by event name, using SEND as
        /// the fallback name.
        /// </summary>
        public override int SendMessage(DJEventHead head, Hashtable itemMap)
        {
            int ret = 0;
            DJEventContent eventContent = FenroDex.GetDJEventContent(head, itemMap);

            DJBufferStreamResource stream = eventContent.Obj as DJBufferStreamResource;

            bool isStream = stream != null ? true : false;

            string eventName = FenroDex.GetDataValue(head.EventName, "SEND");
            if (eventName == "SEND")
            {
                {
                    // A SEND event is written only when its payload is a byte[]; any other payload
                    // returns 0 with nothing sent. The whole array is sent from offset 0 and then
                    // logged.
                    byte[] buffer = eventContent.Obj as byte[];
                    if (buffer != null)
                    {
                        int endSize = buffer.Length;
                        this.Send( buffer, 0, endSize, 0 );
                        LogSendMessage(buffer, 0, buffer.Length);
                        ret = 1;
                    }
                }
            }
            else
            {
                // Every event name other than SEND goes to this hook, so subclasses decide how
                // those are sent.
                ret = ProcessSendMessage(head, itemMap );
            }
            return ret;
        }

        /// <summary>
        /// By default it sends nothing and returns 0.
        /// </summary>
        public virtual int ProcessSendMessage(DJEventHead head, Hashtable itemMap)
        {
            return 0;
        }
    }
}
