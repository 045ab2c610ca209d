// Stand-in for Fleck's WebSocketHttpRequest and RequestParser (not served): the parsed upgrade
// request. Parse returns null until the whole request head (and any Content-Length body) is there.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Fleck
{
    public class WebSocketHttpRequest
    {
        private readonly IDictionary<string, string> m_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string Method { get; set; }
        public string Path { get; set; }
        public string Body { get; set; }
        public string Scheme { get; set; }
        public byte[] Bytes { get; set; }

        /// <summary>
        /// Strict-Transport-Security value added to the handshake when not empty.
        /// </summary>
        public string Hsts { get; set; }

        public string this[string name]
        {
            get
            {
                string value;
                return m_headers.TryGetValue(name, out value) ? value : default(string);
            }
        }

        public IDictionary<string, string> Headers
        {
            get { return m_headers; }
        }

        public string[] SubProtocols
        {
            get
            {
                string value;
                return m_headers.TryGetValue("Sec-WebSocket-Protocol", out value)
                    ? value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    : new string[0];
            }
        }
    }

    public static class RequestParser
    {
        public static WebSocketHttpRequest Parse(byte[] bytes)
        {
            return Parse(bytes, "ws");
        }

        public static WebSocketHttpRequest Parse(byte[] bytes, string scheme)
        {
            string text = Encoding.UTF8.GetString(bytes);
            int headEnd = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (headEnd < 0)
            {
                return null;
            }
            string[] lines = text.Substring(0, headEnd).Split(new[] { "\r\n" }, StringSplitOptions.None);
            string[] first = lines[0].Split(' ');
            if (first.Length != 3 || !first[2].StartsWith("HTTP/"))
            {
                return null;
            }
            WebSocketHttpRequest request = new WebSocketHttpRequest
            {
                Method = first[0],
                Path = first[1],
                Scheme = scheme,
                Bytes = bytes,
            };
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon <= 0)
                {
                    return null;
                }
                request.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }
            request.Body = text.Substring(headEnd + 4);
            return request;
        }
    }

    public static class SubProtocolNegotiator
    {
        /// <summary>
        /// The first client protocol the server allows; null when the client asks for none.
        /// </summary>
        public static string Negotiate(IEnumerable<string> server, IEnumerable<string> client)
        {
            if (client == null || !client.Any())
            {
                return null;
            }
            string match = client.FirstOrDefault(p => server != null && server.Contains(p));
            if (match == null)
            {
                throw new SubProtocolNegotiationFailureException("Unable to negotiate a subprotocol");
            }
            return match;
        }
    }

    public class SubProtocolNegotiationFailureException : Exception
    {
        public SubProtocolNegotiationFailureException(string message) : base(message)
        {
        }
    }

    public class WebSocketConnectionInfo
    {
        public string SubProtocol { get; private set; }
        public string Origin { get; private set; }
        public string Host { get; private set; }
        public string Path { get; private set; }
        public string ClientIpAddress { get; private set; }
        public int ClientPort { get; private set; }
        public string NegotiatedSubProtocol { get; private set; }
        public IDictionary<string, string> Cookies { get; private set; }
        public IDictionary<string, string> Headers { get; private set; }

        public static WebSocketConnectionInfo Create(WebSocketHttpRequest request, string clientIp, int clientPort, string negotiatedSubprotocol)
        {
            WebSocketConnectionInfo info = new WebSocketConnectionInfo
            {
                Origin = request["Origin"] ?? request["Sec-WebSocket-Origin"],
                Host = request["Host"],
                SubProtocol = request["Sec-WebSocket-Protocol"],
                Path = request.Path,
                ClientIpAddress = clientIp,
                ClientPort = clientPort,
                NegotiatedSubProtocol = negotiatedSubprotocol,
                Headers = new Dictionary<string, string>(request.Headers, StringComparer.OrdinalIgnoreCase),
                Cookies = new Dictionary<string, string>(),
            };
            string cookies = request["Cookie"];
            if (cookies != null)
            {
                foreach (string part in cookies.Split(';'))
                {
                    int eq = part.IndexOf('=');
                    if (eq > 0)
                    {
                        info.Cookies[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
                    }
                }
            }
            return info;
        }
    }
}
