/*
 * Manages one TCP peer for a web-service client. InitializeService reads the config node, builds a
 * MELVINIXAsyncConnectServer, adds one channel keyed by m_peerKey, and sets up async request
 * processors if an AsyncRequestProcessors node exists. Each request becomes a token plus an
 * absolute URL, packed by DJWebServiceSocketListener.CreateMessageBuffer and sent to that peer.
 * The sync path blocks on a container future keyed by the token until DJWebServiceClientConnect
 * completes it. The async path hands a request object to the processors, which the channel feeds
 * through SetResponse and SetSendError. InitializeService must run before StartService and before
 * any request.
 */
using System;
using System.Text;
using System.Threading;
using System.Collections;
using System.Xml;
using ZentaVio.IO;


namespace ZentaVio.WebService
{
    public class DJWebServiceClientConnectManager : DJService
    {
        /// <summary>
        /// Shared by both request paths through CheckConnection, so only the first call with a
        /// positive try count waits for the connection.
        /// </summary>
        private bool m_firstGet = true;

        /// <summary>
        /// Counter passed by reference to FenroDex.GetToken to derive each request's token.
        /// </summary>
        private int m_token = 0;
        private string m_remoteIP = string.Empty;
        private string m_remotePort = string.Empty;
        /// <summary>
        /// Key under which the channel is registered and looked up. Every send and status query
        /// goes through it.
        /// </summary>
        private string m_peerKey = "1000";

        private int m_maxConnection = 100000;
        /// <summary>
        /// Milliseconds the sync path waits for a reply. The queryTimeout attribute overrides it.
        /// </summary>
        private int m_queryTimeout = 10000;
        private string m_logFolder = string.Empty;

        private System.Text.Encoding m_encode = null;
        private DJFutureManager<string> m_futures = new DJFutureManager<string>();
        private DJAsyncRequestProcessors m_requestProcessors = null;
        private ZentaVio.IO.MELVINIXAsyncConnectServer<ZentaVio.IO.DJSocketAsyncResourceManager, DJWebServiceClientConnect> m_connectServer = null;

        public ZentaVio.IO.MELVINIXAsyncConnectServer<ZentaVio.IO.DJSocketAsyncResourceManager, DJWebServiceClientConnect> ConnectServer
        {
            get { return m_connectServer; }
        }

        public DJFutureManager<string> Futures
        {
            get { return m_futures; }
        }

        public System.Text.Encoding Encode
        {
            get { return m_encode; }
        }

        public string PeerKey
        {
            get { return m_peerKey; }
        }

        public string RemoteIP
        {
            get { return m_remoteIP; }
        }

        public DJAsyncRequestProcessors RequestProcessors
        {
            get { return m_requestProcessors; }
        }

        public string LogFolder
        {
            get { return m_logFolder; }
            set { m_logFolder = value; }
        }


        public override int InitializeService()
        {

            XmlNode confNode = Config.ConfNode;

            // Writes sendAliveTime onto the config node before the connect server and the channel
            // are configured from that node.
            FenroDex.SetAttribute(confNode, "sendAliveTime", DJConstant.EVENT_ALIVE_TIMEOUT.ToString());

            m_remoteIP = "http://"+FenroDex.GetDataValue(confNode, "remoteIP", string.Empty);
            m_remotePort = FenroDex.GetDataValue(confNode, "remotePort", string.Empty);
            m_queryTimeout = FenroDex.GetDataValueInt(confNode, "queryTimeout", m_queryTimeout.ToString());

            string encoding = FenroDex.GetDataValue(confNode, "encoding", "big5");
            // Defaults to big5 when no encoding attribute is given. A name the platform does not
            // know makes GetEncoding throw.
            m_encode = System.Text.Encoding.GetEncoding(encoding);

            MELVINIXConnConfig connConfig = new MELVINIXConnConfig();
            connConfig.MaxConnection = m_maxConnection;
            connConfig.SendBufferSize = FenroDex.GetDataValueInt(confNode, "sendBufferSize", DJConstant.IO_SEND_BUFFER_SIZE.ToString());
            connConfig.ReceiveBufferSize = FenroDex.GetDataValueInt(confNode, "receiveBufferSize", DJConstant.IO_RECEIVE_BUFFER_SIZE.ToString());

            m_connectServer = new ZentaVio.IO.MELVINIXAsyncConnectServer<ZentaVio.IO.DJSocketAsyncResourceManager, DJWebServiceClientConnect>();
            m_connectServer.ConnConfig = connConfig;
            m_connectServer.Config.SetConfig(confNode);
            m_connectServer.InitializeTask();

            // Only this one channel is created here. Later channels come from
            // DJWebServiceClientConnect.Close.
            DJWebServiceClientConnect conn = CreateConnect(confNode);
            m_connectServer.Container.AddChannel(conn);

            #region Request Processor
            // Without this child node, m_requestProcessors stays null, and the async methods,
            // SetResponse and SetSendError do nothing.
            XmlNode node = confNode.SelectSingleNode("AsyncRequestProcessors");
            if (node != null)
            {
                m_requestProcessors = new DJAsyncRequestProcessors();
                m_requestProcessors.Config.SetConfig(node);
                // LogFolder is copied at this moment, so setting it after initialization does not
                // reach the processors.
                m_requestProcessors.LogFolder = m_logFolder;

                m_requestProcessors.Server = this;
                m_requestProcessors.InitializeTask();
            }

            #endregion            

            return 1;
        }

