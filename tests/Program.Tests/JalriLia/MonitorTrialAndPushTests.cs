using System.Collections.Generic;
using System.Linq;
using BrideMex;
using BrideMex.Common.Enums;
using BrideMex.Common.StrategyTreeView;
using Newtonsoft.Json.Linq;
using Xunit;
using Engine = JalriLia.JalriLia;
using Tree = JalriLia.ClassifyTreeManager;

namespace Program.Tests.JalriLia
{
    [Collection("Engine")]
    public class MonitorTrialAndPushTests
    {
        private readonly EngineFixture _f;

        public MonitorTrialAndPushTests(EngineFixture f)
        {
            _f = f;
        }

        /// <summary>The messages the host was asked to deliver since the first count.</summary>
        private System.Tuple<string, string>[] Sent(int from) => _f.App.SentMessages.ToArray().Skip(from).ToArray();

        [Fact]
        public void PhoneMonitorStopCommandStopsTheStrategyAndShutdownTellsThePhone() => EngineFixture.Host(() =>
        {
            string id = StrategyTreeTests.AddStrategy("手機停止", "2330.TW");
            // This count is taken before Execute, so Sent(sent) matches only messages this test
            // caused.
            int sent = _f.App.SentMessages.Count;
            try
            {
                Assert.True(Engine.Instance.Execute(id, ExecuteBy.Manual));
                Assert.True(EngineFixture.Eventually(() => _f.Engine.IsRunning(id)));
                // The strategy's state goes to the phone in its own message, not as a launch (6).
                Assert.True(EngineFixture.Eventually(() => Sent(sent).Any(m => m.Item1 == "Monitor" + (int)MonitorCommands.UpdateStrategyState && m.Item2.Contains(id))));
                // Assert.All passes on an empty set, so this holds even when no Monitor6 message
                // was sent.
                Assert.All(Sent(sent).Where(m => m.Item1 == "Monitor6"), m => Assert.Contains("PCName", m.Item2));

                // The command is the JSON text a phone sends, built here with the Stop action and
                // the strategy id.
                BrideMexMgr.Instance.ProcessATMonitorCmd(new JObject { ["Action"] = (int)ATMointorAction.Stop, ["ID"] = id, ["DelOrder"] = 0 }.ToString());
                Assert.True(EngineFixture.Eventually(() => !_f.Engine.IsRunning(id)));
                // Once the engine reports the run ended, the executing list must already be
                // updated, so no polling is needed.
                Assert.DoesNotContain(id, BrideMexMgr.Instance.GetExecutingList());
                // The last running strategy's stop shuts the monitor down.
                Assert.True(EngineFixture.Eventually(() => Sent(sent).Any(m => m.Item1 == "Monitor7")));

                // Not JSON, or no action: nothing happens.
                BrideMexMgr.Instance.ProcessATMonitorCmd("stop all");
                BrideMexMgr.Instance.ProcessATMonitorCmd("{\"ID\":\"" + id + "\"}");

                BrideMexMgr.Instance.ShutdownATMonitor();
                Assert.Contains(_f.App.SentMessages, m => m.Item1 == "Monitor7");
            }
            finally
            {
                Tree.TreeViewManager.RemoveItem(new List<string> { id });
            }
        });

        [Fact]
        public void FillsArePushedToThePhoneAndKeptInItsHistory() => EngineFixture.Host(() =>
        {
            string id = StrategyTreeTests.AddStrategy("成交推播", "2330.TW");
            // Push is turned on and aimed at the phone before Execute, so that each fill goes out
            // as a Mobile message.
            Engine.Instance.SetStrategyPushState(id, true);
            Engine.Instance.SetStrategyPushTarget(id, PushTarget.PhoneMessage);
            // This count is taken after the push settings, so only messages from the run are
            // matched.
            int sent = _f.App.SentMessages.Count;
            try
            {
                Assert.True(Engine.Instance.Execute(id, ExecuteBy.Manual));
                // Fills are reported only after the strategy reaches Executing, not merely once
                // the engine runs it.
                Assert.True(EngineFixture.Eventually(() => Engine.Instance.GetStrategyState(id) == StrategyState.Executing));
                _f.Engine.ReportFill(id, "2330.TW", 2, 600.0);
                // A negative quantity is a sell: one share at 610.
                _f.Engine.ReportFill(id, "2330.TW", -1, 610.0);
                // Two fills give exactly two Mobile messages.
                Assert.True(EngineFixture.Eventually(() => Sent(sent).Count(m => m.Item1 == "Mobile") == 2));

                // The timestamp is earlier than the run, so the reply's Records text must include
                // the sell at 610.
                BrideMexMgr.Instance.ProcessATMonitorCmd(new JObject { ["Action"] = (int)ATMointorAction.HistoryRecord, ["ID"] = id, ["Timestamp"] = "2026/01/01 09:00:00" }.ToString());
                Assert.True(EngineFixture.Eventually(() => Sent(sent).Any(m => m.Item1 == "Monitor" + (int)MonitorCommands.RecordHistory && ((string)JObject.Parse(m.Item2)["Records"]).Contains("610"))));
                Engine.Instance.Stop(id, StopBy.Manual, false);
                Assert.True(EngineFixture.Eventually(() => !_f.Engine.IsRunning(id)));
            }
            finally
            {
                Tree.TreeViewManager.RemoveItem(new List<string> { id });
            }
        });

