/*
 * Keeps a running per-account list of positions with average entry prices, built from each
 * strategy's initial positions and the account's matched orders, and updated by trade-record
 * events. Login subscribes to strategy state changes and trade records. A Running strategy seeds
 * its account's list, and Pending or Stopped drops it once no other executing strategy uses the
 * account. Each fully filled order is applied once under a lock. The result is then pushed to
 * other executing strategies on the same account, either by resyncing their initial positions
 * through a two-step reset or by assigning a new symbol position to them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Force.DeepCloner;
using BrideMex.Common;
using BrideMex.Common.Events;
using BrideMex.Common.Enums;
using BrideMex.Common.Trade;
using BrideMex.Interface;
using BrideMex.Utilities.Logger;

namespace JalriLia
{
    /// <summary>
    /// Account Position Manager to update account position while trading
    /// simple and accurate price/position storage
    /// </summary>
    public class XSTradeAccountPositionManager
    {
        /// <summary>
        /// Keyed by account ID. Holds the lists of futures accounts and spot-trading accounts,
        /// matching the routing in OnStrategyExecute and OnStrategyStop.
        /// </summary>
        private ConcurrentDictionary<string, List<TradePosition>> _accountPositionDictSpot;
        /// <summary>
        /// Keyed by account ID. Holds the lists of accounts that are neither futures nor
        /// spot-trading.
        /// </summary>
        private ConcurrentDictionary<string, List<TradePosition>> _accountPositionDictMargin;
        private IXQTradeHelperWrapper _tradeHelperWrapper;

        /// <summary>
        /// Order numbers already applied, used to drop repeated trade records. Reads and writes
        /// happen under _matchLock, and only Logout empties it.
        /// </summary>
        private HashSet<string> _orderNoSet = new HashSet<string>();

        /// <summary>
        /// Resyncs started by SyncExecutingStrategySymbol and waiting for the reset report, keyed
        /// by strategy ID and the strategy's own symbol ID. Each entry is removed by
        /// OnSymbolResetPositionReceived.
        /// </summary>
        private ConcurrentDictionary<(string StrategyID, string SymbolID), TradeSyncInfo> _pendingResync = new ConcurrentDictionary<(string StrategyID, string SymbolID), TradeSyncInfo>();

        /// <summary>
        /// Guards _orderNoSet and the position lists that OnMatchOrderRecord changes, since those
        /// are plain List and HashSet instances.
        /// </summary>
        private object _matchLock;

        /// <summary>
        /// Says which dictionary and account a pending resync should read its position from once
        /// the reset report arrives.
        /// </summary>
        private class TradeSyncInfo
        {
            public bool isSpot { get; set; }
            public string accountID { get; set; }
        }

        public XSTradeAccountPositionManager()
        {
            _accountPositionDictSpot = new ConcurrentDictionary<string, List<TradePosition>>();
            _accountPositionDictMargin = new ConcurrentDictionary<string, List<TradePosition>>();
            _matchLock = new object();
            _orderNoSet = new HashSet<string>();
        }

        /// <summary>
        /// Register events and initialize
        /// </summary>
        public void Login(IXQTradeHelperWrapper tradeHelperWrapper)
        {
            // Login must run before Logout, because Logout dereferences this wrapper without a
            // null check.
            _tradeHelperWrapper = tradeHelperWrapper;
            JalriLia.Instance.StrategyStateChange += OnStateChange;
            _tradeHelperWrapper.TradeRecordArrive += OnMatchOrderRecord;
        }

        /// <summary>
        /// Unregister events and clear cache
        /// </summary>
        public void Logout()
        {
            JalriLia.Instance.StrategyStateChange -= OnStateChange;
            _tradeHelperWrapper.TradeRecordArrive -= OnMatchOrderRecord;
            // Only the order-number set is emptied here. The position dictionaries and pending
            // resyncs keep their contents.
            lock (_matchLock)
            {
                _orderNoSet.Clear();
            }
        }

        /// <summary>
        /// Pending and Stopped are handled the same way. WaitToStop and any other state leave the
        /// account lists untouched.
        /// </summary>
        private void OnStateChange(string id, StrategyState state)
        {
            switch (state)
            {
                case StrategyState.Pending:
                    OnStrategyStop(id);
                    break;
                case StrategyState.Running:
                    OnStrategyExecute(id);
                    break;
                case StrategyState.Stopped:
                    OnStrategyStop(id);
                    break;
                case StrategyState.WaitToStop:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the account's starting positions from a deep copy of the strategy's InitPosition,
        /// adjusted by the account's matched orders. The list is stored only if the account has no
        /// entry yet.
        /// </summary>
        private void OnStrategyExecute(string id)
        {
            var tradeStrategy = JalriLia.Instance.GetClonedStrategy(id);
            var accountID = tradeStrategy.TradeParameter.Account.AccountID;
            // A deep copy is taken so that changes made below to currentPositions don't touch the
            // strategy's own InitPosition objects.
            var currentPositions = tradeStrategy.TradeParameter.InitPosition.DeepClone();
            bool isFutureAcc = tradeStrategy.TradeParameter.Account.AccountType == TradeAccountType.Futures;
            bool isSpot = tradeStrategy.TradeParameter.Account.TradeType == TradingType.Spot;

            // Keeps only orders with a fill. Futures accounts accept every order type, spot
            // accounts accept Normal or BlockTrade, and other accounts accept Cross or Isolated.
            var orderRecords =
                _tradeHelperWrapper.GetOrderRecords(accountID)
                    .Where(o => o.Matched != 0)
                    .Where(o => !isFutureAcc ? isSpot ? (o.OrderType == TradeOrderType.Normal || o.OrderType == TradeOrderType.BlockTrade) : (o.OrderType == TradeOrderType.Cross || o.OrderType == TradeOrderType.Isolated) : true);
            if(orderRecords!=null)
            {
                foreach (var order in orderRecords)
                {
                    // Matches on the first position with the same symbol. Sells have already been
                    // given a negative quantity, so buys and sells net against each other here.
                    var position = currentPositions.FirstOrDefault(p => p.Symbol == order.Symbol);
                    int qty = order.Matched;
                    if (order.BuySell == TradeBuySellType.Sell)
                    {
                        qty = -1 * qty;
                    }
                    if (position == null)
                    {
                        TradePosition curPosition = new TradePosition
                        {
                            Symbol = order.Symbol
                            ,
                            Price = Convert.ToDecimal(order.MatchPrice)
                            ,
                            Position = -1 * qty
                            ,
                            Entry = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff")
                            ,
                            FromLastExecution = false
                        };
                        currentPositions.Add(curPosition);
                    }
                    else
                    {
                        var cost = position.Price * position.Position;
                        var matchCost = order.MatchPrice * qty;
                        var newQuantity = position.Position - qty;
                        var newCost = newQuantity != 0 ? (decimal.ToDouble(cost) - matchCost) / (newQuantity) : 0;
                        position.Position = newQuantity;
                        position.Price = Convert.ToDecimal(newCost);

                    }
                }
            }
            
            // The non-short-circuit | gives the same result as || for two bools. Futures and spot
            // accounts go to the spot dictionary and all others to the margin dictionary.
            if (isFutureAcc | isSpot)
            {
                // TryAdd keeps the first list registered for an account. A second strategy on the
                // same account starts with the existing list, and the list computed above is
                // discarded.
                if (_accountPositionDictSpot.TryAdd(accountID, currentPositions))
                {
                    BrideMex.Utilities.Logger.Logger.LogManager.Info($"Add Spot Account:{tradeStrategy.TradeParameter.Account.AccountName}");
                }
            }
            else if (!isSpot)
            {
                if (_accountPositionDictMargin.TryAdd(accountID, currentPositions))
                {
                    BrideMex.Utilities.Logger.Logger.LogManager.Info($"Add Margin Account:{tradeStrategy.TradeParameter.Account.AccountName}");
                }
            }
        }

        /// <summary>
        /// Removes an account's position list only when no executing strategy other than a matching
        /// one still uses that account.
        /// </summary>
        private void OnStrategyStop(string id)
        {
            var tradeStrategy = JalriLia.Instance.GetClonedStrategy(id);
            var accountID = tradeStrategy.TradeParameter.Account.AccountID;
            bool foundAccount = false;
            var otherStrategyIDs = JalriLia.Instance.GetExecutingList();
            bool isFutureAcc = tradeStrategy.TradeParameter.Account.AccountType == TradeAccountType.Futures;
            // Stops at the first executing strategy whose account ID equals the stopping
            // strategy's account ID.
            foreach (var otherIDs in otherStrategyIDs)
            {
                var otherStrategy = JalriLia.Instance.GetClonedStrategy(otherIDs);
                if (otherStrategy.TradeParameter.Account.AccountID == accountID)
                {
                    foundAccount = true;
                    break;
                }
            }
            if (foundAccount == false)
            {
                List<TradePosition> currentPositions;
                // Futures or spot goes to the spot dictionary. A margin entry is removed only when
                // the trade type is Derivative.
                if (isFutureAcc || tradeStrategy.TradeParameter.Account.TradeType == TradingType.Spot)
                {
                    if (_accountPositionDictSpot.TryRemove(accountID, out currentPositions))
                    {
                        BrideMex.Utilities.Logger.Logger.LogManager.Info($"Remove Account Spot:{tradeStrategy.TradeParameter.Account.AccountName}");
                    }
                }
                else if (tradeStrategy.TradeParameter.Account.TradeType == TradingType.Derivative)
                {
                    if (_accountPositionDictMargin.TryRemove(accountID, out currentPositions))
                    {
                        BrideMex.Utilities.Logger.Logger.LogManager.Info($"Remove Account Margin:{tradeStrategy.TradeParameter.Account.AccountName}");
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for trade records. It filters, de-duplicates and applies a fill to the
        /// account list, then propagates the new position to other executing strategies.
        /// </summary>
        private void OnMatchOrderRecord(string strategyID, MatchOrderRecord tradeRecord)
        {
            // Immediately ignore non-final match states to prevent double counting
            if (tradeRecord.UnMatched != 0 || tradeRecord.Matched <= 0)
            {
                return;
            }

            // De-duplicates by order number, so each order is applied at most once until Logout
            // clears the set. The check and the add happen together under _matchLock.
            lock (_matchLock)
            {
                if (!_orderNoSet.Add(tradeRecord.OrderNo))
                {
                    return;
                }
            }

            TradePosition tradePosition = null;
            lock (_matchLock)
            {
                tradePosition = UpdatePriceAndPosition(strategyID, tradeRecord);
            }
            
            // A null result means the account isn't registered or the order type is out of scope.
            // No strategy is then touched, but the order number stays in _orderNoSet, so a repeat
            // of this record is ignored.
            if (tradePosition == null)
            {
                return;
            }
            // Runs outside _matchLock, and runs after the account position has been updated. Both
            // calls pass the live position object from the account list.
            SyncExecutingStrategySymbol(strategyID, tradeRecord, tradePosition);
            UpdateExecutingStrategySymbol(strategyID, tradeRecord, tradePosition);
        }

        /// <summary>
        /// Applies one fill to the account's position for the record's symbol and returns that
        /// position object. Returns null if the account is unknown or the order type isn't handled.
        /// </summary>
        private TradePosition UpdatePriceAndPosition(string strategyID, MatchOrderRecord tradeRecord)
        {
            TradePosition retPosition = null;
            string accountID = tradeRecord.Account;
            // Any DealType other than NoSpecial is treated as spot, whatever the order type.
            bool isSpot = tradeRecord.DealType != TradeDealType.NoSpecial;
            int qty = tradeRecord.Matched;
            if (tradeRecord.BuySell == TradeBuySellType.Sell)
            {
                qty = -1 * qty;
            }
           
            // The account must have been registered by OnStrategyExecute. Otherwise nothing is
            // recorded.
            if (!_accountPositionDictSpot.ContainsKey(accountID) && !_accountPositionDictMargin.ContainsKey(accountID))
            {
                return retPosition;
            }
            // Spot deals and Normal or BlockTrade orders read the spot list. Cross or Isolated
            // orders read the margin list. Other order types are logged and skipped.
            if (isSpot || tradeRecord.OrderType == TradeOrderType.Normal || tradeRecord.OrderType == TradeOrderType.BlockTrade)
            {
                if (_accountPositionDictSpot.ContainsKey(accountID))
                {
                    retPosition = _accountPositionDictSpot[accountID].FirstOrDefault(p => p.Symbol == tradeRecord.Symbol);
                }
            }
            else if (tradeRecord.OrderType == TradeOrderType.Cross || tradeRecord.OrderType == TradeOrderType.Isolated)
            {
                if (_accountPositionDictMargin.ContainsKey(accountID))
                {
                    retPosition = _accountPositionDictMargin[accountID].FirstOrDefault(p => p.Symbol == tradeRecord.Symbol);
                }
            }
            else
            {
                BrideMex.Utilities.Logger.Logger.LogManager.Info($"Order No: {tradeRecord.OrderNo}, Account: {accountID}, OT: {tradeRecord.OrderType} no need sync");
                return retPosition;
            }
            // A symbol with no existing position gets a new one at the match price with the signed
            // quantity. For example, a sell of 20 gives Position -20.
            if (retPosition == null)
            {
                retPosition = new TradePosition
                {
                    Symbol = tradeRecord.Symbol
                    ,
                    Price = Convert.ToDecimal(tradeRecord.MatchPrice)
                    ,
                    Position = qty
                    ,
                    Entry = tradeRecord.MatchTime.ToString("yyyy/MM/dd HH:mm:ss.fff")
                    ,
                    FromLastExecution = false
                };
                // The new position is appended to the list chosen by the same rule used for the
                // lookup above.
                if (isSpot || tradeRecord.OrderType == TradeOrderType.Normal || tradeRecord.OrderType == TradeOrderType.BlockTrade)
                {
                    if (_accountPositionDictSpot.ContainsKey(accountID) && _accountPositionDictSpot[accountID] != null)
                    {
                        _accountPositionDictSpot[accountID].Add(retPosition);
                    }

                }
                else if (tradeRecord.OrderType == TradeOrderType.Cross || tradeRecord.OrderType == TradeOrderType.Isolated)
                {
                    if (_accountPositionDictMargin.ContainsKey(accountID) && _accountPositionDictMargin[accountID] != null)
                    {
                        _accountPositionDictMargin[accountID].Add(retPosition);
                    }
                }
               
            }
            else
            {
                // Same-direction fill gives a quantity-weighted average price. For example, 100 at
                // 10 plus a buy of 50 at 12 gives (1000 + 600) / 150, about 10.67, and Position
                // 150.
                if ((retPosition.Position > 0 && qty >= 0) || (retPosition.Position < 0 && qty < 0))
                {
                    var cost = retPosition.Price * retPosition.Position;
                    var matchCost = tradeRecord.MatchPrice * qty;
                    var newQuantity = retPosition.Position + qty;
                    var newCost = newQuantity != 0 ? (decimal.ToDouble(cost) + matchCost) / (newQuantity) : 0;
                    retPosition.Position = newQuantity;
                    retPosition.Price = Convert.ToDecimal(newCost);
                }
                else if (Math.Abs(retPosition.Position) > Math.Abs(tradeRecord.Matched))
                {
                    // Partial reduction changes only the quantity. For example, 100 at 10 with a
                    // sell of 30 gives 70, still at 10.
                    retPosition.Position += qty;
                }
                else if (Math.Abs(retPosition.Position) == Math.Abs(tradeRecord.Matched))
                {
                    // Exact close leaves Position 0 with Price 0.
                    retPosition.Position += qty;
                    retPosition.Price = 0;
                }
                else
                {
                    // The fill crosses zero and reopens at the match price. For example, 100 with
                    // a sell of 150 gives -50 at the match price. A flat position of 0 also lands
                    // here, because neither earlier test matches it and Matched is positive.
                    retPosition.Position += qty;
                    retPosition.Price = Convert.ToDecimal(tradeRecord.MatchPrice);
                }
            }
            // Entry always takes the latest match time, in the same format used for new positions.
            retPosition.Entry = tradeRecord.MatchTime.ToString("yyyy/MM/dd HH:mm:ss.fff");
            BrideMex.Utilities.Logger.Logger.LogManager.Info($"Order No: {tradeRecord.OrderNo}, Update Account: {accountID}, Position = {retPosition.Position}, Price = {retPosition.Price}");
            return retPosition;
        }

        /// <summary>
        /// Resyncs the initial position of other executing strategies on the record's account that
        /// use holdings with auto-sync on. It first reports their current value, then stores the
        /// account's position and queues a second step for OnSymbolResetPositionReceived.
        /// </summary>
        private void SyncExecutingStrategySymbol(string id, MatchOrderRecord tradeRecord, TradePosition tradePosition)
        {
            // Keeps strategies on the same account with initial positions from holdings and
            // auto-sync while positions change. The account type, order type and buy/sell must
            // also pass CheckTradeTypeAndBuySell.
            var strategys = JalriLia.Instance.GetExecutingList().Select(s => JalriLia.Instance.GetClonedStrategy(s)).Where(s => s.TradeParameter.Account.AccountID == tradeRecord.Account)
                .Where(s => s.TradeParameter.EnableInitPosition)
                .Where(s => s.TradeParameter.PositionSource == InitPositionSource.Holdings)
                .Where(s => s.TradeParameter.IsAutoSyncWhilePositionChange)
                .Where(s => CheckTradeTypeAndBuySell(tradeRecord, s.TradeParameter.Account)).ToList();
            List<XSTradeStrategy> strategyResults = new List<XSTradeStrategy>();
            // Maps each strategy's exec symbols to trade symbol IDs. A strategy is kept if that
            // list contains the record's symbol, or if CheckSameSymbols returns false for the list
            // plus the record's symbol. Strategies with no mapped IDs are dropped.
            strategys.ForEach(s =>
                {
                    var symbolIDs = string.Join(",", s.ExecSymbols.Select(symExec => symExec.SymbolID).ToArray());
                    var ids = JalriLia.Instance.GetTradeSymbolIDs(symbolIDs).Split(new char[] { ',' },
                        StringSplitOptions.RemoveEmptyEntries).Select(s2 => s2.Trim()).ToArray();
                    if (ids.Count() > 0)
                    {
                        if (ids.Contains(tradeRecord.Symbol))
                        {
                            strategyResults.Add(s);
                        }
                        else
                        {
                            var syncSymbols = string.Join(",", ids);
                            syncSymbols = syncSymbols + "," + tradeRecord.Symbol;
                            var sameSymbolsRet = JalriLia.Instance.CheckSameSymbols(syncSymbols);
                            if (!sameSymbolsRet)
                            {
                                strategyResults.Add(s);
                            }
                        }
                    }
                });

            // Finds, in the first strategy that has one, the exec symbol ID whose trade symbol ID
            // equals the record's symbol. It falls back to the record's symbol, and this one value
            // is used for every strategy below.
            string sourceSymbol = tradeRecord.Symbol;
            bool isFoundInStrategy = false;
            foreach (var s in strategyResults)
            {
                foreach (var symbol in s.ExecSymbols.Select(symExec => symExec.SymbolID))
                {
                    if (JalriLia.Instance.GetTradeSymbolID(symbol) == tradeRecord.Symbol)
                    {
                        sourceSymbol = symbol;
                        isFoundInStrategy = true;
                        break;
                    }
                }
                if (isFoundInStrategy)
                {
                    break;
                }
            }

            // The initial position is looked up by the account position's symbol. A zero
            // placeholder is used when the strategy has none.
            foreach (var s in strategyResults)
            {
                var initPos = s.TradeParameter.InitPosition.FirstOrDefault(p => p.Symbol == tradePosition.Symbol);
                if (initPos == null)
                {
                    initPos = new TradePosition
                    {
                        Symbol = tradePosition.Symbol
                        ,
                        Price = 0
                        ,
                        Position = 0
                        ,
                        Entry = tradePosition.Entry
                        ,
                        FromLastExecution = false
                    };
                }
                // The strategy that produced the trade record is skipped here.
                if (id != s.ID)
                {
                    var list = new List<Tuple<string, int, double, bool, string>>();
                    var item = new Tuple<string, int, double, bool, string>(sourceSymbol, initPos.Position, (double)initPos.Price, false, initPos.Entry);
                    list.Add(item);

                    // Clear position first to trigger reset report back
                    JalriLia.Instance.ModifyPositionWhileExecuting(XSATAction.InitPosition, s.ID, list, true, false);

                    // After the reset request, the strategy's initial position takes the account's
                    // current quantity and price, and it is saved with ModifyStrategy.
                    initPos.Price = tradePosition.Price;
                    initPos.Position = tradePosition.Position;
                    JalriLia.Instance.ModifyStrategy(s, false);

                    // The spot flag repeats UpdatePriceAndPosition's spot routing rule, so the
                    // later lookup reads the same dictionary the position was written to. A newer
                    // request for the same key replaces an older one.
                    _pendingResync[(s.ID, sourceSymbol)] = new TradeSyncInfo
                    {
                        isSpot = tradeRecord.DealType != TradeDealType.NoSpecial || tradeRecord.OrderType == TradeOrderType.Normal || tradeRecord.OrderType == TradeOrderType.BlockTrade,
                        accountID = tradeRecord.Account
                    };
                    
                }
            }
        }

        /// <summary>
        /// Second step of a resync. It is called when a strategy reports a symbol reset, and sends
        /// that strategy the account's current position for the symbol.
        /// </summary>
        public void OnSymbolResetPositionReceived(string strategyID, string symbolID)
        {
            // Taking the entry out makes each queued resync run once. A report with no queued
            // entry is only logged.
            if (_pendingResync.TryRemove((strategyID, symbolID), out var syncInfo))
            {
                TradePosition position = null;
                var tradeID = JalriLia.Instance.GetTradeSymbolID(symbolID);
                // The symbol ID is mapped back to its trade symbol ID, because the account lists
                // store trade symbols.
                if (syncInfo.isSpot)
                {
                    if (!_accountPositionDictSpot.TryGetValue(syncInfo.accountID, out var positions) || positions == null)
                    {
                        return;
                    }
                    position = positions.FirstOrDefault(p => p.Symbol == tradeID);
                }
                else
                {
                    if (!_accountPositionDictMargin.TryGetValue(syncInfo.accountID, out var positions) || positions == null)
                    {
                        return;
                    }
                    position = positions.FirstOrDefault(p => p.Symbol == tradeID);
                }

                if (position == null)
                {
                    BrideMex.Utilities.Logger.Logger.LogManager.Error($"OnSymbolResetPositionReceived: No position found for strategy {strategyID} and symbol {symbolID}");
                    return;
                }

                // Sends the position under the strategy's own symbol ID. The last flag is true
                // here, where the first step passed false.
                var list = new List<Tuple<string, int, double, bool, string>>
                {
                    new Tuple<string, int, double, bool, string>(symbolID, position.Position, (double)position.Price, false, position.Entry)
                };
                
                JalriLia.Instance.ModifyPositionWhileExecuting(XSATAction.InitPosition, strategyID, list, true, true);
                return;
            }
            BrideMex.Utilities.Logger.Logger.LogManager.Error($"OnSymbolResetPositionReceived: Pending resync not found for strategy {strategyID} and symbol {symbolID}");
        }

        /// <summary>
        /// Assigns the new position to other executing strategies on the same account that use
        /// holdings with auto-execute on. Each such strategy must not already trade or hold that
        /// symbol.
        /// </summary>
        private void UpdateExecutingStrategySymbol(string id, MatchOrderRecord tradeRecord, TradePosition tradePosition)
        {
            List<string> strategyIDResults = new List<string>();
            // CheckOpenPositionAndBuySell limits futures accounts to opening offsets, unlike the
            // sync path.
            JalriLia.Instance.GetExecutingList().Select(s => JalriLia.Instance.GetClonedStrategy(s))
                .Where(s => s.ID != id)
                .Where(s => s.TradeParameter.Account.AccountID == tradeRecord.Account).Where(s => s.TradeParameter.EnableInitPosition).Where(s => s.TradeParameter.PositionSource == InitPositionSource.Holdings).Where(s => s.TradeParameter.IsAutoExecuteWhilePositionChange)
                .Where(s => CheckOpenPositionAndBuySell(tradeRecord, s.TradeParameter.Account))
                .ToList()
                .ForEach(s =>
                {
                    var symbols = s.ExecSymbols.Select(symExec => symExec.SymbolID).ToArray();
                    if (symbols.Count() > 0)
                    {
                        // A strategy whose exec symbols already map to the record's symbol is
                        // skipped. Otherwise it is skipped when CheckSameSymbols is false for its
                        // symbols plus the record's symbol.
                        if (symbols.Any(sym => JalriLia.Instance.GetTradeSymbolID(sym) == tradeRecord.Symbol))
                        {
                            return;
                        }
                        else
                        {
                            var syncSymbols = string.Join(",", symbols);
                            syncSymbols = syncSymbols + "," + tradeRecord.Symbol;
                            var sameSymbolsRet = JalriLia.Instance.CheckSameSymbols(syncSymbols);
                            if (!sameSymbolsRet)
                            {
                                return;
                            }
                        }
                    }
                    // A strategy with no initial positions qualifies directly. One whose initial
                    // positions lack the symbol qualifies only if CheckSameSymbols is true for
                    // them plus the record's symbol. One that already holds the symbol is never
                    // added.
                    var syncSymbols2 = s.TradeParameter.InitPosition.Select(position => position.Symbol).ToArray();
                    if (syncSymbols2.Length == 0)
                    {
                        strategyIDResults.Add(s.ID);
                        return;
                    }
                    else if (syncSymbols2.Length!=0 && !syncSymbols2.Contains(tradeRecord.Symbol))
                    {
                        var syncSymbols = string.Join(",", syncSymbols2);
                        syncSymbols = syncSymbols + "," + tradeRecord.Symbol;
                        var sameSymbolsRet = JalriLia.Instance.CheckSameSymbols(syncSymbols);
                        if (sameSymbolsRet)
                        {
                            strategyIDResults.Add(s.ID);
                        }
                    }
                });

            foreach (var strategyIDResult in strategyIDResults)
            {
                var strategy = JalriLia.Instance.GetClonedStrategy(strategyIDResult);
                // The strategy is fetched again by ID, then the account's position is added to its
                // InitPosition and saved before the assignment is sent.
                strategy.TradeParameter.InitPosition.Add(tradePosition);
                JalriLia.Instance.ModifyStrategy(strategy, false);

                var list = new List<Tuple<string, int, double, bool, string>>();
                // The entry time sent is the current local time in default string form, not the
                // position's Entry.
                var item = new Tuple<string, int, double, bool, string>(tradeRecord.Symbol, tradePosition.Position, (double)tradePosition.Price, false, DateTime.Now.ToString());
                list.Add(item);
                JalriLia.Instance.AddSymbolAssignPosition(strategy.ID, list);

            }
        }

        /// <summary>
        /// True only for Buy or Sell records. Futures accounts accept any order type. Physical spot
        /// accounts need Normal or BlockTrade, and physical derivative accounts need Cross or
        /// Isolated. Anything else returns false.
        /// </summary>
        private bool CheckTradeTypeAndBuySell(MatchOrderRecord tradeRecord, TradeAccountSetting tradeAccountSetting)
        {
            bool retResult = false;
            if (tradeRecord.BuySell != TradeBuySellType.Buy && tradeRecord.BuySell != TradeBuySellType.Sell)
            {
                return retResult;
            }
            if (tradeAccountSetting.AccountType == TradeAccountType.Futures)
            {
                retResult = true;
            }
            if (tradeAccountSetting.AccountType == TradeAccountType.Physical)
            {
                if (tradeAccountSetting.TradeType == TradingType.Spot)
                {
                    if (tradeRecord.OrderType == TradeOrderType.Normal || tradeRecord.OrderType == TradeOrderType.BlockTrade)
                    {
                        retResult = true;
                    }
                }
                else if (tradeAccountSetting.TradeType == TradingType.Derivative)
                {
                    if (tradeRecord.OrderType == TradeOrderType.Cross || tradeRecord.OrderType == TradeOrderType.Isolated)
                    {
                        retResult = true;
                    }
                }
            }
            return retResult;
        }

        /// <summary>
        /// Same checks as CheckTradeTypeAndBuySell for physical accounts. Futures accounts qualify
        /// only when the offset is Open or OpenOrClose, so closing fills aren't assigned to other
        /// strategies.
        /// </summary>
        private bool CheckOpenPositionAndBuySell(MatchOrderRecord tradeRecord, TradeAccountSetting tradeAccountSetting)
        {
            bool retResult = false;
            if (tradeRecord.BuySell != TradeBuySellType.Buy && tradeRecord.BuySell != TradeBuySellType.Sell)
            {
                return retResult;
            }
            if (tradeAccountSetting.AccountType == TradeAccountType.Physical)
            {
                if (tradeAccountSetting.TradeType == TradingType.Spot)
                {
                    if (tradeRecord.OrderType == TradeOrderType.Normal || tradeRecord.OrderType == TradeOrderType.BlockTrade)
                    {
                        retResult = true;
                    }
                }
                else if (tradeAccountSetting.TradeType == TradingType.Derivative)
                {
                    if (tradeRecord.OrderType == TradeOrderType.Cross || tradeRecord.OrderType == TradeOrderType.Isolated)
                    {
                        retResult = true;
                    }
                }
            }
            else if (tradeAccountSetting.AccountType == TradeAccountType.Futures)
            {
                if (tradeRecord.Offset == TradeOffset.Open)
                {
                    retResult = true;
                }
                else if(tradeRecord.Offset == TradeOffset.OpenOrClose)
                {
                    retResult = true;
                }
            }

            return retResult;
        }
    }
}
