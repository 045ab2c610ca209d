/*
 * Holds one symbol's profit line within a strategy as a bindable row, with each setter raising
 * property-change notifications through Set. New values arrive through AssignedFrom, which pushes
 * them into a subject; the first subscriber copies the fields, and a second one turns the status
 * into the stop-button state. Changes to name, status and traded state, as well as to selection,
 * stop state and filter state, are republished as observables so the owning SymbolProfitViewModel
 * can react. The Stop, Restart, ModifyPosition and AddSymbol actions are passed on to that view
 * model or to CustomPositionUtility. The constructor must store the view model before it wires up
 * the Rx subscriptions, because the very first stop-state value already reads the view model.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using BrideMex.Utilities.MVVM;
using CyleRix.StrategyProfit.Interface;
using System.Reactive.Disposables;
using System.Reactive.Concurrency;
using BrideMex.Utilities.Logger;
using BrideMex.Common;
using BrideMex.Common.Enums;
using CyleRix.StrategyProfit.Events;
using CyleRix.Utility;
using BrideMex.Utilities.Performance;

namespace CyleRix.StrategyProfit.ViewModel
{
    public class SymbolProfitRow: ViewModelBase, IDisposable, ISymbolProfitData
    {
        private bool _isStopEnabled;
        /// <summary>
        /// Set to true while the symbol's status is Executing or Preparing. This decides whether
        /// the row's single button stops or restarts the symbol.
        /// </summary>
        public bool IsStopEnabled 
        { 
            get => _isStopEnabled; 
            private set
            {
                // Only a real change deselects the row and is published on IsStopEnabledSequence.
                if (Set(ref _isStopEnabled, value))
                {
                    IsSelected = false;
                    _isStopEnabledSequence.OnNext(value);
                }

                // This block runs on every assignment, even when the value did not change, so the
                // button state follows the current strategy state each time. Example: with Status
                // Executing and the strategy executing or waiting, IsStopEnabled is true, restart
                // is false, the button is enabled, and StopCommand calls Stop.
                if (_viewModel.IsStrategyExecutingORWaiting())
                {
                    IsRestartEnabled = !_isStopEnabled;
                    IsButtonEnabled = true;
                }
                else
                {
                    IsRestartEnabled = false;
                    IsButtonEnabled = false;
                }
            }
        }

        private bool _isRestartEnabled;
        public bool IsRestartEnabled 
        {
            get => _isRestartEnabled;
            private set => Set(ref _isRestartEnabled, value);
        }

        private bool _isButtonEnabled;
        public bool IsButtonEnabled 
        { 
            get => _isButtonEnabled; 
            private set
            {
                // Raising a change for StopCommand makes bindings read the property again, which
                // builds a new command whose CanExecute reads the updated flag.
                if (Set(ref _isButtonEnabled, value))
                    RaisePropertyChanged(() => StopCommand);
            }
        }

        public ProfitDetailID ID { get; }

        /// <summary>
        /// Reads and writes go to ID's SymbolID; AssignedFromImplementation never copies it, so
        /// after construction only this setter changes it.
        /// </summary>
        public string SymbolID 
        {
            get => ID.SymbolID;
            set => ID.SymbolID = value;
        }

        private string _symbolName;
        public string SymbolName 
        {
            get => _symbolName; 
            set
            {
                // A change of name, Status or HasTraded pushes true on
                // FilterRelatedPropertyNotifySequence, so listeners can decide again whether the
                // row passes the filter.
                if (Set(ref _symbolName, value))
                    _filterRelatedPropertyNotifySequence.OnNext(true);
            }
        }

        private double _validEntructedBid;
        public double ValidEntructedBid 
        {
            get => _validEntructedBid; 
            set => Set(ref _validEntructedBid, value);
        }

        private double _validEntructedAsk;
        public double ValidEntructedAsk
        {
            get => _validEntructedAsk;
            set => Set(ref _validEntructedAsk, value);
        }

        private double _bidDeal;
        public double BidDeal 
        {
            get => _bidDeal; 
            set => Set(ref _bidDeal, value);
        }

        private double _askDeal;
        public double AskDeal 
        {
            get => _askDeal; 
            set => Set(ref _askDeal, value);
        }

        private double _strategyPosition;
        public double StrategyPosition 
        { get => _strategyPosition;
            set
            {
                // Both position setters recompute HasTraded, but only when the value actually
                // changed.
                if (Set(ref _strategyPosition, value))
                    CalcuateHasTraded();
            }
        }
        
        private int _realPosition;
        public int RealPosition
        {
            get => _realPosition;
            set
            {
                if (Set(ref _realPosition, value))
                    CalcuateHasTraded();
            }

        }

        private decimal _intradayProfit;
        public decimal IntradayProfit 
        {
            get => _intradayProfit; 
            set => Set(ref _intradayProfit, value);
        }
        
        private ProfitExecuteState _state;
        public ProfitExecuteState Status
        {
            get => _state;
            set
            {
                if (Set(ref _state, value))
                    _filterRelatedPropertyNotifySequence.OnNext(true);
            }
        }

        private bool _isSelected;
        public bool IsSelected 
        { 
            get => _isSelected;
            set
            {
                if (Set(ref _isSelected, value))
                    _isSelectedNotifySequence.OnNext(value);
            }
        }

        private bool _hasTraded;
        public bool HasTraded
        {
            get => _hasTraded;
            set
            {
                if (Set(ref _hasTraded, value))
                    _filterRelatedPropertyNotifySequence.OnNext(true);
            }
        }
        

        /// <summary>
        /// Starts as true; later changes are published on FilteredNotifySequence.
        /// </summary>
        private bool _filtered = true;
        public bool Filtered
        {
            get => _filtered;
            set
            {
                if (Set(ref _filtered, value))
                    _filteredSequence.OnNext(value);
            }
        }
        
        private readonly Subject<ISymbolProfitData> _assignmentSequence = new Subject<ISymbolProfitData>();
        private readonly Subject<bool> _isStopEnabledSequence = new Subject<bool>();
        private readonly Subject<bool> _filterRelatedPropertyNotifySequence = new Subject<bool>();
        private readonly Subject<bool> _filteredSequence = new Subject<bool>();
        private readonly Subject<bool> _isSelectedNotifySequence = new Subject<bool>();
        private readonly CompositeDisposable _disposer = new CompositeDisposable();
        private RelayCommand _stopCommand;
        private SymbolProfitViewModel _viewModel;
        
        public IObservable<bool> FilterRelatedPropertyNotifySequence => _filterRelatedPropertyNotifySequence;
        public IObservable<bool> IsSelectedNotifySequence => _isSelectedNotifySequence;
        /// <summary>
        /// Subscribers first receive the IsStopEnabled value supplied by the lambda, then each
        /// change that the setter pushes.
        /// </summary>
        public IObservable<bool> IsStopEnabledSequence => _isStopEnabledSequence.StartWith(() => IsStopEnabled);
        public IObservable<bool> FilteredNotifySequence => _filteredSequence;
        public RelayCommand StopCommand
        {
            // Every read creates a new command. Its action runs asynchronously on the UI
            // dispatcher and does nothing if no dispatcher is set. IsRestartEnabled is checked
            // only when the action runs, which decides between Restart and Stop.
            get => _stopCommand = new RelayCommand
                (
                    () => { DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
                    {
                            if(IsRestartEnabled)
                                _viewModel.Restart(this);
                            else
                                _viewModel.Stop(this);
                    }); }, () => IsButtonEnabled
                );
        }

        public SymbolProfitRow(IStrategyProfitService profitService, SymbolProfitViewModel viewModel, bool defaultIsSelected, ProfitDetailID id)
        {
            _profitService = profitService;
            _viewModel = viewModel;
            ID = id;
            // Writing the field directly means the initial selection raises no notification and is
            // not pushed on IsSelectedNotifySequence.
            _isSelected = defaultIsSelected;
            // This must follow the assignment of _viewModel: its initial false value runs the
            // IsStopEnabled setter, which calls _viewModel.IsStrategyExecutingORWaiting.
            RxInitialization();
            _filterRelatedPropertyNotifySequence.DisposeBy(_disposer);
        }

        private IStrategyProfitService _profitService;
        private RelayCommand _modifyPositionCommand;
        private RelayCommand _addSymbolCommand;
        private RelayCommand _columnEditCommand;
        public RelayCommand ModifyPositionCommand
        {
            get
            {
                // Each read asks any existing command to re-query CanModifyPosition before
                // returning the lazily created command.
                _modifyPositionCommand?.RaiseCanExecuteChanged();
                return _modifyPositionCommand ?? (_modifyPositionCommand = new RelayCommand
                (ModifyPosition, CanModifyPosition));
            }
        }
        public void ModifyPosition()
        {
            // The parameterless overload is the command action and always passes isSymbolRestart
            // as false.
            this.ModifyPosition(false);
        }

        public void ModifyPosition(bool isSymbolRestart)
        {
            CustomPositionUtility.ModifyPositionWhileExecuting(this.ID.StrategyID, this.SymbolID, isSymbolRestart);
        }

        /// <summary>
        /// Returns true only when the cloned strategy exists, SymbolID is non-empty, the strategy
        /// is not both file-sourced and auto-syncing on position change, and its state is
        /// Executing.
        /// </summary>
        private bool CanModifyPosition()
        {
            var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(ID.StrategyID);

            if (strategy == null || string.IsNullOrEmpty(SymbolID))
                return false;

            if (strategy.TradeParameter.PositionSource == InitPositionSource.File
                && strategy.TradeParameter.IsAutoSyncWhilePositionChange
            )
                return false;
            
            if (strategy.State == StrategyState.Executing)
                return true;

            return false;
        }

        public RelayCommand AddSymbolCommand
        {
            get
            {
                _addSymbolCommand?.RaiseCanExecuteChanged();
                return _addSymbolCommand ?? (_addSymbolCommand = new RelayCommand
                (AddSymbol, CanAddSymbol));
            }

        }

        public RelayCommand ColumnEditCommand
        {
            get => _columnEditCommand = _columnEditCommand ?? new RelayCommand(() => _viewModel.ColumnEditCommand.Execute(null));

        }

        private void AddSymbol()
        {
            CustomPositionUtility.AddSymbolWhileExecuting(this.ID.StrategyID);
        }

        /// <summary>
        /// Returns true only for an existing strategy in the Executing state; a missing strategy is
        /// also logged.
        /// </summary>
        private bool CanAddSymbol()
        {
            var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(ID.StrategyID);
            if (strategy == null)
            {
                Logger.LogManager.Error("strategy null");
                return false;
            }

            if (strategy.State != StrategyState.Executing)
                return false;

            return true;
        }

        /// <summary>
        /// Copies nine values; SymbolID and ID are left unchanged. Each property setter raises its
        /// own notification only when the value differs, and the position setters also recompute
        /// HasTraded.
        /// </summary>
        private void AssignedFromImplementation(ISymbolProfitData data)
        {
            AskDeal = data.AskDeal;
            BidDeal = data.BidDeal;
            IntradayProfit = data.IntradayProfit;
            RealPosition = data.RealPosition;
            StrategyPosition = data.StrategyPosition;
            SymbolName = data.SymbolName;
            ValidEntructedAsk = data.ValidEntructedAsk;
            ValidEntructedBid = data.ValidEntructedBid;
            Status = data.Status;
        }

        private void RxInitialization()
        {
            // Subscribed before the stop-state pipeline, so the Subject notifies it first, and the
            // fields are copied before IsStopEnabled is derived from the same data.
            _assignmentSequence.Subscribe(AssignedFromImplementation);
            var setStopButtonEnableWithInitialState = _assignmentSequence
                .Select(i => i.Status)
                .Select
                (
                    symbolState =>
                        symbolState == ProfitExecuteState.Executing
                        || symbolState == ProfitExecuteState.Preparing
                );

            // The leading false sets the stop state once during construction, before any data
            // arrives. After that, each assignment maps Executing or Preparing to true and any
            // other status to false.
            Observable.Concat(Observable.Return(false), setStopButtonEnableWithInitialState).Subscribe(v => IsStopEnabled = v);
        }

        public event EditColumnEventHandler EditColumnEvent;

        private void CalcuateHasTraded()
        {
            // Example: StrategyPosition 0 and RealPosition 3 give true; only both being 0 gives
            // false.
            this.HasTraded = StrategyPosition != 0 || RealPosition != 0;
        }

        public void AssignedFrom(ISymbolProfitData data)
        {
            // Runs both subscribers synchronously, then asks the two commands to re-query their
            // strategy checks, since the strategy state may have changed with the new data.
            _assignmentSequence.OnNext(data);
            _addSymbolCommand?.RaiseCanExecuteChanged();
            _modifyPositionCommand?.RaiseCanExecuteChanged();
        }
        public void Dispose() => _disposer.Dispose();

        /// <summary>
        /// This is the same CompositeDisposable that Dispose disposes.
        /// </summary>
        public CompositeDisposable Disposer => _disposer;
    }
}
