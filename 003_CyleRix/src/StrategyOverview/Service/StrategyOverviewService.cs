/*
 * Serves the strategy overview view. Its queries are passed to StrategyOverviewEventSource
 * observables, while empty input gets an immediate fixed result and an empty ID gets a logged
 * error and a silent sequence. Its commands act on the JalriLia engine: stopping after a
 * confirmation dialog, executing with an optional custom-position check, editing schedules in a
 * modal window, and opening or editing strategy tabs. Running-status events are handled on the
 * dispatcher of the owner object given to the constructor. The handler refreshes the executing
 * state of the "ExecutingOverview" tab in whichever window hosts it. SchedulerData is a read-only
 * snapshot of a strategy's schedule.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Utilities.Logger;
using BrideMex;
using CyleRix.Interface;
using CyleRix.StrategyOverview.Common;
using CyleRix.Components.DragTabWindow;
using CyleRix.Extensions;
using CyleRix.Utility;
using CyleRix.Components.MessageBox;
using CyleRix.Properties;
using CyleRix.Components.XSWindow;
using CyleRix.UserControls;
using BrideMex.Common;
using BrideMex.Interface;

namespace CyleRix.StrategyOverview.Service
{
    class StrategyOverviewService : IStrategyOverviewViewService
    {
        private StrategyOverviewEventSource _adaptor;
        /// <summary>
        /// Supplies the dispatcher used for UI updates in OnExecuteStateChange; if it is null,
        /// those events are ignored.
        /// </summary>
        private DispatcherObject _dispatcherOwner;
        public StrategyOverviewService(DispatcherObject dispatcherOwner)
        {
            _adaptor = new StrategyOverviewEventSource();
            _dispatcherOwner = dispatcherOwner;
            JalriLia.ClassifyTreeManager.TreeViewManager.RunningStatusChange += OnExecuteStateChange;
        }

        public IObservable<IList<OverviewAccount>> GetAccountList()
        {
           return _adaptor.AccountList();
        }

        public IObservable<Action<IOverviewDashBoardMutable>> GetDashBoardDetail(HashSet<string> strategyIDs)
        {
            // all 0 or clear
            if (strategyIDs.Count == 0)
            {
                // An empty selection emits one action that zeroes every dashboard figure, clearing
                // the board without querying the event source.
                return Observable.Return((Action<IOverviewDashBoardMutable>)((IOverviewDashBoardMutable dash) =>
                {
                    dash.ExecutingCount = 0;
                    dash.Profit = 0;
                    dash.LongPosition = 0;
                    dash.LongAmount = 0;
                    dash.ShortPosition = 0;
                    dash.ShortAmount = 0;
                    dash.NetPosition = 0;
                    dash.NetAmount = 0;
                }));
            }

            return _adaptor.DashBoardDetail(strategyIDs);
        }

        public IObservable<IList<string>> GetRowsAdded(HashSet<string> accounts)
        {
            if (accounts.Count == 0)
            {
                // No accounts means a single empty list instead of an event-source query.
                return Observable.Return( new string[] { } );
            }

            return _adaptor.RowsAdded(accounts);
        }


        public IObservable<Action<IOverviewRowMutable>> GetRowDetail(string strategyID)
        {
            if (string.IsNullOrEmpty(strategyID))
            {
                Logger.LogUI.Error("StrategyOverview", $"GetRowDetail with empty strategyID");
                // Observable.Never neither emits nor completes, so a subscriber with an empty ID
                // simply never receives a row update.
                return Observable.Never<Action<IOverviewRowMutable>>();
            }
            return _adaptor.RowDetail(strategyID);
        }

        public IObservable<bool> GetRowRemoved(string strategyID)
        {
            if (string.IsNullOrEmpty(strategyID))
            {
                Logger.LogUI.Error("StrategyOverview", $"GetRowRemoved with empty strategyID");
                return Observable.Never<bool>();
            }
            return _adaptor.RowRemoved(strategyID);
        }

        public IObservable<bool> GetRunningState()
        {
            return _adaptor.RunningState();
        }


        public bool StopRows(IList<string> strategyIDs)
        {
            // Nothing to stop counts as success, and no dialog is shown.
            if (strategyIDs.Count == 0)
                return true;

            var msgrst = XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert,
                                  Resources.Stop,
                                  Resources.ConfirmStop,
                                  Resources.DeleteOrder,
                                  true,
                                  BrideMexMainWindow.Instance,
                                  XSMessageBoxButtonType.ConfirmCancel,
                                  true);
            // Any answer other than Confirm aborts the stop for all IDs and returns false.
            if (msgrst.ButtonState != XSMessageBoxButtonType.Confirm)
                return false;
            // The dialog's checkbox decides whether Stop also cancels orders; an unset checkbox
            // counts as false.
            bool orderCancelIsChecked = msgrst.IsChecked ?? false;

            foreach (var str in strategyIDs)
            {
                // Empty IDs are skipped and do not fail the batch.
                if (string.IsNullOrEmpty(str))
                    continue;

                JalriLia.JalriLia.Instance.Stop(str, StopBy.StrategyOverview, orderCancelIsChecked);
            }

            return true;
        }

        public bool ExecuteRows(IList<string> strategyIDs)
        {
            if (strategyIDs.Count == 0)
                return true;

            List<string> CheckCustomList = new List<string>(); // 檢查是否擬開倉
            List<string> TriggerOpenOrCheckFunctionList = new List<string>(); // 所有須觸發開倉或檢查功能之策略 GUID
            foreach (var str in strategyIDs)
            {
                // IDs with no strategy are dropped and go on neither list.
                XSTradeStrategy strategylast = JalriLia.JalriLia.Instance.GetClonedStrategy(str);
                if (strategylast == null)
                    continue;
                // A strategy set not to load positions is treated as having no initial position,
                // so it skips the custom-position check below.
                if (strategylast.TradeParameter.PositionSource == InitPositionSource.NotLoadPosition)
                    strategylast.TradeParameter.EnableInitPosition = false;

                string accountId = strategylast.TradeParameter.Account.AccountID;
                // A strategy goes to the check only if all of these hold: real dealing, initial
                // position enabled, account logged in, and state Ready or Uncertain. For example,
                // a Ready strategy on a logged-out real account is executed directly.
                if (strategylast.TradeParameter.Account.EnableRealDeal)
                {
                    if (strategylast.TradeParameter.EnableInitPosition &&
                        JalriLia.JalriLia.Instance.XQTradeHelperWrapper.IsTradeAccountsLogin(accountId))
                    {
                        if (JalriLia.JalriLia.Instance.GetStrategyState(str) == StrategyState.Ready ||
                            JalriLia.JalriLia.Instance.GetStrategyState(str) == StrategyState.Uncertain)
                        {
                            CheckCustomList.Add(str);
                            continue;
                        }
                    }
                }

                // This queues strategies for direct execution. The custom-position check's
                // callback appends its accepted GUIDs to this same list, and the final loop
                // executes whatever the list holds after the check returns.
                TriggerOpenOrCheckFunctionList.Add(str);
            }

            // check log position after open, close position
            if (CheckCustomList.Count > 0)
                CustomPositionUtility.NotifyCheckCustomPosition(CheckCustomList, guid => TriggerOpenOrCheckFunctionList.Add(guid), BrideMexMainWindow.Instance, ExecuteBy.StrategyOverview);

            // trigger execute later
            foreach (var str in TriggerOpenOrCheckFunctionList)
                JalriLia.JalriLia.Instance.Execute(str, ExecuteBy.StrategyOverview);

            return true;
        }

        public bool TryModifyScheduler(string strategyID, out ISchedulerData data)
        {
            if (string.IsNullOrEmpty(strategyID))
            {
                Logger.LogUI.Error("StrategyOverview", $"TryModifyScheduler with empty strategyID");
                data = null;
                return false;
            }

            var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(strategyID);
            if (strategy == null)
            {
                Logger.LogUI.Error("StrategyOverview", $"strategyID not existed");
                data = null;
                return false;
            }

            // If a setting exists it is opened for editing. The title says edit only when that
            // setting is also enabled, so an existing but disabled schedule is shown under the add
            // title.
            bool ans = JalriLia.XSTradeScheduleManager.ScheduleManager.CheckStrategySettingExist(strategyID, out var settingtime);

            XSCustomerWindow window = new XSCustomerWindow()
            {
                Background = Brushes.White,
                Title = (ans && settingtime.Enable)
                        ? Resources.EditScheduleSetting
                        : Resources.AddScheduleSetting,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Child = ans
                        ? new ScheduleSetting(settingtime)
                        : new ScheduleSetting(strategyID),
                Owner = BrideMexMainWindow.Instance,
                SizeToContent = SizeToContent.WidthAndHeight
            };

            // Modal: the code below runs only after the window closes.
            window.ShowDialog();

            // Rebuilt from the schedule manager after the dialog, so data reflects whatever was
            // saved. The method returns true whether or not anything changed.
            data = SchedulerData.Create(strategyID);
            return true;
        }

        public void JumpToStrategy(string strategy)
        {
            if (string.IsNullOrEmpty(strategy))
            {
                Logger.LogUI.Error("StrategyOverview", $"JumpToStrategy with empty strategyID");
                return;
            }
            BrideMexMainWindow.Instance?.OpenTabItem(strategy);
        }

        public void EditStrategy(string strategyID)
        {
            if (string.IsNullOrEmpty(strategyID))
            {
                Logger.LogUI.Error("StrategyOverview", $"JumpToStrategy with empty strategyID");
                return;
            }

            // scan each window
            var strategyResult = DragWindowManager.Instance.AllWindows.GetStrategys(strategyID);
            if (strategyResult != null)
            {
                // In the main window, the strategy's tab is opened first, so the focused drag tab
                // is the one whose edit page opens.
                if (strategyResult.Item1.IsMainWindow)
                {
                    BrideMexMainWindow.Instance?.OpenTabItem(strategyID);
                    BrideMexMainWindow.Instance?.GetFocusDragTab().OpenEditPage();
                }
                else
                {
                    // A detached window is activated, and the edit page opens on its first tab
                    // item.
                    DragWindowManager.Instance.SetWindowActivate(strategyResult.Item1 as Window);
                    if (strategyResult.Item1 is TabWindow tabWindow)
                    {
                        if (tabWindow.TabItems[0] is CloseEnabledTabItem tabItem)
                        {
                            tabItem.OpenEditPage();
                        }
                    }
                }
            }
        }



        void OnExecuteStateChange(object sender, RunningStatusChangeEventArgs args)
        {
            if (_dispatcherOwner == null)
                return;
            if (args.Source == null)
                return;

            // The UI work is queued on the owner's dispatcher, so windows and tabs are touched on
            // their own thread. The handler returns before the update runs.
            _dispatcherOwner.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Any running strategy at all marks the overview as executing.
                bool executing = JalriLia.JalriLia.Instance.GetExecutingList(false).Count > 0;
                // Key under which the executing-overview tab is registered and looked up in the
                // windows.
                var strOverview = "ExecutingOverview";

                // scan each window
                var strategyResult = DragWindowManager.Instance.AllWindows.GetStrategys(strOverview);
                if (strategyResult != null)
                {
                    if (strategyResult.Item1.IsMainWindow) //main
                    {
                        var dragTab = BrideMexMainWindow.Instance.GetFocusDragTab();
                        var mainTabItem = dragTab.GetTabByStrategyId(strOverview);
                        // In the main window, the frame and close button are updated only while
                        // the overview tab is the selected tab of the focused drag tab.
                        if (mainTabItem == null || dragTab.SelectedItem != mainTabItem)
                            return;
                        mainTabItem.IsStrategyExecution = executing;
                        mainTabItem.ChangeMainFormFrame();
                        mainTabItem.ChangeCloseButtonColor();
                    }
                    else
                    {
                        if (strategyResult.Item1 is TabWindow tabWindow)
                        {
                            // Detached windows show the state through the border color: OnTime
                            // while something executes, Ready otherwise.
                            StrategyState state = executing ? StrategyState.OnTime : StrategyState.Ready;
                            tabWindow.SetBorderColor(strOverview, state);
                            if (tabWindow.TabItems[0] is CloseEnabledTabItem tabItem)
                            {
                                tabItem.IsStrategyExecution = executing;
                            }
                        }
                    }
                }
            }));
        }

        private bool CheckScriptExist(string strategyID)
        {
            // Returns false without a message if the strategy does not exist.
            var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(strategyID);
            if (strategy == null)
                return false;

            var scriptName = BrideMexMgr.Instance.XQScriptMgr.GetScriptName(
                                            strategy.ScriptSetting.Script.GroupID,
                                            strategy.ScriptSetting.Script.ScriptID);

            // No script name means no script is chosen; the user is warned and false is returned.
            if (string.IsNullOrEmpty(scriptName))
            {
                XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning,
                                        string.Empty,
                                        Resources.NotChooseScriptYet,
                                        this,
                                        XSMessageBoxButtonType.Confirm);
                return false;
            }

            // A script with uncompiled changes also blocks with a warning; true is returned only
            // when the script exists and is compiled.
            if (BrideMexMgr.Instance.XQScriptMgr.IsScriptDirty(
                                            strategy.ScriptSetting.Script.GroupID,
                                            strategy.ScriptSetting.Script.ScriptID))
            {
                XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning,
                                        scriptName,
                                        Resources.NotCompiledYet,
                                        this,
                                        XSMessageBoxButtonType.Confirm);
                return false;
            }

            return true;
        }
    }

    class SchedulerData : ISchedulerData
    {
        /// <summary>
        /// Values are fixed at creation; the object does not follow later schedule changes.
        /// </summary>
        private bool _isScheduled = false;
        private string _dateTimeString = "";

        private SchedulerData(bool isSchedule, string time)
        {
            _isScheduled = isSchedule;
            _dateTimeString = time;
        }

        static public SchedulerData Create(string strategyID)
        {
            JalriLia.StrategyScheduleSetting setting = null;
            // A missing or null setting yields "not scheduled" with an empty time string.
            if (!JalriLia.XSTradeScheduleManager.ScheduleManager.CheckStrategySettingExist(strategyID, out setting) 
                || setting == null)
            {
                return new SchedulerData(false, "");
            }

            // IsScheduled follows the setting's Enable flag, and the string joins the start and
            // end times; for example, values A and B give "A - B".
            return new SchedulerData(setting.Enable, setting.StartTime + " - " + setting.EndTime);

        }
        public string DateTimeString => _dateTimeString;
        public bool IsScheduled => _isScheduled;
    }

}
