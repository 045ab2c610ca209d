using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CyreLia;
using TalteVelUI;
using Xunit;

namespace Program.Tests.CyreLia
{
    [Collection("TalteVel")]
    public class TalteVelFormTests
    {
        private readonly TalteVelFixture m_fixture;

        public TalteVelFormTests(TalteVelFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void AccountFormLoginGivesTheTypedAccount()
        {
            TalteVelAgent agent = m_fixture.Server.CreateAgent();

            Task<string> login = Task.Run(() => agent.LaunchLogin2(20000, 1));
            TalteVelAccountForm form = null;
            Assert.True(TalteVelFixture.WaitFor(() => (form = Application.OpenForms.OfType<TalteVelAccountForm>().FirstOrDefault()) != null && form.IsHandleCreated));
            form.Invoke((MethodInvoker)(() =>
            {
                form.Controls["uidTxt"].Text = "DU100002";
                ((Button)form.Controls["button1"]).PerformClick();
            }));

            Assert.Contains("id='DU100002'", login.Result);
            Assert.True(TalteVelFixture.WaitFor(() => form.IsClose == 1));
        }
    }
}
