using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using BrideMex;
using BrideMex.Common.Enums;
using BrideMex.Utilities.Storage;
using CyleRix.StrategyProfit.Utility;
using Program.Tests.JalriLia;
using Xunit;
using OverviewStorage = CyleRix.StrategyOverview.Service.DBColumnEditStorage;
using ProfitStorage = CyleRix.StrategyProfit.Service.DBColumnEditStorage;

namespace Program.Tests.CyleRix
{
    /// <summary>
    /// The symbol profit view's column set and the overview's column set are both renamed once
    /// from the old position label; each view's rename runs whichever view the user opens first.
    /// </summary>
    [Collection("Engine")]
    public class ProfitColumnSetTests
    {
        private readonly StrategyDataStorage<SymbolProfitFieldSettingProbe> _profit;
        private readonly StrategyDataStorage<StrategyOverviewFieldSettingProbe> _overview;

        public ProfitColumnSetTests(EngineFixture engine)
        {
            _ = engine;
            string path = BrideMexMgr.Instance.UserConfig.UserDataPath;
            _profit = new StrategyDataStorage<SymbolProfitFieldSettingProbe>(path, "SymbolProfitFieldSetting");
            _overview = new StrategyDataStorage<StrategyOverviewFieldSettingProbe>(path, "StrategyOverviewFieldSetting");
            _profit.DeleteAll();
            _overview.DeleteAll();
            // Column sets saved by a version that still used the old label, before any rename ran.
            _profit.SaveRange(new[]
            {
                new SymbolProfitFieldSettingProbe { Description = "商品", IsChecked = true, OrderIndex = 0, IsVisibleInPopup = true },
                new SymbolProfitFieldSettingProbe { Description = "策略部位", IsChecked = true, OrderIndex = 1, IsVisibleInPopup = true },
            });
            _overview.SaveRange(new[]
            {
                new StrategyOverviewFieldSettingProbe { Description = "策略名稱", IsChecked = true, OrderIndex = 0, IsVisibleInPopup = true },
                new StrategyOverviewFieldSettingProbe { Description = "策略部位", IsChecked = true, OrderIndex = 1, IsVisibleInPopup = true },
            });
            var versions = new VersionInfoReader(path);
            versions.Update(VersionInfoKey.SymbolProfitVersion, "0");
            versions.Update(VersionInfoKey.Interactive_FieldVersion, "0");
        }

        [Fact]
        public void ProfitViewOpenedFirstLeavesTheOverviewRenameToRun()
        {
            Assert.True(new ProfitStorage().TryLoad(out var profit));
            Assert.True(new OverviewStorage().TryLoad(out var overview));

            Assert.Equal(new[] { "商品", "目標部位" }, profit.OrderBy(s => s.OrderIndex).Select(s => s.Description));
            Assert.Equal(new[] { "策略名稱", "目標部位" }, overview.OrderBy(s => s.OrderIndex).Select(s => s.Description));
        }

        [Fact]
        public void OverviewOpenedFirstLeavesTheProfitRenameToRun()
        {
            Assert.True(new OverviewStorage().TryLoad(out var overview));
            Assert.True(new ProfitStorage().TryLoad(out var profit));

            Assert.Equal(new[] { "策略名稱", "目標部位" }, overview.OrderBy(s => s.OrderIndex).Select(s => s.Description));
            Assert.Equal(new[] { "商品", "目標部位" }, profit.OrderBy(s => s.OrderIndex).Select(s => s.Description));
        }

        [Fact]
        public void ProfitUpdatesAfterOneThatFailsAreStillApplied()
        {
            var applied = new BlockingCollection<int>();
            var queue = new ProducerConsumerUtility<int>(n =>
            {
                if (n == 1)
                {
                    throw new InvalidOperationException("row gone");
                }
                applied.Add(n);
                return Task.CompletedTask;
            });

            queue.Produce(1);
            queue.Produce(2);

            Assert.True(applied.TryTake(out int next, TimeSpan.FromSeconds(5)));
            Assert.Equal(2, next);
            queue.Dispose();
        }
    }

    /// <summary>
    /// The symbol profit view's row type as stored (the project's type is internal).
    /// </summary>
    public class SymbolProfitFieldSettingProbe
    {
        [global::BrideMex.Common.Attributes.StoragePrimaryKey]
        public string Description { get; set; }
        public bool IsChecked { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsVisibleInPopup { get; set; }
        public int OrderIndex { get; set; }
    }
}
