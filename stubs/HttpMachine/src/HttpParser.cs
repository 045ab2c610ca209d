// Stand-in for the HttpMachine library's HttpParser (not served): an incremental HTTP/1.x request
// parser. Execute takes the bytes as they arrive and raises the delegate's callbacks; it returns
// the count it consumed (the whole segment, or less on a malformed request). The body length is
// taken from Content-Length (no header: no body). An empty segment marks the end of input.
using System;
using System.Collections.Generic;
using System.Text;

namespace HttpMachine
{
    public class HttpParser
    {
        private readonly IHttpParserDelegate m_delegate;
        private readonly List<byte> m_head = new List<byte>();
        private bool m_inBody;
        private long m_bodyRemain;
        private bool m_error;

        public int MajorVersion { get; private set; }
        public int MinorVersion { get; private set; }
        public bool ShouldKeepAlive { get; private set; }

        public HttpParser(IHttpParserDelegate del)
        {
            m_delegate = del;
        }

        public int Execute(ArraySegment<byte> data)
        {
            if (data.Array == null || data.Count == 0)
            {
                return 0;
            }
            if (m_error)
            {
                return 0;
            }

            int pos = data.Offset;
            int end = data.Offset + data.Count;
            while (pos < end)
            {
                if (m_inBody)
                {
                    int take = (int)Math.Min(m_bodyRemain, end - pos);
                    m_delegate.OnBody(this, new ArraySegment<byte>(data.Array, pos, take));
                    pos += take;
                    m_bodyRemain -= take;
                    if (m_bodyRemain == 0)
                    {
                        m_inBody = false;
                        m_delegate.OnMessageEnd(this);
                    }
                    continue;
                }

                if (m_head.Count == 0)
                {
                    m_delegate.OnMessageBegin(this);
                }
                m_head.Add(data.Array[pos]);
                pos++;
                int n = m_head.Count;
                if (n >= 4 && m_head[n - 4] == '\r' && m_head[n - 3] == '\n' && m_head[n - 2] == '\r' && m_head[n - 1] == '\n')
                {
                    string head = Encoding.ASCII.GetString(m_head.ToArray(), 0, n - 4);
                    m_head.Clear();
                    if (!ParseHead(head))
                    {
                        m_error = true;
                        return pos - data.Offset - 1;
                    }
                    if (m_bodyRemain > 0)
                    {
                        m_inBody = true;
                    }
                    else
                    {
                        m_delegate.OnMessageEnd(this);
                    }
                }
            }
            return data.Count;
        }

        private bool ParseHead(string head)
        {
            string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
            string[] requestLine = lines[0].Split(' ');
            if (requestLine.Length != 3 || !requestLine[2].StartsWith("HTTP/"))
            {
                return false;
            }
            string[] version = requestLine[2].Substring(5).Split('.');
            int major, minor;
            if (version.Length != 2 || !int.TryParse(version[0], out major) || !int.TryParse(version[1], out minor))
            {
                return false;
            }
            MajorVersion = major;
            MinorVersion = minor;

            IHttpRequestParserDelegate request = m_delegate as IHttpRequestParserDelegate;
            string uri = requestLine[1];
            if (request != null)
            {
                request.OnMethod(this, requestLine[0]);
                request.OnRequestUri(this, uri);
                string path = uri;
                int hash = path.IndexOf('#');
                if (hash >= 0)
                {
                    request.OnFragment(this, path.Substring(hash + 1));
                    path = path.Substring(0, hash);
                }
                int query = path.IndexOf('?');
                if (query >= 0)
                {
                    request.OnQueryString(this, path.Substring(query + 1));
                    path = path.Substring(0, query);
                }
                request.OnPath(this, path);
            }

            bool keepAlive = (major > 1) || (major == 1 && minor >= 1);
            m_bodyRemain = 0;
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon <= 0)
                {
                    return false;
                }
                string name = lines[i].Substring(0, colon).Trim();
                string value = lines[i].Substring(colon + 1).Trim();
                m_delegate.OnHeaderName(this, name);
                m_delegate.OnHeaderValue(this, value);
                if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    long length;
                    if (!long.TryParse(value, out length) || length < 0)
                    {
                        return false;
                    }
                    m_bodyRemain = length;
                }
                else if (string.Equals(name, "Connection", StringComparison.OrdinalIgnoreCase))
                {
                    if (value.IndexOf("close", StringComparison.OrdinalIgnoreCase) >= 0)
                        keepAlive = false;
                    else if (value.IndexOf("keep-alive", StringComparison.OrdinalIgnoreCase) >= 0)
                        keepAlive = true;
                }
            }
            ShouldKeepAlive = keepAlive;
            m_delegate.OnHeadersEnd(this);
            return true;
        }
    }
}
