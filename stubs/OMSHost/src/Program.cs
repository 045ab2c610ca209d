// Stand-in for the trading host that loads the OMS agent plug-ins: builds their config (HTTP status
// listener on 127.0.0.1 and the given port), creates the agent (001 CreateOMSAgent or 025
// CreateOMSClientAgent), feeds it the orders, positions and matches of the input file, answers its
// queries from the file, prints positions, statements and matches, then serves the status request
// until stopped (with --once it closes the agents and ends). OMSHost.exe [001|025] [port] [input.xml] [--once]
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

namespace OMSHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool once = args.Contains("--once");
            args = args.Where(a => a != "--once").ToArray();
            string part = args.Length > 0 ? args[0] : "001";
            int port = args.Length > 1 ? int.Parse(args[1]) : 18800;
            string inputFile = args.Length > 2 ? args[2] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OMSInput.xml");

            XmlDocument input = new XmlDocument();
            input.Load(inputFile);
            string config = BuildConfig(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOG", "OMS" + part));

            if (part == "025")
            {
                JalsaZo.ALNOLIXClientAgent agent = JalsaZo.ALNOLIXClientServer.CreateOMSClientAgent(config);
                agent.QueryCallback = (name, action, arguments) => Answer(input, action, arguments);
                Drive(agent, input);
            }
            else
            {
                DallaRa.ALNOLIXAgent agent = DallaRa.ALNOLIXServer.CreateOMSAgent(config);
                agent.QueryCallback = (name, action, arguments) => Answer(input, action, arguments);
                Drive(agent, input);
            }

            Console.WriteLine("status: http://127.0.0.1:{0}/oms/status.getMessage?command=1000", port);
            if (!once)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            if (part == "025")
            {
                JalsaZo.ALNOLIXClientServer.CloseOMSClientAllAgent();
            }
            else
            {
                DallaRa.ALNOLIXServer.CloseOMSAllAgent();
            }
            return 0;
        }

        public static string BuildConfig(int port, string logDir)
        {
            return "<Config>" +
                "<LogService logDir='" + logDir + "' />" +
                "<WebService requestLog='1'>" +
                "<HttpListener><Prefixes><Prefixe value='http://127.0.0.1:" + port + "/oms/' /></Prefixes></HttpListener>" +
                "<Processors task='1'><Processor id='1'><Modules><Module id='status' task='1' /></Modules></Processor></Processors>" +
                "</WebService>" +
                "<Agent><TimeProcessor /><StockProcessor /><FutureProcessor /></Agent>" +
                "<Server />" +
                "</Config>";
        }

        /// <summary>
        /// The host's answer to an agent query: the file's Query rows for that action and account
        /// (GetTime, which sends no account, from the top level); a history query gets the rows
        /// matched from startDate to endDate.
        /// </summary>
        public static string Answer(XmlDocument input, string action, string arguments)
        {
            NameValueCollection args = System.Web.HttpUtility.ParseQueryString(arguments);
            string account = string.IsNullOrEmpty(args["aid"]) ? string.Empty : string.Format("/*[@aid='{0}']", args["aid"]);
            XmlNode data = input.SelectSingleNode(string.Format("/OMSInput{0}/Query[@action='{1}']/Data", account, action));
            if (data == null)
            {
                return string.Empty;
            }
            data = data.CloneNode(true);
            foreach (XmlElement row in data.SelectNodes("Row").Cast<XmlElement>().ToList())
            {
                string date = row.GetAttribute("MatchDate");
                if (args["startDate"] != null && (string.CompareOrdinal(date, args["startDate"]) < 0 || string.CompareOrdinal(date, args["endDate"]) > 0))
                {
                    data.RemoveChild(row);
                }
            }
            return data.OuterXml;
        }

        /// <summary>The host's queries: one call per Query element of the account (or of the file, for GetTime).</summary>
        private static void Query(dynamic agent, XmlElement account)
        {
            string aid = account.GetAttribute("aid");
            foreach (XmlElement query in account.SelectNodes("Query"))
            {
                string startDate = query.GetAttribute("startDate"), endDate = query.GetAttribute("endDate");
                switch (query.GetAttribute("action"))
                {
                    case "GetTime": agent.QueryNow(); break;
                    case "eQueryAll": agent.QueryStockOrders(aid); break;
                    case "eMatch": agent.QueryStockMatchs(aid); break;
                    case "eMatchHist": agent.QueryStockMatchHists(aid, startDate, endDate); break;
                    case "efQueryAll": agent.QueryFutureOrders(aid); break;
                    case "efMatch": agent.QueryFutureMatchs(aid); break;
                    case "efMatchHist": agent.QueryFutureMatchHists(aid, startDate, endDate); break;
                }
            }
        }

        private static string Data(XmlDocument input, string kind, string section)
        {
            XmlNode node = input.SelectSingleNode(string.Format("/OMSInput/{0}/{1}/Data", kind, section));
            return node != null ? node.OuterXml : string.Empty;
        }

        private static void Drive(dynamic agent, XmlDocument input)
        {
            Query(agent, input.DocumentElement);
            XmlElement stock = (XmlElement)input.SelectSingleNode("/OMSInput/Stock");
            if (stock != null)
            {
                string aid = stock.GetAttribute("aid");
                agent.SetStockExpenseArgs(Data(input, "Stock", "ExpenseArgs"));
                agent.SetStockPositions(Data(input, "Stock", "Positions"), aid, string.Empty);
                agent.SetStockOrders(Data(input, "Stock", "Orders"), aid);
                agent.SetStockMatchs(Data(input, "Stock", "Matchs"), aid);
                Query(agent, stock);
                Thread.Sleep(1000);
                Console.WriteLine("stock positions: {0}", agent.GetStockPositions(0, string.Empty, aid, string.Empty));
                Console.WriteLine("stock statements: {0}", agent.GetStockStatements(string.Empty, aid, string.Empty));
                Console.WriteLine("stock matches: {0}", agent.GetStockMatchs(string.Empty, aid, string.Empty));
            }

            XmlElement future = (XmlElement)input.SelectSingleNode("/OMSInput/Future");
            if (future != null)
            {
                string aid = future.GetAttribute("aid");
                agent.SetFutureExpenseArgs(Data(input, "Future", "ExpenseArgs"));
                agent.SetFuturePositions(Data(input, "Future", "Positions"), aid, string.Empty);
                agent.SetFutureOrders(Data(input, "Future", "Orders"), aid);
                agent.SetFutureMatchs(Data(input, "Future", "Matchs"), aid);
                Query(agent, future);
                Thread.Sleep(1000);
                Console.WriteLine("future positions: {0}", agent.GetFuturePositions(0, string.Empty, aid, string.Empty));
                Console.WriteLine("future statements: {0}", agent.GetFutureStatements(string.Empty, aid, string.Empty));
                Console.WriteLine("future matches: {0}", agent.GetFutureMatchs(string.Empty, aid, string.Empty));
            }
        }
    }
}
