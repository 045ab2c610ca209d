/*
 * Keeps per-strategy profit records, each holding per-symbol profit entries and positions, and
 * recalculates them as prices arrive from the quote wrapper. Strategies are created with
 * NewStrategyProfit, and symbols are added by NewSymbolProfits or by statement loads. Each added
 * symbol is subscribed on the wrapper so its ticks reach OnPriceChange. Every recalculation goes
 * through reCaculateSymbolProfit, which updates the numbers under _lock and then records the
 * strategy and symbol in two buffers guarded by _bufferLock. A 50 ms timer, started by Initialize,
 * drains those buffers and raises one change event per buffered strategy and symbol, so bursts of
 * ticks are coalesced, while resets, state switches and clears raise their events at once on the
 * caller's thread.
 */
using BrideMex.Interface;
using BrideMex.Common;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Trade;
using BrideMex.Common.XSTradeProfit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using BrideMex.Utilities.Logger;
using Newtonsoft.Json.Linq;
using BrideMex.Common.Enums;
using Force.DeepCloner;
using System.Threading;

namespace JalriLia
{
    public class XSTradeProfitManager : IProfitManager
    {
        /// <summary>
        /// One entry per strategy ID: NewStrategyProfit removes any record with the same ID before
        /// adding, and every lookup takes the first match by StrategyID.
        /// </summary>
        private HashSet<StrategyProfit> _strategyProfits = new HashSet<StrategyProfit>();
        private IXQStockkeyWrapper _xqStockkeyWrapper = null;

        

        /// <summary>
        /// Raises Elapsed on a thread-pool thread every _notifyInterval milliseconds once
        /// Initialize enables it; its handler is the only place the buffered change events are
        /// raised.
        /// </summary>
        private System.Timers.Timer _notifyTimer = new System.Timers.Timer();
        /// <summary>
        /// Strategies whose totals changed since the last flush, at most one entry per StrategyID;
        /// guarded by _bufferLock together with the dictionary below.
        /// </summary>
        private List<StrategyProfit> _profitBuffer = new List<StrategyProfit>();
        /// <summary>
        /// Maps a strategy ID to the distinct symbol IDs recalculated since the last flush; the
        /// timer looks the current SymbolProfit objects up again at flush time.
        /// </summary>
        private Dictionary<string, List<string>> _symbolProfitBufferDictionary = new Dictionary<string, List<string>>();
        private int _notifyInterval = 50;        
        /// <summary>
        /// Static, so shared by every instance; guards the profit records. C# locks are reentrant,
        /// which lets a method such as ClearSectionDetails call a lookup that locks again on the
        /// same thread.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Guards both notification buffers; reCaculateSymbolProfit takes it only after releasing
        /// _lock, so the two locks are not nested on that path.
        /// </summary>
        private static readonly object _bufferLock = new object();
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 2);

        /// <summary>
        /// StrategyProfitChange and SymbolProfitChange are raised from the timer handler on its
        /// thread, and SymbolProfitChange also synchronously by reset and state calls; the other
        /// events are raised synchronously by the method that changes the state.
        /// </summary>
        public event StrategyProfitChangeEvent StrategyProfitChange;
        public event SymbolProfitChangeEvent SymbolProfitChange;
        public event SymbolProfitAddEvent SymbolProfitAdd;
        public event StrategyProfitClearEvent StrategyProfitClear;
        public event StrategyProfitReloadEvent StrategyProfitReload;
        

        public XSTradeProfitManager(IXQStockkeyWrapper xqStockkeyWrapper)
        {
            _xqStockkeyWrapper = xqStockkeyWrapper; 
            // Left disabled so no flush runs before Initialize hooks the price feed.
            _notifyTimer.Enabled = false;

            // The interval is in milliseconds, so buffered changes are flushed about 20 times a
            // second.
            _notifyTimer.Interval = _notifyInterval;
            _notifyTimer.Elapsed += notifyTimer_Elapsed;
        }

        public void Initialize()
        {
            // Call once after construction; a second call would attach OnPriceChange a second
            // time.
            _xqStockkeyWrapper.PriceChange += OnPriceChange;
            _notifyTimer.Enabled = true;
        }

        public void Uninitialize()
        {
        }