        /// <summary>
        /// Builds a channel from a config node but does not register it; the caller adds it to the
        /// container. Every channel gets m_peerKey, so a replacement is found under the same key.
        /// </summary>
        public DJWebServiceClientConnect CreateConnect(XmlNode node)
        {
            DJWebServiceClientConnect connect = null;

            MELVINIXConnConfig connConfig = new MELVINIXConnConfig();
            connConfig.MaxConnection = m_maxConnection;
            connConfig.RemoteIP = FenroDex.GetDataValue(node, "remoteIP", string.Empty);
            // The port defaults to 0 when the attribute is absent.
            connConfig.RemotePort = FenroDex.GetDataValueInt(node, "remotePort", "0");
            connConfig.SendBufferSize = FenroDex.GetDataValueInt(node, "sendBufferSize", DJConstant.IO_SEND_BUFFER_SIZE.ToString());
            connConfig.ReceiveBufferSize = FenroDex.GetDataValueInt(node, "receiveBufferSize", DJConstant.IO_RECEIVE_BUFFER_SIZE.ToString());

            DJWebServiceClientConnect conn = new DJWebServiceClientConnect();
            conn.ConnectManager = this;

            conn.ConnConfig = connConfig;
            conn.Config.SetConfig(node);
            conn.Key = m_peerKey;

            connect = conn;

            return connect;
        }

        public override int StartService()
        {
            #region Request Processor            
            // The processors start before the connect server, and FinishService stops them after
            // it.
            if (m_requestProcessors != null)
            {                
                m_requestProcessors.StartTask(1);
            }
            #endregion

            m_connectServer.StartTask(1);         
            return 1;
        }

        public override int SuspendService(int value)
        {
            m_connectServer.SuspendTask(value);

            #region Request Processor
            if (m_requestProcessors != null)
            {
                m_requestProcessors.SuspendTask(value);
            }
            #endregion

            return 1;
        }
        public override int FinishService()
        {
            m_connectServer.FinishTask();

            #region Request Processor
            if (m_requestProcessors != null)
            {
                m_requestProcessors.FinishTask();
            }
            #endregion
            return 1;
        }
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJWebServiceClientConnectManager>");

            #region Requestor
            if (m_requestProcessors != null)
            {
                m_requestProcessors.GetMonitorInfo(mesg, type);
            }
            #endregion

            #region ServerConnect
            m_connectServer.GetMonitorInfo(mesg, type);
            #endregion

            mesg.AppendFormat("</DJWebServiceClientConnectManager>");

            return 1;
        }

        /// <summary>
        /// Returns the channel's Status, or -1 when no channel is registered under the peer key.
        /// Callers treat 1 as connected.
        /// </summary>
        public int GetConnectStatus()
        {
            int status = -1;

            DJWebServiceClientConnect connect = m_connectServer.GetPeerByKey(m_peerKey);
            status = (connect != null) ? connect.Status : -1;

            return status;
        }

