/*
 * State carriers and a callback adapter for the asynchronous HTTP requests. The status objects
 * travel as async state into the response and timeout callbacks. The adapter turns a raw
 * HttpWebResponse into an XmlDocument (Type 1) or an XPathDocument (Type 2) before calling the
 * matching typed callback.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Web;

namespace ZentaVio
{
    /// <summary>
    /// Passed to BeginGetResponse as state; Response is filled in by the response callback.
    /// </summary>
    public class DJHttpCommAsyncRequestStatus
    {
        public HttpWebRequest Request;
        public HttpWebResponse Response;
        public DJLookupAsyncResponseCallback<HttpWebResponse> Callback;
        public int Type;
        public int TTimeout;
    }

    /// <summary>
    /// Given to the thread-pool timeout wait so it can close a late response and abort Request.
    /// </summary>
    public class DJHttpCommAsyncTimeoutStatus
    {
        public HttpWebRequest Request;
        public IAsyncResult Result;
    }

    public class DJHttpCommAsyncRequestCallbackAdapter
    {
        public DJLookupAsyncResponseCallback<XmlDocument> XmlCallback;
        public DJLookupAsyncResponseCallback<XPathDocument> XPathCallback;
        public int Type;

        /// <summary>
        /// Parses and closes the response, then hands the document on. Parse errors propagate back
        /// to the response callback, which logs them.
        /// </summary>
        public void Adapter(HttpWebResponse response)
        {
            if (response == null)
            {
                // A request that got no response passes on a null document.
                if ((Type == 1) && (XmlCallback != null)) XmlCallback(null);
                if ((Type == 2) && (XPathCallback != null)) XPathCallback(null);
                return;
            }
            if ((Type == 1) && (XmlCallback != null))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null; 
                doc.Load(response.GetResponseStream());
                response.Close();
                XmlCallback(doc);
            }
            else if ((Type == 2) && (XPathCallback != null))
            {
                // DTDs are parsed, but with no resolver no external ones are fetched.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.XmlResolver = null;
                XPathDocument doc = new XPathDocument(XmlReader.Create(response.GetResponseStream(), settings));
                response.Close();
                XPathCallback(doc);
            }
        }
    }
}
