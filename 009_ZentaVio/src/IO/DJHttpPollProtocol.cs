/*
 * Speaks a simple HTTP polling protocol over a raw socket peer. Incoming bytes go to an
 * HttpMachine parser whose callbacks fill an HttpMachineConnectionInfo; at message end the body is
 * joined and a DJHttpPollParamenter is built from path and query. ProcessReceive then checks the
 * folder and action and answers with a 404, a CORS preflight reply, OnOpen for CONNECT or
 * OnReceive with the decoded payload. Outgoing data goes through SendMessage, where FrameCreate
 * puts keys in a JSON wrapper (GET) or X-HPCMD headers, adds the JSONP wrapper, applies gzip and
 * prefixes the status and header block.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

using HttpMachine;

namespace ZentaVio.IO
{
    public class DJHttpPollProtocol : IHttpRequestParserDelegate
    {
        /// <summary>
        /// Used for every string-to-byte conversion here, both response headers and JSON and JSONP
        /// bodies.
        /// </summary>
        public static Encoding ENCODING = Encoding.UTF8;

        /// <summary>
        /// Placeholders are content type, body length and allowed origin; the header block is left
        /// open so FrameCreate can add more headers and the final blank line.
        /// </summary>
        const string m_responseOK = "HTTP/1.1 200 OK\r\nCache-Control: no-cache\r\nContent-Type: {0}\r\nContent-Length: {1}\r\nAccess-Control-Allow-Origin: {2}\r\n";
        const string m_responseOK_secure = "HTTP/1.1 200 OK\r\nCache-Control: no-cache\r\nContent-Type: {0}\r\nContent-Length: {1}\r\nAccess-Control-Allow-Origin: {2}\r\n";

        /// <summary>
        /// Complete reply with an empty body, already ending in the blank line; only the origin is
        /// filled in.
        /// </summary>
        const string m_responseError = "HTTP/1.1 404 Not Found\r\nCache-Control: no-cache\r\nContent-Length: 0\r\nAccess-Control-Allow-Origin: {0}\r\n\r\n";
        const string m_responseError_secure = "HTTP/1.1 404 Not Found\r\nCache-Control: no-cache\r\nContent-Length: 0\r\nAccess-Control-Allow-Origin: {0}\r\n\r\n";

        /// <summary>
        /// Complete answer to a browser CORS preflight, allowing POST, GET and OPTIONS and the
        /// listed request headers.
        /// </summary>
        const string m_responseOptions = "HTTP/1.1 200 OK\r\nCache-Control: no-cache\r\nContent-Length: 0\r\nAccess-Control-Allow-Origin: {0}\r\nAccess-Control-Allow-Methods: POST, GET, OPTIONS\r\nAccess-Control-Allow-Headers: Content-Type, Authorization, Accept,X-Requested-With\r\n\r\n";
        const string m_responseOptions_secure = "HTTP/1.1 200 OK\r\nCache-Control: no-cache\r\nContent-Length: 0\r\nAccess-Control-Allow-Origin: {0}\r\nAccess-Control-Allow-Methods: POST, GET, OPTIONS\r\nAccess-Control-Allow-Headers: Content-Type, Authorization, Accept,X-Requested-With\r\n\r\n";
        
        public Boolean IsSecure
        {
            get;
            set;
        }

        public DJSocketAsyncPeer Peer
        {
            get;
            set;
        }

        public Action OnOpen
        {
            get;
            set;
        }

        public Action<Byte[]> OnReceive
        {
            get;
            set;
        }

        /// <summary>
        /// Default "*" lets any origin read the responses.
        /// </summary>
        private String m_allowOrigin = "*";
        
        public String AllowOrigin
        {
            get { return m_allowOrigin; }
            set { m_allowOrigin = value; }
        }

        /// <summary>
        /// Empty means no folder restriction; otherwise IsPathAuth requires the request folder to
        /// be a substring of this string.
        /// </summary>
        private String m_allowPaths = string.Empty;

        public String AllowPaths
        {
            get { return m_allowPaths; }
            set { m_allowPaths = value; }
        }

        /// <summary>
        /// Switch for gzip; even when true, gzip is used only if the client allows it.
        /// </summary>
        private bool m_isZip = true;

        public bool IsZip
        {
            get { return m_isZip; }
            set { m_isZip = value; }
        }

        private HttpMachine.HttpParser m_parser;
        private HttpMachineConnectionInfo m_connectInfo;
        private DJHttpPollParamenter m_receiveParamenter;
        private Boolean m_isParseFinish;
        /// <summary>
        /// Bytes counted for the message now being parsed, checked against
        /// DJConstant.IO_RECEIVE_BUFFER_MAX; reset with m_isParseFinish in OnMessageBegin.
        /// </summary>
        private Int32 m_unParseSize;

        public DJHttpPollParamenter ReceiveParamenter
        {
            get { return m_receiveParamenter; }
        }

        /// <summary>
        /// Must run before ProcessReceive, since the parser is created here with this object as its
        /// callback target.
        /// </summary>
        public int Init()
        {
            int ret = 1;
            m_parser = new HttpParser(this);
            return ret;
        }
        
        //HTTP PROTOCOL FUNCTION
        public Boolean HandlerExist()
        {
            return m_connectInfo != null;
        }

        /// <summary>
        /// Needs a built ReceiveParamenter; the action is compared in upper case because
        /// BuildReceiveParamenter upper-cases it.
        /// </summary>
        public Boolean IsConnect()
        {
            return m_receiveParamenter.Action == "CONNECT";
        }

        /// <summary>
        /// Needs IsZip, an Accept-Encoding header containing "gzip" (looked up in upper case as
        /// CommitHeader stores it) and Unzip 0; a request with "_zip=0" gets Unzip 1 and so no
        /// gzip.
        /// </summary>
        public Boolean IsGzip()
        {
            bool result = false;
            if (!IsZip)
            {
                result = false;
            }
            else
            {
                String ae = FenroDex.GetDataValue(m_connectInfo.Headers, "ACCEPT-ENCODING");
                if (ae.Contains("gzip") && m_receiveParamenter.Unzip == 0)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Fails without parsed parameters, when AllowPaths is set and does not contain the folder,
        /// or when the action is not CONNECT, CMD or DATA; for example AllowPaths "poll,pollhpb"
        /// admits folder "poll" with action CMD.
        /// </summary>
        public Boolean IsPathAuth()
        {
            Boolean result = true;

            if (m_receiveParamenter != null)
            {
                if (!String.IsNullOrEmpty(AllowPaths)
                    && !AllowPaths.Contains(m_receiveParamenter.Folder))
                {
                    result = false;
                }

                String action = m_receiveParamenter.Action;
                if (action != "CONNECT" && action != "CMD" && action != "DATA")
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Binary requests always get octet-stream, even with a callback; text replies are
        /// JavaScript when wrapped in a callback and JSON otherwise.
        /// </summary>
        public String GetSendContentType()
        {
            Boolean isPadding = !String.IsNullOrEmpty(m_receiveParamenter.Padding);
            String contentType = String.Empty;
            if (m_receiveParamenter.Binary == 1)
            {
                contentType = "application/octet-stream";
            }
            else
            {
                contentType = isPadding ? "application/javascript;charset=UTF-8" : "application/json;charset=UTF-8";
            }
            return contentType;
        }

        /// <summary>
        /// For "/app/pollhpb/cmd?_key=k&amp;_zip=0" the action is "CMD" (last segment,
        /// upper-cased), the folder "pollhpb", Binary 1 from the "hpb" ending, Unzip 1 and CmdKey
        /// "k"; "_ctx" gives the context key and "_pad" the callback name.
        /// </summary>
        public void BuildReceiveParamenter()
        {
            DJHttpPollParamenter param = new DJHttpPollParamenter();
            param.Method = m_connectInfo.Method;
            param.Uri = m_connectInfo.RequestUri;

            foreach (KeyValuePair<String, String> kvp in m_connectInfo.Headers)
            {
                String headerKey = kvp.Key;
                String value = kvp.Value;

                param.Headers[headerKey] = value;
            }

            Hashtable paramMap = FenroDex.GetUrlParameter(m_connectInfo.QueryString);
            String[] pathSegments = FenroDex.GetStringSplitArray(m_connectInfo.Path, '/');
            String action = pathSegments.Length > 0 ? pathSegments[pathSegments.Length - 1] : String.Empty;
            String folder = pathSegments.Length > 1 ? pathSegments[pathSegments.Length - 2] : String.Empty;
            action = action.ToUpper();

            param.Action = action;
            param.Folder = folder;
            param.Binary = folder.EndsWith("hpb") ? 1 : 0;
            int iZip = FenroDex.GetDataValueInt(paramMap, "_zip", "1");
            param.Unzip = iZip == 1 ? 0 : 1;

            String padding = FenroDex.GetDataValue(paramMap, "_pad");
            param.Padding = IsCallbackName(padding) ? padding : String.Empty;
            param.ContextKey = FenroDex.GetDataValue(paramMap, "_ctx");
            String key = FenroDex.GetDataValue(paramMap, "_key");
            // One "_key" value is routed by action: CMD fills CmdKey, DATA fills DataKey, and
            // CONNECT gets neither.
            param.CmdKey = action == "CMD" ? key : String.Empty;
            param.DataKey = action == "DATA" ? key : String.Empty;

            // Binary requests use the raw body; text GET requests carry the payload in the "p"
            // query value, encoded as UTF-8; other text requests use the body. A missing body
            // becomes an empty array, so Buffer is never null.
            byte[] buffer = null;
            if (param.Binary == 1)
            {
                buffer = m_connectInfo.BodyBuffer;
            }
            else
            {
                if (m_connectInfo.Method == "GET")
                {
                    String content = FenroDex.GetDataValue(paramMap, "p");
                    buffer = ENCODING.GetBytes(content);
                }
                else
                {
                    buffer = m_connectInfo.BodyBuffer;
                }
            }
            buffer = buffer == null ? new byte[0] : buffer;
            param.Buffer = Convert.ToBase64String(buffer);

            m_receiveParamenter = param;
        }

        /// <summary>
        /// Accepts names whose first character is a letter, "_" or "$" and whose later characters
        /// may also be digits or dots: "cb.on1" passes, while "1cb", "a(b" and an empty name fail.
        /// </summary>
        private static Boolean IsCallbackName(String name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return false;
            }
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                bool ok = c == '_' || c == '$' || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')
                    || (i > 0 && (c == '.' || (c >= '0' && c <= '9')));
                if (!ok)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// With a callback name the bytes become a JSONP call, e.g. padding "cb" and body {"p":1}
        /// give cb({"p":1}); without one the input array is returned unchanged.
        /// </summary>
        public Byte[] BuildPaddingBody(Byte[] sendBuffer)
        {
            Byte[] buffer = sendBuffer;

            if (!String.IsNullOrEmpty(m_receiveParamenter.Padding))
            {
                MemoryStream ms = new MemoryStream();

                Byte[] paddingBuffer = ENCODING.GetBytes(m_receiveParamenter.Padding + "(");
                ms.Write(paddingBuffer, 0, paddingBuffer.Length);
                ms.Write(sendBuffer, 0, sendBuffer.Length);
                paddingBuffer = ENCODING.GetBytes(")");
                ms.Write(paddingBuffer, 0, paddingBuffer.Length);
                
                buffer = ms.ToArray();
                ms.Dispose();
            }

            return buffer;
        }

        public void BuildCompressHeader(Dictionary<String, String> headers)
        {
            if (this.IsGzip())
            {
                headers["Content-Encoding"] = "gzip";
            }
        }
        
        /// <summary>
        /// Used for non-GET replies, where keys travel in X-HPCMD headers and the body is left as
        /// is; empty values add no header.
        /// </summary>
        public void BuildKeyHeader(Dictionary<String, String> headers, String contextKey, String cmdKey, String dataKey, String errorCode)
        {
            if (!String.IsNullOrEmpty(errorCode))
            {
                headers["X-HPCMD-CODE"] = errorCode;
            }

            if (!String.IsNullOrEmpty(contextKey))
            {
                headers["X-HPCMD-CTX"] = contextKey;
            }
            
            if (!String.IsNullOrEmpty(cmdKey))
            {
                headers["X-HPCMD-CMDKEY"] = cmdKey;
            }

            if (!String.IsNullOrEmpty(dataKey))
            {
                headers["X-HPCMD-DATAKEY"] = dataKey;
            }
        }

        /// <summary>
        /// Builds a JSON object from the non-empty values, with the payload inserted raw as a JSON
        /// value: ctx "a", cmdKey "k" and payload [1] give {"ctx":"a","c":"k","p":[1]}. With
        /// nothing set the result is "{}".
        /// </summary>
        public Byte[] BuildKeyBody(Byte[] buffer, String contextKey, String cmdKey, String dataKey, String errorCode)
        {
            Byte[] result = buffer;
            StringBuilder mesg = new StringBuilder();
            String sContent = ENCODING.GetString(buffer);

            if (!String.IsNullOrEmpty(contextKey))
            {
                mesg.AppendFormat("\"ctx\":\"{0}\",", contextKey);
            }

            if (!String.IsNullOrEmpty(cmdKey))
            {
                mesg.AppendFormat("\"c\":\"{0}\",", cmdKey);
            }

            if (!String.IsNullOrEmpty(dataKey))
            {
                mesg.AppendFormat("\"d\":\"{0}\",", dataKey);
            }

            if (!String.IsNullOrEmpty(errorCode))
            {
                mesg.AppendFormat("\"e\":\"{0}\",", errorCode);
            }

            if (!String.IsNullOrEmpty(sContent))
            {
                mesg.AppendFormat("\"p\":{0},", sContent);
            }
            // Each entry ends with a comma, so the trailing one is trimmed before the braces are
            // added.
            String content = mesg.ToString().TrimEnd(new char[]{','});
            mesg.Remove(0, mesg.Length);
            mesg.AppendFormat("{{{0}}}", content);
            result = ENCODING.GetBytes(mesg.ToString());

            return result;
        }

        /// <summary>
        /// Mode 1 marks the bytes as a finished HTTP reply; this class's SendMessage sends mode-1
        /// data without passing it through FrameCreate.
        /// </summary>
        private void SendErrorResponse()
        {
            String responseFormat = IsSecure ? m_responseError : m_responseError;
            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat(responseFormat, m_allowOrigin);
            Byte[] buffer = ENCODING.GetBytes(mesg.ToString());
           
            DJEventContent sendEvent;
            sendEvent = new DJEventContent();
            sendEvent.Head.EventName = "SEND";
            sendEvent.Head.Mode = 1;
            sendEvent.Obj = buffer;
            Peer.SendMessage(sendEvent.Head, FenroDex.GetDJEventItemMap(sendEvent));
        }

        private void SendOptionsResponse()
        {
            String responseFormat = IsSecure ? m_responseOptions : m_responseOptions;
            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat(responseFormat, m_allowOrigin);
            Byte[] buffer = ENCODING.GetBytes(mesg.ToString());

            DJEventContent sendEvent;
            sendEvent = new DJEventContent();
            sendEvent.Head.EventName = "SEND";
            sendEvent.Head.Mode = 1;
            sendEvent.Obj = buffer;
            Peer.SendMessage(sendEvent.Head, FenroDex.GetDJEventItemMap(sendEvent));
        }

        //return: -1 error -2 size error
        public int ProcessReceive(Byte[] buffer)
        {
            int result = 1;

            int count = buffer.Length;
            m_unParseSize += count;

            //decode
            if (count != m_parser.Execute(new ArraySegment<byte>(buffer, 0, count)))
            {
                result = -1;
            }
            else if (!m_isParseFinish && m_unParseSize > DJConstant.IO_RECEIVE_BUFFER_MAX)
            {
                result = -2;
            }
            else if(m_isParseFinish)
            {
                //FIRE
                m_parser.Execute( new ArraySegment<Byte>());

                //PATH AUTH
                if (!this.IsPathAuth())
                {
                    SendErrorResponse();
                }
                else if (this.m_connectInfo.Method == "OPTIONS")
                {//CHROME OPTIONS REQUEST
                    SendOptionsResponse();
                }
                else
                {
                    if (this.IsConnect())
                    {
                        OnOpen();
                    }
                    else
                    {
                        // The payload was stored as Base64 in BuildReceiveParamenter and is turned
                        // back into bytes here.
                        Byte[] bufferReceive = Convert.FromBase64String(m_receiveParamenter.Buffer);
                        if (bufferReceive != null)
                        {
                            OnReceive(bufferReceive);
                        }
                    }
                }
            }

            if (result < 1)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJHttpPollProtocol::SendMessage Error ({0})", result);
                Peer.GenerateLogMessage(mesg);
                FenroDex.Log(mesg);
            }
            
            return result;
        }
        
        /// <summary>
        /// data is a comma list read by position as context key, cmd key, data key and error code;
        /// "a,k" gives context "a" and cmd key "k". Keys go into the body for GET and into headers
        /// otherwise. Padding is applied before gzip, and Content-Length is taken from the final
        /// bytes.
        /// </summary>
        public byte[] FrameCreate(byte[] buffer, string data)
        {
            byte[] buffersend = new byte[0];
            string[] keys = FenroDex.GetStringSplitArray(data, ',');
            string contextKey = keys.Length > 0 ? keys[0] : string.Empty;
            string cmdKey = keys.Length > 1 ? keys[1] : string.Empty;
            string dataKey = keys.Length > 2 ? keys[2] : string.Empty;
            string errorCode = keys.Length > 3 ? keys[3] : string.Empty;

            Dictionary<string, string> headers = new Dictionary<string, string>();

            //BUILD BODY
            byte[] sendBuffer = buffer;

            if (this.m_connectInfo.Method == "GET")
            {
                sendBuffer = this.BuildKeyBody(sendBuffer, contextKey, cmdKey, dataKey, errorCode);
            }
            else
            {
                this.BuildKeyHeader(headers, contextKey, cmdKey, dataKey, errorCode);
            }
            sendBuffer = this.BuildPaddingBody(sendBuffer);

            //gzip
            this.BuildCompressHeader(headers);
            // The bytes pass through FenroDex.GunZipMessage under the same condition that added
            // the Content-Encoding header.
            if (this.IsGzip())
            {
                sendBuffer = FenroDex.GunZipMessage(sendBuffer);
            }

            //BUILD RESPONSE HEADER
            StringBuilder mesg = new StringBuilder();
            
            String responseFormat = IsSecure ? m_responseOK : m_responseOK;
            mesg.AppendFormat(responseFormat, GetSendContentType(), sendBuffer.Length, m_allowOrigin);
            foreach (KeyValuePair<string, string> kvp in headers)
            {
                mesg.AppendFormat("{0}: {1}\r\n", kvp.Key, kvp.Value);
            }
            // The blank line ends the header block, which the format string left open.
            mesg.AppendFormat("\r\n");

            Byte[] buffersendHeader = ENCODING.GetBytes(mesg.ToString());

            MemoryStream buffersend_ms = new MemoryStream();
            buffersend_ms.Write(buffersendHeader, 0, buffersendHeader.Length);
            buffersend_ms.Write(sendBuffer, 0, sendBuffer.Length);

            buffersend = buffersend_ms.ToArray();
            buffersend_ms.Dispose();

            return buffersend;
        }
        
        /// <summary>
        /// The event object may be a byte array or a DJBufferStreamResource read out with GetAll;
        /// mode 0 frames it with head.Mesg as the key list, and any other mode sends the bytes as
        /// they are. A failed send is logged with the sizes.
        /// </summary>
        public int SendMessage(DJEventHead head, Hashtable itemMap, ref Byte[] sendBuffer)
        {
            int result = -1;

            DJEventContent djSendContent = FenroDex.GetDJEventContent(head, itemMap);
            byte[] buffer = djSendContent.Obj as byte[];
            if (buffer == null)
            {
                DJBufferStreamResource streamBuffer = djSendContent.Obj as DJBufferStreamResource;
                if (streamBuffer != null)
                {
                    buffer = streamBuffer.GetAll();
                }
            }

            if (buffer != null)
            {
                String mesg = head.Mesg;
                int mode = head.Mode;
                sendBuffer = mode == 0 ? this.FrameCreate(buffer, mesg) : buffer;
            }

            if (sendBuffer != null)
            {
                int bytesLength = sendBuffer.Length;
                int sended = Peer.Send(sendBuffer, 0, bytesLength, 0);
                if (sended < 1)
                {
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJHttpLongPollingProtocol::SendMessage Error (LEN:{0}) (SIZE:{1})", sended, bytesLength);
                    Peer.GenerateLogMessage(mesg);
                    FenroDex.Log(mesg);
                }
            }

            return result;
        }

        /// <summary>
        /// Each new request gets a fresh connection info, so headers and body of the previous
        /// request do not carry over.
        /// </summary>
        public void OnMessageBegin(HttpMachine.HttpParser parser)
        {
            m_connectInfo = new HttpMachineConnectionInfo();
            m_isParseFinish = false;
            m_unParseSize = 0;
        }

        /// <summary>
        /// Joins body segments in order, e.g. pieces of 3 and 5 bytes into one 8-byte array; with
        /// no body BodyBuffer stays unset. The buffer is set before BuildReceiveParamenter reads
        /// it, and the finish flag tells ProcessReceive to dispatch.
        /// </summary>
        public void OnMessageEnd(HttpMachine.HttpParser parser)
        {
            List<ArraySegment<byte>> body = m_connectInfo.Body;
            int datasLength = body.Aggregate<ArraySegment<byte>, int>(0, (s, b) => s + b.Count);

            if (datasLength > 0)
            {
                byte[] bodyBuffer = new byte[datasLength];
                int index = 0;
                foreach (ArraySegment<byte> segmentBody in body)
                {
                    Buffer.BlockCopy(segmentBody.Array, segmentBody.Offset, bodyBuffer, index, segmentBody.Count);
                    index += segmentBody.Count;
                }
                m_connectInfo.BodyBuffer = bodyBuffer;
            }

            m_isParseFinish = true;
            BuildReceiveParamenter();
        }

        /// <summary>
        /// A name and value pair is stored only when the next name arrives or headers end; a
        /// pending name whose value is still empty is replaced, not stored.
        /// </summary>
        public void OnHeaderName(HttpMachine.HttpParser parser, string name)
        {
            if (!String.IsNullOrEmpty(m_connectInfo.HeaderValue))
                CommitHeader();
            m_connectInfo.HeaderName = name;
        }

        public void OnHeaderValue(HttpMachine.HttpParser parser, string value)
        {
            if (String.IsNullOrEmpty(m_connectInfo.HeaderName))
                throw new Exception("Got header value without name.");
            m_connectInfo.HeaderValue = value;
        }

        /// <summary>
        /// Commits the last pending header, which no following name would otherwise flush.
        /// </summary>
        public void OnHeadersEnd(HttpMachine.HttpParser parser)
        {
            m_connectInfo.OnHeadersEndCalled = true;
            if (!String.IsNullOrEmpty(m_connectInfo.HeaderValue))
                CommitHeader();

            m_connectInfo.VersionMajor = parser.MajorVersion;
            m_connectInfo.VersionMinor = parser.MinorVersion;

            m_connectInfo.ShouldKeepAlive = parser.ShouldKeepAlive;
        }

        /// <summary>
        /// Names are stored in upper case so lookups such as "ACCEPT-ENCODING" ignore case; a
        /// repeated header keeps its last value.
        /// </summary>
        void CommitHeader()
        {
            m_connectInfo.Headers[m_connectInfo.HeaderName.ToUpper()] = m_connectInfo.HeaderValue;
            m_connectInfo.HeaderName = m_connectInfo.HeaderValue = null;
        }

        /// <summary>
        /// Segments are collected as given and joined into one array in OnMessageEnd.
        /// </summary>
        public void OnBody(HttpMachine.HttpParser parser, ArraySegment<byte> data)
        {
            m_connectInfo.Body.Add(data);
        }

        public void OnMethod(HttpMachine.HttpParser parser, string method)
        {
            m_connectInfo.Method = method;
        }

        public void OnRequestUri(HttpMachine.HttpParser parser, string requestUri)
        {
            m_connectInfo.RequestUri = requestUri;
        }

        public void OnPath(HttpMachine.HttpParser parser, string path)
        {
            m_connectInfo.Path = path;
        }

        public void OnFragment(HttpMachine.HttpParser parser, string fragment)
        {
            m_connectInfo.Fragment = fragment;
        }

        public void OnQueryString(HttpMachine.HttpParser parser, string queryString)
        {
            m_connectInfo.QueryString = queryString;
        }
    }

}
