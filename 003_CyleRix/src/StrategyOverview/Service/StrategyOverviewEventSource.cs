using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using BrideMex.Interface;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.Trade;
using BrideMex.Common.XSTradeProfit;
using CyleRix.StrategyOverview.Common;
using CyleRix.StrategyProfit.Interface;
using JalriLia;
using IPositionData = CyleRix.StrategyOverview.Common.IPositionData;

namespace CyleRix.StrategyOverview.Service
{
    class StrategyOverviewEventSource
    {
        JalriLia.JalriLia _strategyManager;
        IXQTradeHelperWrapper _tradeHelper;
        XSTradeScheduleManager _scheduleManager;
        XSTradeProfitManager _profitManager;

        public StrategyOverviewEventSource()
        {
            _strategyManager = JalriLia.JalriLia.Instance;
            _tradeHelper = _strategyManager.XQTradeHelperWrapper;
            _profitManager = _strategyManager.ProfitManager;
            _scheduleManager = XSTradeScheduleManager.ScheduleManager;
        }

        internal IObservable<IList<OverviewAccount>> AccountList()
        {
            var tradeAccountLogin_AccountList = AccountList_TradeAccountLogin();
            var xqLogin_AccountList = AccountList_XqLogin();
            return Observable.Merge(
                tradeAccountLogin_AccountList,
                xqLogin_AccountList);
        }

        /// <summary>
        /// This emits the current list on subscribe, then a fresh list on every account login or
        /// logout.
        /// </summary>
        private IObservable<IList<OverviewAccount>> AccountList_TradeAccountLogin()
        {
            return Observable
            .FromEvent<AccountLoginEvent, IList<OverviewAccount>>(
                onNext =>
                {
                    return (accountInfo, isLogin) =>
                    {
                        var utf_8_accountList = GetTradeAccountList();
                        onNext(utf_8_accountList.ToArray());
                    };
                },

                handler => _tradeHelper.AccountLogin += handler,
                handler => _tradeHelper.AccountLogin -= handler)
            .StartWith(GetTradeAccountList());
        }

        /// <summary>
        /// The event is bound by name through reflection. Renaming XqLogin on the main window
        /// breaks this only at runtime.
        /// </summary>
        private IObservable<IList<OverviewAccount>> AccountList_XqLogin()
        {
            return Observable
            .FromEventPattern(BrideMexMainWindow.Instance, "XqLogin")
            .Select(_ => GetTradeAccountList());
        }

        internal IObservable<Action<IOverviewDashBoardMutable>> DashBoardDetail(HashSet<string> strategyIDs)
        {
            var strategyProfitChange = DashBoardDetail_StrategyProfitChange(strategyIDs);
            var strategyProfitClear = DashBoardDetail_StrategyProfitClear(strategyIDs);
            var strategyStateChange = DashBoardDetail_StrategyStateChange(strategyIDs);
            return Observable.Merge(
                strategyProfitChange,
                strategyProfitClear,
                strategyStateChange);
        }

        private IObservable<Action<IOverviewDashBoardMutable>> DashBoardDetail_StrategyProfitChange(HashSet<string> strategyIDs)
        {
            // These sums are captured once, when the observable is built, and StartWith emits
            // them. Each matching event then overwrites the captured variables. Later subscribers
            // to the same observable get the most recent sums as their start value, not the sums
            // at build time.
            var profitSum = SumProfit(strategyIDs);
            var longPositionSum = SumLongPosition(strategyIDs);
            var shortPositionSum = SumShortPosition(strategyIDs);
            return Observable
            .FromEvent<StrategyProfitChangeEvent, Action<IOverviewDashBoardMutable>>(
                onNext =>
                {
                    return (id, totalProfit, dayProfit) =>
                    {
                        if (!strategyIDs.Contains(id))
                        {
                            return;
                        }
                        // Every total is recomputed over the whole strategyIDs set rather than
                        // changed by the event's delta. A missed or repeated event therefore
                        // cannot push the totals out of step.
                        profitSum = SumProfit(strategyIDs);
                        longPositionSum = SumLongPosition(strategyIDs);
                        shortPositionSum = SumShortPosition(strategyIDs);
                        onNext.Invoke(dashBoardDetail =>
                        {
                            dashBoardDetail.Profit = profitSum;
                            dashBoardDetail.LongPosition = longPositionSum.Item1;
                            dashBoardDetail.LongAmount = longPositionSum.Item2;
                            dashBoardDetail.ShortPosition = shortPositionSum.Item1;
                            dashBoardDetail.ShortAmount = shortPositionSum.Item2;
                            // Short values are zero or negative, so adding them nets the two
                            // sides. For example, long 5 and short -3 give a net position of 2.
                            dashBoardDetail.NetPosition = longPositionSum.Item1 + shortPositionSum.Item1;
                            dashBoardDetail.NetAmount = longPositionSum.Item2 + shortPositionSum.Item2;

                        });
                    };
                },

                handler => _profitManager.StrategyProfitChange += handler,
                handler => _profitManager.StrategyProfitChange -= handler)
            .StartWith(dashBoardDetail =>
            {
                dashBoardDetail.Profit = profitSum;
                dashBoardDetail.LongPosition = longPositionSum.Item1;
                dashBoardDetail.LongAmount = longPositionSum.Item2;
                dashBoardDetail.ShortPosition = shortPositionSum.Item1;
                dashBoardDetail.ShortAmount = shortPositionSum.Item2;
                dashBoardDetail.NetPosition = longPositionSum.Item1 + shortPositionSum.Item1;
                dashBoardDetail.NetAmount = longPositionSum.Item2 + shortPositionSum.Item2;

            });
        }

