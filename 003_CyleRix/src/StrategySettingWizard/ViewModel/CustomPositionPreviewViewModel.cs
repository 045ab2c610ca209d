/*
 * Backs a preview of a trading strategy's starting positions, switching between the AsScript,
 * AsInventory, LastExec and Default sources and keeping the shown rows, description texts and a
 * setting service in step with the selected source. Import loads a strategy into ModifiedArgs and
 * fires the imported subject. The Rx pipelines wired in the constructor then react to the source,
 * inventory, script and update-time subjects. LoadInventory fills rows for the current source and
 * account, ModifyCommand applies edits from the service's dialog, and Export writes the state back
 * into the strategy. Import must run before Source changes, ModifyCommand or LoadInventory,
 * because those read the stored strategy, and every subscription is owned by one
 * CompositeDisposable.
 */
#region NameSpace
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Script;
using BrideMex.Common.Trade;
using BrideMex.Utilities;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Performance;
using CyleRix.Properties;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Interface.TradeScriptService;
using CyleRix.StrategySettingWizard.Utility;
using JalriLia;
using Common = BrideMex.Common;
#endregion

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public partial class CustomPositionPreviewViewModel
        : ViewModelBase
    {
        private const int ResponsiveMinimum = 1;
        /// <summary>
        /// Row cap used by HandleSource's Take and by PreviewState; at int.MaxValue, Take keeps
        /// every row and any non-empty list counts as Responsive.
        /// </summary>
        private const int ResponsiveMaximum = int.MaxValue;

        /// <summary>
        /// Shape of the helper in HandleDescription that turns a string stream into one that starts
        /// empty and replays its latest value.
        /// </summary>
        private delegate IObservable<string> StringSequenceConverter(IObservable<string> s);

        #region InventoryLoadArgs
        /// <summary>
        /// Account id and spot flag set by ChangeAccount; ModifyCommand maps IsSpot to the Spot or
        /// Future trading type, and LoadInventory reads AccountID to detect an account switch.
        /// </summary>
        public class InventoryLoadArgs
            : IEquatable<InventoryLoadArgs>
        {
            /// <summary>
            /// Two instances are equal when both the account id and the spot flag match.
            /// </summary>
            public bool Equals(InventoryLoadArgs other)
            {
                return this.AccountID == other.AccountID
                    && this.IsSpot == other.IsSpot;
            }
            public string AccountID { get; set; } = string.Empty;
            public bool IsSpot { get; set; }
        }
        #endregion

        #region InnerSettingService
        /// <summary>
        /// Mutable implementation of ICustomPositionSettingService whose Data and Description
        /// streams are swapped by InitializeSettingService on every source change. Until then the
        /// streams are empty and Update is a do-nothing command.
        /// </summary>
        public class InnerSettingService
            : ICustomPositionSettingService
        {
            public IObservable<IList<ICustomPositionRowData>> Data { get; set; } = Observable.Empty<IList<ICustomPositionRowData>>();
            public IObservable<string> Description { get; set; } = Observable.Empty<string>();
            public IObservable<bool> IsLoading { get; set; } = Observable.Empty<bool>();
            public RelayCommand Update { get; set; } = new RelayCommand(() => { }, false);
            public string AsScriptMessage { get; set; } = string.Empty;
        }
        #endregion

        #region members
        /// <summary>
        /// Rows currently shown; only HandleSource's pipeline assigns them, through the DisplayRows
        /// setter.
        /// </summary>
        private IList<ICustomPositionRowData> _displayRows;
        private ICustomPositionService _service;
        private IBasicSettingService _basicSettingService;
        private RelayCommand _modifyCommand;
        private RelayCommand _updateCommand;
        private RelayCommand<string> _openAutoTradeHelp;
        /// <summary>
        /// Working copy of the position settings edited by this view model; replacing the object
        /// through the ModifiedArgs setter also drives the Source property.
        /// </summary>
        private CustomPositionArgs _modifiedArgs;
        private string _accountName;
        private ISymbolNameGetter _nameGetter;
        public int _count;
        private bool _isLoading;
        private CustomPositionSource _source;
        private string _description;
        private string _symbolTitleName;
        private InventoryLoadArgs _inventoryArgs;
        private string _asScriptMessage;
        private InnerSettingService _settingService;
        private bool _forceUpdate;
        private bool _isAutoExecuteSymbolHasPosition;
        private bool _isAutoExecuteSymbolHasPosition_AccountHolding;
        private bool _isAutoExecuteWhilePositionChange;
        private bool _isAutoSyncWhilePositionChange;
        /// <summary>
        /// True once edited last-execution rows differ from the previous ones; while set,
        /// LoadCustomPositionFromXS refuses to reload, so the edits are not overwritten. Import
        /// reads it from the strategy, and Export writes it back for LastExec.
        /// </summary>
        private bool _isPositionModified;
        private XSTradeStrategy _strategy;
        private bool _isNew;
        /// <summary>
        /// Account id the strategy had at Import; LoadInventory reloads last-execution records
        /// after an account switch only when the current account equals this one.
        /// </summary>
        private string _tmpAccount;
        /// <summary>
        /// Source seen by the previous LoadInventory, or by Import; when it differs from Source,
        /// LoadInventory takes its source-change branch and then updates it.
        /// </summary>
        private CustomPositionSource _preSource;
        /// <summary>
        /// Account id used by the previous LoadInventory; Import clears it to empty so the first
        /// load never takes the account-switch branch.
        /// </summary>
        private string _preAccount;
        private string _selectedPreExecuteStateItem;
        private List<TradePosition> _strategyPositionsAsInventory = new List<TradePosition>();
        private bool _editable = true;
        /// <summary>
        /// Fired by Import; each event restarts HandleSubset's combined listener for the new
        /// strategy.
        /// </summary>
        private readonly Subject<CustomPositionArgs> _strategyImported
            = new Subject<CustomPositionArgs>();
        /// <summary>
        /// Fired by ModifyCommand with the arguments returned from the edit dialog.
        /// </summary>
        private readonly Subject<CustomPositionArgs> _strategyModified
            = new Subject<CustomPositionArgs>();
        /// <summary>
        /// Carries the row list after a load or an edit; under LastExec, LoadInventory pushes
        /// CustomPositions here, not the inventory rows.
        /// </summary>
        private readonly Subject<IList<ICustomPositionRowData>> _inventoryChanged
            = new Subject<IList<ICustomPositionRowData>>();
        /// <summary>
        /// Emitted only by the Source setter, and only when the value actually changes.
        /// </summary>
        private readonly Subject<CustomPositionSource> _sourceChanged
            = new Subject<CustomPositionSource>();
        private readonly Subject<string> _scriptDescriptionChanged
            = new Subject<string>();
        /// <summary>
        /// Each timestamp is formatted for the description and also stored in
        /// ModifiedArgs.LastInventoryUpdateTime by HandleDescription.
        /// </summary>
        private readonly Subject<DateTime> _updateTimeChanged
            = new Subject<DateTime>();
        /// <summary>
        /// Starts as a stream that never fires and is replaced in HandleSubset; HandleSource and
        /// HandleDescription capture whatever value it holds when they run, so they must run after
        /// HandleSubset.
        /// </summary>
        private IObservable<IList<ICustomPositionRowData>> _customPositionChanged
            = Observable.Never<IList<ICustomPositionRowData>>();
        /// <summary>
        /// Signalled by UpdateCommand and by every Source change as a request to reload inventory.
        /// </summary>
        private readonly Subject<bool> _updateInventory
            = new Subject<bool>();
        private readonly Subject<InventoryLoadArgs> _inventoryArgsChanged
            = new Subject<InventoryLoadArgs>();
        /// <summary>
        /// Pushed from the IsLoading setter; exposed both as IsLoadingChanged and as the setting
        /// service's IsLoading.
        /// </summary>
        private readonly Subject<bool> _isLoadingSubject
            = new Subject<bool>();
        /// <summary>
        /// Fed by the Description setter; under AsInventory it becomes the setting service's
        /// Description stream.
        /// </summary>
        private readonly Subject<string> _descriptionChanged
            = new Subject<string>();
        private readonly Subject<string> _symbolTitleNameChanged
            = new Subject<string>();
        private readonly Subject<bool> _importedPreviewChanged
            = new Subject<bool>();
        /// <summary>
        /// Owns every subscription and replay or publish connection made by the Handle methods and
        /// InitializeSettingService.
        /// </summary>
        private CompositeDisposable _disposer = new CompositeDisposable();
        #endregion
        #region Property
        /// <summary>
        /// Pre-execution history settings (type, count, date), read from the strategy's
        /// ScriptSetting in Import and written back in Export.
        /// </summary>
        public PreExecuteInfo History { get; } = new PreExecuteInfo();
        public ObservableCollection<string> PreExecuteStateItems { get; set; }
        /// <summary>
        /// Maps the selected display text to History.Type; any other text leaves the type as it
        /// was, apart from the source check below.
        /// </summary>
        public string SelectedPreExecuteStateItem
        {
            get { return this._selectedPreExecuteStateItem; }
            set
            {
                // ModifiedArgs must already be set, because the check below dereferences it;
                // Import and the Source setter both assign it before using this setter.
                this.Set(ref this._selectedPreExecuteStateItem, value);
                if (value == Resources.PreExecuteState_Count)
                {
                    this.History.Type = PreExecuteState.Count;
                }
                else if (value == Resources.PreExecuteState_Date)
                {
                    this.History.Type = PreExecuteState.Date;
                }

                // Runs after the mapping on purpose: for any source other than AsScript the choice
                // is overridden with None, so selecting the date item while the source is LastExec
                // still leaves the type None.
                if(this.ModifiedArgs.Source != CustomPositionSource.AsScript)
                {
                    this.History.Type = PreExecuteState.None;
                }
            }
        }
        #endregion
        #region HandleSource
        /// <summary>
        /// Routes the row list of the current source into DisplayRows: AsScript, Default and
        /// unknown sources show an empty array, AsInventory shows inventory rows, and LastExec
        /// shows custom positions. Switch drops the previous source's stream on every change.
        /// </summary>
        private void HandleSource()
        {
            var empty = Observable.Return<IList<ICustomPositionRowData>>(new ICustomPositionRowData[0]);
            // The emitted list is ignored and PositionsAsInventory is re-read from ModifiedArgs at
            // emission time, so even when LoadInventory pushes CustomPositions under LastExec,
            // this stream yields the inventory rows.
            var inventory = this._inventoryChanged
                .Select(_ =>
                {
                    return this.ModifiedArgs.PositionsAsInventory;
                })
                .Replay(1)
                .Connect(this._disposer);
            // Both streams replay their latest list, so switching back to a source shows its last
            // rows at once instead of waiting for a new event.
            var custom = this._customPositionChanged
                .Replay(1)
                .Connect(this._disposer);

            (from s in this._sourceChanged
             select s switch
             {
                 CustomPositionSource.AsScript => empty,
                 CustomPositionSource.AsInventory => inventory,
                 CustomPositionSource.LastExec => custom,
                 _ => empty
             })
                .Switch()
                .Select(i => i.Take(ResponsiveMaximum).ToArray())
                .Subscribe(displayedData =>
                {
                    // Assigning through the setter also raises PreviewState, which is computed
                    // from these rows.
                    this.DisplayRows = displayedData;
                })
                .DisposeBy(this._disposer);
        }
        #endregion
        #region HandleSubset
        /// <summary>
        /// After each import, pairs the imported args, followed by every later modification, with
        /// the latest inventory event, and rebuilds ModifiedArgs from each pair. Because
        /// CombineLatest waits for both inputs, nothing flows until _inventoryChanged fires at
        /// least once after the import.
        /// </summary>
        private void HandleSubset()
        {
            var inventory = this._inventoryChanged;
            var strategyModified = this._strategyModified;
            var listener = this._strategyImported
                .Select(imp =>
                {
                    // StartWith seeds the stream with the imported args, so the first inventory
                    // event after an import already produces a pair.
                    return strategyModified.StartWith(imp)
                        .CombineLatest(inventory, Tuple.Create)
                        .Do(_ => { });
                })
                .Switch()
                .Publish()
                .Connect(this._disposer);
            // Ignores the pair and reads the current CustomPositions; the subscriber below is
            // attached before HandleSource and HandleDescription subscribe, so ModifiedArgs is
            // already rebuilt when this value is read.
            this._customPositionChanged = listener
                .Select(_ => this.ModifiedArgs.CustomPositions);
            listener
                .Subscribe(e =>
                {
                    var args = e.Item1;
                    var oldPositions = e.Item2;
                    // Positions are taken from the current ModifiedArgs rather than from the args,
                    // because ModifyCommand writes the edited rows there before firing
                    // _strategyModified; options and auto-execute flags come from the args.
                    var positions = this.ModifiedArgs.CustomPositions;                    
                    // Source is copied from the property, so the ModifiedArgs setter sees the same
                    // value and does not repeat the source-change path.
                    this.ModifiedArgs = new CustomPositionArgs
                    {
                        CustomPositions = positions,
                        PositionsAsInventory = this.ModifiedArgs.PositionsAsInventory,
                        Source = this.Source,
                        Option = args.Option,
                        IsEnabled = args.IsEnabled,
                        IsAutoExecuteSymbolHasPosition = args.IsAutoExecuteSymbolHasPosition,
                        IsAutoExecuteSymbolHasPosition_AccountHolding = args.IsAutoExecuteSymbolHasPosition_AccountHolding,
                        IsAutoExecuteWhilePositionChange = args.IsAutoExecuteWhilePositionChange
                    };
                })
                .DisposeBy(this._disposer);
        }
        #endregion
        #region HandleDescription
        /// <summary>
        /// Chooses the Description and SymbolTitleName texts for the current source. AsScript shows
        /// the latest script description and all other named sources show the last update time. The
        /// title is the plain symbol text for AsScript and Default, and a count for AsInventory and
        /// LastExec; for example, an inventory event with 3 rows formats SymbolTitleWithCount with
        /// 3.
        /// </summary>
        private void HandleDescription()
        {
            // Prepending an empty string makes a switch to a source with no event yet clear the
            // text instead of leaving the previous source's text in place.
            StringSequenceConverter makeSeq = seq => seq.StartWith(string.Empty).Replay(1).Connect(this._disposer);
            // Not prefixed, so switching to AsScript before any ChangeScript call leaves
            // Description at its previous value.
            var script = this._scriptDescriptionChanged.Replay(1).Connect(this._disposer);
            var updateTime = makeSeq(this._updateTimeChanged.Select(
                t =>
                {
                    // Four-digit year, month and day, then a 24-hour time with seconds.
                    var dt = t.ToString("yyyy/MM/dd HH:mm:ss");
                    // Runs once per timestamp whatever the source, because the replayed stream is
                    // connected at once; ModifiedArgs must be non-null when the update time fires.
                    this.ModifiedArgs.LastInventoryUpdateTime = t;
                    return string.Format(Resources.LastUpdateTime, dt);
                }));
            var customPositionCount = makeSeq(this._customPositionChanged
                .Select(i => i.Count())
                .Select(c => string.Format(Resources.SymbolTitleWithCount, c)));
            // Counts whatever list was pushed, which under LastExec is CustomPositions coming from
            // LoadInventory.
            var inventoryCount = makeSeq(this._inventoryChanged
                .Select(i => i.Count())
                .Select(c => string.Format(Resources.SymbolTitleWithCount, c)));
            // Starts with Source as it is when the constructor runs, then follows each change;
            // both pipelines below subscribe separately and each receives that first value.
            var source = this._sourceChanged
                .StartWith(Source);
            (from s in source
             select s switch
             {
                 CustomPositionSource.AsScript => script,
                 CustomPositionSource.AsInventory => updateTime,
                 CustomPositionSource.LastExec => updateTime,
                 CustomPositionSource.Default => updateTime,
                 _ => Observable.Return(string.Empty)
             })
                .Switch()
                .Subscribe(s =>
                {
                    Description = s;
                })
                .DisposeBy(this._disposer);
            (from s in source
             select s switch
             {
                 CustomPositionSource.AsScript => Observable.Return(Resources.Symbol),
                 CustomPositionSource.AsInventory => inventoryCount,
                 CustomPositionSource.LastExec => customPositionCount,
                 CustomPositionSource.Default => Observable.Return(Resources.Symbol),
                 _ => Observable.Return(string.Empty)
             })
                .Switch()
                .Subscribe(s =>
                {
                    this.SymbolTitleName = s;
                })
                .DisposeBy(this._disposer);
        }
        #endregion
 
        /// <summary>
        /// Builds the setting service handed to the edit dialog and re-points its Data and
        /// Description on every source change, so a reader fetching the streams gets the ones for
        /// the current source; a reader that kept an older stream keeps it.
        /// </summary>
        private void InitializeSettingService()
        {
            var serv = new InnerSettingService
            {
                Update = this.UpdateCommand,
                IsLoading = this._isLoadingSubject,
            };

            this._sourceChanged
                .Subscribe(source =>
                {
                    // public interface setting changed per selected source
                    switch (source)
                    {
                        case CustomPositionSource.AsScript:
                            // AsScript, Default and AsInventory all expose the raw inventory
                            // events as Data; Defer reads Description at subscription time rather
                            // than at switch time.
                            serv.Data = this._inventoryChanged
                                .Do(_ => { });
                            serv.Description
                                = Observable.Defer(
                                    () => Observable.Return(this.Description));
                            break;
                        case CustomPositionSource.Default:
                            serv.Data = this._inventoryChanged
                                .Do(_ => { });
                            serv.Description
                                = Observable.Defer(
                                    () => Observable.Return(this.Description));
                            // Default, AsInventory and LastExec also write the strategy's
                            // PositionSource here, so the strategy must be imported before the
                            // source changes.
                            this._strategy.TradeParameter.PositionSource = Common.Enums.InitPositionSource.BaseonPre;
                            break;
                        case CustomPositionSource.AsInventory:
                            {
                                serv.Data = this._inventoryChanged.Do(_ => { });
                                // Under AsInventory, Description follows every later change of the
                                // Description property, starting with its current text.
                                serv.Description = this._descriptionChanged.StartWith(() => this.Description);
                                this._strategy.TradeParameter.PositionSource = Common.Enums.InitPositionSource.BaseOnCurrent;
                            }
                            break;
                        case CustomPositionSource.LastExec:
                            {
                                // LastExec yields the CustomPositions held at the moment of
                                // subscription, not a live stream.
                                serv.Data = Observable.Defer(() => Observable.Return(this.ModifiedArgs.CustomPositions));
                                serv.Description
                                    = Observable.Defer(
                                        () => Observable.Return(this.Description));
                                this._strategy.TradeParameter.PositionSource = Common.Enums.InitPositionSource.BaseOnLastExec;
                            }
                            break;
                        default:
                            // Unknown sources are logged and get no rows and an empty description.
                            this._service.Log("[ERROR] Unknown CustomPositionSource Type!");
                            serv.Data = Observable.Return(new ICustomPositionRowData[0]);
                            serv.Description
                                 = Observable.Defer(
                                     () => Observable.Return(string.Empty));
                            break;
                    }
                })
                .DisposeBy(this._disposer);
            // Stored after the subscription is set up; no source change can occur before the
            // constructor ends, so the service never misses one.
            this._settingService = serv;

        }

        #region Constructor
        /// <summary>
        /// The Handle order matters: HandleSubset must come first, because it replaces
        /// _customPositionChanged, which HandleSource and HandleDescription capture.
        /// InitializeSettingService runs last and hands UpdateCommand to the service. The history
        /// choices are listed as the count item, then the date item.
        /// </summary>
        public CustomPositionPreviewViewModel(ICustomPositionService service, IBasicSettingService basicSettingService, ISymbolNameGetter nameGetter, bool forceUpdate = false)
        {
            this._service = service;
            this._basicSettingService = basicSettingService;
            this._nameGetter = nameGetter;
            this._forceUpdate = forceUpdate;
            this.PreExecuteStateItems = new ObservableCollection<string>();
            this.PreExecuteStateItems.Add(Resources.PreExecuteState_Count);
            this.PreExecuteStateItems.Add(Resources.PreExecuteState_Date);
            this.HandleSubset();
            this.HandleSource();
            this.HandleDescription();
            this.HandleInventoryLoadAndUpdate();
            this.InitializeSettingService();
        }
        #endregion

        #region Property
        /// <summary>
        /// Loaded by Import, overwritten by ModifyCommand, forced true for new strategies, and
        /// written back by Export under LastExec, or under AsScript and Default for new strategies.
        /// </summary>
        public bool IsAutoExecuteSymbolHasPosition
        {
            get => this._isAutoExecuteSymbolHasPosition;
            set => this.Set(ref this._isAutoExecuteSymbolHasPosition, value);
        }
        /// <summary>
        /// Written back by Export under AsInventory; new strategies reset it to false.
        /// </summary>
        public bool IsAutoExecuteSymbolHasPosition_AccountHolding
        {
            get => this._isAutoExecuteSymbolHasPosition_AccountHolding;
            set => this.Set(ref this._isAutoExecuteSymbolHasPosition_AccountHolding, value);
        }
        /// <summary>
        /// Written back by Export under AsInventory, or under AsScript and Default for new
        /// strategies.
        /// </summary>
        public bool IsAutoExecuteWhilePositionChange
        {
            get => this._isAutoExecuteWhilePositionChange;
            set => this.Set(ref this._isAutoExecuteWhilePositionChange, value);
        }

        /// <summary>
        /// Taken from the strategy rather than from the dialog args after ModifyCommand; written
        /// back under AsInventory.
        /// </summary>
        public bool IsAutoSyncWhilePositionChange
        {
            get => this._isAutoSyncWhilePositionChange;
            set => this.Set(ref this._isAutoSyncWhilePositionChange, value);
        }

        /// <summary>
        /// Set by Import; while true, source changes and Export reset the auto-execute flags to
        /// their defaults.
        /// </summary>
        public bool IsNew
        {
            get => this._isNew;
            set => this.Set(ref this._isNew, value);
        }
        /// <summary>
        /// Changing the source runs a fixed sequence: update ModifiedArgs, notify the pipelines,
        /// refresh both commands, request a reload, write the strategy's PositionSource and history
        /// type, and reset flags for new strategies. Assigning the same value does nothing, because
        /// Set returns false.
        /// </summary>
        public CustomPositionSource Source
        {
            get => this._source;
            set
            {
                if(this.Set(ref this._source, value))
                {
                    // Updated first so that _sourceChanged subscribers and the
                    // SelectedPreExecuteStateItem setter below see the new source; otherwise
                    // choosing AsScript would still force History.Type to None.
                    this.ModifiedArgs.Source = value;
                    this._sourceChanged.OnNext(value);
                    this.UpdateCommand.RaiseCanExecuteChanged();
                    this._updateInventory.OnNext(true);
                    this.ModifyCommand.RaiseCanExecuteChanged();
                    switch (this.Source)
                    {
                        case CustomPositionSource.AsScript:
                            // The SelectedPreExecuteStateItem setter runs its mapping even when
                            // the item is already selected, so AsScript always ends with
                            // History.Type set to Count.
                            this.SelectedPreExecuteStateItem = Resources.PreExecuteState_Count;
                            break;
                        case CustomPositionSource.LastExec:
                            //添加历史回测状态为none
                            this._strategy.TradeParameter.PositionSource = Common.Enums.InitPositionSource.BaseOnLastExec;
                            this.History.Type = PreExecuteState.None;
                            break;
                        case CustomPositionSource.AsInventory:
                            //添加历史回测状态为none
                            this._strategy.TradeParameter.PositionSource = Common.Enums.InitPositionSource.BaseOnCurrent;
                            this.History.Type = PreExecuteState.None;
                            break;
                        case CustomPositionSource.Default:
                            //添加历史回测状态为none
                            this._strategy.TradeParameter.PositionSource = Common.Enums.InitPositionSource.BaseonPre;
                            this.History.Type = PreExecuteState.None;
                            break;
                        default:
                            break;
                    }

                    // For new strategies: AsInventory clears the account-holding flag and LastExec
                    // sets the symbol-has-position flag. Both while-change flags become true on
                    // any change, including to AsScript or Default.
                    if(this.IsNew)
                    {
                        if(this.Source == CustomPositionSource.AsInventory)
                        {
                            this.IsAutoExecuteSymbolHasPosition_AccountHolding = false;
                        }else if(this.Source == CustomPositionSource.LastExec)
                        {
                            this.IsAutoExecuteSymbolHasPosition = true;
                        }
                        this.IsAutoExecuteWhilePositionChange = true;
                        this.IsAutoSyncWhilePositionChange = true;
                    }
                }
            }
        }

        /// <summary>
        /// Private setter; only HandleSource's pipeline assigns it.
        /// </summary>
        public IList<ICustomPositionRowData> DisplayRows
        {
            get => this._displayRows;
            private set
            {
                if(this.Set(ref this._displayRows, value))
                {
                    this.RaisePropertyChanged(() => this.PreviewState);
                }
            }
        }

        /// <summary>
        /// Null or empty rows give Default, and up to ResponsiveMaximum rows give Responsive; for
        /// example, 0 rows give Default and 5 rows give Responsive. Maximum is returned only above
        /// that cap.
        /// </summary>
        public CustomPositionPreviewState PreviewState
        {
            get
            {
                if(this.DisplayRows == null) { return CustomPositionPreviewState.Default; }
                var c = this.DisplayRows.Count();
                if(c <= 0) { return CustomPositionPreviewState.Default; }
                if(c <= ResponsiveMaximum) { return CustomPositionPreviewState.Responsive; }
                return CustomPositionPreviewState.Maximum;
            }
        }

        /// <summary>
        /// Created lazily on first access; the command parameter is passed straight to the basic
        /// setting service.
        /// </summary>
        public RelayCommand<string> OpenAutoTradeHelp => this._openAutoTradeHelp ?? (this._openAutoTradeHelp = new RelayCommand<string>(s =>
        {
            _basicSettingService.OpenAutoTradeHelp(s);
        }, false));

        /// <summary>
        /// Executing only requests a reload. The command is enabled only while not loading and with
        /// an AsInventory or LastExec source; the Source and IsLoading setters call
        /// RaiseCanExecuteChanged so bound controls re-query it.
        /// </summary>
        public RelayCommand UpdateCommand
            => this._updateCommand ?? (this._updateCommand = new RelayCommand(
                () =>
                {
                    this._updateInventory.OnNext(true);
                },
                () => {
                    return !IsLoading &&
                       (Source == CustomPositionSource.AsInventory
                        || Source == CustomPositionSource.LastExec);
                },
                false));

        /// <summary>
        /// Opens the edit dialog through the service and, on success, merges the returned rows into
        /// ModifiedArgs before notifying the pipelines. Without a chosen account, an empty account
        /// id with the Future trading type is used.
        /// </summary>
        public RelayCommand ModifyCommand
            => this._modifyCommand ?? (this._modifyCommand = new RelayCommand(
            () =>
            {
                if (this._inventoryArgs == null)
                {
                    this._inventoryArgs
                        = new InventoryLoadArgs
                        {
                            AccountID = "",
                            IsSpot = false
                        };
                }
                CustomPositionArgs args;
                var tp = this._inventoryArgs.IsSpot
                    ? Common.Enums.TradingType.Spot
                    : Common.Enums.TradingType.Future;
                // The setting service and the current ModifiedArgs go to the dialog; when it
                // reports failure, nothing below runs and all state stays unchanged.
                var isOk = this._service.Modify(
                    this._strategy,
                    this.SettingService,
                    this._accountName,
                    this._inventoryArgs.AccountID,
                    tp,
                    this.ModifiedArgs,
                    out args);
                if (isOk)
                {
                    // The current custom rows serve as the baseline in both branches, including
                    // for the inventory comparison.
                    var oldPositions = this.ModifiedArgs.CustomPositions;
                    switch (args.Source)
                    {
                        case CustomPositionSource.LastExec:
                            {
                                var positions = args.CustomPositions;
                                var isModified = false;
                                // ToDictionary needs unique SymbolID values in both lists; a
                                // duplicate symbol throws ArgumentException.
                                var dictOld = oldPositions.ToDictionary(p => p.SymbolID, p => p);
                                var dictNew = positions.ToDictionary(p => p.SymbolID, p => p);
                                // Flags a change for a new symbol, for a changed create time
                                // (which also clears FromLastExecution), or for a blank create
                                // time that gets filled in. For example, old rows {A, B} and new
                                // rows {A} with the same times pass this loop unflagged, and the
                                // removal check below then flags the missing B.
                                foreach (var pair in dictNew)
                                {
                                    var row = pair.Value;
                                    if (!dictOld.ContainsKey(pair.Key))
                                    {
                                        isModified = true;
                                    }
                                    else
                                    {
                                        var oldRow = dictOld[pair.Key];
                                        if (row.CreatePositionTime != oldRow.CreatePositionTime)
                                        {
                                            row.FromLastExecution = false;
                                            isModified = true;
                                        }
                                    }
                                    if (string.IsNullOrEmpty(row.CreatePositionTime))
                                    {
                                        var lastExectime = _strategy.LastExecuteTime;
                                        // .Date drops the time of day, so the filled value always
                                        // ends in 00:00:00.000; a never-run strategy, with
                                        // MinValue, uses today instead.
                                        row.CreatePositionTime = (lastExectime == DateTime.MinValue ? DateTime.Today : lastExectime.Date).ToString("yyyy/MM/dd HH:mm:ss.fff");
                                        isModified = true;
                                    }
                                }

                                foreach (var key in dictOld.Keys)
                                {
                                    if (!dictNew.ContainsKey(key))
                                    {
                                        isModified = true;
                                        break;
                                    }
                                }
                                // Written before _strategyModified fires, because HandleSubset's
                                // rebuild copies CustomPositions from ModifiedArgs, not from the
                                // args.
                                this.ModifiedArgs.CustomPositions = positions;
                                // Also resets to false when nothing differs, which lets
                                // LoadCustomPositionFromXS reload again.
                                _isPositionModified = isModified;
                            }
                            break;
                        case CustomPositionSource.AsInventory:
                            {
                                var pos = args.PositionsAsInventory;
                                // Inventory rows whose symbol matches a custom row with a
                                // different create time lose FromLastExecution; every match is
                                // checked, not just the first.
                                foreach (var p in pos)
                                {
                                    foreach (var o in oldPositions)
                                    {
                                        if (p.SymbolID == o.SymbolID && p.CreatePositionTime != o.CreatePositionTime)
                                        {
                                            p.FromLastExecution = false;
                                        }
                                    }
                                    //当没有手工填写建仓时间时默认为策略最后运行时间
                                    if (string.IsNullOrEmpty(p.CreatePositionTime))
                                    {
                                        if (_strategy.LastExecuteTime == DateTime.MinValue)
                                        {
                                            p.CreatePositionTime = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                                        }
                                        else
                                        {
                                            // Formatting to a date and parsing it back with the
                                            // invariant culture strips the time part, giving
                                            // midnight of the last execution day.
                                            DateTime d = DateTime.ParseExact(_strategy.LastExecuteTime.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture), "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                                            p.CreatePositionTime = d.ToString("yyyy/MM/dd HH:mm:ss.fff");
                                        }
                                    }
                                }
                                ModifiedArgs.PositionsAsInventory = pos;
                            }
                            break;
                    }
                    // Flags come from the dialog args, except auto-sync, which is read from the
                    // strategy.
                    this.IsAutoExecuteSymbolHasPosition = args.IsAutoExecuteSymbolHasPosition;
                    this.IsAutoExecuteSymbolHasPosition_AccountHolding = args.IsAutoExecuteSymbolHasPosition_AccountHolding;
                    this.IsAutoExecuteWhilePositionChange = args.IsAutoExecuteWhilePositionChange;
                    // The setting dialog writes the auto-sync choice into the same strategy, not into args.
                    this.IsAutoSyncWhilePositionChange = this._strategy.TradeParameter.IsAutoSyncWhilePositionChange;
                    // Fired after ModifiedArgs is edited; under LastExec the display refresh
                    // arrives through HandleSubset's pairing, while AsInventory also needs the
                    // explicit inventory event below so HandleSource re-reads
                    // PositionsAsInventory.
                    this._strategyModified.OnNext(args);
                    if (args.Source == CustomPositionSource.AsInventory)
                    {
                        this._inventoryChanged.OnNext(this.ModifiedArgs.PositionsAsInventory);
                    }
                }
            },
            () => {
                // Editing is allowed for every source, only blocked while loading.
                return !IsLoading;
            },
            false));


        /// <summary>
        /// Assigning a new object copies its Source into the Source property, which runs the full
        /// source-change path when the value differs. Writing ModifiedArgs.Source directly, as
        /// Import and Export do, bypasses this and leaves Source unchanged.
        /// </summary>
        public CustomPositionArgs ModifiedArgs
        {
            get => this._modifiedArgs
                ;
            private set
            {
                if(this.Set(ref this._modifiedArgs, value))
                {
                    this.Source = this._modifiedArgs.Source;
                }
            }
        }

        public int Count
        {
            get => this._count;
            set => this.Set(ref this._count, value);
        }

        public bool Editable
        {
            get => this._editable;
            set => this.Set(ref this._editable, value);
        }

        /// <summary>
        /// A change refreshes both commands' enabled state and is pushed to subscribers of
        /// IsLoadingChanged and of the setting service.
        /// </summary>
        public bool IsLoading
        {
            get => this._isLoading;
            private set
            {
                if(this.Set(ref this._isLoading, value))
                {
                    this.ModifyCommand.RaiseCanExecuteChanged();
                    this.UpdateCommand.RaiseCanExecuteChanged();
                    this._isLoadingSubject.OnNext(value);
                }
            }
        }
        public string Description
        {
            get => this._description;
            set
            {
                // Only a real change reaches _descriptionChanged, which drives the setting
                // service's Description under AsInventory.
                if(this.Set(ref this._description, value))
                {
                    this._descriptionChanged.OnNext(value);
                }
            }
        }

        public string SymbolTitleName
        {
            get => this._symbolTitleName;
            set
            {
                if(this.Set(ref this._symbolTitleName, value))
                {
                    this._symbolTitleNameChanged.OnNext(value);
                }
            }
        }
        /// <summary>
        /// Mirrored into the setting service, which the constructor creates before any caller can
        /// set this.
        /// </summary>
        public string AsScriptMessage
        {
            get => this._asScriptMessage;
            set
            {
                if(this.Set(ref this._asScriptMessage, value))
                {
                    this._settingService.AsScriptMessage = value;
                }
            }
        }


        public ICustomPositionSettingService SettingService => this._settingService;


        public IObservable<bool> IsLoadingChanged => this._isLoadingSubject;

        #endregion
        #region Public API
        /// <summary>
        /// Fills ModifiedArgs.CustomPositions from last-execution records and PositionsAsInventory
        /// from asInventory, normalising create times, then pushes the current source's rows and an
        /// update time. It takes one of four paths: no cloned strategy, source changed since the
        /// last load, account switched, or otherwise. The final line reads the account args, so
        /// ChangeAccount (or ModifyCommand) must have run first.
        /// </summary>
        public void LoadInventory(IList<ICustomPositionRowData> asInventory, DateTime dateTime)
        {
            // A null clone selects the first path, which returns early and leaves _preAccount
            // unchanged.
            var s = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategy.ID);

            // force loading from what XS provided
            if (s == null)
            {
                var ps = new List<TradePosition>();
                // Without braces, the if guards only the assignment; on a failed load, including
                // while positions are marked modified, CustomPositions keeps its previous rows.
                if (LoadCustomPositionFromXS(out ps))
                ModifiedArgs.CustomPositions = ps.Select(
                        pos =>
                            new CustomPositionRowData
                            {
                                Price = decimal.ToDouble(pos.Price),
                                Position = pos.Position,
                                SymbolID = pos.Symbol,
                                SymbolName = _nameGetter.GetSymbolName(pos.Symbol),
                                CreatePositionTime = pos.Entry == null
                                ? DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff")
                                : DateTime.Parse(pos.Entry).ToString("yyyy/MM/dd HH:mm:ss.fff"),
                                FromLastExecution = pos.FromLastExecution
                            })
                        .ToArray();
                // Stored by reference, so the loop below also fills blank times in the caller's
                // own rows.
                ModifiedArgs.PositionsAsInventory = asInventory;

                foreach (var p in asInventory)
                {
                    if (string.IsNullOrEmpty(p.CreatePositionTime))
                    {
                        p.CreatePositionTime = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                    }
                }
                // LastExec pushes the custom rows stamped with today, AsInventory pushes the
                // inventory rows stamped with dateTime, and other sources push nothing on this
                // path.
                if(this.Source == CustomPositionSource.LastExec)
                {
                    this._inventoryChanged.OnNext(this.ModifiedArgs.CustomPositions);
                    this._updateTimeChanged.OnNext(DateTime.Today);
                }else if(this.Source == CustomPositionSource.AsInventory)
                {
                    this._inventoryChanged.OnNext(this.ModifiedArgs.PositionsAsInventory);
                    this._updateTimeChanged.OnNext(dateTime);
                }
                return;
            }

            // Source differs from the previous load or from Import; this branch records the new
            // source at its end.
            if (_preSource != this.Source)
            {
                if(this.Source == CustomPositionSource.LastExec)
                {
                    List<TradePosition> ps = new List<TradePosition>();
                    if(this.LoadCustomPositionFromXS(out ps))
                    {
                        ModifiedArgs.CustomPositions =
                        ps.Select(
                            pos =>
                                new CustomPositionRowData
                                {
                                    Price = decimal.ToDouble(pos.Price),
                                    Position = pos.Position,
                                    SymbolID = pos.Symbol,
                                    SymbolName = _nameGetter.GetSymbolName(pos.Symbol),
                                    CreatePositionTime = pos.Entry == null
                                    ? DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff")
                                    : DateTime.Parse(pos.Entry).ToString("yyyy/MM/dd HH:mm:ss.fff"),
                                    FromLastExecution = pos.FromLastExecution
                                })
                            .ToArray();
                    }
                    this._inventoryChanged.OnNext(ModifiedArgs.CustomPositions);
                    this._updateTimeChanged.OnNext(DateTime.Today);
                    
                }else if(this.Source == CustomPositionSource.AsInventory)
                {
                    // Blank times default to midnight of the last execution day, or to today for a
                    // never-run strategy; the MinValue check reads the cloned strategy while the
                    // date comes from the stored strategy.
                    foreach (var p in asInventory)
                    {
                        //当没有手工填写建仓时间时默认为策略最后运行时间
                        if (string.IsNullOrEmpty(p.CreatePositionTime))
                        {
                            if (s.LastExecuteTime == DateTime.MinValue)
                            {
                                p.CreatePositionTime = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                            }
                            else
                            {
                                DateTime d = DateTime.ParseExact(_strategy.LastExecuteTime.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture), "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                                p.CreatePositionTime = d.ToString("yyyy/MM/dd HH:mm:ss.fff");
                            }
                        }
                    }
                    // The strategy's saved inventory positions have their parseable Entry
                    // rewritten in place to the millisecond format, then copied onto rows with the
                    // same symbol, overriding any default set above. An unparseable Entry is
                    // copied as it stands.
                    List<TradePosition> senderPs = _strategy.TradeParameter.InventoryTradePosition;
                    //防止DB中建仓时间与XSQQ时间有差异
                    foreach (var pos in senderPs)
                    {
                        DateTime time;
                        if (DateTime.TryParse(pos.Entry, out time))
                        {
                            pos.Entry = time.ToString("yyyy/MM/dd HH:mm:ss.fff");
                        }
                    }
                    ModifiedArgs.PositionsAsInventory = asInventory;
                    foreach (var p in this.ModifiedArgs.PositionsAsInventory)
                    {
                        foreach (var sender in senderPs)
                        {
                            if (p.SymbolID == sender.Symbol)
                            {
                                p.CreatePositionTime = sender.Entry;
                            }
                        }
                    }
                    this._inventoryChanged.OnNext(this.ModifiedArgs.PositionsAsInventory);
                    this._updateTimeChanged.OnNext(dateTime);
                }
                // Updated only here, so the next load with the same source takes one of the later
                // branches.
                _preSource = this.Source;
                
            }
            else 
            {
                // Taken when an earlier load recorded an account and the current one differs.
                if(!(string.IsNullOrEmpty(this._preAccount) || this._preAccount == this._inventoryArgs.AccountID))
                {
                    List<TradePosition> ps = new List<TradePosition>();
                    // Last-execution records are reloaded only for the account the strategy had at
                    // Import. For any other account, ps stays empty, so CustomPositions becomes an
                    // empty array and the LastExec view shows no rows.
                    if(this._tmpAccount == this._inventoryArgs.AccountID)
                    {
                        if(LoadCustomPositionFromXS(out ps))
                        {
                            ModifiedArgs.CustomPositions =
                            ps.Select(
                                pos =>
                                    new CustomPositionRowData
                                    {
                                        Price = decimal.ToDouble(pos.Price),
                                        Position = pos.Position,
                                        SymbolID = pos.Symbol,
                                        SymbolName = _nameGetter.GetSymbolName(pos.Symbol),
                                        CreatePositionTime = pos.Entry == null
                                        ? DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff")
                                        : DateTime.Parse(pos.Entry).ToString("yyyy/MM/dd HH:mm:ss.fff"),
                                        FromLastExecution = pos.FromLastExecution
                                    })
                                .ToArray();
                        }
                    }else
                    {
                        ModifiedArgs.CustomPositions =
                        ps.Select(
                            pos =>
                                new CustomPositionRowData
                                {
                                    Price = decimal.ToDouble(pos.Price),
                                    Position = pos.Position,
                                    SymbolID = pos.Symbol,
                                    SymbolName = _nameGetter.GetSymbolName(pos.Symbol),
                                    CreatePositionTime = pos.Entry == null
                                    ? DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff")
                                    : DateTime.Parse(pos.Entry).ToString("yyyy/MM/dd HH:mm:ss.fff"),
                                    FromLastExecution = pos.FromLastExecution
                                })
                            .ToArray();
                    }

                    foreach (var p in asInventory)
                    {
                        //当没有手工填写建仓时间时默认为策略最后运行时间
                        if (string.IsNullOrEmpty(p.CreatePositionTime))
                        {
                            if (s.LastExecuteTime == DateTime.MinValue)
                            {
                                p.CreatePositionTime = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                            }
                            else
                            {
                                DateTime d = DateTime.ParseExact(_strategy.LastExecuteTime.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture), "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                                p.CreatePositionTime = d.ToString("yyyy/MM/dd HH:mm:ss.fff");
                            }
                        }
                    }
                    List<TradePosition> senderPs = _strategy.TradeParameter.InventoryTradePosition;
                    //防止DB中建仓时间与XSQQ时间有差异
                    foreach (var pos in senderPs)
                    {
                        DateTime time;
                        if (DateTime.TryParse(pos.Entry, out time))
                        {
                            pos.Entry = time.ToString("yyyy/MM/dd HH:mm:ss.fff");
                        }
                    }
                    ModifiedArgs.PositionsAsInventory = asInventory;
                    foreach (var p in this.ModifiedArgs.PositionsAsInventory)
                    {
                        foreach (var sender in senderPs)
                        {
                            if (p.SymbolID == sender.Symbol)
                            {
                                p.CreatePositionTime = sender.Entry;
                            }
                        }
                    }
                    if(this.Source == CustomPositionSource.LastExec)
                    {
                        this._inventoryChanged.OnNext(this.ModifiedArgs.CustomPositions);
                        this._updateTimeChanged.OnNext(DateTime.Today);
                    }else if(this.Source == CustomPositionSource.AsInventory)
                    {

                        this._inventoryChanged.OnNext(this.ModifiedArgs.PositionsAsInventory);
                        this._updateTimeChanged.OnNext(dateTime);
                    }
                }else
                {
                    // Same source and account: when the clone is set to start from the last
                    // execution, the custom rows are rebuilt from fresh records.
                    if (s.TradeParameter.PositionSource == Common.Enums.InitPositionSource.BaseOnLastExec)
                    {
                        // Keeps the manual rows (FromLastExecution false) from the strategy's
                        // InitPosition, adds each record whose symbol is not yet present, and
                        // drops zero positions. For example, manual A(10) plus records B(5) and
                        // C(0) gives [A, B, C] and then [A, B].
                        if(_preSource == CustomPositionSource.LastExec)
                        {
                            List<TradePosition> lastPos = new List<TradePosition>();
                            if (LoadCustomPositionFromXS(out lastPos))
                            {
                                var posInit = this._strategy.TradeParameter.InitPosition;

                                var posLast = lastPos;
                                var posAdd = posInit.Where(pos => pos.FromLastExecution == false).ToList();
                                foreach (var pos in posLast)
                                {
                                    if (posAdd.FirstOrDefault(p => p.Symbol == pos.Symbol) == null)
                                    {
                                        posAdd.Add(pos);
                                    }
                                }
                                var poss = posAdd.Where(p => p.Position != 0).ToList();
                                ModifiedArgs.CustomPositions =
                                    poss.Select(
                                        pos =>
                                            new CustomPositionRowData
                                            {
                                                Price = decimal.ToDouble(pos.Price),
                                                Position = pos.Position,
                                                SymbolID = pos.Symbol,
                                                SymbolName = _nameGetter.GetSymbolName(pos.Symbol),
                                                CreatePositionTime = pos.Entry == null
                                        ? DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff")
                                        : DateTime.Parse(pos.Entry).ToString("yyyy/MM/dd HH:mm:ss.fff"),
                                                FromLastExecution = pos.FromLastExecution
                                            })
                                        .ToArray();
                            }
                        }
                        else
                        {
                            // With any other previous source, the records replace the custom rows
                            // as they are.
                            List<TradePosition> lastPos = new List<TradePosition>();
                            if (LoadCustomPositionFromXS(out lastPos))
                            {
                                ModifiedArgs.CustomPositions =
                                    lastPos.Select(
                                        pos =>
                                            new CustomPositionRowData
                                            {
                                                Price = decimal.ToDouble(pos.Price),
                                                Position = pos.Position,
                                                SymbolID = pos.Symbol,
                                                SymbolName = _nameGetter.GetSymbolName(pos.Symbol),
                                                CreatePositionTime = pos.Entry == null
                                        ? DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff")
                                        : DateTime.Parse(pos.Entry).ToString("yyyy/MM/dd HH:mm:ss.fff"),
                                                FromLastExecution = pos.FromLastExecution
                                            })
                                        .ToArray();
                            }
                        }  
                    }
                    foreach (var p in asInventory)
                    {
                        //当没有手工填写建仓时间时默认为策略最后运行时间
                        if (string.IsNullOrEmpty(p.CreatePositionTime))
                        {
                            if (s.LastExecuteTime == DateTime.MinValue)
                            {
                                p.CreatePositionTime = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                            }
                            else
                            {
                                DateTime d = DateTime.ParseExact(_strategy.LastExecuteTime.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture), "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                                p.CreatePositionTime = d.ToString("yyyy/MM/dd HH:mm:ss.fff");
                            }
                        }
                    }
                    List<TradePosition> senderPs = _strategy.TradeParameter.InventoryTradePosition;
                    //防止DB中建仓时间与XSQQ时间有差异
                    foreach (var pos in senderPs)
                    {
                        DateTime time;
                        if (DateTime.TryParse(pos.Entry, out time))
                        {
                            pos.Entry = time.ToString("yyyy/MM/dd HH:mm:ss.fff");
                        }
                    }
                    ModifiedArgs.PositionsAsInventory = asInventory;
                    foreach (var p in this.ModifiedArgs.PositionsAsInventory)
                    {
                        foreach (var sender in senderPs)
                        {
                            if (p.SymbolID == sender.Symbol)
                            {
                                p.CreatePositionTime = sender.Entry;
                            }
                        }
                    }
                    // Unlike the other branches, every source except LastExec, including AsScript
                    // and Default, pushes the inventory rows here.
                    if (this.Source == CustomPositionSource.LastExec)
                    {
                        this._inventoryChanged.OnNext(this.ModifiedArgs.CustomPositions);
                        this._updateTimeChanged.OnNext(DateTime.Today);
                    }
                    else
                    {
                        this._inventoryChanged.OnNext(this.ModifiedArgs.PositionsAsInventory);
                        this._updateTimeChanged.OnNext(dateTime);
                    }
                }
                
            }
            // Remembered for the next call's account-switch check; throws NullReferenceException
            // if no account args were ever set.
            _preAccount = this._inventoryArgs.AccountID;
        }

        /// <summary>
        /// The text appears as Description only while the source is AsScript, and it is replayed
        /// when switching back to it.
        /// </summary>
        public void ChangeScript(string scriptDescription)
        {
            this._scriptDescriptionChanged.OnNext(scriptDescription);
        }

        public void ChangeAccount(string accountID, bool isSpot, string accountName)
        {
            // Subscribers of _inventoryArgsChanged are notified before _accountName is updated, so
            // they still see the previous name.
            this._inventoryArgs = new InventoryLoadArgs
            {
                AccountID = accountID,
                IsSpot = isSpot
            };
            this._inventoryArgsChanged.OnNext(this._inventoryArgs);
            this._accountName = accountName;
        }
        /// <summary>
        /// While rows are marked modified, returns false with a null list so callers keep the
        /// edited rows. Otherwise it fetches the strategy's filled entry records, logs their
        /// symbols, and returns the fetch result; callers read the list only on true.
        /// </summary>
        private bool LoadCustomPositionFromXS(out List<TradePosition> tradePositions)
        {
            if (this._isPositionModified)
            {
                tradePositions = null;
                return false;
            }
            bool b = JalriLia.JalriLia.Instance.GetStrategyFilledEntryRecords(this._strategy.ID, out tradePositions);
            if (tradePositions != null)
            {
                BrideMex.Utilities.Logger.Logger.LogManager.Info($"CustomPostion GetStrategyFilledEntryRecords Symbols :{string.Join(",", tradePositions.Select(pos => pos.Symbol))}");
            }
            return b;

        }
        /// <summary>
        /// Queries the holding positions of the strategy's account and copies Entry from saved
        /// inventory positions with the same symbol; when several match, the last one wins. The
        /// queried objects are modified in place and returned.
        /// </summary>
        private async Task<IEnumerable<TradePosition>> LoadPositionSource()
        {
            var a = _strategy.TradeParameter.Account;
            IEnumerable<TradePosition> pos = null;
            pos = (await BrideMexMgr.Instance.XQTradeHelperWrapper.QueryHoldingPosition(a.AccountID, a.TradeType)).Positions;

            List<TradePosition> posInv = _strategy.TradeParameter.InventoryTradePosition;
            foreach (var p in pos)
            {
                foreach (var invp in posInv)
                {
                    if (p.Symbol == invp.Symbol)
                    {
                        p.Entry = invp.Entry;
                    }
                }
            }
            return pos;
        }

        /// <summary>
        /// Binds a strategy: derives the source, builds ModifiedArgs, restarts the pairing
        /// pipeline, loads flags and history, then resets the load trackers. The strategy field is
        /// set first because assigning ModifiedArgs runs the source-change path, which writes to
        /// it.
        /// </summary>
        public async void Import(XSTradeStrategy s, bool isNew = false)
        {
            this._strategy = s;
            this.IsNew = isNew;
            this._importedPreviewChanged.OnNext(true);
            var p = s.TradeParameter;
            _isPositionModified = p.IsPositionModified;

            // With init positions enabled, the stored PositionSource is converted; otherwise
            // BaseonPre or a new strategy gives Default, and anything else gives AsScript. For
            // example, disabled init positions with BaseOnCurrent on an existing strategy give
            // AsScript.
            var source =
                p.EnableInitPosition
                ? WizardStrategyBuilder.CustomPositionSource.Convert(p.PositionSource)
                : p.PositionSource == Common.Enums.InitPositionSource.BaseonPre || isNew
                    ? CustomPositionSource.Default
                    : CustomPositionSource.AsScript;
            // AsInventory rows come from the saved inventory positions and other sources from
            // InitPosition; Entry is copied without reformatting.
            var customPositions =
                source == CustomPositionSource.AsInventory
                    ? p.InventoryTradePosition.Select(
                        pos =>
                            new CustomPositionRowData
                            {
                                Price = decimal.ToDouble(pos.Price),
                                Position = pos.Position,
                                SymbolID = pos.Symbol,
                                SymbolName = _nameGetter.GetSymbolName(pos.Symbol),
                                CreatePositionTime = pos.Entry,
                                FromLastExecution = pos.FromLastExecution
                            })
                        .ToArray()
                    : p.InitPosition.Select(
                        pos =>
                            new CustomPositionRowData
                            {
                                Price = decimal.ToDouble(pos.Price),
                                Position = pos.Position,
                                SymbolID = pos.Symbol,
                                SymbolName = _nameGetter.GetSymbolName(pos.Symbol),
                                CreatePositionTime = pos.Entry,
                                FromLastExecution = pos.FromLastExecution
                            })
                        .ToArray();

            // Inventory rows start empty until LoadInventory supplies them.
            ModifiedArgs = new CustomPositionArgs
            {
                Source = source,
                Option = WizardStrategyBuilder.CustomPositionOption.Convert(p.EnableUpdatePosition),
                CustomPositions = customPositions,
                PositionsAsInventory = new CustomPositionRowData[0],
            };

            // Emitted after ModifiedArgs is set, so the restarted listener pairs these exact args
            // with the next inventory event.
            this._strategyImported.OnNext(ModifiedArgs);

            if (IsNew)
            {
                this.IsAutoExecuteSymbolHasPosition = true;
                this.IsAutoExecuteSymbolHasPosition_AccountHolding = false;
                this.IsAutoExecuteWhilePositionChange = true;
                this.IsAutoSyncWhilePositionChange = true;
            }else
            {
                this.IsAutoExecuteSymbolHasPosition = p.IsAutoExecSymbolHasPosition;
                this.IsAutoExecuteSymbolHasPosition_AccountHolding = p.IsAutoExecSymbolHasPosition_AccountHolding;
                this.IsAutoExecuteWhilePositionChange = p.IsAutoExecuteWhilePositionChange;
                this.IsAutoSyncWhilePositionChange = p.IsAutoSyncWhilePositionChange;
            }
            var scriptSetting = s.ScriptSetting;
            this.History.Enabled = true;
            // Disabled history in the script settings maps to None; otherwise the stored date type
            // is converted back.
            this.History.Type = scriptSetting.EnableHistory
                ? WizardStrategyBuilder.PreExecuteTime.ConvertBack(scriptSetting.DateType)
                : PreExecuteState.None;
            this.History.Count = scriptSetting.Days;
            this.History.Date = scriptSetting.Date;
            if(this.History.Type == PreExecuteState.None
                && !p.EnableInitPosition)
            {
                // Changes only ModifiedArgs.Source; the Source property keeps its value, so the
                // setting below forces the history type to None.
                this.ModifiedArgs.Source = CustomPositionSource.Default;
            }
            // Routed through the setter so the mapping and source check apply: the stored history
            // type survives only when ModifiedArgs.Source is AsScript, and None or unknown types
            // select the count item.
            SelectedPreExecuteStateItem = GetHistoryTypeString();
            // An empty previous account keeps the first LoadInventory out of the account-switch
            // branch, and the matching previous source keeps it out of the source-change branch.
            this._preAccount = string.Empty;
            this._preSource = this.Source;
            this._tmpAccount = p.Account.AccountID;
        }
        /// <summary>
        /// Writes positions, source, flags and history back into the strategy; any exception is
        /// caught and ignored, and values written before it stay in place.
        /// </summary>
        public void Export(XSTradeStrategy s)
        {
            try
            {
                var p = s.TradeParameter;
                if(this.History.Type == PreExecuteState.None
                    && !p.EnableInitPosition)
                {
                    // Only ModifiedArgs.Source changes; the branches below test the Source
                    // property.
                    this.ModifiedArgs.Source = CustomPositionSource.Default;
                }
                // AsInventory exports the inventory rows and every other source the custom rows; a
                // null Position or Price becomes 0. The query is deferred, so each ToList builds
                // new TradePosition objects.
                var custompositions =
                        (from row in
                             (Source == CustomPositionSource.AsInventory
                                 ? ModifiedArgs.PositionsAsInventory
                                 : ModifiedArgs.CustomPositions)
                         select new TradePosition
                         {
                             Symbol = row.SymbolID,
                             Position = row.Position ?? default(int),
                             Price = (decimal)(row.Price ?? default(double)),
                             FromLastExecution = row.FromLastExecution,
                             Entry = row.CreatePositionTime
                         });
                // Set for every source, including AsScript and Default, where init positions are
                // then disabled.
                p.InitPosition = custompositions.ToList();
                // Always derived from UpdateWhenDeal, whatever option ModifiedArgs holds.
                p.EnableUpdatePosition = WizardStrategyBuilder.CustomPositionOption.ConvertBack(CustomPositionOption.UpdateWhenDeal);
                var scriptSetting = s.ScriptSetting;
                // History stays off unless the source is AsScript with a history type other than
                // None.
                scriptSetting.EnableHistory = false;

                if (this.Source == CustomPositionSource.AsScript)
                {
                    if(IsNew)
                    {
                        p.IsAutoExecSymbolHasPosition = this.IsAutoExecuteSymbolHasPosition = true;
                        p.IsAutoExecSymbolHasPosition_AccountHolding = this.IsAutoExecuteSymbolHasPosition_AccountHolding = false;
                        p.IsAutoExecuteWhilePositionChange = this.IsAutoExecuteWhilePositionChange = true;
                        p.IsAutoSyncWhilePositionChange = this.IsAutoSyncWhilePositionChange = true;
                    }
                    p.EnableInitPosition = false; // we don't have any ideas about custom positions now
                    p.PositionSource = Common.Enums.InitPositionSource.BaseOnCurrent;
                    if (this.History.Type != PreExecuteState.None)
                    {
                        scriptSetting.EnableHistory = true;
                    }
                }
                else if (this.Source == CustomPositionSource.Default)
                {
                    if (IsNew)
                    {
                        p.IsAutoExecSymbolHasPosition = this.IsAutoExecuteSymbolHasPosition = true;
                        p.IsAutoExecSymbolHasPosition_AccountHolding = this.IsAutoExecuteSymbolHasPosition_AccountHolding = false;
                        p.IsAutoExecuteWhilePositionChange = this.IsAutoExecuteWhilePositionChange = true;
                        p.IsAutoSyncWhilePositionChange = this.IsAutoSyncWhilePositionChange = true;
                    }
                    p.EnableInitPosition = false;
                    p.PositionSource = Common.Enums.InitPositionSource.BaseonPre;
                }
                else
                {
                    if (this.Source == CustomPositionSource.AsInventory)
                    {
                        p.IsAutoExecSymbolHasPosition_AccountHolding = this.IsAutoExecuteSymbolHasPosition_AccountHolding;
                        p.IsAutoExecuteWhilePositionChange = this.IsAutoExecuteWhilePositionChange;
                        p.IsAutoSyncWhilePositionChange = this.IsAutoSyncWhilePositionChange;
                        p.InventoryTradePosition = custompositions.ToList();
                    }
                    else if (this.Source == CustomPositionSource.LastExec)
                    {
                        p.IsAutoExecSymbolHasPosition = this.IsAutoExecuteSymbolHasPosition;
                        p.IsPositionModified = this._isPositionModified;
                        // One list is shared by InitPosition and InventoryTradePosition.
                        p.InitPosition = p.InventoryTradePosition = custompositions.ToList();
                    }
                    p.EnableInitPosition = true;
                    // Only AsInventory and LastExec reach this point, so only those sources are
                    // converted back here.
                    p.PositionSource = WizardStrategyBuilder.CustomPositionSource.ConvertBack(this.Source);
                }
                // Written for every source; a null count is stored as -1.
                scriptSetting.DateType = WizardStrategyBuilder.PreExecuteTime.Convert(this.History.Type);
                scriptSetting.Days = this.History.Count ?? -1;
                scriptSetting.Date = this.History.Date;
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Stores the symbol group on the imported strategy, so Import must have run first.
        /// </summary>
        public void Update(string execSymbolIDs, Common.Enums.SymbolGroupType symbolGroupType)
        {
            this._strategy.SymbolGroupType = symbolGroupType;
            this._strategy.SymbolGroupID = execSymbolIDs;
        }
        #endregion

        #region helper
        /// <summary>
        /// None and unknown types both map to the count item, so the selection always holds one of
        /// the two listed texts.
        /// </summary>
        private string GetHistoryTypeString()
        {
            string res = "";
            switch (this.History.Type)
            {
                case PreExecuteState.None:
                    res = Resources.PreExecuteState_Count;
                    break;
                case PreExecuteState.Count:
                    res = Resources.PreExecuteState_Count;
                    break;
                case PreExecuteState.Date:
                    res = Resources.PreExecuteState_Date;
                    break;
                default:
                    res = Resources.PreExecuteState_Count;
                    break;
            }
            return res;
        }

        #endregion
    }
}
