/*
 * Supplies the concrete parameter kinds shown by the script-parameter editor. The numeric and date
 * kinds only fix the type of the ranged base item. StringEditSpecialParameter turns free text into
 * either a special price name or a number and tracks an input error. SymbolGroupEditParameter lets
 * the user pick a symbol group type from a combo box and fetches the matching symbol data from the
 * executing symbol service. It then either adopts that data with a display label or reverts the
 * selection when nothing usable comes back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Utilities.MVVM;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Utility;

using IExecutingSymbolServiceTypes = CyleRix.StrategySettingWizard.Interface.IExecutingSymbolServiceTypes;

namespace CyleRix.StrategySettingWizard.ViewModel.ScriptParameter
{
    public class IntegerUpDownParameter : RangedParameterItem<int>
    {
    }

    public class DoubleUpDownParameter : RangedParameterItem<double>
    {
    }

    public class DateTimeParameter : RangedParameterItem<DateTime>
    {
    }

    public class ComboBoxParameter : ParameterItem
    {
        public class ComboBoxParameterItem
        {
            public string DisplayName { get; set; }
            public string Value { get; set; }
        }

        public IList<ComboBoxParameterItem> Items { get; set; }
        public ComboBoxParameterItem SelectedItem { get; set; }
    }

    public class ReadOnlyStringParameter : ParameterItem
    {
        public string Value { get; set; }
    }

    public class StringEditParameter : ReadOnlyStringParameter
    {
        /// <summary>
        /// The new modifier hides ReadOnlyStringParameter.Value, so code holding this item as
        /// ReadOnlyStringParameter reads and writes a separate property.
        /// </summary>
        public new string Value { get; set; }
    }

    public class StringEditSpecialParameter : ValidatedViewModelBase, IParameterItem
    {
        string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                // Runs only when the text actually changed. The branches below write _value
                // directly rather than through Value, so this normalization does not run again
                // before RaisePropertyChanged publishes the rewritten text.
                if (Set(ref _value, value, false))
                {
                    // 若 value 為特殊符號，就把目前的 _value 換成特殊符號
                    bool needClear = false;
                    var specialType = ParameterExtension.SpecifyType(value);
                    if (specialType != ParameterExtension.SpecialValue.None)
                    {
                        _resultValue = specialType.ToValueName();
                        // The shown text becomes the full name, which SpecifyType maps back to the
                        // same special value if the view writes it back.
                        _value = specialType.ToFullName();
                        RaisePropertyChanged(() => Value);
                    }
                    else
                    {
                        // 數字格式
                        if(double.TryParse(value, out double result))
                        {
                            // Normalizes numeric text; for example "1.50" becomes "1.5". Parsing
                            // and formatting follow the current culture.
                            _resultValue = result.ToString();
                            _value = _resultValue;
                            RaisePropertyChanged(() => Value);
                        }
                        else
                        {
                            // Unparseable text stays in _value for display, but _resultValue keeps
                            // its last valid content, so GetResult never returns the rejected
                            // text.
                            needClear = true;
                        }
                    }
                    SpecialValueType = specialType;
                    if (needClear)
                    {
                        AddError(BasicSettingError.ParameterInputError, nameof(Value));
                    }
                    else
                    {
                        RemoveError(BasicSettingError.ParameterInputError, nameof(Value));
                    }
                }
            }
        }
        /// <summary>
        /// Starts empty, so GetResult returns "" until a special name or a number has been entered.
        /// </summary>
        string _resultValue = "";
        public string GetResult()
        {
            return _resultValue;
        }

        public string ParameterName { get; set; }
        public string ParameterNameWithValue { get; set; }
        public Action ExportAction { get; set; }
        string _errorMessage;
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                Set(ref _errorMessage, value, false);
            }
        }
        public ParameterExtension.SpecialValue SpecialValueType { get; private set; }
        public StringEditSpecialParameter()
        {
            // Mirrors the error state into ErrorMessage: the first recorded error while HasErrors
            // is true, and an empty string otherwise.
            this.ObserveProperty(vm => vm.HasErrors)
                .Subscribe((hasErrors) =>
                {
                    ErrorMessage = hasErrors ? Errors.First() : "";
                });
        }
    }

    public class SymbolGroupEditParameter : ComboBoxParameter
    {
        GalaSoft.MvvmLight.Command.RelayCommand _clickExecutingSymbolSetting;
        /// <summary>
        /// Both commands are created on first read and reused afterwards, so every binding gets the
        /// same instance.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand ClickExecutingSymbolSetting
        {
            get
            {
                return _clickExecutingSymbolSetting ?? (_clickExecutingSymbolSetting = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
                {
                    ChangeExecutingSymbol();
                }));
            }
        }

        GalaSoft.MvvmLight.Command.RelayCommand _selectionChangedCommand;
        public GalaSoft.MvvmLight.Command.RelayCommand SelectionChangedCommand
        {
            get
            {
                return _selectionChangedCommand ?? (_selectionChangedCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
                {
                    SelectionChanged();
                }));
            }
        }
        /// <summary>
        /// Runs when the user asks for the symbol setting or changes the combo selection. The
        /// selected type, folded by typeConvert, decides which service call opens. A Symbol choice
        /// passes the current group ID only when the current data is already Symbol, and otherwise
        /// passes an empty ID. Any exception inside is caught and dropped, leaving SymbolData and
        /// SelectedItem as they were at that point.
        /// </summary>
        private void ChangeExecutingSymbol()
        {
            /* 將 POP-UP UI 所選擇的 標的類型 和 策略腳本 的標的類型 對應起來 */
            try
            {
                SymbolGroupType comparingSelectedTypes = typeConvert(SelectedItem.Value);

                Interface.IExecutingSymbolServiceTypes.ExecutingSymbolData returnData = new Interface.IExecutingSymbolServiceTypes.ExecutingSymbolData() { };
                Interface.IExecutingSymbolService executingSymbolService = ExecutingSymbolService;
                switch (comparingSelectedTypes)
                {
                    case SymbolGroupType.Symbol:
                        returnData = SymbolData.SymbolGroupType == SymbolGroupType.Symbol ? executingSymbolService.FromSymbol(SymbolData.SymbolGroupID) : executingSymbolService.FromSymbol("");
                        break;
                    case SymbolGroupType.AccountSecurities:
                        returnData = executingSymbolService.FromSymbolGroup();
                        break;
                    case SymbolGroupType.FilterStock:
                        returnData = executingSymbolService.FromFilterStock();
                        break;
                    case SymbolGroupType.File:
                        returnData = executingSymbolService.FromFile();
                        break;
                    case SymbolGroupType.Inventory:
                        break;
                    case SymbolGroupType.TXF:
                        break;
                }

                // A non-null result with a non-empty DisplayName is adopted. Its label is the
                // symbol count followed by 檔 for Symbol, the bare file name for File (a path
                // ending in list.txt gives list.txt), and the service's DisplayName for every
                // other type.
                if (returnData != null && returnData.DisplayName != String.Empty)
                {
                    SymbolData = returnData;
                    if (comparingSelectedTypes == SymbolGroupType.Symbol)
                        SymbolGroupDisplayName = SymbolData.SymbolCount.ToString() + "檔";
                    else if (comparingSelectedTypes == SymbolGroupType.File)
                        SymbolGroupDisplayName = System.IO.Path.GetFileName(SymbolData.DisplayName);
                    else
                        SymbolGroupDisplayName = SymbolData.DisplayName;
                }
                else
                {
                    // Otherwise the combo selection goes back to the item whose type matches the
                    // current SymbolData after folding; if no item matches, SelectedItem stays as
                    // the user chose it.
                    SymbolGroupType initSymbolGroupType = typeConvert(SymbolData.SymbolGroupType);
                    SymbolGroupEditParameterItem initComboBoxItem = Items.Where
                        (i => (
                        i.Value == initSymbolGroupType)
                        ).FirstOrDefault();

                    if (initComboBoxItem != null)
                    {
                        SelectedItem = initComboBoxItem;
                        /* UI 更新需延後執行 */
                        Commons.DelayExecute(() =>
                        {
                            RaisePropertyChanged(() => SelectedItem);
                        });
                    }
                        
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// UI 選取後更新對照組
        /// </summary>
        private void SelectionChanged()
        {
            // 個股為主須為全名
            if (SymbolData != null)
            {
                // When the current data has one of the account-like types, only a selected item
                // whose value is AccountSecurities is skipped; for example, Inventory data with
                // the AccountSecurities item chosen opens nothing. For other types, only a choice
                // equal to the current type is skipped. With no SymbolData, the change is always
                // processed.
                if (typeConvert(SymbolData.SymbolGroupType) == SymbolGroupType.AccountSecurities)
                {
                    if (SelectedItem == null || SelectedItem.Value == SymbolGroupType.AccountSecurities)
                        return;
                }
                else 
                {
                    // Nothing selected also skips the popup for a non-account type.
                    if (SelectedItem == null || SymbolData.SymbolGroupType == SelectedItem.Value)
                        return;
                }
            }
            ChangeExecutingSymbol();
        }

        /// <summary>
        /// Folds AccountSecurities, Inventory, NormalGroup, SystemCollection and
        /// SystemCollectionSingle into AccountSecurities; every other type is returned unchanged.
        /// </summary>
        private SymbolGroupType typeConvert(SymbolGroupType s)
        {
            if (s == SymbolGroupType.AccountSecurities || s == SymbolGroupType.Inventory || s == SymbolGroupType.NormalGroup 
                || s == SymbolGroupType.SystemCollection || s == SymbolGroupType.SystemCollectionSingle)
            {
                return SymbolGroupType.AccountSecurities;
            }
            return s;
        }

        string _symbolGroupDisplayName;
        public string SymbolGroupDisplayName
        {
            get
            {
                return _symbolGroupDisplayName;
            }
            set
            {
                Set(ref _symbolGroupDisplayName, value);
            }
        }

        /// <summary>
        /// Must be assigned before ChangeExecutingSymbol makes its service calls; SymbolData holds
        /// the currently adopted selection.
        /// </summary>
        public IExecutingSymbolService ExecutingSymbolService { get; set; }
        public IExecutingSymbolServiceTypes.ExecutingSymbolData SymbolData { get; set; }
        public string VarName { get; set; }
        /// <summary>
        /// The new modifier hides ComboBoxParameter.Items and SelectedItem, so code that sees this
        /// object as ComboBoxParameter gets the base members, not these typed ones.
        /// </summary>
        public new IList<SymbolGroupEditParameterItem> Items { get; set; }
        public new SymbolGroupEditParameterItem SelectedItem { get; set; }
        public class SymbolGroupEditParameterItem
        {
            public string DisplayName { get; set; }
            public SymbolGroupType Value { get; set; }
        }
    }

}