        private IObservable<Action<IOverviewDashBoardMutable>> DashBoardDetail_StrategyProfitClear(HashSet<string> strategyIDs)
        {
            // There is no StartWith here, unlike the profit-change stream. The initial dashboard
            // values come from DashBoardDetail_StrategyProfitChange, and this stream only reacts
            // to clears.
            return Observable.FromEvent<StrategyProfitClearEvent, Action<IOverviewDashBoardMutable>>(
                onNext =>
                {
                    return id =>
                    {
                        if (!strategyIDs.Contains(id))
                        {
                            return;
                        }
                        var profitSum = SumProfit(strategyIDs);
                        var longPositionSum = SumLongPosition(strategyIDs);
                        var shortPositionSum = SumShortPosition(strategyIDs);
                        onNext.Invoke(dashBoardDetail =>
                        {
                            dashBoardDetail.Profit = profitSum;
                            dashBoardDetail.LongPosition = longPositionSum.Item1;
                            dashBoardDetail.LongAmount = longPositionSum.Item2;
                            dashBoardDetail.ShortPosition = shortPositionSum.Item1;
                            dashBoardDetail.ShortAmount = shortPositionSum.Item2;
                            dashBoardDetail.NetPosition = longPositionSum.Item1 + shortPositionSum.Item1;
                            dashBoardDetail.NetAmount = longPositionSum.Item2 + shortPositionSum.Item2;

                        });
                    };
                },
                handler => _profitManager.StrategyProfitClear += handler,
                handler => _profitManager.StrategyProfitClear -= handler);
        }

        private IObservable<Action<IOverviewDashBoardMutable>> DashBoardDetail_StrategyStateChange(HashSet<string> strategyIDs)
        {
            return Observable
            .FromEvent<StrategyStateChangeEvent, Action<IOverviewDashBoardMutable>>(
                onNext =>
                {
                    return (id, state) =>
                    {
                        if (!strategyIDs.Contains(id))
                        {
                            return;
                        }
                        // The executing count includes Preparing strategies. The profit and
                        // position sums include only Executing ones.
                        var count = GetExecutingCount(strategyIDs);
                        onNext.Invoke(dashBoardDetail =>
                        {
                            dashBoardDetail.ExecutingCount = count;
                        });
                    };
                },

                handler => _strategyManager.StrategyStateChange += handler,
                handler => _strategyManager.StrategyStateChange -= handler)
            .StartWith(dashBoardDetail =>
            {
                dashBoardDetail.ExecutingCount = GetExecutingCount(strategyIDs);
            });
        }

        internal IObservable<IList<string>> RowsAdded(HashSet<string> accounts)
        {
            // Only one filtered set is live at a time. Calling this again disposes the previous
            // set, so rows-added streams from an earlier call stop receiving additions.
            _currentStrategies?.Dispose();
            _currentStrategies = new FilteredStrategies(accounts);
            return Observable
            .FromEvent<FilteredStrategies.OverviewAddEvent, IList<string>>(
                onNext =>
                {
                    return id => onNext(new string[] { id });
                },
                handler => _currentStrategies.AddRowEvent += handler,
                handler => _currentStrategies.AddRowEvent -= handler)
            .StartWith(_currentStrategies.GetStrategies());
        }

