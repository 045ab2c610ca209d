using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;
using BrokerStandIn;
using CyreLia;
using Xunit;

namespace Program.Tests.CyreLia
{
    [Collection("ZentaVioServices")]
    public class TalteVelAgentTests
    {
        private readonly TalteVelFixture m_fixture;

        public TalteVelAgentTests(TalteVelFixture fixture)
        {
            m_fixture = fixture;
        }

        private static XmlNodeList Rows(string result)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(result);
            return doc.SelectNodes("/Result/Data/Row");
        }

        [Fact]
        public void SignInOpensAnAuthenticatedBrokerageSession()
        {
            TalteVelAgent agent = m_fixture.Server.CreateAgent();

            Assert.Equal(string.Empty, m_fixture.SignIn(agent));

            Assert.False(string.IsNullOrEmpty(agent.OAuthState.AccessToken));
            Assert.False(string.IsNullOrEmpty(agent.OAuthState.LiveSessionToken));
            Assert.True(agent.OAuthState.LiveSessionTokenExpireTick > DateTime.Now.Ticks);
            Assert.True(TalteVelFixture.WaitFor(() => agent.OAuthState.Authenticated == 1));
            Assert.Equal(m_fixture.Broker.Account.FindByAccessToken(agent.OAuthState.AccessToken).SessionId, agent.OAuthState.Session);
        }

        [Fact]
        public void CreateSessionHandsBackTheAccessAndLiveSessionTokens()
        {
            TalteVelAgent agent = m_fixture.Server.CreateAgent();
            string requestToken = string.Empty;
            NameValueCollection redirect = Browser.SignIn(agent.GetAuthUrl(ref requestToken), m_fixture.Broker.Account.UserName, m_fixture.Broker.Account.Password);
            string accessToken = string.Empty, liveSessionToken = string.Empty;

            Assert.Equal(string.Empty, agent.CreateSession(redirect["oauth_token"], redirect["oauth_verifier"], 5000, ref accessToken, ref liveSessionToken));
            Assert.False(string.IsNullOrEmpty(accessToken));
            Assert.False(string.IsNullOrEmpty(liveSessionToken));
        }

        [Fact]
        public void ChangedBrokerSessionRenewsTheLiveSessionToken()
        {
            TalteVelAgent agent = m_fixture.SignedInAgent();
            string liveSessionToken = agent.OAuthState.LiveSessionToken;

            m_fixture.Broker.Account.FindByAccessToken(agent.OAuthState.AccessToken).SessionId = "another-session";

            Assert.True(TalteVelFixture.WaitFor(() => agent.OAuthState.LiveSessionToken != liveSessionToken, 30000));
        }

        [Fact]
        public void AccountInfoListsTheBrokerAccounts()
        {
            TalteVelAgent agent = m_fixture.SignedInAgent();

            string accounts = agent.GetAccountInfoBrokerSession(20000);

            Assert.Contains("\"DU100001\"", accounts);
            Assert.Contains("\"DU100002\"", accounts);
            Assert.Contains("\"selectedAccount\": \"DU100001\"", accounts);
        }

        [Fact]
        public void PositionsCarryQuantitySideAndMarketValue()
        {
            TalteVelAgent agent = m_fixture.SignedInAgent();

            XmlNodeList rows = Rows(agent.eUnGains("DU100001"));

            XmlElement row = (XmlElement)rows.Cast<XmlNode>().Single();
            Assert.Equal("265598", row.GetAttribute("ConID"));
            Assert.Equal("60", row.GetAttribute("Qty"));
            Assert.Equal("B", row.GetAttribute("BS"));
            Assert.Equal(60 * 190.25m, decimal.Parse(row.GetAttribute("MarkValue"), System.Globalization.CultureInfo.InvariantCulture));

            XmlElement single = (XmlElement)Rows(agent.eUnGain("DU100002", "272093"))[0];
            Assert.Equal("10", single.GetAttribute("Qty"));
        }

        [Fact]
        public void TransactionsSwitchToTheAskedAccount()
        {
            TalteVelAgent agent = m_fixture.SignedInAgent();

            XmlNodeList rows = Rows(agent.eTrans("DU100002"));

            XmlElement row = (XmlElement)rows.Cast<XmlNode>().Single();
            Assert.Equal("DU100002", row.GetAttribute("AID"));
            Assert.Equal("MSFT", row.GetAttribute("StockID"));
            Assert.Equal("4050.00", row.GetAttribute("TradeMoney"));
            Assert.Equal("DU100002", agent.OAuthState.SelectAccount);
            Assert.Equal("DU100002", m_fixture.Broker.Account.FindByAccessToken(agent.OAuthState.AccessToken).SelectedAccount);
        }

        [Fact]
        public void MarketDataSnapshotAndHistoryComeBackAsData()
        {
            TalteVelAgent agent = m_fixture.SignedInAgent();

            string snapshot = agent.MarkDataSnapshot("265598,272093", "31,84");
            string history = agent.MarkDataHistory("265598", "NASDAQ", "3d", "1d", "false");

            Assert.Contains("\"31\": \"190.25\"", snapshot);
            Assert.Contains("\"84\": \"410.09\"", snapshot);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(history);
            Assert.Equal(3, Newtonsoft.Json.Linq.JObject.Parse(doc.SelectSingleNode("/Result/Data").InnerText)["data"].Count());
        }

        [Fact]
        public void StreamDeliversSubscribedQuotesButNoHeartbeats()
        {
            TalteVelAgent agent = m_fixture.SignedInAgent();
            List<string> messages = new List<string>();
            agent.WebSocketCallback = (name, message) => { lock (messages) { messages.Add(message); } };

            agent.AddStreamTopicMarkData("md+265598+{\"fields\":[\"31\"]}");

            Assert.True(TalteVelFixture.WaitFor(() => { lock (messages) { return messages.Any(m => m.Contains("\"topic\":\"smd+265598\"")); } }, 15000));
            lock (messages)
            {
                Assert.DoesNotContain(messages, m => m.Contains("\"hb\""));
            }
            agent.RemoveStreamTopicMarkData("md+265598+{\"fields\":[\"31\"]}");
        }

        [Fact]
        public void LogoutEndsTheBrokerSession()
        {
            TalteVelAgent agent = m_fixture.SignedInAgent();
            string accessToken = agent.OAuthState.AccessToken;

            agent.Logout();

            Assert.True(TalteVelFixture.WaitFor(() => string.IsNullOrEmpty(agent.OAuthState.AccessToken)));
            Assert.Null(m_fixture.Broker.Account.FindByAccessToken(accessToken));
            Assert.Contains("<Error", agent.eTrans("DU100001"));
        }
    }
}
