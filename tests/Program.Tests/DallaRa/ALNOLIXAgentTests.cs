/*
 * Runs ALNOLIXAgent end to end. Each test creates an agent from the class's config, feeds it stock
 * or futures records from OmsData as XML strings, and reads positions, matches and statements back
 * as XML rows. Reads poll with OmsData.WaitFor until the expected end state appears. The tests
 * cover offsetting lots, out-of-order fills, day-end clearing, per-symbol lots, position sort
 * order, saving book data and retrying a failed save, the query callback, the HTTP status
 * endpoint, restarting after closing all agents, and ignoring unknown accounts and malformed
 * records.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DallaRa;
using ZentaVio;
using Xunit;

namespace Program.Tests.DallaRa
{
    /// <summary>
    /// Picks one free port and builds its config once for the whole class. Every agent in the class
    /// is created from that config, so the HTTP tests know which port to call.
    /// </summary>
    public class ALNOLIXServerFixture
    {
        public int Port { get; private set; }
        public string Config { get; private set; }

        public ALNOLIXServerFixture()
        {
            Port = OmsData.FreePort();
            Config = OmsData.Config(Port, "001");
        }
    }

    [Collection("ZentaVioServices")]
    public class ALNOLIXAgentTests : IClassFixture<ALNOLIXServerFixture>
    {
        private readonly ALNOLIXServerFixture m_fixture;

        public ALNOLIXAgentTests(ALNOLIXServerFixture fixture)
        {
            m_fixture = fixture;
        }

        /// <summary>
        /// OmsData.ClearSavedBooks runs before each creation, so a new agent does not start from
        /// books saved by an earlier test; a null agent fails the test at once.
        /// </summary>
        private ALNOLIXAgent CreateAgent()
        {
            OmsData.ClearSavedBooks();
            ALNOLIXAgent agent = ALNOLIXServer.CreateOMSAgent(m_fixture.Config);
            Assert.NotNull(agent);
            return agent;
        }

        [Fact]
        public void StockPositionsAndStatementsFollowOrdersAndMatches()
        {
            ALNOLIXAgent agent = CreateAgent();

            agent.SetStockExpenseArgs(OmsData.StockExpenseArgs);
            agent.SetStockPositions(OmsData.StockPositions, OmsData.StockAid, string.Empty);
            agent.SetStockOrders(OmsData.StockOrders, OmsData.StockAid);
            agent.SetStockMatchs(OmsData.StockMatchs, OmsData.StockAid);

            // The agent answers reads while its processors are still applying the fills, so each
            // read waits for the fills' end state.
            string statements = OmsData.WaitFor(() => agent.GetStockStatements(string.Empty, OmsData.StockAid, string.Empty), s => s.Contains("A0002") && s.Contains("Sub"));
            string positions = OmsData.WaitFor(() => agent.GetStockPositions(0, string.Empty, OmsData.StockAid, string.Empty), p => OmsData.Rows(p).Count == 2 && p.Contains("1500"));
            // Position rows are keyed by OrderNo; after the orders and matches, lot Y0001 holds
            // 1500 and lot A0001 holds 1000.
            Dictionary<string, string> qty = OmsData.Rows(positions).Cast<XmlElement>().ToDictionary(r => r.GetAttribute("OrderNo"), r => r.GetAttribute("Qty"));
            Assert.Equal("1500", qty["Y0001"]);
            Assert.Equal("1000", qty["A0001"]);

            // Statement A0002 lists under Sub/Row the lot it offset, Y0001, with that lot's cost
            // and the profit realised against it.
            XmlElement offset = (XmlElement)OmsData.Rows(statements)
                .Cast<XmlElement>().Single(r => r.GetAttribute("OrderNo") == "A0002").SelectSingleNode("Sub/Row");
            Assert.Equal("Y0001", offset.GetAttribute("OrderNo"));
            Assert.Equal("290413", offset.GetAttribute("Cost"));
            Assert.Equal("8259", offset.GetAttribute("Profit"));
        }

        [Fact]
        public void FuturesCloseOffsetsYesterdaysPosition()
        {
            ALNOLIXAgent agent = CreateAgent();

            agent.SetFutureExpenseArgs(OmsData.FutureExpenseArgs);
            agent.SetFuturePositions(OmsData.FuturePositions, OmsData.FutureAid, string.Empty);
            agent.SetFutureMatchs(OmsData.FutureMatchs, OmsData.FutureAid);

            // Exactly one statement row is expected for these futures matches.
            string statements = OmsData.WaitFor(() => agent.GetFutureStatements(string.Empty, OmsData.FutureAid, string.Empty), s => OmsData.Rows(s).Count == 1);
            XmlElement offset = (XmlElement)OmsData.Rows(statements)[0].SelectSingleNode("Sub/Row");
            Assert.Equal("F0001", offset.GetAttribute("OrderNo"));
            Assert.Equal("4600000", offset.GetAttribute("Cost"));
            Assert.Equal("20000", offset.GetAttribute("Profit"));
            // E50011 is read from the statement row itself, not from its Sub row.
            Assert.Equal("60", ((XmlElement)OmsData.Rows(statements)[0]).GetAttribute("E50011"));
            // The position read also waits until Qty on the remaining lot reads 1.
            XmlElement position = (XmlElement)OmsData.Rows(OmsData.WaitFor(() => agent.GetFuturePositions(0, string.Empty, OmsData.FutureAid, string.Empty), p => OmsData.Rows(p).Count == 1 && ((XmlElement)OmsData.Rows(p)[0]).GetAttribute("Qty") == "1"))[0];
            Assert.Equal("1", position.GetAttribute("Qty"));
        }

        [Fact]
        public void FuturesMatchArrivingOutOfOrderIsReplayedAgainstYesterdaysPosition()
        {
            ALNOLIXAgent agent = CreateAgent();
            agent.SetFutureExpenseArgs(OmsData.FutureExpenseArgs);
            agent.SetFuturePositions(OmsData.FuturePositions, OmsData.FutureAid, string.Empty);
            OmsData.WaitFor(() => agent.GetFuturePositions(0, string.Empty, OmsData.FutureAid, string.Empty), p => p.Contains("F0001"));

            // Both lots are closed; the earlier fill arrives second, so the trade id is replayed.
            agent.SetFutureMatch(OmsData.FutureCloseMatch("FM5", "5", "F0005", "100000000"), OmsData.FutureAid);
            // The first close must be booked before the earlier one is sent, so that the arrival
            // order is fixed.
            OmsData.WaitFor(() => agent.GetFutureStatements(string.Empty, OmsData.FutureAid, string.Empty), s => s.Contains("F0005"));
            agent.SetFutureMatch(OmsData.FutureCloseMatch("FM3", "3", "F0003", "093000000"), OmsData.FutureAid);

            string statements = OmsData.WaitFor(() => agent.GetFutureStatements(string.Empty, OmsData.FutureAid, string.Empty), s => s.Contains("F0003") && s.Contains("F0005"));
            // Each close offsets one of yesterday's lots, once.
            foreach (XmlElement statement in OmsData.Rows(statements))
            {
                // Each statement must offset exactly one lot, F0001, with profit 20000; a second
                // Sub row would mean a lot was offset twice.
                XmlNodeList offsets = statement.SelectNodes("Sub/Row");
                Assert.Equal(1, offsets.Count);
                Assert.Equal("F0001", ((XmlElement)offsets[0]).GetAttribute("OrderNo"));
                Assert.Equal("20000", ((XmlElement)offsets[0]).GetAttribute("Profit"));
            }
            // Two statements, one for each close.
            Assert.Equal(2, OmsData.Rows(statements).Count);
        }

        [Fact]
        public void FuturesDayEndCarriesOpenPositionIntoTodaysBook()
        {
            ALNOLIXAgent agent = CreateAgent();
            agent.SetFutureExpenseArgs(OmsData.FutureExpenseArgs);
            agent.SetFuturePositions(OmsData.FuturePositions, OmsData.FutureAid, string.Empty);
            agent.SetFutureOrders(OmsData.FutureOrders, OmsData.FutureAid);
            agent.SetFutureMatchs(OmsData.FutureMatchs, OmsData.FutureAid);
            OmsData.WaitFor(() => agent.GetFutureStatements(string.Empty, OmsData.FutureAid, string.Empty), s => OmsData.Rows(s).Count == 1);

            // Day end drops the day's statements; the lot left open stays in the book.
            agent.SendMessage(OmsData.FutureClearing());
            // An account with no statements returns an empty string, not an empty XML document.
            Assert.Equal(string.Empty, OmsData.WaitFor(() => agent.GetFutureStatements(string.Empty, OmsData.FutureAid, string.Empty), s => s.Length == 0));

            // QtyByOrder maps each row's OrderNo to its Qty, so the single entry F0001=1 means
            // only the lot left open remains in the book.
            Dictionary<string, string> positions = OmsData.QtyByOrder(agent.GetFuturePositions(0, string.Empty, OmsData.FutureAid, string.Empty));
            Assert.Equal(new[] { "F0001=1" }, positions.Select(p => p.Key + "=" + p.Value));
        }

        [Fact]
        public void PositionListingKeepsEachSymbolsLotsApart()
        {
            ALNOLIXAgent agent = CreateAgent();
            agent.SetStockPositions(OmsData.StockPositions, OmsData.StockAid, string.Empty);
            agent.SetStockMatchs(OmsData.QueriedMatchs, OmsData.StockAid);
            agent.SetFuturePositions(OmsData.FuturePositions, OmsData.FutureAid, string.Empty);
            agent.SetFutureMatchs(OmsData.OtherFutureMatchs, OmsData.FutureAid);

            // The first lots of 2330 and 2317 (TXF and MXF) each keep their own row.
            Dictionary<string, string> stock = OmsData.QtyByOrder(OmsData.WaitFor(() => agent.GetStockPositions(0, string.Empty, OmsData.StockAid, string.Empty), p => p.Contains("A0003") && p.Contains("Y0001")));
            Dictionary<string, string> future = OmsData.QtyByOrder(OmsData.WaitFor(() => agent.GetFuturePositions(0, string.Empty, OmsData.FutureAid, string.Empty), p => p.Contains("F0003") && p.Contains("F0001")));
            // Each lot keeps its own row and quantity instead of being merged into one total per
            // account.
            Assert.Equal(new[] { "2000", "3000" }, new[] { stock["Y0001"], stock["A0003"] });
            Assert.Equal(new[] { "2", "1" }, new[] { future["F0001"], future["F0003"] });
        }

        [Fact]
        public void SameDayPositionsOfThreeTypesSortExpiryFirstThenByTime()
        {
            // An expiry (4) lot, then an opening (0) and a switch (1) lot in time order, all of one day.
            List<ALNOLIXObjectFuturePosition> positions = new List<ALNOLIXObjectFuturePosition>
            {
                new ALNOLIXObjectFuturePosition { OrderNo = "E", TDate = 20261211, OrderType = 4, MatchTimTick = 900 },
                new ALNOLIXObjectFuturePosition { OrderNo = "O", TDate = 20261211, OrderType = 0, MatchTimTick = 100 },
                new ALNOLIXObjectFuturePosition { OrderNo = "S", TDate = 20261211, OrderType = 1, MatchTimTick = 500 },
            };
            // Sort uses the position type's own comparison. Within one trading date, the expiry
            // lot (type 4) comes first despite its later tick of 900, followed by types 0 and 1 in
            // MatchTimTick order, 100 then 500.
            positions.Sort();
            Assert.Equal("EOS", string.Concat(positions.Select(p => p.OrderNo)));
        }

        [Fact]
        public void AgentSavesItsBooksWhereItReadsThemBack()
        {
            ALNOLIXAgent agent = CreateAgent();
            ALNOLIXData data = new ALNOLIXData { AgentName = agent.AgentName, Type = "S", Account = "DATA" };

            // The agent saves its books as it starts; its processors read them back through the same data processor.
            OmsData.WaitFor(() => { agent.Server.DataProcessor.GetDataFromFile(data); return data.Data; }, d => d.Length > 0);

            // The saved books are XML that starts with a Configs element.
            Assert.StartsWith("<Configs>", data.Data);
        }

        [Fact]
        public void DataSavedAgainAfterAFailedWriteReachesTheFile()
        {
            ALNOLIXAgent agent = CreateAgent();
            ALNOLIXDataProcessor processor = agent.Server.DataProcessor;
            ALNOLIXData data = new ALNOLIXData { AgentName = agent.AgentName, Type = "S", Account = "RETRY", Data = "<Configs />" };
            // The data file's path is the log directory's data folder, then agent name, type and
            // account; the test puts a directory at that path to block the write.
            string path = Path.Combine(DJSingleton<DJLogService>.Instance().WriteProcessor.LogDir, "data", agent.AgentName, "S", "RETRY");

            // A folder where the file goes makes the first write fail; the same data saved once it is gone is written.
            Directory.CreateDirectory(path);
            processor.SaveData(data);
            // GetData is called between the failed save and the retried one.
            processor.GetData(new ALNOLIXData { AgentName = agent.AgentName, Type = "S", Account = "RETRY" });
            Directory.Delete(path);
            processor.SaveData(data);

            ALNOLIXData read = new ALNOLIXData { AgentName = agent.AgentName, Type = "S", Account = "RETRY" };
            // The file is polled until it is non-empty, since the write may land after SaveData
            // returns.
            Assert.Equal("<Configs />", OmsData.WaitFor(() => { processor.GetDataFromFile(read); return read.Data; }, d => d.Length > 0));
        }

        [Fact]
        public void MatchQueryIsAnsweredThroughQueryCallback()
        {
            ALNOLIXAgent agent = CreateAgent();
            List<string> asked = new List<string>();
            // The callback records each action and its argument string, and it returns matches
            // only for eMatch.
            agent.QueryCallback = (name, action, arguments) =>
            {
                asked.Add(action + "?" + arguments);
                return action == "eMatch" ? OmsData.QueriedMatchs : string.Empty;
            };

            agent.QueryStockMatchs(OmsData.StockAid);

            string matchs = OmsData.WaitFor(() => agent.GetStockMatchs(string.Empty, OmsData.StockAid, string.Empty), m => m.Contains("RowKey='M3'"));
            // Exactly one query was made: eMatch with aid set to the stock account.
            Assert.Equal(new[] { "eMatch?aid=" + OmsData.StockAid }, asked);
            // The Qty of 3000 comes from the queried M3 row.
            Assert.Equal("3000", ((XmlElement)OmsData.Rows(matchs)[0]).GetAttribute("Qty"));
        }

        [Fact]
        public void StatusRequestIsAnsweredOverHttp()
        {
            CreateAgent();

            // The agent serves HTTP on the fixture's port; command 1000 on status.getMessage
            // answers with state 1.
            string body = OmsData.Get("http://127.0.0.1:" + m_fixture.Port + "/oms/status.getMessage?command=1000");

            Assert.Contains("<Result state='1'/>", body);
        }

        [Fact]
        public void AgentCreatedAfterClosingAllIsServedAgain()
        {
            CreateAgent();
            // CloseOMSAllAgent shuts down every agent; a new one built from the same config must
            // answer HTTP and accept data again.
            ALNOLIXServer.CloseOMSAllAgent();

            ALNOLIXAgent agent = CreateAgent();

            Assert.Contains("<Result state='1'/>", OmsData.Get("http://127.0.0.1:" + m_fixture.Port + "/oms/status.getMessage?command=1000"));
            agent.SetFuturePositions(OmsData.FuturePositions, OmsData.FutureAid, string.Empty);
            Assert.Contains("F0001", OmsData.WaitFor(() => agent.GetFuturePositions(0, string.Empty, OmsData.FutureAid, string.Empty), p => p.Contains("F0001")));
        }

        [Fact]
        public void UnknownAccountsAndMalformedRecordsLeaveNoData()
        {
            ALNOLIXAgent agent = CreateAgent();
            agent.SetStockPositions(OmsData.StockPositions, OmsData.StockAid, string.Empty);
            OmsData.WaitFor(() => agent.GetStockPositions(0, string.Empty, OmsData.StockAid, string.Empty), p => p.Length > 0);

            // The match record is cut off mid-tag, and the callback returns nothing for account
            // 0000000, so neither may add any rows.
            agent.SetStockMatchs("<Data><Row RowKey='M9' Qty='5'", OmsData.StockAid);
            agent.QueryCallback = (name, action, arguments) => string.Empty;
            agent.QueryStockMatchs("0000000");

            Assert.Equal(string.Empty, agent.GetStockPositions(0, string.Empty, "0000000", string.Empty));
            Assert.Equal(string.Empty, agent.GetStockMatchs(string.Empty, "0000000", string.Empty));
            // The known account's position still shows 2000 after the malformed match.
            Assert.Equal("2000", ((XmlElement)OmsData.Rows(agent.GetStockPositions(0, string.Empty, OmsData.StockAid, string.Empty))[0]).GetAttribute("Qty"));
        }
    }
}
