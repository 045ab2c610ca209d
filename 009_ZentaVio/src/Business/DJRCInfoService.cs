/*
 * Keeps per-exchange tables of closing prices built from daily data sources and answers price and
 * price-date lookups by exchange id and stock code. InitializeService resolves retry, proxy,
 * check, log, cache and certificate settings in three layers: the service node, the document's
 * Dailys node, then each Daily node. It writes the result back onto each Daily node and creates
 * one DAILY symbol source per node, registered under its exchId and with the timer service.
 * ProcessCache parses a source's comma-separated text into DJRCInfo entries and replaces that
 * exchange's table, which GetPriceClose and GetPriceCloseTDate read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

namespace ZentaVio.Business
{

    public class DJRCInfoService : DJSymbolToolService
    {
        /// <summary>
        /// Defaults for tryCount and tryWaitTime when no configuration layer sets them.
        /// </summary>
        public static int TRYCOUNT = 10;
        public static int TRYWAITTIME = 1000;

        /// <summary>
        /// Maps exchange id to a Hashtable of DJRCInfo keyed by stock code.
        /// </summary>
        Dictionary<string, Hashtable> m_rcInfos = new Dictionary<string, Hashtable>();

        public override int InitializeService()
        {
            int ret = 1;
            // Returns 1 at once when already initialized, so sources and timer listeners are not
            // registered twice.
            if (this.IsInit == 1)
            {
                ret = 1;
                return ret;
            }

            DJTimerService timerService = DJSingleton<DJTimerService>.Instance();

            XmlNode node;
            XmlNodeList nodes;
            node = Config.ConfNode;
            CheckTimeId = "DJRCInfoCheck";
            string proxy = FenroDex.GetDataValue(node, "proxy", string.Empty, 0);
            string proxyHosts = FenroDex.GetDataValue(node, "proxyHosts", string.Empty, 0);
            int tryCount = FenroDex.GetDataValueInt(node, "tryCount", TRYCOUNT.ToString());
            int tryWaitTime = FenroDex.GetDataValueInt(node, "tryWaitTime", TRYWAITTIME.ToString());
            int check = FenroDex.GetDataValueInt(node, "check", "1");
            int log = FenroDex.GetDataValueInt(node, "log", "1");
            int fileCache = FenroDex.GetDataValueInt(node, "fileCache", "1");
            int requestAddCert = FenroDex.GetDataValueInt(node, "requestAddCert", "0");

            // The path starts with //, so it searches the whole configuration document rather than
            // only this service's node; values found there override those of the service node.
            node = Config.ConfNode.SelectSingleNode("//Dailys");
            proxy = FenroDex.GetDataValue(node, "proxy", proxy, 0);
            proxyHosts = FenroDex.GetDataValue(node, "proxyHosts", proxyHosts, 0);
            tryCount = FenroDex.GetDataValueInt(node, "tryCount", tryCount.ToString());
            tryWaitTime = FenroDex.GetDataValueInt(node, "tryWaitTime", tryWaitTime.ToString());
            check = FenroDex.GetDataValueInt(node, "check", check.ToString());
            log = FenroDex.GetDataValueInt(node, "log", log.ToString());
            fileCache = FenroDex.GetDataValueInt(node, "fileCache", fileCache.ToString());
            requestAddCert = FenroDex.GetDataValueInt(node, "requestAddCert", requestAddCert.ToString());

            nodes = Config.ConfNode.SelectNodes("//Dailys/Daily");
            for (int i = 0; i < nodes.Count; ++i)
            {
                node = nodes[i];
                string exchId = FenroDex.GetDataValue(node, "exchId", string.Empty, 0);
                string timerId = FenroDex.GetDataValue(node, "timer_id", string.Empty, 0);
                // Each Daily node may override any setting, and a missing attribute falls back to
                // the value resolved above.
                string daily_proxy = FenroDex.GetDataValue(node, "proxy", proxy, 0);
                string daily_proxyHosts = FenroDex.GetDataValue(node, "proxyHosts", proxyHosts, 0);
                int daily_tryCount = FenroDex.GetDataValueInt(node, "tryCount", tryCount.ToString());
                int daily_tryWaitTime = FenroDex.GetDataValueInt(node, "tryWaitTime", tryWaitTime.ToString());
                int daily_check = FenroDex.GetDataValueInt(node, "check", check.ToString());
                int daily_log = FenroDex.GetDataValueInt(node, "log", log.ToString());
                int daily_fileCache = FenroDex.GetDataValueInt(node, "fileCache", fileCache.ToString());
                int daily_requestAddCert = FenroDex.GetDataValueInt(node, "requestAddCert", requestAddCert.ToString());
                // The resolved values are written onto the node, with id forced to 0, before
                // source.Init reads its settings from that node.
                FenroDex.SetAttribute(node, "id", "0");
                FenroDex.SetAttribute(node, "proxy", daily_proxy);
                FenroDex.SetAttribute(node, "proxyHosts", daily_proxyHosts);
                FenroDex.SetAttribute(node, "tryCount", daily_tryCount.ToString());
                FenroDex.SetAttribute(node, "tryWaitTime", daily_tryWaitTime.ToString());
                FenroDex.SetAttribute(node, "check", daily_check.ToString());
                FenroDex.SetAttribute(node, "log", daily_log.ToString());
                FenroDex.SetAttribute(node, "fileCache", daily_fileCache.ToString());
                FenroDex.SetAttribute(node, "requestAddCert", daily_requestAddCert.ToString());

                DJSymbolSource source = new DJSymbolSource();
                source.DataKind = DJDataKind.DAILY;
                source.LogName = "rcInfo";
                source.Init(node);
                // Sources is keyed by exchId, the same key ProcessCache and the lookups use later.
                Sources.Add(exchId, source);
                // The Daily node is also registered with the timer service, with this service as
                // the observer.
                timerService.AddTimeListen(node, (IDJObserver)this);
            }
            return base.InitializeService();
        }

        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJRCInfoService ");
            this.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");

            this.Sources.GetCommInfo(mesg, type);

            mesg.AppendFormat("</DJRCInfoService>");
            return 1;
        }

        public override int ProcessCache(string exchId)
        {
            // -1 means no source is registered for exchId; otherwise the result is the line count
            // from ProcessNode.
            int ret = -1;
            DJSymbolSource source = GetSymbolSource(exchId);
            if (source != null)
            {
                ret = ProcessNode(source);
            }
            return ret;
        }

        int ProcessNode(DJSymbolSource source)
        {
            int count = 0;
            string exchId = source.ExchId;
            string text = source.DataString;

            // Makes sure a table exists for the exchange even before any line is parsed.
            if (!this.m_rcInfos.ContainsKey(exchId))
            {
                this.m_rcInfos[exchId] = new Hashtable();
            }

            // Lines are split on CRLF only, and a trailing CRLF yields an empty last line that is
            // parsed like any other.
            string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            Hashtable tbl = new Hashtable();
            for (int i = 0; i < lines.Length; i++)
            {
                // Fields per line are date, code, three numbers, close and total equity, and only
                // date, code and close are stored; missing fields become empty strings, so
                // "x,A1,1,2,3,9.8" stores code A1 with close 9.8.
                string[] args = FenroDex.GetStringSplitArray(lines[i], ',');
                string tDate = (args.Length >= 1) ? args[0] : string.Empty;
                string code = (args.Length >= 2) ? args[1] : string.Empty;
                string num1 = (args.Length >= 3) ? args[2] : string.Empty;
                string num2 = (args.Length >= 4) ? args[3] : string.Empty;
                string num3 = (args.Length >= 5) ? args[4] : string.Empty;
                string close = (args.Length >= 6) ? args[5] : string.Empty;
                string stockTotalEquity = (args.Length >= 7) ? args[6] : string.Empty;
                string id = code;

                DJRCInfo info = new DJRCInfo();
                info.Id = code;
                info.PriceClose = close;
                info.PriceCloseTDate = DJDateInfo.GetDateInfo(tDate, 10);
                // Entries are keyed by code, so a repeated code keeps only its last line.
                tbl[id] = info;
            }
            // The exchange's previous table is replaced whole, never merged, and the returned
            // count is the number of lines including empty ones, not the number of distinct codes.
            if (tbl.Count > 0)
            {
                this.m_rcInfos[source.ExchId] = tbl;
                count = lines.Length;
            }
            return count;
        }

        /// <summary>
        /// Counts CRLF-separated segments, giving 0 for null or empty text; "a\r\nb\r\n" counts 3
        /// because of the empty segment after the last CRLF.
        /// </summary>
        public override int GetDataStringCount(DJSymbolSource source)
        {
            int ret = 0;
            string text = source.DataString;

            if (!string.IsNullOrEmpty(text))
            {
                string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                ret = lines.Length;
            }
            return ret;
        }

        /// <summary>
        /// tt is the exchange-id key into m_rcInfos; an unknown exchange or code gives an empty
        /// string.
        /// </summary>
        public string GetPriceClose(string tt, string stockId)
        {
            string ret = string.Empty;
            DJRCInfo rcInfo = this.GetRCInfo(tt, stockId);
            if (rcInfo != null)
            {
                ret = rcInfo.PriceClose;
            }
            return ret;
        }

        public string GetPriceCloseTDate(string tt, string stockId)
        {
            string ret = string.Empty;
            DJRCInfo rcInfo = this.GetRCInfo(tt, stockId);
            if (rcInfo != null)
            {
                ret = rcInfo.PriceCloseTDate;
            }
            return ret;
        }

        /// <summary>
        /// Returns null unless both the exchange table and the code entry are present.
        /// </summary>
        private DJRCInfo GetRCInfo(string tt, string stockId)
        {
            DJRCInfo rcInfo = null;
            if (this.m_rcInfos.ContainsKey(tt)
                && this.m_rcInfos[tt].Contains(stockId))
            {
                rcInfo = this.m_rcInfos[tt][stockId] as DJRCInfo;
            }
            return rcInfo;
        }


    }


    /// <summary>
    /// 处理信息
    /// </summary>
    public class DJRCInfo
    {
        public DJRCInfo()
        {
        }
        /// <summary>
        /// Tickerplant 原来的 id
        /// </summary>
        public string Id = string.Empty;
        /// <summary>
        /// 收盘价
        /// </summary>
        public string PriceClose = string.Empty;
        /// <summary>
        /// PriceClose 的日期
        /// </summary>
        public string PriceCloseTDate = string.Empty;
    }
}
