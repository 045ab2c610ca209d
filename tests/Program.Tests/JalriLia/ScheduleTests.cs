using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.StrategyTreeView;
using global::JalriLia;
using Xunit;
using Tree = JalriLia.ClassifyTreeManager;

namespace Program.Tests.JalriLia
{
    [Collection("Engine")]
    public class ScheduleTests
    {
        private readonly EngineFixture _f;

        public ScheduleTests(EngineFixture f)
        {
            _f = f;
        }

        [Fact]
        public void ScheduleIsSavedAnnouncedKeptAndDisabled() => EngineFixture.Host(() =>
        {
            var s = StrategyTreeTests.NewStrategy("排程測試", "2330.TW");
            Tree.TreeViewManager.CreateStrategy(Tree.TreeViewManager.GetRootItemBySystemType(TreeViewSystemType.User), s);
            var changes = new List<ScheduleChangeEventArgs>();
            ScheduleSettingChangeEvent onChange = a => changes.Add(a);
            XSTradeScheduleManager.ScheduleManager.ScheduleSettingChange += onChange;
            try
            {
                // Start and end times are HH:mm strings.
                var setting = new StrategyScheduleSetting { StrategyID = s.ID, StartTime = "09:00", EndTime = "13:30", Enable = true };
                Assert.True(XSTradeScheduleManager.ScheduleManager.SaveScheduleSetting(setting));
                // A first save is announced as an execute-setting change, and only a changed start
                // time is announced as a time change.
                Assert.Equal(ScheduleFieldChanged.ExecuteSetting, changes.Last().fieldChanged);
                Assert.Contains(XSTradeScheduleManager.ScheduleManager.GetEnableScheduleStrategySetting(), x => x.StrategyID == s.ID);
                // An enabled schedule also lists the strategy in the tree's schedule group.
                Assert.Contains(Tree.TreeViewManager.GetScheduleMember(), x => x.ItemId == s.ID);

                // A new start time is announced as a time change.
                var later = new StrategyScheduleSetting { StrategyID = s.ID, StartTime = "10:00", EndTime = "13:30", Enable = true };
                Assert.True(XSTradeScheduleManager.ScheduleManager.SaveScheduleSetting(later));
                Assert.Equal(s.ID, changes.Last().ID);
                Assert.Equal("10:00", changes.Last().StartTime);
                Assert.Equal(ScheduleFieldChanged.ExecutionTime, changes.Last().fieldChanged);

                // The new login must read the schedule back from the user's database.
                BrideMexMgr.Instance.LogOut();
                BrideMexMgr.Instance.Login();
                Assert.True(XSTradeScheduleManager.ScheduleManager.CheckStrategySettingExist(s.ID, out var kept));
                Assert.Equal("10:00", kept.StartTime);

                Assert.True(XSTradeScheduleManager.ScheduleManager.DisableScheduleSetting(kept));
                Assert.DoesNotContain(XSTradeScheduleManager.ScheduleManager.GetEnableScheduleStrategySetting(), x => x.StrategyID == s.ID);
                // Disabling the schedule of an unknown strategy id returns false.
                Assert.False(XSTradeScheduleManager.ScheduleManager.DisableScheduleSetting(new StrategyScheduleSetting { StrategyID = "none" }));
            }
            finally
            {
                XSTradeScheduleManager.ScheduleManager.ScheduleSettingChange -= onChange;
                Tree.TreeViewManager.RemoveItem(new List<string> { s.ID });
            }
        });

        [Fact]
        public void ARunInsideTheWindowIsNotRepeatedTheSameDay()
        {
            var manager = XSTradeScheduleManager.ScheduleManager;
            // Opens an hour ahead and ends half an hour ahead: an overnight window that holds now at any hour.
            string start = DateTime.Now.AddMinutes(60).ToString("HH:mm");
            string end = DateTime.Now.AddMinutes(30).ToString("HH:mm");
            // A MinValue last run means it has never run, so it may run now.
            Assert.True(manager.CanRunSchedule(start, end, DateTime.MinValue));
            // It ran a minute ago inside the same window, so it is not run again today.
            Assert.False(manager.CanRunSchedule(start, end, DateTime.Now.AddMinutes(-1)));
            // The window opens in ten minutes, so now falls outside it.
            Assert.False(manager.CanRunSchedule(DateTime.Now.AddMinutes(10).ToString("HH:mm"), DateTime.Now.AddMinutes(20).ToString("HH:mm"), DateTime.MinValue));
            // It opens 20 minutes ahead and closed 20 minutes ago, so now falls in the gap.
            Assert.False(manager.CanRunSchedule(DateTime.Now.AddMinutes(20).ToString("HH:mm"), DateTime.Now.AddMinutes(-20).ToString("HH:mm"), DateTime.MinValue));
        }
    }
}