        [Fact]
        public void AHistoryRequestWithAnUnreadableTimestampIsStillAnswered() => EngineFixture.Host(() =>
        {
            string id = StrategyTreeTests.AddStrategy("時間戳記", "2330.TW");
            int sent = _f.App.SentMessages.Count;
            try
            {
                Assert.True(Engine.Instance.Execute(id, ExecuteBy.Manual));
                Assert.True(EngineFixture.Eventually(() => Engine.Instance.GetStrategyState(id) == StrategyState.Executing));
                // This timestamp cannot be read as a date, yet the reply must still name the
                // strategy.
                BrideMexMgr.Instance.ProcessATMonitorCmd(new JObject { ["Action"] = (int)ATMointorAction.HistoryRecord, ["ID"] = id, ["Timestamp"] = "09:00 today" }.ToString());
                Assert.True(EngineFixture.Eventually(() => Sent(sent).Any(m => m.Item1 == "Monitor" + (int)MonitorCommands.RecordHistory && m.Item2.Contains(id))));
                Engine.Instance.Stop(id, StopBy.Manual, false);
                Assert.True(EngineFixture.Eventually(() => !_f.Engine.IsRunning(id)));
            }
            finally
            {
                Tree.TreeViewManager.RemoveItem(new List<string> { id });
            }
        });

        [Fact]
        public void LicenceLimitsRefuseRunsBeyondTheLevel() => EngineFixture.Host(() =>
        {
            // The frequency here is 9, while every other test strategy uses 8.
            string minute5 = StrategyTreeTests.AddStrategy("五分鐘", "2330.TW", freq: 9);
            // Six symbols is one more than the trial limit of five.
            string six = StrategyTreeTests.AddStrategy("六檔", "2330.TW,2317.TW,2454.TW,1101.TW,1102.TW,1216.TW");
            var popups = new List<string>();
            // Each popup is recorded as the strategy id followed by the message, so the checks
            // below match on the id prefix.
            global::BrideMex.Common.Events.TrialPopupEvent onPopup = (sid, msg, module) => popups.Add(sid + msg);
            Engine.Instance.TrialPopup += onPopup;
            try
            {
                // The stand-in host answers the most restricted level: only one-minute runs.
                Assert.False(Engine.Instance.Execute(minute5, ExecuteBy.Manual));
                Assert.False(_f.Engine.IsRunning(minute5));
                Assert.Contains(popups, p => p.StartsWith(minute5));

                // A trial may run at most five symbols.
                _f.App.SetAutoTradeAuth(AutoTradeAuth.PROBATION);
                Assert.False(Engine.Instance.Execute(six, ExecuteBy.Manual));
                Assert.Contains(popups, p => p.StartsWith(six));
                // Both refusals leave nothing executing.
                Assert.Empty(BrideMexMgr.Instance.GetExecutingList());
                Assert.DoesNotContain(popups, p => p.Contains("{"));

                // Once the level allows it, the refused strategy runs.
                _f.App.SetAutoTradeAuth(AutoTradeAuth.Authorized);
                Assert.True(Engine.Instance.Execute(minute5, ExecuteBy.Manual));
                Assert.True(EngineFixture.Eventually(() => _f.Engine.IsRunning(minute5)));
                Engine.Instance.Stop(minute5, StopBy.Manual, false);
                Assert.True(EngineFixture.Eventually(() => !_f.Engine.IsRunning(minute5)));
            }
            finally
            {
                // Restoring Disabled matters because the first check of this test assumes that
                // level.
                _f.App.SetAutoTradeAuth(AutoTradeAuth.Disabled);
                Engine.Instance.TrialPopup -= onPopup;
                Tree.TreeViewManager.RemoveItem(new List<string> { minute5, six });
            }
        });

        [Fact]
        public void PushSettingsAreKeptInTheUsersDatabase() => EngineFixture.Host(() =>
        {
            var mobile = new List<bool>();
            global::BrideMex.Common.Events.UpdatePushToMobileEvent onMobile = on => mobile.Add(on);
            Engine.Instance.UpdatePushToMobile += onMobile;
            try
            {
                // The setting is not saved explicitly here: the value must come back through the
                // logout and login.
                BrideMexMgr.Instance.UserConfig.EnableMobilePush = true;
                BrideMexMgr.Instance.LogOut();
                BrideMexMgr.Instance.Login();
                Assert.True(BrideMexMgr.Instance.UserConfig.EnableMobilePush);
                Assert.False(BrideMexMgr.Instance.UserConfig.EnableMSNPush);
                // The login announces the loaded setting exactly once, as true.
                Assert.Equal(new List<bool> { true }, mobile);
            }
            finally
            {
                Engine.Instance.UpdatePushToMobile -= onMobile;
                // Turning push off and saving it makes the next login read it as off.
                BrideMexMgr.Instance.UserConfig.EnableMobilePush = false;
                BrideMexMgr.Instance.SaveUserConfig();
            }
        });
    }
}
