// Stand-in for the native broker adaptor (023_part) that hosts 013_CyreLia: creates the
// TalteVelServer from the config file, signs in through the agent's login form (the browser step
// done by BrokerStandIn.Browser), runs the queries, opens the stream, logs out and prints what comes back.
// TalteVelHost.exe [config.xml] [user] [password]
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using CyreLia;

namespace TalteVelHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string configFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TalteVel.config.xml");
            string user = args.Length > 1 ? args[1] : "demo";
            string password = args.Length > 2 ? args[2] : "demo-pass";

            TalteVelServer server = new TalteVelServer();
            server.Config.SetConfigStr(File.ReadAllText(configFile));
            server.InitializeService();
            server.StartService();

            TalteVelAgent agent = server.CreateAgent();
            agent.OKCallback = (name, objName, code, data) => Console.WriteLine("ok    {0} {1} {2}", objName, code, data);
            agent.ErrorCallback = (name, objName, code, data) => Console.WriteLine("error {0} {1} {2}", objName, code, data);
            agent.WebSocketCallback = (name, message) => Console.WriteLine("stream {0}", message);

            // The agent's login step: its login form (WebView2) opens the broker's page; the stand-in
            // browser signs in there and hands the redirect to the form's callback.
            Task<string> login = Task.Run(() => agent.LaunchLogin(60000));
            if (BrokerStandIn.Browser.SignInOnLoginForm(user, password, 20000) == null)
            {
                Console.WriteLine("sign-in refused");
            }
            XmlDocument state = new XmlDocument();
            state.LoadXml(login.Result);
            Console.WriteLine("login: {0}", login.Result);
            if (state.DocumentElement.GetAttribute("state") != "0")
            {
                server.FinishService();
                return 1;
            }
            Console.WriteLine("brokerage session: {0} authenticated {1}", agent.OAuthState.Session, agent.OAuthState.Authenticated);

            Console.WriteLine("accounts: {0}", agent.GetAccountInfoBrokerSession(20000));
            Console.WriteLine("sub-accounts: {0}", agent.GetSubAccountInfoLiveSession(20000));
            Console.WriteLine("transactions: {0}", agent.eTrans("DU100001"));
            Console.WriteLine("positions: {0}", agent.eUnGains("DU100001"));
            Console.WriteLine("snapshot: {0}", agent.MarkDataSnapshot("265598,272093", "31,84,86"));
            Console.WriteLine("history: {0}", agent.MarkDataHistory("265598", "NASDAQ", "3d", "1d", "false"));
            Console.WriteLine("contract rule: {0}", agent.ContractRuleByConId("265598", 1));

            agent.AddStreamTopicMarkData("md+265598+{\"fields\":[\"31\",\"84\",\"86\"]}");
            Thread.Sleep(3000);
            agent.RemoveStreamTopicMarkData("md+265598+{\"fields\":[\"31\",\"84\",\"86\"]}");

            agent.Logout();
            Thread.Sleep(1000);
            Console.WriteLine("after logout: access token '{0}' session '{1}'", agent.OAuthState.AccessToken, agent.OAuthState.Session);

            server.FinishService();
            return 0;
        }
    }
}
