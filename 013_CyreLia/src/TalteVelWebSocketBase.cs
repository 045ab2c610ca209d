/*
 * Connects one TalteVelWebSocket to an address read from the channel's connection config. Each
 * connect, send and receive result becomes a named DJEventContent, posted through
 * Channel.SendProcessorEvent with a MELVINIXAsyncWorker that carries the channel and a byte count.
 * The expected order is: set Channel and Socket, call Init to load the remote address, then call
 * Start to connect; SendAsync and ReceiveAsync act only while the socket is open. A failed start,
 * a failed send, and a failed or empty receive are logged and then end in Container.CloseChannel.
 * Close releases the socket once, guarded by the closed flag.
 */
using System;
using System.Net;
using System.Text;
using ZentaVio;
using ZentaVio.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace CyreLia {
    /// <summary>
    /// Wraps one TalteVelWebSocket for a MELVINIXAsyncChannel and reports connect, send and receive
    /// outcomes as processor events. Channel and Socket must be set before Init and Start.
    /// </summary>
    public class TalteVelWebSocketBase {
        /// <summary>
        /// Set through Socket before Start. Close disposes it and sets it to null.
        /// </summary>
        private TalteVelWebSocket m_socket;
        /// <summary>
        /// Passed straight to new Uri in Start, so it must hold an absolute URI string rather than
        /// a bare IP. An empty value makes Start throw synchronously.
        /// </summary>
        private string m_remoteIP = "";
        /// <summary>
        /// Init resets this to empty and nothing here assigns another value, so log lines show an
        /// empty local address.
        /// </summary>
        private string m_localIP = "";
        /// <summary>
        /// Set once by Close so that repeated Close calls do nothing.
        /// </summary>
        private bool m_isClosed = false;

        private string m_userAgent = string.Empty;

        private MELVINIXAsyncChannel m_channel;
        public string RemoteIP {
            get {
                return m_remoteIP;
            }
        }
        public string LocalIP {
            get {
                return m_localIP;
            }
        }

        public bool IsClosed {
            get {
                return m_isClosed;
            }
        }

        public string UserAgent {
            get {
                return m_userAgent;
            }
            set {
                m_userAgent = value;
            }
        }

        public MELVINIXAsyncChannel Channel {
            get {
                return m_channel;
            }
            set {
                m_channel = value;
            }
        }

        public TalteVelWebSocket Socket {
            get {
                return m_socket;
            }
            set {
                m_socket = value;
            }
        }

        /// <summary>
        /// Returns 1 whether or not reading the config threw; a failure is only logged and leaves
        /// m_remoteIP at its previous value.
        /// </summary>
        public int Init() {
            try {
                m_localIP = String.Empty;
                MELVINIXConnConfig connConfig = Channel.ConnConfig;
                m_remoteIP = FenroDex.GetDataValue(connConfig.RemoteIP, String.Empty);
            } catch (Exception ex) {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelWebSocketBase::Init Error {0}", ex.Message);
                m_channel.GenerateLogMessage(sb);
                FenroDex.LogException(sb, ex);
            }

            return 1;
        }

        /// <summary>
        /// Returns 1 as soon as the connect has been started, not when it finishes. The outcome
        /// arrives later as a STARTCOMPLETED or STARTERROR event from one of the two continuations.
        /// </summary>
        public int Start() {
            int iret = 1;
            // Headers must be set before ConnectAsync, because the handshake request is built from
            // them.
            m_socket.Options.RequestHeaders["User-Agent"] = m_userAgent;
            Task task = m_socket.ConnectAsync(new Uri(m_remoteIP), CancellationToken.None);
            
            // Runs only when the connect succeeded. A cancelled connect would run neither
            // continuation, but CancellationToken.None is passed.
            task.ContinueWith(antecedent => {
                MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                worker.Channel = this.Channel;
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "STARTCOMPLETED";
                content.Obj = worker;
                this.Channel.SendProcessorEvent(content);
            }, TaskContinuationOptions.OnlyOnRanToCompletion);

            // Runs only on a faulted connect. Exception is an AggregateException, so the
            // WebException (if any) is looked for two levels down, through its first inner
            // exception.
            task.ContinueWith(antecedent => {
                string exceptionMsg = antecedent.Exception.Message;
                string stackTrace  = antecedent.Exception.StackTrace;
                var innerException = antecedent.Exception.InnerException;
                var webException = innerException?.InnerException as System.Net.WebException;
                string webStatus = webException?.Status.ToString() ?? string.Empty;

                MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                worker.Channel = this.Channel;
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "STARTERROR";
                content.Obj = worker;
                this.Channel.SendProcessorEvent(content);

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJClientWebSocketAsyncConnect::Start Error (Status:{0})", webStatus);
                this.GenerateLogMessage(sb);
                FenroDex.LogException(sb, antecedent.Exception);
                // The channel is closed after STARTERROR has been posted, so processors see the
                // error event first.
                this.Channel.Container.CloseChannel(this.Channel);

            }, TaskContinuationOptions.OnlyOnFaulted);

            return iret;
        }

        public void StartOK() {
        }

        /// <summary>
        /// Idempotent: only the first call touches the socket. Abort is used instead of a closing
        /// handshake, so the peer receives no close frame.
        /// </summary>
        public void Close() {
            if (!m_isClosed) {
                m_isClosed = true;
                if (m_socket != null) {
                    try {
                        if (m_socket.State == WebSocketState.Open) {
                            m_socket.Abort();
                        }
                        m_socket.Dispose();
                        m_socket = null;

                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("TalteVelWebSocketBase::CloseSocket OK");
                        m_channel.GenerateLogMessage(sb);
                        FenroDex.Log(sb);
                    } catch (Exception ex) {
                        // Reached when Abort or Dispose threw before the field was cleared; the
                        // socket is disposed again so the field still ends up null.
                        if (m_socket != null) {
                            m_socket.Dispose();
                            m_socket = null;
                        }

                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("TalteVelWebSocketBase::CloseSocket Error {0}", ex.Message);
                        m_channel.GenerateLogMessage(sb);
                        FenroDex.LogException(sb, ex);
                    }
                }
            }
        }

        /// <summary>
        /// When the socket is not open, nothing is sent and no event is posted. Any exception,
        /// including one from a null socket after Close, posts SENDERROR and closes the channel.
        /// </summary>
        public async Task SendAsync(byte[] buffer, int offset, int count) {
            try {
                if(m_socket.State == WebSocketState.Open) {
                    ArraySegment<byte> sendBuffer = new ArraySegment<byte>(buffer, offset, count);
                    // The whole segment goes out as one complete Text message (endOfMessage true).
                    await m_socket.SendAsync(sendBuffer, WebSocketMessageType.Text, true, CancellationToken.None);
                    MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                    worker.Channel = m_channel;
                    // Reports the requested count, for example 128 bytes from offset 16, since
                    // SendAsync has no partial result.
                    worker.Transferred = count;
                    DJEventContent content = new DJEventContent();
                    content.Head.EventName = "SENDCOMPLETED";
                    content.Obj = worker;
                    m_channel.SendProcessorEvent(content);
                }
            } catch (Exception ex) {
                MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                worker.Channel = this.Channel;
                worker.Transferred = 0;
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "SENDERROR";
                content.Obj = worker;
                this.Channel.SendProcessorEvent(content);

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelWebSocketBase SendAsync Error:[{0}]", ex.Message);
                m_channel.GenerateLogMessage(sb);
                FenroDex.LogException(sb, ex);
                m_channel.Container.CloseChannel(m_channel);
            }
        }

        /// <summary>
        /// Reads one frame chunk into buffer[offset..offset+count]. A positive count posts
        /// RECEIVECOMPLETED; anything else closes the channel.
        /// </summary>
        public async Task ReceiveAsync(byte[] buffer, int offset, int count) {

            int receiveCount = 0;
            try {
                if (m_socket.State == WebSocketState.Open) {

                    ArraySegment<byte> receiveBuffer = new ArraySegment<byte>(buffer, offset, count);
                    WebSocketReceiveResult receiveResult = await m_socket.ReceiveAsync(receiveBuffer, CancellationToken.None);
                    // On a close frame the closing handshake is answered here, before the count is
                    // checked.
                    if (receiveResult.MessageType == WebSocketMessageType.Close) {
                        // A default token never cancels, so this behaves like
                        // CancellationToken.None.
                        CancellationToken cancellationToken = new CancellationToken();
                        await m_socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, cancellationToken);
                    }

                    // Stays 0 when the socket is not open or the receive threw, so both cases fall
                    // through to the close branch.
                    receiveCount = receiveResult.Count;
                }
            } catch (Exception ex) {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJClientWebSocketBase ReceiveAsync Error:[{0}]", ex.Message);
                m_channel.GenerateLogMessage(sb);
                FenroDex.LogException(sb, ex);
            }

            if (receiveCount > 0) {
                MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                worker.Channel = m_channel;
                // The event carries the channel's resource receive buffer, not the buffer
                // argument, so callers should pass that same array for consumers to find the data.
                worker.Buffer = Channel.Resource.ReceiveBuffer;
                worker.Transferred = receiveCount;
                DJEventContent content = new DJEventContent();
                content.Head.EventName = "RECEIVECOMPLETED";
                content.Obj = worker;
                m_channel.SendProcessorEvent(content);

            } else {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelWebSocketBase::ReceiveAsync Zero ");
                m_channel.GenerateLogMessage(sb);
                FenroDex.Log(sb);
                m_channel.Container.CloseChannel(m_channel);
            }
        }

        /// <summary>
        /// Appends the stored local and remote addresses to a message; used by the start-failure
        /// log in place of the channel's own decoration.
        /// </summary>
        public void GenerateLogMessage(StringBuilder sb) {
            sb.AppendFormat(",(LocalAddress:{0})", m_localIP);
            sb.AppendFormat(",(RemoteAddress:{0})", m_remoteIP);
        }

        /// <summary>
        /// Virtual so subclasses can add monitor text. Here it forwards with an empty suffix.
        /// </summary>
        public virtual void GetMonitorInfo(StringBuilder mesg, int type) {
            this.GetMonitorInfoSuffix(mesg, type, string.Empty);
        }

        /// <summary>
        /// Appends nothing to mesg in this class.
        /// </summary>
        public void GetMonitorInfoSuffix(StringBuilder mesg, int type, string suffix) {
        }
    }
}