        /// <summary>
        /// This binds to whichever _currentStrategies exists at call time. Before RowsAdded has
        /// run, it never emits.
        /// </summary>
        internal IObservable<bool> RowRemoved(string strategyID)
        {
            if (_currentStrategies == null)
            {
                return Observable.Never<bool>();
            }
            return Observable
            .FromEvent<FilteredStrategies.OverviewRemoveEvent, bool>(
                onNext =>
                {
                    return removeID =>
                    {
                        if (strategyID == removeID)
                        {
                            onNext(true);
                        }
                    };
                },
                handler => _currentStrategies.RemoveRowEvent += handler,
                handler => _currentStrategies.RemoveRowEvent -= handler);
        }

        internal IObservable<Action<IOverviewRowMutable>> RowDetail(string strategyID)
        {
            var imValues = RowDetail_ImmediateValues(strategyID);

            var strategyPropertyChange = RowDetail_StrategyPropertyChange(strategyID);
            var strategyChaneState = RowDetail_StrategyStateChange(strategyID);
            var scheduleChange = RowDetail_ScheduleSettingChange(strategyID);
            var profitChange = RowDetail_StrategyProfitChange(strategyID);

            // Concat makes the full row snapshot always arrive before any incremental change. The
            // event streams are only subscribed after the snapshot completes, so an event raised
            // in between is not seen.
            return imValues.Concat(
                Observable.Merge(
                    strategyPropertyChange,
                    strategyChaneState,
                    scheduleChange,
                    profitChange));
        }

        private IObservable<Action<IOverviewRowMutable>> RowDetail_ImmediateValues(string strategyID)
        {
            return Observable.Return<Action<IOverviewRowMutable>>(row =>
            {
                UpdateRowData(row, strategyID);
            });
        }

        private IObservable<Action<IOverviewRowMutable>> RowDetail_StrategyPropertyChange(string strategyID)
        {
            return Observable.FromEvent<StrategyPropertyChangeEvent, Action<IOverviewRowMutable>>(
                onNext =>
                {
                    return (id, change) =>
                    {
                        if(id != strategyID) { return; }
                        switch (change)
                        {
                            case StrategyChangeEnum.Name:
                                onNext(row => row.Name = _strategyManager.GetStrategyName(id));
                                break;
                            case StrategyChangeEnum.ScheduleSetting:
                                var data = SchedulerData.Create(id);
                                onNext(row => row.SchedulerData = data);
                                break;
                            case StrategyChangeEnum.TradeAccount:
                                var account = GetTradeAccountName(id);
                                onNext(row => row.Account = account);
                                break;
                            default:break;
                        }
                    };
                },

                handler => _strategyManager.StrategyPropertyChange += handler,
                handler => _strategyManager.StrategyPropertyChange -= handler);
        }

        private IObservable<Action<IOverviewRowMutable>> RowDetail_StrategyStateChange(string strategyID)
        {
            return Observable.FromEvent<StrategyStateChangeEvent, Action<IOverviewRowMutable>>(
                onNext =>
                {
                    return (id, state) =>
                    {
                        if (id != strategyID) { return; }
                        switch (state)
                        {
                            case StrategyState.Executing:
                                onNext(row =>
                                {
                                    row.ExecuteState = ProfitExecuteState.Executing;
                                    row.ExecuteTime = _strategyManager.GetStrategyLastExecuteTime(id);
                                    // MinValue marks a running strategy as having no stop time.
                                    row.StopTime = DateTime.MinValue;
                                });
                                break;
                            case StrategyState.Error:
                                onNext(row =>
                                {
                                    row.ExecuteState = ProfitExecuteState.Error;
                                    row.StopTime = DateTime.Now;
                                });
                                break;
                            case StrategyState.Preparing:
                                onNext(row =>
                                {
                                    row.ExecuteState = ProfitExecuteState.Preparing;
                                });
                                break;
                            case StrategyState.WaitingStop:
                                onNext(row =>
                                {
                                    row.ExecuteState = ProfitExecuteState.WaitStop;
                                    row.StopTime = DateTime.Now;
                                });
                                break;
                            // Stopped leaves StopTime as set by WaitingStop or Error. Any state
                            // not listed here emits nothing.
                            case StrategyState.Stopped:
                                onNext(row =>
                                {
                                    row.ExecuteState = ProfitExecuteState.Stop;
                                });
                                break;
                            default:
                                break;
                        }
                    };
                },

                handler => _strategyManager.StrategyStateChange += handler,
                handler => _strategyManager.StrategyStateChange -= handler);
        }

