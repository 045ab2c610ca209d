/*
 * Shows one trading strategy's name, account text and execution status, and lets the user start or
 * stop it through one command. SetStrategy stores the StrategyInfo, and InitializeView then reads
 * the strategy's clone, state and symbol state from the JalriLia singleton into the
 * TradeInformationViewModel that serves as DataContext. After that, the subscriptions made in the
 * constructor keep the view current, and the state, symbol and property handlers ignore ids other
 * than the stored strategy's Guid. Model and control updates are posted through the Dispatcher. A
 * shared bShowPopup flag stops trial and script-argument dialogs from stacking, and the
 * subscriptions are removed when a non-main ITabWindow that hosts the view closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GalaSoft.MvvmLight.Command;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.Trade;
using BrideMex.Utilities.Logger;
using CyleRix.Components;
using CyleRix.Components.Interface;
using CyleRix.Components.MessageBox;
using CyleRix.Interface;
using CyleRix.Utility;
using CyleRix.ViewConfig;
using CyleRix.ViewModel;
using JalriLia;

namespace CyleRix.UserControls
{
    public partial class TradeInformationView : UserControl, IStrategyContent
    {
        /// <summary>
        /// Stays null until SetStrategy runs, and most handlers return early while it is null.
        /// ExcuteStrategyAction and CheckScriptExist read its Guid directly, so the execute command
        /// only makes sense after SetStrategy.
        /// </summary>
        private StrategyInfo _strategy;
        private long HashCode => GetHashCode();
        public StrategyState State
        {
            get { return (StrategyState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(StrategyState), typeof(ExecuteInfoPopup), null);
        /// <summary>
        /// TrialPopup and ScriptArgLimitPopup show nothing while this is false. Each of the three
        /// dialog handlers clears it before its modal dialog and sets it again afterwards.
        /// </summary>
        private bool bShowPopup = true;
        /// <summary>
        /// The values the view shows, except the execution details, are written here.
        /// RefreshExecuteInfo fills the ExecuteInfo control directly instead.
        /// </summary>
        private TradeInformationViewModel Bean;
        public TradeInformationView()
        {
            InitializeComponent();
            Bean = new TradeInformationViewModel();
            DataContext = Bean;
            // Must come after the model is created, because it assigns Bean.ExecuteCommand.
            CommandSetting();
            SizeChanged += TradeInformationView_SizeChanged;
            // These singleton events fire for every strategy, which is why the state, symbol and
            // property handlers compare the incoming id with _strategy.Guid.
            JalriLia.JalriLia.Instance.StrategyStateChange += OnExecuteStrategyStateChange;
            JalriLia.JalriLia.Instance.StrategySymbolStateChange += OnStrategySymbolStateChange;
            JalriLia.JalriLia.Instance.StrategyPropertyChange += OnStrategyPropertyChange;
            JalriLia.JalriLia.Instance.TrialPopup += Instance_TrialPopup;
            JalriLia.JalriLia.Instance.TrialWarning += Instance_TrialWarning;
            JalriLia.JalriLia.Instance.ScriptArgLimitPopup += Instance_ScriptArgLimitPopup;

            // The trade helper wrapper may be absent, and Window_Closing uses the same null check
            // before it unsubscribes.
            if (JalriLia.JalriLia.Instance.XQTradeHelperWrapper != null)
            {
                JalriLia.JalriLia.Instance.XQTradeHelperWrapper.AccountLogin += OnTradeAccountLogin;
            }

            // The hosting window is only known after the control loads, so the Closing hook is
            // attached in the Loaded handler.
            Loaded += TradeInformationView_Loaded;
        }

        private void TradeInformationView_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            // When the control is not inside a window, no cleanup hook is attached.
            if (window == null)
                return;

            window.Closing += Window_Closing;
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing the main window, or any sender that is not an ITabWindow, leaves the
            // subscriptions in place. Only closing a secondary tab window detaches this view from
            // the singleton's events.
            if (!(sender is ITabWindow tabWindow) || tabWindow.IsMainWindow)
                return;

            this.SizeChanged -= TradeInformationView_SizeChanged;
            JalriLia.JalriLia.Instance.StrategyStateChange -= OnExecuteStrategyStateChange;
            JalriLia.JalriLia.Instance.StrategySymbolStateChange -= OnStrategySymbolStateChange;
            JalriLia.JalriLia.Instance.StrategyPropertyChange -= OnStrategyPropertyChange;
            JalriLia.JalriLia.Instance.TrialPopup -= Instance_TrialPopup;
            JalriLia.JalriLia.Instance.TrialWarning -= Instance_TrialWarning;
            JalriLia.JalriLia.Instance.ScriptArgLimitPopup -= Instance_ScriptArgLimitPopup;

            if (JalriLia.JalriLia.Instance.XQTradeHelperWrapper != null)
            {
                JalriLia.JalriLia.Instance.XQTradeHelperWrapper.AccountLogin -= OnTradeAccountLogin;
            }

            this.Loaded -= TradeInformationView_Loaded;
        }
        /// <summary>
        /// Refreshes the view once for a newly set strategy: first the name, then the account text,
        /// then the state and finally the symbol execution info. The state goes through the same
        /// handler used for live state events, so the drop-down flag follows the same rules.
        /// Returns quietly when no strategy is set or no clone exists for its Guid.
        /// </summary>
        private void InitializeView()
        {
            if (_strategy == null)
                return;

            XSTradeStrategy strategyInfo = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategy.Guid);
            if (strategyInfo == null)
                return;

            Bean.StrategyName = strategyInfo.Name;

            RefreshAccountInfo(_strategy.Guid);

            StrategyState state = JalriLia.JalriLia.Instance.GetStrategyState(_strategy.Guid);
            OnExecuteStrategyStateChange(_strategy.Guid, state);

            RefreshExecuteInfo(_strategy.Guid);
        }
        private void OnExecuteStrategyStateChange(string id, StrategyState state)
        {
            if (_strategy == null)
                return;

            Dispatcher.BeginInvoke(new System.Action(() => {
                // The id is compared again when the queued action runs. A state event for the
                // previous strategy that is still queued after SetStrategy has switched _strategy
                // is therefore dropped.
                if (id != _strategy.Guid)
                    return;

                Bean.ExecuteState = state;
                // IsDropDownOpen becomes true only for Running. Stopped and PreRunning close it,
                // and any other state leaves it unchanged.
                switch (state)
                {
                    case StrategyState.Stopped:
                        Bean.IsDropDownOpen = false;
                        break;
                    case StrategyState.Running:
                        Bean.IsDropDownOpen = true;
                        break;
                    case StrategyState.PreRunning:
                        Bean.IsDropDownOpen = false;
                        break;
                }
            }));
        }
        /// <summary>
        /// Any account login or logout refreshes the shown strategy's account text, whichever
        /// account changed.
        /// </summary>
        private void OnTradeAccountLogin(TradeAccountInfo accInfo, bool login)
        {
            if (_strategy == null)
                return;

            RefreshAccountInfo(_strategy.Guid);
        }
        /// <summary>
        /// The clone is fetched on the calling thread and the label is chosen on the UI thread.
        /// Real dealing off gives "停用". Real dealing on with an empty AccountID gives "未設定". When
        /// no account info is returned for the ID, the label is the stored AccountName, or the ID
        /// if that name is empty, followed by "(未登入)". Otherwise the label is the returned account
        /// name. For example, AccountID "A1" with an empty name and no info shows "A1(未登入)".
        /// </summary>
        private void RefreshAccountInfo(string strategyId)
        {
            XSTradeStrategy strategyInfo = JalriLia.JalriLia.Instance.GetClonedStrategy(strategyId);
            if (strategyInfo == null)
            {
                Logger.LogUI.Error(nameof(TradeInformationView), $"[RefreshAccountInfo] strategyInfo is null, strategyId={strategyId}");
                return;
            }

            Dispatcher.BeginInvoke(new System.Action(() => {
                if (strategyInfo.TradeParameter.Account.EnableRealDeal)
                {
                    // A null result here selects the "(未登入)" labels below.
                    TradeAccountInfo mootleyInfo = BrideMexMgr.Instance.XQTradeHelperWrapper.GetAccountInfo(strategyInfo.TradeParameter.Account.AccountID);
                    string accountName = strategyInfo.TradeParameter.Account.AccountName;
                    if (mootleyInfo != null)
                    {
                        Logger.LogUI.Info(nameof(TradeInformationView), $"[RefreshAccountInfo] strategyId={strategyId}, set accountName={mootleyInfo.AccountName}, accountID={strategyInfo.TradeParameter.Account.AccountID}");
                    }

                    if (string.IsNullOrEmpty(strategyInfo.TradeParameter.Account.AccountID))
                    {
                        Bean.AccountName = "未設定";
                    }
                    else if (mootleyInfo == null)
                    {
                        if (string.IsNullOrEmpty(accountName))
                        {
                            Bean.AccountName = $"{strategyInfo.TradeParameter.Account.AccountID}(未登入)";
                        }
                        else
                        {
                            Bean.AccountName = $"{strategyInfo.TradeParameter.Account.AccountName}(未登入)";
                        }
                    }
                    else
                    {
                        Bean.AccountName = mootleyInfo.AccountName;
                    }
                }
                else
                {
                    Bean.AccountName = "停用";
                }
            }));
        }
        private void OnStrategyPropertyChange(string id, StrategyChangeEnum e)
        {
            // Only the StrategyName and SettingChange kinds have an effect here. SettingChange is
            // logged for every strategy, before the id filter is applied.
            switch (e)
            {
                case StrategyChangeEnum.StrategyName:
                    if (_strategy != null && _strategy.Guid == id)
                    {
                        string text = JalriLia.JalriLia.Instance.GetStrategyName(id);
                        Bean.StrategyName = text;
                    }
                    break;
                // Setting changes refresh the account text only for the shown strategy, since
                // RefreshAccountInfo writes the result into this view's model.
                case StrategyChangeEnum.SettingChange:
                    Logger.LogUI.Info(nameof(TradeInformationView), $"StrategyChangeEnum.SettingChange, strategyId={id}");
                    if (_strategy != null && _strategy.Guid == id)
                        RefreshAccountInfo(id);
                    break;
            }
        }
        private void OnStrategySymbolStateChange(string strategyID, SymbolExecState state)
        {
            if (_strategy == null || strategyID != _strategy.Guid)
                return;

            // The state argument is not used; any symbol state change for the shown strategy
            // triggers a full re-read.
            RefreshExecuteInfo(strategyID);
        }
        /// <summary>
        /// An empty message shows nothing. Buy passes nExtModuleID to ExtModuleForExpired.
        /// LearnMore needs the owner window's Win32 handle, which WindowInteropHelper provides, to
        /// open the trial dialog.
        /// </summary>
        private void Instance_TrialPopup(string strategyID, string msg, int nExtModuleID)
        {
            if (string.IsNullOrEmpty(msg))
                return;

            Dispatcher.InvokeAsync(() => {
                Window parent = Window.GetWindow(this);

                // The flag is tested on the UI thread, so two queued popups cannot both pass this
                // check before the first dialog clears it.
                if (!bShowPopup)
                    return;

                bShowPopup = false;
                // ShowDialog blocks until the user answers, so the flag stays false for the
                // dialog's whole lifetime.
                TrialPopupMessageBoxResult result = TrialPopupMessageBox.ShowDialog(parent, msg);
                bShowPopup = true;

                switch (result)
                {
                    case TrialPopupMessageBoxResult.Buy:
                        BrideMexMgr.Instance.XQAppInfoManager.ExtModuleForExpired(nExtModuleID);
                        break;
                    case TrialPopupMessageBoxResult.LearnMore:
                        IntPtr windowHandle = new WindowInteropHelper(parent).Handle;
                        BrideMexMgr.Instance.XQAppInfoManager.ShowTrialDialog_AutoTradeAndFilter(windowHandle);
                        break;
                    case TrialPopupMessageBoxResult.Cancel:
                        break;
                }
            });
        }
        /// <summary>
        /// The OpenFilter style selects the filter branch: Buy passes module ID 8 instead of 3, and
        /// LearnMore opens ShowTrialDialog_Filter instead of ShowTrialDialog. msg only decides
        /// whether anything is shown and is not passed on. Clearing bShowPopup while the dialog is
        /// open makes the other two popup handlers skip their dialogs in the meantime.
        /// </summary>
        private void Instance_TrialWarning(string strategyID, string msg, TrialWarningMessageStyle style)
        {
            if (string.IsNullOrEmpty(msg))
                return;

            bool bFilter = style == TrialWarningMessageStyle.OpenFilter;

            Dispatcher.InvokeAsync(() => {
                Window parent = Window.GetWindow(this);

                bShowPopup = false;
                TrialWarningMessageBoxResult result = TrialWarningMessageBox.ShowDialog(parent, style, 0);

                switch (result)
                {
                    case TrialWarningMessageBoxResult.Buy:
                        if (bFilter)
                            BrideMexMgr.Instance.XQAppInfoManager.ExtModuleForExpired(8);
                        else
                            BrideMexMgr.Instance.XQAppInfoManager.ExtModuleForExpired(3);
                        break;
                    case TrialWarningMessageBoxResult.LearnMore:
                        IntPtr windowHandle = new WindowInteropHelper(parent).Handle;
                        if (bFilter)
                            BrideMexMgr.Instance.XQAppInfoManager.ShowTrialDialog_Filter(windowHandle);
                        else
                            BrideMexMgr.Instance.XQAppInfoManager.ShowTrialDialog(windowHandle);
                        break;
                    case TrialWarningMessageBoxResult.Cancel:
                        break;
                }
                bShowPopup = true;
            });
        }
        private void Instance_ScriptArgLimitPopup(string strategyID, string msg)
        {
            if (string.IsNullOrEmpty(msg))
                return;

            // The strategy name is looked up before dispatching and used as the alert's title.
            string strategyName = JalriLia.JalriLia.Instance.GetStrategyName(strategyID);

            Dispatcher.BeginInvoke(new System.Action(() => {
                if (!bShowPopup)
                    return;

                bShowPopup = false;

                Window owner = Window.GetWindow(this);
                _ = XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, strategyName, msg, owner, XSMessageBoxButtonType.Confirm);

                bShowPopup = true;
            }));
        }
        /// <summary>
        /// Reads the symbol state, cloned strategy and state on the calling thread, then pushes
        /// them into ExecuteInfo on the UI thread. The message holds LastErrorMsg only for
        /// RunningWithErrors, and is null if there is no clone; for other states it is empty. An
        /// Unknown state leaves ExecuteInfo.ExecuteState at its previous value.
        /// </summary>
        private void RefreshExecuteInfo(string strategyId)
        {
            if (string.IsNullOrEmpty(strategyId))
                return;

            StrategySymbolState drawVal = JalriLia.JalriLia.Instance.GetStrategySymbolState(strategyId);
            XSTradeStrategy info = JalriLia.JalriLia.Instance.GetClonedStrategy(strategyId);
            StrategyState state = JalriLia.JalriLia.Instance.GetStrategyState(strategyId);
            Dispatcher.BeginInvoke(new System.Action(() => {
                ExecuteInfo.ImportSource(drawVal, state);

                ExecuteInfo.Message = state == StrategyState.RunningWithErrors ? info?.LastErrorMsg : "";
                if (state != StrategyState.Unknown)
                    ExecuteInfo.ExecuteState = state;
            }));
        }
        private void CommandSetting()
        {
            Bean.ExecuteCommand = new RelayCommand(ExcuteStrategyAction);
        }
        /// <summary>
        /// One command toggles the strategy. RunningWithErrors or Stopped starts it, Running or
        /// PreRunning asks whether to stop it, and any other state does nothing. Before starting,
        /// it reminds about expiring CAs, then gives up if the CA sign test or the script check
        /// fails.
        /// </summary>
        private void ExcuteStrategyAction()
        {
            StrategyState state = JalriLia.JalriLia.Instance.GetStrategyState(_strategy.Guid);
            switch (state)
            {
                case StrategyState.RunningWithErrors:
                case StrategyState.Stopped:
                    CyleRix.Utility.UICACheckUtility.RemindMultipleCAExpire(new List<string>() { _strategy.Guid });
                    if (!UICACheckUtility.CASignTest(_strategy.Guid))
                        return;
                    if (!CheckScriptExist())
                        return;
                    JalriLia.JalriLia manager = JalriLia.JalriLia.Instance;
                    XSTradeSetting setting = manager.GetClonedStrategy(_strategy.Guid).TradeParameter;
                    // When the position source is CustomPosition, EnableInitPosition is turned off
                    // here so that the position check below is skipped.
                    if (setting.PositionSource == InitPositionSource.CustomPosition)
                    {
                        setting.EnableInitPosition = false;
                    }
                    // The position check dialog runs only when real dealing, initial position and
                    // a logged-in account all hold, and Execute is then called from its callback.
                    // In every other case Execute runs directly.
                    if (setting.Account.EnableRealDeal && setting.EnableInitPosition && manager.XQTradeHelperWrapper.IsTradeAccountsLogin(setting.Account.AccountID))
                    {
                        CustomPositionUtility.NotifyCheckCustomPosition(new string[] { _strategy.Guid }, (string id) =>
                        {
                            manager.Execute(id, ExecuteBy.ManualExecute);
                        }, Window.GetWindow(this), ExecuteBy.ManualExecute);
                    }
                    else
                    {
                        manager.Execute(_strategy.Guid, ExecuteBy.ManualExecute);
                    }
                    break;
                case StrategyState.Running:
                case StrategyState.PreRunning:
                    XSTradeStrategy strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategy.Guid);
                    // For real dealing, the confirm dialog has a checkbox whose state becomes
                    // Stop's third argument. Otherwise a plain confirm stops the strategy with
                    // false.
                    if (strategy != null && strategy.TradeParameter.Account.EnableRealDeal)
                    {
                        var confirmResult = XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, Properties.Resources.Stop, Properties.Resources.ConfirmStop,
                            Properties.Resources.DeleteOrder, true, this, XSMessageBoxButtonType.ConfirmCancel, true);
                        if (confirmResult.ButtonState == XSMessageBoxButtonType.Confirm)
                        {
                            JalriLia.JalriLia.Instance.Stop(_strategy.Guid, StopBy.ManualStop, confirmResult.IsChecked == true);
                        }
                    }
                    else
                    {
                        if (XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, "停止", "確認停止策略", this, XSMessageBoxButtonType.ConfirmCancel).ButtonState
                        == XSMessageBoxButtonType.Confirm)
                        {
                            JalriLia.JalriLia.Instance.Stop(_strategy.Guid, StopBy.ManualStop, false);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Returns false when there is no clone, when the group and script IDs give no script name,
        /// or when the script is dirty. The last two cases show a warning first. The name is
        /// checked first, so the dirty check never runs for an unnamed script.
        /// </summary>
        private bool CheckScriptExist()
        {
            XSTradeStrategy strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategy.Guid);
            if (strategy == null)
                return false;

            string scriptName = BrideMex.BrideMexMgr.Instance.XQScriptMgr.GetScriptName(strategy.ScriptSetting.Script.GroupID,
                                    strategy.ScriptSetting.Script.ScriptID);

            if (string.IsNullOrEmpty(scriptName))
            {
                _ = XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning, "", Properties.Resources.NotChooseScriptYet, this, XSMessageBoxButtonType.Confirm);
                return false;
            }
            else if (BrideMex.BrideMexMgr.Instance.XQScriptMgr.IsScriptDirty(strategy.ScriptSetting.Script.GroupID,
                                                            strategy.ScriptSetting.Script.ScriptID))
            {
                _ = XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning, scriptName, Properties.Resources.NotCompiledYet, this, XSMessageBoxButtonType.Confirm);
                return false;
            }
            return true;
        }
        public bool SetStrategy(StrategyInfo info)
        {
            // The drop-down is closed before switching, so its state is not carried over until
            // InitializeView sets it from the new strategy's state. The method always returns
            // true.
            Bean.IsDropDownOpen = false;
            _strategy = info;
            InitializeView();
            return true;
        }
        public object GetTemporaryData()
        {
            return null;
        }
        /// <summary>
        /// PopBox is repositioned on every size change, even when the control is outside a window.
        /// Compact mode turns on when the control is 984 wide or less, or its window is 1280 wide
        /// or less. For example, a 1000-wide control in a 1200-wide window is small.
        /// </summary>
        private void TradeInformationView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PopBox.PopBoxLocationChange();
            Window window = Window.GetWindow(this);

            if (window == null)
                return;

            if (e.NewSize.Width <= 984 || window.ActualWidth <= 1280)
            {
                // IsSmall is only written when its value actually changes.
                if (Bean.IsSmall)
                    return;

                Bean.IsSmall = true;
            }
            else
            {
                if (Bean.IsSmall)
                    Bean.IsSmall = false;
            }
        }
    }
}
