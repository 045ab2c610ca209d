using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;

namespace Program.Tests.DallaRa
{
    /// <summary>
    /// What the host pushes into the OMS agents: a stock account holding 2000 shares from
    /// yesterday that buys 1000 and sells 500 today, and a futures account long 2 lots that
    /// closes 1. The config serves the status request on 127.0.0.1.
    /// </summary>
    public static class OmsData
    {
        /// <summary>
        /// These IDs match the Aid attribute in every row below, and the agents keep rows per
        /// account.
        /// </summary>
        public const string StockAid = "9801234";
        public const string FutureAid = "7701234";

        public const string StockExpenseArgs = "<Data><Row id='FEE' value='0.001425' min='20' /><Row id='TAX' key='' value='0.003' /></Data>";
        /// <summary>
        /// E50001 is 2000 × 580 = 1160000. Adding E50056 of 1653 gives E50081 of 1161653, the cost
        /// the sale offsets.
        /// </summary>
        public const string StockPositions = "<Data><Row RowKey='P1' TSE='1' TDate='20261210' Aid='9801234' OrderNo='Y0001' MatchNo='1' TradeId='2330' BS='B' Qty='2000' Price='580' OrderType='0' E50001='1160000' E50056='1653' E50081='1161653' E50083='1160000' /></Data>";
        public const string StockOrders = "<Data><Row RowKey='O1' TDate='20261211' Aid='9801234' OrderNo='A0001' TradeId='2330' BS='B' Qcurrent='1000' Price='590' OrderType='0' /><Row RowKey='O2' TDate='20261211' Aid='9801234' OrderNo='A0002' TradeId='2330' BS='S' Qcurrent='500' Price='600' OrderType='0' /></Data>";
        public const string StockMatchs = "<Data>" +
            "<Row RowKey='M1' SortKey='1' TSE='1' TDate='20261211' Aid='9801234' OrderNo='A0001' MatchNo='1' TradeId='2330' BS='B' Qty='1000' Price='590' OrderType='0' MatchDate='20261211' MatchTime='090500000' />" +
            "<Row RowKey='M2' SortKey='2' TSE='1' TDate='20261211' Aid='9801234' OrderNo='A0002' MatchNo='2' TradeId='2330' BS='S' Qty='500' Price='600' OrderType='0' MatchDate='20261211' MatchTime='103005000' /></Data>";
        public const string QueriedMatchs = "<Data><Row RowKey='M3' SortKey='3' TSE='1' TDate='20261211' Aid='9801234' OrderNo='A0003' MatchNo='3' TradeId='2317' BS='B' Qty='3000' Price='105' OrderType='0' MatchDate='20261211' MatchTime='110000000' /></Data>";

        public const string FutureExpenseArgs = "<Data><Row id='FEE' key='F_TXF' value='60' /><Row id='TAX' key='F_TXF' value='0.00002' /></Data>";
        /// <summary>
        /// E50001 is 2 lots × 23000 × 200 = 9200000. Adding E50056 of 100 gives E50081 of 9200100.
        /// </summary>
        public const string FuturePositions = "<Data><Row RowKey='FP1' TDate='20261210' Aid='7701234' OrderNo='F0001' MatchNo='1' ProductType='F' Symbol='TXF' TradeId='TXF202612' BS='B' Qty='2' Price='23000' OrderType='0' E50001='9200000' E50056='100' E50081='9200100' E50083='9200000' /></Data>";
        /// <summary>
        /// ContractValue 200 turns price points into money, so a 100-point gain on 1 lot is 20000.
        /// </summary>
        public const string FutureMatchs = "<Data><Row RowKey='FM1' SortKey='1' ContractValue='200' TDate='20261211' Aid='7701234' OrderNo='F0002' MatchNo='1' ProductType='F' Symbol='TXF' TradeId='TXF202612' BS='S' Qty='1' Price='23100' OrderType='1' MatchDate='20261211' MatchTime='091500000' /></Data>";
        public const string FutureOrders = "<Data><Row RowKey='FO1' TDate='20261211' Aid='7701234' OrderNo='F0002' ProductType='F' Symbol='TXF' TradeId='TXF202612' BS='S' Qcurrent='1' Price='23100' OrderType='1' /></Data>";
        public const string OtherFutureMatchs = "<Data><Row RowKey='FM2' SortKey='1' ContractValue='50' TDate='20261211' Aid='7701234' OrderNo='F0003' MatchNo='1' ProductType='F' Symbol='MXF' TradeId='MXF202612' BS='B' Qty='1' Price='23100' OrderType='0' MatchDate='20261211' MatchTime='091500000' /></Data>";

