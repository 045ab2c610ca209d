/*
 * Dispatches each web service request to the WCF server held by Server.Server and stores the
 * result on the request context. Init sizes the module's DJBuffer from configuration, and
 * ProcessContent passes that one buffer to every handler it tries. ProcessContent runs a get chain
 * or a set chain of handlers and stops at the first one that yields a stream or a byte array. It
 * then passes any byte result to ExecuteFinsish, which writes it to the context only when no error
 * code has been set. Exceptions are logged and swallowed, so the caller sees whatever the context
 * held at that point.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.IO.Compression;

namespace ZentaVio.WebService
{
    /// <summary>
    /// 主界面－操作
    /// </summary>
    public class DJWebServiceModuleBase : DJWebServiceModule
    {
        /// <summary>
        /// Default capacity in bytes, 1024 * 1024 = 1,048,576; Init falls back to it when the
        /// config has no bufferSize.
        /// </summary>
        private int m_bufferSize = 1024 * 1024; //一般緩存

        /// <summary>
        /// 一般緩存
        /// </summary>
        private DJBuffer m_djBuffer = new DJBuffer();

        /// <summary>
        /// 一般緩存．
        /// </summary>
        public DJBuffer DJBuffer { get { return m_djBuffer; } }

        /// <summary>
        /// DJBase初始化
        /// </summary>
        /// <returns>實體運作結果，負值表示異常，其餘為正常</returns>
        public override int Init()
        {
            // The buffer is resized from configuration only when the base's Single value is 0;
            // otherwise the parameterless DJBuffer created at field initialization stays in place.
            if (base.Single == 0)
            {
                m_bufferSize = FenroDex.GetDataValueInt(Config.ConfNode, "bufferSize", m_bufferSize.ToString());
                m_djBuffer = new DJBuffer(new byte[m_bufferSize]);
            }
            return base.Init();
        }

        /// <summary>
        /// 服務處理，依據輸入參數做相對應處理
        /// </summary>
        /// <param name="wsContent">wsContent</param>
        public override void ProcessContent(DJWebServiceContext wsContent)
        {
            try
            {
                if (Server.Server != null)
                {
                    DJWCFService server = Server.Server;
                    Hashtable queryMap = wsContent.QueryMap;
                    // A taskTimeout sent by the caller wins; otherwise the module's TaskTimeout
                    // goes into the shared query map, so every handler below reads the same value.
                    if (!queryMap.ContainsKey("taskTimeout"))
                    {
                        queryMap["taskTimeout"] = TaskTimeout.ToString();
                    }

                    // 檢查是否有 query_action='getMessage'。如果是 getMessage，呼叫 ProcessGetRequest。否則呼叫 ProcessSetRequest
                    string actionCommand = FenroDex.GetDataValue(queryMap, "query_action", string.Empty, 0).ToUpper();
                    byte[] responseMessage = null;
                    DJWCFDataStream djDataStream = null;
                    // The upper-cased action is matched by substring, so "getMessage" and any
                    // longer action containing it take the get chain. Every other action,
                    // including a missing one, takes the set chain.
                    if (actionCommand.Contains("GETMESSAGE"))
                    {
                        // The chain runs in this order: buffer-based default handler, byte-array
                        // default handler, system-to-system handler, then the buffer-based and
                        // byte-array service handlers. Each step runs only when the one before it
                        // produced nothing.
                        djDataStream = server.ProcessDefaultGetRequest(queryMap, this.DJBuffer.Buffer, this.DJBuffer.Offset, this.DJBuffer.Current);    //自行產生的回應
                        if (djDataStream == null)
                        {
                            responseMessage = server.ProcessDefaultGetRequest(queryMap);    //自行產生的回應
                            if (responseMessage == null)
                            {
                                // A result of 1 or more means this handler dealt with the request
                                // itself. No stream or message is then produced, and
                                // ExecuteFinsish stores null as the Buffer unless an error code is
                                // set.
                                if (server.ProcessGetRequest(wsContent, queryMap, this.DJBuffer.Buffer, this.DJBuffer.Offset, this.DJBuffer.Current) < 1)// 系統對系統的處理
                                {
                                    djDataStream = server.ProcessGetRequest(queryMap, this.DJBuffer.Buffer, this.DJBuffer.Offset, this.DJBuffer.Current);    //服務處理後回應
                                    if (djDataStream == null)
                                    {
                                        responseMessage = server.ProcessGetRequest(queryMap);    //服務處理後回應
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Mirrors the get chain with the Set handlers, in the same order and with
                        // the same stop conditions.
                        djDataStream = server.ProcessDefaultSetRequest(queryMap, this.DJBuffer.Buffer, this.DJBuffer.Offset, this.DJBuffer.Current);    //自行產生的回應
                        if (djDataStream == null)
                        {
                            responseMessage = server.ProcessDefaultSetRequest(queryMap);    //自行產生的回應
                            if (responseMessage == null)
                            {
                                if (server.ProcessSetRequest(wsContent, queryMap, this.DJBuffer.Buffer, this.DJBuffer.Offset, this.DJBuffer.Current) < 1)// 系統對系統的處理
                                {
                                    djDataStream = server.ProcessSetRequest(queryMap, this.DJBuffer.Buffer, this.DJBuffer.Offset, this.DJBuffer.Current);    //服務處理後回應
                                    if (djDataStream == null)
                                    {
                                        responseMessage = server.ProcessSetRequest(queryMap);    //服務處理後回應
                                    }
                                }
                            }
                        }
                    }

                    // At most one of djDataStream and responseMessage is non-null, because each
                    // byte-array handler runs only after the matching stream handler returned
                    // null.
                    if (djDataStream != null)
                    {
                        wsContent.DataStream = djDataStream;
                    }
                    // 如果有指定回應壓縮，就不在此處理
                    string queryZip = FenroDex.GetDataValue(queryMap, "_zip", string.Empty, 0);
                    string queryDownload = FenroDex.GetDataValue(queryMap, "_download", string.Empty, 0);
                    // The message goes through GunZipMessage only when _zip is exactly "1",
                    // _download is non-empty and there are bytes to process. A null or empty
                    // message is passed on unchanged.
                    if (queryZip == "1" && !string.IsNullOrEmpty(queryDownload) && responseMessage != null && responseMessage.Length > 0)
                    {
                        responseMessage = FenroDex.GunZipMessage(responseMessage);
                    }
                    // This also runs when a stream was produced; responseMessage is then null, so
                    // the context's Buffer is set to null.
                    ExecuteFinsish(wsContent, responseMessage);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so a failing handler leaves the
                // context with whatever fields were already set.
                StringBuilder action = new StringBuilder();
                action.AppendFormat("DJWebServiceModuleBase::ProcessContent Error");
                FenroDex.LogException(action.ToString(), e, 10, null);
            }
        }

        /// <summary>
        /// 結束
        /// </summary>
        /// <param name="wsContent">wsContent</param>
        /// <param name="buffer">資料</param>
        public void ExecuteFinsish(DJWebServiceContext wsContent, byte[] buffer)
        {
            // When a handler has set ErrorCode, the context keeps its existing Buffer and the
            // handler bytes are dropped.
            if (string.IsNullOrEmpty(wsContent.ErrorCode))
            {
                wsContent.Buffer = buffer;
            }
        }

        /// <summary>
        /// 回應監視資訊
        /// </summary>
        /// <param name="mesg">回應字串</param>
        /// <param name="type">型態</param>
        /// <returns>實體運作結果，負值表示異常，其餘為正常</returns>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // Base monitor text is written inside the opening tag, so it lands as attribute text;
            // the element itself has no children.
            mesg.AppendFormat("<DJWebServiceModuleBase ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            mesg.AppendFormat("</DJWebServiceModuleBase>");
            return DJDefine.OK;
        }
    }
}
