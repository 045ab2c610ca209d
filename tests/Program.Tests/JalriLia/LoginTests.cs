using System.IO;
using BrideMex;
using Xunit;

namespace Program.Tests.JalriLia
{
    [Collection("Engine")]
    public class LoginTests
    {
        private readonly EngineFixture _f;

        public LoginTests(EngineFixture f)
        {
            _f = f;
        }

        [Fact]
        public void InitAndLoginOpenTheUsersDatabase()
        {
            Assert.True(BrideMexMgr.Instance.IsAutoTradeLoginDone());
            Assert.Equal(Path.Combine(_f.UserFolder, "BrideMex.sqlite"), BrideMexMgr.Instance.UserConfig.UserDataPath);
            Assert.True(File.Exists(BrideMexMgr.Instance.UserConfig.UserDataPath));
        }
    }
}