        public StrategyProfit GetCopiedStrategyProfit(string strategyID)
        {
            // Returns a deep clone, so the caller can read or change it without touching the live
            // record; null when the ID is unknown.
            var sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            if(sp == null)
            {
                return null;
            }
            return sp.DeepClone();
        }
        public IList<StrategyProfit> GetCopiedStrategyProfits()
        {
            // Copies only the array; the elements are the live StrategyProfit objects, not clones.
            return _strategyProfits.ToArray();
        }
        public IList<SymbolProfit> GetCopiedSymbolProfits(string strategyID)
        {
            // Take(1) restricts to the first strategy with this ID; returns its live SymbolProfit
            // values, or an empty array if the ID is unknown.
            return _strategyProfits.Where(i => i.StrategyID == strategyID).Take(1).SelectMany(i=>i.SymbolProfitDetail.Values).ToArray();
        }
        /// <summary>
        /// Returns the live SymbolProfit, or null when the set is empty or the strategy or symbol
        /// is missing.
        /// </summary>
        public SymbolProfit GetSymbolProfit(string strategyID, string symbolID)
        {
            if (_strategyProfits.Count == 0)
            {
                return null;
            }
            var sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            if (sp == null)
            {
                return null;
            }

            if(!sp.SymbolProfitDetail.TryGetValue(symbolID, out SymbolProfit profit))
            {
                return null;
            }
            return profit;
        }
        /// <summary>
        /// Removes every record matching each ID; unknown IDs are ignored and no event is raised.
        /// </summary>
        public void DeleteProfit(List<string> idList)
        {
            lock (_lock)
            {
                foreach (var id in idList)
                {
                    _strategyProfits.RemoveWhere(s => s.StrategyID == id);
                }

            }
        }
        /// <summary>
        /// Drops all strategies and both notification buffers, so changes buffered but not yet
        /// flushed are never reported.
        /// </summary>
        public void ClearAll()
        {
            _strategyProfits.Clear();
            _symbolProfitBufferDictionary.Clear();
            _profitBuffer.Clear();
        }
        /// <summary>
        /// Keeps the strategy record but empties its symbol entries and positions;
        /// StrategyProfitClear is raised even when the ID is unknown.
        /// </summary>
        public void ClearStrategyProfit(string strategyID)
        {

            var sp = this.GetStrategyProfitRef(strategyID);
            if (sp != null)
            {
                lock (_lock)
                {
                    sp.SymbolProfitDetail.Clear();
                    sp.StrategyPositions.Clear();
                }
            }

            StrategyProfitClear?.Invoke(strategyID);
        }
        /// <summary>
        /// Empties the deal list of one symbol; a missing strategy or symbol is a no-op.
        /// </summary>
        public void ClearSectionDetails(string strategyID, string symbolID)
        {
            lock (_lock)
            {
                var profit = this.GetSymbolProfit(strategyID, symbolID);
                if (profit != null)
                {
                    profit.SectionDetails.Clear();
                }
            }
        }

        /// <summary>
        /// Returns the strategy's TotalProfit, or 0 when the ID is unknown, so a missing strategy
        /// reads the same as a zero profit.
        /// </summary>
        public decimal GetStrategyTotalProfit(string strategyID)
        {
            decimal profit = 0;
            StrategyProfit sp = null;
            sp = GetStrategyProfitRef(strategyID);
            if (sp != null)
            {
                profit = sp.TotalProfit;
            }

            return profit;

        }
        public decimal GetStrategySymbolProfit(string strategyID, string symbolID)
        {
            decimal profit = 0;

            var sp = GetStrategySymbolProfitRef(strategyID, symbolID);
            if (sp == null)
            {
                return profit;
            }

            profit = sp.TotalProfit;
            return profit;
        }
        /// <summary>
        /// The day figure is SectionCProfit, which reCaculateSymbolProfit refreshes through
        /// SummationSectionCProfit; 0 when the strategy is unknown.
        /// </summary>
        public decimal GetStrategyDayProfit(string strategyID)
        {
            decimal profit = 0;
            StrategyProfit sp = null;
            sp = GetStrategyProfitRef(strategyID);

            if (sp != null)
            {
                profit = sp.SectionCProfit;
            }

            return profit;

        }
        /// <summary>
        /// Reads the symbol's SectionCProfit; 0 when the strategy or symbol is missing.
        /// </summary>
        public decimal GetStrategySymbolDayProfit(string strategyID, string symbolID)
        {
            decimal profit = 0;

            var sp = GetStrategySymbolProfitRef(strategyID, symbolID);
            if (sp == null)
            {
                return profit;
            }

            profit = sp.SectionCProfit;
            return profit;
        }
        /// <summary>
        /// Falls back to a placeholder with zero position and price and Entry "--" when the
        /// strategy or symbol has no stored position, so callers never get null.
        /// </summary>
        public TradePosition GetStrategySymbolPosition(string strategyID, string symbolID)
        {
            StrategyProfit sp = GetStrategyProfitRef(strategyID);

            if (sp != null && sp.StrategyPositions.TryGetValue(symbolID, out TradePosition position))
            {
                return position;
            }

            return new TradePosition { Symbol = symbolID, Position = 0, Price = 0m, Entry = "--" };
        }

