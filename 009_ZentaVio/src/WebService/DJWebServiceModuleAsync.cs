/*
 * Module base for requests that are answered by asynchronous back-end calls. ProcessContent counts
 * the request against the pool when the pool type is "1" with a positive high-water mark, then
 * calls the ProcessContentExt hook, from which a subclass can send requests through SendRequest or
 * SendRequests to the processors named by asyncId. When those finish or time out, their callbacks
 * build the output through ReceiveResponse(s) or a timeout error. ExecuteFinsishExt then releases
 * the pool count and the Server sends the response. The class also builds XML OK and error
 * envelopes in the response encoding and serves canned simulate files configured per event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.IO;

namespace ZentaVio.WebService
{
    //异步处理
    //当前另外一种模式是基于COMET的长轮询模式,客户端等待服务器相应返回.
    //1.模块为无状态,
    //2.有状态模块,wsContext中带了附加信息
    
    /// <summary>
    /// 1.发送请求sendRequest
    /// 2.接受请求receiveResponse
    /// </summary>
    public class DJWebServiceModuleAsync:DJWebServiceModuleBase
    {
        /// <summary>
        /// Maps a Simulate id from config to its file attribute; the lookups below key this by
        /// event name.
        /// </summary>
        Dictionary<string, string> m_simulates = new Dictionary<string, string>();
        /// <summary>
        /// This and the next two maps are caches keyed by the mapped file value, filled on first
        /// use and kept for the module's lifetime.
        /// </summary>
        Dictionary<string, string> m_simulateMesgs = new Dictionary<string, string>();
        Dictionary<string, byte[]> m_simulateBuffers = new Dictionary<string, byte[]>();
        Dictionary<string, string> m_simulateString = new Dictionary<string, string>();
        /// <summary>
        /// UTF-8 unless Init finds an encoding in the module config or on the Server.
        /// </summary>
        Encoding m_encoding = Encoding.UTF8;
        /// <summary>
        /// 指向异步消息ID
        /// </summary>
        string m_asyncId = string.Empty;         
        string m_stopOperation = string.Empty;
               
        public Encoding Encoding
        {
            get
            {
                return m_encoding;
            }
            set
            {
                m_encoding = value;
            }
        }

        public string AsyncId
        {
            get
            {
                return m_asyncId;
            }
            set
            {
                m_asyncId = value;
            }
        }

        public override int Init()
        {
            //初始化模拟
            XmlNode node = Config.ConfNode;
            // Config.ConfNode must be non-null here, since SelectNodes is called on it before
            // base.Init runs.
            XmlNodeList nodes = node.SelectNodes("Simulates/Simulate");
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode sn = nodes[i];
                string simulateId = FenroDex.GetDataValue(sn, "id", string.Empty);
                string simulateFile = FenroDex.GetDataValue(sn, "file", string.Empty);
                // Entries missing either attribute are skipped; a repeated id keeps the last file
                // listed.
                if (!string.IsNullOrEmpty(simulateId) && !string.IsNullOrEmpty(simulateFile))
                {
                    //对应的配置
                    m_simulates[simulateId] = simulateFile;
                }
            }

            m_asyncId = FenroDex.GetDataValue(node, "asyncId");
            string encoding = FenroDex.GetDataValue(node, "encoding");
            // Precedence is the module's encoding attribute, then Server.XmlEncoding, then UTF-8;
            // an unknown name makes Encoding.GetEncoding throw and Init fail.
            if (!string.IsNullOrEmpty(encoding))
            {
                m_encoding = Encoding.GetEncoding(encoding);
            }
            else
            {
                if (!string.IsNullOrEmpty(Server.XmlEncoding))
                {
                    m_encoding = Encoding.GetEncoding(Server.XmlEncoding);
                }
            }

            m_stopOperation = FenroDex.GetDataValue(Config.ConfNode, "stopOperation");

            return base.Init();
        }

        public override bool IsStopOperation()
        {
            bool result = false;
            // An empty stopOperation means the module never stops; otherwise the Server decides
            // using that name.
            if (!string.IsNullOrEmpty(m_stopOperation))
            {
                result = Server.IsStopOperation(m_stopOperation);
            }
            return result;
        }

        public override int CheckContent(DJWebServiceContext wsContent)
        {
            int result = 1;

            int flag = 1;
            Hashtable queryRaw = wsContent.QueryMap;

            if (flag > 0)
            {
                // Delegates to CheckContentExt, whose return at or below 0 makes Execute skip
                // processing.
                result = CheckContentExt(wsContent);
            }
            
            return result;
        }

        public virtual int CheckContentExt(DJWebServiceContext wsContent)
        {
            return 1;
        }

        public override void ProcessContent(DJWebServiceContext wsContent)
        {
            // Takes a pool slot that must be released exactly once through ExecuteFinsishExt,
            // which every completion path below calls under the same condition.
            if (PoolProcessor.PoolType == "1" && PoolProcessor.HightWaterMark > 0)
            {
                Server.AddPoolCount(PoolProcessor.ID);
            }
            try
            {
                ProcessContentExt(wsContent);
            }
            catch (Exception e)
            {
                //模块内部的未知错误
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWebServiceModuleAsync::ProcessContent() Error");
                Server.LogExceptionMessage(sb.ToString(), e);

                // Code -3000 marks exceptions thrown synchronously by ProcessContentExt, while
                // -3001 and -3002 mark failures in the single and group callbacks, so logs show
                // where a failure happened.
                string code = "-3000";
                string errMesg = "Exception";
                Encoding encoding = GetResponseEncoding(wsContent);
                string output = CreateErrorOutput(wsContent, code, errMesg, string.Empty);
                byte[] buffer = encoding.GetBytes(output);
                // Releases the pool slot taken above before the error response is sent.
                ExecuteFinsishExt(wsContent, buffer);
                Server.ProcessResponse(wsContent);
            }
        }

        public virtual void ProcessContentExt(DJWebServiceContext wsContent)
        {
           
        }

        //EXECUTE_FINISH 消息处理
        public virtual void ExecuteFinsishExt(DJWebServiceContext wsContent, byte[] buffer)
        {
            //等待请求结束
            if (PoolProcessor.PoolType == "1" && PoolProcessor.HightWaterMark > 0)
            {
                // Mirrors the increment in ProcessContent under the same condition, then passes
                // the buffer to ExecuteFinsish.
                Server.RemovePoolCount(PoolProcessor.ID);
            }
            ExecuteFinsish(wsContent, buffer);
        }

        /// <summary>
        /// Hook for a completed single request. An empty return sends no response from
        /// ProcessSendRequestFinish and releases no pool slot, so the subclass must finish the
        /// request itself.
        /// </summary>
        public virtual string ReceiveResponse(string eventName, DJAsyncRequest request)
        {
            return string.Empty;
        }

        public virtual string ReceiveResponses(string eventName, DJAsyncRequests requests)
        {
            return string.Empty;
        }

        public void SendRequest(DJAsyncRequest request)
        {
            // A zero timeout is replaced by the module's TaskTimeout, which defaults to 10000 from
            // config.
            request.Timeout = request.Timeout == 0 ? TaskTimeout : request.Timeout;
            // When CheckSendRequest returns false the request is not sent and no callback will
            // follow.
            if (CheckSendRequest(request))
            {
                DJAsyncRequestProcessors requestProcessors = Server.GetAsyncRequestProcessors(m_asyncId);
                if (requestProcessors == null)
                {
                    Server.LogInfoMessage(string.Format("DJWebServiceModuleAsync::SendRequest Error,classType:[{0}] asyncID:[{1}]",this.GetType(), m_asyncId));
                }
                // The processors call back with a mode and the request, and the work continues in
                // ProcessSendRequestFinish.
                requestProcessors.SetRequest(request, 
                    (int mode, DJAsyncRequest newRequest) => 
                    {
                        ProcessSendRequestFinish(mode, newRequest);
                    });
            }
  
        }

        public virtual bool CheckSendRequest(DJAsyncRequest request)
        {
            return true;
        }

        /// <summary>
        /// DJAsyncRequestProcessor完成或超时时调用
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="request"></param>
        public void ProcessSendRequestFinish(int mode, DJAsyncRequest request)
        {
            // SendToken must carry the originating context; the response and the log both go to
            // it.
            DJWebServiceContext wsContent = request.SendToken as DJWebServiceContext;
            try
            {
                // The receive data is converted and logged before the outcome is decided, so
                // timeouts are logged as well.
                request.ConvertReceive();
                if (wsContent.LogLevel > 0)
                {
                    request.CreateReceiveLog("\r\n", request.LogSB, string.Empty);               
                }
                Server.GetPerfInfoLog(request.LogSB, request);
                wsContent.Log = string.Format("{0}{1}", wsContent.Log, request.LogSB.ToString());
                // Success is mode above 0 or TimeoutMode 1; for example mode 0 with TimeoutMode 0
                // takes the timeout branch.
                if (request.TimeoutMode == 1 || mode > 0)
                {
                    string output = ReceiveResponse(request.EventName, request);
                    if (!string.IsNullOrEmpty(output))
                    {
                        if (wsContent.LogLevel > 0)
                        {
                            wsContent.Log = string.Format("{0}\r\nResponse:[{1}]", wsContent.Log, output);
                        }
                        Encoding encoding = GetResponseEncoding(wsContent);
                        byte[] buffer = encoding.GetBytes(output);
                        ExecuteFinsishExt(wsContent, buffer);

                        Server.ProcessResponse(wsContent);
                    }
                }
                else
                {
                    //超时
                    string code = DJWebService.ERROR_TIMEOUT_NONE;
                    string errMesg = Server.GetErrorMessage(code);
                    // The timeout reply uses ERROR_TIMEOUT_NONE with the Server's text for that
                    // code, encoded in the response encoding.
                    byte[] buffer = CreateErrorOutputByte(wsContent, code, errMesg, string.Empty);
                    ExecuteFinsishExt(wsContent, buffer);
                    Server.ProcessResponse(wsContent);
                }
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWebServiceModuleAsync::ProcessSendRequestFinish() Error");
                Server.LogExceptionMessage(sb.ToString(), e);
                //模块内部的未知错误
                string code = "-3001";
                string errMesg = "Exception";
                Encoding encoding = GetResponseEncoding(wsContent);
                string output = CreateErrorOutput(wsContent, code, errMesg, string.Empty);
                byte[] buffer = encoding.GetBytes(output);
                if (wsContent.LogLevel > 0)
                {
                    wsContent.Log = string.Format("{0}\r\nResponse:[{1}]", wsContent.Log, output);
                }
                ExecuteFinsishExt(wsContent, buffer);
                Server.ProcessResponse(wsContent);
            }
        }

        public void SendRequests(DJAsyncRequests requestObjs,  List<DJAsyncRequest> requests)
        {
            // One timeout covers the whole group; zero falls back to TaskTimeout.
            requestObjs.Timeout = requestObjs.Timeout == 0 ? TaskTimeout : requestObjs.Timeout;
            DJAsyncRequestProcessors requestProcessors = Server.GetAsyncRequestProcessors(m_asyncId);
            if (requestProcessors == null)
            {
                Server.LogInfoMessage(string.Format("DJWebServiceModuleAsync::SendRequests Error,classType:[{0}] asyncID:[{1}]", this.GetType(), m_asyncId));
            }
            requestProcessors.SetRequests(requestObjs, requests, 
                (int mode, DJAsyncRequests newRequests) => 
                { 
                    ProcessSendRequestsFinish(mode, newRequests);
                });
        }

        private void ProcessSendRequestsFinish(int mode, DJAsyncRequests requests)
        {
            // Stays null until a request is enumerated, which lets the catch block tell whether a
            // context is available for an error reply.
            DJWebServiceContext wsContent = null;
            try
            {
                if (requests.TimeoutMode == 1 || mode > 0)
                {
                    // Each request's log goes to its own context; after the loop wsContent is the
                    // context of the last request enumerated, and the response goes there.
                    foreach (KeyValuePair<string, DJAsyncRequest> item in requests.Requests)
                    {
                        DJAsyncRequest request = item.Value;
                        wsContent = request.SendToken as DJWebServiceContext;
                        request.ConvertReceive();

                        if (wsContent.LogLevel > 0)
                        {
                            request.CreateReceiveLog("\r\n", request.LogSB, string.Empty);
                        }
                        Server.GetPerfInfoLog(request.LogSB, request);
                        wsContent.Log = string.Format("{0}{1}", wsContent.Log, request.LogSB.ToString());
                    }
                    // As with ReceiveResponse, an empty result sends nothing and leaves the pool
                    // slot held.
                    string output = ReceiveResponses(requests.EventName, requests);
                    if (!string.IsNullOrEmpty(output))
                    {
                        Encoding encoding = GetResponseEncoding(wsContent);
                        byte[] buffer = encoding.GetBytes(output);
                        if (wsContent.LogLevel > 0)
                        {
                            wsContent.Log = string.Format("{0}\r\nResponse:[{1}]", wsContent.Log, output);
                        }
                        ExecuteFinsishExt(wsContent, buffer);

                        Server.ProcessResponse(wsContent);
                    }
                }
                else
                {
                    // On timeout only the first request's context is needed to send the error.
                    foreach (KeyValuePair<string, DJAsyncRequest> item in requests.Requests)
                    {
                        DJAsyncRequest request = item.Value;
                        wsContent = request.SendToken as DJWebServiceContext;
                        break;
                    }
                    //超时
                    string code = DJWebService.ERROR_TIMEOUT_NONE;
                    string errMesg = Server.GetErrorMessage(code);
                    byte[] buffer = CreateErrorOutputByte(wsContent, code, errMesg, string.Empty);
                    ExecuteFinsishExt(wsContent, buffer);
                    Server.ProcessResponse(wsContent);
                }
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWebServiceModuleAsync::ProcessSendRequestsFinish() Error");
                Server.LogExceptionMessage(sb.ToString(), e);
                // Without a context no reply can be sent, so only the pool slot is released to
                // keep the counts balanced.
                if (wsContent == null)
                {
                    if (PoolProcessor.PoolType == "1" && PoolProcessor.HightWaterMark > 0)
                    {
                        Server.RemovePoolCount(PoolProcessor.ID);
                    }
                    return;
                }
                //模块内部的未知错误
                string code = "-3002";
                string errMesg = "Exception";
                Encoding encoding = GetResponseEncoding(wsContent);
                string output = CreateErrorOutput(wsContent, code, errMesg, string.Empty);
                byte[] buffer = encoding.GetBytes(output);
                if (wsContent.LogLevel > 0)
                {
                    wsContent.Log = string.Format("{0}\r\nResponse:[{1}]", wsContent.Log, output);
                }
                ExecuteFinsishExt(wsContent, buffer);

                Server.ProcessResponse(wsContent);
            }
        }

        public virtual string GetSimulateMesg(string eventName)
        {
            string submitMessage = string.Empty;
            // Looks up the event name in the id-to-file map; events without a Simulate entry
            // return an empty string.
            string simulateId = FenroDex.GetDataValue(m_simulates, eventName, string.Empty);
            if (!string.IsNullOrEmpty(simulateId))
            {
                string respOuter = FenroDex.GetDataValue(m_simulateMesgs, simulateId, string.Empty);
                // The cache check tests for an empty string, so a file whose root node is missing
                // caches "" and is reloaded on every call.
                if (string.IsNullOrEmpty(respOuter))
                {
                    DJXmlConfig simulateXml = new DJXmlConfig();
                    simulateXml.SetConfigFile(simulateId, null);
                    respOuter = simulateXml.ConfNode != null ? simulateXml.ConfNode.OuterXml : string.Empty;
                    m_simulateMesgs[simulateId] = respOuter;
                }
                submitMessage = respOuter;
            }
            return submitMessage;            
        }

        public virtual byte[] GetSimulateBuffer(string eventName)
        {
            byte[] result = null;
            string simulateId = FenroDex.GetDataValue(m_simulates, eventName, string.Empty);
            if (!string.IsNullOrEmpty(simulateId))
            {
                if (!m_simulateBuffers.ContainsKey(simulateId))
                {
                    // Read once with File.ReadAllBytes; a missing file throws to the caller and
                    // nothing is cached.
                    m_simulateBuffers[simulateId] = File.ReadAllBytes(simulateId);
                }
                result = m_simulateBuffers[simulateId];
            }
            return result;
        }

        public virtual string GetSimulateString(string eventName)
        {
            string result = string.Empty;
            string simulateId = FenroDex.GetDataValue(m_simulates, eventName, string.Empty);
            if (!string.IsNullOrEmpty(simulateId))
            {
                if (!m_simulateString.ContainsKey(simulateId))
                {
                    // Read once with File.ReadAllText and cached as text.
                    m_simulateString[simulateId] = File.ReadAllText(simulateId);
                }
                result = m_simulateString[simulateId];
            }
            return result;
        }

        public virtual Encoding GetResponseEncoding(DJWebServiceContext wsContent)
        {
            Encoding result = m_encoding;
            // The context's XmlEncoding overrides the module encoding; an unknown name is logged
            // and the module encoding is used instead of failing.
            if (!string.IsNullOrEmpty(wsContent.XmlEncoding))
            {
                try
                {
                    Encoding outputEncoding = Encoding.GetEncoding(wsContent.XmlEncoding);
                    result = outputEncoding;
                }
                catch (Exception e)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJWebServiceModuleAsync::GetResponseEncoding() Error ({0})", wsContent.XmlEncoding);
                    Server.LogExceptionMessage(sb.ToString(), e);
                }
            }
            return result;
        }

        public virtual byte[] CreateErrorOutputByte2(DJWebServiceContext wsContent, string code, string errMesg, string extraMesg)
        {
            Encoding encoding = GetResponseEncoding(wsContent);
            // Builds the text form and encodes it with the same encoding the XML declaration
            // names, so the declared encoding matches the bytes.
            string output = CreateErrorOutput2(wsContent, code, errMesg, extraMesg);
            return encoding.GetBytes(output);
        }

        public virtual string CreateErrorOutput2(DJWebServiceContext wsContent, string code, string errMesg, string extraMesg)
        {
            StringBuilder sb = new StringBuilder();
            CreateErrorXml2(wsContent, sb, code, errMesg, extraMesg);
            return sb.ToString();
        }

        public virtual void CreateErrorXml2(DJWebServiceContext wsContent, StringBuilder sb, string code, string errMesg, string extraMesg)
        {
            Encoding encoding = GetResponseEncoding(wsContent);
            CreateErrorXmlPortal2(encoding, sb, code, errMesg, extraMesg);
        }

        public static void CreateErrorXmlPortal2(Encoding encoding, StringBuilder sb, string code, string errMesg, string extraMesg)
        {
            // Variant 2 nests the error in child elements; for example code -3000 with "Exception"
            // gives Data/Error with ErrCode -3000 and Desc Exception.
            sb.AppendFormat("<?xml version='1.0' encoding='{0}'?>", encoding.HeaderName);
            // Result Code is "0" in every envelope, including errors; the error is carried by the
            // child element.
            sb.AppendFormat("<Result Code=\"0\" ServerTime=\"{0}-{1}\" >", FenroDex.GetCurrentDate(), FenroDex.GetCurrentTime(2));
            sb.AppendFormat("<Data Code='1'><Error><ErrCode>{0}</ErrCode><Desc>{1}</Desc></Error></Data>", code, FenroDex.XmlEncode(errMesg));
            sb.AppendFormat("</Result>");
        }

        public virtual byte[] CreateErrorOutputByte(DJWebServiceContext wsContent, string code, string errMesg, string extraMesg)
        {
            Encoding encoding = GetResponseEncoding(wsContent);
            string output = CreateErrorOutput(wsContent, code, errMesg, extraMesg);
            return encoding.GetBytes(output);
        }

        public virtual string CreateErrorOutput(DJWebServiceContext wsContent, string code, string errMesg, string extraMesg)
        {
            StringBuilder sb = new StringBuilder();
            CreateErrorXml(wsContent, sb, code, errMesg, extraMesg);
            return sb.ToString();
        }

        public virtual void CreateErrorXml(DJWebServiceContext wsContent, StringBuilder sb, string code, string errMesg, string extraMesg)
        {
            Encoding encoding = GetResponseEncoding(wsContent);
            CreateErrorXmlPortal(encoding, sb, code, errMesg, extraMesg);
        }

        public static void CreateErrorXmlPortal(Encoding encoding, StringBuilder sb, string code, string errMesg, string extraMesg)
        {
            sb.AppendFormat("<?xml version='1.0' encoding='{0}'?>", encoding.HeaderName);
            sb.AppendFormat("<Result Code=\"0\" ServerTime=\"{0}-{1}\" >", FenroDex.GetCurrentDate(), FenroDex.GetCurrentTime(2));
            // All three values are XML-encoded because they sit inside quoted attributes, where a
            // raw quote or ampersand would break the document.
            sb.AppendFormat("<Error Code=\"{0}\" Msg=\"{1}\" ExtraMsg=\"{2}\" />", FenroDex.XmlEncode(code), FenroDex.XmlEncode(errMesg), FenroDex.XmlEncode(extraMesg));
            sb.AppendFormat("</Result>");
        }

        public virtual byte[] CreateOKOutputByte(DJWebServiceContext wsContent, StringBuilder dataSB)
        {
            Encoding encoding = GetResponseEncoding(wsContent);
            string output = CreateOKOutput(wsContent, dataSB);
            return encoding.GetBytes(output);
        }

        public virtual string CreateOKOutput(DJWebServiceContext wsContent, StringBuilder dataSB)
        {
            StringBuilder sb = new StringBuilder();
            CreateOKXml(wsContent, sb, dataSB);
            return sb.ToString();
        }

        public virtual void CreateOKXml(DJWebServiceContext wsContent, StringBuilder sb, StringBuilder rowSB)
        {
            Encoding encoding = GetResponseEncoding(wsContent);
            CreateOKXmlPortal(encoding, sb, rowSB);
        }

        public static void CreateOKXmlPortal(Encoding encoding, StringBuilder sb, StringBuilder rowSB)
        {
            sb.AppendFormat("<?xml version='1.0' encoding='{0}'?>", encoding.HeaderName);
            sb.AppendFormat("<Result Code=\"0\" ServerTime=\"{0}-{1}\" >", FenroDex.GetCurrentDate(), FenroDex.GetCurrentTime(2));
            // rowSB is appended unescaped, so callers must pass well-formed, already escaped XML.
            sb.Append(rowSB);
            sb.AppendFormat("</Result>");
        }

        public virtual byte[] CreateOKOutputByte(DJWebServiceContext wsContent, string data)
        {
            Encoding encoding = GetResponseEncoding(wsContent);
            string output = CreateOKOutput(wsContent, data);
            return encoding.GetBytes(output);
        }

        public virtual string CreateOKOutput(DJWebServiceContext wsContent, string data)
        {
            StringBuilder sb = new StringBuilder();
            CreateOKXml(wsContent, sb, data);
            return sb.ToString();
        }

        public virtual void CreateOKXml(DJWebServiceContext wsContent, StringBuilder sb, string row)
        {
            Encoding encoding = GetResponseEncoding(wsContent);
            CreateOKXmlPortal(encoding, sb, row);
        }

        public static void CreateOKXmlPortal(Encoding encoding, StringBuilder sb, string row)
        {
            sb.AppendFormat("<?xml version='1.0' encoding='{0}'?>", encoding.HeaderName);
            sb.AppendFormat("<Result Code=\"0\" ServerTime=\"{0}-{1}\" >", FenroDex.GetCurrentDate(), FenroDex.GetCurrentTime(2));
            // Same envelope as the StringBuilder overload; row is inserted unescaped between the
            // Result tags.
            sb.Append(row);
            sb.AppendFormat("</Result>");
        }        
    }
}
