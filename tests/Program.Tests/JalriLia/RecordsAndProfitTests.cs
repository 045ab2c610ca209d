using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Enums;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.StrategyTreeView;
using global::JalriLia.ExecutionRecord;
using Xunit;
using Engine = JalriLia.JalriLia;
using Tree = JalriLia.ClassifyTreeManager;

namespace Program.Tests.JalriLia
{
    [Collection("Engine")]
    public class RecordsAndProfitTests
    {
        private readonly EngineFixture _f;

        public RecordsAndProfitTests(EngineFixture f)
        {
            _f = f;
        }

        /// <summary>Runs a new strategy on the symbol, has the engine report the fills, and stops it.</summary>
        private string RunWithFills(string name, string symbol, params Tuple<int, double>[] fills)
        {
            var s = StrategyTreeTests.NewStrategy(name, symbol);
            Tree.TreeViewManager.CreateStrategy(Tree.TreeViewManager.GetRootItemBySystemType(TreeViewSystemType.User), s);
            Assert.True(Engine.Instance.Execute(s.ID, ExecuteBy.Manual));
            Assert.True(EngineFixture.Eventually(() => Engine.Instance.GetStrategyState(s.ID) == StrategyState.Executing));
            // Each fill is a pair of quantity and price, where a negative quantity is a sell.
            foreach (var fill in fills)
            {
                _f.Engine.ReportFill(s.ID, symbol, fill.Item1, fill.Item2);
            }
            // The stop comes right after the fills, so the records and profit must already hold
            // them.
            Engine.Instance.Stop(s.ID, StopBy.Manual, false);
            Assert.True(EngineFixture.Eventually(() => !_f.Engine.IsRunning(s.ID)));
            return s.ID;
        }

        [Fact]
        public void RecordsOfARunAreReadPagedFilteredAndExportedToCsv() => EngineFixture.Host(() =>
        {
            string id = RunWithFills("紀錄測試", "2330.TW", Tuple.Create(2, 100.0), Tuple.Create(-1, 105.0));
            string csv = Path.Combine(_f.Root, "records.csv");
            try
            {
                var history = new ExecutionRecordReader().GetExecutionHistory(id).Result;
                Assert.True(history.OK);
                // There was one run, so the history has exactly one entry.
                DateTime run = history.ExecutionHistory.Single();

                // The engine's start and stop notices are not records of the run: the fills are two.
                Assert.Equal(2, new PagedDataProvider(id, run, ExecutionRecordOrdering.TriggerTimeAsc, null).FetchCount());
                // Filtering on fills still gives two, because the run has no other records.
                var pages = new PagedDataProvider(id, run, ExecutionRecordOrdering.TriggerTimeAsc, new SearchCondition { Actions = { ActionType.SOFilled } });
                Assert.Equal(2, pages.FetchCount());
                // Pages of one at offsets 0 and 1, in trigger-time order: first the buy of 2 at
                // 100, then the sell of 1 at 105.
                var first = pages.FetchRange(0, 1).Single();
                var second = pages.FetchRange(1, 1).Single();
                Assert.Equal(ActionType.SOFilled, first.Type);
                Assert.Equal(2, ((SOFilled)first.RecordData).Qty);
                Assert.Contains("股數:2 價格:100", first.Message);
                Assert.Equal(-1, ((SOFilled)second.RecordData).Qty);
                // The stock name comes from the symbol: 2330.TW gives 台積電.
                Assert.Equal("台積電", first.StockName);
                // The negative quantity is shown in the sell colour.
                Assert.Equal(ExecutionRecordActionTypeColor.Sell, second.TypeBrush);

                var onlyOrders = new PagedDataProvider(id, run, ExecutionRecordOrdering.TriggerTimeAsc, new SearchCondition { Actions = { ActionType.SOOrder } });
                // The run placed no orders, only fills.
                Assert.Equal(0, onlyOrders.FetchCount());

                using (var fs = new FileStream(csv, FileMode.Create))
                {
                    new RecordExportHelper(id).ExportAsync(fs).Wait();
                }
                // The file is read with Encoding.Default, so the Chinese name matches only if the
                // export writes that same encoding.
                var lines = File.ReadAllLines(csv, Encoding.Default);
                // One header line plus one line per fill: 1 + 2 = 3.
                Assert.Equal(3, lines.Length);
                // Every row has as many fields as the header.
                Assert.Equal(lines[1].Split(',').Length, lines[0].Split(',').Length);
                Assert.Contains("台積電", lines[1]);
                // Fields are quoted, and a row begins with the trigger date as yyyyMMdd.
                Assert.StartsWith("\"" + first.TriggerTime.ToString("yyyyMMdd"), lines[1]);
            }
            finally
            {
                Tree.TreeViewManager.RemoveItem(new List<string> { id });
            }
        });

