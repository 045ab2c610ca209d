using System.Collections.Generic;
using System.Linq;
using BrideMex;
using BrideMex.Common.Enums;
using BrideMex.Common.StrategyTreeView;
using Xunit;
using Engine = JalriLia.JalriLia;
using Tree = JalriLia.ClassifyTreeManager;

namespace Program.Tests.JalriLia
{
    /// <summary>
    /// All engine test classes share one collection, so xUnit runs them one at a time against the
    /// same singletons and fixture.
    /// </summary>
    [Collection("Engine")]
    public class ExecuteTests
    {
        private readonly EngineFixture _f;

        public ExecuteTests(EngineFixture f)
        {
            _f = f;
        }

        [Fact]
        public void ExecuteRunsTheStrategyInTheEngineAndStopEndsIt() => EngineFixture.Host(() =>
        {
            string id = StrategyTreeTests.AddStrategy("執行測試", "2330.TW,2317.TW");
            try
            {
                Assert.True(Engine.Instance.Execute(id, ExecuteBy.Manual));
                Assert.True(EngineFixture.Eventually(() => _f.Engine.IsRunning(id)));
                Assert.True(EngineFixture.Eventually(() => BrideMexMgr.Instance.GetExecutingList().Contains(id)));
                // The count of exactly 1 holds only if no earlier test left a strategy running.
                Assert.Equal(1, BrideMexMgr.Instance.AutoTradeExecutingCount());

                BrideMexMgr.Instance.StopAutoTrade(id, StopBy.Manual, false);
                Assert.True(EngineFixture.Eventually(() => !_f.Engine.IsRunning(id)));
                Assert.True(EngineFixture.Eventually(() => !BrideMexMgr.Instance.GetExecutingList().Contains(id)));
            }
            finally
            {
                // Removing the item from the tree also drops the strategy from the engine, so
                // later tests do not see it.
                Tree.TreeViewManager.RemoveItem(new List<string> { id });
            }
        });

        [Fact]
        public void StopAllStopsEveryRunningStrategy() => EngineFixture.Host(() =>
        {
            string a = StrategyTreeTests.AddStrategy("全部停止A", "2330.TW");
            string b = StrategyTreeTests.AddStrategy("全部停止B", "2454.TW");
            try
            {
                Assert.True(Engine.Instance.Execute(a, ExecuteBy.Manual));
                Assert.True(Engine.Instance.Execute(b, ExecuteBy.Manual));
                Assert.True(EngineFixture.Eventually(() => BrideMexMgr.Instance.GetExecutingList().Count(x => x == a || x == b) == 2));

                BrideMexMgr.Instance.StopAllAutoTrade(false);
                Assert.True(EngineFixture.Eventually(() => !_f.Engine.IsRunning(a) && !_f.Engine.IsRunning(b)));
                // A count of 0 assumes no other strategy is still executing.
                Assert.True(EngineFixture.Eventually(() => BrideMexMgr.Instance.GetExecutingList().Count == 0));
            }
            finally
            {
                Tree.TreeViewManager.RemoveItem(new List<string> { a, b });
            }
        });
    }
}
