using System.Collections.Generic;
using System.IO;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using Xunit;
using Engine = JalriLia.JalriLia;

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
            // No login is made here, so the fixture's own login must already have opened this
            // user's database.
            Assert.True(BrideMexMgr.Instance.IsAutoTradeLoginDone());
            Assert.Equal(Path.Combine(_f.UserFolder, "BrideMex.sqlite"), BrideMexMgr.Instance.UserConfig.UserDataPath);
            Assert.True(File.Exists(BrideMexMgr.Instance.UserConfig.UserDataPath));
        }

        [Fact]
        public void LoginLoadsThePresetStrategiesOfTheSystemFolder() => EngineFixture.Host(() =>
        {
            string preset = Engine.Instance.GetPresetFilePath();
            // The preset file sits under the system folder, not the user's, so every user's login
            // reads the same presets.
            Assert.Equal(Path.Combine(_f.SystemFolder, "AutoTrade", "AutoTradePreset.sqlite"), preset);
            var system = StrategyTreeTests.NewStrategy("系統策略", "2330.TW");
            system.Type = StrategyType.System;
            Engine.Instance.ImportPreset(new List<XSTradeStrategy> { system }, preset);

            // A logout and login reload the strategy list, which is what brings in the imported
            // preset.
            BrideMexMgr.Instance.LogOut();
            BrideMexMgr.Instance.Login();
            Assert.Contains(system.ID, Engine.Instance.GetStrategyIDList());
            Assert.Equal(StrategyType.System, Engine.Instance.GetStrategyType(system.ID));
            // A preset strategy is not the user's: it cannot be renamed.
            Assert.False(Engine.Instance.RenameStrategy(system.ID, "改名"));

            // A new user's first login counts as an upgrade; the second still has one copy.
            string userFolder = Path.Combine(_f.Root, "user2");
            Directory.CreateDirectory(userFolder);
            try
            {
                _f.App.SetSetting("User.XSFolder", userFolder);
                // Two logins under the new folder: the second must not add the preset again, so
                // exactly one copy remains.
                for (int login = 0; login < 2; login++)
                {
                    BrideMexMgr.Instance.LogOut();
                    BrideMexMgr.Instance.Login();
                    Assert.Single(Engine.Instance.GetStrategyIDList(), system.ID);
                }
            }
            finally
            {
                // Switch back to the fixture's user folder and log in again, so later tests see
                // their own database.
                _f.App.SetSetting("User.XSFolder", _f.UserFolder);
                BrideMexMgr.Instance.LogOut();
                BrideMexMgr.Instance.Login();
            }
        });
    }
}