        /// <summary>A fill closing 1 lot of the futures account's long position, booked under its trade id.</summary>
        public static string FutureCloseMatch(string rowKey, string sortKey, string orderNo, string matchTime)
        {
            // MatchNo takes sortKey's value, so two fills built here differ in MatchNo only if
            // their sort keys do.
            return "<Data><Row RowKey='" + rowKey + "' SortKey='" + sortKey + "' ContractValue='200' TDate='20261211' Aid='7701234' OrderNo='" + orderNo + "' MatchNo='" + sortKey + "' ProductType='F' Symbol='TXF' TradeId='TXF202612' AgsyId='TXF202612' BS='S' Qty='1' Price='23100' OrderType='1' MatchDate='20261211' MatchTime='" + matchTime + "' /></Data>";
        }

        /// <summary>The day-end event the agents get for their futures book.</summary>
        public static global::ZentaVio.DJEventContent FutureClearing()
        {
            global::ZentaVio.DJEventContent content = new global::ZentaVio.DJEventContent();
            content.Head.EventName = "CLEARING";
            content.Head.Value = "FUTURE";
            return content;
        }

        public static int FreePort()
        {
            // Port 0 makes the OS pick a free loopback port. The listener is stopped so the server
            // can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The twins (001, 025) share the process's log service, so both keep their saved books in one
        /// data folder and number their agents from 1 alike: each test's agent starts with none saved.
        /// </summary>
        public static void ClearSavedBooks()
        {
            // The ?. leaves logDir null when the log service has no write processor, and then
            // nothing is deleted.
            string logDir = global::ZentaVio.DJSingleton<global::ZentaVio.DJLogService>.Instance().WriteProcessor?.LogDir;
            if (logDir != null && Directory.Exists(Path.Combine(logDir, "data")))
            {
                // The folder is deleted recursively. A missing folder is skipped above because
                // Directory.Delete would throw on it.
                Directory.Delete(Path.Combine(logDir, "data"), true);
            }
        }

        public static string Config(int port, string part)
        {
            // A GUID per call gives every config its own temp log folder.
            string logDir = Path.Combine(Path.GetTempPath(), "omstests_" + part + "_" + Guid.NewGuid().ToString("N"));
            return "<Config><LogService logDir='" + logDir + "' />" +
                "<WebService requestLog='0'>" +
                "<HttpListener><Prefixes><Prefixe value='http://127.0.0.1:" + port + "/oms/' /></Prefixes></HttpListener>" +
                "<Processors task='1'><Processor id='1'><Modules><Module id='status' task='1' /></Modules></Processor></Processors>" +
                "</WebService>" +
                "<Agent><TimeProcessor /><StockProcessor /><FutureProcessor /></Agent><Server /></Config>";
        }

        public static XmlNodeList Rows(string rows)
        {
            XmlDocument doc = new XmlDocument();
            // Agent answers are bare sibling Row elements, so they are wrapped in a root element.
            // An empty answer yields no rows.
            doc.LoadXml("<Rows>" + rows + "</Rows>");
            return doc.SelectNodes("/Rows/Row");
        }

        public static Dictionary<string, string> QtyByOrder(string rows)
        {
            // ToDictionary throws on a duplicate OrderNo, so each order may appear in only one
            // row.
            return Rows(rows).Cast<XmlElement>().ToDictionary(r => r.GetAttribute("OrderNo"), r => r.GetAttribute("Qty"));
        }

        /// <summary>
        /// Makes up to 101 reads 50 ms apart (about 5 s) and returns the last value even if done
        /// never held. Callers assert on that value.
        /// </summary>
        public static string WaitFor(Func<string> read, Func<string, bool> done)
        {
            string value = read();
            for (int i = 0; i < 100 && !done(value); i++)
            {
                Thread.Sleep(50);
                value = read();
            }
            return value;
        }

        public static string Get(string url)
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadString(url);
            }
        }
    }
}
