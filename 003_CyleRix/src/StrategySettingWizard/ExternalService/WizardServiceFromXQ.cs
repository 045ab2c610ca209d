/*
 * Adapts the host platform's shared managers (symbol utilities, script manager, app info, trade
 * helper, profit and strategy managers) to the many wizard service interfaces, so the wizard's
 * view models work through a single object. Script arguments become editable parameter view models
 * whose ExportAction closures write the edits back into the original XQScriptArg objects. Symbol
 * pickers open host dialogs over the wizard window's handle and return ExecutingSymbolData flagged
 * for execution on new symbols. Login, logout, account, font size and auto-trade authorization
 * changes are exposed as Rx sequences. The three-argument constructor calls AddEvents to hook host
 * events and records each unhook in a CompositeDisposable that Dispose releases; the window and
 * strategy arrive through observable sequences, so members that use them need those sequences to
 * have emitted first.
 */
using GalaSoft.MvvmLight;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.Script;
using BrideMex.Common.Trade;
using BrideMex.Interface;
using BrideMex.Interface.Manager;
using BrideMex.Interface.Util;
using BrideMex.Utilities.Logger;
using CyleRix.Components.MessageBox;
using CyleRix.Modules;
using CyleRix.Properties;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Interface.TradeScriptService;
using CyleRix.StrategySettingWizard.Utility;
using CyleRix.StrategySettingWizard.ViewModel.ScriptParameter;
using CyleRix.Utility;
using CyleRix.ViewConfig;
using JalriLia;
using ExecutingSymbolData = CyleRix.StrategySettingWizard.Interface.IExecutingSymbolServiceTypes.ExecutingSymbolData;
using SpecialValue = CyleRix.StrategySettingWizard.ViewModel.ScriptParameter.ParameterExtension.SpecialValue;

namespace CyleRix.StrategySettingWizard.ExternalService
{
    /// <summary>
    /// Implemented mostly with explicit interface members, so callers reach each service only
    /// through the matching interface reference; the few public members (Create, AddEvents,
    /// Dispose, RecoverScriptArgSymbolGroup, the static helpers) are the ones reachable on the
    /// class itself.
    /// </summary>
    internal class WizardServiceFromXQ :
        IStrategySettingWizardService,
        ITradeScriptService,
        IBasicSettingService,
        IExecutingSymbolService,
        IOpenUrl,
        ISymbolEvent,
        ICustomPositionService,
        ILogInfo,
        IMessageService,
        ISymbolNameGetter,
        IAutoTradeAuthSequence,
        ITradeSettingService,
        IBuildStrategyService,
        IStrategyUpdate,
        IWizardLifecycle,
        ILogout,
        IOrdinalNumberTranslator,
        IFontSizeChange,
        IDisposable,
        ISettingPagesService,
        ISaveStrategyModification,
        IPreviewSettingPagesService
    {
        /// <summary>
        /// Holds one unhook action for each host event subscribed in AddEvents. Dispose disposes it
        /// and then sets it to null, so AddEvents must not run after Dispose.
        /// </summary>
        private CompositeDisposable _eventDisposer = new CompositeDisposable();
        /// <summary>
        /// These static accessors read the host instance on every access instead of caching it, so
        /// each call sees whatever manager the host holds at that moment.
        /// </summary>
        private static IXQSymbolGroupUtil XqSymbolUtil
        {
            get
            {
                return BrideMexMgr.Instance.XQSymbolUtil;
            }
        }
        private static IXQScriptManager XqScriptMgr
        {
            get
            {
                return BrideMexMgr.Instance.XQScriptMgr;
            }
        }
        private static IXQAppInfoManager AppInfoManager
        {
            get
            {
                return BrideMexMgr.Instance.XQAppInfoManager;
            }
        }
        private static IXQTradeHelperWrapper TradeHelperWrapper
        {
            get
            {
                return BrideMexMgr.Instance.XQTradeHelperWrapper;
            }
        }
        private static ViewSettingManager ViewSettingManager
        {
            get
            {
                // The property shares its name with the ViewSettingManager type, so the getter
                // qualifies the type through its namespace to reach the static ViewSetting
                // instance.
                return ViewConfig.ViewSettingManager.ViewSetting;
            }
        }
        private static XSTradeProfitManager ProfitManager
        {
            get
            {
                return JalriLia.JalriLia.Instance.ProfitManager;
            }
        }
        private static JalriLia.JalriLia TradeStrategyManager
        {
            get
            {
                return JalriLia.JalriLia.Instance;
            }
        }

        private static ClassifyTreeManager TreeManager
        {
            get
            {
                return ClassifyTreeManager.TreeViewManager;
            }
        }
        #region IWizardLifecycle

        /// <summary>
        /// Assigned from the window sequence passed to the constructor. It serves as owner for
        /// message boxes and dialogs and as the source of _windowHandle.
        /// </summary>
        private Window _wizardWindow;
        /// <summary>
        /// Builds a new WindowInteropHelper on every read. In WPF, Handle is IntPtr.Zero until the
        /// window's native window exists, and reading it with no window set throws from the
        /// helper's constructor.
        /// </summary>
        private IntPtr _windowHandle
        {
            get
            {
                return new WindowInteropHelper(_wizardWindow).Handle;
            }
        }

        /// <summary>
        /// Wraps the strategy from the strategy sequence through Create. It stays null until that
        /// sequence emits, and the IWizardLifecycle.Strategy accessors dereference it directly.
        /// </summary>
        private IUpdatableStrategy _strategy;

        /// <summary>
        /// Returns an error message for a rejected strategy name, or null when the name is accepted
        /// (see CheckStrategyName).
        /// </summary>
        private Func<string, string> _treeItemNameChecker;

        /// <summary>
        /// Set only by ForTabWizard. When true, Cancel and Finish leave the window open.
        /// </summary>
        bool _isForTabWizard;

        /// <summary>
        /// Points at the subject created in AddEvents, which emits the account ID of each logged-in
        /// account. The subject is hot and keeps no history, so consumers prepend their own
        /// starting value.
        /// </summary>
        private IObservable<string> _accountLoginLogoutSequence;

        #endregion
        /// <summary>
        /// Only asks for a file name: readFileContent is false, so the file is never opened, and
        /// the parsed values are thrown away.
        /// </summary>
        internal static bool ImportCsvTxtFile(out string outFileName)
        {
            IList<IList<string>> outValues;
            return ImportCsvTxtFile(out outFileName, out outValues, ',', false);
        }
        /// <summary>
        /// Returns true with the chosen path when the user confirms the dialog. Otherwise it
        /// returns false with both outputs null.
        /// </summary>
        internal static bool ImportCsvTxtFile(
            out string outFileName, out IList<IList<string>> outValues, char splitCharacter = ',', bool readFileContent = true)
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                Filter = "text files(*.txt;*.csv)|*.txt;*.csv",
                CheckFileExists = true
            };

