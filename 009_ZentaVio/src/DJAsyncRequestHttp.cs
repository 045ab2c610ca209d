/*
 * Sends an HTTP request built from public fields and routes its outcome to the shared processor.
 * SendAsync copies Body into SendData, logs it, and hands the URI, verb, post bytes, timeout and
 * encodings to FenroDex.GetHttpResponseAsync. A setup callback applies headers, user agent and
 * proxy to the web request, and a completion callback handles result codes: 0 registers the state
 * with ResultHttpProcessor, 1 decodes the collected stream, and other codes may set Code and
 * ErrMesg. A finished request is removed from ResultHttpProcessor and, unless it timed out, its
 * text goes to Processor.SetResponse under this request's Id.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace ZentaVio
{
    public class DJAsyncRequestHttp: DJAsyncRequest
    {
        public Dictionary<string, string> Headers;

        public string Uid;
        public string Cid;
        public string Address;
        public string ReqType;
        public string Body;
        public string UserAgent;
        public string Proxy;
        /// <summary>
        /// The default 1 turns BypassProxyOnLocal on; any other value, such as 0 or 2, turns it
        /// off.
        /// </summary>
        public int ProxyBypassProxyOnLocal = 1;

        public byte[] Post = null;


        /// <summary>
        /// Always returns 1; the Kind set here is later passed with the response to
        /// Processor.SetResponse.
        /// </summary>
        public override int Init()
        {
            var res = 1;
            
            Kind = "HTTP";
            ClientId = "HTTP";
            
            return res;
        }


        public override string CreateMessage()
        {

            var res = string.Empty;

            res = Body;

            return res;
        }


        public override int SendAsync(StringBuilder sb, DJAsyncRequestPerfInfo perfInfo, DJAsyncRequestClient client)
        {
            var res = 0;


            SendData = CreateMessage();

            CreateSendLog("\r\n", sb, string.Empty);

            var uri = Address;
            // The message body goes in the method slot, so what gets sent depends on this
            // argument order.
            var method = SendData;
            // A null or empty Method falls back to GET.
            var verb = string.IsNullOrEmpty(Method) ? "GET" : Method;
            var contentType = ContentType;
            var timeout = Timeout;
            var encoding = SendEncoding;
            var receiveEncoding = ReceiveEncoding;
            var post = Post;
            // Captured by the completion callback; it is only filled when result is 1, so an HTTP
            // error hands an empty string to SetResponse.
            var responseString = string.Empty;

            perfInfo.APIBegin1 = DateTime.Now.Ticks;



            // The first lambda receives the web request for per-request setup; the second receives
            // a result code, an exception and the request state.
            FenroDex.GetHttpResponseAsync(uri, method, verb, post, timeout, null, contentType, encoding, webRequest =>
            {
                // add headers
                if (Headers != null)
                {
                    foreach (var header in Headers)
                    {
                        // Indexer assignment replaces a header of the same name instead of adding
                        // a second one.
                        webRequest.Headers[header.Key] = header.Value;
                    }
                }

                if (!string.IsNullOrEmpty(UserAgent))
                { 
                    webRequest.UserAgent = UserAgent;
                }

                if (!string.IsNullOrEmpty(Proxy))
                {
                    // Proxy must parse as a URI here, or the Uri constructor throws inside the
                    // setup callback.
                    var uriProxy = new Uri(Proxy);
                    var proxy = new WebProxy();
                    proxy.Address = uriProxy;
                    if (ProxyBypassProxyOnLocal == 1)
                    {
                        proxy.BypassProxyOnLocal = true;
                    }
                    else
                    { 
                        proxy.BypassProxyOnLocal = false;
                    }
                    webRequest.Proxy = proxy;
                }
            }, null, (result,e,state) =>
                {
                    var isCompleted = false;
                    var isTimeout = false;
                    var code = string.Empty;
                    var errMesg = string.Empty;

                    // normal
                    if (result == 0)
                    {
                        // add the ResponseSet first
                        Processor.Processors.ResultHttpProcessor.AddResponse(ReqType, Id, state);
                    }
                    else if (result == 1)
                    {
                        isCompleted = true;
                        var bytes = state.ResultStream.ToArray();
                        responseString = receiveEncoding.GetString(bytes);
                    }
                    // error
                    else
                    {
                        // With a non-empty Hosts the error leaves isCompleted false, so nothing is
                        // removed or reported for this call.
                        if (string.IsNullOrEmpty(state.Hosts))
                        {
                            if (state.IsTimeout == 1)
                            {
                                code = DJConstant.ERROR_ASYNC_TIMEOUT_CODE;
                                errMesg = DJConstant.ERROR_ASYNC_TIMEOUT_MESG;
                                isTimeout = true;
                            }
                            else
                            {
                                code = DJConstant.ERROR_ASYNC_HTTP_CODE;
                                errMesg = DJConstant.ERROR_ASYNC_HTTP_MESG;
                            }

                            Code = code;
                            ErrMesg = errMesg;

                            isCompleted = true;
                        }
                    }

                    if (isCompleted)
                    {
                        // remove the ResponseSet
                        Processor.Processors.ResultHttpProcessor.RemoveResponse(Id);

                        // A timeout only records Code and ErrMesg; no response is passed to
                        // SetResponse.
                        if (!isTimeout)
                        {
                            var processor = new object();

                            Processor.SetResponse(processor, responseString, Id, DateTime.Now.Ticks, Kind, string.Empty, string.Empty);
                        }
                    }
                }, null);



            // Taken once GetHttpResponseAsync returns, not inside the completion callback.
            perfInfo.APIEnd1 = DateTime.Now.Ticks;

            // Returns 1 however the request later ends; failures show up through Code and ErrMesg.
            res = 1;

            return res;
        }

        public override void ParseResponse()
        {
            // The as cast yields null when ReceiveObj is not a string.
            ReceiveData = ReceiveObj as string;
        }
    }
}
