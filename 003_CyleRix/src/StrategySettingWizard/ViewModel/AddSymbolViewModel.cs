/*
 * A view model for a dialog that adds executing symbols to a trading strategy. Each added symbol
 * becomes an editable position row. ChangeExecutingSymbol gets a symbol selection from the
 * basic-setting service and processes it on a worker task. UpdateSymbolData and AddNewRowData drop
 * invalid and already-executing symbols and fill in initial and account positions. The rows are
 * then rebuilt on the UI dispatcher. After that, SymbolData is rewritten from the rows. Every
 * change is pushed through a subject that drives the Rx validation pipelines in HandleSymbolError.
 * The error text those pipelines produce flows back through HandleErrorMessage. Exit or Cancel
 * passes the result to the callbacks given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using BrideMex.Common;
using BrideMex.Common.Trade;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Performance;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Interface.TradeScriptService;
using JalriLia;
using GalaSoft.MvvmLight.Threading;
using BrideMex.Common.Enums;
using ExecutingSymbolData = CyleRix.StrategySettingWizard.Interface.IExecutingSymbolServiceTypes.ExecutingSymbolData;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    /// <summary>
    /// Errors are registered under the property name "SymbolData" through the base class
    /// AddError/RemoveError. The base GetErrorSequence then feeds them back as display text.
    /// </summary>
    public class AddSymbolViewModel : ValidatedViewModelBase
    {
        /// <summary>
        /// Receives cloned rows and the keep-symbol flag when ExitCommand runs. While it is null,
        /// ExitCommand cannot execute.
        /// </summary>
        private Action<IList<ICustomPositionRowData>, bool> _onExit;
        private Action _onCancel;
        private IBasicSettingService _basicSettingService;

        // 判断是否为交易模式
        private bool _isTradeAccountEnable = false;

        /// <summary>
        /// Always 0. It is exposed as a static property so bindings can read it.
        /// </summary>
        public static double PriceMinimum
        {
            get { return 0; }
        }

        public AddSymbolViewModel() { }
        /// <summary>
        /// Order matters here. The strategy, trade-account flag and ShowKeepSymbol are set before
        /// the validation subscriptions are built. The callbacks are stored last, so ExitCommand is
        /// re-queried only once _onExit is known.
        /// </summary>
        public AddSymbolViewModel(IBasicSettingService basicSettingService, string strategyID, Action<IList<ICustomPositionRowData>, bool> onExit, Action onCancel)
        {
            this._basicSettingService = basicSettingService;
            this._onCancel = onCancel;
            _strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(strategyID);
            this.StrategyName = _strategy.Name;

            var TradeParameter = _strategy.TradeParameter;
            var account = TradeParameter.Account.AccountID;
            // Account columns are filled only when the strategy's account is logged in and real
            // dealing is enabled. Otherwise AddRow shows "--" and AddNewRowData keeps the
            // configured initial positions.
            _isTradeAccountEnable = JalriLia.JalriLia.Instance.XQTradeHelperWrapper.IsTradeAccountsLogin(account) && TradeParameter.Account.EnableRealDeal;

            IsLogout = false;

            //初始化持仓来源
            if (TradeParameter.PositionSource == InitPositionSource.LastExecPosition)
            {
                Source = CustomPositionSource.LastExec;
            }
            else if (TradeParameter.PositionSource == InitPositionSource.FromAccount)
            {
                Source = CustomPositionSource.AsInventory;
            }
            else if (TradeParameter.PositionSource == InitPositionSource.DefaultPosition)
            {
                Source = CustomPositionSource.Default;
            }

            // The keep-symbol option is offered only for strategies whose symbol group type is
            // Fixed.
            if (this._strategy.SymbolGroupType == SymbolGroupType.Fixed)
            {
                ShowKeepSymbol = Visibility.Visible;
            }
            else
            {
                ShowKeepSymbol = Visibility.Collapsed;
            }

            HandleSymbolError();
            HandleErrorMessage();
            this._onExit = onExit;
            this._onCancel = onCancel;
            ExitCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Builds a row from data, or an empty row when data is null, appends it to Rows and
        /// returns it. It touches an ObservableCollection, so callers run it on the UI thread.
        /// </summary>
        private AddSymbolRowViewModel AddRow(ICustomPositionRowData data = null)
        {
            var row = data == null ? AddSymbolRowViewModel.CreateEmptyRow(this) : AddSymbolRowViewModel.CreateFrom(data, this);
            if (!_isTradeAccountEnable)
            {
                // Without a logged-in real-deal account, both account columns show "--" instead of
                // numbers.
                row.AccountPositionString = row.AccountPriceString = "--";
            }

            Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Replaces every row, so each call rebuilds Rows from scratch. It is not a merge.
        /// </summary>
        private void InitializeFromData(IEnumerable<ICustomPositionRowData> data)
        {
            Rows.Clear();
            foreach (var row in data)
            {
                AddRow(row);
            }
        }

        private ExecutingSymbolData _symbolData;
        private string _executingSymbolErrorMessage;
        private string _errorMessage;
        /// <summary>
        /// Fires whenever SymbolData is replaced or mutated in place. Both validation pipelines and
        /// the hint recomputation depend on it.
        /// </summary>
        private Subject<bool> _symbolDataChangedSequence = new Subject<bool>();
        /// <summary>
        /// Holds the published auto-trade connection and releases it in Dispose.
        /// </summary>
        private CompositeDisposable _disposer = new CompositeDisposable();
        private Visibility _showSymbolErrorMessage = Visibility.Collapsed;

        /// <summary>
        /// A null selection is ignored. The rows must be rebuilt before UpdateSymbolDataHint runs,
        /// because that method rewrites SymbolData's IDs and names from Rows.
        /// </summary>
        private void UpdateSymbolData(ExecutingSymbolData data)
        {
            if (data == null)
            {
                return;
            }
            AddNewRowData(data);
            SymbolData = data;
            UpdateSymbolDataHint();
        }

        /// <summary>
        /// 添加新的行，注意：需要完成以下几点
        ///     去掉重复品种
        ///     去掉非法品种
        ///     计算账户持仓和账户均价
        ///     将品种名字添加到行中
        /// </summary>
        /// <param name="data"></param>
        private void AddNewRowData(ExecutingSymbolData data)
        {
            // An empty selection returns early and leaves the current rows and error hint
            // unchanged.
            if (data.SymbolCount == 0)
                return;
            JalriLia.JalriLia database = JalriLia.JalriLia.Instance;
            XSTradeSetting tradeParameter = _strategy.TradeParameter;
            //去掉非法品种
            var idArr = data.SymbolGroupID.Split(',');
            // If real dealing is off, symbols are validated against TradeAccountType.None rather
            // than the account's type.
            var type = tradeParameter.Account.EnableRealDeal ? tradeParameter.Account.AccountType : TradeAccountType.None;
            string filterSymbolString;
            database.FilterInvalidateSymbols(data.SymbolGroupID, out filterSymbolString, type);
            // Every symbol was filtered out. The rows are cleared, and all of them are reported as
            // invalid with a repeat count of 0.
            if (string.IsNullOrEmpty(filterSymbolString))
            {
                DispatcherHelper.UIDispatcher?.Invoke(() =>
                {
                    var addRows = new List<CustomPositionRowData>();
                    UpdateRepeatSymbolErrorMsg(0, idArr.Count());
                    InitializeFromData(addRows);
                });
                return;
            }

            //去掉重复品种
            var filterArray = filterSymbolString.Split(',');
            // Both the candidate IDs and the executing IDs are mapped through GetTradeSymbolIDs.
            // This lets a symbol match whichever ID form it is stored in.
            var xqIds = database.GetTradeSymbolIDs(string.Join(",", filterArray)).Split(',');
            //已经在表格显示的
            var existXQIds = _strategy.ExecSymbols.ToArray().Select(s => s.SymbolID).ToArray();
            var existSymbolId = database.GetTradeSymbolIDs(string.Join(",", existXQIds)).Split(',');

            //最后剩下的
            var newsIds = xqIds.Except(existSymbolId).Except(existXQIds).ToArray();

            //获取账户持仓及持仓均价
            var query = database.XQTradeHelperWrapper.QueryHoldingPosition(tradeParameter.Account.AccountID, tradeParameter.Account.TradeType);
            // Blocks until the holding-position query finishes. This is why the method runs on the
            // worker task started by ChangeExecutingSymbol.
            query.Wait();
            var result = query.Result;
            //如果不Today，那么下面赋值有问题
            var today = DateTime.Today;
            // DateTime.Today has no time part, so every new row gets midnight of the current day,
            // e.g. "2020/01/02 00:00:00.000"-style text.
            var nowDay = today.ToString("yyyy/MM/dd HH:mm:ss.fff");
            var addRows = new List<CustomPositionRowData>();
            foreach (var newsId in newsIds)
            {
                var tradeSymbolID = database.GetTradeSymbolID(newsId);
                var initPos = tradeParameter.InitPosition.FirstOrDefault(s => s.Symbol == tradeSymbolID);
                // The defaults are position 1, price 0 and zero account values. They stay when the
                // strategy has no initial position for this symbol.
                var rowData = new CustomPositionRowData
                {
                    SymbolID = newsId,
                    SymbolName = _basicSettingService.GetSymbolName(newsId),
                    Position = 1,
                    Price = 0.0,
                    AccountPosition = 0,
                    AccountPrice = 0.0,
                    FromLastExecution = false,
                    CreatePositionTime = nowDay,
                };
                // Without a configured initial position, the row keeps its defaults even if the
                // account holds the symbol.
                if (initPos == null)
                {
                    addRows.Add(rowData);
                    continue;
                }
                rowData.Position = initPos.Position;
                rowData.Price = decimal.ToDouble(initPos.Price);
                //获取持仓失败、非交易账户登录：显示行情配置的持仓及持仓均价--不够严谨
                if (!result.Status || !_isTradeAccountEnable)
                {
                    addRows.Add(rowData);
                    continue;
                }
                // When the account holds the symbol, its quantity and average price replace the
                // configured ones in both the account and position columns.
                var accountPos = result.Positions.FirstOrDefault(s => s.Symbol == tradeSymbolID);
                if (accountPos != null)
                {
                    rowData.AccountPosition = accountPos.Position;
                    rowData.AccountPrice = decimal.ToDouble(accountPos.Price);
                    rowData.Position = rowData.AccountPosition;
                    rowData.Price = rowData.AccountPrice;
                }
                addRows.Add(rowData);
            }

            // Example: 10 selected IDs with 8 valid, where 3 of the 8 are already executing, gives
            // 5 new rows. That is 2 invalid and 3 repeated.
            var invalidSymbolCount = idArr.Count() - filterArray.Count();
            var repeatSymbolCount = filterArray.Count() - newsIds.Count();
            // Invoke is synchronous. Rows are therefore rebuilt before UpdateSymbolData goes on to
            // set SymbolData.
            DispatcherHelper.UIDispatcher?.Invoke(() =>
            {
                UpdateRepeatSymbolErrorMsg(repeatSymbolCount, invalidSymbolCount);
                InitializeFromData(addRows);
            });
        }

        /// <summary>
        /// The hint is hidden first and stays hidden when both counts are 0. If both are positive,
        /// the combined message is used instead of either single one.
        /// </summary>
        private void UpdateRepeatSymbolErrorMsg(int repeatSymbolCount, int invalidSymbolCount)
        {
            ShowSymbolErrorMessage = Visibility.Collapsed;
            if (repeatSymbolCount > 0 && invalidSymbolCount > 0)
            {
                SymbolErrorMessage = string.Format(Properties.Resources.RemoveRepeatAndInvalidSymbols, repeatSymbolCount, invalidSymbolCount);
                ShowSymbolErrorMessage = Visibility.Visible;
            }
            else if (repeatSymbolCount > 0)
            {
                SymbolErrorMessage = string.Format(Properties.Resources.RemoveRepeatSymbols, repeatSymbolCount);
                ShowSymbolErrorMessage = Visibility.Visible;
            }
            else if (invalidSymbolCount > 0)
            {
                SymbolErrorMessage = string.Format(Properties.Resources.RemoveInvalidSymbols, invalidSymbolCount);
                ShowSymbolErrorMessage = Visibility.Visible;
            }
        }

        /// <summary>
        /// Rewrites the current SymbolData in place from Rows, so its ID list and display names
        /// follow the rows' order. The setter does not see in-place changes, so the subject is
        /// fired directly to re-run validation.
        /// </summary>
        private void UpdateSymbolDataHint()
        {
            var symbolNames = Rows.Select(r => r.SymbolID).ToArray();
            var display = Rows.Select(r => r.SymbolName).ToArray();
            SymbolData.SymbolGroupID = string.Join(",", symbolNames);
            SymbolData.DisplayName = string.Join(",", display);
            _symbolDataChangedSequence.OnNext(true);
        }

        /// <summary>
        /// Wires two validation rules onto _symbolDataChangedSequence. One caps the symbol count
        /// when auto trading is not open. The other flags an empty selection. Both report through
        /// AddOrRemove under "SymbolData".
        /// </summary>
        private void HandleSymbolError()
        {
            const string propertyName = "SymbolData";
            // Adds or removes one message for "SymbolData" and then refreshes the property, so
            // bound validation updates at once.
            Action<bool, string> AddOrRemove = (b, msg) =>
            {
                if (b)
                {
                    AddError(msg, propertyName);
                }
                else
                {
                    RemoveError(msg, propertyName);
                }
                Refresh(propertyName);
            };
            {
                var autoTradeObs = _basicSettingService.AutoTradeAuthSequence;
                var symbolGroupHintObservable = _symbolDataChangedSequence.Select(_ => SymbolData);
                // CombineLatest emits only after both a symbol change and an auto-trade state have
                // arrived. Publish lets both branches below share one subscription to that pair.
                var promptedObs = symbolGroupHintObservable
                    .CombineLatest(autoTradeObs, (data, auth) => Tuple.Create(data, auth))
                    .Select(e => new { Data = e.Item1, Auth = e.Item2 })
                    .Publish();
                // Nothing flows until Connect. The connection is kept in _disposer so Dispose ends
                // it.
                promptedObs.Connect().DisposeBy(_disposer);

                var message = string.Format(Properties.Resources.ShouldLessThanFive, 5);
                // With auto trading not open, more than 5 symbols raise the limit error. Example:
                // 6 symbols adds it, and 5 or fewer removes it.
                promptedObs.Where(e => e.Auth == AutoTradeAuth.NotOpen)
                    .Select(e => e.Data)
                    .Subscribe(symbolData =>
                    {
                        if (symbolData.SymbolCount > 5)
                        {
                            AddOrRemove.Invoke(true, message);
                        }
                        else
                        {
                            AddOrRemove.Invoke(false, message);
                        }
                    });
                // Once auto trading is open, the count limit no longer applies, so its message is
                // always removed.
                promptedObs.Where(e => e.Auth == AutoTradeAuth.Open)
                    .Select(e => e.Data)
                    .Subscribe(symbolData =>
                    {
                        AddOrRemove.Invoke(false, message);
                    });
            }

            {
                // Holds the undo action for the last empty-selection error. This keeps at most one
                // such error active.
                IDisposable clearPrevious = Disposable.Empty;
                _symbolDataChangedSequence.Select(_ => SymbolData)
                    .Delay(TimeSpan.FromMilliseconds(1))
                    .ObserveOnDispatcher()
                    .Subscribe(symbolData =>
                    {
                        // Removing the previous empty error first means a non-empty selection
                        // clears it. A repeated empty one is re-added, not duplicated.
                        clearPrevious.Dispose();
                        if (symbolData.IsEmpty)
                        {
                            var message = Properties.Resources.ExecutingSymbolErrorPrefix + Properties.Resources.SymbolState_Symbol;
                            AddOrRemove.Invoke(true, message);
                            clearPrevious = Disposable.Create(() => AddOrRemove.Invoke(false, message));
                        }
                        else
                        {
                            clearPrevious = Disposable.Empty;
                        }
                        Refresh(propertyName);
                    });
            }
        }

        /// <summary>
        /// Mirrors the first current "SymbolData" error into ExecutingSymbolErrorMessage, or an
        /// empty string when there is none. It also copies that message into the SymbolData object.
        /// </summary>
        private void HandleErrorMessage()
        {
            GetErrorSequence("SymbolData")
                .Subscribe((messages) =>
                {
                    ExecutingSymbolErrorMessage = messages.FirstOrDefault() ?? "";
                    SymbolData?.ReplaceError(ExecutingSymbolErrorMessage);
                });
        }

        /// <summary>
        /// Does nothing until a selection has been loaded or when the parameter is not a row.
        /// Otherwise it removes the row and re-runs validation through UpdateSymbolDataHint.
        /// </summary>
        public void DeleteRow(object parameter)
        {
            if (SymbolData == null)
            {
                return;
            }

            var row = parameter as AddSymbolRowViewModel;
            if (row == null)
            {
                return;
            }
            Rows.Remove(row);
            UpdateSymbolDataHint();
        }

        /// <summary>
        /// 修改交易品种
        /// </summary>
        /// <param name="Init">true：初始化为上次执行品种，如果为null执行品种表，不运行；false：重新设置之前的执行了交易品种</param>
        /// <returns></returns>
        public bool ChangeExecutingSymbol(bool Init = false)
        {
            ExecutingSymbolData p_symbol_data;
            var serv = _basicSettingService;
            try
            {
                // The service is called with an empty string. With Init true, an empty result
                // returns false without changing anything.
                p_symbol_data = serv.FromSymbol("");
                if (Init)
                {
                    if (p_symbol_data.SymbolCount == 0)
                    {
                        return false;
                    }
                }

                // Once IsLogout is set, no new selection is processed.
                if(IsLogout)
                {
                    return false;
                }
                // The rows are built on a worker task because AddNewRowData blocks on the position
                // query. IsLoading brackets that work.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    IsLoading = true;
                    UpdateSymbolData(p_symbol_data);
                    IsLoading = false;
                });
            }
            catch (Exception)
            {
            }
            // Returns true as soon as the task is started, before the rows exist. It also returns
            // true when an exception is caught above.
            return true;
        }

        private RelayCommand _exitCommand;
        /// <summary>
        /// The execute action runs only when _onExit is set. It hands the callback clones of the
        /// rows, so later edits in this dialog do not reach the caller's list.
        /// </summary>
        public RelayCommand ExitCommand =>
            _exitCommand ?? (_exitCommand = new RelayCommand(
                () =>
                {
                    _onExit.Invoke(Rows.Select(i => i.Clone()).ToArray(), bKeepSymbol);
                },
                () => _onExit != null,
                false));

        private RelayCommand _cancelCommand;

        private RelayCommand _clickExecutingSymbolSetting;

        public RelayCommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new RelayCommand(
                () =>
                {
                    _onCancel.Invoke();
                },
                () => _onCancel != null,
                false));

        private RelayCommand<object> _deleteCommand;

        private bool _bKeepSymbol = false;
        /// <summary>
        /// Built lazily. It can execute only for an AddSymbolRowViewModel parameter, matching the
        /// cast DeleteRow performs.
        /// </summary>
        public RelayCommand<object> DeleteCommand {
            get {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new RelayCommand<object>(param =>
                        {
                            DeleteRow(param);
                        },
                        param => param is AddSymbolRowViewModel
                    );
                }
                return _deleteCommand;
            }
        }

        /// <summary>
        /// The keep-symbol choice passed to _onExit. The option is shown only when ShowKeepSymbol
        /// is Visible.
        /// </summary>
        public bool bKeepSymbol
        {
            get { return _bKeepSymbol; }
            set
            {
                Set(ref _bKeepSymbol, value);
            }
        }

        public Visibility ShowKeepSymbol
        {
            get { return _showKeepSymbol; }
            set
            {
                Set(ref _showKeepSymbol, value);
            }
        }

        /// <summary>
        /// Calls ChangeExecutingSymbol with Init false and discards its result.
        /// </summary>
        public RelayCommand ClickExecutingSymbolSetting => _clickExecutingSymbolSetting ?? (_clickExecutingSymbolSetting = new RelayCommand(() =>
            {
                ChangeExecutingSymbol();
            }, false));

        // IsLoading 状态会在 UI 线程中访问，所以这里设置为 bool，手动与 BoolToVisibilityValueConverter 一起使用
        private bool _isLoading = false;

        /// <summary>
        /// It is set on the worker task in ChangeExecutingSymbol. It is true from before
        /// UpdateSymbolData until it returns.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            private set
            {
                Set(ref _isLoading, value);
            }
        }
        public string StrategyName { get; }
        private BrideMex.Common.XSTradeStrategy _strategy;

        public string ExecutingSymbolErrorMessage
        {
            get { return _executingSymbolErrorMessage; }
            private set
            {
                Set(ref _executingSymbolErrorMessage, value);
            }
        }

        public string SymbolErrorMessage
        {
            get { return _errorMessage; }
            private set
            {
                Set(ref _errorMessage, value);
            }
        }

        public Visibility ShowSymbolErrorMessage
        {
            get { return _showSymbolErrorMessage; }
            private set
            {
                Set(ref _showSymbolErrorMessage, value);
            }
        }

        /// <summary>
        /// The setter is private. It is assigned by UpdateSymbolData and mutated in place by
        /// UpdateSymbolDataHint.
        /// </summary>
        public ExecutingSymbolData SymbolData
        {
            get { return _symbolData; }
            private set
            {
                // Any empty value is normalized to ExecutingSymbolData.GetEmpty() before
                // comparison.
                if (value.IsEmpty)
                {
                    value = ExecutingSymbolData.GetEmpty();
                }
                // The change subject fires only when Set reports a different value. In-place edits
                // rely on UpdateSymbolDataHint to fire it.
                if (Set(ref _symbolData, value))
                {
                    _symbolDataChangedSequence.OnNext(true);
                }
            }
        }

        /// <summary>
        /// A public field, not a notifying property. It is set to false in the constructor and
        /// checked by ChangeExecutingSymbol.
        /// </summary>
        public bool IsLogout;

        private CustomPositionSource _source;
        public CustomPositionSource Source
        {
            get { return _source; }
            set { Set(ref _source, value); }
        }

        /// <summary>
        /// Rebuilt whole by InitializeFromData and shrunk by DeleteRow. Its order sets the symbol
        /// order written back into SymbolData.
        /// </summary>
        public ObservableCollection<AddSymbolRowViewModel> Rows { get; } = new ObservableCollection<AddSymbolRowViewModel>();

        private Visibility _showKeepSymbol = Visibility.Collapsed;

        /// <summary>
        /// Disposes _disposer, which disconnects the shared auto-trade pipeline.
        /// </summary>
        public void Dispose()
        {
            _disposer.Dispose();
        }
    }
}
