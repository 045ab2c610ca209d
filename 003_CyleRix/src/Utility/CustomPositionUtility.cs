/*
 * Shows modal dialogs for reviewing and adjusting a trading strategy's starting positions: before
 * it runs, while it runs, when symbols are added to it, and when its position settings are edited.
 * Each entry point wraps a cloned strategy in a service object and builds a view model. The view
 * model's confirm callback runs a position security check through the strategy manager singleton.
 * If that check reports an error, the user gets a yes/no prompt, and accepted rows are then
 * written back to the strategy or sent to the manager. For several strategies, OpenDialog chains
 * one edit frame per strategy on a single shared view: each frame's finish signal swaps in the
 * next model, and the last one closes the window. A logout notification closes an open dialog, and
 * the subscriptions are disposed once the modal call returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using BrideMex.Common;
using BrideMex.Common.Script;
using BrideMex.Common.Enums;
using BrideMex.Common.Trade;
using BrideMex.Utilities.Performance;

using JalriLia;

using CyleRix.Components.MessageBox;
using CyleRix.Components.XSWindow;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.ExternalService;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Utility;
using CyleRix.StrategySettingWizard.View.Component;
using CyleRix.StrategySettingWizard.ViewModel;
using CyleRix.StrategySettingWizard.Interface.TradeScriptService;

namespace CyleRix.Utility
{
    /// <summary>
    /// Holds no static fields, so every public method builds its own windows, services and view
    /// models per call, and nothing carries over between calls.
    /// </summary>
    public static class CustomPositionUtility
    {
        /// <summary>
        /// Returns error messages for a whole set of position arguments. An empty sequence means
        /// the check passed, and callers show only the first message to the user.
        /// </summary>
        public delegate IEnumerable<string> ErrorCatcher(CustomPositionArgs args);
        /// <summary>
        /// Row-level variant used by the while-executing dialogs, whose view models hand back the
        /// edited rows rather than a CustomPositionArgs object.
        /// </summary>
        public delegate IEnumerable<string> RowDataErrorCatcher(IEnumerable<ICustomPositionRowData> args);

        /// <summary>
        /// One page of the position dialog: the model bound to the shared view, a signal that fires
        /// when the page is confirmed or cancelled, and the account name shown in the window.
        /// </summary>
        class EditFrameInfo
        {
            public CustomPositionSettingViewModel Model { get; set; }
            /// <summary>
            /// In CreateViewModel this is a Subject that emits true once and is then disposed.
            /// OpenDialog subscribes to it to move to the next frame or close the window.
            /// </summary>
            public IObservable<bool> FinishSignal { get; set; }
            public string AccountName { get; set; }
        }

        /// <summary>
        /// Asks the strategy manager whether the positions stay within the strategy's security
        /// bounds. The detailed error list is discarded, and any failure collapses into one
        /// resource message, so callers get at most one string.
        /// </summary>
        private static IEnumerable<string> SecurityCheck(string strategyID, List<TradePosition> positions)
        {
            JalriLia.JalriLia strategyManager = JalriLia.JalriLia.Instance;

            // The out argument in the call below replaces this list.
            List<SecurityCheckError> errors = new List<SecurityCheckError>();
            if (strategyManager.PositionSecurityCheck(strategyID, positions, out errors))
            {
                return Enumerable.Empty<string>();
            }
            else
            {
                return new string[] { CyleRix.Properties.Resources.PositionOutOfSecurityBound };
            }
        }

        /// <summary>
        /// Returns true when the sequence is empty. Take(1) means a lazy sequence is enumerated
        /// only up to its first element; the callers then read First() again to build their prompt.
        /// </summary>
        private static bool TestError(IEnumerable<string> errors)
        {
            IEnumerable<string> errList = errors.Take(1);
            if (errList.Any())
            {
                string err = errList.First();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows one modal window whose view is reused for every frame in input, stepping through
        /// them in order, and blocks until the window closes. Input must hold at least one frame,
        /// because First() and Last() throw on an empty sequence.
        /// </summary>
        private static void OpenDialog(List<string> strategyIDs, IEnumerable<EditFrameInfo> input, Control view, ILogout logOutService, IBasicSettingService basicSettingService, Window owner, bool isSetting = false, InitPositionSource initPositionSource = InitPositionSource.LastExec)
        {
            // Materialised once. NotifyCheckCustomPosition passes a lazy Select over
            // ConvertFromStrategy, and enumerating it again would clone strategies and build fresh
            // view models, so the signals subscribed below would belong to objects other than the
            // one being shown.
            EditFrameInfo[] infos = input.ToArray();
            int stratCount = strategyIDs.Count;

            // Fixed-size, centred window. IsSetting tells it whether it is used for editing
            // settings or for the pre-run notification.
            XSCustomPositionWindow window = new XSCustomPositionWindow(basicSettingService)
            {
                ResizeMode = ResizeMode.NoResize,
                Height = 680,
                Width = 816,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                IsSetting = isSetting,
                Owner = owner,
            };
            // The same view instance serves every frame; only its DataContext changes between
            // frames.
            window.Child = view;

            // Counter for the progress title, incremented each time a multi-frame title is set.
            // With three frames the titles read (1/3), (2/3) and (3/3), because ChangeTo runs once
            // for the first frame and once per transition.
            int notifyIndex = 1;
            // Switches the shared view to a frame's model and account. In setting mode the title
            // is set once below instead of here.
            Action<EditFrameInfo> ChangeTo = (info) =>
            {
                if (isSetting == false)
                {
                    if (infos.Count() == 1)
                    {
                        window.Title = Properties.Resources.SettingPositionsProgress;
                    }
                    else
                    {
                        window.Title = string.Format("{0}({1}/{2})", Properties.Resources.SettingPositionsProgress, notifyIndex++, infos.Count());
                    }
                }

                view.DataContext = info.Model;
                window.AccountName = info.AccountName;
            };

            // Setting mode shows where the initial positions come from in the title. A source
            // other than the three listed leaves sourceText empty, so the title ends in empty
            // parentheses.
            if (isSetting)
            {
                string sourceText = "";
                if (initPositionSource == InitPositionSource.AsInventory)
                    sourceText = Properties.Resources.CustomPositionSource_AsInventory;
                else if (initPositionSource == InitPositionSource.LastExec)
                    sourceText = Properties.Resources.CustomPositionSource_LastExec;
                else if (initPositionSource == InitPositionSource.Default)
                    sourceText = Properties.Resources.CustomPositionSource_Default;

                window.Title = Properties.Resources.StrategyPosition + "(" + sourceText + ")";
                // Setting mode takes the account from the first frame; SetCustomPosition always
                // passes exactly one.
                window.AccountName = infos.First().AccountName;
            }

            // Collects the frame-transition subscriptions so they are released after ShowDialog
            // returns.
            CompositeDisposable windowDisposer = new CompositeDisposable();

            // Each frame is paired with its successor: frames A, B, C give (A,B) and (B,C). When A
            // finishes B is shown, and when B finishes C is shown. A single frame produces no
            // pairs.
            foreach (var tup in PreviousWithCurrent(infos).ToArray())
            {
                var prev = tup.Item1;
                var curr = tup.Item2;
                prev.FinishSignal.Subscribe((_) =>
                {
                    ChangeTo(curr);
                }).DisposeBy(windowDisposer);
            }

            // The last frame finishing closes the window, which ends ShowDialog. The signal is
            // raised from inside the view model's confirm or cancel callback, so the close happens
            // during that callback.
            infos.Last().FinishSignal.Subscribe((_) =>
            {
                window.Close();
            }).DisposeBy(windowDisposer);

            // Shows the first frame before the window opens; this also uses up index 1 of the
            // progress counter.
            ChangeTo(infos.First());

            // A logout closes the dialog whichever frame is current; this subscription is disposed
            // separately after the dialog returns.
            var logoutDispos = logOutService.LogoutNotification.Subscribe((_) =>
            {
                window.Close();
            });

            // Blocks here until the last frame finishes, a logout occurs, or the user closes the
            // window.
            window.ShowDialog();

            logoutDispos.Dispose();
            windowDisposer.Dispose();
        }

        /// <summary>
        /// Builds one frame around a CustomPositionSettingViewModel. On confirm, it runs
        /// errorCatcher on the arguments, asks yes/no about the first error if there is one, and on
        /// acceptance calls onFinish and then raises the finish signal. If the user declines, the
        /// frame stays open for further edits. On cancel, it raises the finish signal without
        /// calling onFinish.
        /// </summary>
        private static EditFrameInfo CreateViewModel(XSTradeStrategy strategy,
                                                          string accountName,
                                                          string accountID,
                                                          TradingType tradingType,
                                                          IObservable<CustomPositionArgs> argsGetter,
                                                          ICustomPositionService serv,
                                                          ICustomPositionSettingService settingService,
                                                          Action<CustomPositionArgs> onFinish,
                                                          IMessageService messageService = null,
                                                          ErrorCatcher errorCatcher = null)
        {
            // The default catcher reports no errors. When none is passed, as in SetCustomPosition,
            // the yes/no prompt is never reached, and the null default for messageService is never
            // used.
            errorCatcher = errorCatcher ?? ((CustomPositionArgs _) => Enumerable.Empty<string>());

            // Emits a single true and is disposed right after, so each frame signals once.
            Subject<bool> finishSequence = new Subject<bool>();
            // Export service bound to the main window and to this strategy, handed to the setting
            // view model.
            WizardServiceFromXQ exportService = new WizardServiceFromXQ(Observable.Return(BrideMexMainWindow.Instance), Observable.Return(strategy), _ => null);
            CustomPositionSettingViewModel settingVm = new CustomPositionSettingViewModel(serv,
                                                                                          settingService,
                                                                                          exportService,
                                                                                          strategy,
                                                                                          accountName,
                                                                                          accountID,
                                                                                          tradingType,
                                                                                          argsGetter,
                                                                                          (r) =>
                                                                                          {
                                                                                              var errors = errorCatcher(r);
                                                                                              bool isNoError;
                                                                                              if (TestError(errors))
                                                                                              {
                                                                                                  isNoError = true;
                                                                                              }
                                                                                              else
                                                                                              {
                                                                                                  // Prompt text: the first error line, then the
                                                                                                  // question asking whether to continue.
                                                                                                  StringBuilder sb = new StringBuilder();
                                                                                                  sb.AppendLine(errors.First());
                                                                                                  sb.AppendLine(Properties.Resources.ContinueExecutingOrNot);
                                                                                                  string fullMessage = sb.ToString();
                                                                                                  isNoError = messageService.YesNo(fullMessage);
                                                                                              }
                                                                                              if (isNoError)
                                                                                              {
                                                                                                  // onFinish runs before the signal, so the strategy
                                                                                                  // is saved or the result captured before OpenDialog
                                                                                                  // moves on or closes the window.
                                                                                                  onFinish(r);
                                                                                                  finishSequence.OnNext(true);
                                                                                                  finishSequence.Dispose();
                                                                                              }

                                                                                          }, () =>
                                                                                          {
                                                                                              // Cancel path: the frame counts as finished without
                                                                                              // onFinish, so a cancelled strategy is skipped and
                                                                                              // the dialog still advances.
                                                                                              finishSequence.OnNext(true);
                                                                                              finishSequence.Dispose();
                                                                                          });

            return new EditFrameInfo()
            {
                AccountName = accountName,
                FinishSignal = finishSequence,
                Model = settingVm,
            };

        }

        /// <summary>
        /// Builds the pre-run frame for one strategy ID. It clones the strategy, loads its
        /// positions and account into a preview view model, and wires a security check. It also
        /// sets up an onFinish that writes the user's choices into the clone's trade parameters,
        /// saves the clone through ModifyStrategy, and then runs the strategy through toExecute,
        /// depending on the schedule.
        /// </summary>
        private static EditFrameInfo ConvertFromStrategy(string strategyID, Action<string> toExecute, ExecuteBy execBy)
        {
            // Converts a row to a position. A null position becomes 0 and a null price becomes 0.0
            // and then decimal, so a row with Position null and Price 12.5 yields Position 0 and
            // Price 12.5m.
            Func<ICustomPositionRowData, TradePosition> ToPosition = (p) => new TradePosition
            {
                Symbol = p.SymbolID,
                Position = p.Position ?? 0,
                Price = (decimal)(p.Price ?? 0.0),
                Entry = p.CreatePositionTime,
                FromLastExecution = p.FromLastExecution,
            };

            Func<TradePosition, ICustomPositionRowData> ToData = t => WizardServiceFromXQ.Translate(t);

            CompositeDisposable frameDisposer = new CompositeDisposable();

            var strategyManager = JalriLia.JalriLia.Instance;

            // Edits go to a clone; they reach the manager only through ModifyStrategy in onFinish.
            XSTradeStrategy strategy = strategyManager.GetClonedStrategy(strategyID);
            // The single service object acts below as the basic-setting, position, export and
            // message service.
            WizardServiceFromXQ serv = new WizardServiceFromXQ(null, Observable.Return(strategy), _ => null);

            //外部服務
            IBasicSettingService basicSettingService = serv;
            ICustomPositionService positionService = serv;

            XSTradeSetting tradeParameter = strategy.TradeParameter;
            string accountID = tradeParameter.Account.AccountID;
            bool isSIM = tradeParameter.Account.TradeType == TradingType.Simulation;
            string accountName = basicSettingService.GetAccountName(strategy.TradeParameter.Account.AccountID);

            // The preview view model turns the strategy's stored positions into CustomPositionArgs
            // for the chosen account and trading type.
            CustomPositionPreviewViewModel vm = new CustomPositionPreviewViewModel(serv, basicSettingService, serv, true);
            vm.Import(strategy);
            vm.ChangeAccount(accountID, isSIM, accountName);

            // Read right after import. onFinish compares the user's rows with these
            // CustomPositions to decide whether the positions were modified.
            CustomPositionArgs args = vm.ModifiedArgs;
            args.IsEnabled = tradeParameter.EnableInitPosition;

            // Waits until the preview view model reports that loading has finished, then emits its
            // current ModifiedArgs once. Take(1) keeps later loading changes from feeding the
            // setting view model again.
            var argsGetter = vm.IsLoadingChanged.Where((loading) => !loading).Select((_) => vm.ModifiedArgs).Take(1);

            // Captured when the frame is built, so onFinish can tell whether the dialog was left
            // open for a day or more.
            DateTime startTime = DateTime.Now;
            //限制進場區域檢查
            ErrorCatcher catcher = (checkingArgs) =>
            {
                List<string> errors = new List<string>();

                // Any source other than LastExec or AsInventory leaves this empty, and the
                // security check then runs on no positions.
                IList<ICustomPositionRowData> rowData = new ICustomPositionRowData[0];
                switch (checkingArgs.Source)
                {
                    case CustomPositionSource.LastExec:
                        {
                            rowData = checkingArgs.CustomPositions;
                            break;
                        }
                    case CustomPositionSource.AsInventory:
                        {
                            rowData = checkingArgs.PositionsAsInventory;
                            break;
                        }
                }
                var positions = rowData.Select(ToPosition);

                //策略內部持倉處理
                IEnumerable<string> errs = SecurityCheck(strategyID, positions.ToList());
                errors.AddRange(errs);

                return errors;
            };

            Action<CustomPositionArgs> onFinish = (arg) =>
            {
                // Maps the view's enums back to the strategy setting values before anything else
                // is stored.
                tradeParameter.PositionSource = WizardStrategyBuilder.CustomPositionSource.ConvertBack(arg.Source);
                tradeParameter.EnableUpdatePosition = WizardStrategyBuilder.CustomPositionOption.ConvertBack(arg.Option);
                tradeParameter.EnableInitPosition = arg.IsEnabled;

                if (arg.Source == CustomPositionSource.LastExec)
                {
                    // lastList holds the values loaded when the frame was built, and `selected`
                    // holds the user's rows. InitPosition is replaced with those rows after the
                    // comparison.

                    var selected = arg.CustomPositions;
                    // Starts from the stored flag. The comparison below only ever sets it to true,
                    // so a strategy already marked modified stays marked.
                    var modified = tradeParameter.IsPositionModified;

                    // Both dictionaries are keyed by symbol. A duplicate symbol in either list
                    // makes ToDictionary throw ArgumentException.
                    var lastList = args.CustomPositions.Select(ToPosition).ToDictionary(p => p.Symbol, p => p);
                    var currList = selected.ToDictionary(p => p.SymbolID, p => p);

                    foreach (var kvp in currList)
                    {
                        var key = kvp.Key;
                        var row = kvp.Value;
                        if (!lastList.ContainsKey(key))
                        {
                            // added
                            modified = true;
                            continue;
                        }
                        // Position and Price on the row are nullable, so a null on the row side
                        // never equals the converted value and marks the row modified.
                        var other = lastList[key];
                        // modified if not identical
                        if (!(row.CreatePositionTime == other.Entry
                              && row.Position == other.Position
                              && row.Price == (double)other.Price))
                        {
                            // A changed row is no longer treated as taken from the last execution.
                            row.FromLastExecution = false;
                            modified = true;
                        }

                        // Fills a missing entry time with midnight of the strategy's last
                        // execution date, or of today if it never ran. A last execution at 14:30
                        // on some day gives that day's 00:00:00.000 in the yyyy/MM/dd HH:mm:ss.fff
                        // format.
                        if (string.IsNullOrEmpty(row.CreatePositionTime))
                        {
                            DateTime aftTodayBefTomorrow = strategy.LastExecuteTime;
                            DateTime todayOrMinToday = (aftTodayBefTomorrow == DateTime.MinValue ? DateTime.Today : aftTodayBefTomorrow.Date);
                            row.CreatePositionTime = todayOrMinToday.ToString("yyyy/MM/dd HH:mm:ss.fff");
                            modified = true;
                        }
                    }

                    // A symbol present before but absent now counts as a removal; one is enough,
                    // hence the break.
                    foreach (var symbolID in lastList.Keys)
                    {
                        if (!currList.ContainsKey(symbolID))
                        {
                            // removed
                            modified = true;
                            break;
                        }
                    }

                    // Stored after the loop, so filled-in entry times and cleared
                    // FromLastExecution flags are saved with the rows.
                    tradeParameter.InitPosition = selected.Select(ToPosition).ToList();
                    strategy.TradeParameter.IsPositionModified = modified;

                    tradeParameter.IsAutoExecSymbolHasPosition = arg.IsAutoExecuteSymbolHasPosition;
                }
                else if (arg.Source == CustomPositionSource.AsInventory)
                {
                    // The inventory source stores only its two auto-execute flags and leaves
                    // InitPosition untouched.
                    tradeParameter.IsAutoExecuteWhilePositionChange = arg.IsAutoExecuteWhilePositionChange;
                    tradeParameter.IsAutoExecSymbolHasPosition_AccountHolding = arg.IsAutoExecuteSymbolHasPosition_AccountHolding;
                }

                // Writes the edited clone back to the strategy manager before any execution is
                // attempted.
                strategyManager.ModifyStrategy(strategy, true);

                DateTime endTime = DateTime.Now;

                // Only single-symbol common execution consults the schedule; every other mode runs
                // the strategy directly.
                if (ExecuteBy.CommonOneSymbol == execBy)
                {
                    StrategyScheduleSetting scheduleSetting;
                    // When no schedule setting exists for the strategy, this branch never calls
                    // toExecute.
                    if (XSTradeScheduleManager.ScheduleManager.CheckStrategySettingExist(strategyID, out scheduleSetting))
                    {
                        // If a day or more passed since the frame was built, the user must confirm
                        // in an alert dialog before execution, whatever the schedule period.
                        if (endTime >= startTime.AddDays(1))
                        {
                            if (XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, "確定執行", "已超過排程停止時間，是否確定執行？", XSMessageBoxButtonType.ConfirmCancel, XSMessageBoxButtonType.ConfirmCancel).ButtonState == XSMessageBoxButtonType.Confirm)
                            {
                                toExecute(strategyID);
                            }
                        }
                        else if (!XSTradeScheduleManager.ScheduleManager.IsTimeInSchedulePeriod(scheduleSetting, endTime.Hour * 60 + endTime.Minute))
                        {
                            // Within the same day, the time of day goes to the schedule check as
                            // minutes since midnight; 13:45 gives 13*60+45 = 825. Outside the
                            // period, the same confirmation is required.
                            if (XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, "確定執行", "已超過排程停止時間，是否確定執行？", XSMessageBoxButtonType.ConfirmCancel, XSMessageBoxButtonType.ConfirmCancel).ButtonState == XSMessageBoxButtonType.Confirm)
                            {
                                toExecute(strategyID);
                            }
                        }
                        else
                        {
                            // Inside the schedule period the strategy runs without a prompt.
                            toExecute(strategyID);
                        }
                    }
                }
                else
                {
                    toExecute(strategyID);
                }

                frameDisposer.Dispose();
            };

            //預設計算歷史期數
            Func<string> CaculateLocalHistory = () =>
            {
                // Builds the history hint shown in the dialog. Disabled history maps to None and
                // gives an empty string. Count formats Totalbar into the resource text, and Date
                // formats TotalbarDate with the resource's format string.
                XQScriptSetting setting = strategy.ScriptSetting;
                PreExecuteState state = setting.EnableHistory ? WizardStrategyBuilder.PreExecuteTime.ConvertBack(setting.TotalbarType) : PreExecuteState.None;
                int count = setting.Totalbar;
                DateTime untilOn = setting.TotalbarDate;
                switch (state)
                {
                    case PreExecuteState.Count:
                        return string.Format(Properties.Resources.PositionCalculateCount, count);
                    case PreExecuteState.Date:
                        return untilOn.ToString(Properties.Resources.PositionCalculateDate);
                }
                return string.Empty;
            };
            // Computed once when the frame is built, not refreshed while the dialog is open.
            vm.AsScriptMessage = CaculateLocalHistory();
            // serv is passed as the message service, so the yes/no prompt in CreateViewModel has a
            // target when the security check fails.
            return CreateViewModel(strategy, accountName, accountID, tradeParameter.Account.TradeType, argsGetter, positionService, vm.SettingService, onFinish, serv, catcher);
        }

        /// <summary>
        /// Pairs each element with the next one by zipping the sequence with itself shifted by one.
        /// n elements give n-1 pairs, and an empty or single-element input gives none. The source
        /// is enumerated twice, so OpenDialog passes an array.
        /// </summary>
        private static IEnumerable<Tuple<T, T>> PreviousWithCurrent<T>(IEnumerable<T> dataList)
        {
            //http://stackoverflow.com/questions/1349610/in-linq-is-there-a-way-to-select-the-next-and-previous-items-when-using-select
            return dataList.Zip(dataList.Skip(1), Tuple.Create);
        }

        /// <summary>
        /// Opens one dialog holding a frame for each strategy ID. Each strategy confirmed in it is
        /// saved and then passed to toExecute.
        /// </summary>
        public static void NotifyCheckCustomPosition(IEnumerable<string> strategyIDs, Action<string> toExecute, Window owner, ExecuteBy execBy = ExecuteBy.CommonTotalSymbol)
        {
            // Lazy: the frames and their cloned strategies are created only when OpenDialog
            // materialises this sequence.
            var dataList = strategyIDs.Select((i) => ConvertFromStrategy(i, toExecute, execBy));
            WizardServiceFromXQ serv = new WizardServiceFromXQ();
            CustomPositionNotifyView view = new CustomPositionNotifyView(execBy, strategyIDs.ToList());

            // In single-symbol mode the dialog opens without an owner window.
            Window ownerWindow = (execBy == ExecuteBy.CommonOneSymbol) ? null : owner;

            OpenDialog(strategyIDs.ToList(), dataList, view, serv, serv, ownerWindow, false, InitPositionSource.LastExec);

            // Released after the dialog has closed, because the view and OpenDialog use it as
            // logout and basic-setting service while open.
            serv.Dispose();
        }

        /// <summary>
        /// Shows a dialog for revising positions of symbols in a running strategy. Confirmed rows
        /// are sent to the strategy manager one symbol at a time.
        /// </summary>
        public static void ModifyPositionWhileExecuting(string strategyID, string symbolIDs, bool isSymbolRestart = false)
        {
            Func<ICustomPositionRowData, TradePosition> ToPosition = (p) => new TradePosition
            {
                Symbol = p.SymbolID,
                Position = p.Position ?? 0,
                Price = (decimal)(p.Price ?? 0.0),
                Entry = p.CreatePositionTime,
                FromLastExecution = p.FromLastExecution,
            };

            Func<TradePosition, ICustomPositionRowData> ToData = t => WizardServiceFromXQ.Translate(t);
            var strategyManager = JalriLia.JalriLia.Instance;
            XSTradeStrategy strategy = strategyManager.GetClonedStrategy(strategyID);
            WizardServiceFromXQ serv = new WizardServiceFromXQ(null, Observable.Return(strategy), _ => null);
            WizardServiceFromXQ exportService = serv;

            XSCustomerWindow window = new XSCustomerWindow
            {
                Owner = BrideMexMainWindow.Instance,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Background = System.Windows.Media.Brushes.White,
                Title = Properties.Resources.RevisePosition,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };

            // Checks the edited rows together with the strategy's stored InitPosition, so the
            // security bound applies to the combined set rather than to the new rows alone.
            RowDataErrorCatcher catcher = (args) =>
            {
                List<string> errors = new List<string>();

                List<ICustomPositionRowData> rowData = args.ToList();

                // Stored positions are round-tripped through row data so both lists go through the
                // same conversion.
                IEnumerable<TradePosition> originPositions = strategy.TradeParameter.InitPosition.Select(ToData).Select(ToPosition);
                IEnumerable<TradePosition> otherPositions = rowData.Select(ToPosition);
                IEnumerable<TradePosition> positions = Enumerable.Concat(otherPositions, originPositions);

                IEnumerable<string> errs = SecurityCheck(strategyID, positions.ToList());
                errors.AddRange(errs);

                return errors;
            };

            Action<IList<ICustomPositionRowData>> OnFinish = (arg) =>
            {
                // The window is closed first, so failures while applying do not leave it open. Any
                // exception is shown to the user, and a later symbol is skipped once an earlier one
                // throws.
                window.Close();

                try
                {
                    foreach (var symbol in arg)
                    {
                        // A fresh single-item list for each symbol, so the manager receives one
                        // call per symbol.
                        var listTup = new List<Tuple<string, int, double, bool, string>>();
                        if (isSymbolRestart)
                        {
                            // Restart mode applies the entered position and price. A null Position
                            // or Price makes .Value throw InvalidOperationException, which the
                            // catch below shows as an error.
                            var item = new Tuple<string, int, double, bool, string>(symbol.SymbolID, symbol.Position.Value, symbol.Price.Value, false, symbol.CreatePositionTime);
                            listTup.Add(item);
                            JalriLia.JalriLia.Instance.ModifyPositionWhileExecuting(XSATAction.UpdateMarketPosition, strategyID, listTup, false, false);
                        }
                        else
                        {
                            // Otherwise the current position and price come from the profit
                            // manager, and only the entry time is taken from the row.
                            var tPosition = JalriLia.JalriLia.Instance.ProfitManager.GetStrategySymbolPosition(strategyID, symbol.SymbolID);
                            var item = new Tuple<string, int, double, bool, string>(symbol.SymbolID, tPosition.Position, (double)tPosition.Price, false, symbol.CreatePositionTime);
                            listTup.Add(item);
                            JalriLia.JalriLia.Instance.ModifyPositionWhileExecuting(XSATAction.ModifyMarketPosition, strategyID, listTup, false, false);
                        }
                    }
                }
                catch (Exception ex) { ((IMessageService)serv).ShowErrorMessage(ex.Message); }
            };

            // Confirm follows the same pattern as CreateViewModel: check, ask about the first
            // error, and apply only on acceptance, otherwise leave the window open. Cancel simply
            // closes.
            RevisePositionViewModel vm = new RevisePositionViewModel(strategy.ID, symbolIDs, serv, (r) =>
            {
                IEnumerable<string> errors = catcher(r);
                bool isNoError;
                if (TestError(errors))
                {
                    isNoError = true;
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(errors.First());
                    sb.AppendLine(Properties.Resources.ContinueExecutingOrNot);
                    string fullMessage = sb.ToString();
                    isNoError = ((IMessageService)serv).YesNo(fullMessage);
                }
                if (isNoError)
                {
                    OnFinish(r);
                }
            }, () =>
            {
                window.Close();
            });

            var setting = new RevisePosition();
            window.Child = setting;
            setting.DataContext = vm;

            // A logout closes the revise window while it is open.
            var logoutDispos = ((ILogout)serv).LogoutNotification.Subscribe((_) =>
            {
                window.Close();
            });

            // Rows are loaded before the window is shown.
            vm.LoadData();
            WindowUtility.ShowDialogOnlyBlockParent(window);

            // Released once the dialog call has returned.
            logoutDispos.Dispose();
        }

        /// <summary>
        /// Shows a dialog for adding symbols with assigned positions to a running strategy, and
        /// sends all confirmed rows to the manager in one call.
        /// </summary>
        public static void AddSymbolWhileExecuting(string strategyID)
        {
            Func<ICustomPositionRowData, TradePosition> ToPosition = (p) => new TradePosition
            {
                Symbol = p.SymbolID,
                Position = p.Position ?? 0,
                Price = (decimal)(p.Price ?? 0.0),
                Entry = p.CreatePositionTime,
                FromLastExecution = p.FromLastExecution,
            };

            Func<TradePosition, ICustomPositionRowData> ToData = t => WizardServiceFromXQ.Translate(t);
            var strategyManager = JalriLia.JalriLia.Instance;
            XSTradeStrategy strategy = strategyManager.GetClonedStrategy(strategyID);
            WizardServiceFromXQ serv = new WizardServiceFromXQ(Observable.Return(BrideMexMainWindow.Instance), Observable.Return(strategy), _ => null);
            WizardServiceFromXQ exportService = serv;

            XSCustomerWindow window = new XSCustomerWindow
            {
                Owner = BrideMexMainWindow.Instance,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.WidthAndHeight,
                Background = System.Windows.Media.Brushes.White,
                Title = Properties.Resources.AddSymbol,
            };

            RowDataErrorCatcher catcher = (args) =>
            {
                List<string> errors = new List<string>();

                List<ICustomPositionRowData> rowData = args.ToList();

                IEnumerable<TradePosition> originPositions = strategy.TradeParameter.InitPosition.Select(ToData).Select(ToPosition);
                IEnumerable<TradePosition> otherPositions = rowData.Select(ToPosition);
                IEnumerable<TradePosition> positions = Enumerable.Concat(otherPositions, originPositions);

                IEnumerable<string> errs = SecurityCheck(strategyID, positions.ToList());
                errors.AddRange(errs);

                return errors;
            };


            Action<IList<ICustomPositionRowData>, bool> OnFinish = (arg, bKeepSymbol) =>
            {
                window.Close();

                try
                {
                    // All rows go into one list, so AddSymbolAssignPosition receives them together
                    // along with the keep-symbol flag.
                    var listTup = new List<Tuple<string, int, double, bool, string>>();
                    foreach (var symbol in arg)
                    {
                        // The confirm callback has already rejected a null or zero Position and a
                        // null Price, so these .Value reads have values.
                        var item = new Tuple<string, int, double, bool, string>(symbol.SymbolID, symbol.Position.Value, symbol.Price.Value, false, symbol.CreatePositionTime);
                        listTup.Add(item);
                    }

                    // Any exception from building the list or from this call is caught and
                    // dropped, without a message.
                    JalriLia.JalriLia.Instance.AddSymbolAssignPosition(strategyID, listTup, bKeepSymbol);

                }
                catch (Exception) { }
            };

            AddSymbolViewModel viewModel = new AddSymbolViewModel(serv, strategy.ID, (r, bKeepSymbol) =>
            {
                // An empty selection or any zero or empty position or price is rejected with a
                // message, and the dialog stays open for correction.
                if (r.Count == 0)
                {
                    string errorMessage = Properties.Resources.ExecutingSymbolErrorPrefix + Properties.Resources.SymbolState_Symbol;
                    ((IMessageService)serv).ShowErrorMessage(errorMessage);
                    return;
                }
                else if (r.Any(row =>
                {
                    // A null position counts as zero here, while only a null price is tested.
                    return (row.Position ?? 0) == 0 || row.Price == null;
                }))
                {
                    string errorMessage = Properties.Resources.PositionZeroErrorMsg;
                    ((IMessageService)serv).ShowErrorMessage(errorMessage);
                    return;
                }
                else
                {
                    // Only rows that passed the checks above reach the security check and the
                    // yes/no prompt.
                    IEnumerable<string> errors = catcher(r);
                    bool isNoError;
                    if (TestError(errors))
                    {
                        isNoError = true;
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine(errors.First());
                        sb.AppendLine(Properties.Resources.ContinueExecutingOrNot);
                        string fullMessage = sb.ToString();
                        isNoError = ((IMessageService)serv).YesNo(fullMessage);
                    }
                    if (isNoError)
                    {
                        OnFinish(r, bKeepSymbol);
                    }
                }
            }, () =>
            {
                window.Close();
            });

            var setting = new AddSymbol();
            window.Child = setting;
            setting.DataContext = viewModel;

            var logoutDispos = ((ILogout)serv).LogoutNotification.Subscribe((_) =>
            {
                // Marks the view model as logged out before the window closes.
                viewModel.IsLogout = true;
                window.Close();
            });

            // The window is shown only when ChangeExecutingSymbol(true) returns true. Otherwise no
            // dialog appears, and only the logout subscription is released.
            if (viewModel.ChangeExecutingSymbol(true))
            {
                WindowUtility.ShowDialogOnlyBlockParent(window);
            }

            logoutDispos.Dispose();
        }

        /// <summary>
        /// Shows a single setting-mode frame for a strategy. Returns true with the confirmed
        /// arguments, or false with null when the frame is cancelled or the window closes without
        /// confirmation. Nothing is saved to the strategy here.
        /// </summary>
        public static bool SetCustomPosition(XSTradeStrategy strategy,
                                             ICustomPositionSettingService settingService,
                                             string accountName,
                                             string accountID,
                                             TradingType tradingType,
                                             IObservable<CustomPositionArgs> argsGetter,
                                             ICustomPositionService serv,
                                             ILogout logoutService,
                                             IBasicSettingService basicSettingService,
                                             Window owner,
                                             out CustomPositionArgs resultArgs)
        {
            // Set only by the onFinish callback below, so it stays null unless the user confirms.
            CustomPositionArgs tmpArgs = null;

            WizardServiceFromXQ exportService = new WizardServiceFromXQ();

            // No message service or catcher is passed, so the default catcher reports no errors
            // and every confirm is accepted.
            EditFrameInfo model = CreateViewModel(strategy,
                                                  accountName,
                                                  accountID,
                                                  tradingType,
                                                  argsGetter,
                                                  serv,
                                                  settingService,
                                                  (r) =>
                                                  {
                                                      tmpArgs = r;
                                                  });

            EditFrameInfo[] dataList =
            {
                model
            };

            // Opens in setting mode, with the title derived from the strategy's current
            // PositionSource.
            OpenDialog(new List<string>() { strategy.ID }, dataList, new CustomPositionSetting(), logoutService, basicSettingService, owner, true, strategy.TradeParameter.PositionSource);


            // A logout, a cancel or closing the window leaves tmpArgs null, which becomes the
            // false result.
            if (tmpArgs != null)
            {
                resultArgs = tmpArgs;
                return true;
            }
            else
            {
                resultArgs = null;
                return false;
            }
        }
    }
}