        private IObservable<Action<IOverviewRowMutable>> RowDetail_ScheduleSettingChange(string strategyID)
        {
            return Observable.FromEvent<ScheduleSettingChangeEvent, Action<IOverviewRowMutable>>(
                onNext =>
                {
                    return args =>
                    {
                        if (args.ID != strategyID) { return; }
                        // Only start time and scheduler type changes alter what the row shows.
                        // Other schedule fields are ignored.
                        if (args.fieldChanged != ScheduleFieldChanged.startTime &&
                            args.fieldChanged != ScheduleFieldChanged.schedulerType) { return; }
                        var data = SchedulerData.Create(strategyID);
                        var startTime = GetScheduleStartTime(strategyID);
                        onNext(row =>
                        {
                            row.SchedulerData = data;
                            row.SchedulerStartTime = startTime;

                        });
                    };
                },

                handler => _scheduleManager.ScheduleSettingChange += handler,
                handler => _scheduleManager.ScheduleSettingChange -= handler);
        }

        private IObservable<Action<IOverviewRowMutable>> RowDetail_StrategyProfitChange(string strategyID)
        {
            return Observable.FromEvent<StrategyProfitChangeEvent, Action<IOverviewRowMutable>>(
                onNext =>
                {
                    return (id, totalProfit, dayProfit) =>
                    {
                        if (id != strategyID) { return; }
                        var sp = _profitManager.GetStrategyProfitRef(id);
                        if (sp == null) { return; }
                        var pos = CreatePosition(sp, i => i.Position);
                        var filled = CreatePosition(sp, i => i.RealtimeFilled);
                        // IsTraded comes from the statement's long and short counts, not from the
                        // summed positions.
                        bool isLong = sp.StrategyStatementData.PositionCount_Long > 0;
                        bool isShort = sp.StrategyStatementData.PositionCount_Short > 0;
                        onNext(row =>
                        {
                            // The row's TotalProfit holds the day profit, not the total profit.
                            row.TotalProfit = ToInt(dayProfit);
                            row.TotalPosition = pos;
                            row.FilledPosition = filled;
                            row.IsTraded = isLong | isShort;
                            row.IsLong = isLong;
                            row.IsShort = isShort;
                        });
                    };
                },

                handler => _profitManager.StrategyProfitChange += handler,
                handler => _profitManager.StrategyProfitChange -= handler);
        }

        internal IObservable<bool> RunningState()
        {
            return Observable
            .FromEvent<StrategyStateChangeEvent, bool>(
                onNext =>
                {
                    return (id, state) =>
                    {
                        // This fires on any strategy's state change, not only on strategies shown
                        // in the overview.
                        onNext(_strategyManager.GetExecutingList(false).Count() > 0);
                    };
                },

                handler => _strategyManager.StrategyStateChange += handler,
                handler => _strategyManager.StrategyStateChange -= handler)
            .StartWith(_strategyManager.GetExecutingList(false).Count() > 0);
        }

        /// <summary>
        /// Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4. It throws
        /// OverflowException outside the int range.
        /// </summary>
        static int ToInt(decimal d) => Convert.ToInt32(d);

        IList<OverviewAccount> GetTradeAccountList()
        {
            // A null helper yields an empty list. Either way, the disable entry is always appended
            // last.
            var list = _tradeHelper
                ?.GetAccountList()
                .Select(info => new OverviewAccount
                {
                    ID = info.AccountID,
                    Name = info.AccountName,
                    IsNoAccount = false
                })
                .ToList()
                ?? new List<OverviewAccount>();

            // The same TradeAccountDisable instance is added to every list, so reference
            // comparisons between emitted lists still match it.
            list.Add(TradeAccountDisable);
            return list;
        }
        public static string TradeDisableID { get; } = "_ExecutionOverviewService_TradeDisableID_";
        /// <summary>
        /// This is the pseudo-account for trading disabled. It is marked IsNoAccount and identified
        /// by TradeDisableID.
        /// </summary>
        public OverviewAccount TradeAccountDisable { get; } = new OverviewAccount()
        {
            ID = TradeDisableID,
            Name = Properties.Resources.TradeAccountDisable,
            IsNoAccount = true
        };

