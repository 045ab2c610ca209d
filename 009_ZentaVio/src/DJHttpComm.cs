/*
 * HTTP client built on HttpWebRequest. It returns responses as XmlDocument, XPathDocument or a raw
 * HttpWebResponse, either synchronously or through callbacks. Every path goes through
 * ProcessRequest, which builds the request, splits a POST body out of the URL and attaches cookies
 * per the COOKIE_SET and COOKIE_SAVE bits in type. One CookieContainer per instance is shared by
 * its requests. The async path starts BeginGetResponse with RespCallback and enforces the timeout
 * by blocking or by a thread-pool wait that aborts the request. Methods log exceptions and return
 * 0 on failure, otherwise 1 or the ServicePoint hash code.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Net;
using System.Net.Cache;
using System.Threading;

namespace ZentaVio
{
    public class DJHttpComm : DJLookup
    {
        #region member
        /// <summary>
        /// Bit flags OR'ed into type: COOKIE_SET is 32 (2^5) and COOKIE_SAVE is 64 (2^6). They
        /// share type with other bits such as DJLookup.BREAK_ASYNC and are always tested with
        /// &amp;.
        /// </summary>
        public static readonly int COOKIE_SET  = (int)Math.Pow(2, 5);
        public static readonly int COOKIE_SAVE = (int)Math.Pow(2, 6);
        /// <summary>
        /// 10 seconds, expressed in milliseconds.
        /// </summary>
        public static int DefaultAsyncTimeout = 10*1000;
        /// <summary>
        /// One shared no-cache policy, so responses are neither served from nor stored in the HTTP
        /// cache.
        /// </summary>
        private HttpRequestCachePolicy m_noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
        /// <summary>
        /// Keeps cookies across requests when COOKIE_SAVE is set; the public field and the
        /// CookieContainer property expose the same object.
        /// </summary>
        public CookieContainer m_cookieContainer = new CookieContainer();
        private string m_contentType = string.Empty;
        public string ContentType
        {
            get { return m_contentType;}
            set {m_contentType = value;}
        }
        public CookieContainer CookieContainer
        {
            get { return m_cookieContainer ;}
        }
        public void AddCookie(Uri uri,Cookie cookie)
        {
            m_cookieContainer.Add(uri, cookie);
        }
        /// <summary>
        /// Builds the cookie from parts and stores it for uri; CookieContainer.Add throws
        /// CookieException when the cookie does not fit that uri.
        /// </summary>
        public void AddCookie(Uri uri,string domain,string path,string name,string value)
        {
            Cookie cookie = new Cookie();
            cookie.Domain = domain;
            cookie.Path = path;
            cookie.Name = name;
            cookie.Value = value;
            m_cookieContainer.Add(uri, cookie);
        }
        #endregion

        #region IDJObtain
        #region XmlDocument
        /// <summary>
        /// Always adds COOKIE_SAVE to the caller's bits, so response cookies are kept. It returns
        /// as soon as the request is started, and the out result and request are discarded.
        /// </summary>
        public override int RequestAsync(StringBuilder url, string method, int type, int timeout, DJLookupAsyncResponseCallback<XmlDocument> callback, WaitOrTimerCallback timeoutCallback)
        {
            FenroDex.Log(url.ToString(), 10, "httpcomm");

            IAsyncResult result = null;
            HttpWebRequest request = null;
            return this.Request(url, method, timeout, COOKIE_SAVE | type, callback, timeoutCallback, out result, out request);
        }
        #endregion

        #region XPathDocument
        public override int RequestAsync(StringBuilder url, string method, int type, int timeout, DJLookupAsyncResponseCallback<XPathDocument> callback, WaitOrTimerCallback timeoutCallback)
        {
            FenroDex.Log(url.ToString(), 10, "httpcomm");

            IAsyncResult result = null;
            HttpWebRequest request = null;
            return this.Request(url, method, timeout, COOKIE_SAVE | type, callback, timeoutCallback,out result,out request);
        }
        #endregion

        #region XmlDocument
        /// <summary>
        /// Passes only COOKIE_SAVE, so the type argument has no effect here; it blocks until the
        /// document is loaded or the request fails.
        /// </summary>
        public override int RequestSync(StringBuilder url, string method, int type, int timeout, out XmlDocument doc)
        {
            FenroDex.Log(url.ToString(), 10, "httpcomm");

            doc = null;
            return this.Request(url, method, timeout, COOKIE_SAVE, out doc);
        }
        #endregion

        #region XPathDocument
        public override int RequestSync(StringBuilder url, string method, int type, int timeout, out XPathDocument doc)
        {
            FenroDex.Log(url.ToString(), 10, "httpcomm");

            doc = null;
            return this.Request(url, method, timeout, COOKIE_SAVE, out doc);
        }
        #endregion
        #endregion

        #region Http Communication

        #region XmlDocument
        /// <summary>
        /// doc stays null on failure. The response is loaded with a null XmlResolver, so no
        /// external DTDs or entities are fetched, and is closed after loading.
        /// </summary>
        public int Request(StringBuilder url, string method, int timeout, int type, out XmlDocument doc)
        {
            int rtnValue = 1;
            HttpWebResponse response = null;
            doc = null;
            try
            {
                // A nonzero code with a response means the request succeeded; the response is read
                // and closed here.
                rtnValue = Request(url, method, timeout, type, out response);
                if (rtnValue != 0 && response != null)
                {
                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(response.GetResponseStream());
                    response.Close();
                }
            }
            catch (WebException ex)
            {
                if (response != null) response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request XmlDocument Sync() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;
            }
            catch (Exception ex)
            {
                if (response != null) response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request XmlDocument Sync() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;
            }

            return rtnValue;
        }
        #endregion

        #region XPathDocument
        /// <summary>
        /// Same flow as the XmlDocument form, parsing straight from the response stream with the
        /// reader defaults of XPathDocument(Stream).
        /// </summary>
        public int Request(StringBuilder url, string method, int timeout, int type, out XPathDocument doc)
        {
            int rtnValue = 1;
            HttpWebResponse response = null;
            doc = null;
            try
            {
                rtnValue = Request(url, method, timeout, type, out response);
                if (rtnValue != 0 && response != null)
                {
                    doc = new XPathDocument(response.GetResponseStream());
                    response.Close();
                }
            }
            catch (WebException ex)
            {
                if (response != null) response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request XPathDocument Sync() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;
            }
            catch (Exception ex)
            {

                if (response != null) response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request XPathDocument Sync() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;

            }

            return rtnValue;
        }
        #endregion

        #region HttpWebResponse
        /// <summary>
        /// Blocking core used by both document forms. On success it returns the ServicePoint's hash
        /// code and hands the open response to the caller, who must close it.
        /// </summary>
        public int Request(StringBuilder url, string method, int timeout, int type, out HttpWebResponse response)
        {
            int rtnValue = 1;
            
            HttpWebRequest request = null;
            response = null;
            try
            {
                this.ProcessRequest(url, method, timeout, type, out request);
                if (request != null)
                {
                    // The ServicePoint's hash code doubles as the success code.
                    rtnValue = request.ServicePoint.GetHashCode();
                    response = (HttpWebResponse)request.GetResponse();

                    if ((type & COOKIE_SAVE) != 0)
                    {
                        // Stores the response's cookies in the shared container under the request
                        // URI.
                        m_cookieContainer.Add(request.RequestUri, response.Cookies);
                    }
                }
            }
            catch (WebException ex)
            {
                // An error status arrives as a WebException carrying a response, which is closed
                // here because no caller receives it.
                if (ex.Response != null) ex.Response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request HttpWebResponse Sync() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;
            }
            catch (Exception ex)
            {
                
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request HttpWebResponse Sync() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;

            }

            return rtnValue;
        }
        #endregion

        #region XmlDocument
        /// <summary>
        /// Wraps the XmlDocument callback in an adapter of Type 1 and delegates to the
        /// HttpWebResponse overload. The adapter parses and closes the response on the callback
        /// thread.
        /// </summary>
        public int Request(StringBuilder url, string method, int timeout, int type, DJLookupAsyncResponseCallback<XmlDocument> callback, WaitOrTimerCallback timeoutCallback, out IAsyncResult result, out HttpWebRequest request)
        {
            int rtnValue = 1;
            HttpWebResponse response = null;
            request = null;
            result = null;
            try
            {
                DJHttpCommAsyncRequestCallbackAdapter xmlAdapter = new DJHttpCommAsyncRequestCallbackAdapter();
                xmlAdapter.XmlCallback = callback;
                xmlAdapter.Type = 1;

                rtnValue = this.Request(url, method, timeout, type, new DJLookupAsyncResponseCallback<HttpWebResponse>(xmlAdapter.Adapter), timeoutCallback, out result, out request);
            }
            catch (WebException ex)
            {
                if (response != null) response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request XmlDocument Async() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;
            }
            catch (Exception ex)
            {
                if (response != null) response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request XmlDocument Async() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;
            }

            return rtnValue;
        }
        #endregion

        #region XPathDocument
        /// <summary>
        /// Same as the XmlDocument form but with an adapter of Type 2, which produces an
        /// XPathDocument.
        /// </summary>
        public int Request(StringBuilder url, string method, int timeout, int type, DJLookupAsyncResponseCallback<XPathDocument> callback, WaitOrTimerCallback timeoutCallback, out IAsyncResult result, out HttpWebRequest request)
        {
            int rtnValue = 1;
            HttpWebResponse response = null;
            request = null;
            result = null;

            try
            {
                DJHttpCommAsyncRequestCallbackAdapter xPathAdapter = new DJHttpCommAsyncRequestCallbackAdapter();
                xPathAdapter.XPathCallback = callback;
                xPathAdapter.Type = 2;
                rtnValue = this.Request(url, method, timeout, type, new DJLookupAsyncResponseCallback<HttpWebResponse>(xPathAdapter.Adapter), timeoutCallback, out result,out request);

            }
            catch (WebException ex)
            {
                if (response != null) response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request XPathDocument Async() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;
            }
            catch (Exception ex)
            {
                if (response != null) response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request XPathDocument Async() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;
            }

            return rtnValue;
        }
        #endregion

        #region HttpWebResponse
        /// <summary>
        /// Starts the request and returns without waiting unless BREAK_ASYNC is set. It returns 0
        /// if building or starting failed or the blocking wait expired, otherwise the ServicePoint
        /// hash code.
        /// </summary>
        public int Request(StringBuilder url, string method, int timeout, int type, DJLookupAsyncResponseCallback<HttpWebResponse> callback, WaitOrTimerCallback timeoutCallback, out IAsyncResult result,out HttpWebRequest request)
        {
            int rtnValue = 1;
            HttpWebResponse response = null;
            request = null;
            result = null;

            // The built-in TimeoutCallback is used only when no handler is given, timeout is
            // nonzero and BREAK_ASYNC is not set.
            if (timeoutCallback == null) timeoutCallback = new WaitOrTimerCallback(this.TimeoutCallback);

            try
            {
                rtnValue = this.ProcessRequest(url, method, timeout, type, out request);
                if (rtnValue != 0 && request != null)
                {
                    // Travels as AsyncState to RespCallback, carrying the caller's callback and
                    // cookie bits.
                    DJHttpCommAsyncRequestStatus status = new DJHttpCommAsyncRequestStatus();
                    status.Request = request;
                    status.Callback = callback;
                    status.Type = type;
                    status.TTimeout = timeout;

                    // HttpWebRequest.Timeout does not apply to BeginGetResponse, so the timeout is
                    // enforced below.
                    result = request.BeginGetResponse(new AsyncCallback(RespCallback), status);
                    
                    rtnValue = request.ServicePoint.GetHashCode();
                    // A timeout of 0 leaves the async request without a limit.
                    if (timeout != 0)
                    {
                        // With BREAK_ASYNC, the calling thread blocks up to timeout. If no
                        // response has come by then, any response that arrived is closed, the
                        // request is aborted and 0 is returned; RespCallback then still runs and
                        // sees the abort error.
                        if ((type & DJLookup.BREAK_ASYNC) != 0)
                        {
                            if (!result.AsyncWaitHandle.WaitOne(timeout, false))
                            {
                                if (request.HaveResponse)
                                {
                                    response = (HttpWebResponse)request.EndGetResponse(result);
                                    response.Close();
                                }
                                request.Abort();
                                rtnValue = 0;
                            }
                        }
                        else
                        {
                            // Otherwise the caller returns at once. A one-shot thread-pool wait
                            // calls timeoutCallback when the handle is signalled or the timeout
                            // elapses, and only the timed-out case aborts.
                            DJHttpCommAsyncTimeoutStatus timeout1 = new DJHttpCommAsyncTimeoutStatus();
                            timeout1.Request = request;
                            timeout1.Result = result;

                            ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, timeoutCallback, timeout1, timeout, true);
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                if (response != null) response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request AsyncResponseDelegate Async() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;

            }
            catch (Exception ex)
            {
                if (response != null) response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::Request AsyncResponseDelegate Async() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;

            }

            return rtnValue;
        }
        /// <summary>
        /// Runs on a thread-pool thread once the response or an error is ready. The open response
        /// passes to the callback, which must close it; the adapter does so.
        /// </summary>
        private void RespCallback(IAsyncResult asynchronousResult)
        {
            DJHttpCommAsyncRequestStatus status = (DJHttpCommAsyncRequestStatus)asynchronousResult.AsyncState;
            try
            {
                HttpWebRequest request = status.Request;
                int type = status.Type;
                // EndGetResponse throws WebException both for error statuses and for requests
                // aborted at timeout.
                status.Response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);

                if ((type & COOKIE_SAVE) != 0)
                {
                    m_cookieContainer.Add(request.RequestUri, status.Response.Cookies);
                }

                if (status.Callback != null)
                {
                    status.Callback(status.Response);
                }

            }
            catch (WebException ex)
            {
                // The error response is closed here since nobody else gets it. The Response check
                // below keeps a WebException thrown from inside the callback from invoking the
                // callback a second time.
                if (ex.Response != null) ex.Response.Close();
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::RespCallback() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                // No response (error status, abort at timeout): the caller gets null, as the sync Request gives.
                if (status.Response == null && status.Callback != null) status.Callback(null);
            }
            catch (Exception ex)
            {
                // Other exceptions, including ones thrown by the callback or by parsing in the
                // adapter, are only logged.
                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::RespCallback() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
            }

        }

        /// <summary>
        /// Thread-pool wait handler. It does nothing when the handle was signalled in time. On
        /// timeout it closes any response that did arrive and aborts the request, which makes
        /// RespCallback report the failure.
        /// </summary>
        public override void TimeoutCallback(Object state, bool timedOut)
        {
            StringBuilder s = new StringBuilder();
            try
            {
                if (timedOut)
                {
                    DJHttpCommAsyncTimeoutStatus StateObject = state as DJHttpCommAsyncTimeoutStatus;
                    if (StateObject != null)
                    {
                        HttpWebRequest request = StateObject.Request;

                        if (request.HaveResponse)
                        {
                            HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(StateObject.Result);
                            response.Close();
                        }

                        request.Abort();
                    }

                    s.Append("DJHttpComm::TimeoutCallback() OK ");
                    FenroDex.Log(s, 10);

                }
            }
            catch (WebException ex)
            {
                s.AppendFormat("DJHttpComm::TimeoutCallback() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
            }
            catch (Exception ex)
            {
                s.AppendFormat("DJHttpComm::TimeoutCallback() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
            }
        }
        #endregion

        /// <summary>
        /// Creates and configures the request. For POST it also writes the body synchronously, so
        /// this can block on the connection even on the async path. It returns 1, or 0 after
        /// logging an error, in which case request may be set but only partly configured.
        /// </summary>
        public int ProcessRequest(StringBuilder url, string method, int timeout, int type ,out HttpWebRequest request)
        {
            int rtnValue = 1;
            System.IO.Stream newStream = null;

            string urlString = url.ToString();
            string baseUrl = method == "GET"?urlString:"";
            byte[] postData;
            string pd=null;
            request = null;

            if (method == "POST")
            {
                int n = urlString.IndexOf('&');
                baseUrl = n != -1?urlString.Substring(0, n):urlString;
                pd = n != -1?urlString.Substring(n + 1):"";
            }


            try
            {
                request = (HttpWebRequest)WebRequest.Create(baseUrl);
                request.Method = method;
                // Gzip and deflate responses are decompressed transparently.
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.KeepAlive = true;
                // Requests go out as HTTP/1.0 while still asking for the connection to be kept
                // open.
                request.ProtocolVersion = HttpVersion.Version10;
                // With write buffering off, ContentLength must be set before the request stream is
                // opened, which the POST branch below does.
                request.AllowWriteStreamBuffering = false;
                request.CachePolicy = m_noCachePolicy;
                if (timeout != 0) request.Timeout = timeout;

                // COOKIE_SET sends copies of the stored cookies, name and value only, in a private
                // container, so cookies set by the response are not kept.
                if ((type & COOKIE_SET) != 0)
                {
                    CookieContainer ccc = new CookieContainer();
                    CookieCollection cookies = m_cookieContainer.GetCookies(request.RequestUri);
                    for (int i = 0; i < cookies.Count; i++)
                    {
                        ccc.Add(request.RequestUri, new Cookie(cookies[i].Name, cookies[i].Value));
                    }
                    request.CookieContainer = ccc;
                }

                // COOKIE_SAVE attaches the shared container itself, so response cookies land in
                // it; when both bits are set, this assignment wins.
                if ((type & COOKIE_SAVE) != 0)
                {
                    request.CookieContainer = m_cookieContainer;
                }

                if (method == "POST")
                {
                    if (!string.IsNullOrEmpty(m_contentType))
                    {
                        request.ContentType = m_contentType;
                    }
                    // The body is the text after '&' encoded as ASCII, so any non-ASCII character
                    // is sent as '?'.
                    postData = Encoding.ASCII.GetBytes(pd);
                    request.ContentLength = postData.Length;

                    // An empty body is sent with Content-Length 0, and no request stream is
                    // opened.
                    if (request.ContentLength > 0)
                    {
                        newStream = request.GetRequestStream();
                        newStream.Write(postData, 0, postData.Length);
                        newStream.Close();
                    }
                }
            }
            catch (WebException ex)
            {
                if (newStream != null) newStream.Close();

                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::ProcessRequest() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;
            }
            catch (Exception ex)
            {
                if (newStream != null) newStream.Close();

                StringBuilder s = new StringBuilder();
                s.AppendFormat("DJHttpComm::ProcessRequest() Error {0} ", ex.Message);
                FenroDex.LogException(s, ex, 10);
                rtnValue = 0;

            }

            return rtnValue;
        }

        #endregion
    }
}
