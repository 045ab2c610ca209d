/*
 * Carries the state of one asynchronous HTTP request between its callbacks. It holds the request
 * and response objects, a 1024-byte read buffer and a memory stream that collects the body. It
 * also keeps timing ticks, a caller token and the completion callback. DisposeManaged closes the
 * collected stream and the response, then calls the base disposal.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace ZentaVio
{
    public class DJHttpRequestState : DJDisposable
    {
        public string Hosts = string.Empty;
        public string Url = string.Empty;
        public long BeginTick;
        public long EndTick;
        public long ExpireTimeTick;
        public int IsTimeout = 0;
        public byte[] BufferWrite;
        public byte[] BufferRead = new byte[1024];
        public HttpWebRequest Request;
        public HttpWebResponse Response;
        public Stream ResponseStream;
        public MemoryStream ResultStream = new MemoryStream();
        public object Token;
        public FenroDex.GetHttpResponseAsyncCallBack CallBack;
        
        public override void DisposeManaged()
        {
            if (ResultStream != null)
            {
                ResultStream.Close();
            }
            if (Response != null)
            {
                Response.Close();
            }
            if (ResultStream != null)
            {
                ResultStream.Close();
            }
            base.DisposeManaged();
        }
        /// <summary>
        /// Cancels the request if one was created. Any failure is logged under the httpcomm
        /// category, tagged with the URL, instead of being thrown to the caller.
        /// </summary>
        public void Abort()
        {
            try
            {
                if (Request != null)
                {
                    Request.Abort();
                }
            }
            catch (Exception ex)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("({0})DJHttpRequestState::Abort Error", Url);
                FenroDex.LogException(mesg.ToString(), ex, 10, "httpcomm");
            }
        }
    }
}
