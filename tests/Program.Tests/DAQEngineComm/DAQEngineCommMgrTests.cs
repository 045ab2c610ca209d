/*
 * Exercises DAQEngineCommMgr.instance against a running engine process brought up through
 * EngineHost. The tests cover symbol and group lookups, symbol search, daily history, and
 * subscribing to and releasing real-time quotes. They also cover frame and field parsing, which
 * fields a tick type accepts, the per-day reset of the double high, and starting the engine from
 * Init. Tests that need the engine call EngineHost.Connect first, which starts the process if
 * needed and reuses an existing connection. The DAQEngine collection keeps these tests serial,
 * since they all share the one manager and one engine; the pure parsing tests build byte buffers
 * and need no connection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DAQEngineComm;
using DAQEngineComm.Data;
using DAQEngineComm.RT;
using Xunit;

namespace Program.Tests.DAQEngineComm
{
    [Collection("DAQEngine")]
    public class DAQEngineCommMgrTests
    {
        /// <summary>
        /// Every test goes through the one shared manager instance.
        /// </summary>
        private static DAQEngineCommMgr Mgr { get { return DAQEngineCommMgr.instance; } }

        [Fact]
        public void SymbolCacheFillsFromEngine()
        {
            EngineHost.Connect();

            // The expected values are what the engine serves: two exchanges with IDs 1 and 2, and
            // group 0124 on exchange 1 with two subgroups and three symbols.
            Assert.Equal(new[] { "TW", "US" }, Mgr.GetAllExchangeInfo().Select(e => e.sCode).ToArray());
            Assert.Equal("1,2", Mgr.GetAllExchangeIDs());
            Assert.Equal(new[] { "0101", "0124" }, Mgr.GetMainGroup(1).Select(g => g.sGroupID).ToArray());
            Assert.Equal(new[] { "012401", "012402" }, Mgr.QueryListSubGroupID(1, "0124").Select(g => g.sGroupID).ToArray());
            Assert.Equal("2330.TW,2303.TW,2454.TW", Mgr.QueryGroupSymbolIDs(1, "0124"));
            // IDs convert both ways between the DB form 2330.TW and the real-time form 2330,1,
            // where 1 pairs with TW as the first exchange listed above.
            Assert.Equal("2330,1", Mgr.Trans_DBID2RTID("2330.TW"));
            Assert.Equal("2330.TW", Mgr.Trans_RTID2DBID("2330,1"));
        }

        [Fact]
        public void SearchFindsSymbolAndExactSearchResolvesOne()
        {
            EngineHost.Connect();

            SearchInfo[] found = Mgr.QuerySearchSymbol("台積");
            Assert.Single(found);
            Assert.Equal("2330.TW", found[0].SymInfo.sID);
            Assert.Equal("台積電", found[0].SymInfo.sName);

            // A full code resolves to exactly one DB ID.
            Assert.Equal("2330.TW", Mgr.QueryExactSearchSymbol("2330"));
            // A keyword no single symbol answers gives no exact match.
            Assert.Null(Mgr.QueryExactSearchSymbol("23"));

            // The unknown 9999.TW is left out rather than failing the query, so one entry comes
            // back; its nDP of 2 is the number of decimal places that GetRealPrice uses below.
            SymbolInfo_QuoteFields[] info = Mgr.QuerySymbolIDs("2330.TW,9999.TW");
            Assert.Single(info);
            Assert.Equal(2, info[0].nDP);
        }

        [Fact]
        public void HistoryReturnsBarsInRange()
        {
            EngineHost.Connect();

            // Dates are yyyymmdd integers and the range includes both ends, so three bars come
            // back, starting on the first date and ending on the last. Prices are scaled integers,
            // so O=59300 with DP=2 reads as 593.00.
            string sResult = Mgr.QueryHist_SD("2330.TW", 1000, 20240102, 20240104);

            Assert.StartsWith("ID=2330.TW Freq=1000 DP=2 Count=3;", sResult);
            Assert.Contains("Date=20240102 O=59300", sResult);
            Assert.EndsWith("Date=20240104 O=57800 H=58400 L=57800 C=58000 V=20452;", sResult);
        }

        /// <summary>
        /// Records a copy of every quote header it receives, so later changes to the delivered map
        /// don't alter what was stored, along with the last nDP reported. The list is locked
        /// because deliveries can arrive off the test thread while the test polls it.
        /// </summary>
        class QuoteCallback : IRTDataCallback
        {
            public readonly List<Dictionary<RTField, object>> Quotes = new List<Dictionary<RTField, object>>();
            public int DP = -1;
            public void OnRTSymbolSunrise(string sFullID, Dictionary<RTField, object> mapHeader) { }
            public void OnRTQuoteUpdate(string sFullID, int nDP, Dictionary<RTField, object> mapHeader)
            {
                lock (Quotes) { Quotes.Add(new Dictionary<RTField, object>(mapHeader)); DP = nDP; }
            }
            public void OnRTTickUpdate(string sFullID, int nDP, IRTTick tick, int nTickID, bool bIsRecover) { }
            public void OnRTTickListUpdate(string sFullID, int nDP, List<IRTTick> tickList, int nTickID, bool bIsRecover) { }
            public int GetUIThreadID() { return 0; }
        }

        [Fact]
        public void RealTimeQuoteReachesCallback()
        {
            EngineHost.Connect();
            QuoteCallback cb = new QuoteCallback();

            // RefQuote takes the real-time ID form. The subscription is released in finally so
            // later tests start with no subscriber left on 2330,1.
            Assert.True(Mgr.GetCallbackMgr().RefQuote("2330,1", cb));
            try
            {
                // Polls for up to 10 seconds until at least two deliveries have been recorded.
                Assert.True(EngineHost.WaitUntil(() => { lock (cb.Quotes) return cb.Quotes.Count >= 2; }, 10000));
                Dictionary<RTField, object> first;
                lock (cb.Quotes) first = cb.Quotes[0];
                Assert.Equal("台積電", first[RTField.Name]);
                // Trades that reach the client in the same delivery as the full quote merge into it.
                int nPrice = (int)first[RTField.Price];
                Assert.Contains(nPrice, new[] { 58100, 58200, 58000, 58300 });
                Assert.Equal(2, cb.DP);
                // GetRealPrice divides by ten to the power of nDP; for example, 58100 with DP 2
                // gives 581.0.
                Assert.Equal(nPrice / 100.0, DAQEngineCommMgr.GetRealPrice(nPrice, cb.DP));
            }
            finally
            {
                Mgr.GetCallbackMgr().UnRefQuote("2330,1", cb);
            }
        }

        [Fact]
        public void UnsubscribedQuoteFieldReleasesFeed()
        {
            EngineHost.Connect();
            QuoteCallback cb = new QuoteCallback();

            Assert.True(Mgr.GetCallbackMgr().RefQuoteField("2303,1", cb, RTField.Price));
            Assert.True(Mgr.GetCallbackMgr().UnRefQuoteField("2303,1", cb, RTField.Price));
            // Released, so the next subscriber starts the feed again and gets a full quote.
            Assert.True(Mgr.GetCallbackMgr().RefQuote("2303,1", cb));
            try
            {
                // A full quote is recognised by the Name field, which a Price-only subscription
                // would not carry.
                Assert.True(EngineHost.WaitUntil(() => { lock (cb.Quotes) return cb.Quotes.Any(q => q.ContainsKey(RTField.Name)); }, 10000));
            }
            finally
            {
                Mgr.GetCallbackMgr().UnRefQuote("2303,1", cb);
            }
        }

        [Fact]
        public void SymbolIDFillingAllSixteenBytesIsReadWhole()
        {
            // A frame's symbol field holding an ID as long as the field, followed by the next field.
            FrameData data = new FrameData { Frame = new byte[32] };
            // The 16-character ID is copied to offset 4, filling bytes 4 to 19 with no terminator
            // before the next field. Both readers must return all 16 characters.
            System.Text.Encoding.ASCII.GetBytes("TXO202412W1C2300").CopyTo(data.Frame, 4);

            Assert.Equal("TXO202412W1C2300", Mgr.GetFrameSymbolID(data, 4));
            Assert.Equal("TXO202412W1C2300", data.GetFrameSymbolID(4, 16));
        }

        [Fact]
        public void LastFieldWithoutSeparatorKeepsItsLastDigit()
        {
            // The buffer holds 12, the 0x1D separator, then 345 with nothing after it.
            byte[] buf = System.Text.Encoding.ASCII.GetBytes("12\u001D345");
            int idx = 0;
            int n;

            // TryGetInt reads from an offset over a length and leaves idx where it stopped. The
            // test expects idx to stop on the separator at index 2, so the second read starts at 3
            // and covers the 3 remaining bytes.
            Assert.True(FrameData.TryGetInt(buf, 0, buf.Length, 0x1D, ref idx, out n));
            Assert.Equal(12, n);
            int nNext = idx + 1;
            Assert.True(FrameData.TryGetInt(buf, nNext, buf.Length - nNext, 0x1D, ref idx, out n));
            Assert.Equal(345, n);
        }

        [Fact]
        public void TickBoxRefusesAFieldItsTickLacks()
        {
            // A type-9 tick holds the time and the total bid and ask counts, not an open price.
            TickBox box = (TickBox)System.Activator.CreateInstance(typeof(TickBox).Assembly.GetType("DAQEngineComm.RT.TickBox_9"));
            IRTTick tick = box.CreateRTTick();

            Assert.True(box.SetValue(tick, RTField.TotalBidSize, 5));
            // SetValue returns false for a field this tick type does not carry, instead of storing
            // it.
            Assert.False(box.SetValue(tick, RTField.Open, 5));
        }

        [Fact]
        public void NewTradingDateStartsTheDoubleHighAfresh()
        {
            EngineHost.Connect();
            RTHeader header = new RTHeader("2330,1", 0);
            Dictionary<RTField, object> map = null;
            List<RTField> list = null;
            bool bNeedSunrise;
            // Both frames hold 3, a 0x06 separator, then a trading date; only the date differs.
            byte[] day1 = System.Text.Encoding.ASCII.GetBytes("3\u000620240104");
            byte[] day2 = System.Text.Encoding.ASCII.GetBytes("3\u000620240105");

            header.ProcFrame(day1, 0, day1.Length, false, false, ref map, ref list, out bNeedSunrise);
            header.UpdateHeaderDoubleValue(1, RTField.DPrice, 600.5, false);
            header.UpdateHeaderDoubleValue(2, RTField.DPrice, 610.0, false);
            // If day one's values were carried over, DHigh would be 610.0. After the new date's
            // frame, only 590.0 counts, and bNeedSunrise reports the change of day.
            header.ProcFrame(day2, 0, day2.Length, false, false, ref map, ref list, out bNeedSunrise);
            header.UpdateHeaderDoubleValue(1, RTField.DPrice, 590.0, false);

            double dHigh;
            Assert.True(bNeedSunrise);
            Assert.True(header.GetSymbolHeaderDoubleValue(RTField.DHigh, out dHigh));
            Assert.Equal(590.0, dHigh);
        }

        [Fact]
        public void InitStartsEngineWhenNotRunning()
        {
            // The engine is stopped first so Init has to find daq.exe on its own and start it.
            EngineHost.Stop();

            // daq.exe sits beside the client, as in the desktop program's folder: Init starts it.
            Assert.True(Mgr.Init(true));
            // Taken over, so the fixture stops it.
            EngineHost.Start();
        }
    }
}
