/*
 * Backs the trade-settings step of a strategy wizard. It holds the real-trade account, safety
 * limits, default prices, auto-close, sound and cost options as bindable properties, and copies
 * them to and from an XSTradeStrategy through a TranslateRuleManager. The constructor builds the
 * settings objects and the account synchronizer, then wires reactive subscriptions over the
 * account and enabled state that switch editability and account errors; every subscription goes
 * into _disposer, which Dispose releases. InitializeFromStrategy signals a strategy change, runs
 * Forward and then rebuilds the sound lists from the strategy; ExportToStrategy runs Backward. The
 * sound path list and both combo lists are kept index-aligned.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using CyleRix.Properties;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Interface.TradeScriptService;
using CyleRix.StrategySettingWizard.Utility;
using BrideMex.Common;
using BrideMex.Utilities.MVVM;
using BrideMex.Common.Enums;
using BrideMex.Common.Trade;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using JalriLia;
using BrideMex.Utilities.Performance;
using System.IO;

using IExecutingSymbolServiceTypes = CyleRix.StrategySettingWizard.Interface.IExecutingSymbolServiceTypes;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class TradeScriptTradeSettingViewModel : ValidatedViewModelBase, ITradeScriptViewModel, IValidator, ITradeSettingInfo
    {
        #region 屬性
        public string StepTitle => Resources.TradeSetting;
        /// <summary>
        /// Pushed once at the start of InitializeFromStrategy; HandleErrorMessage clears all errors
        /// on it, and it is also handed to RealTradeSetting so that object can react to the same
        /// strategy switch.
        /// </summary>
        private Subject<bool> _strategyChangeSequence = new Subject<bool>();
        /// <summary>
        /// Owns the RealTradeSetting, the rule manager teardown and every subscription made in the
        /// Handle methods; Dispose disposes it all at once.
        /// </summary>
        private CompositeDisposable _disposer = new CompositeDisposable();
        public EnabledValue<RealTradeSetting> RealTrade
        {
            get => _realTrade;
            private set => Set(ref _realTrade, value);
        }
        private EnabledValue<RealTradeSetting> _realTrade;
        public EnabledValue<ShortLongSettings> StrategySafety
        {
            get => _strategySafety;
            private set => Set(ref _strategySafety, value);
        }
        private EnabledValue<ShortLongSettings> _strategySafety;

        public DefaultPrice DefaultBidPrice
        {
            get => _defaultBidPrice;
            private set => Set(ref _defaultBidPrice, value);
        }
        private DefaultPrice _defaultBidPrice;

        public DefaultPrice DefaultAskPrice
        {
            get => _defaultAskPrice;
            private set => Set(ref _defaultAskPrice, value);
        }
        private DefaultPrice _defaultAskPrice;

        public EnabledValue<AutoClosePositionSettings> AutoClosePosition
        {
            get => _autoClosePosition;
            private set => Set(ref _autoClosePosition, value);
        }
        private EnabledValue<AutoClosePositionSettings> _autoClosePosition;
        public EnabledValue<bool> IsSetBuySound { get; set; }
        public EnabledValue<int> BuySoundSelectedIndex { get; set; }
        public ObservableCollection<ComboBoxItem> BuySoundNames { get; set; } = new ObservableCollection<ComboBoxItem>();
        public EnabledValue<bool> IsSetSellSound { get; set; }
        public EnabledValue<int> SellSoundSelectedIndex { get; set; }
        public ObservableCollection<ComboBoxItem> SellSoundNames { get; set; } = new ObservableCollection<ComboBoxItem>();
        /// <summary>
        /// Filled by HandleDefaultPriceSelectionChanged with one entry per DefaultPriceType value;
        /// entry 1 is relabelled when the account turns futures or back.
        /// </summary>
        public EnabledValue<string>[] DefaultPriceSelections { get; set; }
        public EnabledValue<bool> TrySubstitutingLimitPriceForMarketPrice { get; set; }
        public bool PositionResetPerDayWhenBackTest
        {
            get => _positionResetPerDayWhenBackTest;
            set => Set(ref _positionResetPerDayWhenBackTest, value);
        }
        private bool _positionResetPerDayWhenBackTest;
        public int TradeCostDollar
        {
            get => _tradeCostDollar;
            set => Set(ref _tradeCostDollar, value);
        }
        int _tradeCostDollar;
        public double TradeCostPercentage
        {
            get => _tradeCostPercentage;
            set => Set(ref _tradeCostPercentage, value);
        }
        double _tradeCostPercentage;
        public TradeCostUnit Unit
        {
            get => _unit;
            set => Set(ref _unit, value);
        }
        TradeCostUnit _unit;
        private EnabledValue<BackTestSource> _modifyPositionAfterBackTest = new EnabledValue<BackTestSource>();
        public EnabledValue<BackTestSource> ModifyPositionAfterBackTest
        {
            get => _modifyPositionAfterBackTest;
            private set => Set(ref _modifyPositionAfterBackTest, value);
        }

        /// <summary>
        /// Created on first access so it captures _tradeSettingService as set by the constructor.
        /// </summary>
        public ICommand OpenUrl => _openUrl ?? (_openUrl = Commons.CreateOpenUrlCommand(_tradeSettingService));
        private ICommand _openUrl;
        private bool _isPartMode;
        #endregion

        private ITradeSettingService _tradeSettingService;
        private IUpdatableStrategy _strategy;
        private TranslateRuleManager<XSTradeStrategy, TradeScriptTradeSettingViewModel> _translateRuleManager;
        public bool AllowOrderPriceExceedLimits
        {
            get => _allowOrderPriceExceedLimits;
            set => Set(ref _allowOrderPriceExceedLimits, value);
        }
        private bool _allowOrderPriceExceedLimits;
        public TradeScriptTradeSettingViewModel()
        {
        }
        public TradeScriptTradeSettingViewModel(ITradeSettingService tradeSettingService, IUpdatableStrategy initialStrategy, bool isPartMode = false)
        {
            _tradeSettingService = tradeSettingService;
            _isPartMode = isPartMode;
            _strategy = initialStrategy;
            _soundManager = XSTradeSoundManager.SoundManager;
            // Must run before RealTradeSetting is built, because _synchronizer is passed into it
            // and would still be null otherwise.
            HandleAccountSynchronized();

            // The enabled getter is a lambda, so it reads RealTrade lazily; RealTrade is only
            // assigned on the next statement.
            RealTradeSetting realTrade = new RealTradeSetting(tradeSettingService, _strategyChangeSequence, () => RealTrade.IsEnabled, _synchronizer);
            RealTrade = new EnabledValue<RealTradeSetting>
            {
                Value = realTrade
            };
            realTrade.DisposeBy(_disposer);

            StrategySafety = new EnabledValue<ShortLongSettings>
            {
                IsEnabled = true,
                Value = new ShortLongSettings()
            };

            AutoClosePosition = new EnabledValue<AutoClosePositionSettings>
            {
                IsEnabled = false,
                Value = new AutoClosePositionSettings(),
            };

            BuySoundSelectedIndex = new EnabledValue<int>()
            {
                IsEnabled = false,
                Value = 0
            };
            IsSetBuySound = new EnabledValue<bool>()
            {
                IsEnabled = false,
                Value = false

            };
            SellSoundSelectedIndex = new EnabledValue<int>()
            {
                IsEnabled = false,
                Value = 0
            };
            IsSetSellSound = new EnabledValue<bool>()
            {
                IsEnabled = false,
                Value = false

            };
            TrySubstitutingLimitPriceForMarketPrice = new EnabledValue<bool>()
            {
                IsEnabled = false,
                Value = false
            };

            // Both getters are lambdas, so the rules always act on whatever _strategy.Strategy is
            // at the moment Forward or Backward runs.
            _translateRuleManager = new TranslateRuleManager<XSTradeStrategy, TradeScriptTradeSettingViewModel>(
                    () => _strategy.Strategy,
                    () => this);
            AddRules(_translateRuleManager);
            // Ties the rule manager's teardown to _disposer, so Dispose also releases it and nulls
            // the field.
            Disposable.Create(() =>
            {
                _translateRuleManager.Dispose();
                _translateRuleManager = null;
            }).DisposeBy(_disposer);

            HandleAccountChanged();
            HandleErrorMessage();
            HandleDefaultPriceSelectionChanged();
        }
        #region 介面實作
        /// <summary>
        /// A new observable is built on each access, so each subscriber gets its own chain over
        /// RealTrade's IsEnabled.
        /// </summary>
        public IObservable<bool> RealTradeEnabledSequence =>
            RealTrade.ObservePropertyWithInitial(vm => vm.IsEnabled).Do(i => { });
        public IObservable<Account> AccountSequence => RealTrade.Value.AccountSequence;
        IObservable<bool> ITradeSettingInfo.IsSpotSequence
        {
            get
            {
                // Only normal accounts pass the filter below; futures accounts then report spot
                // when the transaction is Normal, other accounts when the class is Stock, and both
                // branches are merged into one stream.
                var classSequence = RealTrade.Value.ObservePropertyWithInitial(vm => vm.Class);
                var transactionSequence = RealTrade.Value.ObservePropertyWithInitial(vm => vm.Transaction);
                var accountSimpleSeq = AccountSequence.Where(acc => acc.IsNormal);

                // CombineLatest emits nothing until a matching account has arrived, and after that
                // every transaction change re-emits with that account.
                var futureIsNormalSeq = accountSimpleSeq.Where(acc => acc.IsFutures)
                    .CombineLatest(transactionSequence, (_, t) => t)
                    .Select(i => i == TransactionType.Normal);
                var stockIsNormalSeq = accountSimpleSeq.Where(acc => !acc.IsFutures)
                    .CombineLatest(classSequence, (_, t) => t)
                    .Select(i => i == ClassType.Stock);
                return futureIsNormalSeq.Merge(stockIsNormalSeq).Do(_ => { });
            }
        }
        /// <summary>
        /// Forwards to the synchronizer; the returned bool is whatever TrySetSymbolData decides for
        /// the new symbol data.
        /// </summary>
        bool ITradeSettingInfo.SymbolDataChangeQuery(Interface.IExecutingSymbolServiceTypes.ExecutingSymbolData data) => _synchronizer.TrySetSymbolData(data);

        /// <summary>
        /// Hands the synchronizer the getter for symbol data and the setter it uses to push
        /// inventory text back out.
        /// </summary>
        void ITradeSettingInfo.SetSymbolDataProperty(Func<Interface.IExecutingSymbolServiceTypes.ExecutingSymbolData> getter, Action<string> setter)
        {
            _synchronizer.SymbolDataGetter = getter;
            _synchronizer.InventoryDataSetter = setter;
        }

        public string AccountErrorMessage
        {
            get { return _accountErrorMessage; }
            set { Set(ref _accountErrorMessage, value); }
        }

        /// <summary>
        /// Derives editability of the safety, auto-close and limit-price options from the
        /// real-trade switch and the selected account.
        /// </summary>
        void HandleAccountChanged()
        {
            var realTrade = RealTrade.Value;
            var enabledSequence = RealTradeEnabledSequence;
            var accountSequence = realTrade.AccountSequence;
            // An empty account counts as non-futures, so AccountIsFutures is false until a real
            // futures account is chosen.
            accountSequence
                .Select(i => i.IsEmpty ? false : i.IsFutures)
                .Subscribe(i => realTrade.AccountIsFutures = i)
                .DisposeBy(_disposer);
            // The safety maximums are editable only while real trading is on and the account is
            // normal.
            enabledSequence
                .CombineLatest(accountSequence, (enabled, account) => enabled && account.IsNormal)
                .Subscribe(b => StrategySafety.Value.IsMaximumEditable = b)
                .DisposeBy(_disposer);
            enabledSequence
                .CombineLatest(accountSequence,
                (enabled, account) =>
                {
                    var isEnabled = enabled && account.IsNormal;
                    var isFutures = account.IsFutures;
                    return new { Enabled = isEnabled, IsFutures = isFutures };
                }).Subscribe(e =>
                {
                    // With real trading on and a normal account the auto-close settings adapt to
                    // futures or stock; otherwise auto-close is switched off, not just greyed.
                    if (e.Enabled) AutoClosePosition.Value.ChangeAccountType(e.IsFutures);
                    else AutoClosePosition.IsEnabled = false;
                }).DisposeBy(_disposer);
            // Limit-for-market substitution is offered only for a normal stock account using ROD
            // while real trading is on; for example a normal stock account with ROD but real
            // trading off gives false, and a futures account gives false regardless.
            realTrade.ObserveMutipleProperty(new[] { "Commission", "Account" }).Select(setting =>
            {
                var isAccountNormal = setting.Account.IsNormal && !setting.Account.IsFutures;
                var isRod = setting.Commission == CommissionType.ROD;
                return isAccountNormal && isRod;
            }).CombineLatest(enabledSequence,
            (isStockAndROD, enabled) => isStockAndROD && enabled
            ).Subscribe(enabled => TrySubstitutingLimitPriceForMarketPrice.IsEnabled = enabled).DisposeBy(_disposer);
        }
        string _accountErrorMessage;
        /// <summary>
        /// Keeps one account error, keyed by this method's name, in sync with whether an account is
        /// selected while real trading is on.
        /// </summary>
        void HandleErrorMessage()
        {
            var realTradeEnabled = RealTrade.ObserveProperty(i => i.IsEnabled);
            IObservable<Account> accountSequence = RealTrade.Value.AccountSelections.SelectedValueSequence;
            // Switch re-targets on each toggle: with real trading off the stream is a constant
            // true, so no error is raised, and with it on it follows whether the selected account
            // is non-null and non-empty.
            var hasAccountSequence = realTradeEnabled.Select(on => on ? accountSequence.Select(i => i != null && !i.IsEmpty) : Observable.Return(true)).Switch();
            var errorMessage = Resources.AccountErrorMessage;
            var realTrade = RealTrade.Value;
            // DistinctUntilChanged means an error is added or removed only on a change of state,
            // not on every reselection.
            hasAccountSequence.DistinctUntilChanged().Subscribe(notEmpty =>
            {
                if (notEmpty)
                {
                    RemoveErrors(nameof(HandleErrorMessage));
                    AccountErrorMessage = "";
                }
                else
                {
                    AddError(errorMessage, nameof(HandleErrorMessage));
                    AccountErrorMessage = errorMessage;
                }
                // The RealTradeSetting gets the same message, an empty string when there is no
                // error.
                realTrade.ReplaceAccountError(AccountErrorMessage);
            }).DisposeBy(_disposer);
            // A new strategy starts with no errors and sets ErrorNotify to Observer.
            _strategyChangeSequence.Subscribe(_ =>
            {
                ClearAllErrors();
                ErrorNotify = ErrorNotifyState.Observer;
            }).DisposeBy(_disposer);
        }

        AccountInventorySynchronizer _synchronizer;
        /// <summary>
        /// Wires the synchronizer to read the current account and enabled state and to select an
        /// account by ID.
        /// </summary>
        void HandleAccountSynchronized()
        {
            _synchronizer = new AccountInventorySynchronizer(_tradeSettingService)
            {
                AccountGetter = () => RealTrade.Value.Account,
                RealTradeEnabled = () => RealTrade.IsEnabled,
                AccountSetter = accID => {
                    var selections = RealTrade.Value.AccountSelections;
                    // Finds the index of the first selection with a matching ID: for IDs A, B, C
                    // and accID B the flags are false, true, false, and TakeWhile stops after one,
                    // giving 1; with no match the count equals the list length, so the check below
                    // leaves the selection unchanged.
                    int index = selections.Selections.Select(i => i.ID == accID).TakeWhile(cond => !cond).Count();
                    if (index < selections.Selections.Count()) selections.Index = index;
                }
            };
        }
        /// <summary>
        /// Builds the default-price choices from the enum descriptions and keeps entry 1's label
        /// matched to the account type.
        /// </summary>
        void HandleDefaultPriceSelectionChanged()
        {
            DefaultPriceSelections =
                Enum.GetValues(typeof(DefaultPriceType))
                .Cast<DefaultPriceType>().Select(i => i.GetDescription()).Select(i => i.ToEnabledValue())
                .ToArray();
            // Only a non-empty futures account picks the ranged market price label; every other
            // account shows the plain market price label.
            AccountSequence.Select(i => i.IsFutures && !i.IsEmpty).DistinctUntilChanged().Subscribe(isFutures => DefaultPriceSelections[1].Value = isFutures ? Resources.RangedMarketPrice : Resources.DefaultPriceType_MarketPrice).DisposeBy(_disposer);
        }
        #endregion
        #region 音效設定
        /// <summary>
        /// Holds the full path of each sound; BuySoundNames and SellSoundNames have an item at the
        /// same index, and both selected indices index into all three.
        /// </summary>
        private List<string> _soundPaths = new List<string>();
        private XSTradeSoundManager _soundManager;


        /// <summary>
        /// Rebuilds the three sound lists from the saved list and makes sure the strategy's buy and
        /// sell sounds are present and selected.
        /// </summary>
        private void InitSoundSetting()
        {
            List<string> sounds = _soundManager.LoadSounds();

            // A null saved list is treated as empty, so only the strategy's sounds or the default
            // end up in the list.
            if (sounds == null)
            {
                sounds = new List<string>();
            }
            _soundPaths.Clear();
            BuySoundNames.Clear();
            SellSoundNames.Clear();
            foreach (string soundPath in sounds)
            {
                AddSound(soundPath);
            }

            // An empty stored path falls back to the default sound, which is then added if
            // missing, so IndexOf below finds it.
            string buySoundPath = _strategy.Strategy.TradeParameter.SoundSetting.BuySoundPath;
            if (string.IsNullOrEmpty(buySoundPath))
            {
                buySoundPath = Properties.Resources.DefaultSound;
            }
            if (-1 == _soundPaths.IndexOf(buySoundPath))
            {
                // Added as Buy so that any eviction inside AddSound keeps the currently selected
                // sell sound.
                AddSound(buySoundPath, _addSoundType.Buy);
            }
            BuySoundSelectedIndex.Value = _soundPaths.IndexOf(buySoundPath);
            string sellSoundPath = _strategy.Strategy.TradeParameter.SoundSetting.SellSoundPath;
            if (string.IsNullOrEmpty(sellSoundPath))
            {
                sellSoundPath = Properties.Resources.DefaultSound;
            }
            if (-1 == _soundPaths.IndexOf(sellSoundPath))
            {
                AddSound(sellSoundPath, _addSoundType.Sell);
            }
            SellSoundSelectedIndex.Value = _soundPaths.IndexOf(sellSoundPath);
        }

        /// <summary>
        /// Lets the user pick a wav file, adds it if new and selects it for buying; cancelling the
        /// dialog changes nothing.
        /// </summary>
        private void AddBuySound()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = _soundManager.SoundDefaultFolder;
            dialog.Filter = "wav files (*.wav)|*.wav";
            if (dialog.ShowDialog() == true)
            {
                string tempPath = dialog.FileName;
                if (!_soundPaths.Contains(tempPath))
                {
                    AddSound(tempPath, _addSoundType.Buy);
                }
                // Selects by IndexOf rather than by the last index, because the file may already
                // be in the list or entries may have been evicted.
                BuySoundSelectedIndex.Value = _soundPaths.IndexOf(tempPath);
            }
        }

        /// <summary>
        /// Same as AddBuySound but for the sell selection.
        /// </summary>
        private void AddSellSound()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = _soundManager.SoundDefaultFolder;
            dialog.Filter = "wav files (*.wav)|*.wav";
            if (dialog.ShowDialog() == true)
            {
                string tempPath = dialog.FileName;
                if (!_soundPaths.Contains(tempPath))
                {
                    AddSound(tempPath, _addSoundType.Sell);
                }
                SellSoundSelectedIndex.Value = _soundPaths.IndexOf(tempPath);
            }
        }

        /// <summary>
        /// Tells AddSound which current selection to protect during eviction; Both protects either
        /// one.
        /// </summary>
        private enum _addSoundType
        {
            Buy,
            Sell,
            Both
        }

        /// <summary>
        /// Evicts entries while the list is at the manager's maximum, then appends the path to all
        /// three lists if it is not already there.
        /// </summary>
        private void AddSound(string addSoundPath, _addSoundType addSoundType = _addSoundType.Both)
        {
            // Entry 0 is never evicted; entry 1 goes unless it is a sound the caller wants kept,
            // in which case entry 2 goes. Example with maximum 5, paths d, a, b, c, e, sell
            // selecting a and adding for Buy: entry 1 is the sell sound, so b is removed and the
            // new path appended.
            while (_soundPaths.Count >= _soundManager.MaxSoundCount)
            {
                // A selected index that is out of range falls back to entry 0, which is never
                // evicted, so only in-range selections influence the choice.
                string currentBuySoundPath = _soundPaths[BuySoundSelectedIndex.Value >= 0 && BuySoundSelectedIndex.Value < _soundPaths.Count ? BuySoundSelectedIndex.Value : 0];
                string currentSellSoundPath = _soundPaths[SellSoundSelectedIndex.Value >= 0 && SellSoundSelectedIndex.Value < _soundPaths.Count ? SellSoundSelectedIndex.Value : 0];
                int deleteIndex = 1;
                switch (addSoundType)
                {
                    case _addSoundType.Both:
                        if (_soundPaths[1] == currentBuySoundPath || _soundPaths[1] == currentSellSoundPath)
                        {
                            deleteIndex = 2;
                        }
                        break;
                    case _addSoundType.Buy:
                        if (_soundPaths[1] == currentSellSoundPath)
                        {
                            deleteIndex = 2;
                        }
                        break;
                    case _addSoundType.Sell:
                        if (_soundPaths[1] == currentBuySoundPath)
                        {
                            deleteIndex = 2;
                        }
                        break;
                    default:
                        break;
                }
                // The three collections are removed at the same index so they stay aligned; the
                // selected indices are not shifted here, and callers reselect the added path with
                // IndexOf.
                _soundPaths.RemoveAt(deleteIndex);
                BuySoundNames.RemoveAt(deleteIndex);
                SellSoundNames.RemoveAt(deleteIndex);
            }
            if (!_soundPaths.Contains(addSoundPath))
            {
                _soundPaths.Add(addSoundPath);

                // Each list gets its own ComboBoxItem, since a WPF element can only have one
                // parent and cannot appear in both combo boxes.
                ComboBoxItem buySoundPath = new ComboBoxItem()
                {
                    Content = Path.GetFileName(addSoundPath),
                    ToolTip = addSoundPath,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                BuySoundNames.Add(buySoundPath);

                ComboBoxItem sellSoundPath = new ComboBoxItem()
                {
                    Content = Path.GetFileName(addSoundPath),
                    ToolTip = addSoundPath,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                SellSoundNames.Add(sellSoundPath);
            }
        }
        #endregion

        public void Dispose() => _disposer.Dispose();

        /// <summary>
        /// Reports at most the first current error; with no errors the result is empty.
        /// </summary>
        ValidateResult IValidator.Validate()
        {
            var oldErrors = HasErrors ? Errors.ToArray() : new string[] { };
            var result = new ValidateResult();
            result.Errors.AddRange(oldErrors.Take(1));
            return result;
        }

        #region 策略設定轉換

        /// <summary>
        /// Order matters: the change signal clears old errors before Forward fills the view model,
        /// and InitSoundSetting runs last because it reads the sound paths straight from the
        /// strategy.
        /// </summary>
        public void InitializeFromStrategy(bool isNew)
        {
            _strategyChangeSequence.OnNext(true);
            _translateRuleManager.Forward();
            InitSoundSetting();
        }
        public void ExportToStrategy() => _translateRuleManager.Backward();

        /// <summary>
        /// Each rule pairs a strategy-to-view-model delegate with its reverse; the rules cover
        /// account, default prices, sounds, safety limits and price-limit permission.
        /// </summary>
        private static void AddRules(TranslateRuleManager<XSTradeStrategy, TradeScriptTradeSettingViewModel> ruleManager)
        {
            ruleManager.AddRule(
            (strategy, vm) =>
            {
                // The enabled flag and the other strategy reads below go through
                // Commons.DefaultIfException.
                vm.RealTrade.IsEnabled = Commons.DefaultIfException(() => strategy.TradeParameter.Account.EnableRealDeal, null);
                var account = vm.RealTrade.Value;
                var settingAccount = strategy.TradeParameter.Account;
                var accountData = new Account
                {
                    ID = settingAccount.AccountID,
                    Name = settingAccount.AccountName,
                    IsFutures = settingAccount.AccountType == TradeAccountType.Futures
                };
                account.ImportAccount(accountData);
                account.Commission = WizardStrategyBuilder.Commission.ConvertBack(Commons.DefaultIfException(() => settingAccount.Condition, null));
                var tradeType = Commons.DefaultIfException(() => settingAccount.TradeType, null);
                // Stock maps to Normal transaction and Stock class, Loan to DayTrade and Loan
                // class; any other trade type leaves both as they were.
                switch (tradeType)
                {
                    case TradingType.Stock:
                        account.Transaction = TransactionType.Normal;
                        account.Class = ClassType.Stock;
                        break;
                    case TradingType.Loan:
                        account.Transaction = TransactionType.DayTrade;
                        account.Class = ClassType.Loan;
                        break;
                }
            },
            (vm, strategy) =>
            {
                var account = vm.RealTrade.Value;
                var selectedItem = account.AccountSelections.SelectedValue;
                var enableRealTrade = vm.RealTrade.IsEnabled;
                // With no account selected, the whole account setting is replaced by a new one
                // carrying only the enabled flag, so any other values it held are dropped.
                if (selectedItem.State == AccountState.NoAccount)
                {
                    strategy.TradeParameter.Account = new TradeAccountSetting { EnableRealDeal = enableRealTrade };
                    return;
                }
                // Day trading is read from Transaction for futures and from Class for stock,
                // matching the forward mapping; for example a stock account with Class Loan is
                // saved as TradingType.Loan.
                var isDayTrade = false;
                if (selectedItem.IsFutures)
                {
                    if (account.Transaction == TransactionType.DayTrade) isDayTrade = true;
                }
                else
                {
                    if (account.Class == ClassType.Loan) isDayTrade = true;
                }
                var accountID = selectedItem.ID;
                var accountType = selectedItem.IsFutures ? TradeAccountType.Futures : TradeAccountType.Stock;
                var condition = WizardStrategyBuilder.Commission.Convert(account.Commission);
                var tradeType = isDayTrade ? TradingType.Loan : TradingType.Stock;
                var settingAccount = strategy.TradeParameter.Account;
                settingAccount.AccountID = accountID;
                settingAccount.AccountType = accountType;
                settingAccount.Condition = condition;
                settingAccount.EnableRealDeal = enableRealTrade;
                settingAccount.TradeType = tradeType;
            });

            ruleManager.AddRule(
                (strategy, vm) =>
                {
                    var price = strategy.TradeParameter.DefaultDeal;
                    vm.DefaultBidPrice = WizardStrategyBuilder.PriceDealSetting.ConvertBack(price.BuyPrice);
                    vm.DefaultAskPrice = WizardStrategyBuilder.PriceDealSetting.ConvertBack(price.SellPrice);

                },
                (vm, strategy) =>
                {
                    var price = strategy.TradeParameter.DefaultDeal;
                    price.BuyPrice = WizardStrategyBuilder.PriceDealSetting.Convert(vm.DefaultBidPrice);
                    price.SellPrice = WizardStrategyBuilder.PriceDealSetting.Convert(vm.DefaultAskPrice);
                });

            ruleManager.AddRule(
                (strategy, vm) =>
                {
                    // Only the on/off flags are read here; the sound paths themselves are loaded
                    // by InitSoundSetting.
                    var sound = strategy.TradeParameter.SoundSetting;
                    vm.IsSetBuySound.Value = sound.IsSetBuySound;
                    vm.IsSetSellSound.Value = sound.IsSetSellSound;
                    
                },
                (vm, strategy) =>
                {
                    strategy.TradeParameter.SoundSetting.IsSetBuySound = vm.IsSetBuySound.Value;
                    strategy.TradeParameter.SoundSetting.IsSetSellSound = vm.IsSetSellSound.Value;
                    // An out-of-range selection, such as -1 when nothing is selected, saves the
                    // default sound instead of throwing.
                    if (vm.BuySoundSelectedIndex.Value >= 0 && vm.BuySoundSelectedIndex.Value < vm._soundPaths.Count)
                    {
                        strategy.TradeParameter.SoundSetting.BuySoundPath = vm._soundPaths[vm.BuySoundSelectedIndex.Value];
                    }
                    else
                    {
                        strategy.TradeParameter.SoundSetting.BuySoundPath = Properties.Resources.DefaultSound;
                    }
                    if (vm.SellSoundSelectedIndex.Value >= 0 && vm.SellSoundSelectedIndex.Value < vm._soundPaths.Count)
                    {
                        strategy.TradeParameter.SoundSetting.SellSoundPath = vm._soundPaths[vm.SellSoundSelectedIndex.Value];
                    }
                    else
                    {
                        strategy.TradeParameter.SoundSetting.SellSoundPath = Properties.Resources.DefaultSound;
                    }

                    // Persists the current sound list, evictions included, through the shared
                    // sound manager.
                    XSTradeSoundManager.SoundManager.SaveSounds(vm._soundPaths.ToList());
                });


            ruleManager.AddRule(
                (strategy, vm) =>
                {
                    // Converts one stored limit and raises any value of zero or less to
                    // ShortLongSettings.ShortLongMinimum; a stored 0 therefore shows as that
                    // minimum.
                    Func<Func<int>, EnabledValue<int>> read = input =>
                    {
                        var value = WizardStrategyBuilder.SecurityValue.ConvertBack(Commons.DefaultIfException(input, null));
                        if (value.Value <= 0)
                        {
                            value.Value = ShortLongSettings.ShortLongMinimum;
                        }
                        return value;
                    };
                    var security = Commons.DefaultIfException(() => strategy.TradeParameter.SecuritySetting, null);
                    var account = Commons.DefaultIfException(() => strategy.TradeParameter.Account, null);
                    var safety = vm.StrategySafety.Value;
                    vm.StrategySafety.IsEnabled = security.EnableSecuritySetting;
                    safety.SafetyState = WizardStrategyBuilder.LongShort.ConvertBack(Commons.DefaultIfException(() => security.LongShort, null));
                    safety.SingleSymbolMaxTradeTimesPerDay = read(() => security.MaxEntryPerSymbolDay);
                    safety.SingleSymbolMaxPositionChangePerMinute = read(() => security.MaxPositionChangePerMinute);
                    safety.SingleSymbolMaxPosition = read(() => security.MaxPositionPerSymbol);
                    safety.StrategyMaxPosition = read(() => security.MaxStrategyPosition);
                    safety.MaxSymbolCount = read(() => security.MaxSymbols);
                    safety.SingleSymbolTotalMaximumPerDay = read(() => security.MaxDailyTradeAmountPerSymbol);
                    safety.StrategyTotalMaximumPerDay = read(() => security.MaxDailyTradeAmount);
                    // The view model keeps the inverse flag: a strategy that stops on network
                    // error shows ContinueOnNetworkError as false.
                    safety.ContinueOnNetworkError = !Commons.DefaultIfException(() => account.StopOnNetworkError, null);
                    vm.TrySubstitutingLimitPriceForMarketPrice.Value = strategy.TradeParameter.Account.TrySubstitutingLimitPriceForMarketPrice;
                    // Computed from the stored account, matching the live rule in
                    // HandleAccountChanged: enabled only for a real-deal stock account with ROD.
                    vm.TrySubstitutingLimitPriceForMarketPrice.IsEnabled =
                    account.EnableRealDeal
                    && account.AccountType == TradeAccountType.Stock
                    && account.Condition == TradeCondition.ROD;
                },
                (vm, strategy) =>
                {
                    var security = strategy.TradeParameter.SecuritySetting;
                    var account = strategy.TradeParameter.Account;
                    var safety = vm.StrategySafety.Value;
                    security.EnableSecuritySetting = vm.StrategySafety.IsEnabled;
                    security.LongShort = WizardStrategyBuilder.LongShort.Convert(safety.SafetyState);
                    security.MaxEntryPerSymbolDay = WizardStrategyBuilder.SecurityValue.Convert(safety.SingleSymbolMaxTradeTimesPerDay);
                    security.MaxPositionChangePerMinute = WizardStrategyBuilder.SecurityValue.Convert(safety.SingleSymbolMaxPositionChangePerMinute);
                    security.MaxPositionPerSymbol = WizardStrategyBuilder.SecurityValue.Convert(safety.SingleSymbolMaxPosition);
                    security.MaxStrategyPosition = WizardStrategyBuilder.SecurityValue.Convert(safety.StrategyMaxPosition);
                    security.MaxSymbols = WizardStrategyBuilder.SecurityValue.Convert(safety.MaxSymbolCount);
                    security.MaxDailyTradeAmountPerSymbol = WizardStrategyBuilder.SecurityValue.Convert(safety.SingleSymbolTotalMaximumPerDay);
                    security.MaxDailyTradeAmount = WizardStrategyBuilder.SecurityValue.Convert(safety.StrategyTotalMaximumPerDay);
                    account.StopOnNetworkError = !safety.ContinueOnNetworkError;
                    // Saved as true only when the option is both offered and checked, so a hidden
                    // but ticked box is stored as false.
                    strategy.TradeParameter.Account.TrySubstitutingLimitPriceForMarketPrice =
                        vm.TrySubstitutingLimitPriceForMarketPrice.IsEnabled && vm.TrySubstitutingLimitPriceForMarketPrice.Value;
                });

            ruleManager.AddRule(
                (strategy, vm) =>
                {
                    vm.AllowOrderPriceExceedLimits = strategy.TradeParameter.AllowOrderPriceExceedLimits;
                },
                (vm, strategy) =>
                {
                    strategy.TradeParameter.AllowOrderPriceExceedLimits = vm.AllowOrderPriceExceedLimits;
                });
        }
        #endregion

        #region 事件
        private RelayCommand _addBuySound;
        /// <summary>
        /// Each command is created on first access and reused afterwards.
        /// </summary>
        public RelayCommand AddBuySoundCommand
        {
            get
            {
                if (_addBuySound == null)
                {
                    _addBuySound = new RelayCommand(() => AddBuySound(), false);
                }
                return _addBuySound;
            }
        }
        private RelayCommand _addSellSound;
        public RelayCommand AddSellSoundCommand
        {
            get
            {
                if (_addSellSound == null)
                {
                    _addSellSound = new RelayCommand(() => AddSellSound(), false);
                }
                return _addSellSound;
            }
        }
        private RelayCommand _playBuySound;
        public RelayCommand PlayBuySoundCommand
        {
            get
            {
                if (_playBuySound == null)
                {
                    _playBuySound = new RelayCommand(() =>
                    {
                        // An out-of-range selection plays nothing; otherwise the path is queued
                        // with the strategy ID and a buy tag.
                        if (BuySoundSelectedIndex.Value >= 0 && BuySoundSelectedIndex.Value < _soundPaths.Count)
                        {
                            string soundPath = _soundPaths[BuySoundSelectedIndex.Value];
                            _soundManager.AddToPlayList(soundPath, _strategy.ID, "buy");
                        }
                    }, false);
                }
                return _playBuySound;
            }
        }
        private RelayCommand _playSellSound;
        public RelayCommand PlaySellSoundCommand
        {
            get
            {
                if (_playSellSound == null)
                {
                    _playSellSound = new RelayCommand(() =>
                    {
                        // Same guard as the buy command, queued with a sell tag.
                        if (SellSoundSelectedIndex.Value >= 0 && SellSoundSelectedIndex.Value < _soundPaths.Count)
                        {
                            string soundPath = _soundPaths[SellSoundSelectedIndex.Value];
                            _soundManager.AddToPlayList(soundPath, _strategy.ID, "sell");
                        }
                    }, false);
                }
                return _playSellSound;
            }
        }

        private RelayCommand<SelectionChangedEventArgs> accountChangeSelectionCommand;
        /// <summary>
        /// Cleared while a rejected selection is being reverted, so the change event caused by that
        /// revert is not sent to the synchronizer again.
        /// </summary>
        private bool handleAccountSelection = true;
        public ICommand AccountSelectionChangeCommand
        {
            get
            {
                if (accountChangeSelectionCommand == null)
                {
                    accountChangeSelectionCommand = new RelayCommand<SelectionChangedEventArgs>(AccountSelectionChange);
                }
                return accountChangeSelectionCommand;
            }
        }

        /// <summary>
        /// Passes each real account switch to the synchronizer and reverts the selection if it
        /// refuses.
        /// </summary>
        private void AccountSelectionChange(SelectionChangedEventArgs args)
        {
            if (handleAccountSelection == true)
            {
                // Events with no added or no removed item, such as a first selection, are ignored
                // and leave the flag as it is.
                if (args == null || (args.AddedItems.Count <= 0) || (args.RemovedItems.Count <= 0))
                {
                    return;
                }
                var oldItem = args.RemovedItems[0] as Account;
                var newItem = args.AddedItems[0] as Account;
                // When the synchronizer rejects the new account, the old one is put back with the
                // flag cleared; the next call, expected from that revert, skips the check and only
                // sets the flag again.
                if (_synchronizer.TrySetAccountData(newItem) == false)
                {
                    handleAccountSelection = false;
                    RealTrade.Value.AccountSelections.SelectedValue = oldItem;
                    return;

                }
            }
            handleAccountSelection = true;
        }
        #endregion
    }
}