            // ShowDialog returns bool?, so both false and null (dialog closed) go to the cancel
            // branch.
            if (dlg.ShowDialog() == true)
            {
                outFileName = dlg.FileName;
                // Created even when the content is not read, so a confirmed dialog always yields a
                // non-null list, empty in that case.
                outValues = new List<IList<string>>();
                if (readFileContent)
                {
                    using (var sr = new StreamReader(outFileName))
                    {
                        while (!sr.EndOfStream)
                        {
                            // Each line becomes one row, split on the given character with no
                            // quote handling. With ',' the line "a,b,,c" gives the four fields
                            // "a", "b", "" and "c", and an empty line gives one empty field.
                            var valueRaw = sr.ReadLine().Split(splitCharacter);
                            outValues.Add(valueRaw);
                        }
                    }
                }

                return true;
            }
            else
            {
                outFileName = null;
                outValues = null;
                return false;
            }
        }

        /// <summary>
        /// Writes every row as one text line and returns false when the user cancels the save
        /// dialog. Nothing is written in that case.
        /// </summary>
        internal static bool ExportCSVFile(IEnumerable<IEnumerable<string>> exportValues, string defaultFileName,
            char splitCharacter = ',')
        {
            SaveFileDialog dlg = new SaveFileDialog
            {
                FileName = defaultFileName,
                DefaultExt = ".csv",
                Filter = "CSV files|*.csv",
                CheckFileExists = false
            };

            if (dlg.ShowDialog() == true)
            {
                StringBuilder builder = new StringBuilder();

                foreach (var val in exportValues)
                {
                    // Fields are joined with a comma and not escaped, so a field that contains a
                    // comma reads back as two fields.
                    string rowString = string.Join(",", (IEnumerable<string>)val);
                    builder.AppendLine(rowString);
                }

                // File.WriteAllText replaces any existing file at the chosen path completely.
                File.WriteAllText(dlg.FileName, builder.ToString());

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Lazy iterator that maps each script argument to a parameter view model, picked by the
        /// argument's UI control type. Index carries that type's numeric value. Argument types
        /// without a case (KType, Account, NoEditDropListString and any other) yield nothing, so
        /// the output can be shorter than the argument list. Every enumeration builds new view
        /// models and closures.
        /// </summary>
        private IEnumerable<IndexedItem> GetParameterItems(XQScript script)
        {
            // The null-conditional chain turns a null script, argument list or inner list into an
            // empty sequence instead of an exception.
            IEnumerable<XQScriptArg> args = script?.ScriptArgList?.ArgList;

            foreach (var item in args ?? Enumerable.Empty<XQScriptArg>())
            {
                ScriptArgUIType uiType = item.GetControlType();

                string name = item.Name;
                string value = item.Value;
                string key = item.Key;
                List<Tuple<string, string>> param_DICT = item.Param_DICT;
                long param_DBL_MIN = item.Param_DBL_MIN;
                long param_DBL_MAX = item.Param_DBL_MAX;
                long param_DBL_STEP = item.Param_DBL_STEP;

                switch (uiType)
                {
                    case ScriptArgUIType.StringEdit:
                        var result = new ViewModel.ScriptParameter.StringEditParameter { ParameterName = name, Value = value };
                        // The closure captures the original argument, so the edited value only
                        // reaches the script when ExportAction is invoked. Building or editing the
                        // view model alone changes nothing.
                        result.ExportAction = () => { item.Value = result.Value; };
                        yield return new IndexedItem { Value = result, Index = (int)uiType };
                        break;
                    case ScriptArgUIType.DropListString:
                        ComboBoxParameter dropListString = GenerateComboBox(item, param_DICT);
                        yield return new IndexedItem { Value = dropListString, Index = (int)uiType };
                        break;
                    case ScriptArgUIType.DropListEnum:
                        // Offers four fixed choices in this order. Because GenerateComboBox is
                        // called with isEnum, the stored value is the position in this order: a
                        // stored "2" selects High, and choosing Close writes back "1".
                        var enumArr = new[] { SpecialValue.Open, SpecialValue.Close, SpecialValue.High, SpecialValue.Low };
                        IEnumerable<Tuple<string, string>> item_dict = enumArr.Select(i => new Tuple<string, string>(ParameterExtension.ToDisplayName(i), ParameterExtension.ToValueName(i)));
                        ComboBoxParameter dropListEnum = GenerateComboBox(item, item_dict, isEnum: true);
                        yield return new IndexedItem { Value = dropListEnum, Index = (int)uiType };

                        break;
                    case ScriptArgUIType.DropListBool:
                        // Maps the display text to the stored value "0" or "1". GenerateComboBox
                        // compares values numerically, so a stored "1.0" also selects True.
                        Tuple<string, string>[] boolArr = new Tuple<string, string>[]
                        {
                            new Tuple<string, string>("False", "0"),
                            new Tuple<string, string>("True", "1"),
                        };
                        ComboBoxParameter dropListBool = GenerateComboBox(item, boolArr);
                        yield return new IndexedItem { Value = dropListBool, Index = (int)uiType };

                        break;
                    // The text shown comes from Value for the NUMBER subtype and from DBLSubValue
                    // otherwise. On export the view model's result is written to both fields, so
                    // they hold the same text afterwards.
                    case ScriptArgUIType.StringEditSpecial:
                        var parameter = new ViewModel.ScriptParameter.StringEditSpecialParameter { ParameterName = name };
                        parameter.ExportAction =
                            () =>
                            {
                                string specialValue = parameter.GetResult();
                                item.Value = specialValue;
                                item.DBLSubValue = specialValue;
                            };
                        parameter.Value = item.DBLSubType == ScriptArgSubType.NUMBER ? value : item.DBLSubValue;
                        yield return new IndexedItem { Value = parameter, Index = (int)uiType };

                        break;
                    case ScriptArgUIType.DateTime:
                        // Minimum and maximum are stored as yyyyMMdd integers and converted with
                        // ParseDate. A bound that is not a valid date throws while the item is
                        // being produced.
                        var datetimeParameter = new ViewModel.ScriptParameter.DateTimeParameter
                        {
                            ParameterName = name,
                            Minimum = ParseDate((int)param_DBL_MIN),
                            Maximum = ParseDate((int)param_DBL_MAX),
                        };
                        // Value is parsed as a double and then truncated to an integer, so text
                        // written as a decimal number is still accepted. Text that does not parse
                        // throws a FormatException, and digits that are not a valid date throw
                        // from the DateTime constructor.
                        DateTime val = ParseDate((int)double.Parse(value));
                        datetimeParameter.Value = val;
                        datetimeParameter.ExportAction =
                            () =>
                            {
                                DateTime newVal = datetimeParameter.Value;
                                // Written back in the same yyyyMMdd digit form that ParseDate
                                // reads.
                                item.Value = newVal.ToString("yyyyMMdd");
                            };
                        yield return new IndexedItem { Value = datetimeParameter, Index = (int)uiType };

                        break;
                    case ScriptArgUIType.NumberEdit:
                        // The long bounds and step are cast to int. The value is parsed as a
                        // double and truncated toward zero, so "12.7" shows 12, and export writes
                        // the integer text, dropping any fraction.
                        var numParameter = new ViewModel.ScriptParameter.IntegerUpDownParameter { ParameterName = name, Minimum = (int)param_DBL_MIN, Maximum = (int)param_DBL_MAX, Increment = (int)param_DBL_STEP };
                        numParameter.Value = (int)double.Parse(value);
                        numParameter.ExportAction = () => { item.Value = numParameter.Value.ToString(); };
                        yield return new IndexedItem { Value = numParameter, Index = (int)uiType };
                        break;
                    case ScriptArgUIType.SymbolGroup:
                        SymbolGroupEditParameter symbolGroup = GenerateSymbolGroupEditParameter(item);
                        yield return new IndexedItem { Value = symbolGroup, Index = (int)uiType };
                        break;
                    case ScriptArgUIType.KType:
                    case ScriptArgUIType.Account:
                    case ScriptArgUIType.NoEditDropListString:
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Turns (display, stored value) pairs into combo items, selects the item that matches the
        /// argument's current value, and attaches an ExportAction that writes the choice back.
        /// </summary>
        private ComboBoxParameter GenerateComboBox(XQScriptArg item, IEnumerable<Tuple<string, string>> source, bool isEnum = false)
        {
            // Compares numerically when both sides parse as doubles, so "1" matches "1.00".
            // Otherwise it falls back to ordinal string equality. Parsing uses the current
            // culture.
            Func<string, object, bool> Equal = (s, o) =>
            {
                double sDouble;
                double objDouble;
                if (double.TryParse(s.ToString(), out sDouble) && double.TryParse(o.ToString(), out objDouble))
                {
                    return sDouble == objDouble;
                }
                else
                {
                    return s.ToString() == o.ToString();
                }
            };
            bool isNumberType = item.DBLSubType == ScriptArgSubType.NUMBER;
            // The current selection is kept in Value for the NUMBER subtype and in DBLSubValue for
            // every other subtype. The export below writes to the same field.
            string takenKey = isNumberType ? item.Value : item.DBLSubValue;

            ComboBoxParameter.ComboBoxParameterItem[] items =
                source.Select(i =>
                {
                    string displayName = i.Item1;
                    string val = i.Item2;
                    return new ComboBoxParameter.ComboBoxParameterItem { DisplayName = displayName, Value = val };
                }).ToArray();

            int index;

            if (isEnum)
            {
                // For enums the stored text is the position itself: "3" gives index 3 (Low in the
                // four-item list). The text must parse as a number and fall within the items, or
                // items[index] throws.
                index = (int)double.Parse(takenKey);
            }
            else
            {
                // Finds the pair whose stored value matches, then locates its item by display
                // name. The index counts the items before the first one with that name.
                var selectedTuple = source.FirstOrDefault(i => Equal(i.Item2, takenKey));
                if (selectedTuple != default(Tuple<string, string>))
                {
                    var valueString = selectedTuple.Item1;
                    // Example: pairs ("False","0"), ("True","1") with takenKey "1" match
                    // ("True","1"). TakeWhile stops at the second item, so index is 1. If two
                    // pairs share a display name, the earlier item is chosen.
                    index = items.TakeWhile(i => i.DisplayName != valueString).Count();
                }
                else
                {
                    index = -1;
                }
            }



            // An index of -1 means nothing matched, and the selection is left at the item type's
            // default.
            ComboBoxParameter.ComboBoxParameterItem selectedItem = -1 == index ? default(ComboBoxParameter.ComboBoxParameterItem) : items[index];


            var result = new ComboBoxParameter
            {
                ParameterName = item.Name,
                Items = items,
                SelectedItem = selectedItem
            };

            // Runs only when the wizard exports. Key receives the selected display name. The
            // stored value goes to Value for NUMBER arguments and to DBLSubValue otherwise; for
            // enums it is the selected item's position in Items rather than its Value.
            result.ExportAction = () =>
            {
                item.Key = result.SelectedItem.DisplayName;
                Action<string> setNumberType = s => { item.Value = s; };
                Action<string> setDoubleType = s => { item.DBLSubValue = s; };

                var chooseAction = isNumberType ? setNumberType : setDoubleType;
                var objItem = result.SelectedItem;

                var key = isEnum ? result.Items.IndexOf(objItem).ToString() : objItem.Value;

                chooseAction?.Invoke(key);
            };

            return result;
        }

        /// <summary>
        /// Builds the symbol-source chooser for a symbol-group argument. The choices are four fixed
        /// types in the order single symbols, group, filter stock and file, each with its localized
        /// name.
        /// </summary>
        private SymbolGroupEditParameter GenerateSymbolGroupEditParameter(XQScriptArg item)
        {
            List<Tuple<SymbolGroupType, string>> typeMap = new List<Tuple<SymbolGroupType, string>>
            {
                Tuple.Create(SymbolGroupType.Symbol, Resources.SymbolGroupTypeString_Symbol),
                Tuple.Create(SymbolGroupType.GroupStock, Resources.SymbolGroupTypeString_Group),
                Tuple.Create(SymbolGroupType.FilterStock, Resources.SymbolGroupTypeString_FilterStock),
                Tuple.Create(SymbolGroupType.File, Resources.SymbolGroupTypeString_File),
            };

            SymbolGroupEditParameter.SymbolGroupEditParameterItem[] items = typeMap.Select(i => { var type = i.Item1; var name = i.Item2; return new SymbolGroupEditParameter.SymbolGroupEditParameterItem { DisplayName = name, Value = type }; }).ToArray();
            SymbolGroupType symbolGroupType = item.SymbolGroupType;
            // All group-like types collapse to GroupStock so that they select the one group entry.
            // The argument's original type is still kept in SymbolData and in the display-name
            // lookup below.
            switch (symbolGroupType)
            {
                case SymbolGroupType.GroupSymbol:
                case SymbolGroupType.Member:
                case SymbolGroupType.GroupStock:
                case SymbolGroupType.GroupSymbol_HasChild:
                case SymbolGroupType.GroupStock_HasChild:
                    symbolGroupType = SymbolGroupType.GroupStock;
                    break;
                default:
                    break;
            }

            int index = -1;
            // Looks up by type and then finds the position by display name, as GenerateComboBox
            // does. A type outside the four, such as TradeAccount, gives -1 and no selection.
            var selectedTuple = typeMap.FirstOrDefault(i => i.Item1 == symbolGroupType);
            if (selectedTuple != default(Tuple<SymbolGroupType, string>))
            {
                var valueString = selectedTuple.Item2;
                index = items.TakeWhile(i => i.DisplayName != valueString).Count();
            }
            else
            {
                index = -1;
            }
            SymbolGroupEditParameter.SymbolGroupEditParameterItem selectedItem = -1 == index ? default(SymbolGroupEditParameter.SymbolGroupEditParameterItem) : items[index];

            // The display name comes from the host by default. For a File argument only the
            // file-name part of the stored path is shown. For Symbol arguments, the count of
            // comma-separated symbols followed by a fixed suffix is shown.
            string symbolGroupDisplayName = XqSymbolUtil.GenGroupSymbolShowName(item.SymbolGroupType, item.GroupID);
            if (item.SymbolGroupType == SymbolGroupType.File)
            {
                symbolGroupDisplayName = Path.GetFileName(item.GroupID);
            }
            if (item.SymbolGroupType == SymbolGroupType.Symbol)
            {
                // Example: "A,B,C" splits into 3 parts. An empty string still splits into one
                // empty part, which is why the length check below forces the count to 0.
                int symbolCount = symbolGroupDisplayName.Split(',').Length;
                if (symbolGroupDisplayName.Length == 0)
                {
                    symbolCount = 0;
                }
                symbolGroupDisplayName = symbolCount.ToString() + "檔";
            }

            // Passing this as ExecutingSymbolService lets the parameter view open the symbol
            // pickers in this class. SymbolData starts from the argument's raw type and group ID,
            // before the group-like types are collapsed.
            var result = new SymbolGroupEditParameter
            {
                ParameterName = item.Name,
                Items = items,
                SelectedItem = selectedItem,
                ExecutingSymbolService = this,
                SymbolGroupDisplayName = symbolGroupDisplayName,
                VarName = item.VarName,
                SymbolData = new ExecutingSymbolData
                {
                    SymbolGroupID = item.GroupID,
                    SymbolGroupType = item.SymbolGroupType
                }
            };

            // Copies the chosen type and group ID back only when SymbolData is present. Value is
            // set to the group ID as well, so GroupID and Value match after export.
            result.ExportAction = () =>
            {
                item.Key = result.SelectedItem.DisplayName;
                if (result.SymbolData != null)
                {
                    item.SymbolGroupType = result.SymbolData.SymbolGroupType;
                    item.GroupID = result.SymbolData.SymbolGroupID;
                    item.Value = result.SymbolData.SymbolGroupID;
                }
            };

            return result;

        }

        #region ISymbolNameGetter

        /// <summary>
        /// Treats the ID as a single-symbol group, so the host returns that symbol's display name.
        /// It is static so that the static Translate can use it.
        /// </summary>
        private static string GetSymbolName(string id)
        {
            return XqSymbolUtil.GenGroupSymbolShowName(SymbolGroupType.Symbol, id);
        }

        string ISymbolNameGetter.GetSymbolName(string id)
        {
            return GetSymbolName(id);
        }

        #endregion

        #region ICustomPositionService

        /// <summary>
        /// Converts a host position into a row for the custom position editor. The decimal price
        /// becomes a double. AccountPosition and AccountPrice start with the same values as
        /// Position and Price.
        /// </summary>
        public static ICustomPositionRowData Translate(TradePosition position)
        {
            var result = new CustomPositionRowData
            {
                SymbolID = position.Symbol,
                SymbolName = GetSymbolName(position.Symbol),
                Position = position.Position,
                Price = decimal.ToDouble((position.Price)),
                FromLastExecution = position.FromLastExecution,
                CreatePositionTime = position.Entry,
            };

            result.AccountPosition = result.Position;
            result.AccountPrice = result.Price;

            return result;
        }

        #endregion

        #region ITradeScriptService.GetParameterItems
        /// <summary>
        /// Splits a yyyyMMdd integer by division: year = num / 10000, month = the two middle
        /// digits, day = the last two digits. Zero or any impossible month or day throws
        /// ArgumentOutOfRangeException from the DateTime constructor.
        /// </summary>
        private DateTime ParseDate(int num)
        {
            int year = num / 10000;
            int month = num % 10000 / 100;
            int day = num % 100;
            DateTime result = new DateTime(year, month, day);

            return result;
        }

        #endregion

        #region ITradeScriptService

        private bool IsNull(int? val)
        {
            return (val == default(int?));
        }

        /// <summary>
        /// A null property gives None. When both fields are set, FirstBarDate wins over Totalbar,
        /// so OnDate takes precedence over OnCount.
        /// </summary>
        private TotalBarCondition ToTotalBarCondition(ScriptItemProperty prop)
        {
            if (prop == null)
            {
                return TotalBarCondition.None;
            }

            if (!IsNull(prop.FirstBarDate))
            {
                return TotalBarCondition.OnDate;
            }

            if (!IsNull(prop.Totalbar))
            {
                return TotalBarCondition.OnCount;
            }

            return TotalBarCondition.None;
        }

        #endregion

        #region ITradeScriptService.GetSymbolData(Outside data)

        /// <summary>
        /// Changes the passed instance in place and returns it. The flag is true only when the
        /// group type is in the builder's EnabledExecuteWhenAddNewSymbol set.
        /// </summary>
        private ExecutingSymbolData AppendEnabledExecuteWhenAddNewSymbol(ExecutingSymbolData data)
        {
            data.EnabledExecuteWhenAddNewSymbol = WizardStrategyBuilder.EnabledExecuteWhenAddNewSymbol.Contains(data.SymbolGroupType);
            return data;
        }

        #endregion

        /// <summary>
        /// The symbol ID is ignored. Only the account whose holdings changed is pushed to
        /// _customPositionChange.
        /// </summary>
        private void TradeHelperWrapper_AccountHoldingChange(string accID, string SymbolID)
        {
            _customPositionChange.OnNext(accID);
        }

        /// <summary>
        /// Hooks the host events and records an unhook action for each one in _eventDisposer. Every
        /// call adds more handlers and replaces _accountLoginLogoutSequence with a new subject, so
        /// anything subscribed to the earlier subject stops receiving logins.
        /// </summary>
        public void AddEvents()
        {
            #region ICustomPositionService
            TradeHelperWrapper.AccountHoldingChange += TradeHelperWrapper_AccountHoldingChange;
            _eventDisposer
                .Add(() =>
                {
                    TradeHelperWrapper.AccountHoldingChange -= TradeHelperWrapper_AccountHoldingChange;
                });
            #endregion


            #region 觀察帳戶登入

            // AccountListSequence and GetAccountChangedSequence read the field when they are
            // called, so they need this method to have run first. Otherwise the field is null.
            var accountLoginSubject = new Subject<string>();
            _accountLoginLogoutSequence = accountLoginSubject;
            AccountLoginEvent loginHandler = (info, _) =>
            {
                // Notifications with no info or no account ID are logged and dropped, so
                // subscribers never receive null.
                if (info == null || info.AccountID == null)
                {
                    Logger.LogUI.Info("WizardService", "Account ID is null");
                    return;
                }
                accountLoginSubject.OnNext(info.AccountID);

            };
            TradeHelperWrapper.AccountLogin += loginHandler;

            // The handler is removed before the subject is disposed, so a late login event cannot
            // call OnNext on a disposed subject, which would throw ObjectDisposedException.
            _eventDisposer
                .Add(() =>
                {
                    TradeHelperWrapper.AccountLogin -= loginHandler;

                    accountLoginSubject.Dispose();
                });
            #endregion

        }
        /// <summary>
        /// Receives the account ID each time the host reports a holdings change for that account
        /// (see TradeHelperWrapper_AccountHoldingChange).
        /// </summary>
        private Subject<string> _customPositionChange = new Subject<string>();
        /// <summary>
        /// Hooks no events and leaves the window, strategy and login sequence unset. Members that
        /// depend on them need the other constructor.
        /// </summary>
        public WizardServiceFromXQ() { }
        /// <summary>
        /// Each emission of the two sequences replaces the current window or strategy, so the
        /// latest value wins. The subscriptions are not stored in _eventDisposer.
        /// </summary>
        public WizardServiceFromXQ(IObservable<Window> windowSequence, IObservable<XSTradeStrategy> strategySequence, Func<string, string> nameChecker)
        {
            windowSequence?.Subscribe(v => { _wizardWindow = v; });

            ITradeScriptService serv = this;

            // Every strategy is wrapped through Create, whose constructor immediately runs Import
            // to take a synced clone from the strategy manager.
            strategySequence?.Subscribe(strategy => { _strategy = serv.Create(strategy); });

            _treeItemNameChecker = nameChecker;

            this.AddEvents();
        }

        /// <summary>
        /// Observable.Return emits during subscription, so the window and strategy are already set
        /// when the constructor returns. The object initializer then sets _isForTabWizard, which
        /// keeps Cancel and Finish from closing the hosting window.
        /// </summary>
        public static WizardServiceFromXQ ForTabWizard(Window window, XSTradeStrategy strategy, Func<string, string> nameChecker)
        {
            return new WizardServiceFromXQ(Observable.Return(window), Observable.Return(strategy), nameChecker)
            {
                _isForTabWizard = true
            };
        }

        #region IStrategySettingWizardService

        bool IWizardLifecycle.IsSuccess { get; set; }

        /// <summary>
        /// Each read builds a new sequence that binds the main window's XqLogout event by name
        /// through reflection. It emits true once per logout and never completes.
        /// </summary>
        IObservable<bool> ILogout.LogoutNotification
        {
            get
            {
                return Observable
                    .FromEventPattern(BrideMexMainWindow.Instance, "XqLogout")
                    .Select(e => true);
            }
        }

        #endregion

        #region ISymbolEvent

        /// <summary>
        /// These events forward add and remove straight to the host managers. The handler is stored
        /// by the host, so a subscriber stays referenced until it removes itself.
        /// </summary>
        event SymbolGroupChangeEvent ISymbolEvent.SymbolGroupChange
        {
            add
            {
                XqSymbolUtil.SymbolGroupChange += value;
            }

            remove
            {
                XqSymbolUtil.SymbolGroupChange -= value;
            }
        }

        event FilterStockChangeEvent ISymbolEvent.FilterStockChange
        {
            add
            {
                XqSymbolUtil.FilterStockChange += value;
            }

            remove
            {
                XqSymbolUtil.FilterStockChange -= value;
            }
        }

        event ScriptChangeEvent ISymbolEvent.ScriptChange
        {
            add
            {
                XqScriptMgr.ScriptChange += value;
            }

            remove
            {
                XqScriptMgr.ScriptChange -= value;
            }
        }

        event StrategyPropertyChangeEvent ISymbolEvent.StrategyChange
        {
            add
            {
                TradeStrategyManager.StrategyPropertyChange += value;
            }

            remove
            {
                TradeStrategyManager.StrategyPropertyChange -= value;
            }
        }

        private class TradeStrategyManager_StrategyPropertyChange_Args
        {
            public string ID { get; set; }

            public StrategyChangeEnum Enum { get; set; }
        }

        #endregion

        #region IFontSizeChange

        /// <summary>
        /// Each subscriber first gets the font size for the configured level, then one value for
        /// every XSFontInfoChange. Every level is mapped to a size through the font info manager.
        /// </summary>
        IObservable<double> IFontSizeChange.FontSizeSequence
        {
            get
            {
                // ObserveOnDispatcher takes the dispatcher of the thread that reads this property,
                // so the property must be read on the UI thread for change values to arrive there.
                var homeChangeObservable = Observable
                    .FromEventPattern<XSFontInfoChangeEventArgs>(ViewConfig.ViewSettingManager.ViewSetting, "XSFontInfoChange")
                    .Select(e => e.EventArgs.NewValue)
                    .ObserveOnDispatcher();

                return Observable
                    .Merge(
                        Observable
                        .Return(true)
                        .Select(_ =>
                        {
                            FontSizeLevel result;
                            // Runs when Return emits, which is at subscription, so each subscriber
                            // reads the configuration anew. A value that does not parse as a
                            // FontSizeLevel falls back to Normal.
                            return (Enum.TryParse(ViewSettingManager.GetParameterValue(ConfigEnum.FONT_SIZE), out result)) ? result : FontSizeLevel.Normal;
                        }),
                        homeChangeObservable
                    )
                    .Select(info => CyleRix.Utility.XSFontInfoManager.Manager.GetFontInfo(info).FontSize);
            }
        }
        #endregion

        #region IStrategyProfit

        event StrategyProfitChangeEvent IPreviewSettingPagesService.StrategyProfitChangeEvent
        {
            add
            {
                ProfitManager.StrategyProfitChange += value;
            }

            remove
            {
                ProfitManager.StrategyProfitChange -= value;
            }
        }

        public event StrategyProfitClearEvent StrategyProfitClearEvent
        {
            add
            {
                ProfitManager.StrategyProfitClear += value;
            }

            remove
            {
                ProfitManager.StrategyProfitClear -= value;
            }
        }

        #endregion

        #region IBasicSettingService

        String IBasicSettingService.GenGroupSymbolShowName(SymbolGroupType groupType, string id)
        {
            return XqSymbolUtil.GenGroupSymbolShowName(groupType, id);
        }

        int IBasicSettingService.TradeReportWaitingTime
        {
            get
            {
                return JalriLia.JalriLia.Instance.TradeReportWaitingTimeManager.DefaultTradeReportWaitingTime;
            }
        }

        /// <summary>
        /// Always sets result. For an account known to the trade helper it returns true with the
        /// waiting time for that account's TSID; otherwise it returns false with the default
        /// waiting time.
        /// </summary>
        bool IBasicSettingService.GetAccountTradeReportWaitingTime(Account account, out int result)
        {
            var id = account.ID;

            var accInfo = JalriLia.JalriLia.Instance.XQTradeHelperWrapper.GetAccountInfo(id);
            if (accInfo != null)
            {
                result = JalriLia.JalriLia.Instance.TradeReportWaitingTimeManager.GetTradeReportWaitingTime(accInfo.TSID);

                return true;
            }
            else
            {
                result = JalriLia.JalriLia.Instance.TradeReportWaitingTimeManager.DefaultTradeReportWaitingTime;

                return false;
            }
        }

        #endregion


        /// <summary>
        /// Cancel and Finish behave the same way: they close the owned window unless it is a tab
        /// wizard, and do nothing when no window has been set.
        /// </summary>
        void IWizardLifecycle.Cancel()
        {
            if (!_isForTabWizard)
            {
                _wizardWindow?.Close();
            }
        }

        /// <summary>
        /// The account argument is not used; the host's general trade settings dialog opens every
        /// time.
        /// </summary>
        void ITradeSettingService.DoSafetySetting(Account account)
        {
            TradeHelperWrapper.ShowXQTradeSettingDlg();
        }

        void IWizardLifecycle.Finish()
        {
            if (!_isForTabWizard)
            {
                _wizardWindow?.Close();
            }
        }

        #region IExecutingSymbolService

        /// <summary>
        /// Only the path is taken; the file is not read here. The full path serves as both group ID
        /// and display name, and a cancelled dialog returns null.
        /// </summary>
        ExecutingSymbolData IExecutingSymbolService.FromFile()
        {
            string outFileName;
            if (ImportCsvTxtFile(out outFileName))
            {
                var result = new ExecutingSymbolData
                {
                    SymbolGroupType = SymbolGroupType.File,
                    SymbolState = SymbolState.File,
                    DisplayName = outFileName,
                    SymbolGroupID = outFileName
                };

                return this.AppendEnabledExecuteWhenAddNewSymbol(result);
            }
            return null;
        }

        ExecutingSymbolData IExecutingSymbolService.FromFilterStock()
        {
            string temp;
            // Opens the host's filter-stock picker with an empty initial selection. A cancelled
            // dialog or a blank selection returns null.
            if (XqSymbolUtil.DoInvokeSelectStrategyDlg(_windowHandle, "", out temp) && !string.IsNullOrWhiteSpace(temp))
            {
                SymbolGroupType type = SymbolGroupType.FilterStock;
                string id = temp;
                string displayName = XqSymbolUtil.GenGroupSymbolShowName(SymbolGroupType.FilterStock, temp);
                var result = new ExecutingSymbolData
                {
                    SymbolGroupType = type,
                    SymbolState = SymbolState.FilterStock,
                    DisplayName = displayName,
                    SymbolGroupID = id
                };
                return this.AppendEnabledExecuteWhenAddNewSymbol(result);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Opens no dialog: the account ID becomes the group ID of a TradeAccount group. No
        /// DisplayName is set.
        /// </summary>
        ExecutingSymbolData IExecutingSymbolService.GetInventory(string accountID)
        {
            var type = SymbolGroupType.TradeAccount;
            var result = new ExecutingSymbolData
            {
                SymbolGroupType = type,
                SymbolState = SymbolState.Inventory,
                SymbolGroupID = accountID
            };

            return this.AppendEnabledExecuteWhenAddNewSymbol(result);
        }

        /// <summary>
        /// The close-button handler sets a cancel flag, because a selected account may still be
        /// present after the user closes the window. Both a cancel and no selection return null
        /// with an empty account ID.
        /// </summary>
        ExecutingSymbolData IExecutingSymbolService.FromInventory(string initialID, out string accountID)
        {
            AccountSelectWindowCreator windowCreator = new AccountSelectWindowCreator(_wizardWindow);
            bool isCanceled = false;

            windowCreator.OnCloseWindowClicked += (_, __) => { isCanceled = true; };
            windowCreator.ShowDialog(initialID);
            var accountInfo = windowCreator.SelectedAccountInfo;

            if (accountInfo == null || isCanceled)
            {
                accountID = string.Empty;
                return null;
            }
            else
            {
                accountID = accountInfo.AccountID;
                return ((IExecutingSymbolService)this).GetInventory(accountID);
            }
        }

        /// <summary>
        /// The group ID keeps the raw text from the dialog, while DisplayName and SymbolCount come
        /// from the host-formatted list. A cancelled dialog returns null.
        /// </summary>
        ExecutingSymbolData IExecutingSymbolService.FromSymbol(string initial)
        {
            string temp;

            if (!XqSymbolUtil.DoInvokeSymbolListDlg(_windowHandle, Resources.ChooseSymbol, initial, out temp)) { return null; }

            var type = SymbolGroupType.Symbol;
            string outSymbolList = temp;

            List<string> list;
            XqSymbolUtil.FormatStockNameListAT(out list, temp, true);
            var concat = string.Join(",", list.ToArray());
            var count = list.Count();

            var result = new ExecutingSymbolData
            {
                SymbolGroupType = type,
                SymbolState = SymbolState.Symbol,
                SymbolGroupID = outSymbolList,
                DisplayName = concat,
                SymbolCount = count
            };

            return this.AppendEnabledExecuteWhenAddNewSymbol(result);
        }

        /// <summary>
        /// The dialog allows several selections, but only the first one is used. A cancelled dialog
        /// or an empty selection returns null.
        /// </summary>
        ExecutingSymbolData IExecutingSymbolService.FromSymbolGroup()
        {
            var selectedGroup = new List<Tuple<SymbolGroupType, string>>();
            if (!XqSymbolUtil.DoInvokeSymbolSetMultiSelectDlg(_windowHandle, ref selectedGroup)) { return null; }

            if (selectedGroup.Count > 0)
            {
                SymbolGroupType type = selectedGroup[0].Item1;
                string symbolGroupID = selectedGroup[0].Item2;
                string displayName = XqSymbolUtil.GenGroupSymbolShowName(selectedGroup[0].Item1, selectedGroup[0].Item2);

                var result = new ExecutingSymbolData
                {
                    DisplayName = displayName,
                    SymbolState = SymbolState.SymbolGroup,
                    SymbolGroupType = type,
                    SymbolGroupID = symbolGroupID
                };

                return this.AppendEnabledExecuteWhenAddNewSymbol(result);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region ITradeSettingService

        /// <summary>
        /// Emits once at subscription, again after each main-window login, and again after each
        /// account login, re-reading the account list every time. Each emitted list is a lazy
        /// projection, so enumerating it again queries the host again. The getter needs AddEvents
        /// to have set _accountLoginLogoutSequence.
        /// </summary>
        IObservable<IEnumerable<Account>> ITradeSettingService.AccountListSequence
        {
            get
            {
                var mainWindow = BrideMexMainWindow.Instance;
                return Observable
                    .Merge(
                        Observable
                        .FromEventPattern(mainWindow, "XqLogin")
                        .Select(_ => true),
                        _accountLoginLogoutSequence.Select(_ => true),
                        Observable.Return(true)
                    )
                    .Select(_ => TradeHelperWrapper.GetAccountList()
                        .Select(acc => new Account
                        {
                            Name = acc.AccountName,
                            ID = acc.AccountID,
                            IsFutures = acc.AccountType == TradeAccountType.ATACC_FUTURE,
                        }));
            }
        }

        /// <summary>
        /// StartWith gives the current state at subscription. After that only logins of the given
        /// account trigger a fresh IsTradeAccountsLogin query. Example: on the sequence for "A",
        /// logins of "A" and then "B" produce two values: the start value and the one for "A".
        /// </summary>
        IObservable<bool> IBasicSettingService.GetAccountChangedSequence(string accountID)
        {
            return _accountLoginLogoutSequence
                .Where(id => accountID == id)
                .Select(_ => true)
                .StartWith(true)
                .Select(_ => TradeHelperWrapper.IsTradeAccountsLogin(accountID));
        }

        /// <summary>
        /// Looks the key up in the app settings. A missing or empty value does nothing; otherwise
        /// Process.Start hands the text to the shell, which opens it with the default handler.
        /// </summary>
        void IBasicSettingService.OpenAutoTradeHelp(string key)
        {
            var url = AppInfoManager.GetSettingValue(key);
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            System.Diagnostics.Process.Start(url);
        }

        /// <summary>
        /// An empty message shows nothing. Buy calls ExtModuleForExpired with a fixed argument;
        /// LearnMore opens the host trial dialog owned by the wizard window; Cancel and any other
        /// result do nothing.
        /// </summary>
        void IBasicSettingService.OpenTrialMessageBox(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }
            var result = TrialPopupMessageBox.ShowDialog(_wizardWindow, msg);
            switch (result)
            {
                case TrialPopupMessageBoxResult.Buy:
                    BrideMex.BrideMexMgr.Instance.XQAppInfoManager.ExtModuleForExpired(3);
                    break;
                case TrialPopupMessageBoxResult.LearnMore:
                    IntPtr handle = new WindowInteropHelper(_wizardWindow).Handle;
                    BrideMex.BrideMexMgr.Instance.XQAppInfoManager.ShowTrialDialog(handle);
                    break;
                case TrialPopupMessageBoxResult.Cancel:
                default:
                    break;
            }
        }
        private Random random = new Random();

        /// <summary>
        /// A lazy projection of the host's supported frequencies. Only the IDs 8 and 11 are marked
        /// IsDayAverage.
        /// </summary>
        IEnumerable<Frequency> IBasicSettingService.GetDefaultFrequencies()
        {
            return AppInfoManager.XSTradeStrategySupportedFreq
                .Select(i =>
                {
                    var id = i.Item1;
                    var displayName = i.Item2;
                    var result = new Frequency
                    {
                        ID = id,
                        DisplayName = displayName,
                        IsDayAverage = new[] { 8, 11 }.Any(ii => ii == id)
                    };
                    return result;
                });
        }

        TradeScript IBasicSettingService.ScriptConvert(XQScript xqScript)
        {
            // A blank script ID gives the empty script without querying the host.
            var hasScriptDefined = !string.IsNullOrWhiteSpace(xqScript.ScriptID);

            if (!hasScriptDefined)
            {
                return TradeScript.GetEmpty();
            }

            var prop = XqScriptMgr.GetScriptItemProperty(xqScript.GroupID, xqScript.ScriptID, ScriptType.STRATEGY_SCRIPT);

            var result = new TradeScript
            {
                ScriptImplementation = xqScript,
                ScriptName = XqScriptMgr.GetScriptName(xqScript.GroupID, xqScript.ScriptID),
                IsDirty = XqScriptMgr.IsScriptDirty(xqScript.GroupID, xqScript.ScriptID),
                TotalBarCondition = ToTotalBarCondition(prop),
            };

            // prop is non-null in both the OnCount and OnDate cases, because ToTotalBarCondition
            // returns None for a null property. OnDate converts the yyyyMMdd integer with
            // ParseDate.
            switch (result.TotalBarCondition)
            {
                case TotalBarCondition.OnCount:
                    int? totalBarCount = prop.Totalbar;
                    if (totalBarCount.HasValue)
                    {
                        result.TotalBarCount = totalBarCount.Value;
                    }
                    break;
                case TotalBarCondition.OnDate:
                    int? totalBarDate = prop.FirstBarDate;
                    if (totalBarDate.HasValue)
                    {
                        result.TotalBarDate = ParseDate(totalBarDate.Value);
                    }
                    break;
                case TotalBarCondition.None:
                default:
                    break;
            }

            return result;
        }
        /// <summary>
        /// Copies the symbol-group choices from the current parameter view models into the
        /// arguments of a new script. It matches by VarName among radio-button string arguments.
        /// The first matching argument is updated; arguments with no match keep their own values.
        /// </summary>
        public void RecoverScriptArgSymbolGroup(ScriptParameterViewModel parameterViewModel, XQScript newScript)
        {
            List<XQScriptArg> originArgs = newScript.ScriptArgList.ArgList;
            List<SymbolGroupEditParameter> symbolList = parameterViewModel.Parameters.Select(o => o as SymbolGroupEditParameter).Where(w => w != null).ToList();
            IEnumerable<XQScriptArg> newFilterStockArgs = originArgs
                .Where(arg => arg.Type == ScriptArgType.RadioButtonArg && arg.DBLSubType == ScriptArgSubType.STRING);
            if (newFilterStockArgs == null)
            {
                return;
            }
            foreach (var origin in symbolList)
            {
                var replacedSym = newFilterStockArgs.FirstOrDefault(arg => arg.VarName == origin.VarName);
                if (replacedSym != null)
                {
                    replacedSym.Value = origin.SymbolData.SymbolGroupID;
                    replacedSym.GroupID = origin.SymbolData.SymbolGroupID;
                    replacedSym.SymbolGroupType = origin.SymbolData.SymbolGroupType;
                }
            }


        }

        /// <summary>
        /// Each search asks the host for at most 10 strategy scripts. The result is lazy, so
        /// GetXQScript runs as the results are enumerated, and ScriptConvert (name, dirty state,
        /// bar condition) runs only when a result's Value function is invoked.
        /// </summary>
        ISearchService IBasicSettingService.ScriptSearchService
        {
            get
            {
                return SearchServiceExtension.ToSearchService(
                        searchText =>
                        {
                            var data = XqScriptMgr.SearchScripts(searchText, ScriptType.STRATEGY_SCRIPT, 10);

                            IBasicSettingService service = this;

                            return data.Select(d =>
                           {
                               XQScript script = XqScriptMgr.GetXQScript(d.GroupID, d.ScriptID, ScriptType.STRATEGY_SCRIPT);
                               Func<TradeScript> getResult = () => { return service.ScriptConvert(script); };

                               var result = new SearchResult
                               {
                                   DisplayName = script.Name,
                                   Value = getResult
                               };

                               return result;
                           });
                        });
            }
        }

        /// <summary>
        /// Returns an empty string for an unknown account or an account with no name.
        /// </summary>
        string IBasicSettingService.GetAccountName(string accountID)
        {
            var accountInfo = TradeHelperWrapper.GetAccountInfo(accountID);

            return accountInfo?.AccountName ?? string.Empty;
        }

        /// <summary>
        /// A script with no implementation opens the editor with empty group and script IDs.
        /// </summary>
        void IBasicSettingService.OpenScriptEditor(TradeScript script)
        {
            var scriptImpl = script.ScriptImplementation;
            XqScriptMgr.OpenScript(scriptImpl?.GroupID ?? string.Empty, scriptImpl?.ScriptID ?? string.Empty, ScriptType.STRATEGY_SCRIPT);
        }

        /// <summary>
        /// The host search dialog supplies the script through its out parameter. Null means nothing
        /// was chosen and is passed on to the caller unconverted.
        /// </summary>
        TradeScript IBasicSettingService.ModifyTradeScript()
        {
            XqScriptMgr.DoModualSearchScriptDB(_windowHandle, string.Empty, string.Empty, out XQScript script);

            if (script == null)
            {
                return null;
            }

            return ((IBasicSettingService)this).ScriptConvert(script);
        }

        /// <summary>
        /// Changes the TradeScript's underlying script in place. A null result from the dialog
        /// leaves the existing argument list unchanged.
        /// </summary>
        void IBasicSettingService.ModifyParameters(TradeScript script)
        {
            var impl = script.ScriptImplementation;

            var argList = XqScriptMgr.DoModualScriptArgListDB(_windowHandle, impl.ScriptArgList);

            if (argList == null)
            {
                return;
            }

            impl.ScriptArgList = argList;
        }

        IEnumerable<Account> ITradeSettingService.ModifyAccountCollection()
        {
            MessageBox.Show("ModifyAccountCollection");
            return Enumerable.Empty<Account>();
        }

        #endregion

        #region ILogInfo

        void ILogInfo.Log(string logMessage)
        {
            Logger.LogUI.Info(logMessage);
        }

        #endregion
        #region IMessageService

        /// <summary>
        /// The message gets the validation-error prefix and ": ", and is shown with the wizard
        /// window as owner. The button the user presses is ignored.
        /// </summary>
        void IMessageService.ShowErrorMessage(string message)
        {
            XSMessageBox.ShowDialog(
                XSMessageBoxIconType.Alert,
                Resources.AutoTradeCenter,
                Resources.ValidationErrorPrefix + ": " + message,
                owner: _wizardWindow,
                button: XSMessageBoxButtonType.ConfirmCancel);
        }

        /// <summary>
        /// A null or empty title uses the overload without a title.
        /// </summary>
        void IMessageService.ShowMessage(string message, string title)
        {
            if (string.IsNullOrEmpty(title))
            {
                XSMessageBox.ShowDialog(message, owner: _wizardWindow, button: XSMessageBoxButtonType.Confirm);
            }
            else
            {
                XSMessageBox.ShowDialog(title, message, owner: _wizardWindow, button: XSMessageBoxButtonType.Confirm);
            }
        }

        #endregion

        /// <summary>
        /// A blank name is rejected with the empty-name message. Otherwise the checker decides:
        /// null means accepted, and a missing checker also yields null, so the name is accepted. If
        /// the checker throws, the exception is logged and the name is rejected with the empty-name
        /// message.
        /// </summary>
        bool IBasicSettingService.CheckStrategyName(XSTradeStrategy strategy, string newName, out string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(newName))
            {
                errorMessage = Resources.StrategyNameEmpty;
                return false;
            }
            try
            {
                errorMessage = _treeItemNameChecker?.Invoke(newName);
                return errorMessage == null;
            }
            catch (Exception e)
            {
                Logger.LogUI.Info("新增策略檢查名稱exception(ID:" + e.Message + ")");
            }
            errorMessage = Resources.StrategyNameEmpty;
            return false;
        }
        /// <summary>
        /// Opens a web search for the text in the default browser. The text is escaped with
        /// Uri.EscapeDataString, and null searches for nothing.
        /// </summary>
        void IOpenUrl.OpenUrl(string searching)
        {
            System.Diagnostics.Process.Start("https://www.google.com/search?q=" + Uri.EscapeDataString(searching ?? string.Empty));
        }

        /// <summary>
        /// Prefixes the number with a fixed character and applies no range check, so 3 and -1
        /// become that character followed by "3" or "-1".
        /// </summary>
        string IOrdinalNumberTranslator.Translate(int num)
        {
            string result;

            result = "第" + num;
            return result;
        }

        /// <summary>
        /// Shows a confirm/cancel dialog whose result carries a checkbox state. Cancel gives
        /// Cancel; confirm with the box checked gives Yes; confirm with it unchecked or
        /// undetermined gives No.
        /// </summary>
        YesNoCancelEnum IMessageService.YesNoCancel(string message)
        {
            var result = XSMessageBox.ShowDialog(
                     XSMessageBoxIconType.Question,
                     Resources.AutoTradeCenter,
                      message,
                     Resources.Yes,
                     owner: _wizardWindow,
                     button: XSMessageBoxButtonType.ConfirmCancel);

            if (result.ButtonState == XSMessageBoxButtonType.Cancel)
            {
                return YesNoCancelEnum.Cancel;
            }
            else
            {
                if (!(result.IsChecked.HasValue && result.IsChecked.Value))
                {
                    return YesNoCancelEnum.No;
                }
                else
                {
                    return YesNoCancelEnum.Yes;
                }
            }
        }

        /// <summary>
        /// Returns true only for Confirm; any other way of closing the dialog gives false.
        /// </summary>
        bool IMessageService.YesNo(string message)
        {
            return XSMessageBox.ShowDialog(
                 XSMessageBoxIconType.Question,
                 Resources.AutoTradeCenter,
                 message,
                 owner: _wizardWindow,
                 button: XSMessageBoxButtonType.ConfirmCancel).ButtonState == XSMessageBoxButtonType.Confirm;
        }
        #region IBuildStrategyService

        /// <summary>
        /// Null until the strategy sequence given to the constructor has emitted.
        /// </summary>
        IUpdatableStrategy IBuildStrategyService.InitialStrategy
        {
            get { return _strategy; }
        }

        #endregion

        #region IStrategyUpdate

        /// <summary>
        /// Both accessors dereference _strategy, so they throw NullReferenceException before a
        /// strategy has arrived. The setter replaces the wrapper's working copy only, not the
        /// manager's stored strategy.
        /// </summary>
        BrideMex.Common.XSTradeStrategy IWizardLifecycle.Strategy
        {
            get
            {
                return _strategy.Strategy;
            }
            set
            {
                _strategy.Strategy = value;
            }
        }

        XSTradeStrategy IWizardLifecycle.CreateNewStrategy()
        {
            return JalriLia.JalriLia.Instance.GetNewStrategy();
        }

        /// <summary>
        /// Writes the wrapper's current working copy back to the strategy manager.
        /// </summary>
        void ISaveStrategyModification.SaveModification()
        {
            TradeStrategyManager.ModifyStrategy(_strategy.Strategy, true);
        }

        /// <summary>
        /// Import first replaces the working copy with a fresh synced clone from the manager, so
        /// the editor starts from the saved state and not from unsaved edits.
        /// </summary>
        bool IPreviewSettingPagesService.Edit(IUpdatableStrategy strategy, int jumpIndex)
        {
            strategy.Import();
            return CyleRix.Utility.WizardUtility.ModifyStrategy(strategy.Strategy, jumpIndex);
        }

        #endregion

        string IBasicSettingService.GetStrategyName(string id)
        {
            return TradeStrategyManager.GetStrategyName(id);
        }

        void IPreviewSettingPagesService.UpdateTradeMonitoring(string id, out decimal dayProfit, out decimal strategyProfit)
        {
            dayProfit = ProfitManager.GetStrategyDayProfit(id);
            strategyProfit = ProfitManager.GetStrategyTotalProfit(id);

        }

        /// <summary>
        /// Returns the host's dirty flag for the script, which this service treats as not yet
        /// compiled.
        /// </summary>
        bool IBasicSettingService.CheckIsNotCompiled(string groupID, string scriptId)
        {
            return XqScriptMgr.IsScriptDirty(groupID, scriptId);
        }

        /// <summary>
        /// Uses the manager's copied profit for the strategy. An unknown ID gives all-zero
        /// positions rather than null.
        /// </summary>
        PositionData IPreviewSettingPagesService.UpdatePositionValue(string id)
        {
            var profit = ProfitManager.GetCopiedStrategyProfit(id);
            if (profit != null)
            {
                return new PositionData
                {
                    PositionAmountsLong = profit.StrategyStatementData.PositionAmount_Long,
                    PositionAmountsShort = profit.StrategyStatementData.PositionAmount_Short,
                    PositionGoodsLong = profit.StrategyStatementData.PositionCount_Long,
                    PositionGoodsShort = profit.StrategyStatementData.PositionCount_Short
                };
            }
            else
            {
                return new PositionData
                {
                    PositionAmountsShort = 0,
                    PositionGoodsShort = 0,
                    PositionAmountsLong = 0,
                    PositionGoodsLong = 0
                };
            }
        }


        #region ICustomPositionService

        /// <summary>
        /// FromAsync is cold: the host query or refresh runs again for each subscription, and
        /// Take(1) ends the sequence after the first result. Positions are translated before Status
        /// is checked, so the list must exist even on failure. A false Status is logged as a
        /// timeout and still yields HasValue true, with no rows and the reported update time.
        /// </summary>
        private IObservable<CustomPositionResult> GetInventoryImplementation(string inputID, TradingType type, bool isToRefresh)
        {
            return Observable
                .FromAsync(async () =>
                {
                    if (isToRefresh)
                    {
                        return await TradeHelperWrapper.RefreshHoldingPosition(inputID, type);
                    }
                    return await TradeHelperWrapper.QueryHoldingPosition(inputID, type);
                })
                .Take(1)
                .Select(result =>
                {
                    CustomPositionResult showData = null;

                    var hasDone = result.Status;
                    var tuples = result.Positions.Select(Translate).ToArray();

                    var updatedTime = result.UpdateTime;

                    if (hasDone)
                    {
                        showData = new CustomPositionResult
                        {
                            HasValue = true,
                            Value = tuples,
                            Time = updatedTime,
                        };
                    }
                    else
                    {
                        Logger.LogUI.Info("初始部位編輯Query timeout(ID:" + inputID + ")");

                        showData = new CustomPositionResult
                        {
                            HasValue = true,
                            Value = new ICustomPositionRowData[] { },
                            Time = updatedTime,
                        };
                    }

                    return showData;
                });
        }

        /// <summary>
        /// isSpot chooses SPOT; otherwise the account is queried as FUTURE. Refresh asks the host
        /// to refresh the holdings instead of only querying them.
        /// </summary>
        IObservable<CustomPositionResult> ICustomPositionService.Refresh(string inputID, bool isSpot)
        {
            var type = isSpot ? TradingType.SPOT : TradingType.FUTURE;
            return GetInventoryImplementation(inputID, type, true);
        }
        IObservable<CustomPositionResult> ICustomPositionService.GetInventoryData(string inputID, bool isSpot)
        {
            var type = isSpot ? TradingType.SPOT : TradingType.FUTURE;
            // Select plus Switch delays building the inner query sequence until someone
            // subscribes, and it is then forwarded unchanged.
            return Observable.Return(true).Select(_ => GetInventoryImplementation(inputID, type, false)).Switch();
        }
        #endregion

        #region ITradeScriptService
        /// <summary>
        /// Produces the view models from the script's arguments, then overwrites each one's
        /// ParameterNameWithValue with the host's display string at the same position. The host
        /// list therefore must not be longer than the produced items.
        /// </summary>
        IEnumerable<IParameterItem> IBasicSettingService.GetParameterItems(TradeScript inputScript)
        {
            var impl = inputScript.ScriptImplementation;
            IParameterItem[] result = GetParameterItems(impl).Select(i => i.Value).ToArray();

            var argInShowString = XqScriptMgr.GetArgListShowString(impl);

            // Selecting only the index gives 0, 1, 2 and so on up to the number of display strings
            // minus one.
            foreach (var i in argInShowString.Select((v, index) => index))
            {
                var replacedName = argInShowString[i];
                result[i].ParameterNameWithValue = replacedName;
            }

            return result;
        }

        /// <summary>
        /// Holds a strategy ID and a working copy. The constructor runs Import at once, so the
        /// passed instance is replaced by a synced clone whenever the manager knows that ID, and
        /// kept as it is otherwise.
        /// </summary>
        class XQUpdatableStrategy : IUpdatableStrategy
        {
            /// <summary>
            /// Does nothing when the manager no longer has a strategy with this ID. Otherwise it
            /// saves the working copy and writes an "edit" user-action log with the auth flag (Y
            /// only for ATAUTH_ALL), the strategy ID and the script ID.
            /// </summary>
            public void Export()
            {
                var tempStrategy = TradeStrategyManager.GetClonedStrategy(this.ID);

                if (tempStrategy != null)
                {
                    TradeStrategyManager.ModifyStrategy(this.Strategy, true);
                    var auth = TradeStrategyManager.XQAppWrapper.GetAutoTradeAuth() == BrideMex.Common.Enums.AutoTradeAuth.ATAUTH_ALL ? "Y" : "N";
                    var attributes = new List<Tuple<string, string>>
                    {
                        Tuple.Create("auth", auth),
                        Tuple.Create("atid", this.Strategy.ID),
                        Tuple.Create("guid", this.Strategy.ScriptSetting.Script.ScriptID)
                    };

                    TradeStrategyManager.XQAppWrapper.WriteATUserActionLog("edit", attributes);
                }
            }

            /// <summary>
            /// Replaces the working copy with a fresh clone after syncing its script. An unknown ID
            /// leaves the current copy in place.
            /// </summary>
            public void Import()
            {
                var strategy = TradeStrategyManager.GetClonedStrategy(this.ID);
                if (strategy != null)
                {
                    TradeStrategyManager.SyncStrategyScript(strategy);

                    this.Strategy = strategy;
                }
            }

            public XQUpdatableStrategy(XSTradeStrategy strategy)
            {
                this.ID = strategy.ID;
                this.Strategy = strategy;
                this.Import();
            }

            public string ID { get; set; }

            public BrideMex.Common.XSTradeStrategy Strategy { get; set; }
        }

        /// <summary>
        /// Wraps the given strategy in a new XQUpdatableStrategy. Each call builds a separate
        /// wrapper that runs its own Import.
        /// </summary>
        public IUpdatableStrategy Create(XSTradeStrategy strategy)
        {
            return new XQUpdatableStrategy(strategy);
        }
        #endregion

        #region IAutoTradeAuthSequence

        /// <summary>
        /// Emits at subscription and after each main-window login. The host is read anew every
        /// time, so each subscriber sees the current value.
        /// </summary>
        IObservable<AutoTradeAuth> IAutoTradeAuthSequence.AutoTradeAuthSequence
        {
            get
            {
                var mainWindow = BrideMexMainWindow.Instance;

                var winLoginSeq = Observable
                    .FromEventPattern(mainWindow, "XqLogin")
                    .Select(_ => true);

                var initialSeq = Observable.Return(true)
                    .Select(_ => true);

                var loginTriggerSeq = Observable
                    .Merge(winLoginSeq, initialSeq);

                // Read again on every trigger, so each login reports the current value.
                Func<AutoTradeAuth> authentication = () => AppInfoManager.GetAutoTradeAuth();

                var result = loginTriggerSeq.Select(_ => authentication());

                return result;
            }
        }

        #endregion

        #region ICustomPositionService

        /// <summary>
        /// Passes this object in as the position, logout and basic-setting services, wraps the
        /// initial arguments in a single-value sequence, and uses the wizard window as owner. The
        /// utility's return value and result are passed back as they come.
        /// </summary>
        bool ICustomPositionService.Modify(XSTradeStrategy strategy, ICustomPositionSettingService settingService, string accountName, string accountID, TradingType tradingType, CustomPositionArgs initialArgs, out CustomPositionArgs result)
        {
            ICustomPositionService positionService = this;
            ILogout logout = this;
            IBasicSettingService basicSettingService = this;
            return CyleRix.Utility.CustomPositionUtility.SetCustomPosition(strategy, settingService, accountName, accountID, tradingType, Observable.Return(initialArgs), positionService, logout, basicSettingService, _wizardWindow, out result);
        }

        #endregion

        /// <summary>
        /// Disposing the CompositeDisposable runs the unhook actions recorded in AddEvents, which
        /// remove the host handlers and dispose the login subject. The field is then null, so
        /// Dispose must run only once.
        /// </summary>
        public void Dispose()
        {
            _eventDisposer.Dispose();
            _eventDisposer = null;

            _wizardWindow = null;

            _strategy = null;
            _treeItemNameChecker = null;



            _accountLoginLogoutSequence = null;


        }

        /// <summary>
        /// Pairs a parameter view model with the numeric UI type that produced it.
        /// </summary>
        private class IndexedItem
        {
            public IParameterItem Value { get; set; }

            public int Index { get; set; }
        }
    }
}