        public void OnDataNotify(string strategyID, JObject json)
        {

        }

        /// <summary>
        /// Only updates strategies already created by NewStrategyProfit; an unknown ID drops the
        /// whole statement. Each symbol is merged or added through processSymbolProfit, which also
        /// recalculates it.
        /// </summary>
        public void ProcessStrategyStatementData(string strategyID, StrategyStatement strategyStatement, List<SymbolProfit> symbolprofits)
        {
            var sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            if (sp == null)
            {
                return;
            }

            sp.StrategyStatementData = strategyStatement;
            sp.CopyValuefromStrategyStatement();

            foreach (var profit in symbolprofits)
            {
                this.processSymbolProfit(strategyID, profit);
            }
        }
        /// <summary>
        /// Each tuple carries raw SymbolProfitData plus its deal rows. Missing symbols are first
        /// registered and subscribed by newSymbolProfit; then, under _lock, a symbol already past
        /// NotStart, or every symbol when isReset is true, is skipped entirely, including its
        /// recalculation. Otherwise the data replaces the entry's ProfitData and the deal rows are
        /// added to SectionDetails.
        /// </summary>
        public void ProcessStrategyStatementData(string strategyID, StrategyStatement strategyStatement, List<Tuple<SymbolProfitData, List<DealDetailData>>> symbolprofits, bool isReset)
        {
            StrategyProfit sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            if (sp == null)
            {
                return;
            }

            sp.StrategyStatementData = strategyStatement;
            sp.CopyValuefromStrategyStatement();

            foreach (var t in symbolprofits)
            {

                SymbolProfit profit;
                if (!sp.SymbolProfitDetail.ContainsKey(t.Item1.SymbolID))
                {
                    profit = new SymbolProfit(t.Item1);
                    newSymbolProfit(strategyID, profit);
                    }
                    lock (_lock)
                    {
                        if (sp.SymbolProfitDetail.TryGetValue(t.Item1.SymbolID, out profit))
                        {
                            if (profit.State != SymbolExecStateEnum.NotStart || isReset)
                            {
                                // continue leaves the lock block normally, so _lock is released
                                // before the next tuple.
                                continue;
                            }
                            else
                            {
                                profit.ProfitData = t.Item1;
                                profit.CopyValuefromSymbolProfitData();

                                if (t.Item2 != null && t.Item2.Count > 0)
                                {
                                    // Deals are appended to whatever SectionDetails already holds;
                                    // ClearSectionDetails is what empties it.
                                    var dealList = t.Item2.Select(d => new DealDetail(d)).ToList();
                                    profit.SectionDetails.AddRange(dealList);
                                }

                            }
                        }
                    }

                    
                // GetCurrentPrice returns Int32.MinValue when the field cannot be parsed; the
                // casts keep that exact value, so the comparison below detects it.
                decimal price = (decimal)this.GetCurrentPrice(profit.ProfitData.SymbolID);
                //如果没有取到当前价格，就用上个交易日收盘价
                    if (price == Int32.MinValue)
                    {
                        price = (decimal)this.GetPreclosePrice(profit.ProfitData.SymbolID);
                    }

                    // force makes the recalculation run without a position or price move; if the
                    // preclose also fails to parse, price stays Int32.MinValue and
                    // reCaculateSymbolProfit skips the calculation but still buffers a
                    // notification.
                    this.reCaculateSymbolProfit(sp, profit.ProfitData.SymbolID, price, true);
            } 
            
        }
        