        /// <summary>
        /// The display name resolves in this order: "no account" when real trading is off or the
        /// strategy is missing. Then the logged-in account's name. Otherwise the stored name or ID,
        /// tagged as not logged in.
        /// </summary>
        public string GetTradeAccountName(string strategyID)
        {
            var strategy = _strategyManager.GetClonedStrategy(strategyID);
            if (strategy == null || !strategy.TradeParameter.Account.EnableRealDeal)
            {
                return Properties.Resources.NoAccount;
            }

            var targetAccountID = strategy.TradeParameter.Account.AccountID;
            var account = _tradeHelper.GetAccountInfo(strategy.TradeParameter.Account.AccountID);
            if (account == null && string.IsNullOrEmpty(targetAccountID))
            {
                return Properties.Resources.NoAccount;
            }

            if (account == null && !string.IsNullOrEmpty(targetAccountID))
            {
                if (!string.IsNullOrEmpty(strategy.TradeParameter.Account.AccountName))
                {
                    return strategy.TradeParameter.Account.AccountName
                        + "(" + Properties.Resources.NotLogin + ")";
                }
                return strategy.TradeParameter.Account.AccountID
                    + "(" + Properties.Resources.NotLogin + ")";
            }

            return account.AccountName;
        }

        /// <summary>
        /// The next start is today at HH:mm, or tomorrow if that time has passed. For example,
        /// "09:00" read at 10:30 gives 09:00 on the next day. It returns MinValue when no setting
        /// exists or parsing fails.
        /// </summary>
        public DateTime GetScheduleStartTime(string strategyID)
        {
            var nextStartTime = DateTime.MinValue;
            if (XSTradeScheduleManager.ScheduleManager.CheckStrategySettingExist(strategyID,
                out JalriLia.StrategyScheduleSetting setting))
            {
                // A fixed culture and the exact format make parsing independent of the user's
                // locale.
                if (DateTime.TryParseExact(setting.StartTime, "HH:mm",
                    new System.Globalization.CultureInfo("en-US"),
                    System.Globalization.DateTimeStyles.None,
                    out nextStartTime)
                    && nextStartTime < DateTime.Now)
                {
                    nextStartTime = nextStartTime.AddDays(1);
                }
            }
            return nextStartTime;
        }

        private int SumProfit(HashSet<string> strategyIDs)
        {
            if (strategyIDs == null || !strategyIDs.Any())
            {
                return 0;
            }

            return ToInt(
                strategyIDs.Where(id => _strategyManager.GetStrategyState(id) == StrategyState.Executing)
                .Sum(strategyID => _profitManager.GetStrategyDayProfit(strategyID)));
        }

        Tuple<int, long> SumLongPosition(HashSet<string> strategyIDs)
        {
            if (strategyIDs == null || !strategyIDs.Any())
            {
                return new Tuple<int, long>(0, 0);
            }
            // pf is a lazy query, and both Sum calls below enumerate it. Each call queries state
            // and profit again, so the position and the amount can come from slightly different
            // snapshots.
            var pf = strategyIDs
                .Where(id => _strategyManager.GetStrategyState(id) == StrategyState.Executing)
                .Select(id => _profitManager.GetStrategyProfitRef(id))
                .Where(p => p != null);
            // Filled values of zero or more are summed as long. SumShortPosition sums values of
            // zero or less, so a zero counts on both sides but adds nothing. Only strategies in
            // the Executing state are counted, so a Preparing strategy adds nothing to these
            // totals.
            var pos = pf.Sum(sp => sp.SymbolProfitDetail
                .Select(symbolProfit => symbolProfit.Value.ProfitData.RealtimeFilled)
                .Where(val => val >= 0).Sum()
            );

            var amt = pf.Sum(p => p.StrategyStatementData.PositionAmount_Long);

            return new Tuple<int, long>(pos, amt);
        }

