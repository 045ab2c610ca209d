using System;
using System.Linq;
using CyreLia;
using Xunit;

namespace Program.Tests.CyreLia
{
    [Collection("ZentaVioServices")]
    public class TalteVelAgentErrorTests
    {
        private readonly TalteVelFixture m_fixture;

        public TalteVelAgentErrorTests(TalteVelFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void RefusedSignatureGivesNoSignInPage()
        {
            TalteVelAgent agent = m_fixture.Server.CreateAgent();
            string secret = m_fixture.Broker.Account.ConsumerSecret;
            m_fixture.Broker.Account.ConsumerSecret = "another-secret";
            try
            {
                Assert.Equal(string.Empty, agent.GetAuthUrl());
                Assert.Contains(m_fixture.Broker.Refusals, r => r.EndsWith("/oauth/request_token: invalid signature"));
            }
            finally
            {
                m_fixture.Broker.Account.ConsumerSecret = secret;
            }
        }

        [Fact]
        public void ExpiredLiveSessionTokenGivesTheEmptyDataError()
        {
            TalteVelAgent agent = m_fixture.SignedInAgent();
            m_fixture.Broker.Account.FindByAccessToken(agent.OAuthState.AccessToken).LiveSessionExpiresUtc = DateTime.UtcNow.AddMinutes(-1);

            string result = agent.eUnGains("DU100001");

            Assert.Contains("<Error  Code='E9201' Msg='No data from the broker' />", result);
            Assert.Contains(m_fixture.Broker.Refusals, r => r.EndsWith("live session token expired"));
        }
    }
}
