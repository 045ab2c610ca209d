/*
 * Drives RevisePositionViewModel the way the revise-position dialog does. Each test creates a
 * strategy through StrategyTreeTests.AddStrategy, adds rows to the view model and runs
 * ExitCommand, then reads the strategy's InitPosition back from the engine to see what was saved.
 * Every test body runs inside EngineFixture.Host. The class joins the "Engine" collection, so it
 * shares that engine fixture and runs one test at a time with the other tests there.
 */
using System.Linq;
using BrideMex.Common.Trade;
using CyleRix.StrategySettingWizard.ViewModel;
using Program.Tests.JalriLia;
using Xunit;
using Engine = JalriLia.JalriLia;

namespace Program.Tests.CyleRix
{
    /// <summary>
    /// Revising the positions of a running strategy: what the user confirms in the dialog is
    /// what the strategy keeps.
    /// </summary>
    [Collection("Engine")]
    public class RevisePositionTests
    {
        public RevisePositionTests(EngineFixture engine)
        {
            // The fixture is taken only so xUnit sets up the shared engine before these tests run;
            // the value itself is discarded.
            _ = engine;
        }

        [Fact]
        public void EveryEditedRowIsSavedToTheStrategy() => EngineFixture.Host(() =>
        {
            string id = StrategyTreeTests.AddStrategy("部位修正", "2330.TW,2317.TW");
            // Exit is triggered through ExitCommand below, so both delegate arguments are given
            // empty bodies.
            var vm = new RevisePositionViewModel(id, "2330.TW,2317.TW", null, _ => { }, () => { });
            vm.Rows.Add(RevisePositionRowViewModel.CreateFrom(new global::CyleRix.StrategySettingWizard.Interface.CustomPositionRowData
            {
                SymbolID = "2330.TW", Position = 2, Price = 600, CreatePositionTime = "2024/05/01 00:00:00.000"
            }));
            vm.Rows.Add(RevisePositionRowViewModel.CreateFrom(new global::CyleRix.StrategySettingWizard.Interface.CustomPositionRowData
            {
                SymbolID = "2317.TW", Position = 3, Price = 100, CreatePositionTime = "2024/05/02 00:00:00.000"
            }));

            vm.ExitCommand.Execute(null);

            // Saved entries are matched by the engine's GetTradeSymbolID of each ID rather than
            // the raw "2330.TW" string.
            var saved = Engine.Instance.GetClonedStrategy(id).TradeParameter.InitPosition;
            TradePosition first = saved.Single(p => p.Symbol == Engine.Instance.GetTradeSymbolID("2330.TW"));
            TradePosition second = saved.Single(p => p.Symbol == Engine.Instance.GetTradeSymbolID("2317.TW"));
            Assert.Equal(2, first.Position);
            Assert.Equal(3, second.Position);
            Assert.Equal(100m, second.Price);
        });

        [Fact]
        public void ARowWithItsPriceClearedIsSavedWithPriceZero() => EngineFixture.Host(() =>
        {
            string id = StrategyTreeTests.AddStrategy("部位修正清空", "2330.TW");
            var vm = new RevisePositionViewModel(id, "2330.TW", null, _ => { }, () => { });
            var row = RevisePositionRowViewModel.CreateFrom(new global::CyleRix.StrategySettingWizard.Interface.CustomPositionRowData
            {
                SymbolID = "2330.TW", Position = 2, Price = 600, CreatePositionTime = "2024/05/01 00:00:00.000"
            });
            vm.Rows.Add(row);
            // The user clears the price field before pressing exit.
            row.Price = null;

            // A row whose Price is null must still be saved, keeping Position 2 and storing Price
            // 0 instead of the original 600.
            vm.ExitCommand.Execute(null);

            TradePosition saved = Engine.Instance.GetClonedStrategy(id).TradeParameter.InitPosition
                .Single(p => p.Symbol == Engine.Instance.GetTradeSymbolID("2330.TW"));
            Assert.Equal(2, saved.Position);
            Assert.Equal(0m, saved.Price);
        });
    }
}
