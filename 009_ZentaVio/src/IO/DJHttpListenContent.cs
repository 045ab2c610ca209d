/*
 * Holds one HttpListener exchange: the context, request and response, plus the local and remote
 * endpoint strings captured at start for monitor and log output. Its static GetQueryMap turns a
 * listener request into a Hashtable of parameters. POST bodies are read fully and parsed like a
 * query string, merged with the URL's own query and kept raw in Base64. Four reserved keys
 * describing the URL, method, last path segment and client endpoint are then added through
 * InsertQueryMap.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ZentaVio.IO
{
    public class DJHttpListenContent : DJHttpBase
    {
        #region PROPERTY

        public HttpListenerContext Content
        {
            get;
            set;
        }

        public HttpListenerRequest Request
        {
            get;
            set;
        }

        public HttpListenerResponse Response
        {
            get;
            set;
        }

        public String LocalAddress
        {
            get;
            set;
        }

        public String RemoteAddress
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Addresses are reset to empty strings before the base runs, so monitor and log text never
        /// prints null before StartOK fills them.
        /// </summary>
        public override void Init()
        {
            LocalAddress = string.Empty;
            RemoteAddress = string.Empty;

            base.Init();
        }

        /// <summary>
        /// Endpoints are turned into strings once here, each only if present, so later logging does
        /// not touch the request again.
        /// </summary>
        public override void StartOK()
        {
            if (Request != null)
            {
                if (Request.LocalEndPoint != null)
                {
                    LocalAddress = Request.LocalEndPoint.ToString();
                }

                if (Request.RemoteEndPoint != null)
                {
                    RemoteAddress = Request.RemoteEndPoint.ToString();
                }
            }

            base.StartOK();
        }

        /// <summary>
        /// Flushes and closes the output stream before Abort so written data is pushed out first.
        /// Any failure is logged with the addresses, and base.Close still runs.
        /// </summary>
        public override void Close()
        {
            try
            {
                Response.OutputStream.Flush();
                Response.OutputStream.Close();

                Response.Abort();
            }
            catch(Exception ex)
            {
                StringBuilder bld = new StringBuilder();
                bld.AppendFormat("DJHttpListenContent::Close Error");
                GenerateLogMessage(bld);
                FenroDex.LogException(bld, ex);
            }

            base.Close();
        }

        /// <summary>
        /// Appends only the two endpoint strings to the monitor text.
        /// </summary>
        public override void GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(" localAddress='{0}'", LocalAddress);
            mesg.AppendFormat(" remoteAddress='{0}'", RemoteAddress);
        }

        public override void GenerateLogMessage(StringBuilder sb)
        {
            sb.AppendFormat(",(LocalAddress:{0})", LocalAddress);
            sb.AppendFormat(",(RemoteAddress:{0})", RemoteAddress);
        }

        #region QUERYMAP FOR CHANNEL
        /// <summary>
        /// Same as the two-argument form with UTF-8 as the encoding for both body and query.
        /// </summary>
        public static Hashtable GetQueryMap(HttpListenerRequest request)
        {
            return GetQueryMap(request, Encoding.UTF8);
        }

        /// <summary>
        /// For POST the body is read to the end, decoded with the given encoding and parsed as
        /// parameters; URL query parameters are copied over them, so on a duplicate key the URL
        /// value wins. Any method other than POST parses only the URL query and is recorded as
        /// "GET".
        /// </summary>
        public static Hashtable GetQueryMap(HttpListenerRequest request, Encoding encoding)
        {
            Hashtable queryMap = new Hashtable();
            String method = String.Empty;
            String querystring = String.Empty;

            if (request.HttpMethod == "POST")
            {
                Stream body = request.InputStream;
                MemoryStream msBuff = new MemoryStream();

                // Reads in 4096-byte pieces until Read returns 0, so bodies of any length are
                // gathered whole in memory.
                byte[] buffer = new byte[4096];
                int len = -1;
                do
                {
                    len = body.Read(buffer, 0, buffer.Length);
                    if (len > 0)
                    {
                        msBuff.Write(buffer, 0, len);
                    }
                } while (len > 0);
                msBuff.Seek(0, SeekOrigin.Begin);
                buffer = msBuff.ToArray();
                msBuff.Close();

                String bodyString = encoding.GetString(buffer, 0, buffer.Length);
                queryMap = FenroDex.GetUrlParameter(bodyString, false, encoding);
                
                String url = String.Empty;
                String flag = String.Empty;
                url = request.Url.ToString().TrimEnd(new char[] { '?' });
                flag = url.Contains("?") ? "&" : "?";
                // If the body parsed to no parameters it is dropped, so the rebuilt URL ends with
                // the bare joiner; leading "?" and then "&" are stripped to avoid doubling the
                // joiner.
                bodyString = queryMap.Count > 0 ? bodyString.TrimStart(new char[] { '?' }).TrimStart(new char[] {'&'}) : String.Empty;
                querystring = String.Format("{0}{1}{2}", url, flag, bodyString);
                method = "POST";
                Hashtable queryMapGet = FenroDex.GetUrlParameter(request.Url.Query, false, encoding);
                foreach (DictionaryEntry de in queryMapGet)
                {
                    String key = de.Key as String;
                    String value = de.Value as String;
                    queryMap[key] = value;
                }
                // Keeps the raw body bytes, not the decoded text, so callers can recover binary
                // content.
                queryMap["query_post"] = Convert.ToBase64String(buffer, 0, buffer.Length);
            }
            else
            {
                Uri uri = new Uri(request.Url.OriginalString);
                queryMap = FenroDex.GetUrlParameter(uri.Query, false, encoding);
                
                querystring = request.Url.OriginalString;
                method = "GET";
            }

            InsertQueryMap(queryMap, request.Url, method, querystring, request.RemoteEndPoint.ToString());
            return queryMap;
        }

        /// <summary>
        /// Takes the last URL segment as the action; for "/svc/poll/cmd" the segments are "/",
        /// "svc/", "poll/", "cmd" and the action is "cmd", while a trailing slash as in "/svc/"
        /// gives "svc/".
        /// </summary>
        public static void InsertQueryMap(Hashtable queryMap, Uri url, String method, String queryUrl, String clientIP)
        {
            String action = String.Empty;
            if (url.Segments != null && url.Segments.Length > 0)
            {
                action = FenroDex.GetDataValue(url.Segments[url.Segments.Length - 1]);
            }
            InsertQueryMap(queryMap, action, method, queryUrl, clientIP);
        }

        /// <summary>
        /// Written last, so these four keys replace any request parameters of the same names.
        /// </summary>
        public static void InsertQueryMap(Hashtable queryMap, String action, String method, String queryUrl, String clientIP)
        {
            queryMap["query_url"]       = FenroDex.GetDataValue(queryUrl);
            queryMap["query_method"]    = FenroDex.GetDataValue(method);
            queryMap["query_action"]    = FenroDex.GetDataValue(action);            
            queryMap["query_clientIP"]  = FenroDex.GetDataValue(clientIP);
        }
        #endregion
    }
}
