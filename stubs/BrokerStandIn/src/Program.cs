// Stand-in for the broker's server, run on its own: BrokerStandIn.exe [port] serves 127.0.0.1 until stopped.
using System;
using System.Threading;

namespace BrokerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18700;
            BrokerServer server = new BrokerServer(new BrokerAccount());
            server.Log = Console.Out;
            server.Start(port);
            Console.WriteLine("broker stand-in on http://127.0.0.1:{0}{1} (user {2}, consumer key {3})", server.Port, BrokerServer.ApiPrefix, server.Account.UserName, server.Account.ConsumerKey);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
