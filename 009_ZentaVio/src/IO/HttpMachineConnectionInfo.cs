using System;
using System.Collections.Generic;

namespace ZentaVio.IO
{
    /// <summary>
    /// State of one HTTP request while DJHttpPollProtocol receives the parser callbacks: the
    /// request line parts, the header being read, the committed headers (upper-case names) and the
    /// body segments joined into BodyBuffer at message end.
    /// </summary>
    public class HttpMachineConnectionInfo
    {
        public string Method;
        public string RequestUri;
        public string Path;
        public string Fragment;
        public string QueryString;

        public string HeaderName;
        public string HeaderValue;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public bool OnHeadersEndCalled;

        public int VersionMajor;
        public int VersionMinor;
        public bool ShouldKeepAlive;

        public List<ArraySegment<byte>> Body = new List<ArraySegment<byte>>();
        public byte[] BodyBuffer;
    }
}