        /// <summary>
        /// Returns an empty string when no channel is registered.
        /// </summary>
        public string GetConnectLocalIP()
        {
            string localIP = "";

            DJWebServiceClientConnect connect = m_connectServer.GetPeerByKey(m_peerKey);
            if (connect != null)
            {
                localIP = connect.SocketBase.LocalAddress;
            }

            return localIP;
        }

        /// <summary>
        /// Sync request with no connection check and no initial wait.
        /// </summary>
        public int GetResponseSync(string request, StringBuilder responseSB)
        {
            return GetResponseSync(false, 0, request, responseSB);
        }

        /// <summary>
        /// Returns 1 and appends the reply text on success. Returns -3 when the check fails or no
        /// reply arrives within m_queryTimeout, and 0 when an exception is thrown.
        /// </summary>
        public int GetResponseSync(bool check, int tryCount, string request, StringBuilder responseSB)
        {
            int error = 0;

            try
            {
                CheckConnection(tryCount);

                string html = null;
                // With check true and the peer not connected, nothing is sent, html stays null,
                // and the result is -3.
                if (!check || GetConnectStatus() == 1)
                {
                    StringBuilder sb = new StringBuilder();

                    string token = FenroDex.GetToken(ref m_token);

                    // A request already starting with "http" is used as is; any other request is
                    // appended to m_remoteIP.
                    string url = request.StartsWith("http") ? request : m_remoteIP + request;

                    byte[] tokenBuffer = DJConstant.ENCODING.GetBytes(token);
                    byte[] urlBuffer = DJConstant.ENCODING.GetBytes(url);

                    byte[] buffer = DJWebServiceSocketListener.CreateMessageBuffer(tokenBuffer, urlBuffer);

                    // The future for this token is created before the message is sent, so a reply
                    // that comes at any point after the send has an entry to complete.
                    m_connectServer.Container.Futures.InitFuture(token);

                    DJEventContent content = new DJEventContent();
                    content.Obj = buffer;

                    m_connectServer.SendMessageByKey(m_peerKey, content);

                    // Blocks for up to m_queryTimeout ms. A send error completes the future with
                    // null, which also ends as -3.
                    html = m_connectServer.Container.Futures.GetFuture(token, m_queryTimeout) as string;

                    // Removes this token's entry whether or not a reply arrived.
                    m_connectServer.Container.Futures.ClearFuture(token);
                }


                if (html == null)
                {
                    error = -3;
                }
                else
                {
                    responseSB.Append(html);
                    error = 1;
                }
            }
            catch (Exception e)
            {
                StringBuilder log = new StringBuilder();
                log.AppendFormat("DJWebServiceClientConnectManager::GetResponseSync() Error");
                FenroDex.LogException(log, e);
            }

            return error;
        }

        /// <summary>
        /// Async variant that reports into the caller's request object. The processors work on
        /// their own DJAsyncRequestClientWebService, and its results are copied onto request before
        /// callback runs. When no processors are configured, nothing is sent and callback is never
        /// called.
        /// </summary>
        public void GetResponseAsync(bool check, int tryCount, string url, DJAsyncRequest request, DJAsyncRequestCallback callback)
        {
            #region Request Processor
            if (m_requestProcessors != null)
            {
                CheckConnection(tryCount);

                StringBuilder sb = new StringBuilder();

                string token = FenroDex.GetToken(ref m_token);

                url = url.StartsWith("http") ? url : m_remoteIP + url;

                DJAsyncRequestClientWebService clientRequest = new DJAsyncRequestClientWebService();
                clientRequest.Timeout = request.Timeout;
                clientRequest.Id = token;
                clientRequest.Body = url;
                clientRequest.Performances = new Hashtable();
                clientRequest.ConnectManager = this;

                // A failed check skips the processors and calls back at once with mode 1 and code
                // "-100".
                if (check && GetConnectStatus() != 1)
                {
                    clientRequest.Code = "-100";
                    clientRequest.ErrMesg = "Connection Error";
                    CopyFromClientRequest(clientRequest, request);
                    callback(1, request);
                }
                else
                {
                    m_requestProcessors.SetRequest(clientRequest, delegate(int mode, DJAsyncRequest requestObj)
                        {
                            CopyFromClientRequest(requestObj, request);
                            callback(mode, request);
                        }
                    );
                }
            }
            #endregion
        }

