// Stand-in for the trading host that loads the OMS agent plug-ins: builds their config (HTTP status
// listener on 127.0.0.1 and the given port), creates the agent (001 CreateOMSAgent or 025
// CreateOMSClientAgent), feeds it the orders, positions and matches of the input file, answers its
// queries from the file, prints positions, statements and matches, then serves the status request
// until stopped. OMSHost.exe [001|025] [port] [input.xml] [--once]
using System;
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

        /// <summary>The host's answer to an agent query: the file's Query rows for that action and account.</summary>
        public static string Answer(XmlDocument input, string action, string arguments)
        {
            string aid = System.Web.HttpUtility.ParseQueryString(arguments)["aid"];
            XmlNode data = input.SelectSingleNode(string.Format("/OMSInput/*[@aid='{0}']/Query[@action='{1}']/Data", aid, action));
            return data != null ? data.OuterXml : string.Empty;
        }

        private static string Data(XmlDocument input, string kind, string section)
        {
            XmlNode node = input.SelectSingleNode(string.Format("/OMSInput/{0}/{1}/Data", kind, section));
            return node != null ? node.OuterXml : string.Empty;
        }

        private static void Drive(dynamic agent, XmlDocument input)
        {
            XmlElement stock = (XmlElement)input.SelectSingleNode("/OMSInput/Stock");
            if (stock != null)
            {
                string aid = stock.GetAttribute("aid");
                agent.SetStockExpenseArgs(Data(input, "Stock", "ExpenseArgs"));
                agent.SetStockPositions(Data(input, "Stock", "Positions"), aid, string.Empty);
                agent.SetStockOrders(Data(input, "Stock", "Orders"), aid);
                agent.SetStockMatchs(Data(input, "Stock", "Matchs"), aid);
                Thread.Sleep(1000);
                Console.WriteLine("stock positions: {0}", agent.GetStockPositions(0, string.Empty, aid, string.Empty));
                Console.WriteLine("stock statements: {0}", agent.GetStockStatements(string.Empty, aid, string.Empty));
                agent.QueryStockMatchs(aid);
                Thread.Sleep(1000);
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
                Thread.Sleep(1000);
                Console.WriteLine("future positions: {0}", agent.GetFuturePositions(0, string.Empty, aid, string.Empty));
                Console.WriteLine("future statements: {0}", agent.GetFutureStatements(string.Empty, aid, string.Empty));
                Console.WriteLine("future matches: {0}", agent.GetFutureMatchs(string.Empty, aid, string.Empty));
            }
        }
    }
}
