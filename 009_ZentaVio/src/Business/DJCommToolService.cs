/*
 * Loads exchange and commodity reference data from configured HTTP sources, keeps it in lookup
 * tables that are swapped by reference, and answers quote queries with live HTTP requests.
 * InitializeService reads the configuration and writes inherited settings back onto each node. It
 * then registers the directory and daily sources with the timer service and the base Sources
 * collection, and keeps quote and batch-quote sources in separate collections. ProcessCache parses
 * a source's data node into either the exchange code maps or one exchange's commodity table.
 * Lookups take either an exchange id plus a commodity id, or an XQ id of the form
 * "commodity.exchangeCode". Prices are divided by 10 to the power of the commodity's DP.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using static ZentaVio.DJDefine;
namespace ZentaVio.Business
{
    /// <summary>
    /// 基础数据服务
    /// </summary>
    public class DJCommToolService : DJSymbolToolService
    {
        /// <summary>
        /// 非每日最大重试次数
        /// </summary>
        public static int TRYCOUNT = 10;
        /// <summary>
        /// 非每日最大重试等待时间
        /// </summary>
        public static int TRYWAITTIME = 1000;
        /// <summary>
        /// Quote sources keyed by exchange id. They are kept apart from the base Sources collection
        /// and get no timer registration, so only GetQuoteNode uses them, once per call.
        /// </summary>
        private DJSymbolSources m_quoteSources = new DJSymbolSources();
        /// <summary>
        /// Batch-quote sources keyed by exchange id. Only GetBatchQuoteNode reads them, and like
        /// the quote sources they are never registered with the timer service.
        /// </summary>
        private DJSymbolSources m_batchQuoteSources = new DJSymbolSources();
        /// <summary>
        /// Maps each Daily node's timer_id to its exchId. ProcessREFRESHMARKET tests the timer id
        /// prefix to choose which exchanges to reload. If a timer_id repeats, the last exchId
        /// written wins.
        /// </summary>
        private Dictionary<string, string> m_types = new Dictionary<string, string>();
        /// <summary>
        /// Whenever ProcessNode publishes a new outer dictionary, the previous m_commInfos moves
        /// here, so this table is always one load behind.
        /// </summary>
        private Dictionary<string, Hashtable> m_tempCommInfos = new Dictionary<string, Hashtable>();
        /// <summary>
        /// Maps each exchange id to a Hashtable of DJCommInfo keyed by commodity id. Apart from
        /// adding an empty entry for a new exchange, ProcessNode builds a copy and swaps the
        /// reference, so a reader holding the old reference keeps a consistent snapshot.
        /// </summary>
        private Dictionary<string, Hashtable> m_commInfos = new Dictionary<string, Hashtable>();
        /// <summary>
        /// Set of exchange ids that have a Daily source, with each id as both key and value.
        /// GetCommInfos uses it to filter m_commInfos.
        /// </summary>
        private Hashtable m_dailyExchIds = new Hashtable();

        /// <summary>
        /// Maps exchange code to exchange id. ProcessNodeDirectory replaces the whole table after
        /// each directory load that contains records.
        /// </summary>
        private Hashtable m_exchIds = new Hashtable();
        /// <summary>
        /// Reverse of m_exchIds, mapping exchange id to exchange code. It is replaced at the same
        /// moment as m_exchIds.
        /// </summary>
        private Hashtable m_exchCodes = new Hashtable();

        /// <summary>
        /// 交易所ID影射表
        /// </summary>
        public Hashtable ExchIds
        {
            // Returns the current table reference. After a directory reload, a caller holding an
            // earlier reference still sees the old table.
            get { return m_exchIds; }
        }

        /// <summary>
        /// 交易所Code影射表，与ExchId相反
        /// </summary>
        public Hashtable ExchCodes
        {
            // Has the same snapshot behaviour as ExchIds: a new table replaces this one, and the
            // old one is never modified.
            get { return m_exchCodes; }
        }

        /// <summary>
        /// 初始化商品基本配置信息服务
        /// </summary>
        /// <returns>是否初始化操作成功</returns>
        /// <remarks>
        /// <para>1.增加配置到目录http://host:port/Quote/Quote.xml</para>
        /// <para>&lt;Quotes&gt;</para>
        /// <para>     &lt;Quote exchId=&quot;HK&quot;&gt;http://host:port/Quote/Quote.aspx?symbol={%COMMID%}&lt;/Quote&gt;</para>
        /// <para>     &lt;Quote exchId=&quot;NY&quot;&gt;http://host:port/Quote/Quote.aspx?symbol={%COMMID%}&lt;/Quote&gt;</para>
        /// <para>     &lt;Quote exchId=&quot;LO&quot;&gt;http://host:port/Quote/Quote.aspx?symbol={%COMMID%}&lt;/Quote&gt;</para>
        /// <para>&lt;/Quotes&gt;</para>
        /// <para>2.修改文档Xml格式</para>
        /// <para>&lt;Root&gt;</para>
        /// <para> 	&lt;Directory id="1" exchId="directory" timer_id="128" timer_time="08:00:00" timer_peri="60" timer_delta="1" timer_token="" proxy="" proxyHosts="" tryCount="10" tryWaitTime="1000" check="1" log="1" fileCache="1" requestAddCert="0"&gt;</para>
        /// <para>		    &lt;Result&gt;http://host:port/Config/Type.aspx&lt;/Result&gt;</para>
        /// <para>         &lt;/Directory&gt;</para>
        /// <para>		&lt;Dailys&gt;</para>
        /// <para>			&lt;Daily id="1" exchId="HK" timer_id="129" proxy="" proxyHosts="" tryCount="10" tryWaitTime="1000" check="1" log="1" fileCache="1" requestAddCert="0"&gt;</para>
        /// <para>			    &lt;Result&gt;http://host:port/Config/Item.aspx?type=stock.hk&lt;/Result&gt;</para>
        /// <para>			&lt;/Daily&gt;</para>
        /// <para>			&lt;Daily id="1" exchId="NY" timer_id="130" proxy="" proxyHosts="" tryCount="10" tryWaitTime="1000" check="1" log="1" fileCache="1" requestAddCert="0"&gt;</para>
        /// <para>			    &lt;Result&gt;http://host:port/Config/Item.aspx?type=stock.hk&lt;/Result&gt;</para>
        /// <para>			&lt;/Daily&gt;</para>
        /// <para>			&lt;Daily id="1" exchId="LO" timer_id="131" proxy="" proxyHosts="" tryCount="10" tryWaitTime="1000" check="1" log="1" fileCache="1" requestAddCert="0"&gt;</para>
        /// <para>			    &lt;Result&gt;http://host:port/Config/Item.aspx?type=stock.hk&lt;/Result&gt;</para>
        /// <para>			&lt;/Daily&gt;</para>
        /// <para>		&lt;/Dailys&gt;</para>
        /// <para>		&lt;Quotes&gt;</para>
        /// <para>			&lt;Quote id="1" exchId="HK" timer_id="" proxy="" proxyHosts="" tryCount="10" tryWaitTime="1000" check="1" log="1" fileCache="1" requestAddCert="0"&gt;</para>
        /// <para>			    &lt;Result&gt;http://host:port/Quote/Quote.aspx?symbol={%COMMID%}&lt;/Result&gt;</para>
        /// <para>			&lt;/Quote&gt;</para>
        /// <para>			&lt;Quote id="1" exchId="NY" timer_id="" proxy="" proxyHosts="" tryCount="10" tryWaitTime="1000" check="1" log="1" fileCache="1" requestAddCert="0"&gt;</para>
        /// <para>			    &lt;Result&gt;http://host:port/Quote/Quote.aspx?symbol={%COMMID%}&lt;/Result&gt;</para>
        /// <para>			&lt;/Quote&gt;</para>
        /// <para>			&lt;Quote id="1" exchId="LO" timer_id="" proxy="" proxyHosts="" tryCount="10" tryWaitTime="1000" check="1" log="1" fileCache="1" requestAddCert="0"&gt;</para>
        /// <para>			    &lt;Result&gt;http://host:port/Quote/Quote.aspx?symbol={%COMMID%}&lt;/Result&gt;</para>
        /// <para>			&lt;/Quote&gt;</para>
        /// <para>		&lt;/Quotes&gt;</para>
        /// <para>&lt;/Root&gt;</para>
        /// </remarks>
        public override int InitializeService()
        {
            int ret = DJ_OK;

            // Once initialization has succeeded, later calls return at once, so sources and timer
            // listeners are not registered twice.
            if (IsInit == DJ_OK)
            {
                return DJ_OK;
            }

            // Logs the caller's stack trace, so the log shows where each initialization started.
            FenroDex.Log("DJCommToolService Init By \r\n" + FenroDex.GetStackTrace());
           
            // This timer service instance receives the Directory node and every Daily node, so
            // their schedule attributes drive the reloads of this service.
            DJTimerService timerSer = DJSingleton<DJTimerService>.Instance();

            //1.0 根据当前服务的配置，进行系统初始化。
            XmlNode xmlNode = this.Config.ConfNode;

            CheckTimeId = "DJCommToolCheck";

            XmlNodeList xmlNodeList = null;

            // These are the service-level defaults from the root config node. Each lower level
            // (Directory, the Dailys group, a single Daily) falls back to the value one level up.
            // With no attributes anywhere, tryCount resolves to TRYCOUNT (10) and tryWaitTime to
            // TRYWAITTIME (1000).
            string proxy = FenroDex.GetDataValue(xmlNode, "proxy", string.Empty);
            string hosts = FenroDex.GetDataValue(xmlNode, "proxyHosts", string.Empty);            
            int tryCount = FenroDex.GetDataValueInt(xmlNode, "tryCount", TRYCOUNT.ToString());
            int tryWaitTime = FenroDex.GetDataValueInt(xmlNode, "tryWaitTime", TRYWAITTIME.ToString());
            int check = FenroDex.GetDataValueInt(xmlNode, "check", "1");
            int log = FenroDex.GetDataValueInt(xmlNode, "log", "1");
            int fileCacheFlag = FenroDex.GetDataValueInt(xmlNode, "fileCache", "1");
            int requestAddCert = FenroDex.GetDataValueInt(xmlNode, "requestAddCert", "0");

            /////////////////////////////////////////////////////////////////////////////
            ////处理目录信息
            xmlNode = this.Config.ConfNode.SelectSingleNode("//Directory");
            // The Directory section is optional. Without it this class never fills the exchange
            // code tables, so the code/id lookups fall back to returning their input.
            if (xmlNode != null)
            {
                string exchId = FenroDex.GetDataValue(xmlNode, "exchId", "directory");

                // Timer defaults for the directory: with no timer attributes the node uses time
                // "08:00:00", period "0" and delta "1". A missing timer_id or timer_token both
                // become "directory".
                string timerId = FenroDex.GetDataValue(xmlNode, "timer_id", "directory");
                string timerToken = FenroDex.GetDataValue(xmlNode, "timer_token", "directory");
                string timerPeri = FenroDex.GetDataValue(xmlNode, "timer_peri", "0");
                string timerDelta = FenroDex.GetDataValue(xmlNode, "timer_delta", "1");
                string timerTime = FenroDex.GetDataValue(xmlNode, "timer_time", "08:00:00");

                // Each node-level value falls back to the service-level value read just above.
                string proxy1 = FenroDex.GetDataValue(xmlNode, "proxy", proxy);
                string hosts1 = FenroDex.GetDataValue(xmlNode, "proxyHosts", hosts);
                int tryCount1 = FenroDex.GetDataValueInt(xmlNode, "tryCount", tryCount.ToString());
                int tryWaitTime1 = FenroDex.GetDataValueInt(xmlNode, "tryWaitTime", tryWaitTime.ToString());
                int check1 = FenroDex.GetDataValueInt(xmlNode, "check", check.ToString());
                int log1 = FenroDex.GetDataValueInt(xmlNode, "log", log.ToString());
                int fileCacheFlag1 = FenroDex.GetDataValueInt(xmlNode, "fileCache", fileCacheFlag.ToString());
                int requestAddCert1 = FenroDex.GetDataValueInt(xmlNode, "requestAddCert", requestAddCert.ToString());

                // source.Init and AddTimeListen receive only the node, so the resolved values are
                // written back onto it. Without this step, a node lacking an attribute would not
                // see the inherited value. The id is forced to "0".
                FenroDex.SetAttribute(xmlNode, "id", "0");
                FenroDex.SetAttribute(xmlNode, "exchId", exchId);
                FenroDex.SetAttribute(xmlNode, "timer_id", timerId);
                FenroDex.SetAttribute(xmlNode, "timer_token", timerToken);
                FenroDex.SetAttribute(xmlNode, "timer_peri", timerPeri);
                FenroDex.SetAttribute(xmlNode, "timer_delta", timerDelta);
                FenroDex.SetAttribute(xmlNode, "timer_time", timerTime);
                FenroDex.SetAttribute(xmlNode, "proxy", proxy1);
                FenroDex.SetAttribute(xmlNode, "proxyHosts", hosts1);
                FenroDex.SetAttribute(xmlNode, "tryCount", tryCount1.ToString());
                FenroDex.SetAttribute(xmlNode, "tryWaitTime", tryWaitTime1.ToString());
                FenroDex.SetAttribute(xmlNode, "check", check1.ToString());
                FenroDex.SetAttribute(xmlNode, "log", log1.ToString());
                FenroDex.SetAttribute(xmlNode, "fileCache", fileCacheFlag1.ToString());
                FenroDex.SetAttribute(xmlNode, "requestAddCert", requestAddCert1.ToString());

                // The directory source reads its records from //Exchange/Type and its expiry from
                // //Result. It is stored under the fixed key "directory", which is the key
                // ProcessCache and ProcessREFRESHMARKET look for.
                DJSymbolSource source = new DJSymbolSource();
                source.LogName = "directory";
                source.DatasXPath = "//Exchange/Type";
                source.ExpireTimeXPath = "//Result";
                source.Init(xmlNode);
                Sources.Add("directory", source);
                timerSer.AddTimeListen(xmlNode, this);
            }
            /////////////////////////////////////////////////////////////////////////////
            /////////////////////////////////////////////////////////////////////////////
            //处理每日数据信息
            xmlNode = this.Config.ConfNode;
            // The Dailys group node sits between the service level and each Daily. Its attributes
            // override the service defaults for all Daily children, and each child can override
            // them again.
            xmlNode = xmlNode.SelectSingleNode("//Dailys");
            proxy = FenroDex.GetDataValue(xmlNode, "proxy", proxy);
            hosts = FenroDex.GetDataValue(xmlNode, "proxyHosts", hosts);
            tryCount = FenroDex.GetDataValueInt(xmlNode, "tryCount", tryCount.ToString());
            tryWaitTime = FenroDex.GetDataValueInt(xmlNode, "tryWaitTime", tryWaitTime.ToString());
            check = FenroDex.GetDataValueInt(xmlNode, "check", check.ToString());
            log = FenroDex.GetDataValueInt(xmlNode, "log", log.ToString());
            fileCacheFlag = FenroDex.GetDataValueInt(xmlNode, "fileCache", fileCacheFlag.ToString());
            requestAddCert = FenroDex.GetDataValueInt(xmlNode, "requestAddCert", requestAddCert.ToString());
            // Each Daily entry becomes one commodity source keyed by its exchId. Its id is forced
            // to "0" and its inherited settings are written back, as for the Directory node.
            xmlNodeList = this.Config.ConfNode.SelectNodes("//Dailys/Daily");
            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                xmlNode = xmlNodeList[i];
                // exchId and timer_id default to empty strings, so a Daily without exchId is
                // stored under the empty key.
                string exchId = FenroDex.GetDataValue(xmlNode, "exchId", string.Empty);
                string timerId = FenroDex.GetDataValue(xmlNode, "timer_id", string.Empty);

                string proxy1 = FenroDex.GetDataValue(xmlNode, "proxy", proxy);
                string hosts1 = FenroDex.GetDataValue(xmlNode, "proxyHosts", hosts);
                int tryCount1 = FenroDex.GetDataValueInt(xmlNode, "tryCount", tryCount.ToString());
                int tryWaitTime1 = FenroDex.GetDataValueInt(xmlNode, "tryWaitTime", tryWaitTime.ToString());
                int check1 = FenroDex.GetDataValueInt(xmlNode, "check", check.ToString());
                int log1 = FenroDex.GetDataValueInt(xmlNode, "log", log.ToString());
                int fileCacheFlag1 = FenroDex.GetDataValueInt(xmlNode, "fileCache", fileCacheFlag.ToString());
                int requestAddCert1 = FenroDex.GetDataValueInt(xmlNode, "requestAddCert", requestAddCert.ToString());
                FenroDex.SetAttribute(xmlNode, "id", "0");
                FenroDex.SetAttribute(xmlNode, "proxy", proxy1);
                FenroDex.SetAttribute(xmlNode, "proxyHosts", hosts1);
                FenroDex.SetAttribute(xmlNode, "tryCount", tryCount1.ToString());
                FenroDex.SetAttribute(xmlNode, "tryWaitTime", tryWaitTime1.ToString());
                FenroDex.SetAttribute(xmlNode, "check", check1.ToString());
                FenroDex.SetAttribute(xmlNode, "log", log1.ToString());
                FenroDex.SetAttribute(xmlNode, "fileCache", fileCacheFlag1.ToString());
                FenroDex.SetAttribute(xmlNode, "requestAddCert", requestAddCert1.ToString());
                DJSymbolSource dailySource = new DJSymbolSource();
                dailySource.LogName = "comm";
                dailySource.Init(xmlNode);
                // Commodity sources share the Sources collection with "directory". ProcessCache
                // tells them apart only by that key.
                Sources.Add(exchId, dailySource);
                timerSer.AddTimeListen(xmlNode, this);
                // Records the timer id for the market-refresh filter, and marks the exchange as a
                // daily one for GetCommInfos.
                m_types[timerId] = exchId;
                m_dailyExchIds[exchId] = exchId;
            }
            /////////////////////////////////////////////////////////////////////////////
            /////////////////////////////////////////////////////////////////////////////
            //处理即时行情信息
            xmlNodeList = this.Config.ConfNode.SelectNodes("//Quotes/Quote");
            // Quote entries take no inherited settings and no timer. The URL in each node carries
            // the {%COMMID%} placeholder, which GetQuoteNode replaces on every request.
            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                xmlNode = xmlNodeList[i];
                string exchId = FenroDex.GetDataValue(xmlNode, "exchId", string.Empty);
                FenroDex.SetAttribute(xmlNode, "id", "0");
                DJSymbolSource quoteSource = new DJSymbolSource();
                quoteSource.LogName = "quote";
                quoteSource.Init(xmlNode);
                m_quoteSources.Add(exchId, quoteSource);
            }
            /////////////////////////////////////////////////////////////////////////////
            /////////////////////////////////////////////////////////////////////////////
            //处理批量即时行情信息
            xmlNodeList = this.Config.ConfNode.SelectNodes("//BatchQuotes/BatchQuote");
            // Batch-quote entries are set up the same way as quotes. GetBatchQuoteNode appends an
            // "&a=" commodity list to their URL on every request.
            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                xmlNode = xmlNodeList[i];
                string exchId = FenroDex.GetDataValue(xmlNode, "exchId", string.Empty);
                FenroDex.SetAttribute(xmlNode, "id", "0");
                DJSymbolSource batchQuoteSource = new DJSymbolSource();
                batchQuoteSource.LogName = "batch_quote";
                batchQuoteSource.Init(xmlNode);
                m_batchQuoteSources.Add(exchId, batchQuoteSource);
            }
            /////////////////////////////////////////////////////////////////////////////

            return base.InitializeService();
        }

        /// <summary>
        /// 输出服务参数
        /// </summary>
        /// <param name="mesg">mesg输出信息的分析器</param>
        /// <param name="type">输出类型</param>
        /// <returns>是否输出服务参数成功</returns>
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            // Writes an XML-like fragment: an opening tag carrying the monitor attributes, then
            // the Sources collection's own info, then the closing tag. Quote and batch-quote
            // sources are not reported. The method always returns DJ_OK.
            mesg.AppendFormat("<DJCommToolService ");
            GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            Sources.GetCommInfo(mesg, type);
            mesg.AppendFormat("</DJCommToolService>");
            return DJ_OK;
        }

        /// <summary>
        /// 处理市场刷新的业务主方法
        /// </summary>
        /// <param name="head">事件头</param>
        /// <param name="itemMap">消息体</param>
        public override void ProcessREFRESHMARKET(DJEventHead head, Hashtable itemMap)
        {
            // head.Value holds the market letter. "S" reloads exchanges whose timer id starts with
            // "TW" or "TE", "F" those starting with "TF", and "R" all the others. Any other letter
            // reloads only the directory.
            string market = head.Value;

            // The directory is reloaded first on every call, before any filtered exchange and
            // whatever the market letter.
            string exchId = "directory";
            DJSymbolSource source = GetSymbolSource(exchId);
            if (source != null)
            {
                string logName = source.LogName;
                string key = source.Key;
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("{0} DJCommToolService::ProcessREFRESHMARKET OK ", FenroDex.GetCurrentTime());
                mesg.AppendFormat("ExchId=({0})  ", exchId);

                // The log file name is "<LogName>_<Key>", written under the "symbol" path.
                string type = string.Format("{0}_{1}", logName, key);
                string path = "symbol";
                FenroDex.LogToFile(mesg, path, type);
            }
            ReloadData(exchId, true);

            // Example: with m_types {"TW1":"HK", "TF2":"NY", "X3":"LO"} and market "F", only NY is
            // reloaded. With market "R", only LO is reloaded.
            foreach (KeyValuePair<string, string> pair in m_types)
            {
                string timerId = pair.Key;
                exchId = pair.Value;
                bool changed = false;
                if (market == "S" && (timerId.StartsWith("TW") ||
                    timerId.StartsWith("TE")))
                {
                    changed = true;
                }
                else if (market == "F" && (timerId.StartsWith("TF")))
                {
                    changed = true;
                }
                else if (market == "R" && (!timerId.StartsWith("TW") && 
                    !timerId.StartsWith("TE") && !timerId.StartsWith("TF")))
                {
                    changed = true;
                }

                if (changed)
                {
                    source = GetSymbolSource(exchId);
                    if (source != null)
                    {
                        string logName = source.LogName;
                        string key = source.Key;
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("{0} DJCommToolService::ProcessREFRESHMARKET OK ", FenroDex.GetCurrentTime());
                        mesg.AppendFormat("ExchId=({0})  ", exchId);

                        string type = string.Format("{0}_{1}", logName, key);
                        string path = "symbol";
                        FenroDex.LogToFile(mesg, path, type);
                    }
                    ReloadData(exchId, true);
                }
            }
            // A summary line is logged on every call, even when no exchange matched the letter.
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("DJCommToolService::ProcessREFRESHMARKET (Market:{0})", market);
            FenroDex.Log(builder);
        }

        /// <summary>
        /// 处理缓存数据
        /// </summary>
        /// <param name="exchId">交易所</param>
        /// <returns>返回商品品种数量</returns>
        public override int ProcessCache(string exchId)
        {
            // Returns -1 when no source is registered under exchId. Otherwise it returns the
            // parser's record count, where 0 means the data held no records and the previous
            // tables were kept.
            int ret = -1;

            DJSymbolSource source = GetSymbolSource(exchId);
            if (source != null)
            {
                // The fixed key "directory" selects the exchange-map parser. Every other key is
                // parsed as commodity data.
                if (exchId == "directory")
                {
                    ret = ProcessNodeDirectory(source);
                }
                else
                {
                    ret = ProcessNode(source);
                }
            }

            return ret;
        }

        /// <summary>
        /// 处理所有商品基本参数信息节点
        /// </summary>
        /// <param name="source">数据源</param>
        /// <returns>返回商品品种数量</returns>
        private int ProcessNodeDirectory(DJSymbolSource source)
        {
            // Fresh tables are built here, so a load that finds no records never leaves
            // half-filled maps visible to readers.
            int ret = 0;
            Hashtable exchIds = new Hashtable();
            Hashtable exchCodes = new Hashtable();
            // Two code/id pairs are seeded before parsing. A Type record with the same code or id
            // overwrites them.
            exchCodes["48"] = "OO";
            exchCodes["49"] = "OF";
            exchIds["OO"] = "48";
            exchIds["OF"] = "49";

            XmlNode node = source.DataNode;

            XmlNodeList nodeList = node.SelectNodes("//Exchange/Type");

            for (int i = 0; i < nodeList.Count; i++)
            {
                node = nodeList[i];
                // Each Type node supplies ID and Code attributes. A missing one becomes an empty
                // string, so several incomplete records collapse onto the same empty key.
                string id = FenroDex.GetDataValue(node, "ID", string.Empty);
                string code = FenroDex.GetDataValue(node, "Code", string.Empty);
                exchIds[code] = id;
                exchCodes[id] = code;
            }

            // The tables are swapped only when at least one Type node exists. With none, the old
            // maps stay, 0 is returned, and GetExchIdByExchCode keeps answering from the last
            // directory that had records.
            if (nodeList.Count > 0)
            {
                m_exchIds = exchIds;
                m_exchCodes = exchCodes;
                ret = nodeList.Count;
            }

            return ret;
        }

        /// <summary>
        /// 处理商品基础配置信息节点
        /// </summary>
        /// <param name="source">数据源</param>
        /// <returns>返回商品品种数量</returns>
        private int ProcessNode(DJSymbolSource source)
        {
            int ret = 0;

            // The exchange id comes from the source itself, not from the key it was stored under
            // in Sources.
            string exchId = source.ExchId;
            XmlNode node = source.DataNode;

            // On an exchange's first load, empty tables are added in place, so the exchange has an
            // entry before any records arrive. Later loads work only on copies.
            if (!m_commInfos.ContainsKey(exchId))
            {
                m_tempCommInfos[exchId] = new Hashtable();
                m_commInfos[exchId] = new Hashtable();
            }

            // This is a shallow copy of the outer dictionary. Other exchanges' Hashtables are
            // shared, and only this exchange's entry is replaced below.
            Dictionary<string, Hashtable> commInfos1 = new Dictionary<string, Hashtable>(m_commInfos);
            Hashtable commInfo = new Hashtable();


            // "//Item" searches the whole document the data node belongs to, not only the node's
            // children.
            XmlNodeList nodeList = node.SelectNodes("//Item");

            for (int i = 0; i < nodeList.Count; i++)
            {
                node = nodeList[i];

                DJCommInfo entity = new DJCommInfo();
                entity.ExchId = exchId;
                // A missing ID gives the empty key, and duplicate IDs keep the last Item. DP and
                // LT default to 0, so a commodity without DP returns raw prices unscaled.
                entity.Id = FenroDex.GetDataValue(node, "ID", string.Empty);
                entity.Name = FenroDex.GetDataValue(node, "Name", string.Empty);
                entity.DP = FenroDex.GetDataValueInt(node, "DP", "0");
                entity.LotSize = FenroDex.GetDataValueInt(node, "LT", "0");
                entity.SymbolType = FenroDex.GetDataValue(node, "ST", string.Empty);
                entity.SymbolSubType = FenroDex.GetDataValue(node, "SST", string.Empty);
                entity.Datas = FenroDex.CreateHashTableFormNode(node);
                commInfo[entity.Id] = entity;
            }

            // The new data is published only if records exist. A single reference assignment
            // replaces m_commInfos, and the previous dictionary moves to m_tempCommInfos. An empty
            // response keeps the old data and returns 0.
            if (nodeList.Count > 0)
            {
                commInfos1[exchId] = commInfo;
                m_tempCommInfos = m_commInfos;
                m_commInfos = commInfos1;
                ret = nodeList.Count;
            }

            return ret;
        }

        /// <summary>
        /// 通过交易所的Code获取交易所的Id
        /// </summary>
        /// <param name="exchCode">交易所Code</param>
        /// <returns>交易所Id</returns>
        public string GetExchIdByExchCode(string exchCode)
        {
            // A code with no entry in m_exchIds comes back unchanged, so an input that is already
            // an id, or a code absent from the directory, passes through as is.
            return FenroDex.GetDataValue(m_exchIds, exchCode, exchCode);
        }

        /// <summary>
        /// 通过交易所的Id获取交易所的Code
        /// </summary>
        /// <param name="exchId">交易所Id</param>
        /// <returns>交易所Code</returns>
        public string GetExchCodeByExchId(string exchId)
        {
            // Uses the same fallback as the method above: an id with no code in m_exchCodes maps
            // to itself.
            return FenroDex.GetDataValue(m_exchCodes, exchId, exchId);
        }

        /// <summary>
        /// 根据XQ编号中解析交易商品Id
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>交易商品Id</returns>
        public string GetCommIdByXQId(string xqId)
        {
            string commId = string.Empty;

            // Splits at the last dot: "00700.HK" gives "00700" and "A.B.HK" gives "A.B". A string
            // without a dot gives an empty commodity id.
            int index = xqId.LastIndexOf('.');
            if (index >= 0)
            {
                commId = xqId.Substring(0, index);
            }
            
            return commId;
        }

        /// <summary>
        /// 根据XQ编号中解析交易所
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>交易所Code</returns>
        public string GetExchCodeByXQId(string xqId)
        {
            string exchCode = string.Empty;

            // With no dot, LastIndexOf returns -1 and Substring(0) returns the whole string, so
            // "HK" yields "HK". "00700.HK" yields "HK", and a trailing dot yields an empty code.
            int index = xqId.LastIndexOf('.');
            exchCode = xqId.Substring(index + 1);

            return exchCode;
        }

        /// <summary>
        /// 根据XQ编号中解析交易所Id
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>交易所Id</returns>
        public string GetExchIdByXQId(string xqId)
        {
            string exchId = string.Empty;

            // Takes the exchange code from the suffix and maps it through the directory. For
            // example, "00700.HK" with m_exchIds["HK"] = "1" gives "1", and without a mapping
            // gives "HK".
            string exchCode = GetExchCodeByXQId(xqId);
            string exchId1 = GetExchIdByExchCode(exchCode);
            exchId = exchId1;

            return exchId;
        }

        /// <summary>
        /// 获取商品基本配置信息
        /// </summary>
        /// <param name="exchId">交易所</param>
        /// <param name="commId">商品编号</param>
        /// <returns>返回商品基本配置信息</returns>
        public DJCommInfo GetCommInfoData(string exchId, string commId)
        {
            DJCommInfo commInfo = null;
            // Returns null when the exchange has no table or the commodity id is absent. The
            // Hashtable indexer yields null for a missing key, and the as-cast turns any other
            // type into null.
            if (m_commInfos.ContainsKey(exchId))
            {
                commInfo = m_commInfos[exchId][commId] as DJCommInfo;
            }

            return commInfo;
        }

        /// <summary>
        /// 获取商品基本配置信息
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>返回商品基本配置信息</returns>
        public DJCommInfo GetCommInfoData(string xqId)
        {
            DJCommInfo commInfo = null;
            // Resolves the exchange id through the directory, splits off the commodity id, and
            // reads the cached record. No network request is made.
            string exchId = GetExchIdByXQId(xqId);
            string commId = GetCommIdByXQId(xqId);
            commInfo = GetCommInfoData(exchId, commId);

            return commInfo;
        }

        /// <summary>
        /// 获取商品交易所的Id
        /// </summary>
        /// <param name="commId">商品编号</param>
        /// <returns>返回商品交易所的编号</returns>
        public string GetExchIdByCommId(string commId)
        {
            string exchId = string.Empty;

            // Returns the first exchange, in dictionary enumeration order, whose table contains
            // commId, or an empty string when none does. An id listed under two exchanges resolves
            // to only one of them.
            foreach (KeyValuePair<string, Hashtable> pair in m_commInfos)
            {
                string exchId1 = pair.Key;
                Hashtable commInfos = pair.Value;
                if (commInfos.ContainsKey(commId))
                {
                    exchId = exchId1;
                    break;
                }
            }

            return exchId;
        }

        /// <summary>
        /// 根据编号列表获取批量交易数据
        /// </summary>
        /// <param name="exchId">交易所</param>
        /// <param name="commIds">商品Id列表</param>
        /// <returns>XmlNode对象</returns>
        public Dictionary<string, XmlNode> GetBatchQuoteNode(string exchId, List<string> commIds)
        {
            // An empty exchShift means exchId itself is sent as the exchange code in the request.
            return GetBatchQuoteNode(exchId, commIds, string.Empty);
        }

        /// <summary>
        /// 根据编号列表获取用户端显示交易所的批量交易数据
        /// </summary>
        /// <param name="exchId">交易所</param>
        /// <param name="commIds">商品Id列表</param>
        /// <param name="exchShift">用户端显示交易所Id</param>
        /// <returns>XmlNode对象</returns>
        public Dictionary<string, XmlNode> GetBatchQuoteNode(string exchId, List<string> commIds, string exchShift)
        {
            // Each call sends one HTTP GET per group of up to 20 distinct ids, and nothing is
            // cached. The result is empty when no batch source exists for exchId or when commIds
            // is empty.
            Dictionary<string, XmlNode> nodes = new Dictionary<string, XmlNode>();
            DJSymbolSource source = GetSymbolSource(m_batchQuoteSources, exchId);

            if (source != null && commIds.Count > 0)
            {
                int concurrent = 20;
                // Duplicates are removed by using the ids as dictionary keys, so each id is
                // requested only once.
                Dictionary<string, string> distinctIds = new Dictionary<string, string>();
                foreach (string commId in commIds)
                {
                    distinctIds[commId] = commId;
                }

                // Ceiling division: 45 distinct ids give 45 % 20 = 5, so 45 / 20 + 1 = 3 batches.
                // 40 ids give exactly 2.
                int batchCount = (distinctIds.Count % concurrent == 0) ? (distinctIds.Count / concurrent) : (distinctIds.Count / concurrent + 1);
                List<string>[] batches = new List<string>[batchCount];
                int indexer = 0;
                List<string> batch = null;
                foreach (KeyValuePair<string, string> pair in distinctIds)
                {
                    string commId = pair.Value;
                    // A new list starts at every multiple of 20, so the 45-id example fills
                    // batches of 20, 20 and 5.
                    if (indexer % concurrent == 0)
                    {
                        batch = new List<string>();
                        batches[indexer / concurrent] = batch;
                    }
                    batch.Add(commId);
                    indexer++;
                }

                // The exchange code sent in the request is exchShift when given, otherwise exchId
                // itself rather than its directory code.
                string exchCode = string.IsNullOrEmpty(exchShift) ? exchId : exchShift;

                for (int i = 0; i < batches.Length; i++)
                {
                    batch = batches[i];
                    
                    // Read inside the loop because a successful earlier batch may have rewritten
                    // source.Daily and DailyHosts further down.
                    string daily = source.Daily;
                    string dailyHosts = source.DailyHosts;

                    // domain starts as the host of the configured URL. The success callback
                    // replaces it with the host that actually answered.
                    DJUrlInfo urlInfo = FenroDex.ParseRequestUrl(false, string.Empty, daily);
                    string domain = urlInfo.Host;

                    #region build url
                    StringBuilder builder = new StringBuilder();
                    // The query suffix lists "id,code;" pairs. For example, ids A and B with code
                    // HK give "&a=A,HK;B,HK" once the trailing ';' is trimmed.
                    builder.Append("&a=");
                    foreach (string commId in batch)
                    {
                        builder.AppendFormat("{0},{1};", commId, exchCode);
                    }

                    // With a proxy, the base URL is URL-encoded and appended to the proxy prefix,
                    // and the commodity list is then appended unencoded. The host list switches to
                    // ProxyHosts.
                    daily = string.IsNullOrEmpty(source.Proxy) ? daily : (source.Proxy + System.Web.HttpUtility.UrlEncode(daily));
                    daily += builder.ToString().TrimEnd(';');

                    dailyHosts = string.IsNullOrEmpty(source.Proxy) ? dailyHosts : source.ProxyHosts;
                    #endregion

                    // Sends a GET with a 5000 ms timeout. The error callback reports type 10 to
                    // ResponseError when a handler is set, and otherwise returns DJ_OK. The
                    // success callback records the responding host.
                    XmlNode node = FenroDex.GetHttpResponseNode(dailyHosts, daily, "GET", null, 5000, null, null, null,
                        (request) =>
                        {
                        },
                        (request, response, e, beginTick, endTick) =>
                        {
                            int ret = DJ_OK;
                            int type = 10;
                            if (ResponseError != null)
                            {
                                ret = ResponseError(type, request, response, e, beginTick, endTick);
                            }
                            return ret;
                        },
                        (request, response, beginTick, endTick) =>
                        {
                            domain = request.Address.Host;
                        });

                    if (node != null)
                    {
                        // On success, CreateNewUrlInfo rebuilds the stored URL and host list from
                        // the host list used, the stored template and the responding host. Later
                        // batches and other callers start from these values.
                        DJUrlInfo urlInfo1 = FenroDex.CreateNewUrlInfo(dailyHosts, source.Daily, domain);
                        source.Daily = urlInfo1.Url;
                        source.DailyHosts = urlInfo1.Hosts;

                        // The full URL and the response XML are logged only when the source's log
                        // flag equals DJ_OK.
                        if (source.Log == DJ_OK)
                        {
                            StringBuilder mesg = new StringBuilder();
                            mesg.AppendFormat("DJCommToolService::GetBatchQuoteNode \r\nURL:{0}\r\nResult:\r\n{1})", daily, node.OuterXml);
                            FenroDex.Log(mesg);
                        }

                        //解析批量行情数据
                        XmlNodeList nodeList = node.SelectNodes("//Data");
                        for (int j = 0; j < nodeList.Count; j++)
                        {
                            node = nodeList[j];

                            // The ID attribute may hold several comma-separated parts, and only
                            // the first is the commodity id.
                            string id = FenroDex.GetDataValue(node, "ID", string.Empty);
                            string[] arr = FenroDex.GetStringSplitArray(id, ',');
                            string commId = arr.Length > 0 ? arr[0] : string.Empty;
                            // The result key uses the directory code of exchId, not exchShift. For
                            // example, exchId "1" mapped to "HK" gives the key "00700.HK". A later
                            // Data node with the same key overwrites an earlier one.
                            string exchCode1 = GetExchCodeByExchId(exchId);
                            string xqId = string.Format("{0}.{1}", commId, exchCode1);
                            nodes[xqId] = node;
                        }
                    }
                }
            }

            return nodes;
        }


        public Dictionary<string, XmlNode> GetBatchQuoteNode(List<string> xqIds)
        {
            Dictionary<string, XmlNode> nodes = new Dictionary<string, XmlNode>();
            // The whole list is requested under one exchange: the exchange id resolved from the
            // last xqId.
            if (xqIds != null && xqIds.Count > 0)
            {
                string exchId = string.Empty;
                List<string> commIds = new List<string>();
                foreach (string xqId in xqIds)
                {
                    exchId = GetExchIdByXQId(xqId);
                    string commId = GetCommIdByXQId(xqId);
                    commIds.Add(commId);
                }
                nodes = GetBatchQuoteNode(exchId, commIds);
            }

            return nodes;
        }

        /// <summary>
        /// 获取批量交易数据报价并解析数据报价结果
        /// </summary>
        /// <param name="exchId">交易所</param>
        /// <param name="commIds">商品Id列表</param>
        /// <param name="name">交易数据类型</param>
        /// <returns>交易数据报价集合</returns>
        public Dictionary<string, double> GetBatchQuotePrice(string exchId, List<string> commIds, string name)
        {
            // Results for commodities missing from the cached reference data are skipped, because
            // there is no DP to scale them by.
            Dictionary<string, double> prices = new Dictionary<string, double>();
            Dictionary<string, XmlNode> nodes = GetBatchQuoteNode(exchId, commIds);
            foreach (KeyValuePair<string, XmlNode> pairs in nodes)
            {
                string xqId = pairs.Key;
                string commId = GetCommIdByXQId(xqId);
                XmlNode node = pairs.Value;
                DJCommInfo commInfo = GetCommInfoData(exchId, commId);
                if (commInfo == null)
                {
                    continue;
                }

                int dp = commInfo.DP;
                double price = FenroDex.GetDataValueDouble(node, name, "0");
                // Raw values are divided by 10^DP: raw 12345 with DP 2 gives 123.45, and DP 0
                // leaves the value unchanged. A missing field reads as 0.
                price /= Math.Pow(10, dp);

                prices[xqId] = price;
            }

            return prices;
        }

        public Dictionary<string, double> GetBatchQuotePrice(List<string> xqIds, string name)
        {
            Dictionary<string, double> prices = new Dictionary<string, double>();
            if (xqIds != null && xqIds.Count > 0)
            {
                // As with the xqId overload of GetBatchQuoteNode, the last xqId decides the
                // exchange for the whole list.
                string exchId = string.Empty;
                List<string> commIds = new List<string>();
                foreach (string xqId in xqIds)
                {
                    exchId = GetExchIdByXQId(xqId);
                    string commId = GetCommIdByXQId(xqId);
                    commIds.Add(commId);
                }
                prices = GetBatchQuotePrice(exchId, commIds, name);
            }

            return prices;
        }

        /// <summary>
        /// 获取报价信息
        /// </summary>
        /// <param name="exchId">交易所</param>
        /// <param name="commId">商品编号</param>
        /// <returns>Xml节点对象,不能保证节点对象内容的正确性，调用时需进行正确性验证</returns>
        public XmlNode GetQuoteNode(string exchId, string commId)
        {
            // Returns null when no quote source is configured for exchId or the request returns
            // nothing. Otherwise it returns the first Data element of the response.
            XmlNode node = null;
            DJSymbolSource source = GetSymbolSource(m_quoteSources, exchId);

            if (source != null)
            {
                int tryCount = source.TryCount;
                int tryWaitTime = source.TryWaitTime;
                string daily = source.Daily;
                string dailyHosts = source.DailyHosts;

                DJUrlInfo urlInfo = FenroDex.ParseRequestUrl(false, string.Empty, daily);
                string domain = urlInfo.Host;

                // The placeholder is replaced with the commodity id, so "...symbol={%COMMID%}"
                // becomes "...symbol=00700". With a proxy, the whole resulting URL is encoded
                // after the proxy prefix.
                daily = daily.Replace("{%COMMID%}", commId);
                daily = string.IsNullOrEmpty(source.Proxy) ? daily : (source.Proxy + System.Web.HttpUtility.UrlEncode(daily));
                dailyHosts = string.IsNullOrEmpty(source.Proxy) ? dailyHosts : source.ProxyHosts;

                // Sends a GET with a 5000 ms timeout. Errors are reported to ResponseError as type
                // 11, and the success callback records the responding host.
                XmlNode result = FenroDex.GetHttpResponseNode(dailyHosts, daily, "GET", null, 5000, null, null, null,
                    (request) =>
                    {
                    },
                    (request, response, e, beginTick, endTick) =>
                    {
                        int ret = DJ_OK;
                        int type = 11;
                        if (ResponseError != null)
                        {
                            ret = ResponseError(type, request, response, e, beginTick, endTick);
                        }
                        return ret;
                    },
                    (request, response, beginTick, endTick) =>
                    {
                        domain = request.Address.Host;
                    });

                if (result != null)
                {
                    // Uses the same host rewrite as GetBatchQuoteNode, so the next quote request
                    // for this exchange starts from the rebuilt URL and host list.
                    DJUrlInfo urlInfo1 = FenroDex.CreateNewUrlInfo(dailyHosts, source.Daily, domain);
                    source.Daily = urlInfo1.Url;
                    source.DailyHosts = urlInfo1.Hosts;
                    // "//Data" searches the whole response document, and only the first match is
                    // returned.
                    node = result.SelectSingleNode("//Data");
                }
            }

            return node;
        }

        /// <summary>
        /// 获取商品信息
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>Xml节点对象,不能保证节点对象内容的正确性，调用时需进行正确性验证</returns>
        public XmlNode GetQuoteNode(string xqId)
        {
            XmlNode node = null;

            // Splits the XQ id into exchange id and commodity id, as in GetCommInfoData, before
            // making the live request.
            string exchId = GetExchIdByXQId(xqId);
            string commId = GetCommIdByXQId(xqId);
            node = GetQuoteNode(exchId, commId);

            return node;
        }

        /// <summary>
        /// 获取交易数据报价并解析数据报价结果
        /// </summary>
        /// <param name="exchId">交易所Id</param>
        /// <param name="commId">商品Id</param>
        /// <param name="name">交易数据类型</param>
        /// <returns>交易数据报价</returns>
        public double GetQuotePrice(string exchId, string commId, string name)
        {
            double price = 0;
            // The cached record supplies DP, and the quote node comes from a live request made on
            // every call. If either is missing the result is 0, which cannot be told apart from a
            // real zero price.
            DJCommInfo commInfo = GetCommInfoData(exchId, commId);
            XmlNode node = GetQuoteNode(exchId, commId);
            if (commInfo != null && node != null)
            {
                int dp = commInfo.DP;
                double result = FenroDex.GetDataValueDouble(node, name, "0");
                result /= Math.Pow(10, dp);
                price = result;
            }

            return price;
        }

        public double GetQuotePrice(string xqId, string name)
        {
            double price = 0;
            string exchId = GetExchIdByXQId(xqId);
            string commId = GetCommIdByXQId(xqId);
            price = GetQuotePrice(exchId, commId, name);

            return price;
        }

        /// <summary>
        /// 获取交易数据数量
        /// </summary>
        /// <param name="exchId">交易所Id</param>
        /// <param name="commId">商品Id</param>
        /// <param name="name">交易数据类型</param>
        /// <returns>交易数据数量</returns>
        public double GetQuoteVolume(string exchId, string commId, string name)
        {
            // Works like GetQuotePrice but returns the raw field without DP scaling. For example,
            // raw 5000 gives 5000 whatever the DP, and a missing record or quote gives 0.
            double price = 0;
            DJCommInfo commInfo = GetCommInfoData(exchId, commId);
            XmlNode node = GetQuoteNode(exchId, commId);
            if (commInfo != null && node != null)
            {
                int dp = commInfo.DP;
                double result = FenroDex.GetDataValueDouble(node, name, "0");
                price = result;
            }

            return price;
        }

        public double GetQuoteVolume(string xqId, string name)
        {
            double price = 0;
            string exchId = GetExchIdByXQId(xqId);
            string commId = GetCommIdByXQId(xqId);
            price = GetQuoteVolume(exchId, commId, name);

            return price;
        }

        /// <summary>
        /// 获取合约名称。
        /// </summary>
        /// <param name="exchId">交易所Id</param>
        /// <param name="commId">商品Id</param>
        /// <returns>合约名称</returns>
        public string GetCommName(string exchId, string commId)
        {
            // Returns an empty string when no cached record exists. No network request is made.
            string name = string.Empty;
            DJCommInfo commInfo = GetCommInfoData(exchId, commId);
            name = (commInfo != null) ? commInfo.Name : name;
            return name;
        }

        /// <summary>
        /// 获取合约名称。
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>合约名称</returns>
        public string GetCommName(string xqId)
        {
            string exchId = GetExchIdByXQId(xqId);
            string commId = GetCommIdByXQId(xqId);
            return GetCommName(exchId, commId);
        }

        /// <summary>
        /// 获取合约的手数。
        /// </summary>
        /// <param name="exchId">交易所Id</param>
        /// <param name="commId">商品Id</param>
        /// <returns>合约的手数</returns>
        public int GetLotSize(string exchId, string commId)
        {
            // Returns 0 when no cached record exists. LotSize comes from the Item's LT attribute.
            int lotSize = 0;
            DJCommInfo commInfo = GetCommInfoData(exchId, commId);
            lotSize = (commInfo != null) ? commInfo.LotSize : lotSize;
            return lotSize;
        }

        /// <summary>
        /// 获取合约的手数。
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>合约的手数</returns>
        public int GetLotSize(string xqId)
        {
            string exchId = GetExchIdByXQId(xqId);
            string commId = GetCommIdByXQId(xqId);
            return GetLotSize(exchId, commId);
        }

        /// <summary>
        /// 获取昨收价格。
        /// </summary>
        /// <param name="exchId">交易所Id</param>
        /// <param name="commId">商品Id</param>
        /// <returns>昨收价</returns>
        public double GetPreClose(string exchId, string commId)
        {
            // The quote's SF flag selects the field: "1" reads P, and anything else, including a
            // missing flag, reads PC. For example, SF="1" with P=1050 and DP 1 gives 105.
            double price = 0;
            DJCommInfo commInfo = GetCommInfoData(exchId, commId);
            XmlNode node = GetQuoteNode(exchId, commId);
            if (commInfo != null && node != null)
            {
                int dp = commInfo.DP;
                string sf = FenroDex.GetDataValue(node, "SF", "0");
                string name = (sf == "1") ? "P" : "PC";
                double result = FenroDex.GetDataValueDouble(node, name, "0");
                result /= Math.Pow(10, dp);
                price = result;
            }

            return price;
        }

        /// <summary>
        /// 获取昨收价格。
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>昨收价</returns>
        public double GetPreClose(string xqId)
        {
            double price = 0;
            string exchId = GetExchIdByXQId(xqId);
            string commId = GetCommIdByXQId(xqId);
            price = GetPreClose(exchId, commId);

            return price;
        }

        /// <summary>
        /// 获取最新成交价。
        /// </summary>
        /// <param name="exchId">交易所Id</param>
        /// <param name="commId">商品Id</param>
        /// <returns>最新成交价</returns>
        public string GetQuoteP(string exchId, string commId)
        {
            // The scaled double is formatted with ToString, so a failed lookup yields "0".
            return GetQuotePrice(exchId, commId, "P").ToString();
        }

        /// <summary>
        /// 获取最新成交价。
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>最新成交价</returns>
        public string GetQuoteP(string xqId)
        {
            string exchId = GetExchIdByXQId(xqId);
            string commId = GetCommIdByXQId(xqId);
            return GetQuoteP(exchId, commId);
        }

        /// <summary>
        /// 获取昨收盘价。
        /// </summary>
        /// <param name="exchId">交易所Id</param>
        /// <param name="commId">商品Id</param>
        /// <returns>昨收盘价</returns>
        public string GetQuotePC(string exchId, string commId)
        {
            return GetQuotePrice(exchId, commId, "PC").ToString();
        }

        /// <summary>
        /// 获取昨收盘价。
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>昨收盘价</returns>
        public string GetQuotePC(string xqId)
        {
            string exchId = GetExchIdByXQId(xqId);
            string commId = GetCommIdByXQId(xqId);
            return GetQuotePC(exchId, commId);
        }

        /// <summary>
        /// 获取最新成交价或昨收盘价。
        /// </summary>
        /// <param name="exchId">交易所Id</param>
        /// <param name="commId">商品Id</param>
        /// <returns>最新成交价或昨收盘价</returns>
        public string GetQuotePPC(string exchId, string commId)
        {
            // Falls back to PC when P formats as "0", which also covers a failed request. Each
            // read is a separate request, so the fallback costs a second HTTP call.
            string price = string.Empty;
            price = GetQuotePrice(exchId, commId, "P").ToString();
            price = ((price == "0") ? GetQuotePrice(exchId, commId, "PC").ToString() : price);
            return price;
        }

        /// <summary>
        /// 获取最新成交价或昨收盘价。
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>最新成交价或昨收盘价</returns>
        public string GetQuotePPC(string xqId)
        {
            string exchId = GetExchIdByXQId(xqId);
            string commId = GetCommIdByXQId(xqId);
            return GetQuotePPC(exchId, commId);
        }

        /// <summary>
        /// 获取DP值。
        /// </summary>
        /// <param name="exchId">交易所Id</param>
        /// <param name="commId">商品Id</param>
        /// <returns>DP值</returns>
        public int GetDP(string exchId, string commId)
        {
            // Returns the DP from the cached record, or 0 when none exists, which also means
            // prices are used unscaled.
            int dp = 0;
            DJCommInfo commInfo = GetCommInfoData(exchId, commId);
            dp = (commInfo != null) ? commInfo.DP : dp;
            return dp;
        }

        /// <summary>
        /// 获取DP值。
        /// </summary>
        /// <param name="xqId">XQ编号</param>
        /// <returns>DP值</returns>
        public int GetDP(string xqId)
        {
            string exchId = GetExchIdByXQId(xqId);
            string commId = GetCommIdByXQId(xqId);
            return GetDP(exchId, commId);
        }

        /// <summary>
        /// 返回每日数据。
        /// </summary>
        /// <returns>每日数据</returns>
        /// <remarks>返回交易所Id为键的商品信息集合。</remarks>
        public Dictionary<string, Hashtable> GetCommInfos()
        {
            // Only exchanges configured as Daily sources that have already loaded appear. The
            // inner Hashtables are the live tables this service reads from, not copies.
            Dictionary<string, Hashtable> commInfos = new Dictionary<string, Hashtable>();
            foreach (DictionaryEntry pair in m_dailyExchIds)
            {
                string exchId = pair.Key.ToString();
                if (m_commInfos.ContainsKey(exchId))
                {
                    commInfos[exchId] = m_commInfos[exchId];
                }
            }

            return commInfos;
        }

        /// <summary>
        /// 返回最后更新的时间。
        /// </summary>
        /// <param name="exchId">交易所Id</param>
        /// <returns>最后更新的时间</returns>
        public DateTime GetLastUpdateTime(string exchId)
        {
            // Returns default(DateTime), which is DateTime.MinValue, when no source is registered
            // under exchId.
            DateTime date = new DateTime();
            DJSymbolSource source = GetSymbolSource(exchId);
            if (source != null)
            {
                date = source.LastUpdateTime;
            }

            return date;
        }
    }
}
