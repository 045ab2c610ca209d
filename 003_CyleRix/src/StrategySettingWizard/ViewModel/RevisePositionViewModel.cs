/*
 * Edits the starting positions of a strategy's symbols and shows, for each symbol, the strategy's
 * own position beside the trade account's holding. LoadData fills Rows on a background task from a
 * cloned strategy, the profit manager and a holdings query, then rebuilds Rows on the UI
 * dispatcher. ExitCommand writes every row back into the strategy's InitPosition list, saves the
 * strategy and hands the rows' Clone() results to the exit callback. CancelCommand only calls the
 * cancel callback. The flow depends on the constructor that receives the strategy ID, the
 * comma-separated symbol IDs and both callbacks.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interactivity;
using BrideMex.Utilities.MVVM;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class RevisePositionViewModel : ValidatedViewModelBase
    {
        private Action<IList<Interface.ICustomPositionRowData>> _onExit;
        private Action _onCancel;
        public static double PriceMinimum => 0;

        public ObservableCollection<RevisePositionRowViewModel> Rows { get; } = new ObservableCollection<RevisePositionRowViewModel>();

        private Boolean _isTradeAccountEnable;
        private String _strategyID, _symbolIDs;

        /// <summary>
        /// When data is null, an empty row is created; otherwise the row copies the given data.
        /// </summary>
        private RevisePositionRowViewModel AddRow(Interface.ICustomPositionRowData data = null)
        {
            RevisePositionRowViewModel row = data == null ? RevisePositionRowViewModel.CreateEmptyRow() : RevisePositionRowViewModel.CreateFrom(data);

            // The AccountPosition and AccountPrice setters rewrite the display strings when their
            // value changes. "--" is therefore assigned after the row is built, hiding the account
            // figures when the account is not logged in or real dealing is off.
            if (_isTradeAccountEnable == false)
            {
                row.AccountPositionString = row.AccountPriceString = "--";
            }

            Rows.Add(row);
            return row;
        }
        private void InitializeFromData(IEnumerable<Interface.ICustomPositionRowData> data)
        {
            // Rows is replaced, not merged, on each load.
            Rows.Clear();
            foreach (var i in data)
            {
                AddRow(i);
            }
        }
        public void LoadData()
        {
            // Runs LoadDataTask off the UI thread, with IsLoading true while it runs.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                this.IsLoading = true;
                this.LoadDataTask();
                this.IsLoading = false;
            });
        }
        private void LoadDataTask()
        {
            var manager = JalriLia.JalriLia.Instance;
            var setting = manager.GetClonedStrategy(_strategyID).TradeParameter;
            var id = setting.Account.AccountID;
            var type = setting.Account.TradeType;

            // The account columns are shown only when the account is logged in and real dealing is
            // enabled. This flag must be set before InitializeFromData runs, because AddRow reads
            // it.
            _isTradeAccountEnable = manager.XQTradeHelperWrapper.IsTradeAccountsLogin(id) && setting.Account.EnableRealDeal;

            // A PositionSource other than these three leaves Source at its previous value.
            if (setting.PositionSource == BrideMex.Common.Enums.InitPositionSource.FromLastExec)
            {
                this.Source = Enums.CustomPositionSource.LastExec;
            }
            else if (setting.PositionSource == BrideMex.Common.Enums.InitPositionSource.FromExchange)
            {
                this.Source = Enums.CustomPositionSource.AsInventory;
            }
            else if (setting.PositionSource == BrideMex.Common.Enums.InitPositionSource.None)
            {
                this.Source = Enums.CustomPositionSource.Default;
            }

            var rows = new List<Interface.ICustomPositionRowData>();

            // Symbol IDs are split on commas with no trimming, so "A, B" yields "A" and " B".
            foreach (var i in _symbolIDs.Split(',').ToList())
            {
                var tradeSymbolID = manager.GetTradeSymbolID(i);
                var strategyPosition = manager.ProfitManager.GetStrategySymbolPosition(_strategyID, i);
                // DateTime.Today carries no time of day, so this default always ends in
                // 00:00:00.000.
                var createTime = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                var row = new Interface.CustomPositionRowData()
                {
                    SymbolID = i,
                    SymbolName = this._basicServ.GetSymbolName(i),
                    Position = 0,
                    Price = 0,
                    FromLastExecution = false,
                    CreatePositionTime = createTime
                };

                // Without a strategy position, the row keeps 0 shares at price 0.
                if (strategyPosition != null)
                {
                    row.Position = strategyPosition.Position;
                    row.Price = decimal.ToDouble(strategyPosition.Price);
                }

                // The holdings query is issued and waited on for each symbol, which blocks this
                // background thread but not the UI.
                var queryTask = BrideMex.BrideMexMgr.Instance.XQTradeHelperWrapper.QueryHoldingPosition(id, type);
                queryTask.Wait();
                var result = queryTask.Result;
                // A failed query and a disabled account both give 0 for account position and
                // price.
                if (result.Status == false || _isTradeAccountEnable == false)
                {
                    row.AccountPosition = 0;
                    row.AccountPrice = 0;
                }
                else
                {
                    // Holdings are matched by the trade symbol ID from GetTradeSymbolID, not by
                    // the row's SymbolID.
                    var accountPosition = result.Positions.FirstOrDefault((s) => s.Symbol == tradeSymbolID);

                    if (accountPosition != null)
                    {
                        row.AccountPosition = accountPosition.Position;
                        row.AccountPrice = decimal.ToDouble(accountPosition.Price);

                        // 是否由最後成交回報而來
                        row.FromLastExecution = accountPosition.FromLastExecution;
                    }
                    else
                    {
                        row.AccountPosition = 0;
                        row.AccountPrice = 0;
                    }

                }

                // Saved entries are looked up by the same trade symbol ID.
                var initPosition = setting.InitPosition.FirstOrDefault((s) => s.Symbol == tradeSymbolID);
                // The saved entry time is restored when present. Otherwise the midnight default stays.
                row.CreatePositionTime = initPosition == null ? createTime : initPosition.Entry;

                rows.Add(row);
            }

            // Rows is bound to the view, so it is rebuilt on the UI thread. If DispatcherHelper
            // has no UI dispatcher, the loaded rows are not applied.
            DispatcherHelper.UIDispatcher?.Invoke(() =>
            {
                this.InitializeFromData(rows);
            });
        }

        private Interface.TradeScriptService.IBasicSettingService _basicServ;
        public bool IsLoading
        {
            get
            {
                return this._isLoading;
            }
            private set
            {
                this.Set(ref _isLoading, value, nameof(IsLoading));
            }
        }
        private bool _isLoading;

        public string StrategyName { get; }

        /// <summary>
        /// Can execute only when an exit callback was given; the constructor re-raises
        /// CanExecuteChanged after storing that callback.
        /// </summary>
        public RelayCommand ExitCommand
        {
            get
            {
                return _exitCommand ?? (_exitCommand = new RelayCommand(() =>
                {
                    // Edits the strategy returned by GetClonedStrategy and stores it below through
                    // ModifyStrategy with isSave true.
                    var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategyID);

                    var list = strategy.TradeParameter.InitPosition;

                    // Each row is saved in turn.
                    foreach (var row in this.Rows)
                    {
                    var inStrategySymbolID = JalriLia.JalriLia.Instance.GetTradeSymbolID(row.SymbolID);
                    Boolean added = false;

                    // A missing time falls back to today's midnight in the current culture's
                    // format, which DateTime.Parse below reads back.
                    if (row.CreatePositionTime == null)
                    {
                        row.CreatePositionTime = DateTime.Today.ToString();
                    }

                    // Every InitPosition entry with the matching symbol is updated, not just the
                    // first.
                    foreach (var i in list)
                    {
                        if (i.Symbol == inStrategySymbolID)
                        {
                            // A cleared position or price field is saved as 0.
                            i.Position = row.Position ?? 0;
                            i.Price = (decimal)(row.Price ?? 0.0);
                            // Entry is normalized to "yyyy/MM/dd HH:mm:ss.fff". A time string that
                            // DateTime.Parse cannot read throws FormatException.
                            i.Entry = DateTime.Parse(row.CreatePositionTime).ToString("yyyy/MM/dd HH:mm:ss.fff");
                            added = true;
                        }
                    }

                    // A symbol with no saved entry gets a new entry appended, with
                    // FromLastExecution false.
                    if (!added)
                    {
                        var newPositionEntry = new BrideMex.Common.Trade.TradePosition()
                        {
                            Symbol = inStrategySymbolID,
                            Position = row.Position ?? 0,
                            Price = (decimal)(row.Price ?? 0.0),
                            Entry = DateTime.Parse(row.CreatePositionTime).ToString("yyyy/MM/dd HH:mm:ss.fff"),
                            FromLastExecution = false
                        };

                        list.Add(newPositionEntry);
                    }
                    }

                    JalriLia.JalriLia.Instance.ModifyStrategy(strategy, isSave: true);
                    // The callback gets the result of each row's Clone(), not the bound rows.
                    this._onExit(this.Rows.Select((i) => i.Clone()).ToArray());
                }, () => _onExit != null, false));
            }
        }
        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
                {
                    this._onCancel();
                }, () => _onCancel != null, false));
            }
        }

        private RelayCommand _exitCommand, _cancelCommand;

        private Enums.CustomPositionSource _source;

        public Enums.CustomPositionSource Source
        {
            get { return _source; }
            set
            {
                Set(ref _source, value);
            }
        }

        /// <summary>
        /// Leaves the strategy ID, symbols and callbacks unset, so both commands report that they
        /// cannot execute.
        /// </summary>
        public RevisePositionViewModel()
        {

        }
        public RevisePositionViewModel(
            string strategyID,
            string symbolIDs,
            Interface.TradeScriptService.IBasicSettingService basicServ,
            Action<IList<Interface.ICustomPositionRowData>> onExit,
            Action onCancel)
        {
            _strategyID = strategyID;
            _symbolIDs = symbolIDs;
            _basicServ = basicServ;

            var manager = JalriLia.JalriLia.Instance;

            this.StrategyName = manager.GetStrategyName(_strategyID);

            this._onExit = onExit;
            this._onCancel = onCancel;

            // CanExecute for ExitCommand depends on _onExit, which is only set now.
            this.ExitCommand.RaiseCanExecuteChanged();
        }
    }
    /// <summary>
    /// One editable row. Position and Price are the values saved for the strategy, AccountPosition
    /// and AccountPrice come from the trade account, and the two string properties hold the text
    /// shown in the account columns.
    /// </summary>
    public class RevisePositionRowViewModel : ValidatedViewModelBase,
        Interface.ICustomPositionRowData
    {
        private string _symbolName;
        private int? _position;
        private double? _price;
        private string _symbolID;
        private int? _accountPosition;
        private double? _accountPrice;
        private string _createPositionTime;
        private bool _fromLastExecution;
        private string _accountPositionString;
        private string _accountPriceString;

        public string SymbolName
        {
            get { return _symbolName; }
            set { Set(ref _symbolName, value, nameof(SymbolName)); }
        }
        public string SymbolID
        {
            get { return _symbolID; }
            set { Set(ref _symbolID, value, nameof(SymbolID)); }
        }

        public int? Position
        {
            get { return _position; }
            set { Set(ref _position, value, nameof(Position)); }
        }
        public double? Price
        {
            get { return _price; }
            set { Set(ref _price, value, nameof(Price)); }
        }

        public int? AccountPosition
        {
            get { return _accountPosition; }
            set
            {
                // Set returns true only when the value changed, so the display string is refreshed
                // only then.
                var should = Set(ref _accountPosition, value);

                if (should)
                {
                    _accountPositionString = _accountPosition.ToString();
                }
            }
        }
        public double? AccountPrice
        {
            get { return _accountPrice; }
            set
            {
                var should = Set(ref _accountPrice, value);

                if (should)
                {
                    // "{0:0.##}" keeps at most two decimals and drops trailing zeros: 12.5 shows
                    // "12.5" and 12.0 shows "12". A null price formats as an empty string.
                    this.AccountPriceString = string.Format("{0:0.##}", _accountPrice);
                }
            }
        }

        public string AccountPositionString
        {
            get { return _accountPositionString; }
            set { Set(ref _accountPositionString, value, nameof(AccountPositionString)); }
        }
        public string AccountPriceString
        {
            get { return _accountPriceString; }
            set { Set(ref _accountPriceString, value, nameof(AccountPriceString)); }
        }

        /// <summary>
        /// Adds a label prefix to the account position; a null account position shows as 0.
        /// </summary>
        public string DisplayPosition
        {
            get
            {
                if (this.AccountPosition.HasValue)
                {
                    return "庫存 " + this.AccountPosition.ToString();
                }

                return "庫存 0";
            }
        }
        public string DisplayPrice
        {
            get
            {
                if (this.AccountPrice.HasValue)
                {
                    // Rounded to three decimals, so 101.23456 shows as 101.235.
                    return "均價 " + Math.Round(this.AccountPrice.Value, 3).ToString();
                }

                return "均價 0";
            }
        }
        public string CreatePositionTime
        {
            get { return _createPositionTime; }
            set { Set(ref _createPositionTime, value); }
        }
        public bool FromLastExecution
        {
            get { return _fromLastExecution; }
            set { Set(ref _fromLastExecution, value); }
        }



        public RelayCommand AccountToStrategyCommand
        {
            get
            {
                // Each read of the property re-raises CanExecuteChanged on the existing command.
                _accountToStrategyCommand?.RaiseCanExecuteChanged();

                return _accountToStrategyCommand ?? (_accountToStrategyCommand = new RelayCommand(AccountToStrategy, true));
            }
        }

        private void AccountToStrategy()
        {
            // Only an account position of exactly 0 is skipped. A null account position is not
            // equal to 0, so null is copied into Position along with the account price.
            if (_accountPosition == 0)
            {
                return;
            }

            this.Position = _accountPosition;

            this.Price = _accountPrice;
        }

        private RelayCommand _accountToStrategyCommand;


        /// <summary>
        /// The constructor is private, so rows come only from CreateEmptyRow or CreateFrom.
        /// </summary>
        private RevisePositionRowViewModel()
        {

        }
        public static RevisePositionRowViewModel CreateEmptyRow()
        {
            return new RevisePositionRowViewModel();
        }
        public static RevisePositionRowViewModel CreateFrom(Interface.ICustomPositionRowData data)
        {
            RevisePositionRowViewModel r = new RevisePositionRowViewModel();
            r.CopyFrom(data);
            return r;
        }
    }
}