        Tuple<int, long> SumShortPosition(HashSet<string> strategyIDs)
        {
            if (strategyIDs == null || !strategyIDs.Any())
            {
                return new Tuple<int, long>(0, 0);
            }
            var pf = strategyIDs
                .Where(id => _strategyManager.GetStrategyState(id) == StrategyState.Executing)
                .Select(id => _profitManager.GetStrategyProfitRef(id))
                .Where(p => p != null);
            var pos = pf.Sum(sp => sp.SymbolProfitDetail
                .Select(symbolProfit => symbolProfit.Value.ProfitData.RealtimeFilled)
                .Where(val => val <= 0).Sum()
            );

            var amt = pf.Sum(p => p.StrategyStatementData.PositionAmount_Short);

            // The short amount is negated so it carries the same sign as the short position count.
            // NetAmount is then long amount plus this value. For example, a long amount of 500 and
            // a short amount of 200 give a NetAmount of 300.
            return new Tuple<int, long>(pos, -1 * amt);
        }

        private int GetExecutingCount(HashSet<string> strategyIDs)
        {
            if (strategyIDs == null || !strategyIDs.Any())
            {
                return 0;
            }
            return strategyIDs
                .Count(s =>
                    _strategyManager.GetStrategyState(s) == StrategyState.Executing ||
                    _strategyManager.GetStrategyState(s) == StrategyState.Preparing);
        }

        void UpdateRowData(IOverviewRowMutable row, string strategyID)
        {
            // Stopped, and any unmapped state, shows as Stop.
            var state = ProfitExecuteState.Stop;
            switch (_strategyManager.GetStrategyState(strategyID))
            {
                case StrategyState.Executing:
                    state = ProfitExecuteState.Executing;
                    break;
                case StrategyState.Error:
                    state = ProfitExecuteState.Error;
                    break;
                case StrategyState.Preparing:
                    state = ProfitExecuteState.Preparing;
                    break;
                case StrategyState.WaitingStop:
                    state = ProfitExecuteState.WaitStop;
                    break;
            }
            var sp = _strategyManager.ProfitManager.GetStrategyProfitRef(strategyID);
            // When there is no profit record, the row still gets zeroed position objects instead
            // of null.
            IPositionData pos = new LocalPositionData();
            IPositionData filled = new LocalPositionData();
            bool isLong = false;
            bool isShort = false;
            bool isTrade = false;
            if (sp != null)
            {
                pos = CreatePosition(sp, i => i.Position);
                filled = CreatePosition(sp, i => i.RealtimeFilled);
                isLong = sp.StrategyStatementData.PositionCount_Long > 0;
                isShort = sp.StrategyStatementData.PositionCount_Short > 0;
                isTrade = isLong || isShort;
            }

            row.Name = _strategyManager.GetStrategyName(strategyID);
            row.Account = GetTradeAccountName(strategyID);
            row.SchedulerData = SchedulerData.Create(strategyID);
            row.ExecuteState = state;
            row.TotalProfit = ToInt(_strategyManager.ProfitManager.GetStrategyDayProfit(strategyID));
            row.TotalPosition = pos;
            row.FilledPosition = filled;
            row.ExecuteTime = _strategyManager.GetStrategyLastExecuteTime(strategyID);
            // The snapshot never carries a stop time. Only later Error and WaitingStop events set
            // one.
            row.StopTime = DateTime.MinValue;
            row.SchedulerStartTime = GetScheduleStartTime(strategyID);
            row.IsLong = isLong;
            row.IsShort = isShort;
            row.IsTraded = isTrade;
        }
        private IPositionData CreatePosition(
            BrideMex.Common.XSTradeProfit.StrategyProfit strategyProfit,
            Func<SymbolProfitData, int> propertyGetter)
        {
            var symbolPosition_Filled = strategyProfit.SymbolProfitDetail
                .Select(sp =>
                {
                    // Each symbol is split by the sign of the selected value: positive values add
                    // to Long, zero and negative values add to Short. Short is therefore zero or
                    // negative. For example, values 3, -2 and 0 give Long 3 and Short -2.
                    var symbolProfit = sp.Value.ProfitData;
                    int val = propertyGetter(symbolProfit);
                    return (val > 0, val);
                }).ToArray();
            var longPosition = symbolPosition_Filled
                .Where(i => i.Item1)
                .Select(i => i.Item2)
                .Sum();
            var shortPosition = symbolPosition_Filled
                .Where(i => !i.Item1)
                .Select(i => i.Item2)
                .Sum();

            return new LocalPositionData()
            {
                Short = shortPosition,
                Long = longPosition
            };
        }

        class LocalPositionData : IPositionData
        {
            public int Long { get; set; }
            public int Short { get; set; }
        }

        FilteredStrategies _currentStrategies;
    }
}
