/*
 * Builds a read-only WPF page that summarizes one trading strategy's script settings: script name
 * and parameters, symbol group, frequency, history start, auto-trade timing, account and order
 * conditions, initial positions and SDT options. SetStrategy is the entry point. It fetches the
 * strategy for a Guid into _tradeStrategy, then calls the Set* methods in sequence, and each one
 * reads that field and writes text and visibility onto named XAML elements. Account-dependent
 * sections run only when real dealing is enabled. Initial positions load asynchronously through
 * ParserPosition, LoadPositionSource and ParserPositionData, which share the _isQuerying and
 * _isNeedRefresh flags and the _items collection bound to the list view. A one-time edit tip is
 * driven by ShowEditTip and ConfirmButton_Click, which share _messageBox and a small preference
 * store under the user data path.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Script;
using BrideMex.Common.Trade;
using BrideMex.Utilities;
using Logger = BrideMex.Utilities.Logger;
using BrideMex.Utilities.Storage;

using CyleRix.Components.DragTabWindow;
using CyleRix.Components.Interface;
using CyleRix.Interface;
using CyleRix.Properties;
using CyleRix.StrategySettingWizard.Utility;
using CyleRix.Components.MessageBox;
using JalriLia;
using System.IO;

namespace CyleRix.Components.ScriptSetting
{
    /// <summary>
    /// 腳本狀態設定
    /// </summary>
    public partial class ScriptSettingPage : UserControl, IStrategyContent
    {
        #region 選擇部位
        /// <summary>
        /// Rows shown in uxListView. The constructor binds this collection as ItemsSource, so
        /// clearing or adding here updates the list directly. It is only changed through the
        /// Dispatcher, because the position load finishes asynchronously.
        /// </summary>
        private ObservableCollection<ScriptSettingItem> _items;
        #endregion
        /// <summary>
        /// XSTradeStrategy
        /// </summary>
        private XSTradeStrategy _tradeStrategy;
        /// <summary>
        /// 選擇部位
        /// </summary>
        private DispatcherOperation _operation;
        /// <summary>
        /// 選擇部位
        /// </summary>
        private bool _isNeedRefresh;
        /// <summary>
        /// 選擇部位
        /// </summary>
        private bool _isQuerying;
        /// <summary>
        /// Backing field for ClickOpenScripEditor, created on the first read of the property and
        /// reused afterwards.
        /// </summary>
        private RelayCommand _clickOpenScripEditor;
        /// <summary>
        /// Stored by SetStrategy after the strategy lookup succeeds. SetPositionRadioButton uses
        /// its Guid for the running-state check, and the holding-change handler uses it as a null
        /// guard.
        /// </summary>
        private StrategyInfo _strategyInfo;
        /// <summary>
        /// The edit tip dialog currently shown, or null. ShowEditTip, ConfirmButton_Click and
        /// window_Closing attach or detach its confirm-button handler through this field.
        /// </summary>
        private XSMessageBox _messageBox;
        /// <summary>
        /// Per-instance guard, so this page shows the edit tip at most once, whatever the stored
        /// preference says.
        /// </summary>
        private bool IsFirstTimeShowToolTip = true;
        /// <summary>
        /// Folder handed to StrategyDataStorage for the edit-tip preference; it is read once, when
        /// the page is constructed.
        /// </summary>
        private readonly string _dbPath = BrideMexMgr.Instance.UserConfig.UserDataPath;
        public ScriptSettingPage()
        {
            // Any binding in the page's XAML that has no source of its own resolves against the
            // page itself, which is how the ClickOpenScripEditor command is reached.
            DataContext = this;

            InitializeComponent();
            #region 選擇部位

            _items = new ObservableCollection<ScriptSettingItem>();
            // Because the list view shows _items directly, later Clear and Add calls on the
            // collection appear without rebinding.
            uxListView.ItemsSource = _items;
            uxListView.SizeChanged += ListView_SizeChanged;
            #endregion

            // Both flags start false: no position query is running and none is waiting to run
            // again.
            _isNeedRefresh = false;
            _isQuerying = false;
            // Hooking the window's Closing event has to wait for Loaded, because Window.GetWindow
            // returns null until the page sits inside a window.
            Loaded += ScriptSettingPage_Loaded;
        }

        private void ScriptSettingPage_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            // The page can load without a hosting window; in that case no Closing hook is
            // attached.
            if (window == null)
            {
                return;
            }

            window.Closing += window_Closing;
        }

        /// <summary>
        /// Cleanup runs only for secondary tab windows. The main window, and any sender that is not
        /// an ITabWindow, are ignored.
        /// </summary>
        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!(sender is ITabWindow tabWindow))
                return;

            if (tabWindow.IsMainWindow)
                return;

            if (_messageBox != null)
            {
                // Detaching the handler stops the still-open tip dialog from calling back into
                // this page after its window has closed.
                _messageBox.uxConfirmButton.Click -= ConfirmButton_Click;
            }

            // Prevents later Loaded events from attaching the Closing handler again.
            Loaded -= ScriptSettingPage_Loaded;
        }

        /// <summary>
        /// Chooses the caption for the initial-position source and an optional message. The first
        /// case covers initial positions turned off while a source other than "no position" is set;
        /// it shows the script-driven grid with a message that depends on whether the strategy is
        /// running. Otherwise the source picks the caption, and only the "no position" source shows
        /// a watermark message here. The label is hidden first so an earlier message does not
        /// linger; ParserPositionData may show it again for empty results.
        /// </summary>
        private void SetPositionRadioButton()
        {
            uxMessageLabel.Visibility = Visibility.Hidden;
            XSTradeSetting tradeParameter = _tradeStrategy.TradeParameter;

            uxAsScriptGrid.Visibility = Visibility.Collapsed;
            if (tradeParameter.EnableInitPosition == false &&
                tradeParameter.PositionSource != InitPositionSource.SourceIsNoPosition)
            {
                uxAsScriptGrid.Visibility = Visibility.Visible;
                uxMessageLabel.Visibility = Visibility.Visible;
                uxTopPositionText.Text = Properties.Resources.CustomPositionSource_AsScript;
                // The running state is looked up by the Guid in _strategyInfo, so SetStrategy must
                // store that value before this method runs, as it does.
                if (JalriLia.JalriLia.Instance.GetStrategyState(_strategyInfo.Guid) == StrategyState.Running)
                {
                    uxMessageLabel.Text = string.Format("策略執行中...");
                }
                else
                {
                    uxMessageLabel.Text = Properties.Resources.CustomPositionSource_AsScript_WaterMark;
                }
            }
            else if (tradeParameter.PositionSource == InitPositionSource.AsInventory)
            {
                uxTopPositionText.Text = Properties.Resources.CustomPositionSource_AsInventory;
            }
            else if (tradeParameter.PositionSource == InitPositionSource.LastExecution)
            {
                uxTopPositionText.Text = Properties.Resources.CustomPositionSource_LastExec;
            }
            else if (tradeParameter.PositionSource == InitPositionSource.SourceIsNoPosition)
            {
                uxTopPositionText.Text = Properties.Resources.CustomPositionSource_Default;
                uxMessageLabel.Visibility = Visibility.Visible;
                uxMessageLabel.Text = Properties.Resources.CustomPositionSource_Default_WaterMark;
            }
        }

        /// <summary>
        /// Shows the script name and returns the same text. The uncompiled marker is added only
        /// when the script manager reports the script as dirty and the name is non-empty, so a
        /// script with no name shows an empty label.
        /// </summary>
        private string SetScriptName()
        {
            XQScript xqScript = _tradeStrategy.ScriptSetting.Script;

            // Both the name and the dirty state are looked up by the script's GroupID and
            // ScriptID.
            string scriptName = BrideMexMgr.Instance.XQScriptMgr.GetScriptName(xqScript.GroupID, xqScript.ScriptID);
            string strEdited = string.Empty;
            if (BrideMexMgr.Instance.XQScriptMgr.IsScriptDirty(xqScript.GroupID, xqScript.ScriptID) && (!string.IsNullOrEmpty(scriptName)))
            {
                strEdited = "(未編譯)";
            }

            uxScriptName.Text = scriptName + strEdited;
            return scriptName + strEdited;
        }
        /// <summary>
        /// Builds parameter rows from the script manager's display tuples. Item1 is the label
        /// shown, Item2 the default display text, and Item3 the variable name used to find the
        /// matching XQScriptArg. A non-empty symbol-group display name replaces Item2. When the
        /// manager returns no list, the method clears uxParameters and returns null.
        /// </summary>
        private IEnumerable<ScriptParameterItem> SetParameters()
        {
            List<ScriptParameterItem> scriptParameterItems = new List<ScriptParameterItem>();
            XQScript xqScript = _tradeStrategy.ScriptSetting.Script;
            List<Tuple<string, string, string>> showStringList = BrideMexMgr.Instance.XQScriptMgr.GetArgListShowStringTuple(xqScript);

            if (showStringList == null)
            {
                uxParameters.CleanValue();
                return null;
            }
            else
            {
                foreach (Tuple<string, string, string> item in showStringList)
                {
                    // FirstOrDefault leaves arg null when no argument has this variable name.
                    // GetSymbolGroupDisplayName then returns an empty string, and the row falls
                    // back to Item2.
                    XQScriptArg arg = xqScript.ScriptArgList.ArgList.Where(a => a.VarName == item.Item3).FirstOrDefault();
                    string stringValue = GetSymbolGroupDisplayName(item.Item3, arg);

                    if (stringValue == string.Empty)
                    {
                        if (arg != null && arg.Type == ScriptArgType.ARG_TYPE_SYMBOL && arg.DBLSubType == ScriptArgSubType.SPROP_GENERIC)
                        {
                            //未設定的指定商品參數不該顯示
                            stringValue = string.Empty;
                        }
                        else
                        {
                            stringValue = item.Item2;
                        }
                    }

                    scriptParameterItems.Add(new ScriptParameterItem() { Key = item.Item1, Value = stringValue });
                }

            }
            // Rows reach the control only on the non-null path; the null path has already cleared
            // it.
            uxParameters.Add(scriptParameterItems);
            return scriptParameterItems;
        }

        /// <summary>
        /// Returns an empty string for a null arg; otherwise the text depends on the argument type
        /// and the group type. For a generic symbol argument, a file list shows only the file name
        /// of GroupID, a custom group shows a count, and any other group shows the symbol utility's
        /// name. For other arguments, a file list shows GroupID in full and any other group shows
        /// the utility's name.
        /// </summary>
        private string GetSymbolGroupDisplayName(string varName, XQScriptArg arg)
        {
            string value = string.Empty;

            if (arg != null)
            {
                //指定商品
                if (arg.Type == ScriptArgType.ARG_TYPE_SYMBOL && arg.DBLSubType == ScriptArgSubType.SPROP_GENERIC)
                {
                    //是檔案
                    if (arg.SymbolGroupType == SymbolGroupType.SGT_FILE_LIST)
                    {
                        // Path.GetFileName drops the directory part, leaving only the file name
                        // and its extension.
                        value = Path.GetFileName(arg.GroupID);
                    }
                    //是商品
                    else if (arg.SymbolGroupType == SymbolGroupType.SGT_CUSTOM)
                    {
                        string symbols_name = BrideMexMgr.Instance.XQSymbolUtil.GenGroupSymbolShowName(arg.SymbolGroupType, arg.GroupID);

                        // Counts comma-separated entries: "A,B,C" splits into 3 parts, so the
                        // value is "3" followed by the count suffix.
                        int strFormatLength = symbols_name.Split(',').Length;
                        // Splitting an empty string still yields one element, so the empty case is
                        // forced to 0 here.
                        if (symbols_name.Length == 0)
                        {
                            strFormatLength = 0;
                        }
                        value = strFormatLength.ToString() + "檔";
                    }
                    else
                    {
                        value = BrideMexMgr.Instance.XQSymbolUtil.GenGroupSymbolShowName(arg.SymbolGroupType, arg.GroupID);
                    }
                }
                else
                {
                    if (arg.SymbolGroupType == SymbolGroupType.SGT_FILE_LIST)
                    {
                        // Non-generic arguments show the whole GroupID text rather than only its
                        // file name.
                        value = arg.GroupID;
                    }
                    else
                    {
                        value = BrideMexMgr.Instance.XQSymbolUtil.GenGroupSymbolShowName(arg.SymbolGroupType, arg.GroupID);
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Writes a caption chosen by the strategy's symbol group type to uxSpecifyText and a
        /// resolved name to uxSpecifyValue, and returns that name. File lists return early with the
        /// raw SymbolGroupID and skip the name lookup. Every other type, including the raw value
        /// 999, goes through the symbol utility below.
        /// </summary>
        private string SetSymbolGroupName()
        {
            string symbol_group_name = _tradeStrategy.SymbolGroupID;
            if (_tradeStrategy.SymbolGroupType == SymbolGroupType.SGT_CUSTOM)
            {
                uxSpecifyText.Text = "指定商品";
                symbol_group_name = _tradeStrategy.SymbolGroupID;
            }
            else if (_tradeStrategy.SymbolGroupType == SymbolGroupType.SGT_FILE_LIST)
            {
                uxSpecifyText.Text = "指定檔案";
                uxSpecifyValue.Text = _tradeStrategy.SymbolGroupID;
                return _tradeStrategy.SymbolGroupID;
            }
            else if ((int)(_tradeStrategy.SymbolGroupType) == 999)
            {
                uxSpecifyText.Text = "指定選股";
            }
            else if (_tradeStrategy.SymbolGroupType == SymbolGroupType.SGT_INVENTORY)
            {
                uxSpecifyText.Text = "指定庫存";
            }
            else
            {
                uxSpecifyText.Text = "指定組合";
            }

            // The two checks that follow replace the utility's result when it is empty, or when an
            // inventory group gets back its own group ID unchanged.
            string symbols_name = BrideMexMgr.Instance.XQSymbolUtil.GenGroupSymbolShowName(_tradeStrategy.SymbolGroupType, symbol_group_name);

            if (symbols_name == string.Empty)
            {
                //檔案可能不見了
                symbols_name = _tradeStrategy.SymbolName + "(不存在)";
            }
            else if (symbols_name == symbol_group_name && _tradeStrategy.SymbolGroupType == SymbolGroupType.SGT_INVENTORY)
            {
                //庫存
                string accid = _tradeStrategy.TradeParameter.Account.AccountID;
                string accName = _tradeStrategy.TradeParameter.Account.AccountName;

                // Uses the stored account name, or the account ID when the name is empty, each
                // with the not-logged-in suffix.
                if (string.IsNullOrEmpty(accName))
                {
                    symbols_name = accid + "(未登入)";
                }
                else
                {
                    symbols_name = accName + "(未登入)";
                }
            }

            uxSpecifyValue.Text = symbols_name;
            return symbols_name;
        }

        /// <summary>
        /// Paints the enabled or disabled badge for auto-including new symbols and returns the
        /// stored flag. The row is visible only when the group type is listed in
        /// WizardStrategyBuilder.EnabledExecuteWhenAddNewSymbol; the flag is returned whether or
        /// not the row is visible.
        /// </summary>
        private bool SetIsAutoIncludeSymbol()
        {
            ConfirmType enumConfirmType = _tradeStrategy.IsAutoExcuteNewSymbol ? ConfirmType.Check : ConfirmType.UnCheck;
            SetPath(ref uxIsAutoIncludeSymbol, enumConfirmType);

            bool bEnableItem = WizardStrategyBuilder.EnabledExecuteWhenAddNewSymbol.Contains(_tradeStrategy.SymbolGroupType);

            if (uxSpecifyText != null && bEnableItem)
            {
                uxIsAutoIncludeSymbolPanel.Visibility = Visibility.Visible;
            }
            else
            {
                uxIsAutoIncludeSymbolPanel.Visibility = Visibility.Collapsed;
            }

            return _tradeStrategy.IsAutoExcuteNewSymbol;
        }
        /// <summary>
        /// Looks up the display text for the strategy's Freq in the supported-frequency list by
        /// matching Item1, and the first match wins. An unsupported value shows the fallback text,
        /// and a null Item2 shows an empty string. The method also labels adjusted versus raw
        /// values and returns the frequency text.
        /// </summary>
        private string SetFrequency()
        {
            Tuple<int, string> freqSupported = BrideMexMgr.Instance.XQAppInfoManager.XSTradeStrategySupportedFreq.Where(r => r.Item1 == _tradeStrategy.ScriptSetting.Freq).FirstOrDefault();

            if (freqSupported != null)
            {
                uxFrequency.Text = freqSupported.Item2 ?? "";
            }
            else
            {
                uxFrequency.Text = "無";
            }

            if (_tradeStrategy.ScriptSetting.UseAdjustFreq)
            {
                uxUseAdjustFreq.Text = "還原值";
            }
            else
            {
                uxUseAdjustFreq.Text = "原始值";
            }
            return uxFrequency.Text;
        }
        /// <summary>
        /// Describes the history start, the bar count and the auto-trade timing. With history off,
        /// the value box is hidden. With history on, only the Custom and Days types fill it; any
        /// other DateType leaves the labels as an earlier call set them.
        /// </summary>
        private void SetPositionStartDate()
        {
            //計算起始日
            if (!_tradeStrategy.ScriptSetting.EnableHistory)
            {
                uxPositionSpecify.Text = "不指定";
                uxPositionSpecifyValueBorder.Visibility = Visibility.Hidden;
                uxPositionSpecifyConnector.Visibility = Visibility.Collapsed;
            }
            else if (_tradeStrategy.ScriptSetting.DateType == ScriptDateType.Custom)
            {
                uxPositionSpecify.Text = "指定日期";
                uxPositionSpecifyValue.Text = _tradeStrategy.ScriptSetting.Date.ToString("yyyy/MM/dd");
                uxPositionSpecifyConnector.Visibility = Visibility.Visible;
                uxPositionSpecifyValueBorder.Visibility = Visibility.Visible;
            }
            else if (_tradeStrategy.ScriptSetting.DateType == ScriptDateType.Days)
            {
                uxPositionSpecify.Text = "指定天數";
                uxPositionSpecifyValue.Text = _tradeStrategy.ScriptSetting.Days.ToString();
                uxPositionSpecifyConnector.Visibility = Visibility.Visible;
                uxPositionSpecifyValueBorder.Visibility = Visibility.Visible;
            }

            //計算週期
            uxTotalBarValue2.Text = _tradeStrategy.ScriptSetting.Totalbar == -1 ? "停用" : _tradeStrategy.ScriptSetting.Totalbar.ToString();

            #region 自動委託
            // The period row and the time row both follow AutoTrade. The time row is collapsed
            // first and reopened in the block below.
            uxAutoTradePeriodBorder.Visibility = _tradeStrategy.ScriptSetting.AutoTrade ? Visibility.Visible : Visibility.Collapsed;
            uxAutoTradeTimeBorder.Visibility = Visibility.Collapsed;

            if (_tradeStrategy.ScriptSetting.AutoTrade)
            {
                uxAutoTradeTimeBorder.Visibility = Visibility.Visible;

                string strValue = "";
                // Three start/end pairs map to preset resource texts. Every other pair is labelled
                // as custom and shown with formatted times.
                if (_tradeStrategy.ScriptSetting.AutoTradeStart == 83500 && _tradeStrategy.ScriptSetting.AutoTradeEnd == 134000)
                {
                    strValue += Properties.Resources.AutoTradeSecuritiesBeforeTime;
                }
                else if (_tradeStrategy.ScriptSetting.AutoTradeStart == 83500 && _tradeStrategy.ScriptSetting.AutoTradeEnd == 134500)
                {
                    strValue += Properties.Resources.AutoTradeFuturesBeforeTime;
                }
                else if (_tradeStrategy.ScriptSetting.AutoTradeStart == 144500 && _tradeStrategy.ScriptSetting.AutoTradeEnd == 51500)
                {
                    strValue += Properties.Resources.AutoTradeFuturesNightTime;
                }
                else
                {
                    strValue += Properties.Resources.AutoTradeCustomTime;

                    DateTime dtDateTime = DateTime.Now;
                    // Times are stored as integers in HHMMSS form: the hour is value/10000 and the
                    // minute is (value%10000)/100, with seconds dropped. For 91530 that gives 9
                    // and 15, shown as 09:15. An hour part above 23 or a minute part above 59
                    // makes the DateTime constructor throw. Today's date only serves as a carrier,
                    // so an end earlier than the start still formats.
                    DateTime dtStart = new DateTime(dtDateTime.Year, dtDateTime.Month, dtDateTime.Day, _tradeStrategy.ScriptSetting.AutoTradeStart / 10000, (_tradeStrategy.ScriptSetting.AutoTradeStart % 10000) / 100, 0);
                    DateTime dtEnd = new DateTime(dtDateTime.Year, dtDateTime.Month, dtDateTime.Day, _tradeStrategy.ScriptSetting.AutoTradeEnd / 10000, (_tradeStrategy.ScriptSetting.AutoTradeEnd % 10000) / 100, 0);
                    strValue += " (" + dtStart.ToString("HH:mm") + "-" + dtEnd.ToString("HH:mm") + ")";
                }
                uxAutoTradeTime.Text = strValue;
            }
            // The period text is set even when auto trade is off; in that case its border has been
            // collapsed.
            uxAutoTradePeriod.Text = _tradeStrategy.ScriptSetting.AutoTradePeriod.ToString() + "秒";
            #endregion
        }
        /// <summary>
        /// Joins the real-time tick text and the auto-trade text with "+" when both apply, and
        /// hides the row when neither does. The return value reflects only RealTimeSimTick, not
        /// AutoTrade.
        /// </summary>
        private bool IsSimTick()
        {
            string realTimeSimTick = "";

            if (_tradeStrategy.ScriptSetting.RealTimeSimTick)
            {
                realTimeSimTick += Properties.Resources.CalcEveryTickTodayDesc;
            }

            if (_tradeStrategy.ScriptSetting.AutoTrade)
            {
                if (realTimeSimTick != "")
                {
                    realTimeSimTick += "+";
                }
                realTimeSimTick += Properties.Resources.CalcTradeSettingType_AutoCacl;
            }

            if (string.IsNullOrEmpty(realTimeSimTick))
            {
                uxIsSimTickBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                uxIsSimTickBorder.Visibility = Visibility.Visible;
                uxIsSimTick.Text = realTimeSimTick;
            }
            return _tradeStrategy.ScriptSetting.RealTimeSimTick;
        }

        private void SetExtendHours()
        {
            if (_tradeStrategy.ScriptSetting.ExtendHours && _tradeStrategy.ScriptSetting.Freq != 8)
            {
                uxExtendHoursBorder.Visibility = Visibility.Visible;
            }
            else
            {
                uxExtendHoursBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Toggles the start and stop badges and the account panel according to EnableRealDeal, and
        /// returns that flag. SetStrategy and the holding-change handler use the result to decide
        /// whether to fill the account sections.
        /// </summary>
        private bool SetAccountEnable()
        {
            bool enable = _tradeStrategy.TradeParameter.Account.EnableRealDeal;
            if (enable)
            {
                uxStartAccount.Visibility = Visibility.Visible;
                uxStopAccount.Visibility = Visibility.Collapsed;
                uxAccountPanel.Visibility = Visibility.Visible;
            }
            else
            {
                uxStartAccount.Visibility = Visibility.Collapsed;
                uxStopAccount.Visibility = Visibility.Visible;
                uxAccountPanel.Visibility = Visibility.Collapsed;
            }
            return enable;
        }
        /// <summary>
        /// Shows the account in one of three ways. No ID gives the no-account text. An ID the trade
        /// helper cannot resolve shows the stored name, or the ID when the name is empty, with the
        /// not-logged-in suffix. A resolved account shows its current name. The return value is
        /// that resolved name, so it is null in both unresolved cases even though the label has
        /// text.
        /// </summary>
        private string SetAccount()
        {
            //帳號
            string accID = _tradeStrategy.TradeParameter.Account.AccountID;

            TradeAccountInfo account = BrideMexMgr.Instance.XQTradeHelperWrapper.GetAccountInfo(accID);
            string accName = _tradeStrategy.TradeParameter.Account.AccountName;
            if (account == null && string.IsNullOrEmpty(accID))
            {
                uxAccount.Text = "無帳號";
            }
            else if (account == null && !string.IsNullOrEmpty(accID))
            {
                if (string.IsNullOrEmpty(accName))
                {
                    uxAccount.Text = accID + "(未登入)";
                }
                else
                {
                    uxAccount.Text = accName + "(未登入)";
                }
            }
            else
            {
                uxAccount.Text = account?.AccountName;
            }
            return account?.AccountName;
        }


        /// <summary>
        /// Shows the fee amount with a unit chosen by account type. The panel is made visible first
        /// and hidden again for NONE. For any type other than securities or futures, the unit text
        /// stays as it was.
        /// </summary>
        private void SetFee()
        {
            uxTradeFeePanel.Visibility = Visibility.Visible;
            uxTradeFeeLeft.Text = _tradeStrategy.TradeParameter.Account.TradeFee.ToString();
            if (_tradeStrategy.TradeParameter.Account.AccountType == TradeAccountType.NONE)
            {
                uxTradeFeePanel.Visibility = Visibility.Hidden;
            }
            else if (_tradeStrategy.TradeParameter.Account.AccountType == TradeAccountType.SECURITIES)
            {
                //證券手續費
                uxTradeFeeRight.Text = "％";
            }
            else if (_tradeStrategy.TradeParameter.Account.AccountType == TradeAccountType.FUTURES)
            {
                //期貨
                uxTradeFeeRight.Text = "元/每口";
            }
        }

        /// <summary>
        /// Picks the trade report waiting time. A running strategy uses its own value. Otherwise
        /// the manager's per-TSID value is used when the account resolves, and the manager default
        /// when it does not. The value is computed before the visibility check, so an account of
        /// type NONE or one not logged in hides the panel without showing it.
        /// </summary>
        private void SetTradeReportWaitingTime()
        {
            int defaultTime = JalriLia.JalriLia.Instance.TradeReportWaitingTimeManager.DefaultTradeReportWaitingTime;
            uxTradeWaitingTime.Visibility = Visibility.Visible;

            if (_tradeStrategy.State == StrategyState.Running)
            {
                defaultTime = _tradeStrategy.TradeReportWaitingTime;
            }
            else
            {
                TradeAccountInfo accInfo = JalriLia.JalriLia.Instance.XQTradeHelperWrapper.GetAccountInfo(_tradeStrategy.TradeParameter.Account.AccountID);
                if (accInfo != null)
                {
                    defaultTime = JalriLia.JalriLia.Instance.TradeReportWaitingTimeManager.GetTradeReportWaitingTime(accInfo.TSID);
                }
            }

            if (_tradeStrategy.TradeParameter.Account.AccountType == TradeAccountType.NONE ||
                !JalriLia.JalriLia.Instance.XQTradeHelperWrapper.IsTradeAccountsLogin(_tradeStrategy.TradeParameter.Account.AccountID))
            {
                uxTradeWaitingTimePanel.Visibility = Visibility.Hidden;
                return;
            }

            uxTradeWaitingTimePanel.Visibility = Visibility.Visible;
            uxTradeWaitingTime.Text = defaultTime.ToString();
        }

        /// <summary>
        /// Sets the two trade-type captions by account type, then uses SetColor to highlight the
        /// option that matches each stored value: trade type, ROD or IOC condition, and long, short
        /// or none. A group whose stored value matches none of its options stays entirely
        /// unselected. For other account types, the captions keep their earlier text.
        /// </summary>
        private void SetCondition()
        {
            var account = _tradeStrategy.TradeParameter.Account;

            //CheckBox控制text要顯示什麼
            if (account.AccountType == TradeAccountType.SECURITIES)
            {
                uxStockCondition.Text = "現股";
                uxMarginCondition.Text = "資券";
            }
            else if (account.AccountType == TradeAccountType.FUTURES)
            {
                uxStockCondition.Text = "自動";
                uxMarginCondition.Text = "當沖";
            }

            //現股/自動
            SetColor(uxStockCondition, account.TradeType == TradingType.CASH);

            //資券/當沖
            SetColor(uxMarginCondition, account.TradeType == TradingType.MARGIN);

            //Rod
            SetColor(uxROD, account.Condition == TradeCondition.ROD);

            //Ioc
            SetColor(uxIOC, account.Condition == TradeCondition.IOC);

            //long
            SetColor(uxLong, (_tradeStrategy.TradeParameter.SecuritySetting.LongShort == LongShortType.LONG));

            //short
            SetColor(uxShort, _tradeStrategy.TradeParameter.SecuritySetting.LongShort == LongShortType.SHORT);

            //none
            SetColor(uxNone, (_tradeStrategy.TradeParameter.SecuritySetting.LongShort == LongShortType.NONE));
        }

        /// <summary>
        /// Accepts a null block without effect, and builds new brushes from the fixed palette on
        /// every call.
        /// </summary>
        private void SetColor(TextBlock textBlock, bool isSelected)
        {
            if (textBlock == null)
                return;

            if (isSelected)
            {
                textBlock.Foreground = new SolidColorBrush(_selectedForeground);
                textBlock.Background = new SolidColorBrush(_selectedBackground);
            }
            else
            {
                textBlock.Foreground = new SolidColorBrush(_unSelectedForeground);
                textBlock.Background = new SolidColorBrush(_unSelectedBackground);
            }
        }


        /// <summary>
        /// Selected and unselected palettes for SetColor. They are parsed once per page instance.
        /// </summary>
        private readonly Color _selectedForeground = (Color)ColorConverter.ConvertFromString("#ffffff");
        private readonly Color _selectedBackground = (Color)ColorConverter.ConvertFromString("#7a9fe8");
        private readonly Color _unSelectedForeground = (Color)ColorConverter.ConvertFromString("#666666");
        private readonly Color _unSelectedBackground = (Color)ColorConverter.ConvertFromString("#f2f2f2");

        /// <summary>
        /// The way this page starts the asynchronous position load.
        /// </summary>
        private void SetInitialPosition()
        {
            ParserPosition();
        }

        /// <summary>
        /// Shows the row only when real dealing is on, initial positions are enabled, and the
        /// source is AsInventory or LastExecution. The checked state comes from a different flag
        /// for each source: IsAutoExecSymbolHasPosition_AccountHolding for inventory and
        /// IsAutoExecSymbolHasPosition for last execution.
        /// </summary>
        private void SetAutoExecSymbolHasPosition(bool isAccountEnable)
        {
            //設定"5. 指定部位" 的 is Auto Exec Symbol Has Position
            bool visibility = isAccountEnable &&
                              _tradeStrategy.TradeParameter.EnableInitPosition &&
                              (_tradeStrategy.TradeParameter.PositionSource == InitPositionSource.AsInventory ||
                               _tradeStrategy.TradeParameter.PositionSource == InitPositionSource.LastExecution);

            uxIsAutoExecSymbolHasPositionPanel.Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;

            if (visibility)
            {
                if (_tradeStrategy.TradeParameter.PositionSource == InitPositionSource.AsInventory)
                {
                    bool isChecked = _tradeStrategy.TradeParameter.IsAutoExecSymbolHasPosition_AccountHolding;
                    ConfirmType confirmType = isChecked ? ConfirmType.Check : ConfirmType.UnCheck;
                    SetPath(ref uxIsAutoExecSymbolHasPosition, confirmType);
                }
                else if (_tradeStrategy.TradeParameter.PositionSource == InitPositionSource.LastExecution)
                {
                    bool isChecked = _tradeStrategy.TradeParameter.IsAutoExecSymbolHasPosition;
                    ConfirmType confirmType = isChecked ? ConfirmType.Check : ConfirmType.UnCheck;
                    SetPath(ref uxIsAutoExecSymbolHasPosition, confirmType);
                }
            }
        }

        /// <summary>
        /// Uses the same gate as SetAutoSyncSymbol: visible only with real dealing on and initial
        /// positions taken from inventory, and it shows IsAutoExecuteWhilePositionChange.
        /// </summary>
        private void SetAutoExecuteSymbol(bool isAccountEnable)
        {
            bool visibility = isAccountEnable &&
                              _tradeStrategy.TradeParameter.EnableInitPosition &&
                              _tradeStrategy.TradeParameter.PositionSource == InitPositionSource.AsInventory;

            uxIsAutoExecuteWhilePositionChangePanel.Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;

            if (visibility)
            {
                bool isChecked = _tradeStrategy.TradeParameter.IsAutoExecuteWhilePositionChange;
                ConfirmType confirmType = isChecked ? ConfirmType.Check : ConfirmType.UnCheck;
                SetPath(ref uxIsAutoExecuteWhilePositionChange, confirmType);
            }
        }

        /// <summary>
        /// Visible under the same conditions as SetAutoExecuteSymbol, but shows
        /// IsAutoSyncWhilePositionChange instead.
        /// </summary>
        private void SetAutoSyncSymbol(bool isAccountEnable)
        {
            bool visibility = isAccountEnable &&
                              _tradeStrategy.TradeParameter.EnableInitPosition &&
                              _tradeStrategy.TradeParameter.PositionSource == InitPositionSource.AsInventory;

            uxIsAutoSyncWhilePositionChangePanel.Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;

            if (visibility)
            {
                bool isChecked = _tradeStrategy.TradeParameter.IsAutoSyncWhilePositionChange;
                ConfirmType confirmType = isChecked ? ConfirmType.Check : ConfirmType.UnCheck;
                SetPath(ref uxIsAutoSyncWhilePositionChange, confirmType);
            }
        }

        /// <summary>
        /// All four SDT elements share one visibility driven by SDTSetting.Enable. The path and the
        /// auto-save badge are filled only when the setting is enabled; when it is disabled, their
        /// earlier text is merely hidden.
        /// </summary>
        private void SetSDTSetting()
        {
            if (_tradeStrategy.SDTSetting.Enable)
            {
                uxSDTTitle.Visibility = Visibility.Visible;
                uxSDTHint.Visibility = Visibility.Visible;
                uxSDTPath.Visibility = Visibility.Visible;
                uxSDTAutoSave.Visibility = Visibility.Visible;

                uxSDTPath.Text = _tradeStrategy.SDTSetting.FilePath;
                ConfirmType confirmType = _tradeStrategy.SDTSetting.AutoSave ? ConfirmType.Check : ConfirmType.UnCheck;
                SetPath(ref uxSDTAutoSaveTB, confirmType);
            }
            else
            {
                uxSDTTitle.Visibility = Visibility.Collapsed;
                uxSDTHint.Visibility = Visibility.Collapsed;
                uxSDTPath.Visibility = Visibility.Collapsed;
                uxSDTAutoSave.Visibility = Visibility.Collapsed;
            }
        }

        #region 選擇部位
        /// <summary>
        /// 選擇部位
        /// </summary>
        /// <param name="list"></param>
        public void ReloadInitialPosition(List<TradePosition> list)
        {
            // Replaces the strategy's InitPosition and reloads the list only when a strategy is
            // set, initial positions are enabled, and the list has items. A null or empty list is
            // ignored and the old positions stay. The list object itself is stored in the
            // strategy.
            if (_tradeStrategy != null && _tradeStrategy.TradeParameter.EnableInitPosition && list != null && list.Any())
            {
                _tradeStrategy.TradeParameter.InitPosition = list;
                this.SetInitialPosition();
            }
        }
        /// <summary>
        /// 選擇部位 
        /// </summary>
        private async void ParserPosition()
        {
            // Starts a position load without blocking the caller, and clears the list first
            // through the dispatcher. If a load is already in flight, the method only sets
            // _isNeedRefresh and returns, so overlapping calls collapse into a single rerun.
            // Otherwise _isQuerying stays set until the UI callback in ParserPositionData releases
            // it.
            this.Dispatcher.InvokeAsync(() =>
            {
                _items.Clear();
            });

            // With initial positions off, the list stays empty, no query runs, and neither flag
            // changes.
            if (!_tradeStrategy.TradeParameter.EnableInitPosition)
            {
                return;
            }

            // A call that arrives during a load is remembered instead of starting a parallel
            // query; ParserPositionData reruns once when it sees the flag.
            if (_isQuerying)
            {
                _isNeedRefresh = true;
                return;
            }

            _isQuerying = true;

            // Once the load completes, the result goes to ParserPositionData, which finishes the
            // work on the UI thread.
            IEnumerable<TradePosition> position = await LoadPositionSource();

            ParserPositionData(position);
        }
        /// <summary>
        /// 選擇部位
        /// </summary>
        /// <param name="position"></param>
        private void ParserPositionData(IEnumerable<TradePosition> position)
        {
            // Posts the whole update at ApplicationIdle priority, so it runs after pending layout
            // and input work; the handle is kept in _operation. The callback clears the list and
            // releases _isQuerying first. If a refresh was requested meanwhile, this result is
            // dropped and ParserPosition starts again. Otherwise each position becomes a row, and
            // an empty result from the inventory or last-execution source shows a message.
            _operation = this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                new Action(() =>
                {
                    _items.Clear();
                    _isQuerying = false;

                    // Dropping the result here means the rerun reflects the latest strategy state,
                    // not the query that was running when the second call arrived.
                    if (_isNeedRefresh)
                    {
                        _isNeedRefresh = false;
                        this.ParserPosition();
                        CloseProgressBar();
                        return;
                    }

                    if (position != null && position.Any())
                    {
                        foreach (var item in position)
                        {
                            string entryString;
                            DateTime dateTime;
                            // An entry that parses as a date is shown as yyyy/MM/dd, which
                            // discards any time part; an entry that does not parse is shown as
                            // stored.
                            if (DateTime.TryParse(item.Entry, out dateTime))
                            {
                                entryString = dateTime.ToString("yyyy/MM/dd");
                            }
                            else
                            {
                                entryString = item.Entry;
                            }

                            _items.Add(new ScriptSettingItem()
                            {
                                Symbol = item.Symbol,
                                Position = item.Position.ToString(),
                                Average = item.Price.ToString(),
                                CreatePositionTime = entryString
                            });
                        }
                    }

                    // A null result shows no message. Only an empty, non-null result from the
                    // inventory or last-execution source produces one.
                    if (position != null)
                    {
                        if (_tradeStrategy.TradeParameter.PositionSource == InitPositionSource.AsInventory && !position.Any())
                        {
                            uxMessageLabel.Visibility = Visibility.Visible;
                            uxMessageLabel.Text = "無庫存部位";
                        }
                        else if (_tradeStrategy.TradeParameter.PositionSource == InitPositionSource.LastExecution && !position.Any())
                        {
                            uxMessageLabel.Visibility = Visibility.Visible;
                            uxMessageLabel.Text = "無商品";
                        }
                    }

                    // Pairs with ShowProgressBar in LoadPositionSource and restores the list's
                    // opacity.
                    CloseProgressBar();
                }));
        }
        /// <summary>
        /// 選擇部位
        /// </summary>
        /// <returns></returns>
        private async Task<IEnumerable<TradePosition>> LoadPositionSource()
        {
            // Shows the progress overlay, then picks the position list by source, defaulting to
            // the stored InitPosition. AsInventory queries current holdings and gives each held
            // symbol the Entry of a stored inventory position with the same symbol, or today at
            // midnight when none matches. LastExecution, while IsPositionModified is false, merges
            // the strategy's filled-entry records into InitPosition.
            ShowProgressBar();
            TradeAccountSetting setting = _tradeStrategy.TradeParameter.Account;
            IEnumerable<TradePosition> result = _tradeStrategy.TradeParameter.InitPosition;

            if (_tradeStrategy.TradeParameter.PositionSource == InitPositionSource.AsInventory)
            {
                // Holdings are queried with the account ID and trade type from the strategy's
                // account setting.
                HoldingPositionResult holdingPositionResult = await BrideMexMgr.Instance.XQTradeHelperWrapper.QueryHoldingPosition(setting.AccountID, setting.TradeType);

                Dispatcher.InvokeAsync(() =>
                {

                });

                result = holdingPositionResult.Positions;

                List<TradePosition> holdingPositions = _tradeStrategy.TradeParameter.InventoryTradePosition;

                // Entry values are written onto the returned position objects; when several stored
                // positions share a symbol, the last one wins. A position still without an entry
                // gets today's date at midnight in yyyy/MM/dd HH:mm:ss.fff form, which
                // ParserPositionData parses back into a date.
                foreach (TradePosition pos in result)
                {
                    foreach (TradePosition stragegyPos in holdingPositions)
                    {
                        if (pos.Symbol == stragegyPos.Symbol)
                        {
                            pos.Entry = stragegyPos.Entry;
                        }
                    }

                    if (string.IsNullOrEmpty(pos.Entry))
                    {
                        pos.Entry = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                    }
                }
            }
            else if (_tradeStrategy.TradeParameter.PositionSource == InitPositionSource.LastExecution && !_tradeStrategy.TradeParameter.IsPositionModified)
            {
                List<TradePosition> result_position = new List<TradePosition>();
                // Records are merged only when the strategy is not running and the lookup
                // succeeds; otherwise the stored InitPosition is returned unchanged.
                if (_tradeStrategy.State != StrategyState.Running && JalriLia.JalriLia.Instance.GetStrategyFilledEntryRecords(_tradeStrategy.ID, out result_position))
                {
                    //引入新商品 (與原先列表不在, 上列有交易成交)
                    List<TradePosition> strategyPosition = _tradeStrategy.TradeParameter.InitPosition;
                    // Keeps the positions not sourced from last execution, adds each filled record
                    // whose symbol is not already present, then drops zero quantities. Example:
                    // stored positions [A from last execution, B manual with 0] and records [A
                    // 100, C 0]. That gives [B] first, then [B, A 100, C 0], and finally [A 100].
                    List<TradePosition> newPositions = strategyPosition.Where(pos => pos.FromLastExecution == false).ToList();

                    //for 除錯
                    Logger.Logger.LogManager.Info("ScriptSettingPage GetStrategyFilledEntryRecords Symbols :" + string.Join(",", result_position.Select(pos => pos.Symbol)));
                    Logger.Logger.LogManager.Info("ScriptSettingPage strategyPosition Symbols :" + string.Join(",", strategyPosition.Select(pos => pos.Symbol)));

                    foreach (TradePosition pos in result_position)
                    {
                        if (newPositions.FirstOrDefault(p => p.Symbol == pos.Symbol) == null)
                        {
                            newPositions.Add(pos);
                        }
                    }

                    strategyPosition = newPositions;
                    strategyPosition = strategyPosition.Where(p => p.Position != 0).ToList();
                    // The merged list is written back to the strategy, so the next line and later
                    // loads read the merged list.
                    _tradeStrategy.TradeParameter.InitPosition = strategyPosition;
                }
                result = _tradeStrategy.TradeParameter.InitPosition;
            }

            return result;
        }

        #endregion


        private void ListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Refreshes the account-related sections when holdings change. It does nothing before
        /// SetStrategy has run, and nothing when real dealing is off.
        /// </summary>
        private void XQTradeHelperWrapper_AccountHoldingChange(string accID, string SymbolID)
        {
            if (_strategyInfo == null || _tradeStrategy == null)
            { return; }

            if (SetAccountEnable() == true)
            {
                SetAccount();
                SetCondition();
                SetFee();
                SetPositionRadioButton();
                SetInitialPosition();
            }
        }

        #region Properties
        /// <summary>
        /// Command that opens the strategy's script in the script editor. It is created once and
        /// reused, and its can-execute state comes from CanOpenScriptEditor.
        /// </summary>
        public RelayCommand ClickOpenScripEditor
        {
            get
            {
                return _clickOpenScripEditor ??
                    (_clickOpenScripEditor = new RelayCommand(
                        () =>
                        {
                            // Nothing opens until SetStrategy has loaded a strategy that has
                            // script settings.
                            if (_tradeStrategy == null ||
                                _tradeStrategy.ScriptSetting == null)
                            { return; }

                            XQScript xqScript = _tradeStrategy.ScriptSetting.Script;
                            BrideMexMgr.Instance.XQScriptMgr.OpenScript(xqScript.GroupID, xqScript.ScriptID, ScriptType.SCRIPT_TYPE_XQ_STRATEGY);
                        },
                        () => CanOpenScriptEditor(),
                        false));
            }
        }



        #endregion
        #region Method

        /// <summary>
        /// Returns true when there is no strategy, no script settings or no script; otherwise it
        /// asks the script manager whether the script is readable. SetStrategy raises
        /// CanExecuteChanged so this is evaluated again for each new strategy.
        /// </summary>
        private bool CanOpenScriptEditor()
        {
            if (_tradeStrategy == null ||
                _tradeStrategy.ScriptSetting == null)
            { return true; }

            XQScript xqScript = _tradeStrategy.ScriptSetting.Script;
            if (xqScript == null)
                return true;

            return BrideMexMgr.Instance.XQScriptMgr.IsScriptReadable(xqScript.GroupID, xqScript.ScriptID);
        }

        /// <summary>
        /// 顯示等待圖示
        /// </summary>
        private void ShowProgressBar()
        {
            // Dims the list to half opacity and shows the spinner; CloseProgressBar restores both.
            uxListView.Opacity = 0.5;
            uxProgress.Visibility = Visibility.Visible;
        }

        private void CloseProgressBar()
        {
            uxListView.Opacity = 1;
            uxProgress.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Method

        /// <summary>
        /// Shows the edit tip at most once per page instance, for strategies that are not alerts,
        /// when the store is empty or its first record still allows the tip. SetStrategy must run
        /// first, because this method reads _tradeStrategy.Type.
        /// </summary>
        public void ShowEditTip()
        {
            if (IsFirstTimeShowToolTip == false)
                return;
            // A new storage object reads the preference from _dbPath on each call, so an opt-out
            // saved by another page instance is seen here.
            StrategyDataStorage<ScriptDBSettingItem> scriptDBSettingItemStorage = new StrategyDataStorage<ScriptDBSettingItem>(_dbPath);
            List<ScriptDBSettingItem> userSetting = scriptDBSettingItemStorage.Load().ToList();

            if (userSetting.Any() && userSetting.First().IsShowEditable && _tradeStrategy.Type != BrideMex.Common.Enums.StrategyType.Alert)
            {
                ShowEditTip(scriptDBSettingItemStorage);
            }
            else if (!userSetting.Any() && _tradeStrategy.Type != BrideMex.Common.Enums.StrategyType.Alert)
            {
                ShowEditTip(scriptDBSettingItemStorage);
            }
        }
        private void ShowEditTip(StrategyDataStorage<ScriptDBSettingItem> storage)
        {
            DragSupportTabControl dragTab = BrideMexMainWindow.Instance.GetFocusDragTab();

            // A dialog left open by an earlier call is detached, closed, and has its tab mask
            // removed before a new one is created, so only one tip and one mask exist at a time.
            if (_messageBox != null)
            {
                _messageBox.uxConfirmButton.Click -= ConfirmButton_Click;
                _messageBox?.Close();
                _messageBox = null;
                BrideMexMainWindow.Instance.CloseTabMask();
            }
            // The dialog's check state is read in ConfirmButton_Click to decide whether the
            // opt-out is saved.
            _messageBox = XSMessageBox.ShowDialog(
                CyleRix.Components.MessageBox.XSMessageBoxIconType.EditTip,
                "雙擊項目即可進入編輯模式",
                string.Empty,
                "不用再提醒我",
                false,
                this,
                XSMessageBoxButtonType.Confirm).MessageBox;
            // Subscribed here and detached either in ConfirmButton_Click or in window_Closing.
            _messageBox.uxConfirmButton.Click += ConfirmButton_Click;
            _messageBox.Topmost = true;
            _messageBox.Owner = BrideMexMainWindow.Instance;
            dragTab?.HiddenTabs();
            // While the tip is shown, the main window carries a tab mask, which
            // ConfirmButton_Click closes.
            BrideMexMainWindow.Instance.ShowTabMask(null);
            _messageBox.Show();
            // Blocks any further tips from this page instance.
            IsFirstTimeShowToolTip = false;
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Detaches itself first, so the handler runs at most once for this dialog.
            _messageBox.uxConfirmButton.Click -= ConfirmButton_Click;
            BrideMexMainWindow.Instance.CloseTabMask();
            BrideMexMainWindow.Instance.GetFocusDragTab()?.HiddenTabs();

            // A null IsChecked counts as unchecked, so nothing is saved.
            if (_messageBox.IsChecked.GetValueOrDefault())
            {
                StrategyDataStorage<ScriptDBSettingItem> storage = new StrategyDataStorage<ScriptDBSettingItem>(_dbPath);
                storage.Load();
                // Old records are deleted before the new one is saved, because ShowEditTip reads
                // only the first record, and a stored IsShowEditable of false makes it skip the
                // tip.
                storage.DeleteAll();
                storage.Save(new ScriptDBSettingItem() { IsShowEditable = false });
            }

            _messageBox = null;
        }
        #endregion


        private static readonly object _lock = new object();

        #region IStrategyContent Members
        /// <summary>
        /// Loads the strategy for info.Guid and fills every section, returning true on success. It
        /// returns false for an empty Guid, or after hiding the progress overlay when no strategy
        /// is found, and the page then keeps its earlier contents. _strategyInfo is stored before
        /// the Set* calls because SetPositionRadioButton reads its Guid.
        /// </summary>
        public bool SetStrategy(StrategyInfo info)
        {
            // info itself must not be null; only an empty Guid is rejected here.
            if (string.IsNullOrEmpty(info.Guid))
            {
                return false;
            }

            // Clears any overlay left by an earlier strategy's load before the new one starts.
            CloseProgressBar();

            // The page works on the object that GetClonedStrategy returns; ReloadInitialPosition
            // and LoadPositionSource write position lists into it.
            _tradeStrategy = JalriLia.JalriLia.Instance.GetClonedStrategy(info.Guid);

            if (_tradeStrategy == null)
            {
                return false;
            }

            _strategyInfo = info;

            SetScriptName();
            SetParameters();
            SetSymbolGroupName();
            SetIsAutoIncludeSymbol();
            SetFrequency();
            IsSimTick();
            SetExtendHours();
            SetPositionStartDate();

            // The account sections, including the position load, run only with real dealing on.
            // The three auto-* rows below always run, and they collapse when they receive false.
            bool isAccountEnable = SetAccountEnable();
            if (isAccountEnable == true)
            {
                SetAccount();
                SetCondition();
                SetFee();
                SetTradeReportWaitingTime();
                SetPositionRadioButton();
                SetInitialPosition();
            }

            SetAutoExecSymbolHasPosition(isAccountEnable);
            SetAutoExecuteSymbol(isAccountEnable);
            SetAutoSyncSymbol(isAccountEnable);
            SetSDTSetting();

            // Makes the editor command query CanOpenScriptEditor again for the new strategy.
            ClickOpenScripEditor.RaiseCanExecuteChanged();

            return true;
        }

        public object GetTemporaryData()
        {
            return "123";
        }

        /// <summary>
        /// The two badge states that SetPath paints.
        /// </summary>
        private enum ConfirmType
        {
            Check, UnCheck
        }
        /// <summary>
        /// Paints a badge. Check gives the highlighted background with the enabled text and returns
        /// true; UnCheck gives the grey background with the disabled text and returns false. A null
        /// block returns false and is left alone.
        /// </summary>
        private bool SetPath(ref TextBlock textBlock, ConfirmType iconType)
        {
            if (textBlock == null)
                return false;

            switch (iconType)
            {
                case ConfirmType.Check:
                    textBlock.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#d8e6ff"));
                    textBlock.Text = "啟用";
                    return true;
                case ConfirmType.UnCheck:
                    textBlock.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f2f2f2"));
                    textBlock.Text = "停用";
                    return false;
                default:
                    return false;
            }
        }

        #endregion
    }
}
