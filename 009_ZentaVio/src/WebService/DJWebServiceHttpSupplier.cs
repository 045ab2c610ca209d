/*
 * Sends the HTTP reply for a finished web service request through HttpListener. ProcessEvent turns
 * an incoming event into content and passes RESPONSE events to ProcessRESPONSE, which reads the
 * DJWebServiceContext carried in that content. ProcessRESPONSE applies gzip, custom headers, a
 * download disposition and the content type, then writes either the context's data stream or its
 * byte buffer. Failures are logged together with the request's log details, and the response is
 * closed in a finally block on every path that reaches the try.
 */
using System;
using System.Collections;

using System.Text;
using System.IO;
using System.Net;

namespace ZentaVio.WebService
{
    public class DJWebServiceHttpSupplier : DJEventProcessor
    {
        public DJWebServiceHttpListener Listener
        {
            get;
            set;
        }

        public override int InitializeTask()
        {
            return base.InitializeTask();
        }

        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            string eventName = head.EventName;
            // The content is built by FenroDex from the head and item map, and its Obj is cast
            // with as, so an object of another type arrives in ProcessRESPONSE as null.
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            // Only RESPONSE is handled here; any other event name is ignored and produces no
            // output.
            switch (eventName)
            {
                case "RESPONSE":
                    {
                        ProcessRESPONSE(content.Obj as DJWebServiceContext);
                        break;
                    }
            }
        }

        //返回数据
        public void ProcessRESPONSE(DJWebServiceContext wsContext)
        {
            byte[] buffer = wsContext.Buffer;
            // Context is held as a plain object, so a context that is not an HttpListenerContext
            // skips the whole method and no response is written or closed here.
            HttpListenerContext context = wsContext.Context as HttpListenerContext;
            if (context != null)
            {
                try
                {
                    HttpListenerResponse ret = context.Response;
                    //响应压缩
                    string zip = FenroDex.GetDataValue(wsContext.Zip, string.Empty);
                    // Compression is applied to the buffer only when it is non-empty, and the gzip
                    // header is added only in that case; the buffer is replaced by the result of
                    // GunZipMessage before its length is used below.
                    if (zip == "gzip" && buffer != null && buffer.Length > 0)
                    {
                        buffer = FenroDex.GunZipMessage(buffer);                        
                        ret.AddHeader("Content-Encoding", "gzip");
                    }

                    //处理请求Response Head
                    Hashtable heads = wsContext.Heads;
                    // Every entry in Heads is copied as a header using ToString on key and value,
                    // so Heads must not be null and no value may be null; either failure falls to
                    // the general catch.
                    foreach (DictionaryEntry item in heads)
                    {
                        string key = item.Key.ToString();
                        string value = item.Value.ToString();
                        ret.AddHeader(key, value);
                    }

                    // A _download query value turns the reply into an attachment. For example,
                    // _download=report with _zip=1 gives the file name report.rar, and _zip=0
                    // leaves it as report.
                    string fileName = FenroDex.GetDataValue(wsContext.QueryMap, "_download", string.Empty);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        wsContext.ContentType = "application/x-download";
                        string isZip = FenroDex.GetDataValue(wsContext.QueryMap, "_zip", string.Empty);
                        fileName = fileName + (isZip == "1" ? ".rar" : string.Empty);//检查文件是否需要压缩成分卷 
                        ret.AddHeader("Content-Disposition", "attachment;filename=" + fileName);
                    }

                    // Read after the download branch, so the x-download type set just above
                    // replaces any content type the module had set.
                    string contentType = FenroDex.GetDataValue(wsContext.ContentType, string.Empty);
                    if (!string.IsNullOrEmpty(contentType))
                    {
                        ret.AddHeader("Content-Type", contentType);
                    }

                    Stream stream = ret.OutputStream;
                    // A non-empty data stream takes priority over the buffer; when both are empty
                    // nothing is written and the finally block still closes the response, giving
                    // an empty body.
                    if (wsContext.DataStream != null && !wsContext.DataStream.IsEmpty())
                    {
                        DJWCFDataStream dataStream = wsContext.DataStream;
                        if (zip == "gzip")
                        {
                            ret.AddHeader("Content-Encoding", "gzip");
                        }
                        else
                        {
                            // The length is taken from the data stream only when gzip is off; with
                            // gzip no length is set before the stream writes its bytes.
                            ret.ContentLength64 = dataStream.GetLength();
                        }
                        try
                        {
                            dataStream.WriteToTarget(stream, zip);
                        }
                        finally
                        {
                            // The data stream is disposed even if writing to the output fails, so
                            // it does not outlive this request.
                            dataStream.Dispose();
                        }
                        stream.Close();
                    }
                    else if (buffer != null && buffer.Length > 0)
                    {
                        // The length is set after the optional compression above, so it matches
                        // the bytes written.
                        ret.ContentLength64 = buffer.Length;
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Close();
                    }
                }
                catch (HttpListenerException he)
                {
                    // HttpListenerException gets its own branch so that its ErrorCode and
                    // NativeErrorCode appear in the log message.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJWebServiceHttpSupplier::ProcessRESPONSE HttpListener Error ({0})({1})", he.ErrorCode, he.NativeErrorCode);

                    // Building the request details is best effort; any error there is swallowed so
                    // that the original exception is still logged.
                    try
                    {
                        StringBuilder logSB = DJWebServiceTemplate.GetLogContent(wsContext);
                        sb.Append(logSB);
                    }
                    catch (Exception)
                    {
                    }
                    FenroDex.LogException(sb.ToString(), he);
                }
                catch (Exception e)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJWebServiceHttpSupplier::ProcessRESPONSE Error");

                    try
                    {
                        StringBuilder logSB = DJWebServiceTemplate.GetLogContent(wsContext);
                        sb.Append(logSB);
                    }
                    catch (Exception)
                    {
                    }
                    FenroDex.LogException(sb.ToString(), e);
                }
                finally
                {
                    try
                    {
                        // Closing here ends the request whether the write succeeded or failed;
                        // exceptions from Close are ignored so that the finally block itself
                        // cannot throw.
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // Monitor output wraps the base processor's attributes in a self-closing
            // DJWebServiceHttpSupplier element.
            mesg.AppendFormat("<DJWebServiceHttpSupplier ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" />");
            return 1;
        }
    }
}
