using System;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace CyreLia
{
    /// <summary>
    /// ClientWebSocket wrapper whose request headers (User-Agent included) are a plain collection
    /// applied at connect time; CreateWebSocket builds the handshake request for a URL.
    /// </summary>
    public class TalteVelWebSocket : IDisposable
    {
        public class TalteVelWebSocketOptions
        {
            private WebHeaderCollection m_requestHeaders = new WebHeaderCollection();
            public WebHeaderCollection RequestHeaders { get { return m_requestHeaders; } }
        }

        private ClientWebSocket m_socket = new ClientWebSocket();
        private TalteVelWebSocketOptions m_options = new TalteVelWebSocketOptions();

        public TalteVelWebSocketOptions Options { get { return m_options; } }

        public WebSocketState State { get { return m_socket.State; } }

        /// <summary>
        /// The HTTP request that opens a WebSocket on url (ws/wss as http/https), not sent.
        /// </summary>
        public HttpWebRequest CreateWebSocket(string url)
        {
            UriBuilder builder = new UriBuilder(new Uri(url));
            // Only "wss" maps to https; every other scheme, "ws" included, maps to http.
            builder.Scheme = (builder.Scheme == "wss") ? "https" : "http";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(builder.Uri);
            foreach (string key in m_options.RequestHeaders.AllKeys)
            {
                // HttpWebRequest rejects User-Agent through its Headers collection, so that one
                // header goes through the UserAgent property instead.
                if (key == "User-Agent") { request.UserAgent = m_options.RequestHeaders[key]; }
                else { request.Headers[key] = m_options.RequestHeaders[key]; }
            }
            request.Headers["Sec-WebSocket-Version"] = "13";
            // Guid.ToByteArray gives 16 bytes, the nonce size the handshake needs, which is 24
            // base64 characters. A new value is made on every call.
            request.Headers["Sec-WebSocket-Key"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            return request;
        }

        public Task ConnectAsync(Uri uri, CancellationToken cancellationToken)
        {
            // Headers are copied at each connect. ClientWebSocket takes headers only before it
            // starts connecting, so headers added after ConnectAsync never reach this socket.
            foreach (string key in m_options.RequestHeaders.AllKeys)
            {
                m_socket.Options.SetRequestHeader(key, m_options.RequestHeaders[key]);
            }
            return m_socket.ConnectAsync(uri, cancellationToken);
        }

        public Task SendAsync(ArraySegment<byte> buffer, WebSocketMessageType messageType, bool endOfMessage, CancellationToken cancellationToken)
        {
            return m_socket.SendAsync(buffer, messageType, endOfMessage, cancellationToken);
        }

        public Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken)
        {
            return m_socket.ReceiveAsync(buffer, cancellationToken);
        }

        public Task CloseAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken)
        {
            return m_socket.CloseAsync(closeStatus, statusDescription, cancellationToken);
        }

        public void Abort()
        {
            m_socket.Abort();
        }

        public void Dispose()
        {
            m_socket.Dispose();
        }
    }
}
