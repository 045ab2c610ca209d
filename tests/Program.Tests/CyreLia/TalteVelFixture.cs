using System;
using System.Collections.Specialized;
using System.Threading;
using BrokerStandIn;
using CyreLia;
using Xunit;

namespace Program.Tests.CyreLia
{
    [CollectionDefinition("ZentaVioServices", DisableParallelization = true)]
    public class TalteVelCollection : ICollectionFixture<TalteVelFixture> { }

    /// <summary>
    /// One broker stand-in on 127.0.0.1 and one TalteVelServer whose agents point at it.
    /// </summary>
    public class TalteVelFixture : IDisposable
    {
        public BrokerServer Broker { get; private set; }
        public TalteVelServer Server { get; private set; }

        public TalteVelFixture()
        {
            Broker = new BrokerServer(new BrokerAccount());
            Broker.Start(0);

            string broker = "127.0.0.1:" + Broker.Port;
            string config =
                "<Config><LogService logDir='" + System.IO.Path.Combine(System.IO.Path.GetTempPath(), "talteveltests") + "' />" +
                "<WebService><Messages>" +
                "<Message id='CPAPI_PARSE_DATA_EMPTY' code='CODE' value='E9201' /><Message id='CPAPI_PARSE_DATA_EMPTY' code='MSG' value='No data from the broker' />" +
                "<Message id='CPAPI_CREATE_LOGIN_URL_ERROR' code='CODE' value='E9102' />" +
                "</Messages></WebService>" +
                "<Server loginAlert='0' />" +
                "<Agent>" +
                "<OAuth url='http://" + broker + "/v1/api' authorizeUrl='http://" + broker + "/authorize' wsUrl='ws://" + broker + "/v1/api/ws' " +
                "consumerKey='STANDINKEY' consumerSecret='standin-consumer-secret' realm='limited_poa' userAgent='TalteVelTests' timeout='5000' />" +
                "<Snapshot must='31' />" +
                "<UI><APIRetry count='2' sleep='100' /><PortfolioAccounts paperType='' finType='' /><Subscription id2='US-EQUITY-RT' mode='1' add='0' /><AccountForm width='400' height='150' text='Account' /></UI>" +
                "<Session timer_id='session' /><WebSocket timer_id='websocket' />" +
                "</Agent></Config>";

            Server = new TalteVelServer();
            Server.Config.SetConfigStr(config);
            Server.InitializeService();
            Server.StartService();
        }

        /// <summary>
        /// A new agent signed in as the login form does it: request token, the browser step on the
        /// broker's page, then CreateBrokerSession with the login form's steps (16+4+2+1).
        /// Returns CreateBrokerSession's code (empty when it worked).
        /// </summary>
        public string SignIn(TalteVelAgent agent)
        {
            string requestToken = string.Empty;
            string authUrl = agent.GetAuthUrl(ref requestToken);
            NameValueCollection redirect = Browser.SignIn(authUrl, Broker.Account.UserName, Broker.Account.Password);
            string accessToken = string.Empty, liveSessionToken = string.Empty;
            long expireTick = 0;
            return agent.CreateBrokerSession(redirect["oauth_token"], redirect["oauth_verifier"], 20000, 16 + 4 + 2 + 1, ref accessToken, ref liveSessionToken, ref expireTick);
        }

        /// <summary>Signs in and waits for the session processor to report the brokerage session.</summary>
        public TalteVelAgent SignedInAgent()
        {
            TalteVelAgent agent = Server.CreateAgent();
            Assert.Equal(string.Empty, SignIn(agent));
            Assert.True(WaitFor(() => agent.OAuthState.Authenticated == 1 && !string.IsNullOrEmpty(agent.OAuthState.Session)));
            return agent;
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end) { return false; }
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            Broker.Stop();
        }
    }
}