        [Fact]
        public void EachRunKeepsItsOwnRecordsUntilTheKeepDaysDropThem() => EngineFixture.Host(() =>
        {
            // Two runs one after the other, as a rule started within the same second.
            string id = RunWithFills("兩次執行", "2317.TW", Tuple.Create(3, 100.0));
            try
            {
                // The second run starts only after the first has fully returned to Ready.
                Assert.True(EngineFixture.Eventually(() => Engine.Instance.GetStrategyState(id) == StrategyState.Ready));
                Assert.True(Engine.Instance.Execute(id, ExecuteBy.Manual));
                Assert.True(EngineFixture.Eventually(() => Engine.Instance.GetStrategyState(id) == StrategyState.Executing));
                _f.Engine.ReportFill(id, "2317.TW", 5, 101.0);
                Engine.Instance.Stop(id, StopBy.Manual, false);
                Assert.True(EngineFixture.Eventually(() => !_f.Engine.IsRunning(id)));

                var runs = new ExecutionRecordReader().GetExecutionHistory(id).Result.ExecutionHistory;
                Assert.Equal(2, runs.Count);
                // Each run holds only its own fill, 3 in the first and 5 in the second, in history
                // order.
                var quantities = runs.Select(run => new PagedDataProvider(id, run, ExecutionRecordOrdering.TriggerTimeAsc, null).FetchRange(0, 10).Select(r => ((SOFilled)r.RecordData).Qty).Single());
                Assert.Equal(new[] { 3, 5 }, quantities);

                // Zero keep days drops every run, today's included, and the purge is polled for
                // because it does not happen at once.
                global::BrideMex.ExecutionRecordUtil.SetKeepDays(0);
                Assert.True(EngineFixture.Eventually(() => new ExecutionRecordReader().GetExecutionHistory(id).Result.ExecutionHistory.Count == 0));
            }
            finally
            {
                Tree.TreeViewManager.RemoveItem(new List<string> { id });
            }
        });

        [Fact]
        public void FillsAndTheQuoteGiveTheStrategysHoldingAndProfit() => EngineFixture.Host(() =>
        {
            // The quote is set before the run, so the first valuation uses 1010.
            _f.Quotes.SetQuote("2454.TW", 1010, 990);
            var s = StrategyTreeTests.NewStrategy("損益測試", "2454.TW");
            Tree.TreeViewManager.CreateStrategy(Tree.TreeViewManager.GetRootItemBySystemType(TreeViewSystemType.User), s);
            try
            {
                Assert.True(Engine.Instance.Execute(s.ID, ExecuteBy.Manual));
                Assert.True(EngineFixture.Eventually(() => Engine.Instance.GetStrategyState(s.ID) == StrategyState.Executing));
                var profits = Engine.Instance.ProfitManager;
                _f.Engine.ReportFill(s.ID, "2454.TW", 2, 1000.0);
                // Position and average price come from the fill: 2 shares at 1000.
                Assert.True(EngineFixture.Eventually(() => profits.GetStrategySymbolPosition(s.ID, "2454.TW").Position == 2));
                Assert.Equal(1000m, profits.GetStrategySymbolPosition(s.ID, "2454.TW").Price);
                // The symbol's quote is subscribed by the time the fill is booked.
                Assert.True(_f.Quotes.IsSubscribed("2454.TW"));
                // Running, the profit follows the quote: 2 * (1010 - 1000), then 2 * (1025 - 1000).
                Assert.True(EngineFixture.Eventually(() => profits.GetStrategyDayProfit(s.ID) == 20m));
                _f.Quotes.SetQuote("2454.TW", 1025, 990);
                Assert.True(EngineFixture.Eventually(() => profits.GetStrategyDayProfit(s.ID) == 50m));

                // Stopped, the engine's closing statement keeps it at the quote's last price.
                Engine.Instance.Stop(s.ID, StopBy.Manual, false);
                Assert.True(EngineFixture.Eventually(() => !_f.Engine.IsRunning(s.ID)));
                Assert.True(EngineFixture.Eventually(() => Engine.Instance.GetStrategyState(s.ID) == StrategyState.Ready));
                // Once the strategy is back at Ready, the closing figure is final, so it is read
                // without polling.
                Assert.Equal(50m, profits.GetStrategyDayProfit(s.ID));
                // There is only one symbol, so the strategy profit and the symbol profit agree.
                Assert.Equal(50m, profits.GetStrategySymbolDayProfit(s.ID, "2454.TW"));
            }
            finally
            {
                Tree.TreeViewManager.RemoveItem(new List<string> { s.ID });
            }
        });

        [Fact]
        public void WithNoQuoteAtAllTheProfitKeepsTheEnginesFigure() => EngineFixture.Host(() =>
        {
            // 2317.TW has neither a last price nor a reference price in the quote stand-in.
            var s = StrategyTreeTests.NewStrategy("無報價損益", "2317.TW");
            Tree.TreeViewManager.CreateStrategy(Tree.TreeViewManager.GetRootItemBySystemType(TreeViewSystemType.User), s);
            try
            {
                Assert.True(Engine.Instance.Execute(s.ID, ExecuteBy.Manual));
                Assert.True(EngineFixture.Eventually(() => Engine.Instance.GetStrategyState(s.ID) == StrategyState.Executing));
                var profits = Engine.Instance.ProfitManager;
                _f.Engine.ReportFill(s.ID, "2317.TW", 2, 100.0);
                Assert.True(EngineFixture.Eventually(() => profits.GetStrategySymbolPosition(s.ID, "2317.TW").Position == 2));
                Engine.Instance.Stop(s.ID, StopBy.Manual, false);
                Assert.True(EngineFixture.Eventually(() => !_f.Engine.IsRunning(s.ID)));
                Assert.True(EngineFixture.Eventually(() => Engine.Instance.GetStrategyState(s.ID) == StrategyState.Ready));
                // No price to value the holding with: the engine's statement (0) stands.
                Assert.Equal(0m, profits.GetStrategySymbolDayProfit(s.ID, "2317.TW"));
            }
            finally
            {
                Tree.TreeViewManager.RemoveItem(new List<string> { s.ID });
            }
        });
    }
}
