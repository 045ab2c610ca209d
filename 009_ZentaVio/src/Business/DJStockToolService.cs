/*
 * Loads per-stock records, mainly a comma-separated warning list, from downloaded XML and serves
 * lookups by trade id. InitializeService registers sources and timer listeners from the config the
 * same way DJRCToolService does, using the log name "stock". ProcessNode merges one exchange's
 * current list from source "0" into a single table shared by all exchanges. It attaches previous
 * data from source "1", matched by the V1 symbol with ".TW" and ".TE" removed. XQ ids and trade
 * ids convert by adding or cutting the suffix after the last dot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Collections;

namespace ZentaVio.Business
{
    /// <summary>
    /// Holds one Item: Id from ID, Warning from V10, and Datas from the whole Item. Data1s comes
    /// from the matching previous Item and stays an empty table when none matches.
    /// </summary>
    public class DJStockInfo 
    {
        public string Id = string.Empty;
        public string Warning = string.Empty;
        public Hashtable Datas = new Hashtable();
        public Hashtable Data1s = new Hashtable();
    }
    public class DJStockToolService : DJSymbolToolService
    {
        /// <summary>
        /// 尝试次数
        /// </summary>
        public static int TRYCOUNT = 10; //设定下载尝试次数

        /// <summary>
        /// 尝试等待时间
        /// </summary>
        public static int TRYWAITTIME = 1000;  //设定下载尝试等待时间毫秒

        /// <summary>
        /// Spare table that ProcessNode rebuilds and then swaps with m_stockInfos.
        /// </summary>
        private Hashtable m_tempStockInfo = new Hashtable();
        /// <summary>
        /// Holds the records of every exchange in one table keyed by ID, so when two exchanges
        /// share an ID, only the record of the exchange loaded last is kept.
        /// </summary>
        private Hashtable m_stockInfos = new Hashtable();
        /// <summary>
        /// Maps exchId to the set of IDs that exchange supplied in its last load with Items. It is
        /// used to drop only that exchange's old records on reload.
        /// </summary>
        private Hashtable m_exchStockIds = new Hashtable();

        /// <summary>
        /// Resolves settings in three levels and registers sources as
        /// DJRCToolService.InitializeService does; only the log text, log name and CheckTimeId
        /// differ.
        /// </summary>
        public override int InitializeService()
        {
            int nRet = (int) ErrorCode.EC_SUCCESS;
            if (IsInit == (int)INIT_STATUS.IS_INIT_SUCCESS)
            {
                nRet = (int)ErrorCode.EC_SUCCESS;
                return nRet;
            }
            FenroDex.Log("DJStockToolService Init By \r\n" + FenroDex.GetStackTrace(), 10);
            DJTimerService timer = DJSingleton<DJTimerService>.Instance();
            XmlNode daily = Config.ConfNode;
            CheckTimeId = "DJStockToolCheck";
            
            
            XmlNodeList dailys;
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

                FenroDex.SetAttribute(daily, "id", "0");

                FenroDex.SetAttribute(daily, "proxy", proxy);
                FenroDex.SetAttribute(daily, "proxyHosts", hosts);
                FenroDex.SetAttribute(daily, "tryCount", tc.ToString());
                FenroDex.SetAttribute(daily, "tryWaitTime", wt.ToString());
                FenroDex.SetAttribute(daily, "check", ck.ToString());
                FenroDex.SetAttribute(daily, "log", l.ToString());
                FenroDex.SetAttribute(daily, "fileCache", fc.ToString());
                FenroDex.SetAttribute(daily, "requestAddCert", rac.ToString());
                DJSymbolSource source = new DJSymbolSource();
                source.LogName = "stock";
                source.Init(daily);
                Sources.Add(exchId, source);
                timer.AddTimeListen(daily, this);

                XmlNodeList urls = daily.SelectNodes("Url");
                string upperExchId = FenroDex.GetDataValue(daily, "exchId", string.Empty);
                string upperTimerId = FenroDex.GetDataValue(daily, "timer_id", string.Empty);
                for (int j = 0; j < urls.Count; j++)
                {
                    XmlNode urlNode = urls[j];
                    string url = FenroDex.GetDataValue(urlNode, "url", string.Empty);
                    string thosts = FenroDex.GetDataValue(urlNode, "hosts", string.Empty);

                    urlNode = daily.CloneNode(true);
                    string id = (j + 1).ToString();
                    FenroDex.SetAttribute(urlNode, "id", id);
                    FenroDex.SetAttribute(urlNode, "timer_id", string.Format("{0}_{1}", upperTimerId, id));
                    FenroDex.SetAttribute(urlNode, "hosts", thosts);
                    FenroDex.SetAttribute(urlNode, "url", url);
                    source = new DJSymbolSource();
                    source.LogName = "stock";
                    source.Init(urlNode);
                    Sources.Add(upperExchId, source);
                    timer.AddTimeListen(urlNode, this);
                }
            }
            
            return base.InitializeService();
        }
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJStockToolService ");
            GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            Sources.GetCommInfo(mesg,type);
            mesg.AppendFormat("</DJStockToolService>");
            return (int)ErrorCode.EC_SUCCESS;
        }
        /// <summary>
        /// Unlike the RC service, a missing source "0" returns EC_COMMERROR without processing.
        /// </summary>
        public override int ProcessCache(string exchId)
        {
            int nRet = (int) ErrorCode.EC_COMMERROR;
            DJSymbolSource source0 = Sources.GetSource(exchId, "0");
            DJSymbolSource source1 = Sources.GetSource(exchId, "1");
            if (source0 != null)
            {
                nRet = ProcessNode(source0,source1);
            }
            return nRet;
        }

        private int ProcessNode(DJSymbolSource source0 , DJSymbolSource source1) 
        {
            int nRet = 0;
            // stockInfos holds the live table so it can become the spare after the swap.
            Hashtable stockInfos = m_stockInfos;        
           

            // The spare starts as the live records minus the IDs this exchange supplied last time,
            // so other exchanges' records survive and IDs this exchange no longer lists disappear.
            // On an exchange's first load oldIds is null and every live record is copied.
            m_tempStockInfo.Clear();
            Hashtable oldIds = m_exchStockIds[source0.ExchId] as Hashtable;
            foreach (DictionaryEntry entry in stockInfos)
            {
                if (oldIds == null || !oldIds.Contains(entry.Key))
                {
                    m_tempStockInfo[entry.Key] = entry.Value;
                }
            }
            Hashtable newIds = new Hashtable();

            Hashtable data1s = new Hashtable();
            // Previous Items are keyed by V1 with ".TW" and ".TE" removed, so "1234.TW" becomes
            // "1234" to match the plain ID of current Items. Items whose key ends up empty are
            // skipped.
            if (source1 != null)
            {
                string exchId = source1.ExchId;
                XmlNode preCur = source1.DataNode; //先收盘
                // An XPath starting with "//" searches the whole document of the data node, not
                // only below it.
                XmlNodeList items = preCur.SelectNodes("//Item");
                for (int j = 0; j < items.Count; j++)
                {
                    XmlNode subitem = items[j];
                    string exSymbol = FenroDex.GetDataValue(subitem, "V1", string.Empty);
                    exSymbol = exSymbol.Replace(".TW", string.Empty);
                    exSymbol = exSymbol.Replace(".TE", string.Empty);

                    if (!string.IsNullOrEmpty(exSymbol))
                    {
                        data1s[exSymbol] = FenroDex.CreateHashTableFormNode(subitem);
                    }
                }
            }

            string exchId1 = source0.ExchId;
            XmlNode cur = source0.DataNode;
            XmlNodeList nodes = cur.SelectNodes("//Item");
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode node = nodes[i];
                string id = FenroDex.GetDataValue(node, "ID", string.Empty);
                string warning = FenroDex.GetDataValue(node, "V10", string.Empty);
                // Items without an ID are skipped but still count toward nodes.Count, which
                // decides the swap and the return value.
                if (!string.IsNullOrEmpty(id))
                {
                    DJStockInfo stockInfo = new DJStockInfo();
                    stockInfo.Id = id;
                    stockInfo.Warning = warning;
                    stockInfo.Datas = FenroDex.CreateHashTableFormNode(node);
                    if (data1s.Contains(id))
                    {
                        stockInfo.Data1s = data1s[id] as Hashtable;
                    }

                    m_tempStockInfo[id] = stockInfo;
                    newIds[id] = id;
                }
            }
            // With any Items, the spare becomes live and newIds replaces this exchange's ID set.
            // With none, m_stockInfos and the ID set stay as they were and 0 is returned.
            if (nodes.Count > 0)
            {
                m_stockInfos = m_tempStockInfo;
                m_tempStockInfo = stockInfos;
                m_exchStockIds[exchId1] = newIds;
                nRet = nodes.Count;
            }
            return nRet;
        }

        //根据ExchId,TradeId转换得到XQId
        public string GetXQIdByTradeId(string exchId, string tradeId)
        {
            // exchId "1" appends ".TW" and "2" appends ".TE", so "1234" with exchId "1" gives
            // "1234.TW". Any other exchId returns the trade id unchanged.
            string xqId = tradeId;
            if (exchId == "1")
            {
                xqId = string.Format("{0}.TW", tradeId);
            }
            else if (exchId == "2")
            {
                xqId = string.Format("{0}.TE", tradeId);
            }
            return xqId;
        }

        /// <summary>
        /// Splits the record's Warning on commas: "A,B" gives "A" and "B", and empty segments as in
        /// "A,,B" are kept. An unknown trade id or an empty warning gives an empty list.
        /// </summary>
        public List<string> GetWarningByTradeId(string tradeId)
        {
            List<string> warnings = new List<string>();
            DJStockInfo info = GetStockInfoByTradeId(tradeId);
            if (info != null)
            {
                string warning = info.Warning;
                if (!string.IsNullOrEmpty(warning))
                {
                    string[] warnningList = warning.Split(',');
                    if (warnningList != null && warnningList.Length > 0)
                    {
                        for (int i = 0; i < warnningList.Length; i++)
                        {
                            warnings.Add(warnningList[i]);
                        }
                    }
                }

            }
            return warnings;
        }
        /// <summary>
        /// The XQId's suffix is cut before the lookup, so the exchange part is not checked;
        /// "1234.TE" finds whatever record is stored under ID "1234".
        /// </summary>
        public List<string> GetWarningByXQId(string XQId)
        {
            string tradeId = GetTradeIdByXQId(XQId);
            return GetWarningByTradeId(tradeId);
        }

        /// <summary>
        /// Exact-key lookup in the merged table, giving null for an unknown ID.
        /// </summary>
        public DJStockInfo GetStockInfoByTradeId(string tradeId)
        {
            return m_stockInfos[tradeId] as DJStockInfo;
        }
        public DJStockInfo GetTradeInfoByXQId(string XQId)
        {
            string tradeId = GetTradeIdByXQId(XQId);
            return GetStockInfoByTradeId(tradeId);
        }
        /// <summary>
        /// Cuts at the last dot with GetSubstring when that dot is not the first character;
        /// otherwise returns XQId unchanged.
        /// </summary>
        public string GetTradeIdByXQId(string XQId)
        {
            string tradeId = XQId;
            int index = XQId.LastIndexOf('.');
            if (index > 0)
            {
                tradeId = FenroDex.GetSubstring(XQId, 0, index);
            }
            return tradeId;
        }
    }
}
