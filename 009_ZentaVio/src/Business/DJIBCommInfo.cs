/*
 * Loads contract records from several configured XML sources and keeps lookup tables per exchId,
 * each record keyed as Cate_ConId. InitializeService resolves settings from the root, the Dailys
 * node and each Daily, and registers one DJSymbolSource per Daily with the timer service.
 * ProcessCache(exchId) rebuilds that exchange's tables from its DataNode and also fills two
 * cross-exchange maps: exchCode to exchId, and composite symbol strings to exchId. Most lookups
 * first resolve an exchId, then a key, then the record in m_ibCommInfos. Record ids use the form
 * "id.exchCode", split at the last dot.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Text;
using DJEncryption;

using ZentaVio;

namespace ZentaVio.Business
{
    public class DJIBCommToolService : DJSymbolToolService
    {
        /// <summary>
        /// Fallback retry settings used when no config level sets them; changing them before
        /// InitializeService changes the default.
        /// </summary>
        public static int TRYCOUNT = 10;
        public static int TRYWAITTIME = 1000;

        /// <summary>
        /// Cross-exchange map from Symbol_ConId, Exchange_Symbol and Currency_Symbol strings to
        /// exchId; a rebuild adds or overwrites entries but does not clear older ones.
        /// </summary>
        private Hashtable m_symbolToTTs = new Hashtable();
        /// <summary>
        /// Exchange code from each source's config to its exchId, set on every ProcessNode call,
        /// even when that call finds no items.
        /// </summary>
        private Dictionary<String, String> m_exchCodeToExchIDs = new Dictionary<string, string>();
        private Dictionary<String, String> m_xqExchIDToExchIDs = new Dictionary<string, string>();

        /// <summary>
        /// Per exchId: a Hashtable from Cate_ConId key to DJIBCommInfo.
        /// </summary>
        private Dictionary<String, Hashtable> m_ibCommInfos = new Dictionary<string, Hashtable>();
        /// <summary>
        /// Per exchId: ConId to key.
        /// </summary>
        private Dictionary<String, Hashtable> m_conIdToKeys = new Dictionary<string, Hashtable>();
        /// <summary>
        /// Per exchId: the raw ID attribute (without the exchange code) to key.
        /// </summary>
        private Dictionary<String, Hashtable> m_xqIdToKeys = new Dictionary<string, Hashtable>();
        /// <summary>
        /// Per exchId: both Exchange_Symbol and the bare Symbol to key.
        /// </summary>
        private Dictionary<String, Hashtable> m_symbolToKeys = new Dictionary<string, Hashtable>();

        public Dictionary<String, Hashtable> IBCommInfos { get { return m_ibCommInfos; } }
        public Dictionary<String, String> XQExchIDToExchIDs { get { return m_xqExchIDToExchIDs; } }

        public override int InitializeService()
        {
            int rlt = DJErrDefine.E_SUCCESS;
            // Repeated calls return success at once, so sources and timer listeners are not added
            // twice.
            if (IsInit == DJConstant.TRUE)
            {
                rlt = DJErrDefine.E_SUCCESS;
                return rlt;
            }
            FenroDex.Log("DJIBCommToolService Init By \r\n" + FenroDex.GetStackTrace());
            DJTimerService timerS = DJSingleton<DJTimerService>.Instance();

            XmlNode root = Config.ConfNode;
            CheckTimeId = "DJIBCommToolCheck";

            XmlNodeList nodes;

            // Settings resolve root, then Dailys, then each Daily: for example tryCount absent on
            // root gives 10, Dailys tryCount 5 gives 5, and a Daily with 3 uses 3.
            string proxy = FenroDex.GetDataValue(root, "proxy", "");
            string proxyHosts = FenroDex.GetDataValue(root, "proxyHosts", "");
            int tryCount = FenroDex.GetDataValueInt(root, "tryCount", TRYCOUNT.ToString());
            int tryWaitTime = FenroDex.GetDataValueInt(root, "tryWaitTime", TRYWAITTIME.ToString());
            int check = FenroDex.GetDataValueInt(root, "check", "1");
            int log = FenroDex.GetDataValueInt(root, "log", "1");
            int fileCache = FenroDex.GetDataValueInt(root, "fileCache", "1");
            int requestAddCert = FenroDex.GetDataValueInt(root, "requestAddCert", "0");

            root = Config.ConfNode.SelectSingleNode("//Dailys");
            proxy = FenroDex.GetDataValue(root, "proxy", proxy);
            proxyHosts = FenroDex.GetDataValue(root, "proxyHosts", proxyHosts);
            tryCount = FenroDex.GetDataValueInt(root, "tryCount", tryCount.ToString());
            tryWaitTime = FenroDex.GetDataValueInt(root, "tryWaitTime", tryWaitTime.ToString());
            check = FenroDex.GetDataValueInt(root, "check", check.ToString());
            log = FenroDex.GetDataValueInt(root, "log", log.ToString());
            fileCache = FenroDex.GetDataValueInt(root, "fileCache", fileCache.ToString());
            requestAddCert = FenroDex.GetDataValueInt(root, "requestAddCert", requestAddCert.ToString());

            nodes = Config.ConfNode.SelectNodes("//Dailys/Daily");
            for (int i = 0; i < nodes.Count; ++i)
            {
                root = nodes[i];
                string exchId = FenroDex.GetDataValue(root, "exchId", "");
                string timerId = FenroDex.GetDataValue(root, "timer_id", "");

                string _proxy = FenroDex.GetDataValue(root, "proxy", proxy);
                string _proxyHosts = FenroDex.GetDataValue(root, "proxyHosts", proxyHosts);
                int _tryCount = FenroDex.GetDataValueInt(root, "tryCount", tryCount.ToString());
                int _tryWaitTime = FenroDex.GetDataValueInt(root, "tryWaitTime", tryWaitTime.ToString());
                int _check = FenroDex.GetDataValueInt(root, "check", check.ToString());
                int _log = FenroDex.GetDataValueInt(root, "log", log.ToString());
                int _fileCache = FenroDex.GetDataValueInt(root, "fileCache", fileCache.ToString());
                int _requestAddCert = FenroDex.GetDataValueInt(root, "requestAddCert", requestAddCert.ToString());

                // Merged values are written onto the Daily node before ds.Init(root) receives it;
                // id is set to 0 on every Daily.
                FenroDex.SetAttribute(root, "id", "0");
                FenroDex.SetAttribute(root, "proxy", _proxy);
                FenroDex.SetAttribute(root, "proxyHosts", _proxyHosts);
                FenroDex.SetAttribute(root, "tryCount", _tryCount.ToString());
                FenroDex.SetAttribute(root, "tryWaitTime", _tryWaitTime.ToString());
                FenroDex.SetAttribute(root, "check", _check.ToString());
                FenroDex.SetAttribute(root, "log", _log.ToString());
                FenroDex.SetAttribute(root, "fileCache", _fileCache.ToString());
                FenroDex.SetAttribute(root, "requestAddCert", _requestAddCert.ToString());

                DJSymbolSource ds = new DJSymbolSource();
                ds.LogName = "ib";
                ds.Init(root);
                Sources.Add(exchId, ds);
                timerS.AddTimeListen(root, this);
            }
            // Base initialization runs only after all Daily sources are registered.
            return base.InitializeService();
        }
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJIBCommToolService ");
            GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            Sources.GetCommInfo(mesg, type);
            mesg.AppendFormat("</DJIBCommToolService>");
            return DJErrDefine.E_SUCCESS;
        }

        public override int ProcessCache(String exchId)
        {
            // E_FAILURE when exchId has no source; otherwise ProcessNode's item count, 0 for an
            // empty load.
            int rlt = DJErrDefine.E_FAILURE;
            DJSymbolSource source = GetSymbolSource(exchId);
            if (source != null)
            {
                rlt = ProcessNode(source);
            }
            return rlt;
        }

        private int ProcessNode(DJSymbolSource source)
        {
            int size = 0;
            // Built fresh so lookups see the old complete tables until the swap at the end.
            Hashtable xqtnInfos = new Hashtable();
            Hashtable conIdToKeys = new Hashtable();
            Hashtable xqIdToTNkeys = new Hashtable();
            Hashtable symbolToKeys = new Hashtable();

            String exchId = source.ExchId;
            XmlNode dataNode = source.DataNode;

            // All four per-exchange tables are created together, so lookups that check only
            // m_ibCommInfos can index the other three by the same exchId without a missing-key
            // exception.
            if (!m_ibCommInfos.ContainsKey(exchId))
            {
                m_ibCommInfos[exchId] = new Hashtable();
            }
            if (!m_conIdToKeys.ContainsKey(exchId))
            {
                m_conIdToKeys[exchId] = new Hashtable();
            }
            if (!m_xqIdToKeys.ContainsKey(exchId))
            {
                m_xqIdToKeys[exchId] = new Hashtable();
            }
            if (!m_symbolToKeys.ContainsKey(exchId))
            {
                m_symbolToKeys[exchId] = new Hashtable();
            }
            string exchCode = FenroDex.GetDataValue(source.ConfigNode, "exchCode");
            m_exchCodeToExchIDs[exchCode] = exchId;
            // "//Item" is absolute and selects every Item element in the document that owns
            // dataNode.
            XmlNodeList nl = dataNode.SelectNodes("//Item");
            for (int i = 0; i < nl.Count; ++i)
            {
                dataNode = nl[i];
                // Exch is split at its last dot: "ABC.XYZ" gives Symbol "ABC" and Exchange "XYZ";
                // a value with no dot gives Symbol "" and Exchange equal to the whole string.
                string exch = FenroDex.GetDataValue(dataNode, "Exch");
                string id = FenroDex.GetDataValue(dataNode, "ID");
                string symbol = GetCommIdByXQId(exch);
                string id_ex = GetExchCodeByXQId(exch);
                DJIBCommInfo tnInfo = new DJIBCommInfo();
                tnInfo.ExchId = exchId;
                // XQId joins the raw ID with this source's exchCode: ID "42" and exchCode "E1"
                // give "42.E1", the form GetIBCommInfoDataByXQId splits again.
                tnInfo.XQId = String.Format("{0}.{1}", id, exchCode);
                tnInfo.Cate = FenroDex.GetDataValue(dataNode, "Type", "");
                tnInfo.Exchange = id_ex;
                tnInfo.Symbol = symbol;
                tnInfo.Name = FenroDex.GetDataValue(dataNode, "Name", "");
                // ConId comes from the CondID attribute.
                tnInfo.ConId = FenroDex.GetDataValue(dataNode, "CondID", "");
                tnInfo.Currency = FenroDex.GetDataValue(dataNode, "CU", "");
                // Key joins Type and ConId: Type "STK" and CondID "9" give "STK_9";
                // GetIBCommInfoDataByConId(exchId, cate, conId) rebuilds the same string.
                tnInfo.Key = String.Format("{0}_{1}", tnInfo.Cate, tnInfo.ConId);
                Dictionary<String, String> priceTypes = new Dictionary<string, string>();
                // OrderTypes is comma-separated; storing each entry as both key and value
                // collapses duplicates into a set.
                string temp = FenroDex.GetDataValue(dataNode, "OrderTypes");
                string[] pts = FenroDex.GetStringSplitArray(temp, ',');
                for (int j = 0; j < pts.Length; ++j)
                {
                    temp = pts[j];
                    priceTypes[temp] = temp;
                }
                tnInfo.PriceTypes = priceTypes;


                // Repeated keys keep the last item, and the item count below still includes the
                // overwritten ones.
                xqtnInfos[tnInfo.Key] = tnInfo;


                conIdToKeys[tnInfo.ConId] = tnInfo.Key;

                xqIdToTNkeys[id] = tnInfo.Key;

                // Both forms point to the same key; a bare symbol shared by two exchanges within
                // one source keeps only the last item.
                String key = String.Format("{0}_{1}", tnInfo.Exchange, tnInfo.Symbol);
                symbolToKeys[key] = tnInfo.Key;
                symbolToKeys[tnInfo.Symbol] = tnInfo.Key;

                String key2 = String.Format("{0}_{1}", tnInfo.Symbol, tnInfo.ConId);
                // These entries go into the shared map, so a later source producing the same
                // string takes it over. Exchange_Symbol and Currency_Symbol use one format, so a
                // currency equal to an exchange code lands on the same entry.
                m_symbolToTTs[key2] = exchId;

                m_symbolToTTs[key] = exchId;

                string key3 = String.Format("{0}_{1}", tnInfo.Currency, tnInfo.Symbol);
                m_symbolToTTs[key3] = exchId;

            }
            // An empty load keeps the previous tables for this exchId instead of clearing them.
            if (nl.Count > 0)
            {
                m_ibCommInfos[exchId] = xqtnInfos;
                m_conIdToKeys[exchId] = conIdToKeys;
                m_xqIdToKeys[exchId] = xqIdToTNkeys;
                m_symbolToKeys[exchId] = symbolToKeys;

                size = nl.Count;
            }
            return size;
        }

        /// <summary>
        /// Returns the text before the last dot: "a.b.c" gives "a.b", and a value with no dot gives
        /// "".
        /// </summary>
        public String GetCommIdByXQId(string xqId)
        {
            String rlt = String.Empty;
            int idx = xqId.LastIndexOf('.');
            if (idx >= 0)
            {
                rlt = xqId.Substring(0, idx);
            }
            return rlt;
        }

        /// <summary>
        /// Returns the text after the last dot; with no dot LastIndexOf is -1, so Substring(0)
        /// returns the whole string.
        /// </summary>
        public String GetExchCodeByXQId(string xqId)
        {
            int idx = xqId.LastIndexOf('.');
            return xqId.Substring(idx + 1);
        }


        /// <summary>
        /// Null when exchId is unknown or the key is absent, because the Hashtable indexer yields
        /// null for a missing key and "as" yields null for a non-matching type.
        /// </summary>
        public DJIBCommInfo GetIBCommInfoData(String exchId, string key)
        {
            DJIBCommInfo rlt = null;
            if (m_ibCommInfos.ContainsKey(exchId))
            {
                rlt = m_ibCommInfos[exchId][key] as DJIBCommInfo;
            }
            return rlt;
        }

        public DJIBCommInfo GetIBCommInfoDataByConId(String exchId, string cate, string conId)
        {
            DJIBCommInfo rlt = null;
            if (m_ibCommInfos.ContainsKey(exchId))
            {
                // Builds the Cate_ConId key directly, skipping m_conIdToKeys, so the record's
                // category must be known.
                string key = String.Format("{0}_{1}", cate, conId);
                rlt = GetIBCommInfoData(exchId, key);
            }
            return rlt;
        }

        public DJIBCommInfo GetIBCommInfoDataByConId(String exchId, string conId)
        {
            DJIBCommInfo rlt = null;
            if (m_ibCommInfos.ContainsKey(exchId))
            {
                // Resolves through m_conIdToKeys, so when one ConId appears under two categories
                // the last item loaded wins.
                string key = FenroDex.GetDataValue(m_conIdToKeys[exchId], conId);
                rlt = GetIBCommInfoData(exchId, key);
            }
            return rlt;
        }

        public DJIBCommInfo GetIBCommInfoDataBySymbol(string exchId, String exchange, string symbol)
        {
            DJIBCommInfo rlt = null;
            if (m_ibCommInfos.ContainsKey(exchId))
            {
                // Matches the Exchange_Symbol entries stored by ProcessNode.
                string key = String.Format("{0}_{1}", exchange, symbol);
                key = FenroDex.GetDataValue(m_symbolToKeys[exchId], key);
                rlt = GetIBCommInfoData(exchId, key);
            }
            return rlt;
        }

        public DJIBCommInfo GetIBCommInfoDataBySymbol(string exchId, string symbol)
        {
            DJIBCommInfo rlt = null;
            if (m_ibCommInfos.ContainsKey(exchId))
            {
                // Matches the bare-symbol entries, which keep only the last item per symbol.
                string key = FenroDex.GetDataValue(m_symbolToKeys[exchId], symbol);
                rlt = GetIBCommInfoData(exchId, key);
            }
            return rlt;
        }

        public DJIBCommInfo GetIBCommInfoDataBySymbolExchange(string exchange, string symbol)
        {
            // The exchId comes from the shared Exchange_Symbol entry, then the record is looked up
            // in that exchange's tables.
            String exchId = GetExchIdBySymbolExchange(exchange, symbol);
            return GetIBCommInfoDataBySymbol(exchId, exchange, symbol);
        }
        public DJIBCommInfo GetIBCommInfoDataBySymbolCurrency(string currency, string symbol)
        {
            // Passing the currency as the first part matches the Currency_Symbol entries, which
            // share the Exchange_Symbol format; the record is then found by bare symbol.
            String exchId = GetExchIdBySymbolExchange(currency, symbol);
            return GetIBCommInfoDataBySymbol(exchId, symbol);
        }

        public DJIBCommInfo GetIBCommInfoDataByXQId(string xqId)
        {
            DJIBCommInfo rlt = null;

            // This depends on m_exchCodeToExchIDs, which ProcessNode fills per source. An unmatched
            // code yields an empty exchId and a null result.
            String exchCode = GetExchCodeByXQId(xqId);
            // For "42.E1", exchCode is "E1" and id is "42"; the id then maps to a key through
            // m_xqIdToKeys for the resolved exchId.
            String id = GetCommIdByXQId(xqId);
            String exchId = FenroDex.GetDataValue(m_exchCodeToExchIDs, exchCode);
            if (!String.IsNullOrEmpty(exchId) && m_xqIdToKeys.ContainsKey(exchId))
            {
                string key = FenroDex.GetDataValue(m_xqIdToKeys[exchId], id);
                rlt = GetIBCommInfoData(exchId, key);
            }
            return rlt;
        }

        public string GetExchIdBySymbolConId(string symbol, string conId)
        {
            // Matches the Symbol_ConId entries in m_symbolToTTs.
            string key3 = String.Format("{0}_{1}", symbol, conId);
            return FenroDex.GetDataValue(m_symbolToTTs, key3);
        }

        public string GetExchIdBySymbolExchange(string exchange, string symbol)
        {
            // Matches both Exchange_Symbol and Currency_Symbol entries, since both use this
            // format.
            string key3 = String.Format("{0}_{1}", exchange, symbol);
            return FenroDex.GetDataValue(m_symbolToTTs, key3);
        }

        /// <summary>
        /// Looks the record up by Cate_ConId; returns "" when no record matches.
        /// </summary>
        public string GetCommName(String exchId, string cate, string conId)
        {
            string rlt = String.Empty;
            DJIBCommInfo tnInfo = GetIBCommInfoDataByConId(exchId, cate, conId);
            if (tnInfo != null)
            {
                rlt = FenroDex.GetDataValue(tnInfo.Name, "");
            }
            return rlt;
        }
        /// <summary>
        /// Same lookup as GetCommName, returning the currency read from the CU attribute.
        /// </summary>
        public string GetCommCurrency(String exchId, string cate, string conId)
        {
            string rlt = String.Empty;
            DJIBCommInfo tnInfo = GetIBCommInfoDataByConId(exchId, cate, conId);
            if (tnInfo != null)
            {
                rlt = FenroDex.GetDataValue(tnInfo.Currency, "");
            }
            return rlt;
        }
    }


    /// <summary>
    /// One contract record built by ProcessNode; PriceTypes holds the order types as a set with
    /// each key equal to its value.
    /// </summary>
    public class DJIBCommInfo
    {
        public String Key = String.Empty;

        public String ExchId = String.Empty;
        public String XQId = String.Empty;
        public String Cate = String.Empty;
        public String Exchange = String.Empty;
        public String Symbol = String.Empty;
        public String Name = String.Empty;
        public String ConId = String.Empty;
        public String Currency = string.Empty;

        public Dictionary<String, String> ExchIDDirs = new Dictionary<string, string>();
        public Dictionary<String, String> ConIDs = new Dictionary<string, string>();
        public Dictionary<String, String> PriceTypes = new Dictionary<string, string>();

    }

    /// <summary>
    /// Settings record for a source with a second set of daily fields; RemoteDataOK1 defaults to
    /// TRUE while RemoteDataOK defaults to FALSE, and LastUpdateTime is set when the object is
    /// created.
    /// </summary>
    public class DJIBCommInfoSource
    {
        public int TryCount;
        public int TryWaitTime;
        public int LastUpdateCount;
        public string ExpireTime = String.Empty;
        public string ExpireTime1 = String.Empty;

        public string TimerId = String.Empty;
        public string ExchId = String.Empty;
        public string ExchCode = String.Empty;
        public string Daily = String.Empty;
        public string Daily1 = String.Empty;
        public string DailyHosts = String.Empty;
        public string DailyHosts1 = String.Empty;
        public string Quote = String.Empty;
        public string QuoteHosts = String.Empty;
        public string BatchQuote = String.Empty;
        public string BatchQuoteHosts = String.Empty;
        public string Proxy = String.Empty;
        public string ProxyHosts = String.Empty;
        public DateTime LastUpdateTime = DateTime.Now;
        public string CheckSum = String.Empty;
        public int Check = DJConstant.FALSE;
        public int RemoteDataOK = DJConstant.FALSE;

        public string CheckSum1 = String.Empty;
        public int Check1 = DJConstant.FALSE;
        public int RemoteDataOK1 = DJConstant.TRUE;
    }
}
