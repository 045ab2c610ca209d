/*
 * Keeps symbol data for each exchange current by fetching every configured DJSymbolSource over
 * HTTP, as an XML node or as a string depending on DataKind. Work is queued with SendMessage for
 * ProcessEvent to dispatch by event name. REFRESH reloads one or all exchanges. A periodic
 * TIMECHECK refetches only sources flagged Check. A TIME event of kind 1 reloads the exchange
 * whose expiry time, taken from the fetched data, has arrived. Each fetch writes shared per-source
 * state (CheckSum, Daily, DailyHosts, DataNode or DataString, LastUpdateCount), can send the
 * stored checksum so the server may answer Not Modified, and falls back to a file cache when no
 * records were ever counted. Sources must be filled before InitializeService, which walks them.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Text;
using System.Threading;
using System.Net;
using System.Web;
using System.Security.Cryptography.X509Certificates;

namespace ZentaVio.Business
{
    /// <summary>
    /// Subclasses are expected to override ProcessCache, GetDataStringCount and
    /// ProcessREFRESHMARKET. This class returns 0 from the first two and does nothing in the third,
    /// so its own reload results depend only on whether a fetch or cache read returned a positive
    /// code.
    /// </summary>
    public class DJSymbolToolService : DJEventProcessor, IDJService, IDJObserver
    {
        //共用參數
        private string m_checkTimeId = string.Empty;
        /// <summary>
        /// Interval handed to DJTimerService.AddAlarmListen. InitializeService replaces it from
        /// config, and a value of zero or below registers no alarm at all.
        /// </summary>
        private int m_checkTime = 120;
        private int m_tryCount = 10;
        private int m_tryWaitTime = 1000;      
        /// <summary>
        /// Used as both the id and the token of the periodic alarm, so it must be set before
        /// InitializeService runs.
        /// </summary>
        public string CheckTimeId
        {
            get { return m_checkTimeId; }
            set { m_checkTimeId = value; }
        }
        public int CheckTime
        {
            get { return m_checkTime; }
            set { m_checkTime = value; }
        }
        public int TryCount
        {
            get { return m_tryCount; }
            set { m_tryCount = value; }
        }
        public int TryWaitTime
        {
            get { return m_tryWaitTime; }
            set { m_tryWaitTime = value; }
        }
        /// <summary>
        /// Optional hook consulted by both fetch methods when a request fails. Its return value is
        /// passed back to the HTTP helper, and 1 is used when it is unset.
        /// </summary>
        public CommHttpResponseErrorCallback ResponseError
        {
            get;
            set;
        }

        //各交易所的資料來源
        private DJSymbolSources m_sources = new DJSymbolSources();                               
        /// <summary>
        /// Exposes the same instance that the fetch and reload methods walk. Its Source map is
        /// keyed by exchange id, and each value holds that exchange's sources.
        /// </summary>
        public DJSymbolSources Sources
        {
            get { return m_sources; }
        }

        //第一次初始化是否使用非同步處理
        private object m_locjObj = new object();
        /// <summary>
        /// When true, InitializeService queues a REFRESH per exchange instead of loading each
        /// exchange inline before returning.
        /// </summary>
        private bool m_asyncInitReload = false;
        public bool AsyncInitReload
        {
            get { return m_asyncInitReload; }
            set { m_asyncInitReload = value; }
        }

        //1.共用實作
        //服務,執行緒,事件控制
        public string ServiceName
        {
            get;
            set;
        }
        public string ObserverName
        {
            get;
            set;
        }

        /// <summary>
        /// Accepts every notification, so Update receives all of them.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }
        /// <summary>
        /// Rebuilds the message from the head alone, dropping the item map, and queues it, so
        /// handling happens later in ProcessEvent rather than inside the notifier's call.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent msg = default(DJEventContent);
            msg.Head = head;
            msg.ItemMap = null;
            SendMessage(msg);
        }

        //1.實作 IDJService::InitializeService()
        public virtual int InitializeService()
        {
            // The config key is read exactly as written, and the current field value serves as the
            // default. A missing key therefore keeps 120, or whatever CheckTime was set to.
            XmlNode node = Config.ConfNode;
            m_checkTime = FenroDex.GetDataValueInt(node, "ckeckTime", m_checkTime.ToString());

            if (m_checkTime > 0)
            {
                //增加計時器(120秒)檢查在/資料/交換所/列表/類別(1=首檔資訊；2=過去資訊)/結束時間小於現在的時間,那麼代表交易所已經開啟了,因此需要重新呼叫列表
                string timeId = m_checkTimeId;
                // The token is the same string as the id, so the alarm can be told apart from
                // others only by CheckTimeId.
                string timeToken = timeId;
                DJTimerService timeService = DJSingleton<DJTimerService>.Instance();
                timeService.AddAlarmListen(CheckTime, false, timeId, timeToken, this);   
            }

            // Only "1" turns asynchronous loading on. Any other non-empty value turns it off, and
            // an empty or missing value keeps the current setting.
            string asyncInitReload = FenroDex.GetDataValue(node, "asyncInitReload", string.Empty);
            if (!string.IsNullOrEmpty(asyncInitReload))
                m_asyncInitReload = (asyncInitReload == "1") ? true : false;

            if (!m_asyncInitReload)
            {
                //同步初始資料
                foreach (var pair in m_sources.Source)
                {
                    string exchId = pair.Key;
                    // This call blocks for every retry and sleep of every source in the exchange.
                    // With the base ProcessCache it yields -1 when no source returned a positive
                    // code, including an exchange with no sources. That case is only logged, and
                    // the loop moves on to the next exchange.
                    int reloadOK = ReloadData(exchId, true);
                    if (reloadOK < 0)
                    {
                        StringBuilder msg = new StringBuilder();
                        msg.AppendFormat("DJSymbolToolService::InitializeService Error ({0})({1})", exchId, reloadOK);
                        FenroDex.Log(msg);
                    }
                }
            }
            else
            {
                //非同步初始
                foreach (var pair in m_sources.Source)
                {
                    string exchId = pair.Key;

                    DJEventContent msg = default(DJEventContent);
                    msg.Head.EventName = "REFRESH";
                    msg.Head.Value = exchId;
                    // Kind 1 marks the request as initial, so ProcessREFRESH calls ReloadData with
                    // focus false and the stored checksum is sent. The synchronous path above
                    // instead passes focus true and never sends it.
                    msg.Head.Kind = 1;
                    msg.ItemMap = null;
                    SendMessage(msg);
                }
            }

            // The value returned here is the base task's initialization result, not the outcome of
            // any data load.
            return base.InitializeTask();
        }

        //1.實作 IDJService::StartService()
        public virtual int StartService()
        {
            //檢查是否Start
            if (IsStart == 1)
            {
                // A second start is a no-op, and 1 is returned whether or not this call started
                // the task.
                return 1;
            }
            StartTask(1);
            return 1;
        }

        //1.實作 IDJService::SuspendService()
        public virtual int SuspendService(int value)
        {
            SuspendTask(value);
            return 1;
        }

        //1.實作 IDJService::FinishService()
        public virtual int FinishService()
        {
            // Skips FinishTask when the task is already shut down, so repeated calls are harmless.
            if (Shutdown == 1)
            {
                return 1;
            }
            FinishTask();
            return 1;
        }

        //1.實作 IDJService::GetCommInfo()
        public virtual int GetCommInfo(StringBuilder mesg, int type)
        {
            // Writes nothing into mesg and always reports 1.
            return 1;
        }

        //2.要求重新載入
        public void RefreshInfo(string exchId)
        {
            // Kind is left at its default of 0, so ProcessREFRESH treats these as forced reloads:
            // no checksum is sent, and the server cannot answer Not Modified. A null or empty id
            // queues one REFRESH for every exchange.
            if(!string.IsNullOrEmpty(exchId))
            {
                DJEventContent msg = default(DJEventContent);
                msg.Head.EventName = "REFRESH";
                msg.Head.Value = exchId;
                msg.ItemMap = null;
                SendMessage(msg);
            }
            else
            {
                foreach (var pair in m_sources.Source)
                {
                    exchId = pair.Key;
                    DJEventContent msg = default(DJEventContent);
                    msg.Head.EventName = "REFRESH";
                    msg.Head.Value = exchId;
                    msg.ItemMap = null;
                    SendMessage(msg);
                }
            }
        }
        /// <summary>
        /// Queues REFRESHMARKET with the market in Value. ProcessREFRESHMARKET receives it, and
        /// that method is virtual and empty in this class.
        /// </summary>
        public virtual void RefreshInfoMarket(string market)
        {
            DJEventContent msg = default(DJEventContent);
            msg.Head.EventName = "REFRESHMARKET";
            msg.Head.Value = market;
            msg.ItemMap = null;
            SendMessage(msg);
        }

        //3.實作 ProcessEvent()
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            // Event names not listed below fall through the switch and are dropped silently.
            string eventName = head.EventName;
            switch (eventName)
            {
                case "TIMECHECK":
                    ProcessTIMECHECK(head, itemMap);
                    break;
                case "TIME":
                    ProcessTIME(head, itemMap);
                    break;
                case "REFRESH":
                    ProcessREFRESH(head, itemMap);
                    break;
                case "REFRESHMARKET":
                    ProcessREFRESHMARKET(head, itemMap);
                    break;
            }
        }
        //3.實作 ProcessTIMECHECK()
        public virtual void ProcessTIMECHECK(DJEventHead head, Hashtable itemMap)
        {
            //每X秒,只進行遠端要日期與媒合的檔案
            foreach (var sourcePair in m_sources.Source)
            {
                // Only sources with Check equal to 1 are fetched here, each with focus false, so
                // the stored checksum goes out and an unchanged source costs a Not Modified reply
                // that returns 0.
                string exchId = sourcePair.Key;
                var sources = sourcePair.Value;

                // Becomes true once any Check source returns a positive code (1 for new remote
                // data, 2 for cache) and stays true. For example, results of 0 and 1 for two
                // sources still trigger ProcessCache once for the exchange.
                bool cache = false;
                DJSymbolSource source = null;
                foreach (var mapPair in sources)
                {
                    source = mapPair.Value;
                    if (source.Check == 1)
                    {
                        int createOK = CreateSourceData(source, false);
                        cache = (createOK > 0) ? true : cache;
                    }
                }

                if (cache)
                { 
                    ProcessCache(exchId);
                }
            }
        }
        //3.實作 ProcessTIME()
        public virtual void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            int kind = head.Kind;
            switch (kind)
            {
                //第一步，交易所開啟時間檢查
                case 2:
                    {
                        // Renames the head in place and requeues it, so the TIMECHECK pass runs as
                        // its own event instead of inside the timer notification.
                        head.EventName = "TIMECHECK";
                        DJEventContent msg = FenroDex.GetDJEventContent(head,itemMap);
                        SendMessage(msg);
                    }
                    break;

                //設定時間後要清檔案
                case 1:
                    {
                        string timeStr = head.Mesg;
                        // The timer id carried in Value is used directly as the exchange id. The
                        // listener set in CheckExpireTime is registered under source.TimerId, so
                        // those ids must equal exchange ids for this reload to find any sources.
                        string timeId = head.Value;
                        {
                            //log
                            string exchId = timeId;
                            // Only the first source of the exchange supplies the log file name,
                            // and the log line is skipped when the exchange has no sources.
                            DJSymbolSource source = GetSymbolSource(exchId);
                            if (source != null)
                            {
                                string folder = source.LogName;
                                string name = source.Key;
                                StringBuilder msg = new StringBuilder();
                                msg.AppendFormat("{0} DJSymbolToolService::ProcessTime OK ", FenroDex.GetCurrentTime(0));
                                msg.AppendFormat("ExchId=({0}) Time=({1}) ) ", exchId, timeStr);
                                string logName = string.Format("{0}_{1}", folder, name);

                                string catalog = "symbol";
                                FenroDex.LogToFile(msg, catalog, logName, -1);
                            }
                        }

                        //版本1：開啟交易所時間到了,那麼取得資料                       
                        string id = timeId;
                        // Expiry reached, so the whole exchange is fetched with focus true: no
                        // checksum is sent, which forces full data. The result is not checked.
                        ReloadData(id, true);
                    }
                    break;
            }
        }
        //3.實作 ProcessREFRESH()
        public virtual void ProcessREFRESH(DJEventHead head, Hashtable itemMap)
        {
            string id = head.Value;
            // Kind 1, as queued by asynchronous initialization, gives init true and focus false.
            // Kind 0, as queued by RefreshInfo, gives focus true. For example, RefreshInfo("X")
            // downloads X in full, while an initial queued load may get Not Modified.
            bool init = (head.Kind == 1) ? true : false;
            bool focus = !init;

            //log
            DJSymbolSource source = GetSymbolSource(id);
            // GetSymbolSource returns only the first source, used here just to name the log file.
            if (source != null)
            {
                string folder = source.LogName;
                string name = source.Key;
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("{0} DJSymbolToolService::ProcessREFRESH OK ", FenroDex.GetCurrentTime(0));
                msg.AppendFormat("ExchId=({0}) Init=({1}) Focus=({2}) ", id, init, focus);
                string logName = string.Format("{0}_{1}", folder, name);
                string catalog = "symbol";
                FenroDex.LogToFile(msg, catalog, logName, -1);
            }

            // Unlike the TIMECHECK pass, every source of the exchange is fetched, whatever its
            // Check flag.
            ReloadData(id, focus);
        }
        //3.實作 ProcessREFRESHMARKET()
        public virtual void ProcessREFRESHMARKET(DJEventHead head, Hashtable itemMap)
        {
        }

        //4.實作 ReloadData()
        public virtual int ReloadData(string exchId, bool focus)
        {
            // Stays -1 unless at least one source returns a positive code. In that case the result
            // is whatever ProcessCache returns, which is 0 in this class.
            int retValue = -1;           

            bool cache = false;
            DJSymbolSource source = null;
            // Every source is fetched even after an earlier one succeeds, one after another on the
            // calling thread.
            var sources = Sources.GetSources(exchId);
            foreach (var mapPair in sources)
            {
                source = mapPair.Value;
                int createOK = CreateSourceData(source, focus);
                cache = (createOK > 0) ? true : cache;
            }

            if (cache)
            { 
                retValue = ProcessCache(exchId);
            }

            return retValue;
        }

        //5.實作 ProcessCache()
        public virtual int ProcessCache(string exchId)
        {
            // Base hook called after a reload gathered new or cached data for the exchange. It
            // returns 0 here, and derived classes supply the real processing.
            return 0;
        }

        //6.輔助函數群        
        public DJSymbolSource GetSymbolSource(string exchId)
        {
            // Returns the first entry the exchange's source map enumerates, or null when it has
            // none.
            DJSymbolSource retValue = null;

            DJSymbolSource source = null;
            var sources = m_sources.GetSources(exchId);
            foreach (var mapPair in sources)
            {
                source = mapPair.Value;
                break;
            }

            retValue = source;

            return retValue;
        }
        /// <summary>
        /// Same lookup as the other overload, but against a caller-supplied collection instead of
        /// Sources.
        /// </summary>
        public DJSymbolSource GetSymbolSource(DJSymbolSources sources, string exchId)
        {
            DJSymbolSource retValue = null;

            DJSymbolSource source = null;
            var dictSources = sources.GetSources(exchId);
            foreach (var mapPair in dictSources)
            {
                source = mapPair.Value;
                break;
            }

            retValue = source;

            return retValue;
        }

        //從遠端取得資料
        public virtual int CreateSourceData(DJSymbolSource source, bool focus)
        {
            // A DataKind other than 1 or 2 makes no request and returns 0, which reload logic
            // treats as no new data.
            int retValue = 0;

            if (source.DataKind == 1)
            {
                retValue = GetSourceDataNode(source, focus);
            }
            else if (source.DataKind == 2)
            {
                retValue = GetSourceDataString(source, focus);
            }

            return retValue;
        }

        /// <summary>
        /// Fetches a source as XML. It returns 1 when a node arrived, 0 on Not Modified, 2 when the
        /// node came from the cache file, and -1 when nothing was obtained. A 0 or 1 can still
        /// become 2: if LastUpdateCount is 0 after the loop, as when the node held no DatasXPath
        /// matches, the cache file replaces DataNode.
        /// </summary>
        public virtual int GetSourceDataNode(DJSymbolSource source, bool focus)
        {
            int retValue = -1;
            string folder = source.LogName;
            string name = source.Key;
            string exchId = source.ExchId;
            int log = source.Log;
            int fileCache = source.FileCache;
            int requestAddCert = source.RequestAddCert;
            int tryCount = source.TryCount;
            int tryWaitTime = source.TryWaitTime;
            // With a proxy, the daily URL is URL-encoded and appended to the proxy string, and the
            // proxy host list replaces the daily one.
            string url = string.IsNullOrEmpty(source.Proxy) ? source.Daily : source.Proxy + System.Web.HttpUtility.UrlEncode(source.Daily);
            string hosts = string.IsNullOrEmpty(source.Proxy) ? source.DailyHosts : source.ProxyHosts;
            string sendCheckSum = string.Empty;
            string receiveCheckSum = string.Empty;
            HttpStatusCode state = HttpStatusCode.OK ;
            string requestUrl = url;  
            // Seeds host from the configured URL, so the host list can still be rebuilt if no
            // response callback ever runs.
            DJUrlInfo urlInfo = FenroDex.ParseRequestUrl(false, string.Empty, url);
            string host = urlInfo.Host;

            //Init HttpUtility Callback
            FenroDex.CreateHttpWebRequestCallback createRequestCallback = (request) =>
            {
                // Runs for each request built. It records the real URL for the log and sends the
                // stored checksum only when focus is false, so a forced load cannot be answered
                // with Not Modified.
                requestUrl = request.Address.AbsoluteUri;
                request.Headers["DJServerIP"] = request.Address.Host;

                sendCheckSum = focus ? string.Empty : source.CheckSum;
                if (!string.IsNullOrEmpty(sendCheckSum))
                {
                    request.Headers["DJ_Chksum"] = sendCheckSum;
                }

                if (requestAddCert == 1)
                {
                    request.ClientCertificates.Add(new X509Certificate());
                }
            };
            FenroDex.GetHttpResponseErrorCallback errorCallback = (request, response, e, beginTick, endTick) =>
            {
                // Left at 1 when no ResponseError hook is set. Otherwise the hook's answer, given
                // tryType 2, is returned to the HTTP helper.
                int tryNext = 1;
                int tryType = 2;  //自己去取

                //HTTP連線失敗要轉換成DP連線
                if (ResponseError != null)
                {
                    tryNext = ResponseError(tryType, request, response, e, beginTick, endTick);
                }
                return tryNext;
            };
            // Captures the answering host and status for the code after the call. The received
            // checksum replaces the stored one, except on Not Modified with no checksum header,
            // where the old value is kept. A 200 without the header clears it, so the next check
            // sends none.
            FenroDex.GetHttpResponseCallback responseCallback = (request, response, beginTick, endTick) =>
            {
                host = request.Address.Host;
                state = response.StatusCode;
                //未被修改
                string[] cks = response.Headers.GetValues("DJ_Chksum");
                string ck = (cks != null && cks.Length > 0) ? cks[0] : string.Empty;
                receiveCheckSum = ck;
                if (string.IsNullOrEmpty(ck))
                {
                    if (state == HttpStatusCode.NotModified)
                    {
                        ck = source.CheckSum;
                    }
                }
                source.CheckSum = ck;
            };

            //Call API
            if (!string.IsNullOrEmpty(url))
            {
                // Each pass is one attempt. A source TryCount of zero or less means no request is
                // made, leaving only the cache fallback.
                while (tryCount > 0)
                {
                    //從遠端抓
                    XmlNode node = FenroDex.GetHttpResponseNode
                    (
                        hosts,
                        url,
                        "GET",
                        null,
                        20000,
                        null,
                        null,
                        null,
                        createRequestCallback,
                        errorCallback,
                        responseCallback
                    );
                    
                    //未被修改
                    if (state == HttpStatusCode.NotModified)
                    {
                        // On Not Modified the URL and host list are still rebuilt around the
                        // answering host, and the loop ends with 0 without touching DataNode.
                        if (string.IsNullOrEmpty(source.Proxy))
                        {
                            DJUrlInfo newUrlInfo = FenroDex.CreateNewUrlInfo(hosts, url, host);
                            source.Daily = newUrlInfo.Url;
                            source.DailyHosts = newUrlInfo.Hosts;
                        }
                        retValue = 0;
                        break;
                    }

                    //取得緩衝資料
                    byte[] requestHtm = new byte[0];
                    byte[] responseHtm = new byte[0];
                    // The cache file gets the XML bytes, and the .7z log gets GunZipMessage's
                    // output from those bytes. Both stay empty when no node arrived.
                    if (node != null)
                    {
                        //非Big5的編碼由XML宣告決定
                        Encoding dataEncoding = Encoding.GetEncoding(950);
                        XmlDeclaration decl = node.FirstChild as XmlDeclaration;
                        if (decl != null && !string.IsNullOrEmpty(decl.Encoding))
                        {
                            dataEncoding = Encoding.GetEncoding(decl.Encoding);
                        }

                        requestHtm = dataEncoding.GetBytes(node.OuterXml);
                        responseHtm = FenroDex.GunZipMessage(requestHtm);
                    }

                    //LOG符號日記
                    if (log == 1 && responseHtm.Length > 0)
                    {
                        // GetCurrentTime(2) is part of the name, so each logged fetch writes a
                        // separate file.
                        string fileName = string.Format("{0}_{1}_{2}.7z", folder, name, FenroDex.GetCurrentTime(2));
                        string catalog = "symbol";
                        FenroDex.LogToFile(responseHtm, catalog, fileName, -1);
                    }

                    //做Cache的實作
                    if (fileCache == 1 && requestHtm.Length > 0)
                    {
                        // One fixed name per source, overwritten on every fetch that produced
                        // bytes. GetSymbolCache later reads it back under this name.
                        string fileName = string.Format("{0}_{1}.xml", folder, name);
                        SetSymbolCache(fileName, requestHtm);
                    }

                    //設定結果
                    source.RemoteDataOK = 0;
                    // RemoteDataOK is cleared and DataNode is replaced on every attempt, so a
                    // failed attempt leaves DataNode null until a later one succeeds.
                    source.DataNode = node;
                    if (node != null)
                    {                       

                        // Runs before the record count, so the expiry timer is reset even when
                        // DatasXPath matches nothing.
                        CheckExpireTime(source);

                        //判斷資料是否正確
                        int count = node.SelectNodes(source.DatasXPath).Count;
                        // A node with zero matches still ends the loop with 1, but RemoteDataOK
                        // stays 0 and LastUpdateCount is unchanged.
                        if (count > 0)
                        {
                            source.RemoteDataOK = 1;
                            source.LastUpdateTime = DateTime.Now;
                            source.LastUpdateCount = count;
                        }

                        // Stores back the URL and host list built from the host that answered.
                        // With a proxy, Daily is left as configured.
                        if (string.IsNullOrEmpty(source.Proxy))
                        {
                            DJUrlInfo newUrlInfo = FenroDex.CreateNewUrlInfo(hosts, url, host);
                            source.Daily = newUrlInfo.Url;
                            source.DailyHosts = newUrlInfo.Hosts;
                        }
                        retValue = 1;
                        break;
                    }

                    // The sleep also follows the final failed attempt, so three failures with a
                    // 1000 wait take at least three seconds plus request time.
                    if (tryWaitTime > 0)
                    {
                        Thread.Sleep(tryWaitTime);
                    }
                    tryCount--;
                }
            }

            //從Cache抓取資料
            int fecherCache = 0;
            // The cache is used only while LastUpdateCount is 0, and the shown code never resets
            // it. Once a fetch has counted records, later calls do not read the cache.
            if (source.LastUpdateCount == 0)
            {
                if (fileCache == 1)
                {
                    string fileName = string.Format("{0}_{1}.xml", folder, name);
                    string str = GetSymbolCache(fileName);
                    // A missing file or a missing log writer gives a null string, and the code
                    // relies on ConfNode being null in that case.
                    DJXmlConfig config = new DJXmlConfig();
                    config.SetConfigStr(str, null);
                    XmlNode cacheNode = config.ConfNode;

                    source.RemoteDataOK = 0;
                    source.DataNode = cacheNode;

                    if (cacheNode != null)
                    {
                        fecherCache = 1;

                        CheckExpireTime(source);

                        //判斷資料是否正確
                        int count = cacheNode.SelectNodes(source.DatasXPath).Count;
                        if (count > 0)
                        {
                            source.LastUpdateTime = DateTime.Now;
                            source.LastUpdateCount = count;
                        }

                        // Cache data returns 2 even when no records match, and ReloadData counts
                        // that as a reason to run ProcessCache.
                        retValue = 2;
                    }
                }
            }

            // Only -1 is logged as Error. Not Modified (0), remote data (1) and cache (2) all log
            // OK.
            string look = (retValue > -1) ? "OK" : "Error";
            StringBuilder msg = new StringBuilder();
            msg.AppendFormat("{0} DJSymbolToolService::GetSourceDataNode {1} ({2}) Cache=({3}) ", FenroDex.GetCurrentTime(0), look, retValue, fecherCache);
            msg.AppendFormat("Key=({0}) ExchId=({1}) Url=({2}) ", name, exchId, requestUrl);
            msg.AppendFormat("State=({0}) SendCheckSum=({1}) ReceiveCheckSum=({2}) ", state, sendCheckSum, receiveCheckSum);
            msg.AppendFormat("Daily=({0}) DailyHosts=({1}) ", source.Daily, source.DailyHosts);

            string logName = string.Format("{0}_{1}", folder, name);
            string catalog2 = "symbol";
            FenroDex.LogToFile(msg, catalog2, logName, -1);

            return retValue;
        }
        /// <summary>
        /// Same flow and return codes as GetSourceDataNode, but for text data. The body is decoded
        /// as Big5, the cache file ends in .txt, records are counted by GetDataStringCount, and
        /// CheckExpireTime is never called, so no expiry timer is set.
        /// </summary>
        public virtual int GetSourceDataString(DJSymbolSource source, bool focus)
        {
            int retValue = -1;
            string folder = source.LogName;
            string name = source.Key;
            string exchId = source.ExchId;
            int log = source.Log;
            int fileCache = source.FileCache;            
            int requestAddCert = source.RequestAddCert;
            int tryCount = source.TryCount;
            int tryWaitTime = source.TryWaitTime;
            string url = string.IsNullOrEmpty(source.Proxy) ? source.Daily : source.Proxy + System.Web.HttpUtility.UrlEncode(source.Daily);
            string hosts = string.IsNullOrEmpty(source.Proxy) ? source.DailyHosts : source.ProxyHosts;
            string sendCheckSum = string.Empty;
            string receiveCheckSum = string.Empty;
            HttpStatusCode state = HttpStatusCode.OK;
            string requestUrl = url;  
            // Seeds host from the configured URL, so the host list can be rebuilt even if no
            // response arrives.
            DJUrlInfo urlInfo = FenroDex.ParseRequestUrl(false, string.Empty, url);
            string host = urlInfo.Host;

            //Init HttpUtility Callback
            FenroDex.CreateHttpWebRequestCallback createRequestCallback = (request) =>
            {
                requestUrl = request.Address.AbsoluteUri;
                request.Headers["DJServerIP"] = request.Address.Host;

                // A forced load (focus true) sends no checksum. Otherwise the checksum stored by
                // the previous response goes out.
                sendCheckSum = focus ? string.Empty : source.CheckSum;
                if (!string.IsNullOrEmpty(sendCheckSum))
                {
                    request.Headers["DJ_Chksum"] = sendCheckSum;
                }

                if (requestAddCert == 1)
                {
                    request.ClientCertificates.Add(new X509Certificate());
                }
            };
            FenroDex.GetHttpResponseErrorCallback errorCallback = (request, response, e, beginTick, endTick) =>
            {
                int tryNext = 1;
                int tryType = 2;  //自己去取

                //HTTP連線失敗要轉換成DP連線
                if (ResponseError != null)
                {
                    tryNext = ResponseError(tryType, request, response, e, beginTick, endTick);
                }
                return tryNext;
            };
            FenroDex.GetHttpResponseCallback responseCallback = (request, response, beginTick, endTick) =>
            {
                // Records the host and status that the code after the call reads. The checksum
                // rule matches the XML fetch: it is kept only on Not Modified without a header.
                host = request.Address.Host;
                state = response.StatusCode;
                //未被修改
                string[] cks = response.Headers.GetValues("DJ_Chksum");
                string ck = (cks != null && cks.Length > 0) ? cks[0] : string.Empty;
                receiveCheckSum = ck;
                if (string.IsNullOrEmpty(ck))
                {
                    if (state == HttpStatusCode.NotModified)
                    {
                        ck = source.CheckSum;
                    }
                }
                source.CheckSum = ck;
            };

            //Call API
            if (!string.IsNullOrEmpty(url))
            {
                // The retry count and wait come from the source, not from this service's TryCount
                // and TryWaitTime.
                while (tryCount > 0)
                {
                    //從遠端抓
                    string buffer = FenroDex.GetHttpResponseString
                    (
                        hosts,
                        url,
                        "GET",
                        null,
                        20000,
                        null,
                        null,
                        Encoding.GetEncoding(950),
                        null,
                        createRequestCallback,
                        errorCallback,
                        responseCallback
                    );

                    //未被修改
                    if (state == HttpStatusCode.NotModified)
                    {
                        // Not Modified leaves DataString unchanged and returns 0. If
                        // LastUpdateCount is still 0, the cache block below may still load the
                        // .txt file and return 2.
                        if (string.IsNullOrEmpty(source.Proxy))
                        {
                            DJUrlInfo newUrlInfo = FenroDex.CreateNewUrlInfo(hosts, url, host);
                            source.Daily = newUrlInfo.Url;
                            source.DailyHosts = newUrlInfo.Hosts;
                        }
                        retValue = 0;
                        break;
                    }

                    //取得緩衝資料,目前的編碼為Big5
                    byte[] requestHtm = new byte[0];
                    byte[] responseHtm = new byte[0];
                    if (!string.IsNullOrEmpty(buffer))
                    {
                        // The Big5 bytes written to the cache match the encoding GetSymbolCache
                        // first decodes with. A .txt file normally has no XML declaration, so it
                        // is read back the same way.
                        Encoding dataEncoding = Encoding.GetEncoding(950);
                        requestHtm = dataEncoding.GetBytes(buffer);
                        responseHtm = FenroDex.GunZipMessage(requestHtm);
                    }

                    //LOG符號日記
                    if (log == 1 && responseHtm.Length > 0)
                    {
                        string fileName = string.Format("{0}_{1}_{2}.7z", folder, name, FenroDex.GetCurrentTime(2));
                        string catalog = "symbol";
                        FenroDex.LogToFile(responseHtm, catalog, fileName, -1);
                    }

                    //做Cache的實作
                    if (fileCache == 1 && requestHtm.Length > 0)
                    {
                        string fileName = string.Format("{0}_{1}.txt", folder, name);
                        SetSymbolCache(fileName, requestHtm);                        
                    }

                    //設定結果
                    source.RemoteDataOK = 0;
                    // Overwritten on every attempt, including with null or empty text when the
                    // attempt failed.
                    source.DataString = buffer;
                    if (!string.IsNullOrEmpty(buffer))
                    {                    
                        // With this class's GetDataStringCount returning 0, LastUpdateCount never
                        // rises. So with FileCache 1, a successful fetch writes the .txt file,
                        // then the cache block reloads it and the method returns 2 instead of 1.
                        int count = GetDataStringCount(source);
                        if (count > 0)
                        {
                            source.RemoteDataOK = 1;
                            source.LastUpdateTime = DateTime.Now;
                            source.LastUpdateCount = count;
                        }
                        if (string.IsNullOrEmpty(source.Proxy))
                        {
                            DJUrlInfo newUrlInfo = FenroDex.CreateNewUrlInfo(hosts, url, host);
                            source.Daily = newUrlInfo.Url;
                            source.DailyHosts = newUrlInfo.Hosts;
                        }
                        retValue = 1;
                        break;
                    }

                    if (tryWaitTime > 0)
                    {
                        Thread.Sleep(tryWaitTime);
                    }
                    tryCount--;
                }
            }

            //從Cache抓取資料
            int fecherCache = 0;
            // Falls back only while no record count was ever stored for the source.
            if (source.LastUpdateCount == 0)
            {
                if (fileCache == 1)
                {
                    string fileName = string.Format("{0}_{1}.txt", folder, name);
                    string str = GetSymbolCache(fileName);
                    source.RemoteDataOK = 0;
                    // DataString is replaced even when the cache read gives null, so a failed
                    // fetch with no cache file leaves the source without text.
                    source.DataString = str;

                    if (!string.IsNullOrEmpty(str))
                    {
                        fecherCache = 1;
                        int count = GetDataStringCount(source);
                        if (count > 0)
                        {
                            source.LastUpdateTime = DateTime.Now;
                            source.LastUpdateCount = count;
                        }

                        retValue = 2;
                    }
                }
            }

            string look = (retValue > -1) ? "OK" : "Error";
            StringBuilder msg = new StringBuilder();
            msg.AppendFormat("{0} DJSymbolToolService::GetSourceDataString {1} ({2}) Cache=({3}) ", FenroDex.GetCurrentTime(0), look, retValue, fecherCache);
            msg.AppendFormat("Key=({0}) ExchId=({1}) Url=({2}) ", name, exchId, requestUrl);
            msg.AppendFormat("State=({0}) SendCheckSum=({1}) ReceiveCheckSum=({2}) ", state, sendCheckSum, receiveCheckSum);
            msg.AppendFormat("Daily=({0}) DailyHosts=({1}) ", source.Daily, source.DailyHosts);

            string logName = string.Format("{0}_{1}", folder, name);
            string catalog2 = "symbol";
            FenroDex.LogToFile(msg, catalog2, logName, -1);

            return retValue;
        }

        //取得字串資料的筆數,由衍生類別實作
        public virtual int GetDataStringCount(DJSymbolSource source)
        {
            // Returns the record count found in source.DataString. This base version always
            // returns 0, which keeps RemoteDataOK at 0 for string sources.
            return 0;
        }

        /// <summary>
        /// Reads an Expires value from the source's XML and re-arms a one-shot time listener under
        /// source.TimerId, so a TIME event of kind 1 reloads the exchange when it fires. String
        /// sources never reach here.
        /// </summary>
        public virtual void CheckExpireTime(DJSymbolSource source)
        {
            string exchId = source.ExchId;
            string timeId = source.TimerId;
            string token = source.TimerToken;
            string folder = source.LogName;
            string name = source.Key;
            XmlNode node = source.DataNode;
            //存放在Result裡面
            if (node != null)
            {
                // Tries the configured ExpireTimeXPath first and falls back to the first Result
                // element anywhere in the document when that yields no Expires value.
                XmlNode resNode = node.SelectSingleNode(source.ExpireTimeXPath);
                string expires = FenroDex.GetDataValue(resNode, "Expires", string.Empty);
                if (string.IsNullOrEmpty(expires))
                {
                    resNode = node.SelectSingleNode(@"//Result");
                    expires = FenroDex.GetDataValue(resNode, "Expires", string.Empty);
                }
                // The value must contain a '-' after its first character. Only the segment after
                // the first '-' is turned into a time; for "a-b-c", "b" is used. ExpireTime is
                // stored even when that conversion fails.
                if (!string.IsNullOrEmpty(expires) && expires.LastIndexOf('-') > 0)
                {
                    source.ExpireTime = expires;
                    string[] list = expires.Split('-');
                    string dt = DJDateInfo.GetTimeInfo(list[1], 0);
                    if (!string.IsNullOrEmpty(dt))
                    {
                        DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
                        // The old listener for this id is removed before adding the new one, so
                        // repeated fetches keep a single pending reload per timer id.
                        timerService.RemoveTimeListen(timeId);
                        timerService.AddTimeListen(0, 1, dt, token, timeId, this);

                        //log
                        StringBuilder msg = new StringBuilder();
                        msg.AppendFormat("{0} DJSymbolToolService::CheckExpireTime OK Expires=({1}) ", FenroDex.GetCurrentTime(0), expires);
                        msg.AppendFormat("Key=({0}) ExchId=({1}) TimeId=({2}) ExpiresTime=({3}) ", name, exchId, timeId, dt);
                        string logName = string.Format("{0}_{1}", folder, name);
                        string catalog = "symbol";
                        FenroDex.LogToFile(msg, catalog, logName, -1);
                    }
                }
            }
        }

        //快取優化的實作
        private int SetSymbolCache(string fileName, byte[] buffer)
        {
            // Returns 1 after a write. It returns 0 when no log writer or LogDir is set, when the
            // folder check does not report success, or when the write throws, in which case the
            // exception is logged.
            int retValue = 0;
            string dir = "symbolcache";
            DJLogService log = DJSingleton<DJLogService>.Instance();
            if (log.WriteProcessor != null && !string.IsNullOrEmpty(log.WriteProcessor.LogDir))
            {
                // The path is LogDir, then SubDir when set, then symbolcache. For example, LogDir
                // L with SubDir S gives L\S\symbolcache.
                string path = (string.IsNullOrEmpty(log.WriteProcessor.SubDir)) ? string.Format(@"{0}\{1}", log.WriteProcessor.LogDir, dir) : string.Format(@"{0}\{1}\{2}", log.WriteProcessor.LogDir, log.WriteProcessor.SubDir, dir);
                int checkFolder = FenroDex.CheckAndCreateDirectory(path);
                if (checkFolder > 0)
                {
                    string path2 = string.Format(@"{0}\{1}", path, fileName);
                    // Shares its lock with GetSymbolCache, so this instance never reads a file
                    // while writing it.
                    lock (m_locjObj)
                    {
                        try
                        {
                            File.WriteAllBytes(path2, buffer);
                            retValue = 1;
                        }
                        catch (Exception e)
                        {
                            string message = string.Format("DJSymbolToolService::SetSymbolCache() Error ({0}){1}", path2, e.Message);
                            StringBuilder msg = new StringBuilder();
                            msg.Append(message);
                            FenroDex.LogException(msg, e);
                        }
                    }
                }
            }
            return retValue;
        }
        /// <summary>
        /// Returns the cached text for a file name, or null when there is no writer or no file. If
        /// decoding under the declared encoding throws, the exception is logged and the Big5 text
        /// from the first pass is returned.
        /// </summary>
        private string GetSymbolCache(string fileName)
        {
            string retValue = null;
            string dir = "symbolcache";
            DJLogService log = DJSingleton<DJLogService>.Instance();
            // Returns null when no log writer is set up. A missing
            // file returns null, which the callers treat as no cache.
            if (log.WriteProcessor == null)
            {
                return retValue;
            }
            // Builds the same folder path as SetSymbolCache, so files written there are found
            // here.
            string path = (string.IsNullOrEmpty(log.WriteProcessor.SubDir)) ? string.Format(@"{0}\{1}", log.WriteProcessor.LogDir, dir) : string.Format(@"{0}\{1}\{2}", log.WriteProcessor.LogDir, log.WriteProcessor.SubDir, dir);
            string path2 = string.Format(@"{0}\{1}", path, fileName);
            lock (m_locjObj)
            {
                try
                {
                    if (File.Exists(path2))
                    {
                        // Read back with the encoding the file was written in: the XML
                        // declaration's when it names one, else Big5.
                        byte[] bytes = File.ReadAllBytes(path2);
                        retValue = Encoding.GetEncoding(950).GetString(bytes);
                        // Matches only a declaration at the very start of the text with a
                        // double-quoted encoding. For example, a file opening with
                        // encoding="utf-8" is decoded again as UTF-8, while a file with no
                        // declaration stays Big5.
                        System.Text.RegularExpressions.Match decl = System.Text.RegularExpressions.Regex.Match(retValue, "^<\\?xml[^>]*encoding=\"([^\"]+)\"");
                        if (decl.Success)
                        {
                            retValue = Encoding.GetEncoding(decl.Groups[1].Value).GetString(bytes);
                        }
                    }
                }
                catch (Exception e)
                {
                    string message = string.Format("DJSymbolToolService::GetSymbolCache() Error ({0}){1}", path2, e.Message);
                    StringBuilder msg = new StringBuilder();
                    msg.Append(message);
                    FenroDex.LogException(msg, e);
                }
            }
            return retValue;
        }
    }
}