        /// <summary>
        /// Overwrites the stored position for the symbol with the initial position and price from
        /// the profit data. The strategy must already exist, because the lookup result is used
        /// directly.
        /// </summary>
        public void UpdateStrategyPositions(string strategyID, SymbolProfitData symProfit)
        {
            string symbol = symProfit.SymbolID;

            if (String.IsNullOrEmpty(strategyID) || String.IsNullOrEmpty(symbol))
            {
                return;
            }

            this.GetStrategyProfitRef(strategyID).StrategyPositions[symbol] =
                new TradePosition { Position = symProfit.InitPosition, Symbol = symbol, Price = (decimal)symProfit.InitPositionPrice };
        }
        /// <summary>
        /// Same as above but sourced from a statement's position and average price; a null
        /// statement or an empty ID leaves positions unchanged.
        /// </summary>
        public void UpdateStrategyPositions(string strategyID, string symbolID, SymbolStatementData? symbolStmt)
        {
            if (!symbolStmt.HasValue)
            {
                return;
            }

            if (String.IsNullOrEmpty(strategyID) || String.IsNullOrEmpty(symbolID))
            {
                return;
            }

            GetStrategyProfitRef(strategyID).StrategyPositions[symbolID] =
                new TradePosition { Position = symbolStmt.Value.Position, Symbol = symbolID, Price = (decimal)symbolStmt.Value.AveragePrice };
        }
        /// <summary>
        /// Handler for the wrapper's PriceChange. Example: a tick of 10.5 for a symbol held by
        /// strategies A and B recalculates both if JalriLia reports them Idle; any other state is
        /// skipped. Exceptions are logged rather than thrown back into the feed.
        /// </summary>
        public void OnPriceChange(double price, string symbol)
        {
            try
            {

                decimal decimalPrice = (decimal)price;

                List<StrategyProfit> symbolChangedProfit;
                lock (_lock)
                {
                    // The matching strategies are copied to a list under _lock so the set can
                    // change while recalculation runs outside it.
                    symbolChangedProfit = _strategyProfits.Where(sp => sp.SymbolProfitDetail != null && sp.SymbolProfitDetail.ContainsKey(symbol))?.ToList();
                }
                if (symbolChangedProfit == null)
                {
                    Logger.LogManager.Error("OnPriceChange error: symbolChangedProfit is null");
                    return;
                }

                foreach (var sp in symbolChangedProfit)
                {
                    // Tick-driven recalculation applies only to strategies whose state
                    // JalriLia.Instance reports as Idle.
                    if (JalriLia.Instance.GetStrategyState(sp.StrategyID) != StrategyState.Idle)
                    {
                        continue;
                    }
                    reCaculateSymbolProfit(sp, symbol, decimalPrice);
                }
            }
            catch(Exception e)
            {
                Logger.LogManager.Error("OnPriceChange error: ", e);
            }
        }

