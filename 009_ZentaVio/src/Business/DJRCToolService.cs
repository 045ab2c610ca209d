/*
 * Loads instrument records for each exchange from downloaded XML and answers lookups between the
 * exchange's own symbol (the ID field) and a trade id. InitializeService builds download settings
 * from three config levels. It then registers one source for each Daily node and one for each Url
 * child, each with a timer listener. When ProcessCache runs for an exchange, ProcessNode reads
 * source "0" as the current list and source "1" as the previous list, builds DJRCTool objects into
 * spare tables, and swaps them in only when at least one Item was read. Lookups read the
 * swapped-in tables, except m_tradeIdTools, which is one table shared by all exchanges.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Collections;

namespace ZentaVio.Business
{
    /// <summary>
    /// Keeps two views of the same DJRCTool objects for each exchange: one keyed by ID and one
    /// keyed by trade id, each also stored under an upper-case alias.
    /// </summary>
    public class DJRCToolService : DJSymbolToolService
    {
        /// <summary>
        /// 尝试次数
        /// </summary>
        public static int TRYCOUNT = 10; //设定下载尝试次数

        /// <summary>
        /// 尝试等待时间
        /// </summary>
        public static int TRYWAITTIME = 1000;  //设定下载尝试等待时间毫秒

        //exchId,(xqCode,rcTool data)
        private Dictionary<string,Hashtable> m_rcTools = new Dictionary<string,Hashtable>();
        /// <summary>
        /// Spare ID tables, one per exchange. ProcessNode fills the spare and swaps it with the
        /// m_rcTools entry, so after each load with data the two dictionaries trade places for that
        /// exchange.
        /// </summary>
        private Dictionary<string, Hashtable> m_tempRcTools = new Dictionary<string, Hashtable>();
        //exhchId,(tradeId,rcTool data)
        private Dictionary<string, Hashtable> m_rcTradeIdTools = new Dictionary<string, Hashtable>();
        /// <summary>
        /// Swap partner for m_rcTradeIdTools, keyed by trade id, the upper-cased trade id, and the
        /// OrgID or the trade id's part before its last dot.
        /// </summary>
        private Dictionary<string, Hashtable> m_tempRcTradeIdTools = new Dictionary<string, Hashtable>();

        /// <summary>
        /// Maps trade id to DJRCTool for all exchanges. It is not double-buffered: each load only
        /// adds or overwrites keys, so a key from an earlier load keeps resolving to the tool
        /// stored then.
        /// </summary>
        private Hashtable m_tradeIdTools = new Hashtable();
        public override int InitializeService()
        {
            int nRet = (int) ErrorCode.EC_SUCCESS;
            // Once IsInit reports success, the call returns at once without registering sources or
            // timer listeners again.
            if (IsInit == (int)INIT_STATUS.IS_INIT_SUCCESS)
            {
                nRet = (int)ErrorCode.EC_SUCCESS;
                return nRet;
            }
            FenroDex.Log("DJRCToolService Init By \r\n"+FenroDex.GetStackTrace(), 10);
            DJTimerService timer = DJSingleton<DJTimerService>.Instance();
            XmlNode daily = Config.ConfNode;
            CheckTimeId = "DJRCToolCheck";
            
            
            XmlNodeList dailys;
            // Settings resolve in three levels. The root config node comes first, the //Dailys
            // node overrides it, and each Daily node overrides both. TRYCOUNT, TRYWAITTIME, check
            // 1, log 1, fileCache 1 and requestAddCert 0 are the fallbacks passed at the first
            // level.
            string strProxy = FenroDex.GetDataValue(daily, "proxy", string.Empty);
            string strHosts = FenroDex.GetDataValue(daily, "proxyHosts", string.Empty);
            int tryCount = FenroDex.GetDataValueInt(daily, "tryCount", TRYCOUNT.ToString());
            int tryWaitTime = FenroDex.GetDataValueInt(daily, "tryWaitTime", TRYWAITTIME.ToString());
            int check = FenroDex.GetDataValueInt(daily, "check", "1");
            int log = FenroDex.GetDataValueInt(daily, "log", "1");
            int fileCache = FenroDex.GetDataValueInt(daily, "fileCache", "1");
            int requestAddCert = FenroDex.GetDataValueInt(daily, "requestAddCert", "0");

            daily = Config.ConfNode.SelectSingleNode("//Dailys");
            strProxy = FenroDex.GetDataValue(daily, "proxy", strProxy);
            strHosts = FenroDex.GetDataValue(daily, "proxyHosts", strHosts);
            tryCount = FenroDex.GetDataValueInt(daily, "tryCount", tryCount.ToString());
            tryWaitTime = FenroDex.GetDataValueInt(daily, "tryWaitTime", tryWaitTime.ToString());
            check = FenroDex.GetDataValueInt(daily, "check", check.ToString());
            log = FenroDex.GetDataValueInt(daily, "log", log.ToString());
            fileCache = FenroDex.GetDataValueInt(daily, "fileCache", fileCache.ToString());
            requestAddCert = FenroDex.GetDataValueInt(daily, "requestAddCert", requestAddCert.ToString());

            dailys = Config.ConfNode.SelectNodes("//Dailys/Daily");
            for (int i = 0; i < dailys.Count; i++)
            {
                daily = dailys[i];
                

                string exchId = FenroDex.GetDataValue(daily, "exchId", string.Empty);
                string timerId = FenroDex.GetDataValue(daily, "timer_id", string.Empty);
                string proxy = FenroDex.GetDataValue(daily, "proxy", strProxy);
                string hosts = FenroDex.GetDataValue(daily, "proxyHosts", strHosts);
                int tc = FenroDex.GetDataValueInt(daily, "tryCount", tryCount.ToString());
                int wt = FenroDex.GetDataValueInt(daily, "tryWaitTime", tryWaitTime.ToString());
                int ck = FenroDex.GetDataValueInt(daily, "check", check.ToString());
                int l = FenroDex.GetDataValueInt(daily, "log", log.ToString());
                int fc = FenroDex.GetDataValueInt(daily, "fileCache", fileCache.ToString());
                int rac = FenroDex.GetDataValueInt(daily, "requestAddCert", requestAddCert.ToString());

                // Each Daily itself becomes the source with id "0", which ProcessCache uses as the
                // current symbol list.
                FenroDex.SetAttribute(daily, "id", "0");

                // Writing the resolved values back onto the Daily lets source.Init and the timer
                // read everything from the node, and the Url clones made below inherit the same
                // values.
                FenroDex.SetAttribute(daily, "proxy", proxy);
                FenroDex.SetAttribute(daily, "proxyHosts", hosts);
                FenroDex.SetAttribute(daily, "tryCount", tc.ToString());
                FenroDex.SetAttribute(daily, "tryWaitTime", wt.ToString());
                FenroDex.SetAttribute(daily, "check", ck.ToString());
                FenroDex.SetAttribute(daily, "log", l.ToString());
                FenroDex.SetAttribute(daily, "fileCache", fc.ToString());
                FenroDex.SetAttribute(daily, "requestAddCert", rac.ToString());
                DJSymbolSource source = new DJSymbolSource();
                source.LogName = "rcTool";
                source.Init(daily);
                // Sources.Add keeps the first source registered for an exchId and id, so a second
                // Daily with the same exchId does not replace the first one's source "0".
                Sources.Add(exchId, source);
                timer.AddTimeListen(daily, this);

                // Each Url child becomes its own source: a deep copy of the already-updated Daily
                // with id j+1. For example, the second Url under a Daily with timer_id "rc" gets
                // id "2" and timer_id "rc_2".
                XmlNodeList urls = daily.SelectNodes("Url");
                string upperExchId = FenroDex.GetDataValue(daily, "exchId", string.Empty);
                string upperTimerId = FenroDex.GetDataValue(daily, "timer_id", string.Empty);
                for (int j = 0; j < urls.Count; j++)
                {
                    XmlNode urlNode = urls[j];
                    string url = FenroDex.GetDataValue(urlNode, "url", string.Empty);
                    string thosts = FenroDex.GetDataValue(urlNode, "hosts", string.Empty);

                    // The clone replaces urlNode, so url and hosts must be read from the Url
                    // element before this line. The clone also carries the Daily's own Url
                    // children.
                    urlNode = daily.CloneNode(true);
                    string id = (j + 1).ToString();
                    FenroDex.SetAttribute(urlNode, "id", id);
                    FenroDex.SetAttribute(urlNode, "timer_id", string.Format("{0}_{1}", upperTimerId, id));
                    FenroDex.SetAttribute(urlNode, "hosts", thosts);
                    FenroDex.SetAttribute(urlNode, "url", url);
                    source = new DJSymbolSource();
                    source.LogName = "rcTool";
                    source.Init(urlNode);
                    // The source with id "1", the first Url, is the one ProcessCache passes as the
                    // previous list, so it supplies PreClose, LotSize and Data1s.
                    Sources.Add(upperExchId, source);
                    timer.AddTimeListen(urlNode, this);
                }
            }
            
            return base.InitializeService();
        }
        /// <summary>
        /// Appends an XML-like status element: monitor attributes from GetMonitorInfo go inside the
        /// opening tag, then every registered source's info follows inside a Dailys element.
        /// </summary>
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJRCToolService ");
            GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            Sources.GetCommInfo(mesg,type);
            mesg.AppendFormat("</DJRCToolService>");
            return (int)ErrorCode.EC_SUCCESS;
        }
        /// <summary>
        /// Ignores type and reports success without touching any table.
        /// </summary>
        public int RefreshItem(string type)
        {
            return (int)ErrorCode.EC_SUCCESS;
        }
        /// <summary>
        /// Returns the number of current Items loaded, or 0 when nothing was loaded and the tables
        /// were kept. Source "1" may be absent, in which case GetSource gives null and the load
        /// runs without previous data.
        /// </summary>
        public override int ProcessCache(string exchId)
        {
            int nRet = (int) ErrorCode.EC_COMMERROR;
            DJSymbolSource source0 = Sources.GetSource(exchId, "0");
            DJSymbolSource source1 = Sources.GetSource(exchId, "1");
            nRet = ProcessNode(source0,source1);
            return nRet;
        }

        private int ProcessNode(DJSymbolSource source0 , DJSymbolSource source1) 
        {
            int nRet = 0;
            XmlNode node = null;
            XmlNodeList nodes = null;
            string exchId = source0.ExchId;
            XmlNode cur = source0.DataNode;
            XmlNode preCur = source1 == null ? null : source1.DataNode; //先收盘
            // Tables for an exchange are created on its first load even if that load reads no
            // Items, so IsSupportExchId returns true from then on.
            if (!m_rcTools.ContainsKey(exchId))
            {
                m_rcTools[exchId] = new Hashtable();
                m_tempRcTools[exchId] = new Hashtable();
            }
            if (!m_rcTradeIdTools.ContainsKey(exchId))
            {
                m_rcTradeIdTools[exchId] = new Hashtable();
                m_tempRcTradeIdTools[exchId] = new Hashtable();
            }

            // rcTools and rcTradeIdTools are the live tables. They are held here so they can
            // become the spares after the swap.
            Hashtable rcTools = m_rcTools[exchId];
            Hashtable rcTempTools = m_tempRcTools[exchId];
            Hashtable rcTradeIdTools = m_rcTradeIdTools[exchId];
            Hashtable rcTempTradeIdTools = m_tempRcTradeIdTools[exchId];
            Dictionary<string, string> preCloses = new Dictionary<string, string>();
            Dictionary<string, string> lotSizes = new Dictionary<string, string>();
            Dictionary<string, Hashtable> datas = new Dictionary<string, Hashtable>();
            // Indexes the previous list by ID: V2 becomes PreClose, V5 becomes LotSize, and the
            // whole Item becomes Data1s of the current Item with the same ID. A later Item with a
            // repeated ID overwrites an earlier one.
            if (preCur != null)
            {
                // An XPath starting with "//" searches the whole document the node belongs to, not
                // only the nodes below preCur.
                nodes = preCur.SelectNodes("//Item");

                for (int i = 0; i < nodes.Count; i++)
                {
                    node = nodes[i];
                    string id = FenroDex.GetDataValue(node, "ID", string.Empty);
                    string preClose = FenroDex.GetDataValue(node, "V2", string.Empty);
                    string lotSize = FenroDex.GetDataValue(node, "V5", string.Empty);

                    preCloses[id] = preClose;
                    lotSizes[id] = lotSize;
                    datas[id] = FenroDex.CreateHashTableFormNode(node);
                }
            }
            if (cur != null)
            {
                // Both spare buffers are cleared before they are refilled.
                rcTempTools.Clear();
                rcTempTradeIdTools.Clear();

                nodes = cur.SelectNodes("//Item");
                for (int i = 0; i < nodes.Count; i++)
                {
                    node = nodes[i];
                    string xqCode = FenroDex.GetDataValue(node, "CU", string.Empty);
                    string currency = FenroDex.GetDataValue(node, "CUEN", string.Empty);
                    DJRCTool tool = new DJRCTool();
                    tool.ExchId = exchId;
                    tool.XQSymbol = FenroDex.GetDataValue(node, "ID", string.Empty);
                    tool.Name = FenroDex.GetDataValue(node, "Name", string.Empty);
                    // Currency falls back to the CU value when CUEN is empty.
                    tool.Currency = string.IsNullOrEmpty(currency) ? xqCode : currency;
                    // An ID missing from the previous list gets the defaults passed here: LotSize
                    // "1" and an empty PreClose.
                    tool.LotSize = FenroDex.GetDataValue(lotSizes, tool.XQSymbol, "1");
                    tool.PreClose = FenroDex.GetDataValue(preCloses, tool.XQSymbol, string.Empty);
                    // Exch holds the trade id, and its part after the last dot is the exchange
                    // code. "AB.CD" gives TradeSymbol "AB" and ExchCode "CD"; "AB" gives
                    // TradeSymbol "AB" and leaves ExchCode as constructed.
                    string tradeId = FenroDex.GetDataValue(node, "Exch", string.Empty);
                    int pTIDIndex = tradeId.LastIndexOf('.');
                    if (pTIDIndex >= 0)
                    {
                        tool.TradeSymbol = tradeId.Substring(0, pTIDIndex);
                        tool.ExchCode = tradeId.Substring(pTIDIndex + 1);
                    }
                    else
                    {
                        tool.TradeSymbol = tradeId;
                    }
                    tool.Datas = FenroDex.CreateHashTableFormNode(node);
                    if (datas.ContainsKey(tool.XQSymbol))
                    {
                        tool.Data1s = datas[tool.XQSymbol];
                    }
                    // Hashtable keys compare case-sensitively by default. The upper-case alias
                    // lets upper-case queries match, but a mixed-case query matches only the exact
                    // ID.
                    rcTempTools[tool.XQSymbol] = tool;
                    rcTempTools[tool.XQSymbol.ToUpper()] = tool;

                    // Trade id keys follow the same pattern, and a later Item with the same trade
                    // id replaces the earlier tool under that key.
                    rcTempTradeIdTools[tradeId] = tool;
                    rcTempTradeIdTools[tradeId.ToUpper()] = tool;

                    m_tradeIdTools[tradeId] = tool;

                    // A second trade id key comes from OrgID, or from the trade id before its last
                    // dot when OrgID is empty. In the shared table that key is suffixed with this
                    // exchId. For Exch "AB.CD", no OrgID and exchId "5", the keys here are "AB.CD"
                    // and "AB", and in m_tradeIdTools "AB.CD" and "AB.5".
                    string orgTradeId = FenroDex.GetDataValue(node, "OrgID", string.Empty);
                    if (!string.IsNullOrEmpty(orgTradeId))
                    {
                        rcTempTradeIdTools[orgTradeId] = tool;
                        rcTempTradeIdTools[orgTradeId.ToUpper()] = tool;
                        m_tradeIdTools[orgTradeId + "." + exchId] = tool;
                    }
                    else
                    {
                        //默认为tradeId第一段
                        if (pTIDIndex >= 0)
                        {
                            orgTradeId = tradeId.Substring(0, pTIDIndex);
                            rcTempTradeIdTools[orgTradeId] = tool;
                            rcTempTradeIdTools[orgTradeId.ToUpper()] = tool;
                            m_tradeIdTools[orgTradeId + "." + exchId] = tool;
                        }
                    }
                }
                // Swapping only after at least one Item keeps the previous tables when a download
                // yields nothing. The old live tables become the spares and are cleared the next
                // time ProcessNode gets a data node. So a table obtained earlier through
                // GetRCTools or GetRCTradeIdTools is emptied and refilled one load after it was
                // replaced.
                if (nodes.Count > 0)
                {
                    m_rcTools[exchId] = rcTempTools;
                    m_tempRcTools[exchId] = rcTools;
                    m_rcTradeIdTools[exchId] = rcTempTradeIdTools;
                    m_tempRcTradeIdTools[exchId] = rcTradeIdTools;
                    nRet = nodes.Count;
                }
            }
            return nRet;
        }

        /// <summary>
        /// Exact-key lookup in the shared table, whose keys are the Exch values and OrgID-or-prefix
        /// plus "." plus exchId. An unknown key yields null.
        /// </summary>
        public DJRCTool GetRCToolByTradeId(string tradeId) 
        {
            return m_tradeIdTools[tradeId] as DJRCTool;
        }

        /// <summary>
        /// Same lookup as GetRCToolByTradeId, returning an empty string when the trade id is
        /// unknown.
        /// </summary>
        public string GetXQSymbolByTradeId(string tradeId)
        {
            string xqSymbol = string.Empty;
            DJRCTool rcTool = m_tradeIdTools[tradeId] as DJRCTool;
            if (rcTool != null)
            {
                xqSymbol = rcTool.XQSymbol;
            }
            return xqSymbol;

        }

        /// <summary>
        /// GetSymbolByXQId cuts the xqId at its last dot, so only the leading part must equal a
        /// stored ID key. The trade id is rebuilt as TradeSymbol.ExchCode; when ExchCode is empty
        /// it is TradeSymbol alone and the case is logged. An empty result means the exchange or
        /// symbol is unknown.
        /// </summary>
        public string GetTradeIdByXQId(string exchId, string xqId)
        {
            string tradeId = string.Empty;
            string xqSymbol = GetSymbolByXQId(xqId);
            if (m_rcTools.ContainsKey(exchId))
            {
                DJRCTool rcTool = m_rcTools[exchId][xqSymbol] as DJRCTool;
                if (rcTool != null)
                {
                    if (!string.IsNullOrEmpty(rcTool.ExchCode))
                    {
                        tradeId = string.Format("{0}.{1}", rcTool.TradeSymbol, rcTool.ExchCode);
                    }
                    else
                    {
                        tradeId = string.Format("{0}", rcTool.TradeSymbol);
                        FenroDex.Log("DJRCToolService::GetTradeIdByXQId Error,exchID:["+exchId+"] symbol:["+xqSymbol+"] exchCode:["+rcTool.ExchCode+"]", 10);
                    }
                    
                }
            }
            return tradeId;
        }
        /// <summary>
        /// Resolves the symbol the same way as GetTradeIdByXQId and returns the tool's currency, or
        /// an empty string.
        /// </summary>
        public string GetCurrencyByXQId(string exchId, string xqId)
        {
            string currency = string.Empty;
            string xqSymbol = GetSymbolByXQId(xqId);
            if (m_rcTools.ContainsKey(exchId))
            {
                DJRCTool rcTool = m_rcTools[exchId][xqSymbol] as DJRCTool;
                if (rcTool != null)
                {
                    currency = rcTool.Currency;
                }
            }
            return currency;
        }
        /// <summary>
        /// Looks up the shared trade id table and returns an empty string when the key is unknown.
        /// </summary>
        public string GetCurrencyByTradeId(string tradeId)
        {
            string currency = string.Empty;
            DJRCTool rcTool = m_tradeIdTools[tradeId] as DJRCTool;
            if (rcTool != null)
            {
                currency = rcTool.Currency;
            }
            return currency;
        }
        /// <summary>
        /// Same symbol resolution as GetTradeIdByXQId, returning the Name field or an empty string.
        /// </summary>
        public string GetCommNameByXQId(string exchId, string xqId)
        {
            string commName = string.Empty;
            string xqSymbol = GetSymbolByXQId(xqId);
            if (m_rcTools.ContainsKey(exchId))
            {
                DJRCTool rcTool = m_rcTools[exchId][xqSymbol] as DJRCTool;
                if (rcTool != null)
                {
                    commName = rcTool.Name;
                }
            }
            return commName;
        }
        public string GetCommNameByTradeId(string tradeId)
        {
            string commName = string.Empty;
            DJRCTool rcTool = m_tradeIdTools[tradeId] as DJRCTool;
            if (rcTool != null)
            {
                commName = rcTool.Name;
            }
            return commName;
        }

        /// <summary>
        /// True once ProcessNode has run for the exchange, even if that load had no Items.
        /// </summary>
        public bool IsSupportExchId(string exchId)
        {
            bool bRet = false;
            if (m_rcTools.ContainsKey(exchId))
            {
                bRet = true;
            }
            return bRet;
        }
        /// <summary>
        /// Cuts the id at its last dot with GetSubstring. Null, empty, dot-free ids and ids whose
        /// last dot is the first character come back unchanged.
        /// </summary>
        private string GetSymbolByXQId(string xqId)
        {
            string retSymbol = xqId;
            if ( !string.IsNullOrEmpty(xqId) )
            {
                int index = xqId.LastIndexOf('.');
                if (index > 0)
                {
                    retSymbol = FenroDex.GetSubstring(xqId, 0, index);
                }
            }
            return retSymbol;
        }

        /// <summary>
        /// Unlike the XQId lookups, this needs the exact stored key (the ID or its upper-case form)
        /// and strips no suffix. Returns null when the exchange or the key is absent.
        /// </summary>
        public DJRCTool GetRCTool(string exchId, string xqId)
        {
            DJRCTool rcTool = null;
            if (m_rcTools.ContainsKey(exchId) && m_rcTools[exchId].ContainsKey(xqId))
            {
                Hashtable tbs = m_rcTools[exchId];
                rcTool = tbs[xqId] as DJRCTool;
            }
            return rcTool;
        }

        public DJRCTool GetRCTradeIdTool(string exchId, string tradeId)
        {
            DJRCTool rcTool = null;
            if (m_rcTradeIdTools.ContainsKey(exchId) && m_rcTradeIdTools[exchId].ContainsKey(tradeId))
            {
                Hashtable tbs = m_rcTradeIdTools[exchId];
                rcTool = tbs[tradeId] as DJRCTool;
            }
            return rcTool;
        }

        /// <summary>
        /// Returns the live table, not a copy, or a new empty table for an unknown exchange.
        /// ProcessNode's swap decides how long a returned live table stays filled.
        /// </summary>
        public Hashtable GetRCTools(string exchId)
        {
            Hashtable tbs = new Hashtable();
            if (m_rcTools.ContainsKey(exchId))
            {
                tbs = m_rcTools[exchId];
            }
            return tbs;
        }

        /// <summary>
        /// Same live-table behaviour as GetRCTools, for the trade id view.
        /// </summary>
        public Hashtable GetRCTradeIdTools(string exchId)
        {
            Hashtable tbs = new Hashtable();
            if (m_rcTradeIdTools.ContainsKey(exchId))
            {
                tbs = m_rcTradeIdTools[exchId];
            }
            return tbs;
        }

    }
}
