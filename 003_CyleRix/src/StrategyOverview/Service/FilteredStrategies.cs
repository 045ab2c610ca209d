/*
 * Tracks which strategy IDs belong to a chosen set of accounts and raises add or remove events
 * when that membership changes. The set starts as the union of strategies with an enabled schedule
 * and strategies that have executed, kept only if they pass the account check. Handlers on the
 * strategy manager and the schedule manager then add or remove single IDs as accounts, states,
 * schedules or the strategy list change. Adding, removing and reading all lock the set, and
 * Dispose detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using JalriLia;

namespace CyleRix.StrategyOverview.Service
{
    internal class FilteredStrategies : IDisposable
    {
        public delegate void OverviewAddEvent(string addedID);

        public delegate void OverviewRemoveEvent(string removedID);

        public event OverviewRemoveEvent RemoveRowEvent;

        public event OverviewAddEvent AddRowEvent;

        private JalriLia.JalriLia _strategyMgr = JalriLia.JalriLia.Instance;
        private XSTradeScheduleManager _scheduleMgr = XSTradeScheduleManager.ScheduleManager;

        /// <summary>
        /// Stays empty when no account passes the constructor's filter, because initialisation is
        /// skipped in that case.
        /// </summary>
        private HashSet<string> _strategies = new HashSet<string>();
        private HashSet<string> _accounts = new HashSet<string>();
        
        /// <summary>
        /// The argument must not be null. Null and empty names are dropped, and if none remain the
        /// constructor returns before subscribing, so no events are ever raised.
        /// </summary>
        public FilteredStrategies(HashSet<string> accountsFiltered)
        {
            this._accounts = accountsFiltered.Where(acc => !string.IsNullOrEmpty(acc)).ToHashSet();
            if (this._accounts == null || this._accounts.Count == 0)
            {
                return;
            }
            this._strategies = this.InitStrategies();

            this._strategyMgr.StrategyPropertyChange += new StrategyPropertyChangeEvent(this.StrategyManager_StrategyPropertyChange);
            this._strategyMgr.StrategyStateChange += new StrategyStateChangeEvent(this.StrategyManager_StrategyStateChange);
            this._strategyMgr.StrategyListChange += new StrategyListChangeEvent(this.StrategyManager_StrategyListChange);
            this._scheduleMgr.ScheduleSettingChange += new ScheduleSettingChangeEvent(this._scheduleManager_ScheduleSettingChange);
        }

        /// <summary>
        /// Example: scheduled {A, B} and executed {B, C} merge into {A, B, C}, and then only the
        /// IDs whose account check passes are kept.
        /// </summary>
        private HashSet<string> InitStrategies()
        {
            var scheduleIDs = this._scheduleMgr.GetEnableScheduleStrategySetting().Select(s => s.StrategyID).ToList();

            var executedIDs = this._strategyMgr.GetStrategyIDList().Where(id => !this.NeverExecuted(id)).ToList();

            HashSet<string> strategies = new HashSet<string>();

            scheduleIDs?.ForEach(id => strategies.Add(id));

            executedIDs?.ForEach(id => strategies.Add(id));

            return strategies.Where(id => this.CheckStrategyAccount(id)).ToHashSet();
        }

        /// <summary>
        /// Only account changes are handled. A strategy that has neither executed nor has an
        /// enabled schedule is ignored, so it never joins the set this way. Unlike the other
        /// handlers, a failed account check here removes the ID.
        /// </summary>
        private void StrategyManager_StrategyPropertyChange(String id, StrategyChangeEnum e)
        {
            if (e == StrategyChangeEnum.swStrategyAccount)
            {
                if (this.NeverExecuted(id) && !this.IsScheduled(id))
                {
                    return;
                }

                string account = this._strategyMgr.GetStrategyTradeAccountID(id);

                if (this._strategyMgr.IsStrategyEnableRealDeal(id) && BrideMexMgr.Instance.XQTradeHelperWrapper.IsTradeAccountsLogin(account))
                {
                    if (this._accounts.Contains(account))
                    {
                        this.AddStrategy(id);
                    }
                    else
                    {
                        this.RemoveStrategy(id);
                    }
                }
                else
                {
                    // A strategy without live trading, or whose account is not logged in, is grouped
                    // under the TradeDisableID entry rather than under its own account.
                    if (this._accounts.Contains(StrategyOverviewEventSource.TradeDisableID))
                    {
                        this.AddStrategy(id);
                    }
                    else
                    {
                        this.RemoveStrategy(id);
                    }
                }
            }
        }

        /// <summary>
        /// Only removals from the list are handled. New strategies join through a state change or a
        /// schedule change instead.
        /// </summary>
        private void StrategyManager_StrategyListChange(List<string> idList, StrategyListChangeEventArgs e)
        {
            if (e.ChangeType == StrategyListChangeEnum.Remove)
            {
                this.RemoveStrategy(idList);
            }
        }

        /// <summary>
        /// Reaching Normal can add a matching strategy, but no state ever removes one here.
        /// </summary>
        private void StrategyManager_StrategyStateChange(String id, StrategyState state)
        {
            if (state == StrategyState.Normal)
            {
                if (!this.CheckStrategyAccount(id))
                {
                    return;
                }
                this.AddStrategy(id);
            }
        }

        /// <summary>
        /// Only execute-setting changes matter. When a schedule is disabled, a strategy that has
        /// already executed stays listed, matching the executed half of the initial union.
        /// </summary>
        void _scheduleManager_ScheduleSettingChange(ScheduleChangeEventArgs args)
        {
            if (args.fieldChanged != ScheduleFieldChanged.ExecuteSetting)
            {
                return;
            }
            if (!this.CheckStrategyAccount(args.ID))
            {
                return;
            }

            if (args.Enable)
            {
                this.AddStrategy(args.ID);
            }
            else
            {
                if (this.NeverExecuted(args.ID))
                {
                    this.RemoveStrategy(args.ID);
                }
            }
        }

        private void RemoveStrategy(List<string> idList)
        {
            idList.ForEach(id =>
            {
                this.RemoveStrategy(id);
            });
        }

        /// <summary>
        /// The presence check makes removal idempotent, so RemoveRowEvent fires once per real
        /// change. It is raised after the lock is released, so subscribers don't run while holding
        /// it.
        /// </summary>
        private void RemoveStrategy(string id)
        {
            lock (this._strategies)
            {
                if (!this._strategies.Contains(id))
                {
                    return;
                }
                this._strategies.Remove(id);
            }

            this.RemoveRowEvent?.Invoke(id);
        }

        /// <summary>
        /// As with removal, a duplicate add raises no event, and AddRowEvent is raised outside the
        /// lock.
        /// </summary>
        private void AddStrategy(string id)
        {
            lock (this._strategies)
            {
                if (this._strategies.Contains(id))
                {
                    return;
                }
                this._strategies.Add(id);
            }

            this.AddRowEvent?.Invoke(id);
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can iterate it while handlers keep
        /// changing the set.
        /// </summary>
        public List<string> GetStrategies()
        {
            lock (this._strategies)
            {
                return this._strategies.ToList();
            }
        }

        private bool NeverExecuted(string strategyID)
        {
            return !this._strategyMgr.IsStrategyExecuted(strategyID);
        }

        /// <summary>
        /// A strategy with no schedule setting counts as not scheduled.
        /// </summary>
        private bool IsScheduled(string strategyID)
        {
            StrategyScheduleSetting setting;
            if (!this._scheduleMgr.CheckStrategySettingExist(strategyID, out setting))
            {
                return false;
            }
            return setting.Enable;
        }

        /// <summary>
        /// Example: account X has real dealing enabled and is logged in, with accounts {X}, which
        /// gives true. If X is logged out, the result is true only if TradeDisableID is among the
        /// accounts.
        /// </summary>
        private bool CheckStrategyAccount(string strategyID)
        {
            if (this._accounts == null || this._accounts.Count == 0)
            {
                return false;
            }

            string account = this._strategyMgr.GetStrategyTradeAccountID(strategyID);

            bool enableRealDeal = this._strategyMgr.IsStrategyEnableRealDeal(strategyID);
            bool loggedIn = BrideMexMgr.Instance.XQTradeHelperWrapper.IsTradeAccountsLogin(account);

            if (enableRealDeal && loggedIn)
            {
                return this._accounts.Contains(account);
            }
            else
            {
                return this._accounts.Contains(StrategyOverviewEventSource.TradeDisableID);
            }
        }

        /// <summary>
        /// Each handler must be detached, or the managers keep this object alive and keep calling
        /// it. Removing a handler that was never added has no effect, so this also works when the
        /// constructor returned early.
        /// </summary>
        public void Dispose()
        {
            this._strategyMgr.StrategyPropertyChange -= StrategyManager_StrategyPropertyChange;
            this._strategyMgr.StrategyStateChange -= StrategyManager_StrategyStateChange;
            this._strategyMgr.StrategyListChange -= StrategyManager_StrategyListChange;
            this._scheduleMgr.ScheduleSettingChange -= _scheduleManager_ScheduleSettingChange;
        }
    }
}
