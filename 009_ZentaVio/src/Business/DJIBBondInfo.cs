/*
 * Loads bond reference records from configured XML sources and indexes them by Conid, with Cusip
 * and Isin tables that map back to that Conid key. InitializeService resolves settings from the
 * config root, then the Dailys node, then each Daily node, creates one DJSymbolSource per Daily
 * and registers the service with the timer service. ProcessCache(exchId) then rebuilds all three
 * tables from that source's DataNode, and the lookup methods read whichever tables were last
 * swapped in. The tables are not kept per exchange, so a rebuild from any source replaces them
 * whole.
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
    public class DJIBBondToolService : DJSymbolToolService
    {
        /// <summary>
        /// Fallback retry settings, used only when no config level sets tryCount or tryWaitTime;
        /// being public static, changing them before InitializeService changes the default for
        /// every later call.
        /// </summary>
        public static int TRYCOUNT = 10;
        public static int TRYWAITTIME = 1000;

        /// <summary>
        /// Keyed by Key, which ProcessNode fills from the Conid attribute.
        /// </summary>
        private Dictionary<String, DJIBBondInfo> m_ibBondInfos = new Dictionary<string, DJIBBondInfo>();
        /// <summary>
        /// Cusip to Conid key; resolving a bond needs a second lookup in m_ibBondInfos.
        /// </summary>
        private Dictionary<String, String> m_ibCusips = new Dictionary<string, string>();
        /// <summary>
        /// Isin to Conid key, used the same way as m_ibCusips.
        /// </summary>
        private Dictionary<String, String> m_ibIsins = new Dictionary<string, string>();
        /// <summary>
        /// Returns the current table object; after a rebuild swaps the field, a caller holding an
        /// earlier reference keeps seeing the old contents.
        /// </summary>
        public Dictionary<String, DJIBBondInfo> IBBondInfos { get { return m_ibBondInfos; } }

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
            FenroDex.Log("DJIBBondToolService Init By \r\n" + FenroDex.GetStackTrace());
            DJTimerService timerS = DJSingleton<DJTimerService>.Instance();

            XmlNode root = Config.ConfNode;
            CheckTimeId = "DJIBBondToolCheck";

            XmlNodeList nodes;

            // First level of settings: attributes on the config root, falling back to the class
            // defaults.
            string proxy = FenroDex.GetDataValue(root, "proxy", "");
            string proxyHosts = FenroDex.GetDataValue(root, "proxyHosts", "");
            int tryCount = FenroDex.GetDataValueInt(root, "tryCount", TRYCOUNT.ToString());
            int tryWaitTime = FenroDex.GetDataValueInt(root, "tryWaitTime", TRYWAITTIME.ToString());
            int check = FenroDex.GetDataValueInt(root, "check", "1");
            int log = FenroDex.GetDataValueInt(root, "log", "1");
            int fileCache = FenroDex.GetDataValueInt(root, "fileCache", "1");
            int requestAddCert = FenroDex.GetDataValueInt(root, "requestAddCert", "0");

            // Second level: attributes on the Dailys node override the root values, and the merged
            // values become the defaults for each Daily.
            root = Config.ConfNode.SelectSingleNode("//Dailys");
            proxy = FenroDex.GetDataValue(root, "proxy", proxy);
            proxyHosts = FenroDex.GetDataValue(root, "proxyHosts", proxyHosts);
            tryCount = FenroDex.GetDataValueInt(root, "tryCount", tryCount.ToString());
            tryWaitTime = FenroDex.GetDataValueInt(root, "tryWaitTime", tryWaitTime.ToString());
            check = FenroDex.GetDataValueInt(root, "check", check.ToString());
            log = FenroDex.GetDataValueInt(root, "log", log.ToString());
            fileCache = FenroDex.GetDataValueInt(root, "fileCache", fileCache.ToString());
            requestAddCert = FenroDex.GetDataValueInt(root, "requestAddCert", requestAddCert.ToString());

            // Third level, one pass per Daily node. For example, tryCount missing on root gives
            // 10, tryCount 5 on Dailys gives 5, and a Daily with tryCount 3 gets 3 while a Daily
            // without it gets 5.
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

                // Resolved values are written onto the Daily node before ds.Init(root) receives
                // it, so the node carries the merged settings and not only its own attributes; id
                // is set to 0 on every Daily.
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
                ds.LogName = "ibbond";
                ds.Init(root);
                Sources.Add(exchId, ds);
                timerS.AddTimeListen(root, this);
            }
            // Base initialization runs only after every Daily has been registered as a source.
            return base.InitializeService();
        }
        /// <summary>
        /// Writes an element named after the service, with monitor attributes in its opening tag
        /// and each source's info nested inside.
        /// </summary>
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJIBBondToolService ");
            GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            Sources.GetCommInfo(mesg, type);
            mesg.AppendFormat("</DJIBBondToolService>");
            return DJErrDefine.E_SUCCESS;
        }

        /// <summary>
        /// Returns E_FAILURE when no source is registered under exchId; otherwise returns
        /// ProcessNode's item count, which is 0 when the data holds no items.
        /// </summary>
        public override int ProcessCache(String exchId)
        {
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
            // Rebuilds into fresh locals so lookups keep seeing the previous complete tables until
            // the swap below.
            Dictionary<String, DJIBBondInfo> ibBondInfos = new Dictionary<string, DJIBBondInfo>();
            Dictionary<String, String> ibCusips = new Dictionary<string, string>();
            Dictionary<String, String> ibIsins = new Dictionary<string, string>();

            String exchId = source.ExchId;
            XmlNode dataNode = source.DataNode;

            // "//Item" is an absolute XPath, so it selects every Item element in the whole
            // document that owns dataNode, not only those beneath it.
            XmlNodeList nl = dataNode.SelectNodes("//Item");
            for (int i = 0; i < nl.Count; ++i)
            {
                dataNode = nl[i];
                DJIBBondInfo ibBondInfo = new DJIBBondInfo();
                ibBondInfo.Key = FenroDex.GetDataValue(dataNode, "Conid", "");
                ibBondInfo.Isin = FenroDex.GetDataValue(dataNode, "Isin", "");
                ibBondInfo.Cusip = FenroDex.GetDataValue(dataNode, "Cusip", "");
                ibBondInfo.Conid = FenroDex.GetDataValue(dataNode, "Conid", "");
                ibBondInfo.Currency = FenroDex.GetDataValue(dataNode, "Currency", "");
                ibBondInfo.FullName = FenroDex.GetDataValue(dataNode, "FullName", "");
                ibBondInfo.Exchange = FenroDex.GetDataValue(dataNode, "Exchange", "");
                ibBondInfo.Symbol = FenroDex.GetDataValue(dataNode, "Symbol", "");
                ibBondInfo.MinValue = FenroDex.GetDataValue(dataNode, "MinValue", "");
                ibBondInfo.FaceValue = FenroDex.GetDataValue(dataNode, "FaceValue", "");
                ibBondInfo.Cate = FenroDex.GetDataValue(dataNode, "Cate", "");
                ibBondInfo.Datas = FenroDex.CreateHashTableFormNode(dataNode);

                // Duplicates overwrite: a repeated Conid keeps the last item, and items with an
                // empty Cusip or Isin all share the "" entry, so only the last one is reachable
                // that way.
                ibBondInfos[ibBondInfo.Key] = ibBondInfo;
                ibCusips[ibBondInfo.Cusip] = ibBondInfo.Key;
                ibIsins[ibBondInfo.Isin] = ibBondInfo.Key;
            }
            // An empty load leaves the previous tables in place rather than clearing them.
            if (nl.Count > 0)
            {
                m_ibBondInfos = ibBondInfos;
                m_ibCusips = ibCusips;
                m_ibIsins = ibIsins;

                // The count is the number of Item elements, which exceeds the table size when
                // Conids repeat.
                size = nl.Count;
            }
            return size;
        }

        /// <summary>
        /// Direct lookup by Conid; returns null when absent.
        /// </summary>
        public DJIBBondInfo GetIBondInfoDataByConId(string conId)
        {
            DJIBBondInfo rlt = null;
            if (m_ibBondInfos.ContainsKey(conId))
            {
                rlt = m_ibBondInfos[conId];
            }
            return rlt;
        }
        /// <summary>
        /// Two steps: Isin to key through m_ibIsins, using "" when the Isin is unknown, then key to
        /// record; returns null when either step finds nothing.
        /// </summary>
        public DJIBBondInfo GetIBondInfoDataByIsin(string isin)
        {
            DJIBBondInfo rlt = null;
            string key = FenroDex.GetDataValue(m_ibIsins, isin, "");
            if (m_ibBondInfos.ContainsKey(key))
            {
                rlt = m_ibBondInfos[key];
            }
            return rlt;
        }
        /// <summary>
        /// Same two-step path as the Isin lookup, through m_ibCusips.
        /// </summary>
        public DJIBBondInfo GetIBondInfoDataByCusip(string cusip)
        {
            DJIBBondInfo rlt = null;

            string key = FenroDex.GetDataValue(m_ibCusips, cusip, "");
            if (m_ibBondInfos.ContainsKey(key))
            {
                rlt = m_ibBondInfos[key];
            }
            return rlt;
        }
    }


    /// <summary>
    /// One bond record built by ProcessNode; Key and Conid hold the same value, the other fields
    /// are "" when their attribute is missing, and Datas holds the table that
    /// FenroDex.CreateHashTableFormNode builds from the item node.
    /// </summary>
    public class DJIBBondInfo
    {
        public String Key = String.Empty;
        public String Isin = String.Empty;
        public String Cusip = String.Empty;
        public String Conid = String.Empty;
        public String Currency = String.Empty;
        public String FullName = String.Empty;
        public String Exchange = String.Empty;
        public String Symbol = String.Empty;
        public String MinValue = String.Empty;
        public String FaceValue = String.Empty;
        public String Cate = String.Empty;
        public Hashtable Datas = new Hashtable();
    }

    /// <summary>
    /// Settings record with Check and RemoteDataOK defaulting to FALSE and LastUpdateTime set when
    /// the object is created.
    /// </summary>
    public class DJIBBondInfoSource
    {
        public int TryCount;
        public int TryWaitTime;
        public int LastUpdateCount;
        public string ExpireTime = String.Empty;
        public string TimerId = String.Empty;
        public string ExchId = String.Empty;
        public string ExchCode = String.Empty;
        public string Daily = String.Empty;
        public string DailyHosts = String.Empty;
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
    }
}