        /// <summary>
        /// Returns the live record, not a copy; the lock covers only the lookup, so callers that
        /// change the record take _lock themselves, as ClearStrategyProfit does.
        /// </summary>
        public StrategyProfit GetStrategyProfitRef(string strategyID)
        {
            lock (_lock)
            {
                return _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            }
        }
        public SymbolProfit GetStrategySymbolProfitRef(string strategyID, string symbolID)
        {
            var sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            if (sp == null)
            {
                return null;
            }

            if (sp.SymbolProfitDetail.ContainsKey(symbolID))
            {
                return sp.SymbolProfitDetail[symbolID];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Replaces any record with the same ID by a fresh one carrying only the ID and fee
        /// settings, so earlier symbol data for that ID is dropped; always returns true.
        /// </summary>
        internal bool NewStrategyProfit(string strategyID, FeeType feeType, decimal fee)
        {
            lock (_lock)
            {
                _strategyProfits.RemoveWhere(s => s.StrategyID == strategyID);
                _strategyProfits.Add(new StrategyProfit { StrategyID = strategyID, TradeFeeType = feeType, Fee = fee });
            }
            return true;
        }


        /// <summary>
        /// Adds a Running entry for each listed symbol not yet present; existing symbols are left
        /// untouched. Subscriptions are made after _lock is released, and SymbolProfitAdd receives
        /// only the new entries, which may be an empty list.
        /// </summary>
        internal void NewSymbolProfits(string strategyID, List<string> symbolIDs, bool useInitPosition)
        {

            var sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            if (sp == null)
            {
                return;
            }

            List<SymbolProfit> newProfits = new List<SymbolProfit>();
            List<string> newSubsymbols = new List<string>();

            lock (_lock)
            {
                foreach (string symbolID in symbolIDs)
                {
                    SymbolProfit profit = null;
                    if (!sp.SymbolProfitDetail.ContainsKey(symbolID))
                    {
                        SymbolProfitData data = new SymbolProfitData();
                        data.SymbolID = symbolID;
                        profit = new SymbolProfit(data) { State = SymbolExecStateEnum.Running, UseInitPosition = useInitPosition};

                        sp.SymbolProfitDetail.TryAdd(symbolID, profit);
                        newSubsymbols.Add(symbolID);
                        newProfits.Add(profit);
                        // Marked subscribed here so reCaculateSymbolProfit does not subscribe
                        // again; the actual Subscribe calls follow outside the lock.
                        profit.SubscribDone = true;
                    }
                }
            }

            foreach (var symbolID in newSubsymbols)
            {
                _xqStockkeyWrapper.Subscribe(symbolID);
            }

            SymbolProfitAdd?.Invoke(strategyID, newProfits);
        }

        /// <summary>
        /// Replaces each listed symbol that already exists with a fresh NotStart entry holding only
        /// the symbol ID, and raises SymbolProfitChange at once with its totals; unknown symbols
        /// are ignored. NotStart lets later statement loads merge into the entry again.
        /// </summary>
        internal void ResetSymbolProfits(string strategyID, List<string> symbolIDs, bool useInitPosition)
        {
            var sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            if (sp == null)
            {
                return;
            }

            lock (_lock)
            {
                foreach (string symbolID in symbolIDs)
                {
                    SymbolProfit profit = null;
                    if (sp.SymbolProfitDetail.ContainsKey(symbolID))
                    {
                        SymbolProfitData data = new SymbolProfitData();
                        data.SymbolID = symbolID;
                        profit = new SymbolProfit(data) { State = SymbolExecStateEnum.NotStart, UseInitPosition = useInitPosition };

                        sp.SymbolProfitDetail[symbolID]= profit;

                        SymbolProfitChange?.Invoke(strategyID, symbolID, profit.TotalProfit, profit.SectionCProfit);
                    }
                }
            }
        }

        /// <summary>
        /// Sets one symbol's state and reports it immediately instead of through the timer buffer;
        /// a missing strategy or symbol is a no-op.
        /// </summary>
        internal void SetSymbolExexState(string strategyID, string symbolID, SymbolExecStateEnum state)
        {
            var sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            if (sp == null)
            {
                return;
            }

            if (!sp.SymbolProfitDetail.ContainsKey(symbolID))
            {
                return;
            }

            var profit = sp.SymbolProfitDetail[symbolID];

            lock (_lock)
            {
                profit.State = state;
            }
            SymbolProfitChange?.Invoke(sp.StrategyID, symbolID, profit.TotalProfit, profit.SectionCProfit);
        }

        /// <summary>
        /// With keepError true, symbols in Error keep that state: states Running, Error, NotStart
        /// set to Running give Running, Error, Running. StrategyProfitReload is raised once
        /// afterwards instead of one SymbolProfitChange per symbol.
        /// </summary>
        internal void SetAllSymbolExexState(string strategyID, SymbolExecStateEnum state, bool keepError = false)
        {
            var sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            if (sp == null)
            {
                return;
            }

            lock (_lock)
            {
                foreach(var kv in sp.SymbolProfitDetail)
                {
                    if(!keepError || kv.Value.State != SymbolExecStateEnum.Error)
                    {
                        kv.Value.State = state;
                    }
                }
            }
            StrategyProfitReload?.Invoke(strategyID);
        }

        /// <summary>
        /// Builds a new StrategyStatement from the optional JSON keys Positions, QuantityBought and
        /// QuantitySold and replaces the record's statement with it; absent keys leave the new
        /// statement's defaults. A SymbolProfit array is then fed symbol by symbol to
        /// processSymbolProfit; a non-array value is ignored.
        /// </summary>
        private void processStrategyProfit(string strategyID, JObject json)
        {

            var sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            if (sp == null)
            {
                return;
            }

            StrategyStatement statement = new StrategyStatement();
         

            if(json.TryGetValue("Positions", out JToken token))
            {
                var positionCounts = token.ToObject<PositionCounts>();
                statement.PositionCount_Long = positionCounts.LongCount;
                statement.PositionCount_Short = positionCounts.ShortCount;               
            }

            if (json.TryGetValue("QuantityBought", out token))
            {
                statement.QuantityBought = token.ToObject<Int32>();
            }
            if (json.TryGetValue("QuantitySold", out token))
            {
                statement.QuantitySold = token.ToObject<Int32>();
            }

            sp.StrategyStatementData = statement;

            if(json.TryGetValue("SymbolProfit", out token))
            {
                if (token is JArray)
                {
                    var profit = token.ToObject<List<SymbolProfit>>();
                    foreach (var p in profit)
                    {
                        this.processSymbolProfit(strategyID, p);
                    }
                }
            }
        }
        /// <summary>
        /// New symbols are registered and subscribed; existing ones are merged only while NotStart,
        /// and otherwise the method returns without recalculating. Added or merged entries are then
        /// recalculated with force, using the preclose price when no current price parses.
        /// </summary>
        private void processSymbolProfit(string strategyID, SymbolProfit symbolProfit)
        {
            var sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);
            if (sp == null)
            {
                return;
            }

            if (!sp.SymbolProfitDetail.ContainsKey(symbolProfit.ProfitData.SymbolID))
            {
                this.newSymbolProfit(strategyID, symbolProfit);
            }
            else
            {
                if (sp.SymbolProfitDetail[symbolProfit.ProfitData.SymbolID].State != SymbolExecStateEnum.NotStart)
                {
                    return;
                }

                lock (_lock)
                {
                    sp.SymbolProfitDetail[symbolProfit.ProfitData.SymbolID].Merge(symbolProfit);
                }
            }
            decimal price = (decimal)this.GetCurrentPrice(symbolProfit.ProfitData.SymbolID);
            //如果没有取到当前价格，就用上个交易日收盘价
            if (price == Int32.MinValue)
            {
                    price = (decimal)this.GetPreclosePrice(symbolProfit.ProfitData.SymbolID);
            }

            this.reCaculateSymbolProfit(sp, symbolProfit.ProfitData.SymbolID, price, true);
        }

        /// <summary>
        /// Reads wrapper field 48 as text; an unparsable or missing string yields the
        /// Int32.MinValue sentinel that callers test for.
        /// </summary>
        private Double GetCurrentPrice(string symbolID)
        {
           _xqStockkeyWrapper.GetFieldString(symbolID, 48, out string price);

            double result = 0d;
            if(!Double.TryParse(price, out result)){
                return Int32.MinValue;
            }
            return result;
        }
        /// <summary>
        /// Same as GetCurrentPrice but reads field 6, with the same sentinel on parse failure.
        /// </summary>
        private Double GetPreclosePrice(string symbolID)
        {
            _xqStockkeyWrapper.GetFieldString(symbolID, 6, out string price);

            double result = 0d;
            if (!Double.TryParse(price, out result))
            {
                return Int32.MinValue;
            }
            return result;
        }

        /// <summary>
        /// Returns false when the strategy is missing or the symbol already exists; then the passed
        /// entry is not stored and nothing is subscribed. On success it subscribes while holding
        /// _lock.
        /// </summary>
        private bool newSymbolProfit(string strategyID, SymbolProfit symbolProfit)
        {
            lock (_lock)
            {
                var sp = _strategyProfits.FirstOrDefault(s => s.StrategyID == strategyID);

                if (sp == null)
                {
                    return false;
                }

                if (!sp.SymbolProfitDetail.ContainsKey(symbolProfit.ProfitData.SymbolID))
                {
                    sp.SymbolProfitDetail.TryAdd(symbolProfit.ProfitData.SymbolID, symbolProfit);
                    _xqStockkeyWrapper.Subscribe(symbolProfit.ProfitData.SymbolID);
                    symbolProfit.SubscribDone = true;
                }
                else
                {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Central recalculation path for ticks and statement loads. It makes sure the symbol is
        /// subscribed, recalculates under _lock when the guard passes, then refreshes the
        /// strategy's SectionCProfit sum. Buffering follows the lock in every case, even without
        /// recalculation: a tick of 10.5 with PrePrice already 10.5 skips ReCalculateProfit but
        /// still queues a change event.
        /// </summary>
        private void reCaculateSymbolProfit(StrategyProfit sp, string symbol, decimal price, bool force = false)
        {

            // An unknown symbol returns early, so no notification is buffered for it.
            if (!sp.SymbolProfitDetail.ContainsKey(symbol))
            {
                return;
            }
            var symbolProfit = sp.SymbolProfitDetail[symbol];

            lock (_lock)
            {
                if (!symbolProfit.SubscribDone)
                {
                    _xqStockkeyWrapper.Subscribe(symbol);
                    symbolProfit.SubscribDone = true;
                }
                // Live ticks recalculate only when a real price arrived, the symbol holds a
                // position and the price moved; force bypasses the last two, so statement loads
                // recompute whenever a real price is known.
                if (price != Int32.MinValue && (force || (symbolProfit.HasPosition() && symbolProfit.PrePrice != price)))
                {
                    symbolProfit.ReCalculateProfit(price, sp.TradeFeeType, sp.Fee);

                    sp.SummationSectionCProfit();

                }
            }

            // Both calls take _bufferLock after _lock is released.
            this.notifyStrategyProfitChange(sp);
            this.updateSymbolProfitBufferDictionary(sp.StrategyID, symbol);
        }

        /// <summary>
        /// 把利润更改的信息放进缓冲buff
        /// </summary>
        /// <param name="sp"></param>
        private void notifyStrategyProfitChange(StrategyProfit sp)
        {
            lock (_bufferLock)
            {

                // The buffer stores the live StrategyProfit, so the timer reports the totals as
                // they stand at flush time; a strategy recalculated several times in one interval
                // appears once.
                var existStrategyIndex = _profitBuffer.FindIndex(p => p.StrategyID == sp.StrategyID);
                if (existStrategyIndex == -1)
                {
                    _profitBuffer.Add(sp);

                }
                else
                {
                    _profitBuffer[existStrategyIndex] = sp;
                }
            }
        }
        /// <summary>
        /// 把标的利润更改的信息放进缓冲buff
        /// </summary>
        /// <param name="strategyID"></param>
        /// <param name="symbolID"></param>
        private void updateSymbolProfitBufferDictionary(string strategyID, string symbolID)
        {
            lock (_bufferLock)
            {

                // Symbol lists stay free of duplicates, so each symbol is reported at most once
                // per flush.
                if (_symbolProfitBufferDictionary.ContainsKey(strategyID))
                {
                    var symbol = _symbolProfitBufferDictionary[strategyID];
                    if (!symbol.Any(s => s == symbolID))
                    {
                        symbol.Add(symbolID);
                    }
                }
                else
                {
                    _symbolProfitBufferDictionary.Add(strategyID, new List<string> { symbolID });

                }
            }
        }

        /// <summary>
        /// Returns the live entries for the listed symbols, or null rather than an empty list when
        /// the strategy is unknown or none of the symbols is present. The Where is lazy, so Count
        /// and Select each enumerate SymbolProfitDetail.
        /// </summary>
        internal List<SymbolProfit> GetSymbolProfits(string strategyID, List<string> symbolIDs)
        {            
            var sp = _strategyProfits.FirstOrDefault(p => p.StrategyID == strategyID);
            if(sp == null)
            {
                return null;
            }

            var symbols = sp.SymbolProfitDetail.Where(s => symbolIDs.Contains(s.Key));
            if (symbols == null || symbols.Count() == 0)
            {
                return null;
            }

            return symbols.Select(s => s.Value).ToList();
        }
        /// <summary>
        /// Example: three ticks for one symbol within an interval yield one StrategyProfitChange
        /// and one SymbolProfitChange carrying the latest totals. Handlers run while _bufferLock is
        /// held, so recalculations on other threads wait at their buffering step until every
        /// handler returns.
        /// </summary>
        private void notifyTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_bufferLock)
            {
                foreach (var sp in _profitBuffer)
                {
                    StrategyProfitChange?.Invoke(sp.StrategyID, sp.TotalProfit, sp.SectionCProfit);
                }
                _profitBuffer.Clear();

                foreach (var kv in _symbolProfitBufferDictionary)
                {
                    // Symbols are looked up again here, so a symbol removed since buffering is not
                    // reported, and a strategy deleted in between yields null and is skipped.
                    List<SymbolProfit> list = this.GetSymbolProfits(kv.Key, kv.Value);
                    if (list != null)
                    {
                        foreach (var s in list)
                        {
                            SymbolProfitChange?.Invoke(kv.Key, s.ProfitData.SymbolID, s.TotalProfit, s.SectionCProfit);
                        }

                    }
                }
                // Cleared while still holding _bufferLock, so changes buffered from other threads
                // wait until after the clear and are reported on the next tick.
                _symbolProfitBufferDictionary.Clear();
            }
        }
    }
}
