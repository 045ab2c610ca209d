/*
 * Serves this object as a single-instance WCF REST service over WebHttpBinding, and
 * InitWCFServiceHost must run before StartWCFServiceHost or FinishWCFServiceHost because it
 * creates m_host. The four HTTP operations go through ProcessGet or ProcessPost, which turn the
 * query string or POST body into a Hashtable. GetResponseMessage then filters by client IP and
 * asks m_service for either a data stream or a byte buffer. It wraps a writer delegate into a
 * raw-body Message through CreateWCFMessage, and the body is written only later, when WCF
 * serializes the reply. m_service and m_url are set once during init and then read by every
 * concurrent request.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.ServiceModel.Description;
using System.IO;
using System.Xml;
using ZentaVio.WebService;

namespace ZentaVio {
    /// <summary>
    /// One instance handles all calls, and several calls may run at once, so the fields are shared
    /// by concurrent requests; only InitWCFServiceHost writes them.
    /// </summary>
    [System.Obsolete("待淘汰，.net6不支援WCF")]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DJWCFServiceHost : IDJWCFServiceHostInterface {
        /// <summary>
        /// Used both as the host base address and as the value GetCommInfo reports.
        /// </summary>
        private string m_url = string.Empty;
        private WebServiceHost m_host;
        /// <summary>
        /// Supplies the IP filter, the request processing chains and the response content type for
        /// every request.
        /// </summary>
        private DJWCFService m_service;

        public WebServiceHost Host {
            get {
                return m_host;
            }
        }

        /// <summary>
        /// 設定service記錄物件與設定檔
        /// </summary>
        /// <param name="service"></param>
        /// <param name="url"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public int InitWCFServiceHost(DJWCFService service, string url, XmlNode node) {
            // Returns 1 on success and 0 if any step throws; the exception is logged and not
            // rethrown, so m_host may be left unset or only partly configured.
            int ret = 0;

            try {
                m_service = service;
                m_url = url;

                // Passing this instance rather than a type makes WCF use it as the singleton,
                // which needs the InstanceContextMode.Single attribute above.
                m_host = new WebServiceHost(this, new Uri(m_url));

                (m_host.Description.Behaviors[0] as ServiceBehaviorAttribute).MaxItemsInObjectGraph = int.MaxValue;

                WebHttpBinding binding = new WebHttpBinding();
                // 2147483647 is int.MaxValue, so every size and reader quota is raised to the
                // largest value the binding accepts.
                binding.MaxBufferPoolSize = 2147483647;
                binding.MaxReceivedMessageSize = 2147483647;
                binding.MaxBufferSize = int.MaxValue;
                binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                binding.ReaderQuotas.MaxDepth = int.MaxValue;
                binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
                binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
                binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                // TimeSpan(1, 0, 0) is one hour for both send and receive.
                binding.SendTimeout = new System.TimeSpan(1, 0, 0);
                binding.ReceiveTimeout = new System.TimeSpan(1, 0, 0);

                ServiceThrottlingBehavior throttle = new ServiceThrottlingBehavior();
                // Each limit comes from the config node, with "100" passed as the fallback value.
                throttle.MaxConcurrentCalls = FenroDex.GetDataValueInt(node, "calls", "100");
                throttle.MaxConcurrentInstances = FenroDex.GetDataValueInt(node, "instances", "100");
                throttle.MaxConcurrentSessions = FenroDex.GetDataValueInt(node, "sessions", "100");
                // The throttle is added to the description before Open, where WCF reads it.
                m_host.Description.Behaviors.Add(throttle);

                // Virtual so a subclass can register the endpoint at a different address.
                AddServiceEndpoint(binding);

                ret = 1;
            } catch (Exception e) {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWCFServiceHost::InitWCFServiceHost Error ({0})", url);
                FenroDex.LogException(sb, e, DJDebugLev.DJCOMMON_TRACE, null);
            }

            return ret;
        }

        ///<summary>
        /// 由子外部函式集修改走不同路徑
        ///</summary>
        ///<param name="binding"></param>
        public virtual void AddServiceEndpoint(WebHttpBinding binding) {
            // An empty relative address places the endpoint at the base URL itself.
            m_host.AddServiceEndpoint(typeof(IDJWCFServiceHostInterface), binding, "");
        }

        /// <summary>
        /// 啟動WCF服務
        /// </summary>
        /// <returns></returns>
        public int StartWCFServiceHost() {
            int ret = 0;

            try {
                // If InitWCFServiceHost failed before creating m_host, the resulting exception is
                // caught here and 0 is returned.
                m_host.Open();
                ret = 1;
            } catch (Exception e) {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWCFServiceHost::StartWCFServiceHost Error ");
                FenroDex.LogException(sb, e, DJDebugLev.DJCOMMON_TRACE, null);
            }
            return ret;
        }

        /// <summary>
        /// 關閉WCF服務
        /// </summary>
        /// <returns></returns>
        public int FinishWCFServiceHost() {
            int ret = 0;

            try {
                m_host.Close();
                ret = 1;
            } catch (Exception e) {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWCFServiceHost::FinishWCFService Error ");
                FenroDex.LogException(sb, e, DJDebugLev.DJCOMMON_TRACE, null);
            }
            return ret;
        }


        /// <summary>
        /// 取得通訊資訊
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public int GetCommInfo(StringBuilder mesg, int type) {
            // type is not used; the fragment is appended as is.
            mesg.AppendFormat("<DJWCFServiceHost url='{0}' />", m_url);
            return 1;
        }

        /// <summary>
        /// GET與POST內容處理(1:Get處理;2:Set處理)
        /// </summary>
        /// <param name="method"></param>
        /// <param name="type"></param>
        /// <param name="itemMap"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        private Message GetResponseMessage(string method, int type, Hashtable itemMap, string action) {
            // Both keys get the same action name.
            itemMap["wcfAction"] = action;
            itemMap["query_action"] = action;

            string clientIp = string.Empty;
            int clientPort = 0;            

            try {                
                // A missing property or any other failure is swallowed; clientIp then stays empty,
                // query_clientIP is not set, and the IP filter below is skipped.
                RemoteEndpointMessageProperty ep = OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;                
                clientIp = ep.Address;
                clientPort = ep.Port;
                itemMap["query_clientIP"] = string.Format(@"{0}:{1}", clientIp, clientPort);
            } catch (Exception) {
            }
            
            DJWCFDataStream dataStream = null;
            byte[] buffer = null;
            // check starts true, so a request is refused only when filtering is on, the client IP
            // is known and CheckIPValues returns false.
            try {
                //要過濾
                bool check = true;
                //有要過濾且是來自WEB
                if (!string.IsNullOrEmpty(clientIp) && m_service.CheckIP()) {
                    check = m_service.CheckIPValues(itemMap, clientIp);
                    StringBuilder sbdbg = new StringBuilder();
                    sbdbg.AppendFormat("DJWCFServiceHost::GetResponseMessage({0})({1})", clientIp, check);
                    FenroDex.Log(sbdbg, DJDebugLev.DJCOMMON_TRACE, "filter");
                }

                if (!check) { 
                    // A refused request gets an XML error document with result -1 and
                    // ERROR_IPFILTER_NONE. It is encoded with DJConstant.ENCODING, while the
                    // prologue declares utf-8.
                    string mesg = string.Format(@"IP Filter({0})", clientIp);
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat(DJWebServiceTemplate.XML_RESULT_BEGIN, "-1", DateTime.Now);
                    sb.AppendFormat(DJWebServiceTemplate.XML_ERROR_STRING, DJWebService.ERROR_IPFILTER_NONE, mesg, string.Empty, DateTime.Now);
                    sb.Append(DJWebServiceTemplate.XML_RESULT_END);
                    buffer = DJConstant.ENCODING.GetBytes(@"<?xml version='1.0' encoding='utf-8' ?>" + sb.ToString());
                } else {
                    // Type 1 runs the Get chain and type 2 the Set chain; any other type leaves
                    // both dataStream and buffer null, so the body is empty.
                    switch (type) {
                        // The chain stops at the first non-null result: default stream, then
                        // default buffer, then stream, then buffer, so at most one of dataStream
                        // and buffer is set.
                        case 1:
                            //先處理預設值內定格式的Get內容，是誰:自訂流程
                            dataStream = m_service.ProcessDefaultGetRequest(itemMap, null, -1, -1);
                            //沒有的話再處理預設值原始格式的Get內容，是誰:原始流程
                            if (dataStream == null) {
                                buffer = m_service.ProcessDefaultGetRequest(itemMap);
                                if (buffer == null) {
                                    //先處理原始流程
                                    dataStream = m_service.ProcessGetRequest(itemMap, null, -1, -1);
                                    if (dataStream == null) {
                                        //如果沒有的話再處理自訂流程
                                        buffer = m_service.ProcessGetRequest(itemMap);
                                    }
                                }
                            }
                            break;
                        // Same four-step order as the Get chain, using the Set methods.
                        case 2:
                            //先處理預設值內定格式的Post內容，是誰:自訂流程
                            dataStream = m_service.ProcessDefaultSetRequest(itemMap, null, -1, -1);
                            //沒有的話再處理預設值原始格式的Post內容，是誰:原始流程
                            if (dataStream == null) {
                                buffer = m_service.ProcessDefaultSetRequest(itemMap);
                                if (buffer == null) {
                                    //先處理原始流程
                                    dataStream = m_service.ProcessSetRequest(itemMap, null, -1, -1);
                                    if (dataStream == null) {
                                        //如果沒有的話再處理自訂流程
                                        buffer = m_service.ProcessSetRequest(itemMap);
                                    }
                                }
                            }
                            break;
                    }
                }
            } catch (Exception e) {
                // Errors from filtering or processing are logged, and a response is still built
                // from whatever dataStream or buffer was produced.
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWCFServiceHost::GetResponseMessage Error ");
                FenroDex.LogException(sb, e, DJDebugLev.DJCOMMON_TRACE, null);
            }

            // Both flags are read from the request parameters, with an empty string when absent.
            string zip = FenroDex.GetDataValue(itemMap, "_zip", string.Empty);
            string download = FenroDex.GetDataValue(itemMap, "_download", string.Empty);


            string contentType = m_service.GetContentType(method, type, itemMap, action);

            // A non-empty _download overrides the content type that m_service chose.
            contentType = string.IsNullOrEmpty(download) ? contentType : "application/x-download";

            if (!string.IsNullOrEmpty(download)) {
                if (!string.IsNullOrEmpty(zip)) {
                    // For example, _download=report with a non-empty _zip gives the file name
                    // report.rar.
                    download += ".rar";
                }

                // Added straight to the outgoing HTTP response of the current operation.
                WebOperationContext.Current.OutgoingResponse.Headers.Add("Content-Disposition", "attachment;filename=" + download);
            }

            // MessageVersion.None sends no SOAP envelope, only the plain HTTP body.
            MessageVersion version = MessageVersion.None;
            // The delegate runs later, when WCF writes the body. It captures dataStream, buffer
            // and zip, and disposes dataStream once it has been written.
            Message message = CreateWCFMessage(version, "", contentType, delegate(Stream s) {
                try {
                    Stream stream = s;

                    if (dataStream != null) {
                        // The zip flag is passed through unchanged, so the stream decides what it
                        // does with it.
                        dataStream.WriteToTarget(stream, zip);
                        dataStream.Dispose();
                    } else if (buffer != null) {
                        // The buffer goes through GunZipMessage only when _zip is exactly "1" and
                        // a download is requested; otherwise the bytes are written unchanged.
                        if (zip == "1" && !string.IsNullOrEmpty(download)) {
                            buffer = FenroDex.GunZipMessage(buffer);
                        }
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Flush();
                    } else {
                        // Neither path produced content, so the body is empty.
                        stream.Flush();
                    }
                } catch (Exception e) {
                    // A failure while writing the body is logged here and does not reach the
                    // caller, because the Message was already returned.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJWCFServiceHost::GetResponseMessage Error ");
                    FenroDex.LogException(sb, e, DJDebugLev.DJCOMMON_TRACE, null);
                }
            });

            StringBuilder sb1 = new StringBuilder();
            // Logs the client address together with the stored query_url.
            sb1.AppendFormat("DJWCFServiceHost::GetResponseMessage({0})({1})", clientIp, GenReceiveUrl(itemMap));
            FenroDex.Log(sb1, DJDebugLev.DJCOMMON_TRACE);

            return message;
        }

        /// <summary>
        /// Returns query_url from the map, or an empty string when it is absent or empty.
        /// </summary>
        public string GenReceiveUrl(Hashtable itemMap) {
            StringBuilder sb = new StringBuilder();
            //裡面定義要轉換成真正的query
            string data = FenroDex.GetDataValue(itemMap, "query_url");
            if (!string.IsNullOrEmpty(data)) {
                sb.Append(data);
            }

            return sb.ToString();
        }

        /// <summary>
        /// HTTP GET指令
        /// </summary>
        /// <param name="action">呼叫的方法名稱</param>
        /// <param name="kind">kind:1:Get處理、2:Set處理</param>
        /// <returns></returns>
        public Message ProcessGet(string action, int kind) {
            Message msg = null;
            try {
                // Only the query string parameters of the matched URI template are used.
                NameValueCollection nvc = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters;
                Hashtable itemMap = FenroDex.CreateHashTableFormNameValueCollection(nvc);
                //保留原始URL
                itemMap["query_url"] = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.RequestUri.OriginalString;
                itemMap["query_method"] = "GET";

                msg = GetResponseMessage("GET", kind, itemMap, action);
            } catch (Exception e) {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWCFServiceHost::ProcessGet Error ");
                FenroDex.LogException(sb, e, DJDebugLev.DJCOMMON_TRACE, null);
            }
            // Null when anything before or inside GetResponseMessage throws.
            return msg;
        }

        /// <summary>
        /// HTTP POST指令
        /// </summary>
        /// <param name="fileContents">POST內容，內容格式是URL參數</param>
        /// <param name="action">呼叫的方法名稱</param>
        /// <param name="kind">kind:1:Get處理、2:Set處理</param>
        /// <returns></returns>
        public Message ProcessPost(Stream fileContents, string action, int kind) {
            Message msg = null;
            try {
                string original = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.RequestUri.OriginalString;

                //PostWebRequest併入
                StreamReader reader = new StreamReader(fileContents, DJConstant.ENCODING);
                // The body is read fully as text with DJConstant.ENCODING and parsed as
                // URL-encoded parameters.
                string content = reader.ReadToEnd();
                reader.Close();

                Hashtable itemMap = FenroDex.GetUrlParameter(content);
                // query_url is the request URI, then "&", then the raw body; for a body a=1&b=2
                // the stored value ends in "&a=1&b=2".
                itemMap["query_url"] = original + "&" + content;
                itemMap["query_method"] = "POST";

                msg = GetResponseMessage("POST", kind, itemMap, action);
            } catch (Exception e) {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJWCFServiceHost::ProcessPost Error ");
                FenroDex.LogException(sb, e, DJDebugLev.DJCOMMON_TRACE, null);
            }
            return msg;
        }

        /// <summary>
        /// HTTP指令(原始流程)
        /// </summary>
        /// <returns></returns>
        public Message GetMessage() {
            // GetMessage and GetMessagePost run the Get chain (kind 1), and SetMessage and
            // SetMessagePost run the Set chain (kind 2).
            return ProcessGet("GetMessage", 1);
        }

        /// <summary>
        /// HTTP指令(原始流程)
        /// </summary>
        /// <param name="fileContents"></param>
        /// <returns></returns>
        public Message GetMessagePost(Stream fileContents) {
            return ProcessPost(fileContents, "GetMessagePost", 1);
        }

        /// <summary>
        /// HTTP指令(Application流程)
        /// </summary>
        /// <returns></returns>
        public Message SetMessage() {
            return ProcessGet("SetMessage", 2);
        }

        /// <summary>
        /// HTTP指令(Application流程)
        /// </summary>
        /// <param name="fileContents"></param>
        /// <returns></returns>
        public Message SetMessagePost(Stream fileContents) {
            return ProcessPost(fileContents, "SetMessagePost", 2);
        }

        [System.Obsolete("待淘汰，.net6不支援WCF及WebBodyFormatMessageProperty")]
        private Message CreateWCFMessage(MessageVersion version, string action, string contentType, DJWCFStreamWriterDelegate writer) {

            // The body writer is given the delegate, so content is produced only when the message
            // body is written.
            DJWCFBodyWriter buffer = new DJWCFBodyWriter(writer);

            Message message = Message.CreateMessage(version, action, buffer);
            // The Raw format makes WCF send the body as bytes instead of serializing it as XML or
            // JSON.
            message.Properties.Add("WebBodyFormatMessageProperty", new WebBodyFormatMessageProperty(WebContentFormat.Raw));

            HttpResponseMessageProperty response = new HttpResponseMessageProperty();
            // The content type travels on the message as an HttpResponseMessageProperty, which WCF
            // applies to the HTTP response.
            response.Headers[HttpResponseHeader.ContentType] = contentType;

            message.Properties.Add(HttpResponseMessageProperty.Name, response);
            return message;
        }        

    }
}
