using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.Script;
using BrideMex.Interface.Manager;
using BrideMex.Utilities;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Performance;
using BrideMex.Utilities.Storage;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Interface.TradeScriptService;
using CyleRix.StrategySettingWizard.Utility;
using CyleRix.StrategySettingWizard.ViewModel.ScriptParameter;
using CyleRix.ViewModel;

using IExecutingSymbolServiceTypes = CyleRix.StrategySettingWizard.Interface.IExecutingSymbolServiceTypes;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    /// <summary>
    /// 交易策略設定 - 基本設定 ViewModel
    /// </summary>
    public class TradeScriptBasicSettingViewModel : ValidatedViewModelBase, ITradeScriptViewModel, IValidator, IDisposable
    {
        private TradeScript _tradeScript = TradeScript.GetEmpty();
        private CompositeDisposable _disposer = new CompositeDisposable();
        private IDisposable _disposeTradeScriptError = Disposable.Empty;

        private SymbolState _symbolState;
        private StartTimeState _startTimeState;
        private TransactionDirection _transactionDirection;
        private bool _enableCalc;
        private bool _executeWhenAddNewSymbol;
        private bool _extendHours;
        private bool _enableExtendHours;
        private bool _calcEveryTickToday;
        private bool _autoTradeCheck;
        private IExecutingSymbolServiceTypes.ExecutingSymbolData _symbolData;
        private IBasicSettingService _basicSettingService;
        private ITradeSettingInfo _tradeSettingInfo;
        private IList<Frequency> _frequencySelections;
        private ObservableCollection<AutoTradeTime> _autoTradeTimes;
        private Frequency _selectedFrequency;
        private FrequencyType _frequencyType;
        private string _strategyName;
        private string _comments;
        private IUpdatableStrategy _strategy;
        private bool _enableSymbolDataChange;
        private double _tradeFee;
        private string _tradeFeeFormat = "N0";
        private string _tradeFeeUnit;
        private int _tradeReportWaitingTime;
        private string _tradeScriptErrorMessage;
        private string _executingSymbolErrorMessage;
        private string _strategyNameErrorMessage;
        private string _frequencyErrorMessage;
        private bool _focusOnStrategyName;
        private DateTime _autoTradeStartTime;
        private DateTime _autoTradeEndTime;
        private AutoTradeTime _selectedAutoTradeTime;
        private bool _isAutoChangeTime;
        private bool _isAutoChangeCbx;
        private bool _isNew;
        private int _period = 5;
        private Visibility _autoTradeVisibility = Visibility.Collapsed;
        private string _dbTable = "AutoTradeCacheTimes";
        private string _csvFilePath;
        private bool _autoSaveCSVChange;
        private bool disposedValue;

        private RelayCommand _clickExecutingSymbolSetting;
        private RelayCommand _clickTradeScript;
        private RelayCommand _clickParameter;
        private RelayCommand _clickOpenScripEditor;
        private RelayCommand _clickShareCSVSelect;
        private RelayCommand<string> _openAutoTradeHelp;
        private RelayCommand<string> _clickTrialButton;

        private TranslateRuleManager<XSTradeStrategy, TradeScriptBasicSettingViewModel> _translateRuleManager;

        private Subject<bool> _strategyChangeSequence = new Subject<bool>();
        private Subject<bool> _strategyExportedSequence = new Subject<bool>();
        private Subject<bool> _symbolDataChangedSequence = new Subject<bool>();

        public TradeScriptBasicSettingViewModel(IBasicSettingService basicSettingService, ITradeSettingInfo tradeSettingInfo, IUpdatableStrategy initialStrategy)
        {
            _tradeSettingInfo = tradeSettingInfo;
            _basicSettingService = basicSettingService;

            var frequencySelections = Commons.DefaultIfNullOrException(() => _basicSettingService.GetDefaultFrequencies(), () => Enumerable.Empty<Frequency>());
            FrequencySelections = frequencySelections;
            SelectedFrequency = FrequencySelections.FirstOrDefault();

            _strategy = initialStrategy;
            // Rules read the strategy through a delegate, so Forward and Backward always use
            // whatever _strategy holds at that moment.
            _translateRuleManager = new TranslateRuleManager<XSTradeStrategy, TradeScriptBasicSettingViewModel>(() => _strategy.Strategy, () => this);
            AddRules(_translateRuleManager);

            // The order matters. CustomPosition and the search and parameter view models must
            // exist before later handlers and rules use them, and HandleTradeSettingInfo creates
            // the wait-time controls that the TradeReportWaitingTime setter below depends on.
            HandleCustomPositionPreview();
            HandleTradeScriptSearch();
            HandleParameterViewModel();
            HandleTotalBarCondition();
            HandleErrorMessage();
            HandleStrategyChanged();
            HandleTradeSettingInfo();
            HandleSymbolError();
            HandleSymbolDataAssignName();

            tradeSettingInfo.SetSymbolDataProperty(() => SymbolData, (id) =>
            {
                SymbolData = _basicSettingService.GetInventory(id);
            });

            var service = _basicSettingService;
            service.SymbolGroupChange += SymbolGroupChange;
            service.FilterStockChange += FilterStockChange;
            service.ScriptChange += ScriptChange;
            service.StrategyChange += StrategyChange;

            TradeReportWaitingTime = _basicSettingService.TradeReportWaitingTime;
        }

        #region Properties
        /// <summary>
        /// 是否為新增
        /// </summary>
        public bool IsNew
        {
            get { return _isNew; }
            set { Set(ref _isNew, value); }
        }

        /// <summary>
        /// 顯示的步驟標題，做為識別用
        /// </summary>
        public string StepTitle { get => Properties.Resources.BasicSetting; }

        /// <summary>
        /// 策略名稱
        /// </summary>
        public string StrategyName
        {
            get => _strategyName;
            set
            {
                Set(ref _strategyName, value);
                string errorMessage = null;
                if (_basicSettingService.CheckStrategyName(_strategy.Strategy, StrategyName, out errorMessage))
                {
                    RemoveErrors(nameof(StrategyName));
                }
                else
                {
                    ReplaceErrors(new[] { errorMessage }, nameof(StrategyName));
                }
            }
        }

        /// <summary>
        /// 是否將焦點設於策略名稱
        /// </summary>
        public bool FocusOnStrategyName
        {
            get => _focusOnStrategyName;
            set
            {
                _focusOnStrategyName = value;
                RaisePropertyChanged("FocusOnStrategyName");
            }
        }

        /// <summary>
        /// 備註
        /// </summary>
        public string Comments
        {
            get => _comments;
            set => Set(ref _comments, value);
        }

        /// <summary>
        /// 策略名稱錯誤訊息
        /// </summary>
        public string StrategyNameErrorMessage
        {
            get => _strategyNameErrorMessage;
            set => Set(ref _strategyNameErrorMessage, value);
        }

        /// <summary>
        /// 上下評估方向
        /// </summary>
        public TransactionDirection TransactionDirection
        {
            get => _transactionDirection;
            set => Set(ref _transactionDirection, value);
        }

        /// <summary>
        /// 商品類型
        /// </summary>
        public SymbolState ExecutingSymbol
        {
            get
            {
                return _symbolState;
            }
            set
            {
                // The selection dialog opens only on a real change. Reassigning the same state
                // does nothing; ClickExecutingSymbolSetting forces the dialog to open again.
                if (Set(ref _symbolState, value))
                    ChangeExecutingSymbol();
            }
        }

        /// <summary>
        /// 商品類型的商品資料
        /// </summary>
        public IExecutingSymbolServiceTypes.ExecutingSymbolData SymbolData
        {
            get
            {
                return _symbolData;
            }
            private set
            {
                // An empty value is swapped for the shared empty instance. If
                // ExecuteWhenAddNewSymbol is not allowed for the new data, it is forced off.
                // Subscribers of _symbolDataChangedSequence run only when the value actually
                // changes.
                if (value.IsEmpty)
                    value = IExecutingSymbolServiceTypes.ExecutingSymbolData.GetEmpty();

                if (Set(ref _symbolData, value))
                {
                    if (!value.EnabledExecuteWhenAddNewSymbol)
                        ExecuteWhenAddNewSymbol = false;
                    ChangeSymbolDisplay(value.SymbolState);
                    _symbolDataChangedSequence.OnNext(true);
                }
            }
        }

        /// <summary>
        /// 商品 CSV 檔路徑
        /// </summary>
        public string CSVFilePath
        {
            get => _csvFilePath;
            set => Set(ref _csvFilePath, value);
        }

        /// <summary>
        /// 當 CSV 檔案有更動時自動存檔
        /// </summary>
        public bool AutoSaveCSVChange
        {
            get => _autoSaveCSVChange;
            set => Set(ref _autoSaveCSVChange, value);
        }

        /// <summary>
        /// 新增商品時自動執行
        /// </summary>
        public bool ExecuteWhenAddNewSymbol
        {
            get => _executeWhenAddNewSymbol;
            set
            {
                Set(ref _executeWhenAddNewSymbol, value);
            }
        }

        /// <summary>
        /// 起始時間旁邊下拉式選單狀態(原先就是在那邊有一個已選定的下拉式選單
        /// </summary>
        public StartTimeState StartTimeState
        {
            get => _startTimeState;
            set => Set(ref _startTimeState, value);
        }

        /// <summary>
        /// 所選定的自動交易起始時間和結束時間
        /// </summary>
        public AutoTradeTime SelectedAutoTradeTime
        {
            get => _selectedAutoTradeTime;
            set
            {
                Set(ref _selectedAutoTradeTime, value);
                ChangeAutoTradeTime();
            }
        }

        /// <summary>
        /// 頻率集合
        /// </summary>
        public IEnumerable<Frequency> FrequencySelections
        {
            get
            {
                return _frequencySelections;
            }
            set
            {
                // The sequence is copied into an array so later reads do not evaluate it again. A
                // null value throws here.
                _frequencySelections = value.ToArray();
                RaisePropertyChanged(() => FrequencySelections);
            }
        }

        /// <summary>
        /// 自動選擇的時段集合
        /// </summary>
        public ObservableCollection<AutoTradeTime> AutoTradeTimes
        {
            get
            {
                return _autoTradeTimes;
            }
            set
            {
                _autoTradeTimes = value;
                RaisePropertyChanged("AutoTradeTimes");
            }
        }

        /// <summary>
        /// 挑選的頻率
        /// </summary>
        public Frequency SelectedFrequency
        {
            get
            {
                return _selectedFrequency;
            }
            set
            {
                _selectedFrequency = value;
                CheckTradeCheckBox();
                if (_selectedFrequency == null)
                {
                    EnableExtendHours = false;
                }
                else if (_selectedFrequency.ID == 8)
                {
                    EnableExtendHours = false;
                    ExtendHours = false;
                }
                else
                {
                    EnableExtendHours = true;
                }
                RaisePropertyChanged(() => SelectedFrequency);
            }
        }

        /// <summary>
        /// 依頻率執行類型
        /// </summary>
        public FrequencyType FrequencyType
        {
            get => _frequencyType;
            set => Set(ref _frequencyType, value);
        }

        /// <summary>
        /// 選擇時回測的週期
        /// </summary>
        public int Period
        {
            get => _period;
            set => Set(ref _period, value);
        }

        /// <summary>
        /// 允許變更商品資料來源
        /// </summary>
        public bool EnableSymbolDataChange
        {
            get => _enableSymbolDataChange;
            set => Set(ref _enableSymbolDataChange, value);
        }

        /// <summary>
        /// 腳本
        /// </summary>
        public TradeScript TradeScript
        {
            get
            {
                // A null field is replaced lazily, so the getter never returns null. Dispose sets
                // the field to null.
                _tradeScript = _tradeScript ?? TradeScript.GetEmpty();
                return _tradeScript;
            }
            set
            {
                if (value == null)
                    value = TradeScript.GetEmpty();

                _tradeScript = value;
                this.RaisePropertyChanged(nameof(TradeScript));
                CheckTradeScriptError();
                ParameterChanged();
                ClickOpenScripEditor.RaiseCanExecuteChanged();
                ChangeSearchText(value);
                // Every assignment adds a subscription to IsDirty that is never disposed, so
                // refreshes from earlier scripts can still reach the preview.
                value.ObserveProperty(nameof(TradeScript.IsDirty)).Subscribe((v) =>
                {
                    ChangeSearchText(v);
                });
            }
        }

        /// <summary>
        /// 交易策略程式預覽
        /// </summary>
        public SearchBoxViewModel TradeScriptSearchViewModel { get; private set; }

        /// <summary>
        /// 交易策略程式參數
        /// </summary>
        public ScriptParameterViewModel ParameterViewModel { get; private set; }

        public PreExecuteInfo PreExecute { get; } = new PreExecuteInfo();

        public PreExecuteInfo History { get; } = new PreExecuteInfo();

        /// <summary>
        /// 是否允許試算
        /// </summary>
        public bool EnableCalc
        {
            get => _enableCalc;
            private set => Set(ref _enableCalc, value);
        }

        /// <summary>
        /// 是否考慮盤後盤
        /// </summary>
        public bool ExtendHours
        {
            get => _extendHours;
            set => Set(ref _extendHours, value);
        }

        /// <summary>
        /// 是否允許考慮盤後盤
        /// </summary>
        public bool EnableExtendHours
        {
            get => _enableExtendHours;
            set => Set(ref _enableExtendHours, value);
        }

        /// <summary>
        /// 盤中試算，每筆即時成交價，重新計算一次
        /// </summary>
        public bool CalcEveryTickToday
        {
            get => _calcEveryTickToday;
            set
            {
                Set(ref _calcEveryTickToday, value);
                CheckTradeCheckBox();
            }
        }

        /// <summary>
        /// 啟用盤中定時自動試算
        /// </summary>
        public bool AutoTradeCheck
        {
            get
            {
                return _autoTradeCheck;
            }
            set
            {
                Set(ref _autoTradeCheck, value);
                ChangeAutoTradeVisibility();
                CheckTradeCheckBox();
            }
        }


        #region 收斂試算顯示訊息或區域
        /// <summary>
        /// 交易手續費
        /// </summary>
        public double TradeFee
        {
            get => _tradeFee;
            set => Set(ref _tradeFee, value);
        }

        /// <summary>
        /// 碼表顯示格式
        /// </summary>
        public string TradeFeeFormat 
        {
            get => _tradeFeeFormat;
            set => Set(ref _tradeFeeFormat, value);
        }

        /// <summary>
        /// 交易手續費碼表前的單位
        /// </summary>
        public string TradeFeeUnit
        {
            get => _tradeFeeUnit;
            set => Set(ref _tradeFeeUnit, value);
        }


        /// <summary>
        /// 回報等待時間
        /// </summary>
        public int TradeReportWaitingTime
        {
            get { return _tradeReportWaitingTime; }
            set
            {
                Set(ref _tradeReportWaitingTime, value);
                // The hint is shown only while a report wait time comes from the account.
                // HandleAccountChanged hides it again after each account update.
                ShowTradeReportWaitingTimeHint.IsVisible = TradeReportWaitingTimeEnable.IsEnabled ? true : false;
            }
        }

        /// <summary>
        /// 啟用回報等待時間
        /// </summary>
        public VisibleEnabledValue<TradeScriptBasicSettingViewModel> TradeReportWaitingTimeEnable { get; private set; }

        /// <summary>
        /// 顯示回報時間提示
        /// </summary>
        public VisibleEnabledValue<TradeScriptBasicSettingViewModel> ShowTradeReportWaitingTimeHint
        {
            get; private set;
        }

        private enum InventoryLoadState
        {
            Hidden,
            Loading,
            Normal,
        }

        public VisibleEnabledValue<CustomPositionPreviewViewModel> CustomPosition { get; private set; }
        #endregion

        #region private property
        private AutoTradeAuth AutoTradeAuth => _basicSettingService.AutoTradeAuthSequence.Initial();
        #endregion
        #endregion

        #region Command
        /// <summary>
        /// 開啟策略交易程式編輯視窗
        /// </summary>
        public RelayCommand ClickOpenScripEditor
        {
            get => _clickOpenScripEditor ?? (_clickOpenScripEditor = new RelayCommand(
                () => _basicSettingService.OpenScriptEditor(TradeScript),
                () => CanOpenScriptEditor()));
        }

        private bool CanOpenScriptEditor()
        {
            if (TradeScript.ScriptImplementation == null)
                return true;

            string groupID = TradeScript.ScriptImplementation.GroupID;
            string scriptID = TradeScript.ScriptImplementation.ScriptID;
            return BrideMexMgr.Instance.XQScriptMgr.IsScriptReadable(groupID, scriptID);
        }

        /// <summary>
        /// 商品確認
        /// </summary>
        public RelayCommand ClickExecutingSymbolSetting
        {
            get => _clickExecutingSymbolSetting ?? (_clickExecutingSymbolSetting = new RelayCommand(() =>
            {
                ChangeExecutingSymbol();
            }));
        }

        /// <summary>
        /// CSV路徑
        /// </summary>
        public RelayCommand ClickShareCSVSelect
        {
            get => _clickShareCSVSelect ?? (_clickShareCSVSelect = new RelayCommand(() =>
            {
                SelectShareCSV();
            }));
        }

        /// <summary>
        /// 交易策略程式
        /// </summary>
        public RelayCommand ClickTradeScript
        {
            get => _clickTradeScript ?? (_clickTradeScript = new RelayCommand(() =>
            {
                TradeScript tradeScript = CyleRix.StrategySettingWizard.Utility.Commons.DefaultIfNullOrException(
                    () => _basicSettingService.ModifyTradeScript(), () => TradeScript);
                TradeScript = tradeScript;
            }));
        }


        /// <summary>
        /// 交易策略程式 - 參數
        /// </summary>
        public RelayCommand ClickParameter
        {
            get => _clickParameter ?? (_clickParameter = new RelayCommand(() =>
            {
                try
                {
                    _basicSettingService.ModifyParameters(TradeScript);
                    ParameterChanged();
                    RaisePropertyChanged(() => TradeScript);
                }
                catch(Exception)
                {
                    return;
                }
            }));
        }

        /// <summary>
        /// 開啟自動交易相關提示
        /// </summary>
        public RelayCommand<string> OpenAutoTradeHelp
        {
            get => _openAutoTradeHelp ?? (_openAutoTradeHelp = new RelayCommand<string>((s) =>
            {
                _basicSettingService.OpenAutoTradeHelp(s);
            }));
        }

        public RelayCommand<string> ClickTrialButton
        {
            get => _clickTrialButton ?? (_clickTrialButton = new RelayCommand<string>((s) =>
            {
                _basicSettingService.OpenTrialMessageBox(s);
            }));
        }
        #endregion

        #region Error Property
        /// <summary>
        /// 交易策略程式錯誤訊息
        /// </summary>
        public string TradeScriptErrorMessage
        {
            get => _tradeScriptErrorMessage;
            private set => Set(ref _tradeScriptErrorMessage, value);
        }

        /// <summary>
        /// 執行商品錯誤訊息
        /// </summary>
        public string ExecutingSymbolErrorMessage
        {
            get => _executingSymbolErrorMessage;
            private set => Set(ref _executingSymbolErrorMessage, value);
        }

        /// <summary>
        /// 執行頻率錯誤訊息
        /// </summary>
        public string FrequencyErrorMessage
        {
            get => _frequencyErrorMessage;
            set => Set(ref _frequencyErrorMessage, value);
        }
        #endregion

        public DateTime AutoTradeStartTime
        {
            get => _autoTradeStartTime;

            set
            {
                Set(ref _autoTradeStartTime, value);
                CheckAutoTradeTimeCbx();
            }
        }

        public DateTime AutoTradeEndTime
        {
            get => _autoTradeEndTime;

            set
            {
                Set(ref _autoTradeEndTime, value);
                CheckAutoTradeTimeCbx();
            }
        }

        public Visibility AutoTradeVisibility
        {
            get => _autoTradeVisibility;
            set => Set(ref _autoTradeVisibility, value);
        }

        #region override ValidatedViewModelBase where type = ITradeScriptViewModel
        /// <summary>
        /// 錯誤通知等級
        /// </summary>
        public override ErrorNotifyState ErrorNotify
        {
            get => base.ErrorNotify;
            set
            {
                base.ErrorNotify = value;
                TradeScriptSearchViewModel.ErrorNotify = value;
            }
        }

        public override void ClearAllErrors()
        {
            base.ClearAllErrors();
            TradeScriptSearchViewModel.ClearAllErrors();
        }

        #endregion

        #region IValidator
        ValidateResult IValidator.Validate()
        {
            // Only the first error is reported, so the wizard shows one message per page.
            string[] errors = HasErrors ? Errors.ToArray() : new string[0];
            var result = new ValidateResult();
            result.Errors.AddRange(errors.Take(1));
            return result;
        }
        #endregion

        #region public functions
        public void InitializeFromStrategy(bool isNew)
        {
            var frequencySelections = Commons.DefaultIfNullOrException(()=>_basicSettingService.GetDefaultFrequencies(), () => Enumerable.Empty<Frequency>());

            FrequencySelections = frequencySelections;
            // The change sequence runs first: it clears errors, empties the name and restarts
            // account tracking. The rules then fill in the fields. Focus is requested last.
            _strategyChangeSequence.OnNext(true);
            IsNew = isNew;
            _translateRuleManager.Forward();
            FocusOnStrategyName = true;
        }

        public void ExportToStrategy()
        {
            // Listeners are told before the rules write the page back into the strategy.
            _strategyExportedSequence.OnNext(true);
            _translateRuleManager.Backward();
        }

        /// <summary>
        /// 策略與畫面欄位的轉換規則
        /// </summary>
        public static void AddRules(TranslateRuleManager<XSTradeStrategy, TradeScriptBasicSettingViewModel> ruleManager)
        {
            //策略名稱、方向
            ruleManager.AddRule((s, vm) =>
            {
                vm.StrategyName = s.Name;
                vm.TransactionDirection = WizardStrategyBuilder.Direction.ConvertBack(s.StrategyLongShorte);
            }, (vm, s) =>
            {
                // Trim throws if StrategyName is null. Export relies on the name having been set
                // during import or by the user.
                s.Name = vm.StrategyName.Trim();
                s.StrategyLongShorte = WizardStrategyBuilder.Direction.Convert(vm.TransactionDirection);
            });

            //備註
            ruleManager.AddRule((s, vm) =>
            {
                vm.Comments = s.Notes;
            }, (vm, s) =>
            {
                s.Notes = vm.Comments;
            });

            //執行商品
            ruleManager.AddRule((s, vm) =>
            {
                vm.SymbolData = new IExecutingSymbolServiceTypes.ExecutingSymbolData()
                {
                    SymbolGroupType = s.SymbolGroupType,
                    SymbolGroupID = s.SymbolGroupID,
                    SymbolState = WizardStrategyBuilder.ConverSymbol(s.SymbolGroupType),
                    EnabledExecuteWhenAddNewSymbol = WizardStrategyBuilder.EnabledExecuteWhenAddNewSymbol.Contains(s.SymbolGroupType),
                    DisplayName = s.SymbolName
                };

                // Without auto-trade authorisation, the selector shows the single-symbol state and
                // the source cannot be changed, whatever type the strategy holds.
                if (vm.AutoTradeAuth == AutoTradeAuth.None)
                {
                    vm.ChangeSymbolDisplay(SymbolState.Symbol);
                    vm.EnableSymbolDataChange = false;
                }
                else
                {
                    vm.EnableSymbolDataChange = true;
                }
            }, (vm, s) =>
            {
                s.SymbolGroupType = vm.SymbolData.SymbolGroupType;
                s.SymbolGroupID = vm.SymbolData.SymbolGroupID;
                // The symbol list is overwritten only for a single-symbol selection. For groups,
                // only the group type and ID change.
                if (vm.SymbolData.SymbolState == SymbolState.Symbol)
                    s.Symbols = vm.SymbolData.SymbolGroupID;
            });

            //新增商品時自動執行
            ruleManager.AddRule((s, vm) =>
            {
                vm.ExecuteWhenAddNewSymbol = s.IsAutoExcuteNewSymbol;
            }, (vm, s) =>
            {
                s.IsAutoExcuteNewSymbol = vm.ExecuteWhenAddNewSymbol;
            });

            //CSV 檔案
            ruleManager.AddRule((s, vm) =>
            {
                vm.CSVFilePath = s.SDTSetting.FilePath;
                vm.AutoSaveCSVChange = s.SDTSetting.AutoSave;
            }, (vm, s) =>
            {
                s.SDTSetting.FilePath = vm.CSVFilePath;
                s.SDTSetting.AutoSave = vm.AutoSaveCSVChange;
                s.SDTSetting.Enable = !string.IsNullOrEmpty(vm.CSVFilePath);
            });

            //資料讀取範圍
            ruleManager.AddRule((s, vm) =>
            {
                XQScriptSetting setting = s.ScriptSetting;
                vm.PreExecute.Type = WizardStrategyBuilder.PreExecuteTime.ConvertBack(setting.TotalbarType);
                vm.PreExecute.Count = setting.Totalbar;
                vm.PreExecute.Date = setting.TotalbarDate;
            }, (vm, s) =>
            {
                XQScriptSetting setting = s.ScriptSetting;
                setting.TotalbarType = WizardStrategyBuilder.PreExecuteTime.Convert(vm.PreExecute.Type);
                // A missing count is stored as -1.
                setting.Totalbar = vm.PreExecute.Count.GetValueOrDefault(-1);
                setting.TotalbarDate = vm.PreExecute.Date;
            });

            //歷史資料
            ruleManager.AddRule((s, vm) =>
            {
                XQScriptSetting setting = s.ScriptSetting;
                vm.History.Enabled = true;
                vm.History.Type = setting.EnableHistory ? WizardStrategyBuilder.PreExecuteTime.ConvertBack(setting.DateType) : PreExecuteState.None;
                vm.History.Count = setting.Days;
                vm.History.Date = setting.Date;
            }, (vm, s) =>
            {
                XQScriptSetting setting = s.ScriptSetting;
                setting.EnableHistory = vm.History.Type != PreExecuteState.None;
                setting.DateType = WizardStrategyBuilder.PreExecuteTime.Convert(vm.History.Type);
                // A missing day count is stored as -1. EnableHistory follows whether any type
                // other than None is chosen.
                setting.Days = vm.History.Count.GetValueOrDefault(-1);
                setting.Date = vm.History.Date;
            });

            //預覽倉位
            ruleManager.AddRule((s, vm) =>
            {
                vm.CustomPosition.Value.Import(s, vm.IsNew);
            }, (vm, s) =>
            {
                vm.CustomPosition.Value.Export(s);
            });

            //自動試算時段
            ruleManager.AddRule((s, vm) =>
            {
                // Both flags are raised while loading so setting the times does not flip the menu
                // to custom, and setting the menu does not overwrite the loaded times. They are
                // cleared only after the selection and checkboxes are restored.
                vm._isAutoChangeTime = true;
                vm._isAutoChangeCbx = true;

                var storage = new StrategySettingStorage(BrideMexMgr.Instance.UserConfig.UserDataPath, "BrideMexSettings");
                vm.AutoTradeCollectionInit(storage.Load(vm._dbTable));

                XQScriptSetting setting = s.ScriptSetting;
                DateTime today = DateTime.Now;
                // Settings store times as integers in hhmmss form; -1 means unset and maps to
                // midnight. Example: 134000 gives hour 13 and minute 40, since 134000 / 10000 = 13
                // and 134000 % 10000 / 100 = 40. Seconds are dropped.
                Func<int, DateTime> toTime = (hhmmss) => hhmmss == -1
                    ? new DateTime(today.Year, today.Month, today.Day, 0, 0, 0)
                    : new DateTime(today.Year, today.Month, today.Day, hhmmss / 10000, hhmmss % 10000 / 100, 0);

                // When both ends are unset, the 08:35 to 13:40 window is written back into the
                // setting itself, so it is kept on export even if the user touches nothing.
                if (setting.AutoTradeStart == -1 && setting.AutoTradeEnd == -1)
                {
                    setting.AutoTradeStart = 83500;
                    setting.AutoTradeEnd = 134000;
                }
                vm.AutoTradeStartTime = toTime(setting.AutoTradeStart);
                vm.AutoTradeEndTime = toTime(setting.AutoTradeEnd);

                // The selection is picked by position from the end of the list that
                // AutoTradeCollectionInit builds. The list always ends with securities session,
                // futures session, futures night, separator, custom, so count - 5, - 4 and - 3 are
                // the three preset windows and count - 1 is the custom entry. Adding or reordering
                // entries there moves these indexes.
                int count = vm.AutoTradeTimes.Count;
                if (setting.AutoTradeStart == 83500 && setting.AutoTradeEnd == 134000)
                    vm.SelectedAutoTradeTime = vm.AutoTradeTimes[count - 5];
                else if (setting.AutoTradeStart == 83500 && setting.AutoTradeEnd == 134500)
                    vm.SelectedAutoTradeTime = vm.AutoTradeTimes[count - 4];
                else if (setting.AutoTradeStart == 144500 && setting.AutoTradeEnd == 51500)
                    vm.SelectedAutoTradeTime = vm.AutoTradeTimes[count - 3];
                else
                    vm.SelectedAutoTradeTime = vm.AutoTradeTimes[count - 1];

                vm.CalcEveryTickToday = setting.RealTimeSimTick;
                vm.AutoTradeCheck = setting.AutoTrade;
                vm.ExtendHours = setting.ExtendHours;
                vm._isAutoChangeTime = false;
                vm._isAutoChangeCbx = false;

                // The stored interval is clamped into the Boundary range. An out-of-range value is
                // corrected silently and is not reported as an error.
                if (setting.AutoTradePeriod < Boundary.AutoCalcIntervalMinimum)
                    vm.Period = Boundary.AutoCalcIntervalMinimum;
                else if (setting.AutoTradePeriod > Boundary.AutoCalcIntervalMaximum)
                    vm.Period = Boundary.AutoCalcIntervalMaximum;
                else
                    vm.Period = setting.AutoTradePeriod;
            }, (vm, s) =>
            {
                AutoTradeTime selected = vm.SelectedAutoTradeTime;
                // Only a user-defined window is remembered. The three preset entries are
                // recognised by display name, so changing those resource strings changes this
                // test.
                if (selected != null
                    && selected.DisplayName != Properties.Resources.AutoTradeFuturesBeforeTime
                    && selected.DisplayName != Properties.Resources.AutoTradeFuturesNightTime
                    && selected.DisplayName != Properties.Resources.AutoTradeSecuritiesBeforeTime)
                {
                    //記錄最近使用的自訂時段，本次時段在前，另保留兩筆不重複的舊時段
                    var storage = new StrategySettingStorage(BrideMexMgr.Instance.UserConfig.UserDataPath, "BrideMexSettings");
                    string cached = storage.Load(vm._dbTable);
                    // A cache entry is "HH:mm HH:mm", and entries are joined with '_'.
                    // AutoTradeCollectionInit splits them back on '_' and then on a space.
                    string current = vm.AutoTradeStartTime.ToString("HH:mm") + " " + vm.AutoTradeEndTime.ToString("HH:mm");
                    string saved = current;
                    int kept = 0;
                    if (cached != null)
                    {
                        string previous = "";
                        foreach (string item in cached.Split('_'))
                        {
                            // At most two older entries are kept behind the current one. An entry
                            // equal to the current window, or the same as the one just kept, is
                            // skipped. Example: cached "09:00 10:00_09:00 10:00_11:00 12:00" with
                            // current "11:00 12:00" saves "11:00 12:00_09:00 10:00".
                            if (kept == 2)
                                break;
                            if (item == current || item == previous)
                                continue;
                            previous = item;
                            saved = saved + "_" + item;
                            kept++;
                        }
                    }
                    storage.Save(vm._dbTable, saved);
                }

                XQScriptSetting setting = s.ScriptSetting;
                setting.RealTimeSimTick = vm.CalcEveryTickToday;
                setting.AutoTrade = vm.AutoTradeCheck;
                setting.ExtendHours = vm.ExtendHours;
                // This is the reverse of toTime, giving hhmmss with zero seconds. Example: 14:45
                // becomes (14 * 100 + 45) * 100 = 144500.
                setting.AutoTradeStart = (vm.AutoTradeStartTime.Hour * 100 + vm.AutoTradeStartTime.Minute) * 100;
                setting.AutoTradeEnd = (vm.AutoTradeEndTime.Hour * 100 + vm.AutoTradeEndTime.Minute) * 100;

                if (vm.Period < Boundary.AutoCalcIntervalMinimum)
                    setting.AutoTradePeriod = Boundary.AutoCalcIntervalMinimum;
                else if (vm.Period > Boundary.AutoCalcIntervalMaximum)
                    setting.AutoTradePeriod = Boundary.AutoCalcIntervalMaximum;
                else
                    setting.AutoTradePeriod = vm.Period;
            });

            //執行頻率
            ruleManager.AddRule((s, vm) =>
            {
                XQScriptSetting setting = s.ScriptSetting;
                int freqID = setting.Freq;
                vm.SelectedFrequency = vm.FrequencySelections.FirstOrDefault(i => i.ID == freqID);
                vm.FrequencyType = setting.UseAdjustFreq ? FrequencyType.Adjusted : default(FrequencyType);
            }, (vm, s) =>
            {
                XQScriptSetting setting = s.ScriptSetting;
                // With no frequency selected, 0 is stored.
                setting.Freq = vm.SelectedFrequency?.ID ?? 0;
                setting.UseAdjustFreq = vm.FrequencyType == FrequencyType.Adjusted;
            });

            //交易策略程式
            ruleManager.AddRule((s, vm) =>
            {
                XQScript script = s.ScriptSetting.Script;
                TradeScript tradeScript = script != null
                    ? Commons.DefaultIfException(() => vm._basicSettingService.ScriptConvert(script), () => TradeScript.GetEmpty())
                    : TradeScript.GetEmpty();
                vm.TradeScript = tradeScript;
            }, (vm, s) =>
            {
                // The parameter view model is exported first so the script implementation written
                // below already carries the edited parameter values.
                vm.ParameterViewModel.ExportToStrategy();
                s.ScriptSetting.Script = vm.TradeScript.ScriptImplementation;
            });

            //交易手續費
            ruleManager.AddRule((s, vm) =>
            {
                vm.TradeFee = decimal.ToDouble(s.TradeParameter.Account.TradeFee);
            }, (vm, s) =>
            {
                // The fee is rounded through its display format before storing: N0 for futures and
                // N2 otherwise, so 12.345 becomes 12.35 for a non-futures account. The round trip
                // goes through the current culture's number format, including group separators.
                double tradeFee = double.Parse(vm.TradeFee.ToString(vm.TradeFeeFormat));
                s.TradeParameter.Account.TradeFee = new decimal(tradeFee);
            });
        }
        #endregion

        //改變股票下方字樣
        private void ChangeExecutingSymbol()
        {
            try
            {
                var state = ExecutingSymbol;

                var service = _basicSettingService;
                bool updated = false;
                switch (state)
                {
                    case SymbolState.Symbol:
                        // SymbolList才需做一次FromSymbol。
                        var symbolData = SymbolData.SymbolState == SymbolState.Symbol ? service.FromSymbol(SymbolData.SymbolGroupID) : service.FromSymbol("");
                        updated = UpdateOrNot(symbolData);
                        break;
                    case SymbolState.SymbolGroup:
                        var symbolGroupData = service.FromSymbolGroup();
                        updated = UpdateOrNot(symbolGroupData);
                        break;
                    case SymbolState.FilterStock:
                        var filterStockData = service.FromFilterStock();
                        updated = UpdateOrNot(filterStockData);
                        break;
                    case SymbolState.Inventory:
                        string errorMessage;
                        // The current account is passed only when the data already comes from
                        // inventory, so the picker can preselect it.
                        string accountID = SymbolData.SymbolState == SymbolState.Inventory ? SymbolData.AccountID : null;
                        var inventoryData = service.FromInventory(accountID, out errorMessage);
                        updated = UpdateOrNot(inventoryData, true, errorMessage);
                        break;
                    case SymbolState.File:
                        var fileData = service.FromFile();
                        updated = UpdateOrNot(fileData);
                        break;
                    default:
                        break;
                }
                if (updated)
                {
                    CustomPosition.Value.Update(SymbolData.SymbolGroupID, SymbolData.SymbolGroupType);
                }
            }
            catch (Exception)
            {
            }
        }

        //CSV路徑
        private void SelectShareCSV()
        {
            var fileData = _basicSettingService.FromFile();
            if (fileData != null)
            {
                CSVFilePath = fileData.SymbolGroupID;
            }
        }

        //交易策略
        private void ParameterChanged()
        {
            // An empty script clears the parameter list. A failure from the service also clears it
            // without showing an error. When successful, the script's own parameters are replaced
            // by the view model's items.
            if (TradeScript.IsEmpty)
            {
                ParameterViewModel.Parameters = new ParameterItem[0];
                return;
            }
            try
            {
                ParameterViewModel.Parameters = _basicSettingService.GetParameterItems(TradeScript).ToArray();
                TradeScript.Parameters = ParameterViewModel.Parameters;
            }
            catch (Exception)
            {
                ParameterViewModel.Parameters = new ParameterItem[0];
            }
        }

        //改變商品顯示
        private void ChangeSymbolDisplay(SymbolState state)
        {
            // The backing field is written directly so the setter does not reopen a symbol dialog.
            // The change notice is deferred, probably so a combo box that is still committing the
            // user's choice picks up the corrected state.
            _symbolState = state;
            Commons.DelayExecute(() =>
            {
                RaisePropertyChanged(() => ExecutingSymbol);
            });
        }

        /// <summary>
        /// 切換交易策略程式預覽區的內容
        /// </summary>
        private void ChangeSearchText(TradeScript script)
        {
            if (script == null)
                return;
            // The search result holds a delegate that reads the field when invoked, so selecting
            // it returns the current script and not a snapshot.
            var execTradeScript = new Func<TradeScript>(() => _tradeScript);
            TradeScriptSearchViewModel.SearchResult = new SearchResult()
            {
                Value = execTradeScript,
                DisplayName = _tradeScript.ScriptName
            };
        }

        private void CheckTradeScriptError()
        {
            Action addError = () =>
            {
                TradeScriptSearchViewModel.AddError(BasicSettingError.TradeScriptIsEmpty);
                _disposeTradeScriptError = Disposable.Create(() =>
                {
                    TradeScriptSearchViewModel.RemoveError(BasicSettingError.TradeScriptIsEmpty);
                });
            };

            Action addNotFoundError = () =>
            {
                TradeScriptSearchViewModel.AddError(BasicSettingError.TradeScriptNotFound);
                _disposeTradeScriptError = Disposable.Create(() =>
                {
                    TradeScriptSearchViewModel.RemoveError(BasicSettingError.TradeScriptNotFound);
                });
            };

            // Any error added by an earlier call is removed first, so at most one script error is
            // shown. An empty script with no name counts as "empty"; with a name it counts as "not
            // found", for example a search text that matched nothing.
            _disposeTradeScriptError.Dispose();
            _disposeTradeScriptError = Disposable.Empty;
            if (_tradeScript == null)
                addError();
            if (_tradeScript.IsEmpty)
            {
                if (string.IsNullOrWhiteSpace(_tradeScript.ScriptName))
                {
                    addError();
                }
                else
                {
                    addNotFoundError();
                }
            }
        }

        #region 收斂試算顯示訊息或區域
        //碼表和下方預估訊息顯示邏輯
        private void HandleCustomPositionPreview()
        {
            var customPosition = new CustomPositionPreviewViewModel(_basicSettingService, _basicSettingService, _basicSettingService, false);
            CustomPosition = new VisibleEnabledValue<CustomPositionPreviewViewModel>()
            {
                Value = customPosition
            };
            var source = History;
            customPosition.AsScriptMessage = Properties.Resources.CustomPositionSource_AsScript_WaterMark;
            source.ObservePropertyWithInitial(p => p.Type)
                .Select((type) =>
                {
                    switch (type)
                    {
                        case PreExecuteState.None:
                            return Observable.Return(Properties.Resources.PositionCalculateNone);
                        case PreExecuteState.Date:
                            return source.ObservePropertyWithInitial(
                                p => p.Date)
                                .Select(date => date.ToString(Properties.Resources.PositionCalculateDate));
                        case PreExecuteState.Count:
                            return source.ObservePropertyWithInitial(
                                p => p.Count)
                                .Select(count => string.Format(Properties.Resources.PositionCalculateCount, count));
                        default:
                            return Observable.Return("");
                    }
                })
                .Switch()
                .Subscribe(str => customPosition.ChangeScript(str))
                .DisposeBy(_disposer);
        }
        #endregion

        #region Event
        //---商品設定用---
        //商品組合內容改變
        private void SymbolGroupChange()
        {
            DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
            {
                SymbolGroupType symbolGroupType = SymbolData.SymbolGroupType;
                string symbolGroupID = SymbolData.SymbolGroupID;

                switch (symbolGroupType)
                {
                    case SymbolGroupType.StockSelection:
                    case SymbolGroupType.StrategyBundles:
                    case SymbolGroupType.SymbolGroup:
                        SymbolData.DisplayName = GetSymbolDataDisplayName();
                        break;
                    default: break;
                }
            });
        }

        //選股器改變
        private void FilterStockChange(FILTERSTOCK_CHANGE_ACTION act, string id)
        {
            DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
            {
                SymbolGroupType symbolGroupType = SymbolData.SymbolGroupType;
                string groupID = SymbolData.SymbolGroupID;

                switch (symbolGroupType)
                {
                    case SymbolGroupType.FilterStock:
                        if (id != groupID)
                            return;
                        if (act == FILTERSTOCK_CHANGE_ACTION.UPDATE)
                        {
                            SymbolData.DisplayName = GetSymbolDataDisplayName();
                        }
                        break;
                    default: break;
                }
            });
        }
        #endregion

        //---試算用---
        //策略版型改變
        private void ScriptChange(ScriptChangeCode code, string scriptID, string name)
        {
            DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
            {
                // Events for other scripts are ignored. The check runs on the UI thread because
                // the event may come from elsewhere.
                if (TradeScript?.ScriptImplementation?.ScriptID != scriptID)
                    return;
                XQScript script = TradeScript.ScriptImplementation;
                bool orgValue = TradeScript.IsDirty;
                // IsDirty is set from the compile check before handling the change code. On MODIFY
                // the script is reloaded only when the flag goes from true to false, that is once
                // a pending recompile finishes; the argument symbol groups are restored onto the
                // current parameters before the new script replaces them.
                bool repairDone = _basicSettingService.CheckIsNotCompiled(script.GroupID, script.ScriptID);
                TradeScript.IsDirty = repairDone;
                switch (code)
                {
                    case ScriptChangeCode.REMOVE:
                        TradeScript = TradeScript.GetEmpty();
                        break;
                    case ScriptChangeCode.NAME_CHANGE:
                        TradeScript.ScriptName = name;
                        ChangeSearchText(TradeScript);
                        break;
                    case ScriptChangeCode.MODIFY:
                        if (orgValue != repairDone && repairDone == false)
                        {
                            XQScript newScript = BrideMexMgr.Instance.XQScriptMgr.GetXQScript(script.GroupID, script.ScriptID);
                            _basicSettingService.RecoverScriptArgSymbolGroup(this.ParameterViewModel, newScript);
                            TradeScript = _basicSettingService.ScriptConvert(newScript);
                        }
                        break;
                }
            });
        }

        //策略改變
        private void StrategyChange(string id, StrategyChangeEnum e)
        {
            // 參數說明：
            //   id：此次發生 change 的策略 ID
            //   e：此次 change 的行為
            DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
            {
                // Only renames of the strategy shown on this page are applied. The setter then
                // validates the new name again.
                if (id != _strategy.ID)
                    return;

                switch (e)
                {
                    // Name
                    case StrategyChangeEnum.StrategyName:
                        string name = _basicSettingService.GetStrategyName(id);
                        StrategyName = name;
                        break;

                }
            });
        }

        #region Setup
        private void HandleTradeScriptSearch()
        {
            TradeScriptSearchViewModel = new SearchBoxViewModel()
            {
                SearchService = _basicSettingService.ScriptSearchService,
                IsUndoEnabled = false,
            };

            TradeScriptSearchViewModel.ObserveProperty(vm => vm.SearchResult).Subscribe((result) =>
            {
                // An empty search result keeps the typed text as the script name, so
                // CheckTradeScriptError reports "not found" instead of "empty".
                if (result.IsEmpty)
                {
                    TradeScript = new TradeScript
                    {
                        ScriptName = result.DisplayName
                    };
                }
                else if (result.Value is Func<TradeScript>)
                {
                    TradeScript = (result.Value as Func<TradeScript>)();
                }
                else
                {
                    TradeScript = null;
                }
            });

            TradeScriptSearchViewModel.ObserveProperty(vm => vm.HasErrors).Subscribe((hasErrors) =>
            {
                if (hasErrors)
                {
                    var errors = TradeScriptSearchViewModel.Errors.Take(1);
                    ReplaceErrors(errors, nameof(HandleTradeScriptSearch));
                }
                else
                {
                    RemoveErrors(nameof(HandleTradeScriptSearch));
                }
            });
        }

        private void HandleParameterViewModel()
        {
            ParameterViewModel = new ScriptParameterViewModel();
            ParameterViewModel.ObserveProperty(vm => vm.HasErrors).Subscribe(hasError =>
            {
                if (hasError)
                {
                    AddError(BasicSettingError.ParameterInputError, nameof(HandleParameterViewModel));
                }
                else
                {
                    RemoveError(BasicSettingError.ParameterInputError, nameof(HandleParameterViewModel));
                }
            });
        }

        //交易策略區塊，是否考慮前幾日資料部分。
        private void HandleTotalBarCondition()
        {
            // Each newly assigned script's TotalBarCondition is followed, with Switch dropping the
            // previous script. A script that fixes its bar count or date locks the preload fields
            // to its value.
            var condSequence = this.ObserveProperty(i => i.TradeScript)
                .Select(tradeScript => tradeScript.ObservePropertyWithInitial(ts => ts.TotalBarCondition))
                .Switch();


            condSequence.Subscribe(cond =>
            {
                switch (cond)
                {
                    case TotalBarCondition.None:
                        PreExecute.Enabled = true;
                        break;
                    case TotalBarCondition.OnCount:
                        PreExecute.Enabled = false;
                        PreExecute.Type = PreExecuteState.Count;
                        PreExecute.Count = TradeScript.TotalBarCount;
                        break;
                    case TotalBarCondition.OnDate:
                        PreExecute.Enabled = false;
                        PreExecute.Type = PreExecuteState.Date;
                        PreExecute.Date = TradeScript.TotalBarDate;
                        break;
                }
            });

            //TotalBarCondition 變回 None 時（略過第一筆），將 PreExecute 重設為預設筆數
            condSequence.DistinctUntilChanged()
                .Skip(1)
                .Where(i => i == TotalBarCondition.None)
                .Subscribe(_ =>
                {
                    PreExecute.Type = PreExecuteState.Count;
                    PreExecute.Count = Boundary.PreExecuteDataCountDefaultValue;
                    PreExecute.Date = DateTime.Today;
                });

            // The date preload type is never kept: choosing it switches back to count and unlocks
            // the field. This also applies to the date type set by the OnDate branch above.
            PreExecute.TypeChanged
                .Where(i => i == PreExecuteState.Date)
                .Subscribe(_ =>
                {
                    PreExecute.Type = PreExecuteState.Count;
                    PreExecute.Enabled = true;
                })
                .DisposeBy(_disposer);
        }
        #endregion

        #region Handler
        private void HandleSymbolError()
        {
            string propertyName = nameof(SymbolData);
            Action<bool, string> AddOrRemove = (b, msg) =>
            {
                if (b)
                    AddError(msg, propertyName);
                else
                    RemoveError(msg, propertyName);

                Refresh(propertyName);
            };
            {
                // 找「盤中交易自動股數超過5支，自動交易試算頻率僅支援每日或固定時段」
                const int defaultCount = 5;
                // Publish shares a single CombineLatest between both branches. Nothing is emitted
                // until both symbol data and authorisation have produced a value.
                var shouldShowError = _symbolDataChangedSequence
                    .Select(_ => SymbolData)
                    .CombineLatest(_basicSettingService.AutoTradeAuthSequence, (e, i) => Tuple.Create(e, i))
                    .Select(e => new { Data = e.Item1, Auth = e.Item2 })
                    .Publish();

                shouldShowError.Connect().DisposeBy(_disposer);

                var symbolCount = Properties.Resources.ShouldLessThanFive;
                var message = string.Format(symbolCount, defaultCount);

                //尚未登入：單一商品且不超過5支時移除警告，否則顯示警告
                shouldShowError.Where(e => e.Auth == AutoTradeAuth.None)
                    .Select(e => e.Data)
                    .Subscribe(symbolData =>
                {
                    // Without login, only a single-symbol selection of at most 5 symbols passes.
                    // Any group type always shows the warning.
                    if (symbolData.SymbolState == SymbolState.Symbol && symbolData.SymbolCount <= defaultCount)
                        AddOrRemove(false, message);
                    else
                        AddOrRemove(true, message);
                });

                //已登入，權限正式帳號檢測
                shouldShowError.Where(e => e.Auth == AutoTradeAuth.Login)
                    .Select(e => e.Data)
                    .Subscribe((symbolData) =>
                    {
                        AddOrRemove(false, message);
                    });
            }

            // 處理商品設定錯誤訊息
            {
                IDisposable clearPrevious = Disposable.Empty;

                _symbolDataChangedSequence
                    .Select(_ => SymbolData)
                    .Delay(TimeSpan.FromMilliseconds(1))
                    .ObserveOnDispatcher()
                    .Subscribe(symbolData =>
                    {
                        clearPrevious.Dispose();
                        if (symbolData.IsEmpty)
                        {
                            string message = Properties.Resources.ExecutingSymbolErrorPrefix + EnumExtension.GetDescription(ExecutingSymbol);
                            AddOrRemove(true, message);
                            clearPrevious = Disposable.Create(() =>
                            {
                                AddOrRemove(false, message);
                            });
                        }
                        else
                        {
                            clearPrevious = Disposable.Empty;
                        }
                        Refresh(propertyName);
                    });
            }
        }

        //訊息通知
        private void HandleErrorMessage()
        {
            this.GetErrorSequence("HandleTradeScriptSearch").Subscribe((messages) =>
            {
                TradeScriptErrorMessage = messages.FirstOrDefault() ?? "";

            });

            this.GetErrorSequence(nameof(SymbolData)).Subscribe((messages) =>
            {
                ExecutingSymbolErrorMessage = messages.FirstOrDefault() ?? "";
                SymbolData?.ReplaceError(ExecutingSymbolErrorMessage);
            });

            this.GetErrorSequence(nameof(StrategyName)).Subscribe((messages) =>
            {
                StrategyNameErrorMessage = messages.FirstOrDefault() ?? "";
            });

            this.GetErrorSequence("dayError").Subscribe((messages) =>
            {
                FrequencyErrorMessage = messages.FirstOrDefault() ?? "";
            });

            _strategyChangeSequence.Subscribe(_ =>
            {
                ClearAllErrors();
                ErrorNotify = ErrorNotifyState.Off;
            });
        }

        //當策略改變時
        private void HandleStrategyChanged()
        {
            _strategyChangeSequence.Subscribe(_ =>
            {
                StrategyName = "";
            });
        }

        private void HandleAccountChanged()
        {
            var service = _basicSettingService;
            TradeReportWaitingTimeEnable = new VisibleEnabledValue<TradeScriptBasicSettingViewModel> { IsEnabled = false };
            ShowTradeReportWaitingTimeHint = new VisibleEnabledValue<TradeScriptBasicSettingViewModel> { IsEnabled = true, IsVisible = false };
            var accountSequence = _tradeSettingInfo.AccountSequence;
            var typeSequence = _tradeSettingInfo.IsSpotSequence;
            _tradeSettingInfo.RealTradeEnabledSequence.Subscribe(_ => ShowTradeReportWaitingTimeHint.IsVisible = false);
            // The comparer also resets the fee-report controls each time a new account value
            // arrives. Two empty accounts count as equal; otherwise equal means both are non-empty
            // with the same ID and state.
            IObservable<Account> oneStrategyDistinctAccountSeuqence = accountSequence.DistinctUntilChanged((x, y) =>
            {
                TradeReportWaitingTimeEnable.IsEnabled = false;
                TradeReportWaitingTime = service.TradeReportWaitingTime;
                if (x.IsEmpty && y.IsEmpty)
                    return true;
                if (!x.IsEmpty && !y.IsEmpty)
                    return x.State == y.State && x.ID == y.ID;
                return false;
            });

            // Per-account filtering restarts on every strategy load, so the first account of a
            // newly loaded strategy is always emitted even if it matches the previous one.
            // RefCount shares the single upstream subscription.
            var stragtegyDistinctAccountSequence = _strategyChangeSequence.Select(_ => oneStrategyDistinctAccountSeuqence).Switch().Publish().RefCount();

            stragtegyDistinctAccountSequence
                .DistinctUntilChanged((l, r) => !l.IsEmpty && !r.IsEmpty && l.IsFutures == r.IsFutures)
                .Subscribe((acc) =>
            {
                TradeFee = 0;
                if (acc.IsEmpty)
                    return;
                TradeFeeFormat = acc.IsFutures ? "N0" : "N2";
            })
            .DisposeBy(_disposer);
            
            stragtegyDistinctAccountSequence
                .Where(i => !i.IsEmpty)
                .Select(i => i.IsFutures)
                .Subscribe((isFutures) =>
                {
                    TradeFeeUnit = isFutures ? Properties.Resources.TradeFeeUnitFutures : Properties.Resources.TradeFeeUnitNonFutures;
                })
                .DisposeBy(_disposer);

            //預覽倉位計算
            {
                //依帳號是否為空，切換預覽倉位是否可編輯
                stragtegyDistinctAccountSequence
                    .Select(i => i.IsEmpty)
                    .Subscribe((isEmpty) =>
                    {
                        var preview = CustomPosition.Value;
                        if (isEmpty)
                        {
                            preview.Source = CustomPositionSource.Default;
                            preview.Editable = false;
                        }
                        else
                        {
                            preview.Editable = true;
                        }
                    });

                // Account and spot flag are paired until the next strategy load. The report wait
                // time is enabled only when the service supplies one for the account.
                stragtegyDistinctAccountSequence.Where(i => !i.IsEmpty)
                    .Select(acc => typeSequence.Select(type => Tuple.Create(acc, type)).TakeUntil(_strategyChangeSequence)).Switch()
                    .Subscribe(e =>
                    {
                        var acc = e.Item1;
                        bool type = e.Item2;
                        CustomPosition.Value.ChangeAccount(acc.ID, type, acc.Name);
                        if (service.GetAccountTradeReportWaitingTime(acc, out int ms))
                        {
                            TradeReportWaitingTimeEnable.IsEnabled = true;
                            TradeReportWaitingTime = ms;
                        }
                        ShowTradeReportWaitingTimeHint.IsVisible = false;
                    });
            }
        }
        
        private void HandleTradeSettingInfo()
        {
            HandleAccountChanged();
        }

        private void HandleSymbolDataAssignName()
        {
            var isAccountSequence = _symbolDataChangedSequence
                .Select(i => SymbolData)
                .Select(i => SymbolData.SymbolState == SymbolState.Inventory);


            // An inventory source follows the login state of its account. When the account logs
            // out, the display name is wrapped in the not-logged-in format. Switching to another
            // source type cancels this through Switch.
            isAccountSequence
                .Select(isAccount => isAccount ? _basicSettingService.GetAccountChangedSequence(SymbolData.AccountID).DistinctUntilChanged() : Observable.Empty<bool>())
                .Switch()
                .Subscribe(isLogin =>
                {
                    if (isLogin)
                        SymbolData.DisplayName = GetSymbolDataDisplayName();
                    else
                    {
                        string symbolDataDisplayName = SymbolData.DisplayName;
                        SymbolData.DisplayName = string.Format(Properties.Resources.TradeAccountNotLoginFormat, symbolDataDisplayName);
                    }
                })
                .DisposeBy(_disposer);

            isAccountSequence.Where(i => !i)
                .Where(_ => !SymbolData.IsEmpty)
                .Subscribe(_ =>
                {
                    SymbolData.DisplayName = GetSymbolDataDisplayName();
                })
                .DisposeBy(_disposer);
        }

        private string GetSymbolDataDisplayName(bool inventoryIsLogin = false)
        {
            var type = SymbolData.SymbolGroupType;
            var id = SymbolData.SymbolGroupID;

            // A single symbol shows its ID as is; group types get their name from the service.
            // Exceptions are rethrown unchanged.
            if (type == SymbolGroupType.Symbol)
                return SymbolData.SymbolGroupID;
            var result = "";
            try
            {
                result = _basicSettingService.GenGroupSymbolShowName(type, id);
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// 修改商品
        /// </summary>
        private bool UpdateOrNot(IExecutingSymbolServiceTypes.ExecutingSymbolData data, bool isInventory = false, string accountID = "")
        {
            // 修改成功 return true，否則 return false
            bool result = true;

            if (data is null)
            {
                result = false;
            }
            else
            {
                // The first rollback condition passes the error message from FromInventory in the
                // accountID slot, so the comparison is between the current account ID and that
                // message. The data is applied first so SymbolDataChangeQuery can inspect it, then
                // restored if the query refuses.
                var reject = isInventory && SymbolData.SymbolState == SymbolState.Inventory && SymbolData.AccountID == accountID;
                var orgData = SymbolData;
                SymbolData = data;

                if (reject || !_tradeSettingInfo.SymbolDataChangeQuery(data))
                {
                    SymbolData = orgData;
                    result = false;
                }
                else
                {
                    RaisePropertyChanged(() => SymbolData);
                }
            }

            // Users who are not logged in or authorised always see the single-symbol state, even
            // after a successful change.
            ChangeSymbolDisplay(AutoTradeAuth == AutoTradeAuth.Login || AutoTradeAuth == AutoTradeAuth.Use ? SymbolData.SymbolState : SymbolState.Symbol);

            return result;
        }
        #endregion

        #region 自動試算時段
        //建立自動試算時段選單：最近使用的自訂時段、預設時段、分隔線、自訂時段
        private void AutoTradeCollectionInit(string cacheTimes)
        {
            if (AutoTradeTimes == null)
                AutoTradeTimes = new ObservableCollection<AutoTradeTime>();
            AutoTradeTimes.Clear();

            DateTime now = DateTime.Now;
            var futuresNightTime = new AutoTradeTime()
            {
                DisplayName = Properties.Resources.AutoTradeFuturesNightTime,
                CbxTemplate = 0,
                StartTime = new DateTime(now.Year, now.Month, now.Day, 14, 45, 0),
                EndTime = new DateTime(now.Year, now.Month, now.Day, 5, 15, 0)
            };
            var futuresBeforeTime = new AutoTradeTime()
            {
                DisplayName = Properties.Resources.AutoTradeFuturesBeforeTime,
                CbxTemplate = 0,
                StartTime = new DateTime(now.Year, now.Month, now.Day, 8, 35, 0),
                EndTime = new DateTime(now.Year, now.Month, now.Day, 13, 45, 0)
            };
            var securitiesBeforeTime = new AutoTradeTime()
            {
                DisplayName = Properties.Resources.AutoTradeSecuritiesBeforeTime,
                CbxTemplate = 0,
                StartTime = new DateTime(now.Year, now.Month, now.Day, 8, 35, 0),
                EndTime = new DateTime(now.Year, now.Month, now.Day, 13, 40, 0)
            };

            // Consecutive duplicates and malformed entries are skipped. DateTime.Parse puts
            // "HH:mm" on the current date, so all entries share a day with the presets. The night
            // preset ends at 05:15 on that same day, which is earlier than its start.
            if (!string.IsNullOrEmpty(cacheTimes))
            {
                string previous = "";
                foreach (string item in cacheTimes.Split('_'))
                {
                    if (previous == item)
                        continue;
                    previous = item;

                    string[] times = item.Split(' ');
                    if (times.Length != 2)
                        continue;

                    AutoTradeTimes.Add(new AutoTradeTime()
                    {
                        DisplayName = times[0] + "-" + times[1],
                        CbxTemplate = 1,
                        StartTime = DateTime.Parse(times[0]),
                        EndTime = DateTime.Parse(times[1])
                    });
                }
            }

            var customTime = new AutoTradeTime()
            {
                DisplayName = Properties.Resources.AutoTradeCustomTime,
                CbxTemplate = 0
            };
            var separator = new AutoTradeTime()
            {
                DisplayName = "",
                CbxTemplate = 2
            };

            AutoTradeTimes.Add(securitiesBeforeTime);
            AutoTradeTimes.Add(futuresBeforeTime);
            AutoTradeTimes.Add(futuresNightTime);
            AutoTradeTimes.Add(separator);
            AutoTradeTimes.Add(customTime);
        }

        //手動調整時間後，選單切換為自訂時段
        private void CheckAutoTradeTimeCbx()
        {
            if (_isAutoChangeTime)
                return;
            if (SelectedAutoTradeTime == null)
                return;
            if (AutoTradeTimes == null || AutoTradeTimes.Count < 3)
                return;
            // The custom entry is matched by a literal name here, while AutoTradeCollectionInit
            // names it from a resource. These checks apply only when the two strings are the same.
            if (SelectedAutoTradeTime.DisplayName == "自訂時段")
                return;

            // With the flag raised, choosing the custom entry does not copy its unset times back
            // over the ones just edited.
            _isAutoChangeCbx = true;
            SelectedAutoTradeTime = AutoTradeTimes[AutoTradeTimes.Count - 1];
            _isAutoChangeCbx = false;
        }

        //選擇時段後，帶入起訖時間
        private void ChangeAutoTradeTime()
        {
            if (_isAutoChangeCbx)
                return;
            if (SelectedAutoTradeTime == null)
                return;
            if (SelectedAutoTradeTime.DisplayName == "自訂時段")
                return;

            _isAutoChangeTime = true;
            AutoTradeStartTime = SelectedAutoTradeTime.StartTime;
            AutoTradeEndTime = SelectedAutoTradeTime.EndTime;
            _isAutoChangeTime = false;
        }

        //執行頻率為日時，至少需勾選一種洗價方式
        private void CheckTradeCheckBox()
        {
            // The day frequency is matched by display name. Without either tick calculation or
            // timed auto calculation checked, it sets the "dayError" error that HandleErrorMessage
            // shows as FrequencyErrorMessage.
            if (!CalcEveryTickToday && !AutoTradeCheck && SelectedFrequency?.DisplayName == "日")
            {
                ReplaceErrors(new[] { "執行頻率為日，請至少勾選一種洗價方式" }, "dayError");
                return;
            }
            RemoveErrors("dayError");
        }

        private void ChangeAutoTradeVisibility()
        {
            AutoTradeVisibility = AutoTradeCheck ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _tradeScript = null;
                    _symbolData = null;
                    _frequencySelections = null;
                    _selectedFrequency = null;
                    _clickExecutingSymbolSetting = null;
                    _clickTradeScript = null;
                    _clickParameter = null;
                    // These unsubscriptions must match the subscriptions in the constructor, or
                    // the service would keep this page alive. Subscriptions not added to _disposer
                    // are not released here.
                    _translateRuleManager.Dispose();
                    _translateRuleManager = null;

                    var service = _basicSettingService;
                    service.SymbolGroupChange -= SymbolGroupChange;
                    service.FilterStockChange -= FilterStockChange;
                    service.ScriptChange -= ScriptChange;
                    service.StrategyChange -= StrategyChange;

                    ParameterViewModel.Dispose();
                    _disposer.Dispose();
                }
                disposedValue = true;
            }
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
