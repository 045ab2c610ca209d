/*
 * Sets up a configurable service from an XML configuration and answers requests identified by an
 * item map. InitializeService tunes ServicePointManager, the thread pool and GC latency. It also
 * creates a WCF host, a GC monitor and Finish timer listeners when they are configured, loads IP
 * filter rules, and installs file watchers that reload those rules. StartService, SuspendService
 * and FinishService act only on what initialization created, so InitializeService must run first.
 * Requests are first offered to an optional forwarding step and then dispatched by their _command
 * item to built-in handlers that build XML replies. The IP filter map and the local address table
 * built at startup are shared by IsIPFilter and CheckIPValues, and virtual hooks let subclasses
 * add request handling and pick filters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace ZentaVio {
    [Obsolete("待淘汰，.net6不支援WCF")]
    public class DJWCFService : DJService, IDJObserver {
        public string ObserverName { get; set; }
        /// <summary>
        /// IP filter rules keyed by filter id. CheckIPValues treats id "-1" as a block list and id
        /// "0" as the base allow list; any other id applies only when VerifyIP selects it.
        /// SetIPFilters writes this map, including from file watcher callbacks.
        /// </summary>
        private Dictionary<string, DJIPFilter> m_ipFilters = new Dictionary<string, DJIPFilter>();

        /// <summary>
        /// Created in InitializeService only when Server has a non-empty WCFUrl, and null
        /// otherwise. Every member that uses it except GenReceiveUrl checks for null first.
        /// </summary>
        private DJWCFServiceHost m_wchHost = null;
        /// <summary>
        /// Created only when the configuration has a Config/GC node; null otherwise.
        /// </summary>
        private DJMonitorGCProcessor m_monitorGCProcessor;
        /// <summary>
        /// Read from the watch attribute of Config. A value of 1 makes InitializeService watch the
        /// main configuration file for changes.
        /// </summary>
        private int m_watchConfig=0;
        /// <summary>
        /// Date and time captured at the start of InitializeService and reported as startTime by
        /// GenServerExtraCommInfo.
        /// </summary>
        private string m_startTimeMesg = string.Empty;
        /// <summary>
        /// Addresses counted as this machine, each key mapped to itself. CreateLocalIPs fills it
        /// and IsLocalIP reads it.
        /// </summary>
        private Hashtable m_localIPs = new Hashtable();

        /// <summary>
        /// Pending waits of the synchronous ProcessRequest overload, one future per APIWAIT token.
        /// </summary>
        private DJFutureManager<string> m_apiFutures = new DJFutureManager<string>();

        /// <summary>
        /// Token counter, advanced with Interlocked.Increment so concurrent calls get distinct
        /// tokens, for example APIWAIT_1 and then APIWAIT_2.
        /// </summary>
        private long m_apiWaitToken = 0;



        /// <summary>
        /// A value set before InitializeService becomes the default when Config has no watch
        /// attribute. Setting it afterwards changes nothing, because the watcher decision is made
        /// only during initialization.
        /// </summary>
        public int WatchConfig {
            get { return m_watchConfig; }
            set { m_watchConfig = value; }
        }

        /// <summary>
        /// Observer filter that accepts every event, so each notification goes on to Update.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap) {
            bool result = true;
            
            return result;
        }

        /// <summary>
        /// Observer callback. Only a kind-1 event whose value text contains FINISH has an effect:
        /// it logs the message and calls FinishService, which stops the WCF host and the GC
        /// monitor. The Finish timer listeners registered in InitializeService pass this object as
        /// their observer.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap) {
            int kind = head.Kind;
            string message = FenroDex.GetDataValue(head.Value, string.Empty, 0);

            if (kind == 1) {
                if (message.Contains("FINISH")) {
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJWCFService::Update FINISH OK ({0})", message);
                    FenroDex.Log(mesg.ToString(), 10, "finish");
                    this.FinishService();
                }
            }
        }

        /// <summary>
        /// Reads the loaded configuration and prepares what StartService later starts. Each missing
        /// attribute falls back to the default passed to GetDataValue. The sections are applied in
        /// order, and the IPFilters step decides whether the main file is watched. Returns
        /// DJ_RESULT_ERROR_OK at the end; an exception from a Convert call or from the DNS lookup
        /// in CreateLocalIPs propagates to the caller.
        /// </summary>
        public override int InitializeService() {
            XmlNode confNode = Config.ConfNode;
            m_startTimeMesg = string.Format("{0} {1}", FenroDex.GetCurrentDate(0), FenroDex.GetCurrentTime(0));
            

            // ServicePointManager settings apply to the whole process and affect later outgoing
            // System.Net connections, not only those of this class.
            XmlNode conf = confNode.SelectSingleNode("//Config/ServicePointManager");
            string value = FenroDex.GetDataValue(conf, "expect100Continue", "false", 0);
            ServicePointManager.Expect100Continue = Convert.ToBoolean(value);

            value = FenroDex.GetDataValue(conf, "defaultConnectionLimit", "20000", 0);
            // Defaults to 20000 concurrent connections per host when the attribute is absent.
            ServicePointManager.DefaultConnectionLimit = Convert.ToInt32(value);

            // Loopback gets its own limit, defaulting to int.MaxValue. The string is converted
            // with Convert.ToInt32 below, so a non-numeric value throws.
            string keyLocalConnectionLimit = FenroDex.GetDataValue(conf, "defaultLocalConnectionLimit", int.MaxValue.ToString(), 0);
            int connectionLocalLimitValue = 0;

            // The limit is set on both the slash-terminated and the bare loopback URI. The
            // effective limit of the first one is kept for the startup log line.
            Uri uri = new Uri("http://127.0.0.1/");
            var localServicePoint = ServicePointManager.FindServicePoint(uri);
            if (localServicePoint != null) {
                localServicePoint.ConnectionLimit = Convert.ToInt32(keyLocalConnectionLimit);
                connectionLocalLimitValue = localServicePoint.ConnectionLimit;
            }

            Uri uriLocal = new Uri("http://127.0.0.1");
            var localServicePointOther = ServicePointManager.FindServicePoint(uriLocal);
            if (localServicePointOther != null) {
                localServicePointOther.ConnectionLimit = Convert.ToInt32(keyLocalConnectionLimit);
            }

            // Defaults to -1, which ServicePointManager treats as an infinite idle time.
            string maxServicePointIdleTime = FenroDex.GetDataValue(conf, "maxServicePointIdleTime", "-1", 0);
            ServicePointManager.MaxServicePointIdleTime = Convert.ToInt32(maxServicePointIdleTime);

            // When noCheckWebSiteCert is true, the installed callback accepts every server
            // certificate whatever its policy errors, for all outgoing TLS connections in the
            // process. When it is false, the existing callback is left unchanged.
            string noCheckWebSiteCert = FenroDex.GetDataValue(conf, "noCheckWebSiteCert", "false", 0);
            if (Convert.ToBoolean(noCheckWebSiteCert)) {
                ServicePointManager.ServerCertificateValidationCallback =
                    delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
                        return true;
                    };
            }

            // TreadPool 應該設定在主執行序
            ThreadPool.GetAvailableThreads(out DJConstant.THREADWORKCOUNT, out DJConstant.THREADCPCOUNT);
            // The available counts are saved into DJConstant before the minimums change. The
            // maxima read next then cap the configured minimums.
            int workerThreads = 0;
            int completionPortThreads = 0;
            ThreadPool.GetMaxThreads(out workerThreads, out completionPortThreads);

            // Minimum worker and completion-port threads default to 2000 and are clamped to the
            // pool maxima; for example, a configured 5000 with a maximum of 1000 becomes 1000.
            // SetMinThreads returns false when it rejects the values, and that result is only
            // logged.
            int workMinValue = FenroDex.GetDataValueInt(conf, "threadPoolMinWork", "2000");
            int cpMinValue = FenroDex.GetDataValueInt(conf, "threadPoolMinCP", "2000");
            workMinValue = Math.Min(workMinValue, workerThreads);
            cpMinValue = Math.Min(cpMinValue, completionPortThreads);
            bool threadPoolStatus = ThreadPool.SetMinThreads(workMinValue, cpMinValue);

            // GCSettings/latencyMode holds the integer value of a System.Runtime.GCLatencyMode
            // member. An empty attribute or -1 leaves the runtime default in place.
            conf = confNode.SelectSingleNode("//Config/GCSettings");
            string value1 = FenroDex.GetDataValue(conf, "latencyMode", string.Empty, 0);
            if (!string.IsNullOrEmpty(value1)) {
                int gcLantencyMode = FenroDex.GetDataValueInt(value1, "-1");
                if (gcLantencyMode != -1) {
                    System.Runtime.GCSettings.LatencyMode = (System.Runtime.GCLatencyMode)gcLantencyMode;
                }
            }

            StringBuilder mesgBuffer = new StringBuilder();
            mesgBuffer.AppendFormat("DJWCFService::InitializeService OK ({0}) (Set Work:{1})(Set CP:{2})(LatencyMode:{3})(LocalConnectionLimitValue:{4})",
                  threadPoolStatus, workMinValue, cpMinValue, System.Runtime.GCSettings.LatencyMode, connectionLocalLimitValue);
            // Adds the current thread pool state to the same log line.
            FenroDex.GetThreadPoolInfo(mesgBuffer);
            FenroDex.Log(mesgBuffer.ToString(), 10, null);

            // Must run before any IP check, because IsIPFilter and CheckIPValues consult the local
            // address table it fills.
            this.CreateLocalIPs();

            XmlNode node = confNode.SelectSingleNode("//Config");
            m_watchConfig = FenroDex.GetDataValueInt(node, "watch", m_watchConfig.ToString());
           
            node = confNode.SelectSingleNode("//Config/Server");
            // The WCF host exists only when WCFUrl is non-empty. It receives this service as its
            // owner and the Server node for its own settings.
            string wcfUrl = FenroDex.GetDataValue(node, "WCFUrl", string.Empty, 0);
            if (!string.IsNullOrEmpty(wcfUrl)) {
                m_wchHost = new DJWCFServiceHost();
                m_wchHost.InitWCFServiceHost(this, wcfUrl, node);
            }

            // Each Finish node becomes a timer listener with this object as its observer; Update
            // shows how a FINISH event stops the service.
            XmlNodeList nodes = confNode.SelectNodes("//Config/Server/Finishs/Finish");
            if (nodes.Count > 0) {
                DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
                for (int index = 0; index < nodes.Count; index++) {
                    node = nodes[index];
                    timerService.AddTimeListen(node, this);
                }
            }

            // A local copy, so an IPFilters section can force watching of the main file without
            // changing WatchConfig.
            int watchConfig = m_watchConfig;
            // IPFilters 設定
            node = confNode.SelectSingleNode("//Config/IPFilters");
            if (node != null) {
                // Any IPFilters section turns on watching of the main file, so edits to inline
                // filter rules are reloaded by ConfigFileChanged.
                watchConfig = 1;
                // With a configFile attribute, the rules come from that separate file, and its own
                // watcher calls IPFilterFileChanged. node is then replaced by the loaded root; if
                // loading fails, node stays the inline section.
                string configFile = FenroDex.GetDataValue(node, "configFile", string.Empty, 0);
                if (!string.IsNullOrEmpty(configFile)) {
                    DJXmlConfig confState = new DJXmlConfig();
                    confState.SetConfig(node);
                    if (confState.ConfNode != null) {
                        string fileName = confState.FileName;
                        string pathName = Path.GetDirectoryName(fileName);

                        FileSystemWatcher watcher = new FileSystemWatcher();
                        watcher.Path = pathName;
                        watcher.Filter = Path.GetFileName(fileName);
                        watcher.NotifyFilter = NotifyFilters.LastWrite;
                        watcher.IncludeSubdirectories = false;
                        watcher.EnableRaisingEvents = true;
                        watcher.Changed += new FileSystemEventHandler(this.IPFilterFileChanged);

                        node = confState.ConfNode;
                    }
                }
                // Reads the IPFilter entries of node's document; SetIPFilters explains why the
                // whole document is searched.
                this.SetIPFilters(node);
            }

            // The GC monitor is configured and initialized here, but StartService starts it.
            node = confNode.SelectSingleNode("//Config/GC");
            if (node != null) {
                m_monitorGCProcessor = new DJMonitorGCProcessor();
                m_monitorGCProcessor.Config.SetConfig(node);
                m_monitorGCProcessor.InitializeTask();
            }

            // Watches only LastWrite changes of the main configuration file, without
            // subdirectories. Each change reloads the file through ConfigFileChanged.
            if (watchConfig == 1) {
                string fileName = Config.FileName;
                string pathName = Path.GetDirectoryName(fileName);

                FileSystemWatcher watcher = new FileSystemWatcher();
                watcher.Path = pathName;
                watcher.Filter = Path.GetFileName(fileName);
                watcher.NotifyFilter = NotifyFilters.LastWrite;
                watcher.IncludeSubdirectories = false;
                watcher.EnableRaisingEvents = true;
                watcher.Changed += new FileSystemEventHandler(this.ConfigFileChanged);
            }

            string processName = FenroDex.GetProcessName();
            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("{0} {1} InitializeService OK (ServerGC:{2})(LatencyMode:{3})", processName, this, System.Runtime.GCSettings.IsServerGC, System.Runtime.GCSettings.LatencyMode);
            mesg.AppendFormat(" Version:({0}) ", FenroDex.GetExecutingAssemblyInfo());
            FenroDex.Log(mesg, 10, null);

            // Registered at the end, so an unhandled exception raised before this point is not
            // logged by this handler.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(this.UnhandledException);
            return DJConstant.DJ_RESULT_ERROR_OK; ;
        }

        /// <summary>
        /// Reloads the changed main configuration file and passes its root to SetConfigChange; a
        /// file that fails to load leaves the current filters as they are. It runs on a
        /// FileSystemWatcher thread, and one save can raise Changed more than once, so one edit may
        /// reload the file repeatedly.
        /// </summary>
        private void ConfigFileChanged(object sender, FileSystemEventArgs e) {
            string fileName = e.FullPath;
            DJXmlConfig confState = new DJXmlConfig();
            confState.SetConfigFile(fileName, null);
            if (confState.ConfNode != null) {
                this.SetConfigChange(confState.ConfNode);
            }
        }

        /// <summary>
        /// Same reload for the separate filter file named by configFile, except that the root goes
        /// straight to SetIPFilters.
        /// </summary>
        private void IPFilterFileChanged(object sender, FileSystemEventArgs e) {
            string fileName = e.FullPath;
            DJXmlConfig confState = new DJXmlConfig();
            confState.SetConfigFile(fileName, null);
            if (confState.ConfNode != null) {
                this.SetIPFilters(confState.ConfNode);
            }
        }

        /// <summary>
        /// 設置 Config 回來，重新加載使用
        /// </summary>
        /// <param name="node"></param>
        public virtual void SetConfigChange(XmlNode node) {
            // The path starts with //, so it searches the whole document that holds node, not only
            // its descendants. An override of SetConfigChange must keep this step if filter
            // reloads are still wanted.
            node = node.SelectSingleNode("//Config/IPFilters");
            if (node != null) {
                this.SetIPFilters(node);
            }
        }

        /// <summary>
        /// Builds one DJIPFilter per IPFilter element and stores it under its id attribute. A later
        /// element or a reload with the same id replaces the earlier filter, a missing id gives the
        /// key "", and the map is never cleared here. The private attribute defaults to 1, which
        /// lets private addresses pass that filter. A null node does nothing.
        /// </summary>
        public void SetIPFilters(System.Xml.XmlNode node) {
            if (node != null) {
                Dictionary<string, List<string>> ipFilter2 = new Dictionary<string, List<string>>();
                // Because the path begins with //, the search covers the whole document of
                // whatever node is passed in; IP children are then read relative to each IPFilter.
                XmlNodeList nodes = node.SelectNodes("//IPFilters/IPFilter");
                for (int intCount = 0; intCount < nodes.Count; intCount++) {
                    // node is reused as the loop cursor. The list was already selected, so
                    // overwriting node does not disturb the iteration.
                    node = nodes[intCount];
                    DJIPFilter ipFilter = new DJIPFilter();
                    ipFilter.Id = FenroDex.GetDataValue(node, "id", string.Empty, 0);
                    ipFilter.IsPrivate = FenroDex.GetDataValueInt(node, "private", "1");
                    ipFilter.IPs = new List<string>();
                    XmlNodeList ipNodes = node.SelectNodes("IP");
                    for (int index = 0; index < ipNodes.Count; index++) {
                        node = ipNodes[index];
                        string value = FenroDex.GetDataValue(node, "value", string.Empty, 0);
                        ipFilter.IPs.Add(value);
                    }
                    m_ipFilters[ipFilter.Id] = ipFilter;
                }
            }
        }

        /// <summary>
        /// Sets the two DJConstant log flags to 1 and then writes the exception through
        /// LogException. An ExceptionObject that is not an Exception is ignored, and any exception
        /// thrown while logging is swallowed, so the handler itself does not throw.
        /// </summary>
        private void UnhandledException(object sender, UnhandledExceptionEventArgs e) {
            try {
                Exception ex = e.ExceptionObject as Exception;
                if (ex != null) {
                    string processName = FenroDex.GetProcessName();
                    DJConstant.DJLIBRARYLOG = 1;
                    DJConstant.CONNSOLLOG = 1;
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("{0}::UnhandledException Error ", processName);
                    FenroDex.LogException(mesg, ex, 10, null);
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Starts only the parts that InitializeService created. If it is called before
        /// initialization, both references are null and nothing starts.
        /// </summary>
        public override int StartService() {
            if (m_wchHost != null) {
                m_wchHost.StartWCFServiceHost();
            }
            if (m_monitorGCProcessor != null) {
                m_monitorGCProcessor.StartTask(1);
            }
            
            return DJConstant.DJ_RESULT_ERROR_OK;
        }

        /// <summary>
        /// Only the GC monitor is suspended; the WCF host keeps running.
        /// </summary>
        public override int SuspendService(int value) {
            if (m_monitorGCProcessor != null) {
                m_monitorGCProcessor.SuspendTask(value);
            }
            return DJConstant.DJ_RESULT_ERROR_OK; ;
        }

        /// <summary>
        /// Stops the WCF host and then the GC monitor. It is reached from Update on a FINISH event
        /// and from set command 100.
        /// </summary>
        public override int FinishService() {
            if (m_wchHost != null) {
                m_wchHost.FinishWCFServiceHost();
            }
            if (m_monitorGCProcessor != null) {
                m_monitorGCProcessor.FinishTask();
            }
            return DJConstant.DJ_RESULT_ERROR_OK; ;
        }

        /// <summary>
        /// Reply for get command 800, which echoes the query_clientIP item as an attribute; the
        /// attribute is empty when the item is missing.
        /// </summary>
        public virtual int GetClientInfo(StringBuilder mesg, int type, Hashtable itemMap) {
            string value = FenroDex.GetDataValue(itemMap, "query_clientIP", string.Empty, 0);
            mesg.AppendFormat("<DJService clientIP='{0}' />", value);

            return DJConstant.DJ_RESULT_ERROR_OK;
        }

        /// <summary>
        /// Reply for get command 99: an empty DJService element unless a subclass adds content.
        /// </summary>
        public virtual int GetHealthyInfo(StringBuilder mesg, int type) {
            mesg.AppendFormat("<DJService />");
            return DJConstant.DJ_RESULT_ERROR_OK;
        }

        /// <summary>
        /// Reply for get command 100: the WCF host's info, then the GC monitor's, each only when it
        /// exists.
        /// </summary>
        public override int GetCommInfo(StringBuilder mesg, int type) {
            if (m_wchHost != null) {
                m_wchHost.GetCommInfo(mesg, type);
            }
            if (m_monitorGCProcessor != null) {
                m_monitorGCProcessor.GetMonitorInfo(mesg, type);
            }
            return DJConstant.DJ_RESULT_ERROR_OK;
        }

        /// <summary>
        /// Base reply for get command 101 is always a Code -1 result, and type and param are
        /// ignored.
        /// </summary>
        public virtual int GetRefreshItem(StringBuilder mesg, string type, string param) {
            /*
             * <Result Code="-1" />
             */
            mesg.Append("<Result Code=\"-1\"/>");
            return DJConstant.DJ_RESULT_ERROR_OK;
        }

        /// <summary>
        /// Reply for get command 102, with type from _para1, id from _para2 and exchid from _para3.
        /// Any empty argument gives an empty Code -1 result. Otherwise the common tool section is
        /// always written, and type S, F or R adds one more section; any other type adds none. A
        /// section whose lookup finds nothing is written as an empty element.
        /// </summary>
        public virtual int GetStockInfo(StringBuilder mesg, string type, string id, string exchid) {
            /*
               <Result Code="0" ServerTime="20150716-084130">
                  <DJCommToolService>
                     <Row Id="167604 " ExchId="21" SymbolType="股票" SymbolSubType="股票" DP='2' LotSize='1' Name=''冠福'' />
                  </DJCommToolService>
                  <DJStockToolService>
                      <Row Id="167604 " Warning='1' />
                  </DJStockToolService>
               </Result>
            */
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(exchid) || string.IsNullOrEmpty(id)) {
                mesg.AppendFormat("<Result Code='-1' ServerTime='{0}' />", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                return DJConstant.DJ_RESULT_ERROR_OK;
            }
            
            mesg.AppendFormat("<Result Code='0' ServerTime='{0}'>", DateTime.Now.ToString("yyyyMMdd-HHmmss"));
            {
                mesg.Append("<DJCommToolService>");
                // Fixed fields are written first. Each Datas entry is then added as an extra
                // attribute unless its upper-cased key matches a fixed field, so a key such as
                // name does not produce a second Name attribute.
                ZentaVio.Business.DJCommToolService service = DJSingleton<ZentaVio.Business.DJCommToolService>.Instance();
                ZentaVio.Business.DJCommInfo value = service.GetCommInfoData(exchid, id);
                if (value != null) {
                    mesg.Append("<Row ");
                    mesg.AppendFormat("Id='{0}' ", FenroDex.XmlEncode(value.Id));
                    mesg.AppendFormat("ExchId='{0}' ", value.ExchId);
                    mesg.AppendFormat("SymbolType='{0}' ", value.SymbolType);
                    mesg.AppendFormat("SymbolSubType='{0}' ", value.SymbolSubType);
                    mesg.AppendFormat("DP='{0}' ", value.DP);
                    mesg.AppendFormat("LotSize='{0}' ", value.LotSize);
                    mesg.AppendFormat("Name='{0}' ", FenroDex.XmlEncode(value.Name));
                    foreach (DictionaryEntry entry in value.Datas) {
                        switch (entry.Key.ToString().ToUpper()) {
                            case "ID":
                            case "EXCHID":
                            case "SYMBOLTYPE":
                            case "SYMBOLSUBTYPE":
                            case "DP":
                            case "LOTSIZE":
                            case "NAME":
                                break;
                            default:
                                mesg.AppendFormat("{0}='{1}' ", FenroDex.XmlEncode(entry.Key.ToString()), FenroDex.XmlEncode(entry.Value.ToString()));
                                break;
                        }
                    }
                    mesg.Append(" />");
                }
                mesg.Append("</DJCommToolService>");
            }
            // The type comparisons are case-sensitive, so a lower-case s adds no stock section.
            if (type == "S") {
                mesg.Append("<DJStockToolService >");
                ZentaVio.Business.DJStockToolService service = DJSingleton<ZentaVio.Business.DJStockToolService>.Instance();
                ZentaVio.Business.DJStockInfo value = service.GetStockInfoByTradeId(id);
                if (value != null) {
                    mesg.Append("<Row ");
                    mesg.AppendFormat("Id='{0}' ", FenroDex.XmlEncode(value.Id));
                    mesg.AppendFormat("Warning='{0}' ", value.Warning);
                    foreach (DictionaryEntry entry in value.Datas) {
                        switch (entry.Key.ToString().ToUpper()) {
                            case "ID":
                            case "WARNING":
                                break;
                            default:
                                mesg.AppendFormat("{0}='{1}' ", FenroDex.XmlEncode(entry.Key.ToString()), FenroDex.XmlEncode(entry.Value.ToString()));
                                break;
                        }
                    }
                    mesg.Append(" />");
                }
                mesg.Append("</DJStockToolService>");
            }
            if (type == "F") {
                mesg.Append("<DJFutureToolService >");
                ZentaVio.Business.DJFutureToolService service = DJSingleton<ZentaVio.Business.DJFutureToolService>.Instance();
                // Looks up by trade id first and falls back to the XQ symbol, so id may be either
                // form.
                ZentaVio.Business.DJFutureSymbolInfo value = service.GetSymbolInfoByTradeId(id);
                if (value == null) {
                    value = service.GetSymbolInfoByXQSymbol(id);
                }
                if (value != null) {
                    mesg.Append("<Row ");
                    mesg.AppendFormat("ContractValue='{0}' ", value.ContractValue);
                    mesg.AppendFormat("Currency='{0}' ", value.Currency);
                    mesg.AppendFormat("DayTradeMargin='{0}' ", value.DayTradeMargin);
                    mesg.AppendFormat("FlowGroup='{0}' ", value.FlowGroup);
                    mesg.AppendFormat("FutureSymbol='{0}' ", value.FutureSymbol);
                    mesg.AppendFormat("FutureType='{0}' ", value.FutureType);
                    mesg.AppendFormat("InitialMargin='{0}' ", value.InitialMargin);
                    mesg.AppendFormat("KeepMargin='{0}' ", value.KeepMargin);
                    mesg.AppendFormat("Kind='{0}' ", value.Kind);
                    mesg.AppendFormat("MaxValue='{0}' ", value.MaxValue);
                    mesg.AppendFormat("Name='{0}' ", value.Name);
                    mesg.AppendFormat("OptionType='{0}' ", value.OptionType);
                    mesg.AppendFormat("Precision='{0}' ", value.Precision);
                    mesg.AppendFormat("RiskRate='{0}' ", value.RiskRate);
                    mesg.AppendFormat("RiskRateD='{0}' ", value.RiskRateD);
                    mesg.AppendFormat("RiskRateM='{0}' ", value.RiskRateM);
                    mesg.AppendFormat("SettleMargin='{0}' ", value.SettleMargin);
                    mesg.AppendFormat("TickType='{0}' ", value.TickType);
                    mesg.AppendFormat("TradeSymbol='{0}' ", value.TradeSymbol);
                    mesg.AppendFormat("Type='{0}' ", value.Type);
                    mesg.AppendFormat("Unit='{0}' ", value.Unit);
                    mesg.AppendFormat("V21='{0}' ", value.V21);
                    mesg.AppendFormat("V26='{0}' ", value.V26);
                    mesg.AppendFormat("ValueA='{0}' ", value.ValueA);
                    mesg.AppendFormat("ValueAM='{0}' ", value.ValueAM);
                    mesg.AppendFormat("ValueB='{0}' ", value.ValueB);
                    mesg.AppendFormat("ValueBM='{0}' ", value.ValueBM);
                    mesg.AppendFormat("XQSymbol='{0}' ", value.XQSymbol);
                    mesg.Append(" />");
                }
                mesg.Append("</DJFutureToolService>");
            }
            if (type == "R") {
                mesg.Append("<DJRCToolService >");
                ZentaVio.Business.DJRCToolService service = DJSingleton<ZentaVio.Business.DJRCToolService>.Instance();
                // Looked up by exchange and id, like the common record. The loop below skips Datas
                // keys that duplicate the fixed fields, in the same way as above.
                ZentaVio.Business.DJRCTool value = service.GetRCTool(exchid, id);
                if (value != null) {
                    mesg.Append("<Row ");
                    mesg.AppendFormat("Currency='{0}' ", value.Currency);
                    mesg.AppendFormat("ExchCode='{0}' ", value.ExchCode);
                    mesg.AppendFormat("ExchId='{0}' ", value.ExchId);
                    mesg.AppendFormat("LotSize='{0}' ", value.LotSize);
                    mesg.AppendFormat("Name='{0}' ", FenroDex.XmlEncode(value.Name));
                    mesg.AppendFormat("PreClose='{0}' ", value.PreClose);
                    mesg.AppendFormat("TradeSymbol='{0}' ", FenroDex.XmlEncode(value.TradeSymbol));
                    mesg.AppendFormat("XQSymbol='{0}' ", FenroDex.XmlEncode(value.XQSymbol));
                    foreach (DictionaryEntry entry in value.Datas) {
                        switch (entry.Key.ToString().ToUpper()) {
                            case "CURRENCY":
                            case "EXCHCODE":
                            case "EXCHID":
                            case "LOTSIZE":
                            case "NAME":
                            case "PRECLOSE":
                            case "TRADESYMBOL":
                            case "XQSYMBOL":
                                break;
                            default:
                                mesg.AppendFormat("{0}='{1}' ", FenroDex.XmlEncode(entry.Key.ToString()), FenroDex.XmlEncode(entry.Value.ToString()));
                                break;
                        }
                    }
                    mesg.Append(" />");
                }
                mesg.Append("</DJRCToolService>");
            }
            mesg.Append("</Result>");
            return DJConstant.DJ_RESULT_ERROR_OK;
        }

        /// <summary>
        /// Base handler for set command 101 reports -2, which ProcessDefaultSetRequest writes as
        /// state='-2'.
        /// </summary>
        public virtual int RefreshItem(string type, string param) {
            return -2;
        }

        /// <summary>
        /// Forwards the request to another host when the item map names one. Returns null unless
        /// _pHost, query_method and query_url are all non-empty, and a null result tells callers to
        /// handle the request locally. _pScheme defaults to http, _pPort to 80 for http and 443 for
        /// any other scheme, and _pTimeout to 30000, which is passed to GetHttpResponse.
        /// </summary>
        private DJWCFDataStream GetProxyDataStream(Hashtable itemMap) {
            DJWCFDataStream stream = null;
            string pHost = FenroDex.GetDataValue(itemMap, "_pHost", string.Empty, 0);
            string pScheme = FenroDex.GetDataValue(itemMap, "_pScheme", "http", 0);
            string pPort = FenroDex.GetDataValue(itemMap, "_pPort", pScheme == "http" ? "80" : "443", 0);
            int timeOut = FenroDex.GetDataValueInt(itemMap, "_pTimeout", "30000");
            string method = FenroDex.GetDataValue(itemMap, "query_method", string.Empty, 0);
            string url = FenroDex.GetDataValue(itemMap, "query_url", string.Empty, 0);

            if (!string.IsNullOrEmpty(pHost) && !string.IsNullOrEmpty(pScheme) && !string.IsNullOrEmpty(pPort) && !string.IsNullOrEmpty(method) && !string.IsNullOrEmpty(url)) {
                // new Uri throws when query_url is relative or malformed.
                Uri tmpUri = new Uri(url);
                string proxyUrl = string.Format("{0}://{1}:{2}{3}", pScheme, pHost, pPort, tmpUri.PathAndQuery);
                proxyUrl = proxyUrl.Replace("_pHost", "_pHostN");
                HttpWebResponse httpResp = FenroDex.GetHttpResponse(proxyUrl, method, timeOut, null, null);
                // A response is streamed back with its ContentLength, and the stream keeps the
                // response object with it. With no response, a state -1000 XML reply is returned
                // instead of null, so the caller does not go on to handle the request locally.
                if (httpResp != null) {
                    DJWCFDataStream wchStream = new DJWCFDataStream();
                    wchStream.Response = httpResp;
                    wchStream.SetStream(httpResp.GetResponseStream(), httpResp.ContentLength);
                    stream = wchStream;
                }
                else {
                    StringBuilder mesgBuffer = new StringBuilder();
                    mesgBuffer.AppendFormat("<Result state='-1000'/>");
                    byte[] buffer = DJConstant.ENCODING.GetBytes("<?xml version='1.0' encoding='utf-8' ?>" + mesgBuffer.ToString());
                    DJWCFDataStream wchStream = new DJWCFDataStream();
                    wchStream.SetBuffer(buffer, 0, buffer.Length);
                    stream = wchStream;
                }
            }
            return stream;
        }

        /// <summary>
        /// Stream-based default get handler. The forwarding step is tried first, and its result is
        /// returned whatever _command holds. Otherwise only command 110 is handled here, and any
        /// other command returns null.
        /// </summary>
        public virtual DJWCFDataStream ProcessDefaultGetRequest(Hashtable itemMap, byte[] buffer, int offset, int count) {
            DJWCFDataStream result = null;
            StringBuilder mesgBuffer = new StringBuilder();
            string value = FenroDex.GetDataValue(itemMap, "_zip", string.Empty, 0);
            string value1 = FenroDex.GetDataValue(itemMap, "_command", string.Empty, 0);
            string value2 = FenroDex.GetDataValue(itemMap, "_para1", string.Empty, 0);
            string value3 = FenroDex.GetDataValue(itemMap, "_para2", string.Empty, 0);

            result = GetProxyDataStream(itemMap);
            if (result == null) {
                switch (value1) {
                    // Command 110 returns a log file. _para1 is a drive letter and _para2 a path
                    // that uses ':' instead of backslashes, so C and logs:app.log give
                    // C:\logs\app.log. The file is served only when a log processor exists, the
                    // file exists and its full path lies under the log directory.
                    case "110": {//LOG
                        DJWCFDataStream stream = null;
                        if ((!string.IsNullOrEmpty(value2)) && (!string.IsNullOrEmpty(value3))) {
                            string fileName = value2 + ":\\" + value3.Replace(":", "\\");
                            DJLogProcessor logProcessor = DJSingleton<DJLogService>.Instance().WriteProcessor;
                            // The directory gets a trailing separator before the prefix test, so a
                            // sibling such as C:\logs2 does not count as inside C:\logs; the
                            // comparison ignores case.
                            string logDir = (logProcessor != null) ? Path.GetFullPath(logProcessor.LogDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar : null;
                            if (logDir != null && File.Exists(fileName) && Path.GetFullPath(fileName).StartsWith(logDir, StringComparison.OrdinalIgnoreCase)) {
                                stream = new DJWCFDataStream();
                                string removeFileName = string.Empty;
                                // Opened with FileShare.ReadWrite so a log that is still being
                                // written can be read.
                                FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                long count2 = fs.Length;
                                // With _zip present, the file is gzipped into a new file named
                                // after it plus the current time in GetCurrentTime format 2, and a
                                // leftover file of that name is deleted first. The caller's buffer
                                // is reused, or a 48 KB buffer is allocated when none is given.
                                if (!string.IsNullOrEmpty(value)) {
                                    removeFileName = string.Format("{0}.{1}", fileName, FenroDex.GetCurrentTime(2));
                                    if (File.Exists(removeFileName)) {
                                        File.Delete(removeFileName);
                                    }
                                    if (buffer == null) {
                                        buffer = new byte[48 * 1024];
                                        offset = 0;
                                        count = buffer.Length;
                                    }
                                    //REMOVE
                                    FileStream remove_fs = File.Open(removeFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                                    // leaveOpen is true, so closing the GZipStream flushes the
                                    // compressed data but keeps remove_fs open. That file is then
                                    // rewound and served instead of the original, and its name is
                                    // stored in RemoveFileName.
                                    System.IO.Compression.GZipStream gzStream = new System.IO.Compression.GZipStream(remove_fs, System.IO.Compression.CompressionMode.Compress, true);

                                    // Copies until the length measured at open has been read, so a
                                    // file that grows meanwhile is sent only up to that length.
                                    while (count2 > 0) {
                                        int tmpCount = fs.Read(buffer, offset, count);
                                        gzStream.Write(buffer, offset, tmpCount);
                                        count2 = count2 - tmpCount;
                                    }
                                    gzStream.Close();
                                    fs.Dispose();
                                    remove_fs.Seek(0, SeekOrigin.Begin);
                                    fs = remove_fs;
                                    count2 = fs.Length;
                                    stream.RemoveFileName = removeFileName;
                                }

                                stream.Stream = fs;
                            }
                        }
                        // A refusal or a missing parameter gives a state -1 reply, after _zip and
                        // _download are removed from the caller's item map.
                        if (stream == null) {
                            if (itemMap.ContainsKey("_zip")) {
                                itemMap.Remove("_zip");
                            }
                            if (itemMap.ContainsKey("_download")) {
                                itemMap.Remove("_download");
                            }

                            mesgBuffer.Remove(0, mesgBuffer.Length);
                            mesgBuffer.AppendFormat("<Result state='-1'/>");
                            buffer = DJConstant.ENCODING.GetBytes("<?xml version='1.0' encoding='utf-8' ?>" + mesgBuffer.ToString());

                            stream = new DJWCFDataStream();
                            stream.SetBuffer(buffer, 0, buffer.Length);
                        }
                        result = stream;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Stream-based default set handler that only tries the forwarding step; null means the
        /// request was not forwarded.
        /// </summary>
        public virtual DJWCFDataStream ProcessDefaultSetRequest(Hashtable itemMap, byte[] buffer, int offset, int count) {
            return GetProxyDataStream(itemMap);
        }

        /// <summary>
        /// Base stream-upload hook that returns -1 until a subclass overrides it.
        /// </summary>
        public virtual long ProcessDefaultSetRequest(Hashtable itemMap, Stream stream, ZentaVio.WebService.DJWebServiceContext wsContent) {
            return -1;
        }

        /// <summary>
        /// Byte-based default get handler. _command selects 99 health, 100 comm info, 101 refresh
        /// item (_para1 type, _para2 param), 102 stock info, 800 client info or 900 the log
        /// service's exception counts. A reply gets an XML declaration and is encoded with
        /// DJConstant.ENCODING; an unknown command or an empty reply returns null.
        /// </summary>
        public virtual byte[] ProcessDefaultGetRequest(Hashtable itemMap) {
            byte[] result = null;
            StringBuilder resultBuffer = new StringBuilder();
            string value1 = FenroDex.GetDataValue(itemMap, "_command", string.Empty, 0);
            string value2 = FenroDex.GetDataValue(itemMap, "_para1", string.Empty, 0);
            string value3 = FenroDex.GetDataValue(itemMap, "_para2", string.Empty, 0);
            string value4 = FenroDex.GetDataValue(itemMap, "_para3", string.Empty, 0);

            switch (value1) {
                case "99":
                    this.GetHealthyInfo(resultBuffer, 0);
                    break;
                case "100":
                    this.GetCommInfo(resultBuffer, 0);
                    break;
                case "101":
                    this.GetRefreshItem(resultBuffer, value2, value3);
                    break;
                // 把TXN 代號 轉換成 內部的 StockInfo, ToolInfo...
                case "102":
                    this.GetStockInfo(resultBuffer, value2, value3, value4);
                    break;
                case "800":
                    this.GetClientInfo(resultBuffer, 0, itemMap);
                    break;
                // [監控] 異常累積的計數-大約是從 Service 起來到現在的時間
                case "900": {
                        DJLogService logService = DJSingleton<DJLogService>.Instance();
                        logService.GetExceptionCountInfo(resultBuffer);
                    }
                    break;
                default:
                    break;
            }

            if (resultBuffer.Length > 0) {
                result = DJConstant.ENCODING.GetBytes("<?xml version='1.0' encoding='utf-8' ?>" + resultBuffer.ToString());
            }
            return result;
        }

        /// <summary>
        /// Byte-based default set handler. Command 100 calls FinishService and returns null,
        /// because it writes nothing. Command 101 returns the RefreshItem result as a state, for
        /// example &lt;Result state='-2'/&gt; from the base class. Other commands return null.
        /// </summary>
        public virtual byte[] ProcessDefaultSetRequest(Hashtable itemMap) {
            byte[] result = null;
            StringBuilder resultBuffer = new StringBuilder();
            string value1 = FenroDex.GetDataValue(itemMap, "_command", string.Empty, 0);
            string value2 = FenroDex.GetDataValue(itemMap, "_para1", string.Empty, 0);
            string value3 = FenroDex.GetDataValue(itemMap, "_para2", string.Empty, 0);

            switch (value1) {
                case "100":
                    this.FinishService();
                    break;
                case "101":
                    int ret = this.RefreshItem(value2, value3);
                    resultBuffer.AppendFormat("<Result state='{0}'/>", ret.ToString());
                    break;
                default:
                    break;
            }

            if (resultBuffer.Length > 0) {
                result = DJConstant.ENCODING.GetBytes("<?xml version='1.0' encoding='utf-8' ?>" + resultBuffer.ToString());
            }
            return result;
        }

        /// <summary>
        /// Hands the URL, the caller's stream and the callback to the web service, and the reply
        /// arrives through the callback.
        /// </summary>
        public void ProcessRequest(string url, ZentaVio.WebService.DJWebService webService, Stream stream, ProcessRequestStreamCallback callback) {
            webService.ProcessRequest(url, stream, callback);
        }

        /// <summary>
        /// Same hand-off with no input stream.
        /// </summary>
        public void ProcessRequest(string url, ZentaVio.WebService.DJWebService webService, ZentaVio.WebService.DJWebService.ProcessRequestCallback callback) {
            webService.ProcessRequest(url, null, callback);
        }

        //添加对XQ LUA的支持
        public byte[] ProcessRequest(int waitTime, string url, ZentaVio.WebService.DJWebService webService) {
            // Blocking form. A fresh APIWAIT token gets a future, the callback copies the reply
            // bytes and completes it, and the caller waits up to waitTime milliseconds, where -1
            // means 120000. The future is cleared afterwards, and the copied reply is returned, or
            // null when the callback has not run by then.
            byte[] ret=new byte[0] ;
            byte[] dataBuffer = null;
            long nextId = Interlocked.Increment(ref m_apiWaitToken);
            string token = $"APIWAIT_{nextId}";
            m_apiFutures.InitFuture(token);
            webService.ProcessRequest(url, null, (object obj, byte[] buffer, int offset, int count) => {
                // Copies only the count bytes that start at offset, so the result is exactly the
                // reply slice.
                dataBuffer = new byte[count];
                Array.Copy(buffer, offset, dataBuffer, 0, count);
                m_apiFutures.SetFuture(token, "1");
            });
            waitTime = waitTime == -1 ? 120000 : waitTime;
            var val = m_apiFutures.GetFuture(token, waitTime);
            string status = FenroDex.GetDataValue(val as string, string.Empty, 0);
            m_apiFutures.ClearFuture(token);
            ret = dataBuffer;
            return ret;
        }
        /// <summary>
        /// Base hooks for subclass request handling: the int forms return 0, and the stream and
        /// byte forms return null, so the base class produces nothing here.
        /// </summary>
        public virtual int ProcessGetRequest(ZentaVio.WebService.DJWebServiceContext content, System.Collections.Hashtable itemMap, byte[] buffer, int offset, int count) {
            return 0;
        }

        public virtual DJWCFDataStream ProcessGetRequest(Hashtable itemMap, byte[] buffer, int offset, int count) {
            // 直接處理輸出
            return null;
        }

        public virtual byte[] ProcessGetRequest(Hashtable itemMap) {
            // 直接處理輸出
            return null;
        }

        /// <summary>
        /// Set-side counterparts of the get hooks above, with the same base results.
        /// </summary>
        public virtual int ProcessSetRequest(ZentaVio.WebService.DJWebServiceContext content, System.Collections.Hashtable itemMap, byte[] buffer, int offset, int count) {
            return 0;
        }

        public virtual DJWCFDataStream ProcessSetRequest(Hashtable itemMap, byte[] buffer, int offset, int count) {
            // 直接處理輸出
            return null;
        }

        public virtual byte[] ProcessSetRequest(Hashtable itemMap) {
            // 直接處理輸出
            return null;
        }

        /// <summary>
        /// Every reply is reported as text/xml unless a subclass overrides this.
        /// </summary>
        public virtual string GetContentType(string method, int type, Hashtable itemMap, string action) {
            return "text/xml";
        }
        //----------------------------------
        public string GenReceiveUrl(Hashtable itemMap) {
            // Requires the WCF host that InitializeService creates from a configured WCFUrl.
            return m_wchHost.GenReceiveUrl(itemMap);
        }
        /// <summary>
        /// 額外的通信訊息
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type"></param>
        public virtual void GenServerExtraCommInfo(StringBuilder mesg, int type) {
            // Adds attributes for version, current time, start time, the GC monitor counters when
            // a monitor exists, and peak working set in megabytes. The process is the first one
            // returned for this process name; for example, 157286400 peak bytes gives 150.
            // LastGCTime is written only when the monitor's tick value is nonzero, and it is
            // converted through new DateTime(ticks).
            string processName = FenroDex.GetProcessName();
            Process[] ps = Process.GetProcessesByName(processName);
            var workingSetMemory = new StringBuilder();
            Process p = ps.Length > 0 ? ps[0] : null;
            if (p != null) {
                workingSetMemory.AppendFormat(" workingSetMemory='{0}' ", (p.PeakWorkingSet64 / 1024 / 1024).ToString());
            }
            mesg.AppendFormat("version='{0}' ", FenroDex.GetExecutingAssemblyInfo());
            mesg.AppendFormat("time='{0} {1}' ", FenroDex.GetCurrentDate(0), FenroDex.GetCurrentTime(0));
            mesg.AppendFormat("startTime='{0}' ", m_startTimeMesg);

            if (m_monitorGCProcessor != null) {
                mesg.AppendFormat("isNotGCDuring='{0}' ", m_monitorGCProcessor.IsNotGCDuring);
                mesg.AppendFormat("GCCancelCount='{0}' ", m_monitorGCProcessor.GCCancelCount);
                mesg.AppendFormat("GCCount='{0}' ", m_monitorGCProcessor.GCCount);
                string lastGCTimeMesg = "0";
                if (m_monitorGCProcessor.LastGCTime != 0) {
                    DateTime dtTime = new DateTime(m_monitorGCProcessor.LastGCTime);
                    lastGCTimeMesg = DJDateInfo.GetDateTimeInfo(dtTime, 10, 1);
                    mesg.AppendFormat("LastGCTime='{0}' ", lastGCTimeMesg);
                }
                mesg.AppendFormat("LastGCTimeOffset='{0}' ", m_monitorGCProcessor.LastGCTimeOffset);
            }
            
            mesg.AppendFormat(workingSetMemory.ToString());
        }

        /// <summary>
        /// True once any filter has been loaded; an empty map means no IP filtering is configured.
        /// </summary>
        public bool CheckIP() {
            return this.m_ipFilters.Count > 0;
        }

        /// <summary>
        /// 使見檢查IP filter
        /// </summary>
        /// <param name="itemMap"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool VerifyIP(Hashtable itemMap, string id) {
            // Base hook that selects no filter id, so CheckIPValues applies only ids -1 and 0
            // unless a subclass returns true for other ids.
            return false;
        }

        private void CreateLocalIPs() {
            string value = IPAddress.Loopback.ToString();
            m_localIPs[value] = value;
            value = IPAddress.IPv6Loopback.ToString();
            m_localIPs[value] = value;
            value = "::1";
            m_localIPs[value] = value;
            value = "0.0.0.0";
            m_localIPs[value] = value;
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList) {
                value = ip.ToString();
                m_localIPs[value] = value;
            }
        }

        public bool IsLocalIP(string value) {
            return m_localIPs.ContainsKey(value);
        }

        public bool IsIPFilter(string id, string value) {
            bool result = false;
            int index = value.IndexOf(':');
            value = (index < 0 ? value : value.Substring(0, index));
            string[] ipValues = FenroDex.GetStringSplitArray(value, '.');
            // 檢查 IP 檢查碼
            if (ipValues.Length == 4) {
                if (this.IsLocalIP(value)) {
                    return result;
                }
                // 檢查三層資料流 check id
                if (this.m_ipFilters.ContainsKey(id)) {
                    DJIPFilter ipFilter = this.m_ipFilters[id];
                    if (ipFilter.IsPrivate == 1 && IsPrivateIP(value)) {
                        return true;
                    }
                    List<string> ips = ipFilter.IPs;
                    foreach (string ip in ips) {
                        if (CheckIPValue(ip, value)) {
                            return true;
                        }
                    }
                }
            }
            else {
                //資料錯誤回傳正常
                return true;
            }
            return result;
        }

        /// <summary>
        /// Decides whether a caller address is allowed, where true means allowed. A local address
        /// passes at once. An address that matches a rule of filter -1 is refused. Otherwise filter
        /// 0, when present, must accept the address by private range or by rule, and without filter
        /// 0 it passes. Filters picked by VerifyIP then narrow the result. A value that is neither
        /// four dot parts nor contains ':' returns true.
        /// </summary>
        public bool CheckIPValues(Hashtable itemMap, string value) {
            bool result = true;
            IPAddress address;
            int index = value.IndexOf(':');
            // An IPv6 address (bare, or bracketed with its port) is read whole; an IPv4-mapped one is checked as IPv4.
            value = (index < 0 ? value : (IPAddress.TryParse(value, out address) ? (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString() : value.Substring(0, index)));
            string[] ipValues = FenroDex.GetStringSplitArray(value, '.');
            // 檢查 IP 檢查碼
            if (ipValues.Length == 4 || value.Contains(":")) {
                // 自我開放的
                bool isIPValueOK = false;
                if (IsLocalIP(value)) {
                    isIPValueOK = true;
                }
                else {
                    string id = string.Empty;
                    List<string> idList = new List<string>();
                    // 檢查不在清單中的是否符合配置檔
                    id = "-1";
                    // Id -1 is a block list: only its rules are checked, not its private flag.
                    if (this.m_ipFilters.ContainsKey(id)) {
                        DJIPFilter ipFilter = this.m_ipFilters[id];
                        List<string> ips = ipFilter.IPs;
                        // 檢查錯誤放行的
                        foreach (string ip in ips) {
                            if (CheckIPValue(ip, value)) {
                                return false;
                            }
                        }
                    }
                    // 檢查系統保留區的
                    id = "0";
                    // Id 0 is the base allow list. An address outside both its private ranges
                    // (when enabled) and its rules stays refused, because isIPValueOK remains
                    // false.
                    if (this.m_ipFilters.ContainsKey(id)) {
                        DJIPFilter ipFilter = this.m_ipFilters[id];
                        if (ipFilter.IsPrivate == 1 && IsPrivateIP(value)) {
                            isIPValueOK = true;
                        }
                        else {
                            List<string> ips = ipFilter.IPs;
                            // 檢查 ip 系統層正確配置檔
                            foreach (string ip in ips) {
                                if (CheckIPValue(ip, value)) {
                                    isIPValueOK = true;
                                    break;
                                }
                            }
                        }
                    }
                    else {
                        // Without filter 0 there is no base restriction.
                        isIPValueOK = true;
                    }
                    // 檢查三層資料流 check id
                    if (isIPValueOK) {
                        // Every other filter applies only when VerifyIP returns true for it with
                        // this request's item map, and the base VerifyIP returns false for all of
                        // them.
                        foreach (KeyValuePair<string, DJIPFilter> item in this.m_ipFilters) {
                            id = item.Key;
                            DJIPFilter ipFilter = item.Value;
                            if (id != "0" && id != "-1") {
                                if (this.VerifyIP(itemMap, id)) {
                                    idList.Add(id);
                                }
                            }
                        }
                        // When any filter was picked, one of them must now accept the address: a
                        // private value passes through a private filter, and a rule match returns
                        // true at once. When none was picked, the earlier result stands.
                        isIPValueOK = idList.Count > 0 ? false : true;
                        foreach (string ipFilterId in idList) {
                            DJIPFilter ipFilter = this.m_ipFilters[ipFilterId];
                            if (ipFilter.IsPrivate == 1 && IsPrivateIP(value)) {
                                isIPValueOK = true;
                                break;
                            }
                            List<string> ips = ipFilter.IPs;
                            foreach (string ip in ips) {
                                if (CheckIPValue(ip, value)) {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // For an IPv6 value no private range or rule can match, so it is allowed only when
                // it is local, or when no filter 0 exists and VerifyIP picks no filter.
                result = isIPValueOK;
            }
            return result;

        }

        public bool IsPrivateIP(string value) {
            bool result = false;
            string[] items = FenroDex.GetStringSplitArray(value, '.');
            string value1 = items.Length >= 4 ? items[0] : string.Empty;
            string value2 = items.Length >= 4 ? items[1] : string.Empty;
            string value3 = items.Length >= 4 ? items[2] : string.Empty;
            string value4 = items.Length >= 4 ? items[3] : string.Empty;
            /*
               10.0.0.0 - 10.255.255.255
               172.16.0.0 - 172.31.255.255
               192.168.0.0 - 192.168.255.255 
            */
            var ipValues = new int[] { FenroDex.GetDataValueInt(value1, "0"),
                                       FenroDex.GetDataValueInt(value2, "0"),
                                       FenroDex.GetDataValueInt(value3, "0"),
                                       FenroDex.GetDataValueInt(value4, "0")
                                     };

            if ((ipValues[0] == 10) ||
                (ipValues[0] == 192 && ipValues[1] == 168) ||
                (ipValues[0] == 172 && (ipValues[1] >= 16 && ipValues[1] <= 31))) {
                return true;
            }
            return result;
        }

        private bool CheckIPValue(string rule, string value) {

            bool isIPValueOK = true;

            // A rule with fewer than four parts leaves every rule part empty, so every part is
            // skipped and only the four-part check on the value remains.
            string[] ruleItems = FenroDex.GetStringSplitArray(rule, '.');
            string rule1 = ruleItems.Length >= 4 ? ruleItems[0] : string.Empty;
            string rule2 = ruleItems.Length >= 4 ? ruleItems[1] : string.Empty;
            string rule3 = ruleItems.Length >= 4 ? ruleItems[2] : string.Empty;
            string rule4 = ruleItems.Length >= 4 ? ruleItems[3] : string.Empty;

            string[] valueItems = FenroDex.GetStringSplitArray(value, '.');
            string value1 = valueItems.Length >= 4 ? valueItems[0] : string.Empty;
            string value2 = valueItems.Length >= 4 ? valueItems[1] : string.Empty;
            string value3 = valueItems.Length >= 4 ? valueItems[2] : string.Empty;
            string value4 = valueItems.Length >= 4 ? valueItems[3] : string.Empty;

            value = value4;
            if (isIPValueOK) {
                rule = rule4;
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(rule) && value != rule) {
                    int iValue = FenroDex.GetDataValueInt(value, "0");
                    string[] ruleItems2 = FenroDex.GetStringSplitArray(rule, '-');
                    int iRule1 = ruleItems2.Length == 2 ? FenroDex.GetDataValueInt(ruleItems2[0], "0") : FenroDex.GetDataValueInt(rule, "0");
                    int iRule2 = ruleItems2.Length == 2 ? FenroDex.GetDataValueInt(ruleItems2[1], "0") : FenroDex.GetDataValueInt(rule, "0");
                    // A high bound of 0 is read as 999, so a rule part 0 accepts any value from 0
                    // to 999, and 5-0 becomes 5 to 999.
                    iRule2 = (iRule2 == 0 ? 999 : iRule2);
                    if (!(iRule1 <= iValue && iValue <= iRule2)) {
                        isIPValueOK = false;
                    }
                }
            }
            value = value3;
            if (isIPValueOK) {
                rule = rule3;
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(rule) && value != rule) {
                    int iValue = FenroDex.GetDataValueInt(value, "0");
                    string[] ruleItems2 = FenroDex.GetStringSplitArray(rule, '-');
                    int iRule1 = ruleItems2.Length == 2 ? FenroDex.GetDataValueInt(ruleItems2[0], "0") : FenroDex.GetDataValueInt(rule, "0");
                    int iRule2 = ruleItems2.Length == 2 ? FenroDex.GetDataValueInt(ruleItems2[1], "0") : FenroDex.GetDataValueInt(rule, "0");
                    iRule2 = (iRule2 == 0 ? 999 : iRule2);
                    if (!(iRule1 <= iValue && iValue <= iRule2)) {
                        isIPValueOK = false;
                    }
                }
            }
            value = value2;
            if (isIPValueOK) {
                rule = rule2;
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(rule) && value != rule) {
                    int iValue = FenroDex.GetDataValueInt(value, "0");
                    string[] ruleItems2 = FenroDex.GetStringSplitArray(rule, '-');
                    int iRule1 = ruleItems2.Length == 2 ? FenroDex.GetDataValueInt(ruleItems2[0], "0") : FenroDex.GetDataValueInt(rule, "0");
                    int iRule2 = ruleItems2.Length == 2 ? FenroDex.GetDataValueInt(ruleItems2[1], "0") : FenroDex.GetDataValueInt(rule, "0");
                    iRule2 = (iRule2 == 0 ? 999 : iRule2);
                    if (!(iRule1 <= iValue && iValue <= iRule2)) {
                        isIPValueOK = false;
                    }
                }
            }
            value = value1;
            if (isIPValueOK) {
                rule = rule1;
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(rule) && value != rule) {
                    int iValue = FenroDex.GetDataValueInt(value, "0");
                    string[] ruleItems2 = FenroDex.GetStringSplitArray(rule, '-');
                    int iRule1 = ruleItems2.Length == 2 ? FenroDex.GetDataValueInt(ruleItems2[0], "0") : FenroDex.GetDataValueInt(rule, "0");
                    int iRule2 = ruleItems2.Length == 2 ? FenroDex.GetDataValueInt(ruleItems2[1], "0") : FenroDex.GetDataValueInt(rule, "0");
                    iRule2 = (iRule2 == 0 ? 999 : iRule2);
                    if (!(iRule1 <= iValue && iValue <= iRule2)) {
                        isIPValueOK = false;
                    }
                }
            }
            // An IPv6 value matches no rule: the rules are IPv4.
            return isIPValueOK && (valueItems.Length >= 4);
        }

        /// <summary>
        /// Callback shape for stream replies: a type code plus a slice of buffer given by offset
        /// and count.
        /// </summary>
        public delegate void ProcessRequestStreamCallback(int type, byte[] buffer, int offset, int count);

        /// <summary>
        /// One filter entry as SetIPFilters builds it: its id, whether private-range addresses are
        /// accepted (1) and its list of rule strings.
        /// </summary>
        private class DJIPFilter {
            public string Id = string.Empty;
            public int IsPrivate = 0;
            public List<string> IPs = new List<string>();
        }

    }
}