        /// <summary>
        /// Same flow as the overload above, except that the callback receives the internal
        /// clientRequest itself and the timeout comes from the argument.
        /// </summary>
        public void GetResponseAsync(bool check, int tryCount, string url, int timeout, DJAsyncRequestCallback callback)
        {
            #region Request Processor
            if (m_requestProcessors != null)
            {
                CheckConnection(tryCount);

                StringBuilder sb = new StringBuilder();

                string token = FenroDex.GetToken(ref m_token);

                url = url.StartsWith("http") ? url : m_remoteIP + url;

                DJAsyncRequestClientWebService clientRequest = new DJAsyncRequestClientWebService();
                clientRequest.Timeout = timeout;
                clientRequest.Id = token;
                clientRequest.Body = url;
                clientRequest.Performances = new Hashtable();
                clientRequest.ConnectManager = this;

                if (check && GetConnectStatus() != 1)
                {
                    clientRequest.Code = "-100";
                    clientRequest.ErrMesg = "Connection Error";                    
                    callback(1, clientRequest);
                }
                else
                {
                    m_requestProcessors.SetRequest(clientRequest, callback);
                }
            }
            #endregion
        }

        /// <summary>
        /// Sleeps 1 ms per try until status is 1 or count runs out, but only on the first call with
        /// count &gt; 0; later calls return at once. Example: count 50 allows at most 50 tries,
        /// then logs the last status seen.
        /// </summary>
        private void CheckConnection(int count)
        {          
            if (m_firstGet && count > 0)
            {
                int status = -1;
                m_firstGet = false;
                while ((status = GetConnectStatus()) != 1 && count > 0)
                {
                    System.Threading.Thread.Sleep(1);
                    count--;
                }

                string log = string.Format("DJWebServiceClientConnectManager::CheckConnection() {0}:{1} FirstGet ConnectStatus:[{2}] ConnectLocalPort:[{3}]\r\n", m_remoteIP, m_remotePort, status, GetConnectLocalIP());
                FenroDex.Log(log);
            }
        }


        /// <summary>
        /// Queues an error task for the token on the processors' Processor. The channel calls this
        /// when a send fails.
        /// </summary>
        public void SetSendError(string token, string errorCode, string errorMesg)
        {

            #region Request Processor
            if (m_requestProcessors != null)
            {
                DJAsyncRequestProcessor processor = m_requestProcessors.Processor;
                m_requestProcessors.AddTask(processor, errorCode, null, token, string.Empty, errorCode, errorMesg);
            }
            #endregion
        }

        /// <summary>
        /// Queues the raw reply body under the token on the processors' Processor. The channel
        /// calls this for each well-framed reply.
        /// </summary>
        public void SetResponse(string token, byte[] buffer)
        {
            #region Request Processor
            if (m_requestProcessors != null)
            {
                DJAsyncRequestProcessor processor = m_requestProcessors.Processor;
                m_requestProcessors.AddTask(processor, string.Empty, buffer, token, string.Empty, string.Empty, string.Empty);
            }
            #endregion
        }

        /// <summary>
        /// Copies the result fields onto the caller's object and appends clientRequest's log rather
        /// than replacing it, so request keeps its identity and its earlier log text.
        /// </summary>
        private void CopyFromClientRequest(DJAsyncRequest clientRequest, DJAsyncRequest request)
        {
            request.Id = clientRequest.Id;
            request.Code = clientRequest.Code;
            request.ErrMesg = clientRequest.ErrMesg;
            request.Performances = clientRequest.Performances;
            request.SendData = clientRequest.SendData;
            request.ReceiveObj = clientRequest.ReceiveObj;
            request.ReceiveData = clientRequest.ReceiveData;

            request.Processor = clientRequest.Processor;
            request.BeginTimeTick = clientRequest.BeginTimeTick;
            request.EndTimeTick = clientRequest.EndTimeTick;            
            request.Cost = clientRequest.Cost;
            request.LogSB.Append(clientRequest.LogSB);
        }
    }
}
