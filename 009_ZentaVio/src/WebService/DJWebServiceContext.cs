/*
 * Holds the state of one web-service request as it passes from a processor to a module. That
 * covers the posted bytes, client IP, URL, query map and headers on the way in, timing ticks and
 * log text along the way, and the response parts, internal error fields and output Buffer, Zip and
 * ContentType on the way out. It has no methods: every member is a public field or auto-property
 * with a default, and its callers decide which code fills each member and when.
 */
using System;
using System.Collections;
using System.Text;

namespace ZentaVio.WebService
{
    public class DJWebServiceContext
    {

        public DJWebServiceContentProcessor Processor { get; set; } = null;
        public DJWebServiceModule Module { get; set; } = null;
        public int Kind { get; set; } = 0;
        public DJWebServiceContextCallback Callback { get; set; } = null;
        
        public Object Context { get; set; } = null;
        /// <summary>
        /// Heads, ModuleOther and LogSB start as empty objects, while QueryMap, Post and Buffer
        /// start null, so only the latter need null checks before use.
        /// </summary>
        public Hashtable Heads = new Hashtable();
        public Hashtable QueryMap { get; set; } = null;
        public long BeginTick { get; set; } = 0;
        public long ModuleBeginTick { get; set; } = 0;
        public long ModuleCost { get; set; } = 0;
        public StringBuilder ModuleOther = new StringBuilder();

        public int State { get; set; } = 0;

        // 處理段的Log，隨 processor > module 過程不同
        public int LogLevel { get; set; } = 0;

        // 報文內容 (略過byte base64編碼)
        public byte[] Post { get; set; } = null;
        
        // 應用段紀錄
        public string ClientIP { get; set; } = string.Empty;
        public string XmlEncoding { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        public object Token { get; set; } = null;
        public object Obj { get; set; } = null;

        // 處理段
        public string ResponseBody { get; set; } = string.Empty;
        // 處理段 CDATA區塊
        public string ResponseCDATA { get; set; } = string.Empty;
        // 處理段回應給前端的訊息
        public string ResponseMessage { get; set; } = string.Empty;
        // 處理段在 /*.......*/，若是會直接回報的錯誤 <Error.....>...message..</Error>
        public string ResponseComment { get; set; } = string.Empty;
        // 處理段對內部錯誤紀錄，不應回應到前端、外部。
        public string ErrorCode { get; set; } = string.Empty;
        public string ErrorMessage { get; set; } = string.Empty;
        public string ExtraMessage { get; set; } = string.Empty;


        // 應用段取得之log，在 Module以外的 Processor
        public string Log { get; set; } = string.Empty;
        public StringBuilder LogSB { get; set; } = new StringBuilder();
        public string XmlLog { get; set; } = string.Empty;

        // 應用段、處理段
        public string ModuleID { get; set; } = string.Empty;
        // 應用段、處理段
        public string Key { get; set; } = string.Empty;

        // Buffer, Zip, ContentType 由 Processor 執行後獲得
        public byte[] Buffer { get; set; } = null;
        public string Zip { get; set; } = string.Empty;
        public string ContentType { get; set; } = string.Empty;

        // Json 格式用
        public bool Json_OutputPrefix { get; set; } = true;

        // 遇到可容許的Console errorMessage 發生時重新嘗試次數
        public int ErrorRetry = 1;

        // 外掛連線池
        public string PoolType = String.Empty;

        public int WaitTimeout = 0;

        // 啟用非同步
        public int Async = 0;

        // 已完成
        public int IsFinish = 0;

        // WCF
        [Obsolete("待淘汰，.net6不支援WCF")]
        public DJWCFDataStream DataStream { get; set; } = null;

        public long ExpireTimeTick { get; set; } = 0;
        public long WaitCount { get; set; } = 0;

        // 來源Id
        public int SourceId = 0;
        // 供應商Id
        public int SupplierId = 0;
    }
}
