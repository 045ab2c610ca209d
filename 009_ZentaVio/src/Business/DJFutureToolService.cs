/*
 * Keeps in-memory lookup tables for futures and options products and contracts, filled from XML
 * feeds, and converts between trade ids, contract ids, product symbols, precisions and trading
 * hours. InitializeService registers one DJSymbolSource per configured Daily node, plus two
 * sub-sources derived from source "1", and subscribes this object to the timer service.
 * ProcessCache then parses each source's DataNode by exchId. Product data is merged in place,
 * while contract and special-history tables are rebuilt into spare tables and swapped in only when
 * a feed returns items. Lookups read these tables and fall back to parsing trade ids through
 * DJTFEFutureSymbol and DJTFEOptionsSymbol.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;





namespace ZentaVio.Business
{
    /// <summary>
    /// 期貨商品的工具服務
    /// </summary>
    public class DJFutureToolService : DJSymbolToolService
    {
        /// <summary>
        /// Default for the tryCount setting. Each config level (root node, Dailys node, Daily node)
        /// passes its resolved value down as the fallback for the next level.
        /// </summary>
        public static int TRYCOUNT = 10;
        /// <summary>
        /// Default for the tryWaitTime setting, resolved through the same root, then Dailys, then
        /// Daily fallback chain as TRYCOUNT.
        /// </summary>
        public static int TRYWAITTIME = 1000;

		/// <summary>
		/// 交易编码与契约编码的对应，key为交易编码，value为契约编码
		/// </summary>
        Hashtable m_tradeIdCommIds = new Hashtable();
		/// <summary>
		/// 交易编码与商品编码的对应，key为交易编码，value为商品编码
		/// </summary>
        Hashtable m_tradeIdXQSymbols = new Hashtable();

		/// <summary>
		/// 交易商品编码与商品编码的对应，key为交易商品编码，value为商品编码
		/// </summary>
        Hashtable m_tradeSymbolXQSymbols = new Hashtable();

		/// <summary>
		/// 商品编号互转(例如：FIMTX1转换为FIMX1)
		/// </summary>
        Hashtable m_transItems = new Hashtable();
		/// <summary>
		/// 所有的商品信息
		/// </summary>
        Hashtable m_symbolInfos = new Hashtable();

		/// <summary>
		/// 传入的商品信息
		/// </summary>
        Hashtable m_tempCommInfos = new Hashtable();
		/// <summary>
		/// 单个商品信息
		/// </summary>
        Hashtable m_commInfos = new Hashtable();
		/// <summary>
		/// 传入的商品历史价格信息
		/// </summary>
        Hashtable m_tempSpecialHistoryCommInfos = new Hashtable();
		/// <summary>
		/// 单个商品历史价格信息
		/// </summary>
        Hashtable m_specialHistoryCommInfos = new Hashtable();

        /// <summary>
        /// 传入的商品历史价格Keys信息
        /// </summary>
        Hashtable m_tempCommIdSpecialHistoryCommInfoKeys = new Hashtable();
		/// <summary>
		/// 单个商品历史价格Keys信息
		/// </summary>
        Hashtable m_commIdSpecialHistoryCommInfoKeys = new Hashtable();

		/// <summary>
		/// 传入的商品组合历史价格Keys信息
		/// </summary>
        Hashtable m_tempCombineIdSpecialHistoryCommInfoKeys = new Hashtable();
		/// <summary>
		/// 单个商品组合历史价格Keys信息
		/// </summary>
        Hashtable m_combineIdSpecialHistoryCommInfoKeys = new Hashtable();
		/// <summary> 
		/// 期货的组合合约和契约编码对应
		/// </summary>
        Dictionary<string, string> m_futureCombineNames = new Dictionary<string, string>();
		/// <summary>
		/// 根据拆解寻找对应的合约链,Key为拆解,Value为List表
		/// </summary>
        Dictionary<string, List<DJFutureCommInfo>> m_cidCommInfos = new Dictionary<string, List<DJFutureCommInfo>>();
        
		/// <summary>
		/// 根据拆解寻找对应的合约链,Key为拆解,Key_Value为某年某月的月份集合
		/// </summary>
        Dictionary<string, SortedDictionary<int, DJFutureCommInfo>> m_cidCommInfoKeyByYMSort = new Dictionary<string, SortedDictionary<int, DJFutureCommInfo>>();
		/// <summary>
		/// 根据唯一的拆解和索引编号获取合约信息,Key为拆解_索引编号
		/// </summary>
        Dictionary<string, DJFutureCommInfo> m_commInfoKeyByCidIndexYM = new Dictionary<string, DJFutureCommInfo>();
		/// <summary>
		/// 根据唯一的拆解和年月获取索引编号,Key为   拆解_YYYYMM
		/// </summary>
        Dictionary<string, int> m_indexDataKeyByCidYM = new Dictionary<string, int>();

        /// <summary>
        /// 所有商品信息
        /// </summary>
        public Hashtable SymbolInfos { get { return m_symbolInfos; } }
        /// <summary>
        /// 所有商品对应的合约连信息
        /// </summary>
        public Hashtable CommInfos { get { return m_commInfos; } }

		/// <summary>
		/// 初始化服务类
		/// </summary>
		/// <returns></returns>
        public override int InitializeService()
        {
            // Both the early exit and this initial value are DJValues.INITIALIZE; on a normal run
            // the result comes from base.InitializeService at the end.
            int iResult = DJValues.INITIALIZE;

            // Guards against a second initialization registering the sources and timer listeners
            // twice. This early return also skips base.InitializeService.
            if (IsInit == DJValues.INITIALIZE)
            {
                iResult = DJValues.INITIALIZE;
                return iResult;
            }
            // Writes the call stack of the initializing caller to the total log.
            FenroDex.Log("DJFutureToolService Init By \r\n" + FenroDex.GetStackTrace(), (int)DJLogFlag.TotalLog, null);

            // Fills m_transItems, which GetXQSymbol reads for every symbol conversion, including
            // the combination builders further down.
            CreateTransItems();
            DJTimerService timerService = DJSingleton<DJTimerService>.Instance();

            XmlNode configNode = Config.ConfNode;

            // Set before base.InitializeService runs at the end of this method.
            CheckTimeId = "DJFutureToolCheck";

            //=================================================
            // 默认设置节点参数
            //=================================================
            XmlNodeList nodeList;
            // First tier of defaults, read from the root config node. Every later GetDataValue
            // call passes the previous tier's value as its fallback.
            string Proxy = FenroDex.GetDataValue(configNode, "proxy");
            string ProxyHosts = FenroDex.GetDataValue(configNode, "proxyHosts");
            int tryCount = FenroDex.GetDataValueInt(configNode, "tryCount", TRYCOUNT.ToString());
            int tryWaitTime = FenroDex.GetDataValueInt(configNode, "tryWaitTime", TRYWAITTIME.ToString());
            // The check, log and fileCache flags default to "1" and requestAddCert to "0" when no
            // level sets them.
            int check = FenroDex.GetDataValueInt(configNode, "check", "1");
            int log = FenroDex.GetDataValueInt(configNode, "log", "1");
            int fileCache = FenroDex.GetDataValueInt(configNode, "fileCache", "1");
            int requestAddCert = FenroDex.GetDataValueInt(configNode, "requestAddCert", "0");
            
            //=================================================

            configNode = Config.ConfNode.SelectSingleNode("//Dailys");
            // Second tier: the //Dailys node overrides the root values. An attribute it lacks
            // keeps the root value; for example, root tryCount 5 with no tryCount on Dailys stays
            // 5.
            Proxy = FenroDex.GetDataValue(configNode, "proxy", Proxy);
            ProxyHosts = FenroDex.GetDataValue(configNode, "proxyHosts", ProxyHosts);

            tryCount = FenroDex.GetDataValueInt(configNode, "tryCount", tryCount.ToString());
            tryWaitTime = FenroDex.GetDataValueInt(configNode, "tryWaitTime", tryWaitTime.ToString());
            check = FenroDex.GetDataValueInt(configNode, "check", check.ToString());

            log = FenroDex.GetDataValueInt(configNode, "log", log.ToString());

            fileCache = FenroDex.GetDataValueInt(configNode, "fileCache", fileCache.ToString());
            requestAddCert = FenroDex.GetDataValueInt(configNode, "requestAddCert", requestAddCert.ToString());
            // Each Daily element under Dailys becomes one symbol source.
            nodeList = Config.ConfNode.SelectNodes("//Dailys/Daily");

            for (int iIndex = 0; iIndex < nodeList.Count; iIndex++)
            {
                // configNode is reused for the Daily node, so the attribute writes below change
                // that element in the loaded config document itself.
                configNode = nodeList[iIndex];

                string exchId = FenroDex.GetDataValue(configNode, "exchId");
                string timer_id = FenroDex.GetDataValue(configNode, "timer_id");
                // Third tier: each Daily attribute falls back to the merged Dailys/root value
                // computed above.
                string proxy = FenroDex.GetDataValue(configNode, "proxy", Proxy);
                string proxyHosts = FenroDex.GetDataValue(configNode, "proxyHosts", ProxyHosts);
                int iTryCount = FenroDex.GetDataValueInt(configNode, "tryCount", tryCount.ToString());
                int iTryWaitTime = FenroDex.GetDataValueInt(configNode, "tryWaitTime", tryWaitTime.ToString());
                int iCheck = FenroDex.GetDataValueInt(configNode, "check", check.ToString());
                int iLog = FenroDex.GetDataValueInt(configNode, "log", log.ToString());
                int iFileCache = FenroDex.GetDataValueInt(configNode, "fileCache", fileCache.ToString());
                int iRequestAddCert = FenroDex.GetDataValueInt(configNode, "requestAddCert", requestAddCert.ToString());
                //=================================================
                // 设置节点参数
                //=================================================
                FenroDex.SetAttribute(configNode, "id", "0");
                // The resolved values are written back onto the Daily node so DJSymbolSource.Init
                // and the timer service read one complete set of attributes from it. The id
                // attribute is forced to "0" just above.
                FenroDex.SetAttribute(configNode, "proxy", proxy);
                FenroDex.SetAttribute(configNode, "proxyHosts", proxyHosts);
                FenroDex.SetAttribute(configNode, "tryCount", iTryCount.ToString());
                FenroDex.SetAttribute(configNode, "tryWaitTime", iTryWaitTime.ToString());
                FenroDex.SetAttribute(configNode, "check", iCheck.ToString());
                FenroDex.SetAttribute(configNode, "log", iLog.ToString());
                FenroDex.SetAttribute(configNode, "fileCache", iFileCache.ToString());
                FenroDex.SetAttribute(configNode, "requestAddCert", iRequestAddCert.ToString());

                //=================================================

                DJSymbolSource symbolSource = new DJSymbolSource();
                // LogName is set before Init so the source is initialised with it in place.
                symbolSource.LogName = "future";
                symbolSource.Init(configNode);
                // Sources are keyed by exchId, and ProcessCache looks them up by the same id. Only
                // the ids "0", "1", "1_1", "1_2" and "2" are parsed.
                Sources.Add(exchId, symbolSource);
                // Subscribes this service to timer events configured by this Daily node.
                timerService.AddTimeListen(configNode, (IDJObserver)this);
            }

            //===================================
            //根据1号消息源得到其他的
            DJSymbolSource source0 = GetSymbolSource("1");
            if (source0 != null)
            {
                // These request paths replace only the path and query of source "1"'s Daily URL;
                // everything else in the URL comes from that source.
                string uriPath1 = "/jds/31/TW/gettradeinfo.jdxml?a=3";
                string uriPath2 = "/jds/4/TW/getSpecialOptionHisID.jdxml?lang=TW";
                // The suffixes produce exchIds "1_1" and "1_2", which ProcessCache routes to
                // ProcessCommInfo1_1 and ProcessCommInfo1_2.
                SetCommInfoSubSource(source0, "_1", uriPath1);
                SetCommInfoSubSource(source0, "_2", uriPath2);
            }
            //===================================

            return base.InitializeService();
        }
		/// <summary>
		/// 商品编号互转(例如：FIMTX1转换为FIMX1)
		/// </summary>
        private void CreateTransItems()
        {
            // The built-in mappings are written first, so a configured TransItem with the same
            // orgID replaces them.
            m_transItems["FIMTX1"] = "FIMX1";
            m_transItems["FIMTX2"] = "FIMX2";
            m_transItems["FIMTX3"] = "FIMX3";
            m_transItems["FIMTX4"] = "FIMX4";
            m_transItems["FIMTX5"] = "FIMX5";
            m_transItems["FIT5"] = "FITV";
            // Config entries add or override mappings. If two TransItems share an orgID, the later
            // one in document order wins.
            XmlNodeList list = Config.ConfNode.SelectNodes("//TransItems/TransItem");
            if (list != null && list.Count > 0)
            {
                foreach (XmlNode node in list)
                {
                    string orgID = FenroDex.GetDataValue(node, "orgID");
                    string value = FenroDex.GetDataValue(node, "value");

                    m_transItems[orgID] = value;
                }
            }
        }
        /// <summary>
        /// 设置Sources下的子消息源
        /// </summary>
        /// <param name="orgSource"></param>
        /// <param name="subId"></param>
        /// <param name="uriPath"></param>
        private void SetCommInfoSubSource(DJSymbolSource orgSource, string subId, string uriPath)
        {
            // Each new id is the original id plus the suffix; for example, exchId "1" with "_1"
            // becomes "1_1". The timer id and timer token follow the same pattern.
            string exchId = string.Format("{0}{1}", orgSource.ExchId, subId);
            string timer_id = string.Format("{0}{1}", orgSource.TimerId, subId);
            string timer_token = string.Format("{0}{1}", orgSource.TimerToken, subId);

            // The URL is rebuilt from the original source's Daily value, with only PathAndQuery
            // swapped for the given path.
            DJUrlInfo urlInfo = FenroDex.ParseRequestUrl(false, string.Empty, orgSource.Daily);
            urlInfo.PathAndQuery = uriPath;

            string url = urlInfo.CreateUrl();
            // A deep clone is edited so the attribute changes below leave the original source's
            // config node untouched.
            XmlNode configNode = orgSource.ConfigNode.CloneNode(true);
            FenroDex.SetAttribute(configNode, "id", "0");
            FenroDex.SetAttribute(configNode, "exchId", exchId);
            FenroDex.SetAttribute(configNode, "timer_id", timer_id);
            FenroDex.SetAttribute(configNode, "timer_token", timer_token);
            FenroDex.SetAttribute(configNode, "url", url);

            // Inherits the parent's LogName, so the sub-source logs under the same name as source
            // "1".
            DJSymbolSource symbolSource = new DJSymbolSource();
            symbolSource.LogName = orgSource.LogName;
            symbolSource.Init(configNode);
            // Registered in the same Sources collection as the configured sources, so ProcessCache
            // finds it by the suffixed exchId.
            Sources.Add(exchId, symbolSource);

            DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
            // Each sub-source gets its own timer listener from the cloned node, with its own timer
            // id and token.
            timerService.AddTimeListen(configNode, (IDJObserver)this);
        }

		/// <summary>
		/// 得到信息
		/// </summary>
		/// <param name="mesg"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public override int GetCommInfo(StringBuilder mesg, int type)
        {
            // Writes a DJFutureToolService element that holds this service's monitor attributes,
            // then nests each source's own info inside it.
            mesg.AppendFormat("<DJFutureToolService ");
            GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            Sources.GetCommInfo(mesg, type);
            mesg.AppendFormat("</DJFutureToolService>");

            // Always reports DJValues.INITIALIZE, whatever the sources wrote.
            return DJValues.INITIALIZE;
        }
        /// <summary>
		/// 處理消息源中的緩存，讀取檔案
		/// </summary>
		/// <returns></returns>
		public override int ProcessCache(string exchId)
        {
            // -1 means the exchId is not registered or is not one of the handled ids. Otherwise
            // the parser's result is returned: the item count, or 0 for an empty feed.
            int result = -1;
            DJSymbolSource symbolSource = GetSymbolSource(exchId);
            if (symbolSource != null)
            {
                // Sources "0" and "2" both merge into m_symbolInfos, "1" rebuilds the contract
                // tables, "1_1" adds contract precisions, and "1_2" rebuilds the special price
                // history.
                switch (exchId)
                {
                    case "0":
                        result = ProcessSymbolInfo18(symbolSource);
                        break;
                    case "1"://價格信息
                        result = ProcessCommInfo(symbolSource);
                        break;
                    case "1_1"://合約信息
                        result = ProcessCommInfo1_1(symbolSource);
                        break;
                    case "1_2"://特殊歷史價格信息
                        result = ProcessCommInfo1_2(symbolSource);
                        break;
                    case "2":
                        result = ProcessSymbolInfo12(symbolSource);
                        break;
                }
            }
            return result;
        }
		/// <summary>
		/// 處理消息源0的緩存，讀取檔案
		/// </summary>
		/// <returns></returns>
        private int ProcessSymbolInfo18(DJSymbolSource source)
        {
            int iResult = 0;
            string exchId = source.ExchId;
            XmlNode nodeData = source.DataNode;
            // //Item selects every Item element anywhere in the document, not just the children of
            // the data node.
            XmlNodeList nodes = nodeData.SelectNodes("//Item");

            for (int iIndex = 0; iIndex < nodes.Count; iIndex++)
            {
                nodeData = nodes[iIndex];
                string V1 = FenroDex.GetDataValue(nodeData, "V1");
                // An entry is created the first time its V1 is seen and reused afterwards. Fields
                // set by source "2" on the same V1 therefore survive this update.
                if (!m_symbolInfos.ContainsKey(V1))
                {
                    m_symbolInfos[V1] = new DJFutureSymbolInfo();
                }

                DJFutureSymbolInfo symbolInfo = m_symbolInfos[V1] as DJFutureSymbolInfo;
                symbolInfo.Name = FenroDex.GetDataValue(nodeData, "V4");
                symbolInfo.XQSymbol = V1;
                symbolInfo.Type = FenroDex.GetDataValue(nodeData, "V3");
                symbolInfo.TradeSymbol = FenroDex.GetDataValue(nodeData, "V2");
                // Precision and Unit default to 1 when their attributes are missing.
                symbolInfo.Precision = FenroDex.GetDataValueInt(nodeData, "V9", "1");
                symbolInfo.Unit = FenroDex.GetDataValueInt(nodeData, "V13", "1");
                symbolInfo.FutureSymbol = FenroDex.GetDataValue(nodeData, "V15");
                symbolInfo.TickType = FenroDex.GetDataValue(nodeData, "V11");

                symbolInfo.Kind = FenroDex.GetDataValue(nodeData, "V8");

                symbolInfo.FlowGroup = FenroDex.GetDataValue(nodeData, "V25");
                symbolInfo.V26 = FenroDex.GetDataValue(nodeData, "V26");
                symbolInfo.V21 = FenroDex.GetDataValue(nodeData, "V21");

                string mTItems = FenroDex.GetDataValue(nodeData, "V20");

                // CreateMatchTime looks this symbol up in m_symbolInfos. The entry is already
                // stored there with this row's FlowGroup and V26, so the session layout follows
                // the current row.
                symbolInfo.MatchTimes = CreateMatchTime(symbolInfo.XQSymbol, mTItems);

                string tTItems = FenroDex.GetDataValue(nodeData, "V20");

                // Trade times come from the same V20 value as the match times. They differ only in
                // the start-time shift applied by CreateTradeTime.
                symbolInfo.TradeTimes = CreateTradeTime(symbolInfo.XQSymbol, tTItems);

                symbolInfo.Cust = FenroDex.GetDataValueInt(nodeData, "V27", "0");

                // When several products share a TradeSymbol, the shortest XQSymbol is kept and a
                // tie keeps the first one seen; for example, "ABC" replaces "ABCN" but not the
                // reverse. The map is never cleared, so entries from earlier runs persist.
                if (m_tradeSymbolXQSymbols.ContainsKey(symbolInfo.TradeSymbol))
                {
                    string oldXQSymbol = m_tradeSymbolXQSymbols[symbolInfo.TradeSymbol].ToString();
                    string newXQSymbol = symbolInfo.XQSymbol;

                    if (oldXQSymbol.Length > newXQSymbol.Length)
                    {
                        m_tradeSymbolXQSymbols[symbolInfo.TradeSymbol] = symbolInfo.XQSymbol;
                    }
                }
                else
                {
                    m_tradeSymbolXQSymbols[symbolInfo.TradeSymbol] = symbolInfo.XQSymbol;
                }

                
            }

            // Returns 0 for an empty feed. m_symbolInfos is never cleared here, so products from
            // earlier runs stay listed.
            if (nodes.Count > 0)
            {
                iResult = nodes.Count;
            }

            return iResult;
        }

		/// <summary>
		/// 處理消息源1的緩存，讀取檔案
		/// </summary>
		/// <returns></returns>
        private int ProcessCommInfo(DJSymbolSource source)
        {
            int iResult = 0;

            // Contract chains per CID are built fresh on each run and published as a whole after
            // the loop.
            Dictionary<string, List<DJFutureCommInfo>> cidCommInfos = new Dictionary<string, List<DJFutureCommInfo>>();
            List<DJFutureCommInfo> commInfos = new List<DJFutureCommInfo>();

            // Double buffering: the published table is remembered and the spare table is cleared
            // and filled. After the loop the two swap places, so the old table becomes the next
            // run's spare.
            Hashtable orgCommInfos = m_commInfos;
            m_tempCommInfos.Clear();

            Dictionary<string, string> futureCombineNames = new Dictionary<string, string>();

            string exchId = source.ExchId;
            XmlNode nodeData = source.DataNode;
            XmlNodeList nodes = nodeData.SelectNodes("//Item");

            for (int iIndex = 0; iIndex < nodes.Count; iIndex++)
            {
                nodeData = nodes[iIndex];
                // The Relation element with Type 3 supplies TargetXQId through its List attribute.
                XmlNode relationNode = nodeData.SelectSingleNode("Relation[@Type='3']");
                
                DJFutureCommInfo commInfo = new DJFutureCommInfo();
                commInfo.CommId = FenroDex.GetDataValue(nodeData, "ID");
                commInfo.TradeID = FenroDex.GetDataValue(nodeData, "Exch");
                commInfo.XQSymble = FenroDex.GetDataValue(nodeData, "CID");
                commInfo.TargetXQId = FenroDex.GetDataValue(relationNode, "List");
                // Datas keeps every value of the Item node. The T22 and T2 entries are added to it
                // below, and later lookups read from it.
                commInfo.Datas = FenroDex.CreateHashTableFormNode(nodeData);

                string mTItems = FenroDex.GetDataValue(nodeData, "TradeTime");

                // The session layout depends on the symbol info for this CID. If source "0" has
                // not been processed yet, the lookup returns null and only a session 0 is built
                // from the first segment.
                commInfo.MatchTimes = CreateMatchTime(commInfo.XQSymble, mTItems);

                string tTItems = FenroDex.GetDataValue(nodeData, "TradeTime");

                commInfo.TradeTimes = CreateTradeTime(commInfo.XQSymble, tTItems);


                // Keyed by ID in the spare table. A later Item with the same ID replaces this one
                // in the table, but both may still sit in the CID chain.
                m_tempCommInfos[commInfo.CommId] = commInfo;

                // The Ext element with Type 22 supplies the two values joined into the combination
                // name further down.
                XmlNode Tag22Node = nodeData.SelectSingleNode("Ext[@Type='22']");
                string T22_V1 = FenroDex.GetDataValue(Tag22Node, "V1");
                string T22_V2 = FenroDex.GetDataValue(Tag22Node, "V2");
                commInfo.Datas["T22_V1"] = T22_V1;
                commInfo.Datas["T22_V2"] = T22_V2;

                // The Ext element with Type 2 supplies the two values that SetCidCommInfoYM and
                // GetNextCommInfoByTradeId join into a numeric sort key; for example, "2024" and
                // "03" give 202403.
                XmlNode Tag2Node = nodeData.SelectSingleNode("Ext[@Type='2']");
                string T2_V1 = FenroDex.GetDataValue(Tag2Node, "V1");
                string T2_V2 = FenroDex.GetDataValue(Tag2Node, "V2");
                commInfo.Datas["T2_V1"] = T2_V1;
                commInfo.Datas["T2_V2"] = T2_V2;

                // Only items with both T2 values join a CID chain. Others remain reachable by ID
                // but are skipped by GetNextCommInfoByTradeId.
                if (!string.IsNullOrEmpty(T2_V1) && !string.IsNullOrEmpty(T2_V2))
                {
                    if (cidCommInfos.ContainsKey(commInfo.XQSymble))
                    {
                        // The list is fetched or created, appended to, and written back, so each
                        // CID ends up with its items in feed order.
                        commInfos = cidCommInfos[commInfo.XQSymble];
                    }
                    else
                    {
                        commInfos = new List<DJFutureCommInfo>();
                    }
                    commInfos.Add(commInfo);

                    cidCommInfos[commInfo.XQSymble] = commInfos;
                }

                string cust = FenroDex.GetDataValue(nodeData, "Cust");
                // EndDate is read only for items whose Cust attribute is exactly "1"; for other
                // items it is left unset.
                if (cust == "1")
                {
                    commInfo.EndDate = FenroDex.GetDataValue(nodeData, "EndDate");
                }

                // IDs containing '*' are kept out of the combination map. Other IDs are keyed by
                // "T22_V1_T22_V2"; for example, values "A" and "B" map "A_B" to this ID. A later
                // item with the same key overwrites an earlier one.
                if (!commInfo.CommId.Contains("*"))
                {
                    string combineName = string.Format("{0}_{1}", T22_V1, T22_V2);
                    futureCombineNames[combineName] = commInfo.CommId;
                }

                // Unlike the swapped tables, the trade-id maps are updated in place and keep
                // entries across runs. For each trade id the shorter CID is kept, and a tie keeps
                // the first one.
                if (m_tradeIdXQSymbols.ContainsKey(commInfo.TradeID))
                {
                    string oldXQSymbol = m_tradeIdXQSymbols[commInfo.TradeID].ToString();
                    string newXQSymbol = commInfo.XQSymble;

                    if (oldXQSymbol.Length > newXQSymbol.Length)
                    {
                        m_tradeIdXQSymbols[commInfo.TradeID] = commInfo.XQSymble;
                    }
                }
                else
                {
                    m_tradeIdXQSymbols[commInfo.TradeID] = commInfo.XQSymble;
                }


                // Same shortest-wins rule for contract IDs: if "ABC03" and "ABC03X" share a trade
                // id, "ABC03" is kept whichever arrives first.
                if (m_tradeIdCommIds.ContainsKey(commInfo.TradeID))
                {
                    string oldCommId = m_tradeIdCommIds[commInfo.TradeID].ToString();
                    string newCommId = commInfo.CommId;

                    if (oldCommId.Length > newCommId.Length)
                    {
                        m_tradeIdCommIds[commInfo.TradeID] = commInfo.CommId;
                    }
                }
                else
                {
                    m_tradeIdCommIds[commInfo.TradeID] = commInfo.CommId;
                }

            }

            // An empty feed leaves every published table untouched, including the combination
            // names and the CID chains.
            if (nodes.Count > 0)
            {
                // The new combination names replace the old map completely; none are carried over.
                m_futureCombineNames = futureCombineNames;

                // The swap: readers switch to the freshly filled table, and the old one becomes
                // the spare that the next run clears.
                m_commInfos = m_tempCommInfos;
                m_tempCommInfos = orgCommInfos;

                // The chains are published before SetCidCommInfoYM runs, because it reads
                // m_cidCommInfos to rebuild the year/month indexes.
                m_cidCommInfos = cidCommInfos;
				//重新Set動態存儲
                SetCidCommInfoYM();

                iResult = nodes.Count;
            }

            return iResult;
        }
		/// <summary>
		/// 處理消息源1_1的緩存，讀取檔案
		/// </summary>
		/// <returns></returns>
        private int ProcessCommInfo1_1(DJSymbolSource source)
        {
            int iResult = 0;

            // Contract precisions are applied directly to the published m_commInfos rather than
            // through a swap.
            Hashtable orgCommInfos = m_commInfos;
            m_tempCommInfos.Clear();

            string exchId = source.ExchId;
            XmlNode nodeData = source.DataNode;
            XmlNodeList nodes = nodeData.SelectNodes("//Item");

            for (int iIndex = 0; iIndex < nodes.Count; iIndex++)
            {
                nodeData = nodes[iIndex];
                string ID = FenroDex.GetDataValue(nodeData, "ID");
                string tradeId = FenroDex.GetDataValue(nodeData, "V7");
                // A missing V28 gives 0. GetPrecisionByTradeId treats 0 as unset and falls back to
                // the product precision.
                int precision = FenroDex.GetDataValueInt(nodeData, "V28", "0");
                // Existing contracts only get their Precision updated. The next ProcessCommInfo
                // run builds new objects from scratch, so precisions and minimal entries set here
                // are lost if "1" runs after "1_1".
                DJFutureCommInfo commInfo = m_commInfos[ID] as DJFutureCommInfo;
                // An unknown ID gets a minimal entry holding only ID, trade id and precision; it
                // has no trading times and no Datas.
                if (commInfo == null)
                {
                    commInfo = new DJFutureCommInfo();
                    commInfo.CommId = ID;
                    commInfo.TradeID = tradeId;
                    commInfo.Precision = precision;
                    m_commInfos[ID] = commInfo;
                }
                else
                {
                    commInfo.Precision = precision;
                }

                // Adds a trade-id mapping only when none exists yet, so mappings already set by
                // ProcessCommInfo keep priority.
                if (!m_tradeIdCommIds.ContainsKey(tradeId))
                {
                    m_tradeIdCommIds[tradeId] = ID;
                }
            }

            if (nodes.Count > 0)
            {
                iResult = nodes.Count;
            }

            return iResult;
        }
		/// <summary>
		/// 處理消息源1_2的緩存，讀取檔案
		/// </summary>
		/// <returns></returns>
        private int ProcessCommInfo1_2(DJSymbolSource source)
        {
            int iResult = 0;

            // Three tables are double-buffered together: the records keyed by "ID_StartDate", and
            // two indexes listing those keys per contract ID and per combine id.
            Hashtable orgSpecialHistoryCommInfos = m_specialHistoryCommInfos;
            m_tempSpecialHistoryCommInfos.Clear();

            Hashtable orgCommIdSpecialHistoryCommInfoKeys = m_commIdSpecialHistoryCommInfoKeys;
            m_tempCommIdSpecialHistoryCommInfoKeys.Clear();

            Hashtable orgCombineIdSpecialHistoryCommInfoKeys = m_combineIdSpecialHistoryCommInfoKeys;
            m_tempCombineIdSpecialHistoryCommInfoKeys.Clear();

            string exchId = source.ExchId;
            XmlNode nodeData = source.DataNode;

            // These lists record the ids first seen in this run, so the sort pass after the loop
            // visits each index list exactly once.
            List<string> commIds = new List<string>();
            List<string> combineIds = new List<string>();
            XmlNodeList nodes = nodeData.SelectNodes("//Item");
            
            for (int iIndex = 0; iIndex < nodes.Count; iIndex++)
            {
                nodeData = nodes[iIndex];

                string ID = FenroDex.GetDataValue(nodeData, "ID");
                string StartDate = FenroDex.GetDataValue(nodeData, "StartDate");
                int PriceBase = FenroDex.GetDataValueInt(nodeData, "PriceBase", "0");
                string TradeID = FenroDex.GetDataValue(nodeData, "TradeID");
                string ContractID= FenroDex.GetDataValue(nodeData, "ContractID");
                string Year = FenroDex.GetDataValue(nodeData, "Year");
                string Month = FenroDex.GetDataValue(nodeData, "Month");
                int SPrice = FenroDex.GetDataValueInt(nodeData, "SPrice", "0");
                string CP = FenroDex.GetDataValue(nodeData, "CP");

                // For example, ID "X" with StartDate "20240101" gives "X_20240101". A repeated key
                // replaces the record but is listed only once in each index.
                string key=string.Format("{0}_{1}",ID,StartDate);

                #region 處理原始信息
                DJFutureSpecialHistoryCommInfo historyCommInfo = new DJFutureSpecialHistoryCommInfo();
                historyCommInfo.CommId = ID;
                historyCommInfo.StartDate = StartDate;
                // PriceBase is stored as Precision. The date-aware precision lookups read it from
                // here.
                historyCommInfo.Precision = PriceBase;
                historyCommInfo.TradeID = TradeID;
                historyCommInfo.ContractID = ContractID;
                historyCommInfo.Year = Year;
                historyCommInfo.Month = Month;
                historyCommInfo.SPrice = SPrice;
                historyCommInfo.Capu = CP;

                m_tempSpecialHistoryCommInfos[key] = historyCommInfo;

                #region commIdSpecialHistoryCommInfoKeys
                //commIdSpecialHistoryCommInfoKeys綁定
                System.Collections.Generic.List<string> keys1 = null;
                // While loading, the index values are List<string>; the sort pass turns them into
                // position-keyed Hashtables before they are published.
                if (!m_tempCommIdSpecialHistoryCommInfoKeys.Contains(ID))
                {
                    keys1 = new System.Collections.Generic.List<string>();
                    commIds.Add(ID);
                }
                else
                {
                    keys1 = m_tempCommIdSpecialHistoryCommInfoKeys[ID] as System.Collections.Generic.List<string>;
                }

                if (!keys1.Contains(key))
                {
                    keys1.Add(key);
                    m_tempCommIdSpecialHistoryCommInfoKeys[ID] = keys1;
                }
                #endregion
                #region combineIdSpecialHistoryCommInfoKeys
                //combineIdSpecialHistoryCommInfoKeys綁定
                if (Month.Length == 1)
                {
                    Month = string.Format("0{0}", Month);
                }
                string yearMonth = string.Format("{0}{1}", Year, Month);
                string combineId = string.Format("{0}_{1}_{2}_{3}", ContractID, yearMonth, SPrice, CP);
                System.Collections.Generic.List<string> keys2 = null;
                if (!m_tempCombineIdSpecialHistoryCommInfoKeys.Contains(combineId))
                {
                    keys2 = new System.Collections.Generic.List<string>();
                    combineIds.Add(combineId);
                }
                else
                {
                    keys2 = m_tempCombineIdSpecialHistoryCommInfoKeys[combineId] as System.Collections.Generic.List<string>;
                }

                if (!keys2.Contains(key))
                {
                    keys2.Add(key);
                    m_tempCombineIdSpecialHistoryCommInfoKeys[combineId] = keys2;
                }
                #endregion                

                // Only fills gaps in the trade-id map; existing mappings are left alone.
                if (!m_tradeIdCommIds.ContainsKey(TradeID))
                {
                    m_tradeIdCommIds[TradeID] = ID;
                }

                #endregion

               
            }

            if (nodes.Count > 0)
            {
                #region 針對commInfoKeyByCidYM排序
                // The lists are sorted with the default string comparer. Within one contract ID
                // the keys differ only in StartDate, so YYYYMMDD dates end up oldest first.
                for(int i=0;i<commIds.Count;i++)
                {
                    string commId = commIds[i];
                    System.Collections.Generic.List<string> keys = m_tempCommIdSpecialHistoryCommInfoKeys[commId] as System.Collections.Generic.List<string>;
                    //sort
                    keys.Sort();
                    // Converted to a Hashtable keyed 0..n-1 so GetClosestSpecialHistoryCommInfo
                    // can walk the keys by position, for example {0:"X_20200101", 1:"X_20210101"}.
                    System.Collections.Hashtable item = new System.Collections.Hashtable();
                    for (int j = 0; j < keys.Count; j++)
                    {
                        string key = keys[j];
                        item[j] = key;
                    }
                    m_tempCommIdSpecialHistoryCommInfoKeys[commId] = item;
                }
                // A combine-id list can hold keys of several IDs, so after sorting they are
                // ordered by ID first and StartDate second.
                for (int i = 0; i < combineIds.Count; i++)
                {
                    string combineId = combineIds[i];
                    System.Collections.Generic.List<string> keys = m_tempCombineIdSpecialHistoryCommInfoKeys[combineId] as System.Collections.Generic.List<string>;
                    //sort
                    keys.Sort();

                    System.Collections.Hashtable item = new System.Collections.Hashtable();
                    for (int j = 0; j < keys.Count; j++)
                    {
                        string key = keys[j];
                        item[j] = key;
                    }
                    m_tempCombineIdSpecialHistoryCommInfoKeys[combineId] = item;
                }
                #endregion

                #region 切換
                // Each published table swaps with its spare only after all index lists are
                // converted, so readers never see List values in the indexes.
                m_specialHistoryCommInfos = m_tempSpecialHistoryCommInfos;
                m_tempSpecialHistoryCommInfos = orgSpecialHistoryCommInfos;

                m_commIdSpecialHistoryCommInfoKeys = m_tempCommIdSpecialHistoryCommInfoKeys;
                m_tempCommIdSpecialHistoryCommInfoKeys = orgCommIdSpecialHistoryCommInfoKeys;

                m_combineIdSpecialHistoryCommInfoKeys = m_tempCombineIdSpecialHistoryCommInfoKeys;
                m_tempCombineIdSpecialHistoryCommInfoKeys = orgCombineIdSpecialHistoryCommInfoKeys;
                #endregion
                // Count of Item nodes read, including duplicates that replaced earlier records.
                iResult = nodes.Count;
            }

            return iResult;
        }
		/// <summary>
		/// 處理消息源2的緩存，讀取檔案
		/// </summary>
		/// <returns></returns>
        private int ProcessSymbolInfo12(DJSymbolSource source)
        {
            int iResult = 0;
            string exchId = source.ExchId;
            XmlNode nodeData = source.DataNode;
            XmlNodeList nodes = nodeData.SelectNodes("//Item");

            for (int iIndex = 0; iIndex < nodes.Count; iIndex++)
            {
                nodeData = nodes[iIndex];
                // Shares m_symbolInfos with source "0". An entry created here holds only these
                // fields until source "0" fills in name, trade symbol and times.
                string V1 = FenroDex.GetDataValue(nodeData, "V1");
                if (!m_symbolInfos.ContainsKey(V1))
                {
                    m_symbolInfos[V1] = new DJFutureSymbolInfo();
                }

                DJFutureSymbolInfo symbolInfo = m_symbolInfos[V1] as DJFutureSymbolInfo;
                symbolInfo.XQSymbol = V1;
                symbolInfo.Currency = FenroDex.GetDataValue(nodeData, "V4");
                // Numeric fields default to 0 when their attributes are missing.
                symbolInfo.ContractValue = FenroDex.GetDataValueDouble(nodeData, "V3", "0");
                symbolInfo.ValueA = FenroDex.GetDataValueDouble(nodeData, "V6", "0");
                symbolInfo.ValueB = FenroDex.GetDataValueDouble(nodeData, "V7", "0");
                symbolInfo.ValueC = FenroDex.GetDataValueDouble(nodeData, "V14", "0");
                symbolInfo.InitialMargin = FenroDex.GetDataValueDouble(nodeData, "V6", "0");
                symbolInfo.DayTradeMargin = FenroDex.GetDataValueDouble(nodeData, "V8", "0");
                symbolInfo.SettleMargin = FenroDex.GetDataValueDouble(nodeData, "V9", "0");
                symbolInfo.OptionType = FenroDex.GetDataValue(nodeData, "V10");
                symbolInfo.FutureType = FenroDex.GetDataValue(nodeData, "V11");
                symbolInfo.RiskRate = FenroDex.GetDataValueDouble(nodeData, "V12", "0");
                symbolInfo.MaxValue = FenroDex.GetDataValueInt(nodeData, "V13", "0");
                // Datas is replaced with this row's values on every run.
                symbolInfo.Datas = FenroDex.CreateHashTableFormNode(nodeData);
            }

            if (nodes.Count > 0)
            {
                iResult = nodes.Count;
            }

            return iResult;
        }

        private string GetOffsetTime(string time, int second)
        {
            // Shifts the time by the given offset through DJDateInfo, then formats the result as
            // client time.
            time = DJDateInfo.GetOffsetTimeInfo(time, second);
            return DJDateInfo.GetTimeInfo(time, (int)TimeFormatType.ClientTime);
        }

        private string GetTradeStartTime(string startTime)
        {
            // Starts "150000" and "172500" get an offset of -600 and every other start gets -900,
            // before the result is formatted as client time.
            if (startTime == "150000" || startTime == "172500")
            {
                startTime = DJDateInfo.GetOffsetTimeInfo(startTime, -600);
            }
            else
            {
                startTime = DJDateInfo.GetOffsetTimeInfo(startTime, -900);
            }
            return DJDateInfo.GetTimeInfo(startTime, (int)TimeFormatType.ClientTime);
        }

        /// <summary>
        /// Splits a ';'-separated list into six-character windows. Characters 0-3 plus "00" give
        /// the start and characters 4-7 plus "00" the end; for example, "08451345" becomes "084500"
        /// and "134500". Starts go through GetTradeStartTime. Keys are session numbers.
        /// </summary>
        private Dictionary<int, string[]> CreateTradeTime(string xqSymbol, string value)
        {
            Dictionary<int, string[]> result = new Dictionary<int, string[]>();

            // With no symbol info, both flags are false, so the default branch builds a single
            // session 0.
            DJFutureSymbolInfo info = GetSymbolInfoByXQSymbol(xqSymbol);

            string v26 = info != null ? info.V26 : "N";

            bool isExchTypeNByFlowGroup = info != null ? IsExchTypeNByFlowGroup(info.FlowGroup) : false;

            bool isV26 = info != null ? IsV26(info.V26) : false;

            string value2 = string.Empty;

            Dictionary<int, string[]> mTimes = new Dictionary<int, string[]>();

            // Missing segments are tested by length before indexing, so a short or empty value
            // simply yields fewer sessions.
            string[] timeSpan = FenroDex.GetStringSplitArray(value,';');

            // V26 "Y": segment 2 becomes session 0, and session 1 runs from segment 0's start to
            // segment 1's end. For example, "09001200;13001500;18002300" gives session 0 from
            // "180000" (shifted) to "230000", and session 1 from "090000" (shifted) to "150000".
            if (isV26)
            {
                value2 = timeSpan.Length > 2 ? timeSpan[2] : string.Empty;
                if (!string.IsNullOrEmpty(value2))
                {
                    string cSTTime = FenroDex.GetSubstring(value2, 0, 4) + "00";
                    cSTTime = GetTradeStartTime(cSTTime);
                    string cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";
                    mTimes[0] = new string[2] { cSTTime, cETTime };
                }

                value2 = timeSpan.Length > 0 ? timeSpan[0] : string.Empty;
                if (!string.IsNullOrEmpty(value2))
                {
                    string cSTTime = FenroDex.GetSubstring(value2, 0, 4) + "00";
                    cSTTime= GetTradeStartTime(cSTTime);
                    string cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";

                    // If segment 1 is absent, session 1 ends at segment 0's own end.
                    value2 = timeSpan.Length > 1 ? timeSpan[1] : string.Empty;
                    if (!string.IsNullOrEmpty(value2))
                    {
                        cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";
                    }
                    mTimes[1] = new string[2] { cSTTime, cETTime };
                }
            }
            else if (!isExchTypeNByFlowGroup)
            {
                value2 = timeSpan.Length > 0 ? timeSpan[0] : string.Empty;
                if (!string.IsNullOrEmpty(value2))
                {
                    string cSTTime = FenroDex.GetSubstring(value2, 0, 4) + "00";
                    cSTTime = GetTradeStartTime(cSTTime);
                    string cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";
                    mTimes[0] = new string[2] { cSTTime, cETTime };
                }
            }
            else if (isExchTypeNByFlowGroup)
            {
                value2 = timeSpan.Length > 0 ? timeSpan[0] : string.Empty;
                if (!string.IsNullOrEmpty(value2))
                {
                    string cSTTime = FenroDex.GetSubstring(value2, 0, 4) + "00";
                    cSTTime = GetTradeStartTime(cSTTime);
                    string cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";

                    value2 = timeSpan.Length > 1 ? timeSpan[1] : string.Empty;
                    if (!string.IsNullOrEmpty(value2))
                    {
                        cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";
                    }
                    mTimes[1] = new string[2] { cSTTime, cETTime };
                }
            }

            result = mTimes;

            return result;
        }

        /// <summary>
        /// Same segment layout as CreateTradeTime, but the start times are kept as given instead of
        /// going through GetTradeStartTime.
        /// </summary>
        private Dictionary<int, string[]> CreateMatchTime(string xqSymbol, string value)
        {
            Dictionary<int, string[]> result = new Dictionary<int, string[]>();

            DJFutureSymbolInfo info = GetSymbolInfoByXQSymbol(xqSymbol);

            string v26 = info != null ? info.V26 : "N";

            bool isExchTypeNByFlowGroup = info != null ? IsExchTypeNByFlowGroup(info.FlowGroup) : false;

            bool isV26 = info != null ? IsV26(info.V26) : false;

            string value2 = string.Empty;

            Dictionary<int, string[]> mTimes = new Dictionary<int, string[]>();

            string[] times = FenroDex.GetStringSplitArray(value,';');

            if (isV26)
            {
                // For example, a third segment "18002300" becomes session 0 from "180000" to
                // "230000", unshifted.
                value2 = times.Length > 2 ? times[2] : string.Empty;
                if (!string.IsNullOrEmpty(value2))
                {
                    string cSTTime = FenroDex.GetSubstring(value2, 0, 4) + "00";
                    string cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";
                    mTimes[0] = new string[2] { cSTTime, cETTime };
                }

                // Session 1 spans from segment 0's start to segment 1's end, or to segment 0's end
                // when there is no segment 1.
                value2 = times.Length > 0 ? times[0] : string.Empty;
                if (!string.IsNullOrEmpty(value2))
                {
                    string cSTTime = FenroDex.GetSubstring(value2, 0, 4) + "00";
                    string cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";

                    value2 = times.Length > 1 ? times[1] : string.Empty;
                    if (!string.IsNullOrEmpty(value2))
                    {
                        cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";
                    }
                    mTimes[1] = new string[2] { cSTTime, cETTime };
                }
            }
            else if (!isExchTypeNByFlowGroup)
            {
                // Default layout when the symbol is neither V26 "Y" nor in an N flow group: only
                // the first window, as session 0.
                value2 = times.Length > 0 ? times[0] : string.Empty;
                if (!string.IsNullOrEmpty(value2))
                {
                    string cSTTime = FenroDex.GetSubstring(value2, 0, 4) + "00";
                    string cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";
                    mTimes[0] = new string[2] { cSTTime, cETTime };
                }
            }
            else if (isExchTypeNByFlowGroup)
            {
                // N flow group: one session 1 covering segments 0 and 1, as in CreateTradeTime.
                value2 = times.Length > 0 ? times[0] : string.Empty;
                if (!string.IsNullOrEmpty(value2))
                {
                    string cSTTime = FenroDex.GetSubstring(value2, 0, 4) + "00";
                    string cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";

                    value2 = times.Length > 1 ? times[1] : string.Empty;
                    if (!string.IsNullOrEmpty(value2))
                    {
                        cETTime = FenroDex.GetSubstring(value2, 4, 4) + "00";
                    }

                    mTimes[1] = new string[2] { cSTTime, cETTime };
                }
            }

            result = mTimes;

            return result;
        }                
		/// <summary>
		/// 获取转换后的契约编码
		/// </summary>
		/// <param name="xqSymbol">行情契约编码</param>
		/// <returns></returns>
        public string GetXQSymbol(string xqSymbol)
        {
            string strResult = string.Empty;

            // Looks the symbol up in m_transItems, passing the input itself as the fallback value.
            // For example, "FIMTX1" becomes "FIMX1", and an unmapped symbol is returned unchanged.
            strResult = FenroDex.GetDataValue(m_transItems, xqSymbol, xqSymbol);

            return strResult;
        }
		/// <summary>
		/// 判断行情商品编码是否存在
		/// </summary>
		/// <param name="xqSymbol">行情商品编码</param>
		/// <returns></returns>
        public bool IsExistXQSymbol(string xqSymbol)
        {
            bool bResult = false;

            // Checks only the product table filled by sources "0" and "2". The session overloads
            // use it to decide whether an "N"-suffixed symbol exists.
            bResult = m_symbolInfos.ContainsKey(xqSymbol);

            return bResult;
        }
		/// <summary>
		/// 根据行情商品编码获取交易商品编码
		/// </summary>
		/// <param name="xqSymbol">行情商品编码</param>
		/// <returns></returns>
        public string GetTradeSymbolByXQSymbol(string xqSymbol)
        {
            string strResult = string.Empty;

            // The Hashtable indexer returns null for a missing key, so an unknown symbol yields an
            // empty string. A null key would throw instead.
            DJFutureSymbolInfo symbolInfo = m_symbolInfos[xqSymbol] as DJFutureSymbolInfo;
            if (symbolInfo != null)
            {
                strResult = symbolInfo.TradeSymbol;
            }

            return strResult;
        }

		/// <summary>
		/// 根据契约编码获取商品编码
		/// </summary>
		/// <param name="xqId"></param>
		/// <returns></returns>
        public string GetXQSymbolByXQId(string xqId)
        {
            string strResult = string.Empty;

            if (!string.IsNullOrEmpty(xqId))
            {
                int cIndex = 0;
                // The text after the last '.' is dropped; for example, "ABC03C1000.TF" gives
                // "ABC03C1000". The input must contain a '.', because Substring with length -1
                // throws.
                int pos = xqId.LastIndexOf('.');
                string commId = xqId.Substring(0, pos);

                // A known contract answers directly with its CID. The parsing below runs only for
                // contracts not in m_commInfos.
                DJFutureCommInfo commInfo = GetCommInfoByCommId(commId);

                if (commInfo != null)
                {
                    strResult = commInfo.XQSymble;
                }
                else
                {
                    // Finds the last "C", or the last "P" when there is no "C". If the two
                    // characters before it read 01-12, the symbol ends there. For example,
                    // "ABC03C1000" has its last C at index 5, "03" precedes it, so the cut is at
                    // 3, giving "ABC".
                    int pos1 = commId.LastIndexOf("C");
                    pos = pos1;
                    pos = pos >= 0 ? pos : commId.LastIndexOf("P");

                    if (pos > -1 && pos >= 2 &&
                        FenroDex.GetDataValueInt(commId.Substring(pos - 2, 2)) >= 1 &&
                        FenroDex.GetDataValueInt(commId.Substring(pos - 2, 2)) <= 12)
                    {
                        cIndex = pos - 2;
                    }

                    // When no option month was found, the last two characters are tried as a
                    // futures month; for example, "ABC07" cuts at 3, giving "ABC".
                    if (cIndex == 0 && commId.Length > 2 &&
                        FenroDex.GetDataValueInt(commId.Substring(commId.Length - 2, 2)) >= 1 &&
                        FenroDex.GetDataValueInt(commId.Substring(commId.Length - 2, 2)) <= 12)
                    {
                        cIndex = commId.Length - 2;
                    }

                    // A cut position of 0 is treated as not found, so a string whose month starts
                    // at index 0 yields an empty result.
                    strResult = cIndex > 0 ? commId.Substring(0, cIndex) : string.Empty;
                }
            }

            return strResult;
        }
		/// <summary>
		/// 根据交易商品编码获取行情商品编码
		/// </summary>
		/// <param name="TradeSymbol">交易商品编码</param>
		/// <returns></returns>
        public string GetXQSymbolByTradeSymbol(string TradeSymbol)
        {
            string strResult = string.Empty;

            // Returns an empty string when the trade symbol has no mapping.
            strResult= FenroDex.GetDataValue(m_tradeSymbolXQSymbols, TradeSymbol, strResult);

            return strResult;
        }

		/// <summary>
		/// 根据交易商品编码获取行情商品编码 兼容夜盘
		/// </summary>
		/// <param name="tradeSymbol">交易商品编码</param>
		/// <param name="sessionType">交易时段</param>
		/// <returns></returns>
        public string GetXQSymbolByTradeSymbol(string tradeSymbol, string sessionType)
        {
            string strResult = string.Empty;

            string xqSymbol = GetXQSymbolByTradeSymbol(tradeSymbol);

            // sessionType "1" always tries the "N" symbol, "-1" tries it only when the trade
            // symbol belongs to an N flow group, and any other value keeps the plain symbol. For
            // example, "ABC" becomes "ABCN" only when "ABCN" is a known product.
            if ((sessionType == "-1" && IsExchTypeNByTradeSymbol(tradeSymbol))
                || sessionType == "1")
            {
                if (IsExistXQSymbol(xqSymbol + "N"))
                {
                    xqSymbol += "N";
                }
            }
            
            strResult = xqSymbol;

            return strResult;
        }
		/// <summary>
		/// 根据交易ID获取商品编码
		/// </summary>
		/// <param name="tradeId">交易编码</param>
		/// <returns></returns>
        public string GetXQSymbolByTradeId(string tradeId)
        {
            string strResult = string.Empty;

            // A direct mapping from ProcessCommInfo wins over parsing.
            if (m_tradeIdXQSymbols.ContainsKey(tradeId))
            {
                strResult = FenroDex.GetDataValue(m_tradeIdXQSymbols, tradeId, strResult);
            }
            else
            {
                // An unmapped id is parsed first as an option, with default precision for both
                // legs, then as a future. The parsed Symb is a trade symbol and is mapped through
                // m_tradeSymbolXQSymbols. If both parses fail, the result is an empty string.
                DJTFEOptions opt = GetTFEOptionsExt(tradeId, "B", (int)ToolConfig.DefPrecision, (int)ToolConfig.DefPrecision);

                if (opt.Kind != DJTFEOptionsSymbol.DJOPTIONS_ERROR)
                {
                    strResult = GetXQSymbolByTradeSymbol(opt.Symb);
                }
                else
                {
                    DJTFEFutures fuc = GetTFEFutures(tradeId, "B");

                    if (fuc.Kind != DJTFEFutureSymbol.DJFUTURES_ERROR)
                    {
                        strResult = GetXQSymbolByTradeSymbol(fuc.Symb);
                    }
                }
            }
            
            return strResult;
        }

        /// <summary>
		/// 根据交易ID获取商品编码 兼容夜盘
		/// </summary>
		/// <param name="tradeId">交易编码</param>
		/// <param name="sessionType">交易时段</param>
		/// <returns></returns>
        public string GetXQSymbolByTradeId(string tradeId,string sessionType)
        {
            string strResult = string.Empty;

            string xqSymbol = GetXQSymbolByTradeId(tradeId);

            // The "N" suffix is added under the same rules as the trade-symbol overload. Here,
            // though, the N flow-group test is made per trade id.
            if ((sessionType == "-1" && IsExchTypeNByTradeId(tradeId))
                || sessionType == "1")
            {
                if (IsExistXQSymbol(xqSymbol + "N"))
                {
                    xqSymbol += "N";
                }
            }

            strResult = xqSymbol;
            
            return strResult;
        }
		/// <summary>
		/// 组合的近似CommId，City20141L6064.CFE City2014RG.TF，
		/// </summary>
		/// <param name="tt"></param>
		/// <param name="tradeId"></param>
		/// <returns></returns>
        public string GetCommIdByTradeIdCombin(int tt, string tradeId)
        {
            // Builds an approximate contract ID from a parsed trade id. With tt All, options are
            // tried first and futures only if no option ID was built. Option or Future limits the
            // attempt to that kind, and failure returns an empty string.
            string strResult = string.Empty;
            string commId = string.Empty;

            if (string.IsNullOrEmpty(commId) && (tt == (int)EnumTradeType.All || tt == (int)EnumTradeType.Option))
            {
                // GetTFEOptions first resolves a precision through GetPrecisionByTradeId, so the
                // strike scaling below uses the contract or product precision.
                DJTFEOptions opt = GetTFEOptions(tradeId, "B");

                if (!DJTFEOptionsSymbol.IsCust(tradeId) && opt.Kind != DJTFEOptionsSymbol.DJOPTIONS_ERROR)
                {
                    string xqSymbol = GetXQSymbolByTradeSymbol(opt.Symb);

                    DJFutureSymbolInfo info = GetSymbolInfoByXQSymbol(xqSymbol);
                    bool isV21 = info != null && info.V21 == "Y" ? true : false;

                    // The two Exdt digits at positions 4-5 form the month; V21 "Y" appends the
                    // digit at position 3. For example, Exdt 202403 gives "03", or "034" with V21.
                    string YM = FenroDex.GetSubstring(opt.Exdt.ToString(), 4, 2);
                    YM += isV21 ? FenroDex.GetSubstring(opt.Exdt.ToString(), 3, 1) : string.Empty;
                    string CP = opt.Capu == DJTFEOptionsSymbol.DJOPTIONS_CALL ? "C" : "P";
                    // The strike is scaled by Prec. For example, xqSymbol "ABC", month "03", a
                    // call, StprValue 180.5 and Prec 10 give "ABC03C1805".
                    string P = (opt.StprValue * opt.Prec).ToString();

                    commId = string.Format("{0}{1}{2}{3}", xqSymbol, YM, CP, P);
                }
                else if (DJTFEOptionsSymbol.IsCust(tradeId) && opt.Kind != DJTFEOptionsSymbol.DJOPTIONS_ERROR)
                {                    
                    string cSymb =  opt.Symb.Substring(0, 3);
                    string YM = opt.Exdt.ToString().Substring(1, 5);
                    string CP = opt.Capu == DJTFEOptionsSymbol.DJOPTIONS_CALL ? "C" : "P";
                    string P = opt.StprValue.ToString();

                    commId = string.Format("{0}{1}{2}{3}", cSymb, YM, CP, P);
                }
            }

            // Futures are tried only when the option branch built nothing or was excluded by tt.
            if (string.IsNullOrEmpty(commId) && (tt == (int)EnumTradeType.All || tt == (int)EnumTradeType.Future))
            {
                DJTFEFutures fuc = GetTFEFutures(tradeId, "B");

                if (!DJTFEFutureSymbol.IsCust(tradeId) && fuc.Kind != DJTFEFutureSymbol.DJFUTURES_ERROR)
                {
                    string xqSymbol = GetXQSymbolByTradeSymbol(fuc.Symb);

                    DJFutureSymbolInfo info = GetSymbolInfoByXQSymbol(xqSymbol);
                    bool isV21 = info != null && info.V21 == "Y" ? true : false;

                    // Same month rule as options: for example, Exdt 202403 gives "ABC03", or
                    // "ABC034" when V21 is "Y".
                    string YM = FenroDex.GetSubstring(fuc.Exdt.ToString(), 4, 2);
                    YM += isV21 ? FenroDex.GetSubstring(fuc.Exdt.ToString(), 3, 1) : string.Empty;

                    commId = string.Format("{0}{1}", xqSymbol, YM);
                }
                else if (DJTFEFutureSymbol.IsCust(tradeId) && fuc.Kind != DJTFEOptionsSymbol.DJOPTIONS_ERROR)
                {
                    // Custom futures take the first three characters of Symb plus Exdt characters
                    // 1-5, with no strike or call/put part.
                    string cSymb = fuc.Symb.Substring(0, 3);
                    string YM = fuc.Exdt.ToString().Substring(1, 5);

                    commId = string.Format("{0}{1}", cSymb, YM);
                }
            }
            strResult = commId;

            return strResult;
        }
        /// <summary>
        /// 根据交易编码获取到契约编码
        /// </summary>
        /// <param name="tradeId">交易编码</param>
        /// <returns></returns>
        public string GetCommIdByTradeId(string tradeId)
        {
            string strResult = string.Empty;

            // A mapped trade id wins. Otherwise an approximate ID is built, which may name a
            // contract that is not in m_commInfos.
            if (m_tradeIdCommIds.ContainsKey(tradeId))
            {
                strResult = FenroDex.GetDataValue(m_tradeIdCommIds, tradeId);
            }
            else
            {
                strResult = GetCommIdByTradeIdCombin((int)EnumTradeType.All, tradeId);
            }
            return strResult;
        }

        /// <summary>
		/// 根据交易编码获取契约编码 兼容夜盘
		/// </summary>
		/// <param name="tradeId">交易编码</param>
		/// <param name="sessionType">交易时段</param>
		/// <returns></returns>
        public string GetCommIdByTradeId(string tradeId, string sessionType)
        {
            string strResult = string.Empty;

            string commId = GetCommIdByTradeId(tradeId);

            // When the "N" symbol exists, every occurrence of the plain symbol in the contract ID
            // is replaced; for example, "ABC03" becomes "ABCN03".
            if ((sessionType == "-1" && IsExchTypeNByTradeId(tradeId))
                || sessionType == "1")
            {
                string xqSymbol = GetXQSymbolByTradeId(tradeId);
                if (IsExistXQSymbol(xqSymbol + "N"))
                {
                    commId = commId.Replace(xqSymbol, xqSymbol + "N");
                }
            }


            strResult = commId;

            return strResult;
        }
        /// <summary>
        /// 根据契约编码获取交易编码
        /// </summary>
        /// <param name="commId">契约编码</param>
        /// <returns></returns>
        
        public string GetTradeIdByCommId(string commId)
        {
            string strResult = string.Empty;

            // An unknown commId returns an empty string. A null commId would throw in the
            // Hashtable indexer.
            DJFutureCommInfo commInfo = m_commInfos[commId] as DJFutureCommInfo;
            if (commInfo != null)
            {
                strResult = commInfo.TradeID;
            }

            return strResult;
        }
        /// <summary>
        /// 根据交易编码获取契约编码
        /// </summary>
        /// <param name="tradeId">交易编码</param>
        /// <returns></returns>
        public string GetXQIdByTradeId(string tradeId)
        {
            string strResult = tradeId;
            // ".TF" is appended even when no contract ID was found, giving just ".TF".
            string commId = GetCommIdByTradeId(tradeId) + ".TF";
            strResult = commId;
            return strResult;
        }


        /// <summary>
		/// 根据交易编码获取契约编码 兼容夜盘
		/// </summary>
		/// <param name="tradeId">交易编码</param>
		/// <param name="sessionType">交易时段</param>
		/// <returns></returns>
        public string GetXQIdByTradeId(string tradeId, string sessionType)
        {
            string strResult = tradeId;
            // Works on the ".TF" form; the symbol replacement below leaves the suffix intact.
            string commId = GetXQIdByTradeId(tradeId);

            if ((sessionType == "-1" && IsExchTypeNByTradeId(tradeId))
                || sessionType == "1")
            {
                string xqSymbol = GetXQSymbolByTradeId(tradeId);
                if (IsExistXQSymbol(xqSymbol + "N"))
                {
                    commId = commId.Replace(xqSymbol, xqSymbol + "N");
                }
            }
            

            strResult = commId;
            return strResult;
        }

        /// <summary>
        /// 根据契约编码获取交易编码
        /// </summary>
        /// <param name="xqId">契约编码</param>
        /// <returns></returns>
        public string GetTradeIdByXQId(string xqId)
        {
            string strResult = string.Empty;
            // The text after the last '.' is dropped before lookup; the input must contain a '.'.
            int pos = xqId.LastIndexOf('.');
            string commId = xqId.Substring(0, pos);
            strResult = GetTradeIdByCommId(commId);



            return strResult;
        }

        /// <summary>
        /// 根据XQSymbol得到SymbolInfo
        /// </summary>
        /// <param name="xqSymbol"></param>
        /// <returns></returns>
        public DJFutureSymbolInfo GetSymbolInfoByXQSymbol(string xqSymbol)
        {
            DJFutureSymbolInfo result = null;

            result = m_symbolInfos[xqSymbol] as DJFutureSymbolInfo;

            return result;
        }


        /// <summary>
        /// 根据交易编码获取商品信息
        /// </summary>
        /// <param name="tradeId">交易编码</param>
        /// <returns></returns>
        public DJFutureSymbolInfo GetSymbolInfoByTradeId(string tradeId)
        {
            DJFutureSymbolInfo result = null;

            // Goes through the trade-id to symbol mapping, including the parsing fallback, without
            // any session adjustment.
            string xqSymbol = GetXQSymbolByTradeId(tradeId);

            result = GetSymbolInfoByXQSymbol(xqSymbol);

            return result;
        }


        /// <summary>
        /// 根据交易编码获取商品信息 兼容夜盘
        /// </summary>
        /// <param name="tradeId">交易编码</param>
        /// <param name="sessionType">时间段标识</param>
        /// <returns></returns>

        public DJFutureSymbolInfo GetSymbolInfoByTradeId(string tradeId, string sessionType)
        {
            DJFutureSymbolInfo result = null;

            // Uses the session-aware symbol, so sessionType "1" returns the "N" product's info
            // when it exists.
            string xqSymbol = GetXQSymbolByTradeId(tradeId, sessionType);

            result = GetSymbolInfoByXQSymbol(xqSymbol);

            return result;
        }

        /// <summary>
		/// 获取复合合约信息
		/// </summary>
		/// <param name="tradeId1"></param>
		/// <param name="tradeId2"></param>
		/// <param name="sessionType"></param>
		/// <returns></returns>
        public DJFutureCommInfo GetCommInfoBy2TradeId(string tradeId1, string tradeId2, string sessionType)
        {
            DJFutureCommInfo result = null;
            string commId = string.Empty;
            // Each leg is resolved with the same session handling, so both legs carry the "N"
            // symbol or neither does, as long as both products exist.
            string commId1 = GetCommIdByTradeId(tradeId1, sessionType);
            string commId2 = GetCommIdByTradeId(tradeId2, sessionType);

            string combineName1 = string.Format("{0}_{1}", commId1, commId2);
            string combineName2 = string.Format("{0}_{1}", commId2, commId1);

            // The combination map is keyed by leg order, so both orders are tried: "A_B" first,
            // then "B_A".
            if (m_futureCombineNames.ContainsKey(combineName1))
            {
                commId = m_futureCombineNames[combineName1];
            }
            else if (m_futureCombineNames.ContainsKey(combineName2))
            {
                commId = m_futureCombineNames[combineName2];
            }

            // When neither order matches, commId stays empty and the lookup is made for the empty
            // key.
            result = m_commInfos[commId] as DJFutureCommInfo;

            return result;
        }
        /// <summary>
        /// 获取复合合约信息
        /// </summary>
        /// <param name="commId1"></param>
        /// <param name="commId2"></param>
        /// <returns></returns>
        public DJFutureCommInfo GetCommInfoBy2CommId(string commId1, string commId2)
        {
            DJFutureCommInfo result = null;
            string commId = string.Empty;
            string combineName1 = string.Format("{0}_{1}", commId1, commId2);
            string combineName2 = string.Format("{0}_{1}", commId2, commId1);

            if (m_futureCombineNames.ContainsKey(combineName1))
            {
                commId = m_futureCombineNames[combineName1];
            }
            else if (m_futureCombineNames.ContainsKey(combineName2))
            {
                commId = m_futureCombineNames[combineName2];
            }

            result = m_commInfos[commId] as DJFutureCommInfo;

            return result;
        }

        /// <summary>
		/// 根据两个交易编码获取合并后的名称
		/// </summary>
		/// <param name="tradeId1">交易编码</param>
		/// <param name="tradeId2">交易编码</param>
		/// <param name="sessionType">-1 未设置  0 盘面   1 夜盘 </param>
		/// <returns></returns>
        public string GetNameBy2TradeId(string tradeId1, string tradeId2, string sessionType)
        {
            string strResult = string.Empty;

            DJFutureCommInfo commInfo = GetCommInfoBy2TradeId(tradeId1, tradeId2, sessionType);
            if (commInfo != null)
            {
                // Returns an empty string when no combination contract is found.
                strResult = FenroDex.GetDataValue(commInfo.Datas, "Name");
            }

            return strResult;
        }


        /// <summary>
        /// 根据契约编码获取合约对象
        /// </summary>
        /// <param name="commId">契约编码</param>
        /// <returns></returns>
        
        public DJFutureCommInfo GetCommInfoByCommId(string commId)
        {
            DJFutureCommInfo result = null;

            result = m_commInfos[commId] as DJFutureCommInfo;

            return result;
        }

        /// <summary>
		/// 根据交易编码获取下一个月份的合约对象
		/// </summary>
		/// <param name="tradeId">交易编码</param>
		/// <returns></returns>
        public DJFutureCommInfo GetNextCommInfoByTradeId(string tradeId)
        {
            DJFutureCommInfo result = null;
            // Finds the contract that comes after this one in the CID's sorted chain. For example,
            // if the chain holds 202403, 202404 and 202406, the contract for 202404 leads to the
            // one for 202406, skipping the missing month.
            DJFutureCommInfo commInfo=GetCommInfoByTradeId(tradeId);

            // The two index references are read once into locals, so a later swap in
            // SetCidCommInfoYM does not affect this call's lookups.
            Dictionary<string, DJFutureCommInfo> m_commInfoKeyByCidIndexYM2 = m_commInfoKeyByCidIndexYM;
            Dictionary<string, int> m_indexDataKeyByCidYM2 = m_indexDataKeyByCidYM;

                string Cid = string.Empty;
                string YYYY= string.Empty;
                string MM= string.Empty;
                int month = 0;
                if (commInfo != null)
                {
                  Cid = commInfo.XQSymble;
                  YYYY = FenroDex.GetDataValue(commInfo.Datas, "T2_V1");
                  MM = FenroDex.GetDataValue(commInfo.Datas, "T2_V2");
                  // The same T2_V1+T2_V2 join as SetCidCommInfoYM; for example, "2024" and "04"
                  // give 202404. A contract without these values gives 0 and returns null.
                  month = FenroDex.GetDataValueInt(string.Format("{0}{1}", YYYY, MM));
                }
                if (month > 0)
                {
                    string cid_yyyyMM = string.Format("{0}_{1}", Cid, month);
                    // -1 means this year/month is not indexed for the CID, for example because the
                    // contract lacked the T2 values when the chains were built.
                    int index = m_indexDataKeyByCidYM2.ContainsKey(cid_yyyyMM) ? m_indexDataKeyByCidYM2[cid_yyyyMM] : -1;

                    if (index != -1)
                    {
                        // Positions run from 0 upward without gaps, so the next contract sits at
                        // index + 1. The last contract of a chain returns null.
                        int nextIndex = index + 1;
                        string key = string.Format("{0}_{1}",Cid, nextIndex);
                        result = m_commInfoKeyByCidIndexYM2.ContainsKey(key) ? m_commInfoKeyByCidIndexYM2[key] : null;
                    }
                }
            return result;
        }

        /// <summary>
        /// 创建拆解年月Key的存储
        /// </summary>
        private void SetCidCommInfoYM()
        {

            //不是线程安全的拷贝
            Dictionary<string, List<DJFutureCommInfo>> m_cidCommInfos2 = m_cidCommInfos;

            //m_cidCommInfoKeyByYMSort
            Dictionary<string, SortedDictionary<int, DJFutureCommInfo>> cInfoKeyByYMSort = new Dictionary<string, SortedDictionary<int, DJFutureCommInfo>>();

            // For each CID, the contracts are sorted by year/month in a SortedDictionary before
            // positions are assigned.
            Dictionary<string, Dictionary<int, DJFutureCommInfo>> commInfoDataByYYYYMM = new Dictionary<string, Dictionary<int, DJFutureCommInfo>>();
            //按年月键值存储        
            foreach (var commInfos in m_cidCommInfos2)
            {
                string cid = commInfos.Key;
                List<DJFutureCommInfo> infos = commInfos.Value;
                //数组，且按年月存储唯一,排序
                SortedDictionary<int, DJFutureCommInfo> item = new SortedDictionary<int, DJFutureCommInfo>();

                foreach (DJFutureCommInfo info in infos)
                {                    
                    string T2_V1 = FenroDex.GetDataValue(info.Datas, "T2_V1");
                    string T2_V2 = FenroDex.GetDataValue(info.Datas, "T2_V2");

                    // Joins the strings, then parses them; for example, "2024" and "03" give
                    // 202403. Keys compare numerically, so a one-digit month such as "3" gives
                    // 20243, which sorts before every six-digit key.
                    int index = FenroDex.GetDataValueInt(string.Format("{0}{1}", T2_V1, T2_V2));

                    // Non-positive or unparsable keys are dropped. For duplicate months the first
                    // contract in feed order is kept.
                    if ((index > 0) && (!item.ContainsKey(index)) )
                    {
                        item[index] = info;
                    }
                    
                }
                cInfoKeyByYMSort[cid] = item; 
            }
            // Published before the position indexes below are built.
            m_cidCommInfoKeyByYMSort = cInfoKeyByYMSort;

            //创建CommInfoKeyByCidYyyymmm
            Dictionary<string, DJFutureCommInfo> commInfoKeyByCidIndexYM = new Dictionary<string, DJFutureCommInfo>();

            Dictionary<string, int> indexDataKeyByCidYM = new Dictionary<string, int>();

            foreach (var commInfos in cInfoKeyByYMSort)
            {
                string cid = commInfos.Key;
                SortedDictionary<int, DJFutureCommInfo> infos = commInfos.Value;
                //锚点
                int count = 0;
                // Walks each CID's months in ascending order and gives them consecutive positions.
                // For example, 202403, 202404 and 202406 become 0, 1 and 2, stored both as "CID_0"
                // to contract and "CID_202403" to 0.
                foreach(var kvp in infos)
                {
                    int key = kvp.Key;
                    DJFutureCommInfo  info = kvp.Value;

                    string cid_indexKey = string.Format("{0}_{1}", cid, count);
                    string cid_yyyymmKey = string.Format("{0}_{1}", cid, key);
                    if (!indexDataKeyByCidYM.ContainsKey(cid_yyyymmKey))
                    {
                        commInfoKeyByCidIndexYM[cid_indexKey] = info;
                        indexDataKeyByCidYM[cid_yyyymmKey] = count;

                        count++;
                    }
                }
            }
            // The two position indexes are assigned one after the other once both are complete.
            m_indexDataKeyByCidYM = indexDataKeyByCidYM;
            m_commInfoKeyByCidIndexYM = commInfoKeyByCidIndexYM;

        }


        /// <summary>
        /// 根据tradeId获取合约对象
        /// </summary>
        /// <param name="tradeId">交易编码</param>
        /// <returns></returns>
        public DJFutureCommInfo GetCommInfoByTradeId(string tradeId)
        {
            DJFutureCommInfo result = null;

            // Uses the mapped or approximate contract ID; an approximate ID that names no stored
            // contract gives null.
            string commId = GetCommIdByTradeId(tradeId);

            result = GetCommInfoByCommId(commId);

            return result;
        }

		/// <summary>
		/// 根据tradeId获取合约对象 兼容夜盘
		/// </summary>
		/// <param name="tradeId">交易编码</param>
		/// <param name="sessionType">交易时段</param>
		/// <returns></returns>
        public DJFutureCommInfo GetCommInfoByTradeId(string tradeId, string sessionType)
        {
            DJFutureCommInfo result = null;

            // Session-aware: with the "N" symbol in the ID, the "N" contract's info is returned
            // when it is stored.
            string commId = GetCommIdByTradeId(tradeId, sessionType);

            result = GetCommInfoByCommId(commId);

            return result;
        }




		/// <summary>
		/// 根据商品编码获取精度信息
		/// </summary>
		/// <param name="xqSymbol">契约编码</param>
		/// <returns></returns>
        public int GetPrecisionByXQSymbol(string xqSymbol)
        {
            // DefPrecision is returned when the product is unknown.
            int iResult = (int)ToolConfig.DefPrecision;

            DJFutureSymbolInfo symbolInfo = GetSymbolInfoByXQSymbol(xqSymbol);
            if (symbolInfo != null)
            {
                iResult = symbolInfo.Precision;
            }
            return iResult;
        }
		/// <summary>
		/// 根据交易编码获取精度信息
		/// </summary>
		/// <param name="tradeId">交易编码</param>
		/// <returns></returns>
        public int GetPrecisionByTradeId(string tradeId)
        {
            int iResult = (int)ToolConfig.DefPrecision;

            // Reads the mapping only; no approximate contract ID is built here.
            string commId = FenroDex.GetDataValue(m_tradeIdCommIds, tradeId);

            DJFutureCommInfo commInfo = GetCommInfoByCommId(commId);
            // A contract precision of 0 counts as unset, as set by ProcessCommInfo1_1 when V28 is
            // missing.
            if (commInfo != null && commInfo.Precision != 0)
            {
                iResult = commInfo.Precision;
            }
            else
            {
                string symb = string.Empty;

                int bs = DJTFEFutureSymbol.DJFUTURES_BUY;

                // Fallback: parses the trade id as a single option with default precision, maps
                // its Symb to a product symbol, and returns that product's precision, or
                // DefPrecision if none.
                DJTFEOptions opt = DJTFEOptionsSymbol.DJSetOption((int)TFU.ChinaSpot, tradeId, 0, 0, 0, bs, string.Empty, 0, 0, 0, 0, 
                    (int)ToolConfig.DefPrecision);

                symb = opt.Symb;

                string xqSymbol = GetXQSymbolByTradeSymbol(symb);

                iResult = GetPrecisionByXQSymbol(xqSymbol);
            }

            return iResult;
        }
		/// <summary>
		/// 根据交易编码获取精度信息
		/// </summary>
		/// <param name="tradeId">交易编码</param>
		/// <param name="tDate">YYYYMMDD日期串</param>
		/// <returns></returns>
        public int GetPrecisionByTradeId(string tradeId, string tDate)
        {
            int iResult = (int)ToolConfig.DefPrecision;

            string commId = FenroDex.GetDataValue(m_tradeIdCommIds, tradeId);

            // Looks up the position-keyed key table that ProcessCommInfo1_2 built for this
            // contract ID.
            Hashtable keys = m_commIdSpecialHistoryCommInfoKeys[commId] as Hashtable;

            DJFutureSpecialHistoryCommInfo historyCommInfo = null;
            historyCommInfo = GetClosestSpecialHistoryCommInfo(tDate, keys);


            // A history entry with non-zero precision wins. An entry found with precision 0 keeps
            // DefPrecision rather than falling back.
            if (historyCommInfo != null && historyCommInfo.Precision != 0)
            {
                iResult = historyCommInfo.Precision;
            }
            // Only when no entry starts on or before tDate does it fall back to the undated
            // overload.
            if (historyCommInfo == null)
            {
                iResult = GetPrecisionByTradeId(tradeId);
            }


            return iResult;
        }

        private int GetPrecisionByCombineId(string symbol1, string price1, string month1, string CP1, string BS1, string tDate)
        {
            int iResult = (int)ToolConfig.DefPrecision;

            // Must match the key format built in ProcessCommInfo1_2, so month1 has to be YYYYMM
            // and price1 the integer strike. For example, "ABC", "18000", "202403" and "C" give
            // "ABC_202403_18000_C".
            string combineId = string.Format("{0}_{1}_{2}_{3}", symbol1, month1, price1, CP1);
            Hashtable keys = m_combineIdSpecialHistoryCommInfoKeys[combineId] as Hashtable;

            DJFutureSpecialHistoryCommInfo historyCommInfo = null;
            historyCommInfo = GetClosestSpecialHistoryCommInfo(tDate,keys);


            if (historyCommInfo != null && historyCommInfo.Precision != 0)
            {
                iResult = historyCommInfo.Precision;
            }
            else
            {
                // -1 tells GetTFEOptions that no usable history was found, both when the entry is
                // missing and when its precision is 0.
                iResult=-1;
            }


            return iResult;
        }
        /// <summary>
        /// 根据时间段YYYYMMDD得到合约级差
        /// </summary>
        /// <param name="tDate"></param>
        /// <param name="keys"></param>
        /// <returns></returns>
        private DJFutureSpecialHistoryCommInfo GetClosestSpecialHistoryCommInfo(string tDate, Hashtable keys)
        {
            DJFutureSpecialHistoryCommInfo result = null;
            DJFutureSpecialHistoryCommInfo item = null;
            //keys 有序
            if (keys != null)
            {
                //最近匹配时间
                for (int i=0;i<keys.Count;i++)
                {
                    // Walks the keys in their sorted order and keeps the last entry whose
                    // StartDate is on or before tDate. For example, with starts 20200101, 20210101
                    // and 20220101, tDate 20210615 selects the second entry.
                    string key = keys[i] as string;
                    //每个历史详细
                    item = m_specialHistoryCommInfos[key] as DJFutureSpecialHistoryCommInfo;
                    if (tDate.CompareTo(item.StartDate) >= 0)
                    {
                        result = item;
                        continue;
                    }
                    else
                    {
                        // Stops at the first later start once a match exists. If tDate precedes
                        // every start, the loop ends with null.
                        if (result != null) break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 根据BS获取DJTFEFutures()
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="BS"></param>
        public DJTFEFutures GetTFEFutures(string tradeId, string BS)
        {
            DJTFEFutures result;

            // Any BS other than "B" is treated as sell.
            int bs = BS == "B" ? DJTFEFutureSymbol.DJFUTURES_BUY : DJTFEFutureSymbol.DJFUTURES_SELL;

            result = DJTFEFutureSymbol.DJSetFuture((int)TFU.ChinaSpot, tradeId, 0, bs, string.Empty, 0, 0);

            return result;
        }

        /// <summary>
        /// 根据BS获取DJTFEOptions()
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="BS"></param>
        public DJTFEOptions GetTFEOptions(string tradeId, string BS)
        {
            DJTFEOptions result;

            // The precision is resolved first, because the option parser needs it to read the
            // strike.
            int prec = this.GetPrecisionByTradeId(tradeId);

            int bs = BS == "B" ? DJTFEOptionsSymbol.DJOPTIONS_BUY : DJTFEOptionsSymbol.DJOPTIONS_SELL;

            result = DJTFEOptionsSymbol.DJSetOption((int)TFU.ChinaSpot, tradeId, 0, 0, 0, bs, string.Empty, 0, 0, 0, 0, prec);
            return result;
        }

        /// <summary>
        /// 原版SetTFEFutures()拆解
        /// </summary>
        /// <returns></returns>
        public DJTFEFutures GetTFEFutures(int type, string symbol1, string month1, string BS1, string symbol2, string month2, string BS2)
        {
            DJTFEFutures result = null;

            // Symbols pass through GetXQSymbol first. For ChinaSpot they are then converted to
            // trade symbols; for other types they are used as given.
            symbol1 = GetXQSymbol(symbol1);
            string tSymbol1 = type == (int)TFU.ChinaSpot ? GetTradeSymbolByXQSymbol(symbol1) : symbol1;

            int iMonth1 = FenroDex.GetDataValueInt(month1);
            int bs1 = BS1 == "B" ? DJTFEFutureSymbol.DJFUTURES_BUY : DJTFEFutureSymbol.DJFUTURES_SELL;

            symbol2 = GetXQSymbol(symbol2);
            string tSymbol2 = type== (int)TFU.ChinaSpot ? GetTradeSymbolByXQSymbol(symbol2) : symbol2;

            // The second leg's month goes through a different conversion than the first, which
            // uses GetDataValueInt.
            int iMonth2 = System.Convert.ToInt32(FenroDex.GetDataValue(month2, "0", 2));
            int bs2 = BS2 == "B" ? DJTFEFutureSymbol.DJFUTURES_BUY : DJTFEFutureSymbol.DJFUTURES_SELL;

            result = DJTFEFutureSymbol.DJSetFuture((int)TFU.ChinaCombination, tSymbol1, iMonth1, bs1, tSymbol2, iMonth2, bs2);

            return result;
        }
        /// <summary>
        /// 原版SetTFEOptions()拆解
        /// </summary>
        /// <returns></returns>
        public DJTFEOptions GetTFEOptions(int type, string symbol1, string month1, string price1, string CP1,string BS1, 
                                                                    string symbol2, string month2, string price2, string CP2, string BS2)
        {
            DJTFEOptions result = null;

            string strSymb = string.Empty;
            int iExdt = 0;
            float fStpr = 0f;
            int iCapu = 0;
            int iLosh = 0;
            int iPrec = 0;

            string strSymb2 = string.Empty;
            int iExdt2 = 0;
            float fStpr2 = 0f;
            int iCapu2 = 0;
            int iLosh2 = 0;
            int iPrec2 = 0;

            // An empty symbol1 leaves the first leg as an empty symbol with zero fields. Each
            // non-empty leg is built through the undated single-leg overload, and both legs are
            // then combined as ChinaCombination.
            if (!string.IsNullOrEmpty(symbol1))
            {
                    DJTFEOptions leg = GetTFEOptions(type,symbol1,month1,
                        price1,CP1,BS1);
                    strSymb=leg.Symb;
                    iExdt =leg.Exdt;
                    fStpr=leg.StprValue;
                    iCapu=leg.Capu;
                    iLosh=leg.Losh;
                    iPrec=leg.Prec;
            }
            if (!string.IsNullOrEmpty(symbol2))
            {
                DJTFEOptions leg = GetTFEOptions(type, symbol2, month2,
                    price2, CP2, BS2);
                strSymb2=leg.Symb;
                iExdt2=leg.Exdt;
                fStpr2=leg.StprValue;
                iCapu2=leg.Capu;
                iLosh2=leg.Losh;
                iPrec2 = leg.Prec;
            }
            result = DJTFEOptionsSymbol.DJSetOption((int)TFU.ChinaCombination, strSymb, iExdt, fStpr, iCapu, iLosh, strSymb2, iExdt2, fStpr2,
                iCapu2, iLosh2, iPrec, iPrec2);

            return result;
        }

        public DJTFEOptions GetTFEOptions(int type, string symbol1, string month1, string price1, string CP1,string BS1, string tDate1,
            string symbol2, string month2, string price2, string CP2, string BS2, string tDate2)
        {
            DJTFEOptions result = null;

            string strSymb = string.Empty;
            int iExdt = 0;
            float fStpr = 0f;
            int iCapu = 0;
            int iLosh = 0;
            int iPrec = 0;

            string strSymb2 = string.Empty;
            int iExdt2 = 0;
            float fStpr2 = 0f;
            int iCapu2 = 0;
            int iLosh2 = 0;
            int iPrec2 = 0;

            // Like the combination above, but each leg resolves its precision from the special
            // history as of its own date.
            if (!string.IsNullOrEmpty(symbol1))
            {
                DJTFEOptions leg = GetTFEOptions(type, symbol1, month1,
                    price1, CP1, BS1, tDate1);
                strSymb = leg.Symb;
                iExdt = leg.Exdt;
                fStpr = leg.StprValue;
                iCapu = leg.Capu;
                iLosh = leg.Losh;
                iPrec = leg.Prec;
            }
            if (!string.IsNullOrEmpty(symbol2))
            {
                DJTFEOptions leg = GetTFEOptions(type, symbol2, month2,
                    price2, CP2, BS2, tDate2);
                strSymb2 = leg.Symb;
                iExdt2 = leg.Exdt;
                fStpr2 = leg.StprValue;
                iCapu2 = leg.Capu;
                iLosh2 = leg.Losh;
                iPrec2 = leg.Prec;
            }
            result = DJTFEOptionsSymbol.DJSetOption((int)TFU.ChinaCombination, strSymb, iExdt, fStpr, iCapu, iLosh, strSymb2, iExdt2, fStpr2,
                iCapu2, iLosh2, iPrec, iPrec2);

            return result;
        }

        /// <summary>
        /// 生成拆解期权
        /// </summary>
        /// <returns></returns>
        public DJTFEOptions GetTFEOptions(int type, string symbol1, string month1, string price1, string CP1,string BS1)
        {
            DJTFEOptions result = null;
            // Passing an empty date skips the history lookup, so precision comes from the product.
            result = GetTFEOptions(type, symbol1 , month1,price1 , CP1,BS1 ,
                                              string.Empty);
            return result;
        }

        /// <summary>
        /// 生成拆解期权 计算Prec
        /// </summary>
        /// <returns></returns>
        public DJTFEOptions GetTFEOptions(int type, string symbol1, string month1, string price1, string CP1,string BS1,string tDate)
        {
            DJTFEOptions result = null;

            int iPrec=(int)ToolConfig.DefPrecision;
            // Starts true so that, without a date, the product precision path below is taken.
            bool isIPrecMinus1 = true;
            //Prec需要历史数据中查询
            if (!string.IsNullOrEmpty(tDate))
            {
                //-1表示历史数据中未找到
                iPrec = GetPrecisionByCombineId(symbol1 , price1 , month1 , 
                            CP1 , BS1 , tDate);

                isIPrecMinus1 = iPrec == -1;

            }
            // The product precision is used when there is no date or no history entry. For
            // ChinaSpot, symbol1 is taken as the product symbol; otherwise it is a trade symbol
            // and is mapped first.
            if ((string.IsNullOrEmpty(tDate)) | isIPrecMinus1)
            {
                 string xqSymbol = type == (int)TFU.ChinaSpot ? symbol1 : GetXQSymbolByTradeSymbol(symbol1);
                 iPrec = GetPrecisionByXQSymbol(xqSymbol);
            }
            

            // The symbol conversion runs the opposite way from the precision lookup above:
            // ChinaSpot product symbols become trade symbols, and other types pass through.
            string tSymbol1 = type == (int)TFU.ChinaSpot ? GetTradeSymbolByXQSymbol(symbol1) : symbol1;
            int iMonth1 = FenroDex.GetDataValueInt(month1);
            float fPrice1 = FenroDex.GetDataValueSingle(price1);
            int capu1 = CP1 == "C" ? DJTFEOptionsSymbol.DJOPTIONS_CALL : DJTFEOptionsSymbol.DJOPTIONS_PUT;
            int bs1 = BS1 == "B" ? DJTFEOptionsSymbol.DJOPTIONS_BUY : DJTFEOptionsSymbol.DJOPTIONS_SELL;
            DJTFEOptions tempOPT = DJTFEOptionsSymbol.DJSetOption((int)TFU.ChinaSingle, tSymbol1, iMonth1, fPrice1, capu1, bs1, string.Empty, 0, 0f, 0, 0, iPrec);
            string id = tempOPT.Symbol1;
            // The generated single-leg trade id is checked against m_tradeIdCommIds to see whether
            // that id is known.
            string cid = FenroDex.GetDataValue(m_tradeIdCommIds, id, string.Empty);

            if (string.IsNullOrEmpty(cid))
            {
                // If the id is unknown, the option is rebuilt with each of the other precisions 1,
                // 10, 100, 1000 and 10000 until a known id appears. Hashtable enumeration order is
                // unspecified, so the order of tries is too.
                Hashtable jingdu = new Hashtable();

                jingdu[1] = 0;
                jingdu[10] = 10;
                jingdu[100] = 100;
                jingdu[1000] = 1000;
                jingdu[10000] = 10000;
                if (jingdu.ContainsKey(iPrec))
                {
                    jingdu.Remove(iPrec);
                }

                foreach(DictionaryEntry de in jingdu)
                {
                    iPrec= (int)de.Key;

                    DJTFEOptions tempOPT1 = DJTFEOptionsSymbol.DJSetOption((int)TFU.ChinaSingle, tSymbol1, iMonth1, fPrice1, capu1, bs1, string.Empty, 0, 0f, 0, 0, iPrec);
                    id = tempOPT1.Symbol1;
                    cid = FenroDex.GetDataValue(m_tradeIdCommIds, id, string.Empty);
                    if (!string.IsNullOrEmpty(cid))
                    {
                        tempOPT = tempOPT1;
                        break;
                    }
                }
            }
            // If no precision produced a known id, the option built with the first precision is
            // returned.
            if(result==null)
            {
                result = tempOPT;
            }
            
            return result;
        }

		/// <summary>
 		/// 原版SetTFEFuture()
		/// </summary>
		/// <returns></returns>
        public static DJTFEFutures GetTFEFuturesExt(string tradeId, string BS)
        {
            DJTFEFutures result;

            int bs = BS == "B" ? DJTFEFutureSymbol.DJFUTURES_BUY : DJTFEFutureSymbol.DJFUTURES_SELL;

            // Static counterpart of GetTFEFutures. It needs no instance tables because the trade
            // id is parsed directly.
            result = DJTFEFutureSymbol.DJSetFuture((int)TFU.ChinaSpot, tradeId, 0, bs, string.Empty, 0, 0);

            return result;
        }
		/// <summary>
 		/// 原版SetOption()
		/// </summary>
		/// <returns></returns>
        public static DJTFEOptions GetTFEOptionsExt(string tradeId, string BS, int prec)
        {
			DJTFEOptions result;

			int bs = BS == "B" ? DJTFEOptionsSymbol.DJOPTIONS_BUY : DJTFEOptionsSymbol.DJOPTIONS_SELL;

			// Static option parser that takes the precision from the caller instead of looking it
			// up.
			result = DJTFEOptionsSymbol.DJSetOption((int)TFU.ChinaSpot, tradeId, 0, 0, 0, bs, string.Empty, 0, 0, 0, 0, prec);

			return result;
        }

        public static DJTFEOptions GetTFEOptionsExt(string tradeId, string BS, int prec, int prec2)
        {
            DJTFEOptions result;

            int bs = BS == "B" ? DJTFEOptionsSymbol.DJOPTIONS_BUY : DJTFEOptionsSymbol.DJOPTIONS_SELL;

            // Two-precision variant used by GetXQSymbolByTradeId, which passes DefPrecision for
            // both.
            result = DJTFEOptionsSymbol.DJSetOption((int)TFU.ChinaSpot, tradeId, 0, 0, 0, bs, string.Empty, 0, 0, 0, 0, prec,prec2);

            return result;
        }
		/// <summary>
		/// 是否是交易时间
		/// </summary>
		/// <param name="commId">契约编码</param>
		/// <param name="time">判断的时间</param>
		/// <param name="sessionType">-1:任意交易时间段 其它:具体交易时间段</param>
		/// <param name="offsetStart">优化交易开始时间</param>
		/// <param name="offsetEnd">优化交易结束时间</param>
		/// <returns></returns>
        public int IsTradeTime(string commId, DateTime time, string sessionType, int offsetStart, int offsetEnd)
        {
            // Returns -1 when the contract is unknown or no session matches sessionType, 0 when
            // the time falls outside every checked session, and session + 1 on a hit. For example,
            // a hit in session 1 returns 2.
            int iResult = -1;

            DJFutureCommInfo commInfo = GetCommInfoByCommId(commId);

            if (commInfo != null)
            {
                long tt = time.Ticks;
                foreach (var tradeTime in commInfo.TradeTimes)
                {
                    int session = tradeTime.Key;
                    if (sessionType == "-1" || sessionType == session.ToString())
                    {
                        string sTime = tradeTime.Value[0];
                        string eTime = tradeTime.Value[1];

                        // Non-zero offsets shift the window bounds through GetOffsetTime before
                        // comparison.
                        sTime = offsetStart != 0 ? GetOffsetTime(sTime, offsetStart) : sTime;
                        eTime = offsetEnd != 0 ? GetOffsetTime(eTime, offsetEnd) : eTime;


                        // The wrap test uses the shifted start and end as integers.
                        int iSTime = FenroDex.GetDataValueInt(sTime);
                        int iETime = FenroDex.GetDataValueInt(eTime);

                        // The bounds are converted with DJDateInfo.GetTimeInfo format 50 and
                        // parsed as long for comparison with time.Ticks.
                        long lSTime = FenroDex.GetDataValueLong(DJDateInfo.GetTimeInfo(sTime, 50));
                        long lETime = FenroDex.GetDataValueLong(DJDateInfo.GetTimeInfo(eTime, 50));

                        // Start after end marks a window that crosses midnight. For example,
                        // 150000 to 050000 matches any time at or after the start or at or before
                        // the end.
                        if (iSTime > iETime)
                        {
                            if (tt >= lSTime || tt <= lETime)
                            {
                                iResult = session + 1;
                                break;
                            }
                            else
                            {
                                iResult = 0;
                            }
                        }
                        else
                        {
                            if (tt >= lSTime && tt <= lETime)
                            {
                                iResult = session + 1;
                                break;
                            }
                            else
                            {
                                iResult = 0;
                            }
                        }

                    }
                }
            }

            return iResult;
        }
		/// <summary>
		/// 是否是交易撮合时间
		/// </summary>
		/// <param name="commId">契约编码</param>
		/// <param name="time">判断的时间</param>
		/// <param name="sessionType">-1:任意交易时间段 其它:具体交易时间段</param>
		/// <param name="offsetStart">优化交易开始时间</param>
		/// <param name="offsetEnd">优化交易结束时间</param>
		/// <returns></returns>
        public int IsMatchTime(string commId, DateTime time, string sessionType, int offsetStart, int offsetEnd)
        {
            // Same return codes as IsTradeTime, checked against MatchTimes.
            int iResult = -1;
            DJFutureCommInfo commInfo = GetCommInfoByCommId(commId);
            if (commInfo != null)
            {
                long tt = time.Ticks;

                foreach (var matchTime in commInfo.MatchTimes)
                {
                    int session = matchTime.Key;
                    if (sessionType == "-1" || sessionType == session.ToString())
                    {
                        string sTime = matchTime.Value[0];
                        string eTime = matchTime.Value[1];
                        // Here the wrap test uses the times before offsets are applied; only the
                        // tick comparison uses the shifted bounds.
                        int iSTime = FenroDex.GetDataValueInt(sTime);
                        int iETime = FenroDex.GetDataValueInt(eTime);

                        sTime = offsetStart != 0 ? GetOffsetTime(sTime, offsetStart) : sTime;
                        eTime = offsetEnd != 0 ? GetOffsetTime(eTime, offsetEnd) : eTime;

                        long lSTime = FenroDex.GetDataValueLong(DJDateInfo.GetTimeInfo(sTime, 50));
                        long lETime = FenroDex.GetDataValueLong(DJDateInfo.GetTimeInfo(eTime, 50));

                        if (iSTime > iETime)
                        {
                            if (tt >= lSTime || tt <= lETime)
                            {
                                iResult = session + 1;
                                break;
                            }
                            else
                            {
                                iResult = 0;
                            }
                        }
                        else
                        {
                            if (tt >= lSTime && tt <= lETime)
                            {
                                iResult = session + 1;
                                break;
                            }
                            else
                            {
                                iResult = 0;
                            }
                        }

                    }
                }

            }

            return iResult;
        }
		/// <summary>
		/// 获取契约编码和商品编码的对象
		/// </summary>
		/// <param name="type">0:获取所有的数据     10:只使用非夜盘合约 11：只使用夜盘合约</param>
		/// <returns></returns>
        public Dictionary<string, DJFutureSymbolInfo> GetSymbolInfos(int type)
        {
            // Any type other than 0, 10 or 11 returns an empty dictionary.
            Dictionary<string, DJFutureSymbolInfo> result = new Dictionary<string, DJFutureSymbolInfo>();

            //所有
            if (type == 0)
            {
                // Type 0 copies every product, keyed by product symbol.
                foreach (DictionaryEntry kvp in m_symbolInfos)
                {
                    string key = kvp.Key as string;
                    DJFutureSymbolInfo item = kvp.Value as DJFutureSymbolInfo;
                    result[key] = item;
                }
            }
            //筛选出非夜盘和夜盘
            else if (type == 10 || type == 11)
            {
                Dictionary<string, string> ordProdID = new Dictionary<string, string>();
                Dictionary<string, DJFutureSymbolInfo> symbolType1 = new Dictionary<string, DJFutureSymbolInfo>();
                Dictionary<string, DJFutureSymbolInfo> symbolType2 = new Dictionary<string, DJFutureSymbolInfo>();

                foreach (DictionaryEntry kvp in m_symbolInfos)
                {
                    string key = kvp.Key as string;
                    DJFutureSymbolInfo item = kvp.Value as DJFutureSymbolInfo;

                    // Products are split by whether their flow group is an N group.
                    if (IsExchTypeNByFlowGroup(item.FlowGroup))
                    {
                        symbolType2[key] = item;
                    }
                    else
                    {
                        symbolType1[key] = item;
                    }
                }

                //以TradeSymbol为Key去重后取并集
                if (type == 10)
                {
                    // Type 10 returns the non-N products, plus any N product whose TradeSymbol has
                    // no non-N counterpart. For example, if "ABC" and "ABCN" share a trade symbol,
                    // only "ABC" is kept, while a product found only as "XYZN" still appears.
                    foreach (var kvp in symbolType1)
                    {
                        DJFutureSymbolInfo symbol = kvp.Value;
                        ordProdID[symbol.TradeSymbol] = symbol.TradeSymbol;
                    }

                    foreach (var kvp in symbolType2)
                    {
                        string Key = kvp.Key;
                        DJFutureSymbolInfo symbol = kvp.Value;
                        if (!ordProdID.ContainsKey(symbol.TradeSymbol))
                        {
                            symbolType1[Key] = symbol;
                        }
                    }

                    result = symbolType1;
                }
                else if (type == 11)
                {
                    // Type 11 mirrors type 10: N products first, then non-N products whose
                    // TradeSymbol has no N counterpart.
                    foreach (var kvp in symbolType2)
                    {
                        DJFutureSymbolInfo symbol = kvp.Value;
                        ordProdID[symbol.TradeSymbol] = symbol.TradeSymbol;
                    }

                    foreach (var kvp in symbolType1)
                    {
                        string Key = kvp.Key;
                        DJFutureSymbolInfo symbol = kvp.Value;
                        if (!ordProdID.ContainsKey(symbol.TradeSymbol))
                        {
                            symbolType2[Key] = symbol;
                        }
                    }

                    result = symbolType2;
                }
                
            }
            

            return result;
        }

        public bool IsV26(string v26)
        {
            bool isV26 = false;

            // Only the exact string "Y" counts as true.
            isV26 = v26 == "Y";

            return isV26;
        }

        public bool IsExchTypeNByFlowGroup(string flowGroup)
        {
            bool IsN = false;

            // Normalised through FenroDex.GetDataValue before the string tests.
            flowGroup = FenroDex.GetDataValue(flowGroup);

            // True for exactly "10" or "11", or for a list that contains ",10" or ",11". For
            // example, "1,10" is true, while "10,2" is false because the match needs the leading
            // comma.
            IsN = flowGroup == "10" || flowGroup == "11" || flowGroup.Contains(",10") || flowGroup.Contains(",11");

            return IsN;
        }

        public bool IsExchTypeNByTradeId(string tradeId)
        {
            bool IsN = false;

            // Tries the session-"1" product first, then the plain one. The session-"1" call never
            // comes back here, because only sessionType "-1" triggers this check.
            DJFutureSymbolInfo info = GetSymbolInfoByTradeId(tradeId, "1");
            IsN = info != null && IsExchTypeNByFlowGroup(info.FlowGroup);
            if (!IsN)
            {
                info = GetSymbolInfoByTradeId(tradeId);
                IsN = info != null && IsExchTypeNByFlowGroup(info.FlowGroup);
            }
            return IsN;
        }

        public bool IsExchTypeNByTradeSymbol(string tradeSymbol)
        {
            bool IsN = false;

            // Same two-step check by trade symbol. Passing "1" again avoids calling back into this
            // method.
            string xqSymbol = GetXQSymbolByTradeSymbol(tradeSymbol, "1");
            DJFutureSymbolInfo info = GetSymbolInfoByXQSymbol(xqSymbol);
            IsN = info != null && IsExchTypeNByFlowGroup(info.FlowGroup);

            if (!IsN)
            {
                xqSymbol = GetXQSymbolByTradeSymbol(tradeSymbol);
                info = GetSymbolInfoByXQSymbol(xqSymbol);
                IsN = info != null && IsExchTypeNByFlowGroup(info.FlowGroup);
            }
            return IsN;
        }

        public bool IsExchTypeNByCommId(string commId)
        {
            bool IsN = false;

            // Appends ".TF" so GetXQSymbolByXQId can strip it. Unknown contract IDs fall back to
            // parsing the symbol out of the ID.
            string id = string.Format("{0}.{1}", commId, "TF");
            string xqSymbol = GetXQSymbolByXQId(id);
            DJFutureSymbolInfo info = GetSymbolInfoByXQSymbol(xqSymbol);
            IsN = info != null && IsExchTypeNByFlowGroup(info.FlowGroup);
            
            return IsN;
        }

        public Dictionary<string, Dictionary<string, string>> GetOtherTradeTime()
        {
            // Groups trade symbols by trading window. Each key has the form
            // "tag_startend_session", and each value is the set of trade symbols sharing that
            // window.
            Dictionary<string, Dictionary<string, string>> result = new Dictionary<string, Dictionary<string, string>>();
            string strToday = FenroDex.GetCurrentDate(EnumDateType.DateTime);

            Hashtable source1 = m_symbolInfos;
            foreach (DictionaryEntry de in source1)
            {
                string tag = string.Empty;
                string prodID = string.Empty;//商品名称

                DJFutureSymbolInfo item = de.Value as DJFutureSymbolInfo;

                prodID = item.TradeSymbol;

                // Products without a TradeSymbol, for example entries filled only by source "2",
                // are skipped.
                if (!string.IsNullOrEmpty(prodID))
                {
                    // Type "F" products get tag "3"; every other type gets "4".
                    tag = item.Type == "F" ? "3" : "4";

                    string session = string.Empty;
                    foreach (KeyValuePair<int, string[]> tradeTimeKVP in item.TradeTimes)
                    {

                        session = tradeTimeKVP.Key.ToString();
                        string HMS_start = tradeTimeKVP.Value[0];
                        string HMS_end = tradeTimeKVP.Value[1];

                        string timeKey = string.Format("{0}{1}", HMS_start, HMS_end);
                        // Windows whose start and end join to this one exact string are left out
                        // of the grouping.
                        if (timeKey != "083000134500")
                        {

                            string key = string.Format("{0}_{1}_{2}",
                                tag, timeKey, session);

                            // The per-key dictionary comes from FenroDex.GetDictionaryValue on
                            // result; the trade symbol is both its key and its value, so
                            // duplicates collapse.
                            Dictionary<string, string> prodIDs = FenroDex.GetDictionaryValue<string, Dictionary<string, string>>(result, key);
                            prodIDs[prodID] = prodID;
                        }

                    }

                }

            }

            return result;
        }

        /// <summary>
        /// 是否是自定义期货／期权
        /// </summary>
        /// <param name="tt">交易类型</param>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        public bool IsCust(int tt, string tradeId)
        {
            bool isCust = false;

            // Only EnumTradeType.Option uses the option rule; every other type, All included, uses
            // the futures rule.
            if (tt == (int)EnumTradeType.Option)
            {
                isCust = DJTFEOptionsSymbol.IsCust(tradeId);
            }
            else
            {
                isCust = DJTFEFutureSymbol.IsCust(tradeId);
            }

            return isCust;
        }


        public bool IsCustByTradeSymbol(string tradeSymbol)
        {
            bool isCust = false;

            string xqSymbol =GetXQSymbolByTradeSymbol(tradeSymbol);

            DJFutureSymbolInfo info = GetSymbolInfoByXQSymbol(xqSymbol);

            // True only when the product exists and its Cust value, read from V27 with default 0,
            // is exactly 1.
            isCust = info!=null && info.Cust == 1;

            return isCust;
        }

        public bool IsCustByXQSymbol(string xqSymbol)
        {
            bool isCust = false;

            DJFutureSymbolInfo info = GetSymbolInfoByXQSymbol(xqSymbol);

            // Same test without the trade-symbol mapping step.
            isCust = info != null && info.Cust == 1;

            return isCust;
        }
    }
}
