/*
 * Carries the whole state of one asynchronous request in public fields. That state covers what is
 * sent and what comes back, the timing ticks, cookies and tokens, the owning processor, and the
 * delegates that reshape data. Its virtual methods return neutral defaults (1, 0, -1, empty
 * strings, no-ops), so subclasses override only the steps they need. ConvertReceive and
 * ConvertRsponse run an assigned delegate first, and ConvertRsponse falls back to the raw
 * ReceiveData. The two log methods each append one formatted line to a caller's StringBuilder,
 * using the processor's identifiers when one is attached.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
namespace ZentaVio
{
    /// <summary>
    /// 異步請求請求類別
    /// </summary>
    public class DJAsyncRequest
    {
        /// <summary>
        /// 事件名稱
        /// </summary>
        public string EventName = string.Empty;
        public string DataToken = string.Empty;
        /// <summary>
        /// 批次Id
        /// </summary>
        public string BatchId;
        /// <summary>
        /// 種類
        /// </summary>
        public string Kind = string.Empty;
        /// <summary>
        /// 請求通訊ID
        /// </summary>
        public string Id;
        public string ClientId = string.Empty;
        /// <summary>
        /// 請求發送字串
        /// </summary>
        public string SendData;
        public object SendObj;
        /// <summary>
        /// When non-empty, CreateSendLog writes this instead of SendData, so the logged text can
        /// differ from what is actually sent.
        /// </summary>
        public string SendDataLog;
        /// <summary>
        /// 返回返回資料
        /// </summary>
        public string ReceiveData;
        /// <summary>
        /// Code and ErrMesg are written into the receive log line by CreateReceiveLog, each in its
        /// own parentheses after ReceiveData.
        /// </summary>
        public string Code = string.Empty;
        public string ErrMesg = string.Empty;
        public string Simulate = string.Empty;
        /// <summary>
        /// 返回接收XML
        /// </summary>
        public XmlNode ReceiveNode;
        /// <summary>
        /// 返回解析過的
        /// </summary>
        public object ReceiveObj;
        /// <summary>
        /// Both encodings start as UTF-8 and stay so unless a caller or subclass replaces them.
        /// </summary>
        public System.Text.Encoding SendEncoding = Encoding.UTF8;
        public System.Text.Encoding ReceiveEncoding = Encoding.UTF8;
        public int TimeoutMode;
        /// <summary>
        /// 逾時時間
        /// </summary>
        public int Timeout;
        public string Hosts = string.Empty;
        public string Method = string.Empty;
        public string ContentType = string.Empty;
        /// <summary>
        /// 刻度開始時間
        /// </summary>
        public long BeginTimeTick;
        /// <summary>
        /// 期望逾時刻度時間
        /// </summary>
        public long ExpireTimeTick;
        /// <summary>
        /// 刻度結束時間
        /// </summary>
        public long EndTimeTick;
        /// <summary>
        /// 成本
        /// </summary>
        public int Cost;
        public Hashtable Performances;
        public StringBuilder LogSB = new StringBuilder();
        public object SimulateObj;
        public object SendToken;
        public object SendCookie;
        public object ReceiveToken;
        public object ReceiveCookie;
        public object Obj;
        /// <summary>
        /// May be null; both log methods then leave the processor parts of the line empty.
        /// </summary>
        public DJAsyncRequestProcessor Processor;
        public DJAsyncRequestCallback Callback;        
        public DJAsyncRequestConvertResponseCallback ConvertResponseCallback;
        public DJAsyncRequestConvertReceiveCallback ConvertReceiveCallback;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public virtual int Init()
        {
            // The base returns 1 without doing any work; subclasses override it to prepare the
            // request.
            return 1;
        }
        /// <summary>
        /// 送出请求
        /// </summary>
        public virtual int SendAsync(StringBuilder logSB, DJAsyncRequestPerfInfo perfInfo, DJAsyncRequestClient client)
        {
            // The base sends nothing and returns 0; the real send is left to subclasses.
            return 0;
        }

        /// <summary>
        /// 设置反馈档的
        /// </summary>
        /// <param name="obj"></param>
        public virtual void SetResponseTask(object obj)
        {

        }
        /// <summary>
        /// 获取反馈档的
        /// </summary>
        /// <returns></returns>
        public virtual int GetResponseSeq()
        {
            // -1 is what the base reports when no response sequence is tracked.
            return -1;
        }

        #region 采 Callback 模式
        /// <summary>
        /// 转换请求体
        /// </summary>
        /// <returns></returns>
        public virtual string CreateMessage()
        {
            return string.Empty;
        }
        public virtual void ParseResponse()
        {
        }
        /// <summary>
        /// 转换接收体
        /// </summary>
        public virtual void ConvertReceive()
        {
            // Without a delegate the base conversion does nothing, leaving ReceiveData and
            // ReceiveObj as they are.
            if (this.ConvertReceiveCallback != null)
            {
                this.ConvertReceiveCallback();
            }
        }
        /// <summary>
        /// 转换返回体
        /// </summary>
        /// <returns></returns>
        public virtual string ConvertRsponse()
        {
            string data = string.Empty;
            // When the delegate is set it fully replaces the base conversion, and
            // BaseConvertRsponse is not called.
            if (this.ConvertResponseCallback != null)
            {
                data = this.ConvertResponseCallback();
            }
            else
            {
                data = BaseConvertRsponse();
            }
            return data;
        }
        public virtual string BaseConvertRsponse()
        {
            // Returns the received text unchanged; subclasses can override this to transform it.
            return this.ReceiveData;
        }
        #endregion 采 Callback 模式

        /// <summary>
        /// Suspend状态
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="sb"></param>
        /// <param name="suffix"></param>
        public void CreateSendLog(string prefix, StringBuilder sb, string suffix)
        {
            // Each identifier is guarded against a null Processor separately; a null Processors
            // also gives an empty first part.
            string processorsId = this.Processor != null && this.Processor.Processors != null ? this.Processor.Processors.Id : string.Empty;
            string processorName = this.Processor != null ? this.Processor.Name.ToString() : string.Empty;
            string processorIndex = this.Processor != null ? this.Processor.Index.ToString() : string.Empty;
            string sendData = string.IsNullOrEmpty(this.SendDataLog) ? this.SendData : this.SendDataLog;
            // Example: with no Processor, Id "42" and SendData "<a/>", the text after the time
            // reads " Send:(---42)(<a/>)" followed by the suffix.
            sb.AppendFormat("{0}{1} Send:({2}-{3}-{4}-{5})({6}){7}", prefix, FenroDex.GetCurrentTime(1),
                processorsId, processorName, processorIndex, Id, sendData, suffix);
        }
        public void CreateReceiveLog(string prefix, StringBuilder sb, string suffix)
        {
            string processorsId = this.Processor != null && this.Processor.Processors != null ? this.Processor.Processors.Id : string.Empty;
            string processorName = this.Processor != null ? this.Processor.Name.ToString() : string.Empty;
            string processorIndex = this.Processor != null ? this.Processor.Index.ToString() : string.Empty;
            // Uses the same layout as the send line, with ReceiveData, Code and ErrMesg each in
            // its own parentheses.
            sb.AppendFormat("{0}{1} Recv:({2}-{3}-{4}-{5})({6})({7})({8}){9}", prefix, FenroDex.GetCurrentTime(1),
                processorsId, processorName, processorIndex, Id, this.ReceiveData, this.Code, this.ErrMesg, suffix);
        }
    }
}
