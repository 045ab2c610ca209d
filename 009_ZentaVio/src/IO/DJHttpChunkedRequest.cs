/*
 * Opens an HTTP request to the URL held in the connection config's HttpChunked value and reads the
 * response body as an inbound byte stream for the MELVINIXChannel base. Init builds the
 * HttpWebRequest on the DJHttpWeb holder and reads the rFilter and sFilter settings. Start then
 * waits in GetResponse, keeps the response stream, reports the DJSERIAL response header through
 * StartOK and calls Begin. Each ReceiveSync reads from that stream, SplitReceiveMessage wraps the
 * read as one DJBuffer, and EndReceiveMessage decodes it with rFilter and hands non-empty messages
 * to the Processor.
 */
using System;
using System.Text;
using System.Collections.Generic;

using System.Net;
using System.IO;
using System.Net.Sockets;

namespace ZentaVio.IO
{
    public class DJHttpChunkedRequest : MELVINIXChannel
    {
        //http请求类
        private DJHttpWeb m_httpBase = new DJHttpWeb();
        //记录接收数据的rFIlter
        private int m_rFilter;
        /// <summary>
        /// Read in Init only to be shown by GetMonitorInfo; unlike m_rFilter it takes no part in
        /// decoding.
        /// </summary>
        private int m_sFilter;

        public DJHttpWeb HttpBase
        {
            get { return m_httpBase; }
        }

        /// <summary>
        /// Exceptions are logged, not rethrown. If base.Init throws, ret stays 0; if a later step
        /// throws, ret keeps whatever base.Init returned even though the request may not be set up.
        /// </summary>
        public override int Init()
        {
            int ret = 0;
            MELVINIXConnConfig cConfig = ConnConfig;
            string url = FenroDex.GetDataValue(cConfig.HttpChunked);
            
            try
            {
                ret = base.Init();

                HttpBase.Url = url;
                HttpBase.ConnConfig = ConnConfig;
                // Creating the request opens no connection; the first network exchange happens in
                // Start through GetResponse.
                HttpBase.Request = WebRequest.Create(url) as HttpWebRequest;
                HttpBase.Request.Timeout = ConnConfig.ReceiveTimeout;
                // The query map is taken from the request before HttpBase.Init runs, so Init can
                // already use it.
                HttpBase.QueryMap = DJHttpWeb.GetQueryMap(HttpBase.Request);
                HttpBase.Init();

                //读取rFilter
                m_rFilter = FenroDex.GetDataValueInt(Config.ConfNode, "rFilter", "0");
                m_sFilter = FenroDex.GetDataValueInt(Config.ConfNode, "sFilter", "0");
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                StringBuilder bld = new StringBuilder();
                bld.AppendFormat("DJHttpChunkedRequest::Init Error ({0})({1})({2})", ex.ErrorCode.ToString(), ex.Message, url);
                FenroDex.LogException(bld, ex);
            }
            catch (Exception ex)
            {
                StringBuilder bld = new StringBuilder();
                bld.AppendFormat("DJHttpChunkedRequest::Init Error ({0})({1})", ex.Message, url);
                FenroDex.LogException(bld, ex);
            }
            return ret;
        }

        public override void Close()
        {
            if (HttpBase != null)
            {
                HttpBase.Close();
            }

            base.Close();
        }
        
        /// <summary>
        /// Returns 1 only when the response and its stream were obtained and Begin was reached; any
        /// failure is logged and gives 0.
        /// </summary>
        public override int Start()
        {
            int ret = 0;            

            try
            {
                HttpBase.Response = HttpBase.Request.GetResponse() as HttpWebResponse;
                HttpBase.Stream = HttpBase.Response.GetResponseStream();
                // StartOK runs before Begin so the holder and base are marked started, with the
                // serial from the DJSERIAL response header, before reading begins; the key is
                // always empty here.
                this.StartOK(HttpBase.Response.Headers.Get("DJSERIAL"), string.Empty);
                Begin();
                ret = 1;
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                StringBuilder bld = new StringBuilder();
                bld.AppendFormat("DJHttpChunkedRequest::Start Error ({0})({1})", ex.ErrorCode.ToString(), ex.Message);
                GenerateLogMessage(bld);
                FenroDex.LogException(bld, ex);
            }
            catch (Exception ex)
            {
                WebException webEx = ex as WebException;
                // A WebException can carry an error response; closing it releases the underlying
                // connection.
                if (webEx != null && webEx.Response != null) webEx.Response.Close();
                StringBuilder bld = new StringBuilder();
                bld.AppendFormat("DJHttpChunkedRequest::Start Error ({0})", ex.Message);
                GenerateLogMessage(bld);
                FenroDex.LogException(bld, ex);
            }

            return ret;
        }

        public override void StartOK(string serial, string key)
        {
            HttpBase.StartOK();
            base.StartOK(serial, key);
        }

        public override void GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(" rFilter='{0}' sFilter='{1}' ", m_rFilter.ToString(), m_sFilter.ToString());
            HttpBase.GetMonitorInfo(mesg, type);
            base.GetMonitorInfo(mesg, type);
        }

        /// <summary>
        /// Writes nothing and reports 0 bytes for every call.
        /// </summary>
        public override int SendSync(byte[] buffer, int offset, int count, int timeout)
        {
            return 0;
        }

        /// <summary>
        /// Returns the count read straight from the response stream, which is 0 once the stream has
        /// ended.
        /// </summary>
        public override int ReceiveSync(byte[] buffer, int offset, int count, int timeout)
        {
            return HttpBase.Stream.Read(buffer, offset, count);
        }

        /// <summary>
        /// The whole received span becomes a single DJBuffer with no framing; on an exception the
        /// method returns null instead of a list.
        /// </summary>
        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            List<DJBuffer> djBufferList = new List<DJBuffer>();

            try
            {
                DJBuffer djBuffer = new DJBuffer(buffer, offset, count);
                djBufferList.Add(djBuffer);
            }
            catch(Exception ex)
            {
                djBufferList = null;
                StringBuilder bld = new StringBuilder();
                bld.AppendFormat("DJHttpChunkedRequest::SplitReceiveMessage Error ");
                FenroDex.LogException(bld, ex);
            }
            return djBufferList;
        }

        /// <summary>
        /// Decodes the bytes from Offset up to Current with the rFilter setting; only a result
        /// whose head Mesg is non-empty is forwarded, and 1 is returned in every case.
        /// </summary>
        public override int EndReceiveMessage(DJBuffer djBuffer)
        {
            DJEventContent responseContent = FenroDex.ProcessorSocketEventReceive(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current, m_rFilter);
            if (!String.IsNullOrEmpty(responseContent.Head.Mesg))
            {
                Processor.SendMessage(responseContent);
            }
            return 1;
        }
    }
}
