using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex;
using BrideMex.Common.Enums;
using BrideMex.Utilities.Storage;
using CyleRix.StrategyOverview.Common;
using CyleRix.StrategyOverview.Service;
using Program.Tests.JalriLia;
using Xunit;

namespace Program.Tests.CyleRix
{
    /// <summary>
    /// The strategy overview's column set: chosen columns and their order are kept in the user's
    /// SQLite file and give the overview its columns when it starts.
    /// </summary>
    [Collection("Engine")]
    public class OverviewColumnSetTests
    {
        private class Setting : IColumnSetting
        {
            public string Description { get; set; }
            public bool IsChecked { get; set; }
            public bool IsEnabled { get; set; }
            public int OrderIndex { get; set; }
            public bool IsVisibleInPopup { get; set; }
        }

        public OverviewColumnSetTests(EngineFixture engine)
        {
            _ = engine;
            new StrategyDataStorage<StrategyOverviewFieldSettingProbe>(BrideMexMgr.Instance.UserConfig.UserDataPath, "StrategyOverviewFieldSetting").DeleteAll();
        }

        [Fact]
        public void SavedColumnSetGivesTheOverviewItsColumnsInOrder()
        {
            var storage = new DBColumnEditStorage();
            var settings = storage.GetDefault().Select(s => new Setting
            {
                Description = s.Description, IsChecked = s.IsChecked, IsEnabled = s.IsEnabled,
                OrderIndex = s.OrderIndex, IsVisibleInPopup = s.IsVisibleInPopup,
            }).ToList();
            // The user moves the account column before the name and turns the execute state off.
            settings.Single(s => s.Description == "帳號").OrderIndex = 1;
            settings.Single(s => s.Description == "動作").OrderIndex = 7;
            settings.Single(s => s.Description == "狀態").IsChecked = false;
            storage.Save(settings.Cast<IColumnSetting>().ToList());

            IList<Type> columns = new ColumnEditService(new DBColumnEditStorage()).GetInitColumns();

            Assert.Equal(new[]
            {
                typeof(ISelectColumn), typeof(IAccountColumn), typeof(INameColumn), typeof(ITotalPositionColumn),
                typeof(IFilledPositionColumn), typeof(ITotalProfitColumn), typeof(IActionColumn), typeof(ISchedulerInfoColumn),
            }, columns);
        }

        [Fact]
        public void NothingStoredGivesTheDefaultColumns()
        {
            Assert.False(new DBColumnEditStorage().TryLoad(out _));

            IList<Type> columns = new ColumnEditService(new DBColumnEditStorage()).GetInitColumns();

            Assert.Equal(typeof(ISelectColumn), columns.First());
            Assert.Contains(typeof(IExecuteStateColumn), columns);
            Assert.DoesNotContain(typeof(ITotalPositionLongColumn), columns);
        }

        [Fact]
        public void OldColumnNamesAreRenamedWhenTheSetIsRead()
        {
            var old = new StrategyDataStorage<StrategyOverviewFieldSettingProbe>(BrideMexMgr.Instance.UserConfig.UserDataPath, "StrategyOverviewFieldSetting");
            old.SaveRange(new[]
            {
                new StrategyOverviewFieldSettingProbe { Description = "策略名稱", IsChecked = true, OrderIndex = 0, IsVisibleInPopup = true },
                new StrategyOverviewFieldSettingProbe { Description = "策略部位", IsChecked = true, OrderIndex = 1, IsVisibleInPopup = true },
                new StrategyOverviewFieldSettingProbe { Description = "策略部位(多)", IsChecked = false, OrderIndex = 2, IsVisibleInPopup = true },
            });
            new VersionInfoReader(BrideMexMgr.Instance.UserConfig.UserDataPath).Update(VersionInfoKey.SymbolProfitVersion, "0");

            Assert.True(new DBColumnEditStorage().TryLoad(out var loaded));

            Assert.Equal(new[] { "策略名稱", "目標部位", "目標部位(多)" }, loaded.OrderBy(s => s.OrderIndex).Select(s => s.Description));
        }
    }

    /// <summary>
    /// The overview's row type as stored (the project's type is internal): same table, same columns.
    /// </summary>
    public class StrategyOverviewFieldSettingProbe
    {
        [global::BrideMex.Common.Attributes.StoragePrimaryKey]
        public string Description { get; set; }
        public bool IsChecked { get; set; }
        public bool IsEnabled { get; set; }
        public int OrderIndex { get; set; }
        public bool IsVisibleInPopup { get; set; }
    }
}
