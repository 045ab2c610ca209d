using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BrokerStandIn;
using CyreLia;
using Xunit;

namespace Program.Tests.CyreLia
{
    /// <summary>
    /// Shares the "ZentaVioServices" collection with the OMS agent tests, so xUnit never runs the
    /// two classes at the same time.
    /// </summary>
    [Collection("ZentaVioServices")]
    public class TalteVelFormTests
    {
        private readonly TalteVelFixture m_fixture;

        public TalteVelFormTests(TalteVelFixture fixture)
        {
            m_fixture = fixture;
        }

        // The test project has no compile-time reference to System.Windows.Forms: the open form is
        // reached through reflection.
        private static object OpenForm(string typeName)
        {
            // The name must be assembly-qualified, because with a bare name Type.GetType searches
            // only the calling assembly and mscorlib.
            Type application = Type.GetType("System.Windows.Forms.Application, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
            IEnumerable forms = (IEnumerable)application.GetProperty("OpenForms").GetValue(null, null);
            // Only a form whose handle exists can take the Invoke calls below. Until one does,
            // this returns null and WaitFor keeps polling.
            return forms.Cast<object>().FirstOrDefault(f => f.GetType().Name == typeName && (bool)f.GetType().GetProperty("IsHandleCreated").GetValue(f, null));
        }

        /// <summary>
        /// Looks a child up by its Name through the control collection's string indexer, which
        /// gives null when no child has that name.
        /// </summary>
        private static object Control(object form, string name)
        {
            object controls = form.GetType().GetProperty("Controls").GetValue(form, null);
            return controls.GetType().GetProperty("Item", new[] { typeof(string) }).GetValue(controls, new object[] { name });
        }

        // One test: a form pump ending with Application.Exit makes later message loops of the
        // process (Mono) quit at once, so the message box is shown before the account form.
        [Fact]
        public void MessageBoxAndAccountFormOpenAndAnswerWithoutBrowser()
        {
            // Show returns only once the box is answered, so it runs on a worker task while this
            // thread finds and clicks the box.
            Task<object> shown = Task.Run(() => typeof(TalteVelUI.TalteVelTopMostMessageBox).GetMethod("Show", new[] { typeof(string), typeof(string) })
                .Invoke(null, new object[] { "No market data subscription", "Subscription" }));
            object box = null;
            Assert.True(TalteVelFixture.WaitFor(() => (box = OpenForm("MessageBoxForm")) != null));
            Assert.Equal("Subscription", box.GetType().GetProperty("Text").GetValue(box, null));
            Action ok = () =>
            {
                IEnumerable controls = (IEnumerable)box.GetType().GetProperty("Controls").GetValue(box, null);
                object okButton = controls.Cast<object>().First(c => c.GetType().Name == "Button");
                okButton.GetType().GetMethod("PerformClick").Invoke(okButton, null);
            };
            // Invoke runs the click on the thread that owns the box's handle.
            box.GetType().GetMethod("Invoke", new[] { typeof(Delegate) }).Invoke(box, new object[] { ok });
            Assert.Equal("OK", shown.Result.ToString());

            TalteVelAgent agent = m_fixture.Server.CreateAgent();
            // The login waits on the account form, so it runs on a task. Its result is read only
            // after the form is answered.
            Task<string> login = Task.Run(() => agent.LaunchLogin2(20000, 1));
            object form = null;
            Assert.True(TalteVelFixture.WaitFor(() => (form = OpenForm("TalteVelAccountForm")) != null));
            Action click = () =>
            {
                object uid = Control(form, "uidTxt");
                uid.GetType().GetProperty("Text").SetValue(uid, "DU100002", null);
                object button = Control(form, "button1");
                button.GetType().GetMethod("PerformClick").Invoke(button, null);
            };
            form.GetType().GetMethod("Invoke", new[] { typeof(Delegate) }).Invoke(form, new object[] { click });

            Assert.Contains("id='DU100002'", login.Result);
            // The form closes some time after the answer rather than at once, so IsClose is
            // polled.
            Assert.True(TalteVelFixture.WaitFor(() => (int)form.GetType().GetProperty("IsClose").GetValue(form, null) == 1));
        }

        /// <summary>
        /// Starts a login on a task, signs in on the login form with the fixture broker's
        /// credentials, and returns the login's reply.
        /// </summary>
        private string LoginThroughForm(TalteVelAgent agent)
        {
            Task<string> login = Task.Run(() => agent.LaunchLogin2(20000, 3));
            Assert.NotNull(Browser.SignInOnLoginForm(m_fixture.Broker.Account.UserName, m_fixture.Broker.Account.Password, 20000));
            return login.Result;
        }

        // The login form's step checks the configured market-data subscription: the stand-in's account
        // holds none and is refused; once the test gives it one, sign-in gets through to the queries.
        [Fact]
        public void LoginFormRefusesAnAccountWithoutTheMarketDataSubscription()
        {
            Assert.Contains("subcript_error='1'", LoginThroughForm(m_fixture.Server.CreateAgent()));

            // The account is shared through the fixture. Clear in finally leaves it with no
            // subscription again, which the first assertion of this test relies on.
            m_fixture.Broker.Account.Subscriptions.Add("US-EQUITY-RT");
            try
            {
                TalteVelAgent agent = m_fixture.Server.CreateAgent();
                Assert.Contains("state='0'", LoginThroughForm(agent));
                Assert.Equal("DU100001", agent.OAuthState.Account);
                Assert.Contains("\"31\": \"190.25\"", agent.MarkDataSnapshot("265598", "31"));
            }
            finally
            {
                m_fixture.Broker.Account.Subscriptions.Clear();
            }
        }
    }
}
