/*
 * Hosts the bottom tab strip for one trading strategy: four pages (script settings, security
 * settings, trade monitor, execution record) and a toolbar of push, favorite, schedule, back-test
 * and edit buttons. SetStrategy stores the StrategyInfo that the handlers later read, redraws each
 * button from JalriLia and the schedule manager, and passes the strategy to all four pages. Events
 * from JalriLia, the schedule manager, the login wrapper, the view settings and the main window
 * tree keep the buttons and pages current, and most UI changes are queued through the Dispatcher.
 * Editing uses one shared ParameterSettingContent, shown as a mask over the main window or swapped
 * into a detached tab window; that window's Closing event removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Common.Trade;
using BrideMex.Utilities.Logger;
using CyleRix.Components.ComboBoxs;
using CyleRix.Components.DragTabWindow;
using CyleRix.Components.Interface;
using CyleRix.Components.ScriptSetting;
using CyleRix.Components.TabContent;
using CyleRix.Extensions;
using CyleRix.UserControls;
using CyleRix.Utility;
using CyleRix.ViewConfig;
using JalriLia;
using CyleRix.Interface;
using CyleRix.ExecutionRecord;
using CyleRix.Components.XSWindow;


namespace CyleRix.Components.CustomerTabControl
{
    /// <summary>
    /// Many handlers return early while _strategyInfo is null, so the control does little until
    /// SetStrategy has bound it to a strategy.
    /// </summary>
    public class XSBottomTabControl : XSTabControl, IStrategyContent
    {
        /// <summary>
        /// Trade monitor page; the state handler selects its tab when the shown strategy starts.
        /// </summary>
        private CyleRix.Components.TabContent.TradeMonitorContent _tradeMonitorContent;
        private readonly System.Windows.Media.Color _frameColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e6e6e6");
        private readonly SolidColorBrush _tipExecutionBorder = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e37830"));
        private readonly SolidColorBrush _tipExecutionBackground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#fff4ec"));
        private readonly SolidColorBrush _tipBorder = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#3e5789"));
        private readonly SolidColorBrush _tipBackground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
        /// <summary>
        /// Border width of the two settings pages; the list-style pages use only a one-pixel top
        /// border.
        /// </summary>
        private readonly double _frameThickness = 4;
        private readonly Thickness _listViewContentThickness = new Thickness(0, 1, 0, 0);
        private XSPathButton _scheduleButton;
        private XSPathButton _favorButton;
        private XSPathButton _regressionButton;
        private XSPathButton _editSettingButton;
        private PushStateCombo _pushStateCombo;
        /// <summary>
        /// The grid stacks the edit button and a transparent rectangle, so that a disabled button
        /// still shows a tooltip and a no-entry cursor.
        /// </summary>
        private Grid _editGrid;
        private Rectangle _editRectangle;

        /// <summary>
        /// Strategy currently shown, assigned only in SetStrategy; handlers compare its Guid with
        /// event ids to ignore other strategies.
        /// </summary>
        private StrategyInfo _strategyInfo;
        private ScriptSettingPage _scriptSettingPage;
        private SecuritySettingPage _securitySettingPage;
        private ExecutionRecordView _executionRecord;
        /// <summary>
        /// One editor instance, reused on every OpenEditPage call.
        /// </summary>
        ParameterSettingContent _parameterSettingPage;     //編輯策略

        /// <summary>
        /// True when the control is at least 1024 wide; the button setters then pass a text label
        /// with each icon, otherwise an empty string.
        /// </summary>
        private bool _isXSButtonShowText;

        /// <summary>
        /// Guards the one-time hook of PushButton_Click on the combo's templated button, which can
        /// only be found after its template is applied.
        /// </summary>
        private bool IsPushStateButtonAddEvent = false;

        public XSBottomTabControl()
        {
            Initialize();
        }

        private void Initialize()
        {
            // These are application-wide singletons holding references to this control's handlers
            // until window_Closing removes them.
            JalriLia.JalriLia.Instance.StrategyPropertyChange += StrategyPropertyChange;
            JalriLia.JalriLia.Instance.StrategyStateChange += JalriLia_OnStrategyStateChange;
            JalriLia.XSTradeScheduleManager.ScheduleManager.ScheduleSettingChange += OnScheduleSettingChange;
            BrideMexMgr.Instance.XQTradeHelperWrapper.AccountLogin += XQTradeHelperWrapper_AccountLogin;
            ViewSettingManager.ViewSetting.XSFontInfoChange += ViewSetting_XSFontInfoChange;
            BrideMexMainWindow.Instance.uxTreeView.XSTreeEvents.ExecuteStrategies += XSTreeEvents_ExecuteStrategies;
            JalriLia.JalriLia.Instance.StrategyListChange += StrategyListChangeEventHandler;
            // StrategyPropertyChange gets two different handlers: one covers favorites, script,
            // push and positions, the other only name changes.
            JalriLia.JalriLia.Instance.StrategyPropertyChange += OnStrategyPropertyChange;
            // The host window is not known during construction, so hooking its Closing event waits
            // for Loaded.
            this.Loaded += XSBottomTabControl_Loaded;


            _isXSButtonShowText = false;

            //編輯策略
            _parameterSettingPage = new ParameterSettingContent();
            // Confirm and Cancel are wired once here; only window_Closing removes them.
            _parameterSettingPage.TopLayout.Confirm.Click += Confirm_Click;
            _parameterSettingPage.TopLayout.Cancel.Click += Cancel_Click;

            //策略設定分頁
            _scriptSettingPage = new ScriptSettingPage
            {
                BorderBrush = new SolidColorBrush(_frameColor),
                BorderThickness = new Thickness(this._frameThickness),
            };
            //策略設定分頁綁定雙按滑鼠左鍵事件
            _scriptSettingPage.MouseDoubleClick += ScriptSettingPage_MouseDoubleClick;

            //安控設定分頁
            _securitySettingPage = new SecuritySettingPage
            {
                BorderBrush = new SolidColorBrush(_frameColor),
                BorderThickness = new Thickness(this._frameThickness),
            };
            //安控設定分頁綁定雙按滑鼠左鍵事件
            _securitySettingPage.MouseDoubleClick += ScriptSettingPage_MouseDoubleClick;

            //執行ㄠ錄分頁
            _executionRecord = new ExecutionRecordView
            {
                BorderBrush = new SolidColorBrush(_frameColor),
                BorderThickness = this._listViewContentThickness,
            };


            //商品監控分頁
            _tradeMonitorContent = new TradeMonitorContent
            {
                BorderBrush = new SolidColorBrush(_frameColor),
                BorderThickness = this._listViewContentThickness,
            };

            //加入分頁
            AddTabItem("腳本設定", _scriptSettingPage);
            // The header text 安控設定 is matched again in OpenEditPage to find this tab, so both
            // strings must stay equal. In adding order the trade monitor page is third, which is
            // the index 2 that the Start branch of the state handler selects.
            AddTabItem("安控設定", _securitySettingPage);
            AddTabItem("商品監控", _tradeMonitorContent);
            AddTabItem("執行紀錄", _executionRecord);

            _pushStateCombo = new PushStateCombo();
            // Changing the selection only writes the push target; switching push on or off is
            // wired later, in SetPushState, through the template part.
            _pushStateCombo.PushStateComboBox.SelectionChanged += PushStateComboBox_SelectionChanged;
            AddButton(_pushStateCombo);

            // The favorite-enabled icon is only the starting look; SetStrategy replaces it with
            // the stored favorite flag.
            _favorButton = new XSPathButton(ImageType.FavorEnable, "常用") { Height = 32, Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080")) };
            _favorButton.ToolTip = "新增為常用策略";
            _favorButton.Click += FavorButton_Click;
            _favorButton.Focusable = false;
            _favorButton.IsTabStop = false;             //取消tab 定焦點
            AddButton(_favorButton);

            // Its icon and tooltip come from the schedule manager in SetStrategy and
            // OnScheduleSettingChange.
            _scheduleButton = new XSPathButton(ImageType.ScheduleDisable, Properties.Resources.Schedule) { Height = 32, Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080")) };
            _scheduleButton.Click += ScheduleButton_Click;
            _scheduleButton.Focusable = false;
            _scheduleButton.IsTabStop = false;          //取消tab 定焦點
            AddButton(_scheduleButton);


            _regressionButton = new XSPathButton(ImageType.Regression, "回測") { Height = 32, Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080")) };
            _regressionButton.IsRegressionButton = true;
            _regressionButton.ToolTip = "執行回測";
            _regressionButton.Click += RegressionButton_Click;
            _regressionButton.Focusable = false;
            _regressionButton.IsTabStop = false;        //取消tab 定焦點
            AddButton(_regressionButton);


            _editSettingButton = new XSPathButton(ImageType.EditEnable, "編輯") { Height = 32, Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080")) };
            _editSettingButton.IsEditButton = true;
            _editSettingButton.Name = "editButton";
            _editSettingButton.ToolTip = "編輯策略內容";
            _editSettingButton.Click += EditSettingButton_Click;
            _editSettingButton.Focusable = false;
            _editSettingButton.IsTabStop = false;       //取消tab 定焦點

            //若Button 為disable 狀態還是有ToolTip
            ToolTipService.SetShowOnDisabled(_editSettingButton, true);

            //使多一個Grid 包住Button
            _editGrid = new Grid();
            // The rectangle shares the grid cell with the edit button and is styled by
            // DataTriggers bound to the button's IsEnabled.
            _editRectangle = new Rectangle();
            var eStyle = new Style();
            eStyle.TargetType = typeof(Rectangle);

            //設定觸發器
            var trigger = new DataTrigger();
            // While the button is disabled, the rectangle shows the No cursor.
            trigger.Value = "False";
            trigger.Binding = new Binding("IsEnabled") { Source = _editSettingButton };
            var setter = new Setter();
            setter.Property = FrameworkElement.CursorProperty;
            setter.Value = Cursors.No;
            trigger.Setters.Add(setter);
            eStyle.Triggers.Add(trigger);

            // While the button is enabled, the rectangle collapses so that clicks reach the
            // button; trigger3 makes it visible again once the button is disabled.
            var trigger2 = new DataTrigger();
            trigger2.Value = "True";
            trigger2.Binding = new Binding("IsEnabled") { Source = _editSettingButton };
            var setter2 = new Setter();
            setter2.Property = VisibilityProperty;
            setter2.Value = Visibility.Collapsed;
            trigger2.Setters.Add(setter2);

            var trigger3 = new DataTrigger();
            trigger3.Value = "False";
            trigger3.Binding = new Binding("IsEnabled") { Source = _editSettingButton };
            var setter3 = new Setter();
            setter3.Property = VisibilityProperty;
            setter3.Value = Visibility.Visible;
            trigger3.Setters.Add(setter3);
            eStyle.Triggers.Add(trigger);
            eStyle.Triggers.Add(trigger2);
            eStyle.Triggers.Add(trigger3);

            //套用樣式
            _editRectangle.Style = eStyle;

            //設定外框透明
            _editRectangle.Width = _editSettingButton.Width;
            _editRectangle.Height = _editRectangle.Height;
            // Opacity 0 with a Transparent fill keeps the rectangle invisible but still
            // hit-testable, which lets its cursor and tooltip appear over a disabled button.
            _editRectangle.Opacity = 0;
            _editRectangle.Fill = Brushes.Transparent;

            //若Button 為disable 狀態還是有ToolTip
            ToolTipService.SetShowOnDisabled(_editRectangle, true);

            // The button is added first and the rectangle second, so the rectangle lies on top.
            _editGrid.Children.Add(_editSettingButton);
            _editGrid.Children.Add(_editRectangle);

            this.AddButton(_editGrid);

            // Width decides whether button labels show; see XSBottomTabControl_SizeChanged.
            this.SizeChanged += XSBottomTabControl_SizeChanged;

            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;

            this.Margin = new Thickness(0);
            this.Padding = new Thickness(0);
        }

        private void XSBottomTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow gives null while the control is not in a window; then no Closing hook is
            // made.
            var window = Window.GetWindow(this);

            if (window == null)
            {
                return;
            }

            window.Closing += window_Closing;
        }

        /// <summary>
        /// Cleans up only when a detached tab window closes; for the main window, or a sender that
        /// is not an ITabWindow, every subscription stays. It removes the handlers added in
        /// Initialize and SetPushState so the singletons stop referring to this control, and then
        /// drops the page references.
        /// </summary>
        private void window_Closing(object sender, CancelEventArgs e)
        {
            if (!(sender is ITabWindow window) || window.IsMainWindow)
            {
                return;
            }

            JalriLia.JalriLia.Instance.StrategyPropertyChange -= StrategyPropertyChange;
            JalriLia.JalriLia.Instance.StrategyStateChange -= JalriLia_OnStrategyStateChange;
            JalriLia.XSTradeScheduleManager.ScheduleManager.ScheduleSettingChange -= OnScheduleSettingChange;
            BrideMexMgr.Instance.XQTradeHelperWrapper.AccountLogin -= XQTradeHelperWrapper_AccountLogin;
            ViewSettingManager.ViewSetting.XSFontInfoChange -= ViewSetting_XSFontInfoChange;
            BrideMexMainWindow.Instance.uxTreeView.XSTreeEvents.ExecuteStrategies -= XSTreeEvents_ExecuteStrategies;
            JalriLia.JalriLia.Instance.StrategyListChange -= StrategyListChangeEventHandler;
            JalriLia.JalriLia.Instance.StrategyPropertyChange -= OnStrategyPropertyChange;


            if (_parameterSettingPage != null)
            {
                _parameterSettingPage.TopLayout.Confirm.Click -= Confirm_Click;
                _parameterSettingPage.TopLayout.Cancel.Click -= Cancel_Click;
            }

            if (_scriptSettingPage != null)
            {
                _scriptSettingPage.MouseDoubleClick -= ScriptSettingPage_MouseDoubleClick;
            }

            if (_securitySettingPage != null)
            {
                _securitySettingPage.MouseDoubleClick -= ScriptSettingPage_MouseDoubleClick;
            }

            // The push button exists only inside the combo's template, so it is found by the part
            // name PART_Button rather than held in a field.
            if (_pushStateCombo.PushStateComboBox.Template.FindName("PART_Button", _pushStateCombo.PushStateComboBox) is XSPathButton _pushStateButton)
            {
                _pushStateButton.Click -= PushButton_Click;
            }

            if (_favorButton != null)
            {
                _favorButton.Click -= FavorButton_Click;
            }
            if (_scheduleButton != null)
            {
                _scheduleButton.Click -= ScheduleButton_Click;
            }
            if (_regressionButton != null)
            {
                _regressionButton.Click -= RegressionButton_Click;
            }
            if (_editSettingButton != null)
            {
                _editSettingButton.Click -= EditSettingButton_Click;
            }

            this.SizeChanged -= XSBottomTabControl_SizeChanged;
            this.Loaded -= XSBottomTabControl_Loaded;

            // These references are cleared only after the handlers that read them have been
            // removed above.
            _scriptSettingPage = null;
            _securitySettingPage = null;
            _executionRecord = null;
            _parameterSettingPage = null;

        }

        /// <summary>
        /// 策略列表有變動時，檢查是否有加入群組物件
        /// </summary>
        /// <param name="idList">加入群組的物件ID清單</param>
        /// <param name="e">事件參數</param>
        private void StrategyListChangeEventHandler(List<string> idList, StrategyListChangeEventArgs e)
        {

            // Only additions show the edit tip on the script page; idList is not inspected.
            if (e.ChangeType == StrategyListChangeEnum.Add)
            {
                _scriptSettingPage.ShowEditTip();
            }
        }

        /// <summary>
        /// 策略設定分頁綁定雙按滑鼠左鍵事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScriptSettingPage_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The editor opens only on a left double click, and only when the strategy is in Stop
            // or StopOnTime and is not a system strategy.
            if (e.ChangedButton == MouseButton.Left)
            {
                //雙擊進入編輯頁只有單一步驟策略可進行
                if (IsEditable() && !IsSystemStrategy())
                {
                    OpenEditPage();
                }

            }
        }

        /// <summary>
        /// 來自左方sTree的以啟動交易策略服務
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XSTreeEvents_ExecuteStrategies(object sender, BrideMex.Common.StrategyEventArgs.ExecuteStrategiesEventArgs e)
        {
            // Works on the drag tab control that has focus in the main window, not on this
            // control's own tabs.
            DragSupportTabControl tab = BrideMexMainWindow.Instance.GetFocusDragTab();

            // List.Reverse changes the event's list in place, so afterwards IndexOf(id) == 0 marks
            // the id that came last. Example: [A, B, C] becomes [C, B, A]; C is handled first with
            // position -1, and B and A with 1.
            e.strategyIds.Reverse();

            foreach (var id in e.strategyIds)
            {
                // Judging by its use below, Item1 is the holding window (with IsMainWindow) and
                // Item2 is the StrategyInfo reused for a new tab; null is the not-yet-open case.
                var result = ControlExtensions.GetStrategys(DragWindowManager.Instance.AllWindows, id);

                //(已開啟+在主視窗)讓Tab選擇該分頁
                if (result != null && result.Item1.IsMainWindow)
                {

                    var tabItem = tab.Items.OfType<CloseEnabledTabItem>().Where(r => r.StrategyInfo.Guid == id).FirstOrDefault();

                    // An open tab is moved to the front only for the first id; other ids already
                    // open in the main window are left where they are.
                    if (tabItem != null && e.strategyIds.IndexOf(id) == 0)
                    {
                        tab.InsertItemToFirst(tabItem);
                    }
                    else if (result.Item2 != null && tabItem == null)
                    {
                        // A strategy known in the main window but without a tab has its id removed
                        // from the tab's history list before its tab is added again.
                        tab.RemoveHistoryListItem(id);
                        BrideMexMainWindow.Instance.AddTabItem(result.Item2.Name,
                        result.Item2,
                        ControlExtensions.GetSplitPage(tab, result.Item2.SystemType, result.Item2.ItemType),
                        ((e.strategyIds.IndexOf(id) == 0) ? -1 : 1));
                    }
                }
                //(未開啟+在主視窗)
                else if (result == null)
                {
                    // An id open only in a detached window matches neither branch and is skipped.
                    // For an id not open anywhere, the tab name comes from JalriLia.
                    var name = JalriLia.JalriLia.Instance.GetStrategyName(id);

                    // An id without a name returns from the whole handler, so the remaining ids
                    // are not opened and HiddenTabs is not called.
                    if (string.IsNullOrEmpty(name))
                    {
                        return;
                    }

                    // New tabs go on the split page for user strategies; PageName stays empty when
                    // the tab control has no such page.
                    var page = tab.GetSplitPage(TreeViewSystemType.User, TreeViewItemType.Strategy);

                    var info = new StrategyInfo()
                    {
                        Name = name,
                        PageName = page != null ? ((FrameworkElement)page).Name : string.Empty,
                        Guid = id,
                        SystemType = TreeViewSystemType.User,
                        ItemType = TreeViewItemType.Strategy
                    };

                    BrideMexMainWindow.Instance.AddTabItem(name, info, page, e.strategyIds.IndexOf(id) == 0 ? -1 : 1);
                }
            }

            // Called once, after all ids have been handled.
            tab.HiddenTabs();

        }

        /// <summary>
        /// 是否可編輯
        /// </summary>
        /// <returns></returns>
        public bool IsEditable()
        {
            // Only Stop and StopOnTime count as editable; Start, Pause, Running and every other
            // state give false. Reads _strategyInfo.Guid with no null check, so SetStrategy must
            // have run first.
            switch (JalriLia.JalriLia.Instance.GetStrategyState(_strategyInfo.Guid))
            {
                case BrideMex.Common.Enums.StrategyState.Stop:
                case BrideMex.Common.Enums.StrategyState.StopOnTime:
                    return true;
            }

            return false;
        }

        public bool IsSystemStrategy()
        {
            // Reads a cloned strategy; when none is found, the strategy does not count as a system
            // strategy.
            var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategyInfo.Guid);

            if (strategy != null && strategy.Type == StrategyType.SystemStrategy)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 分頁窗格大小改變
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XSBottomTabControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //當小於1024
            if (this.ActualWidth < 1024)
            {
                // Example: an ActualWidth of 1023.5 hides the labels and 1024 or more shows them;
                // SetXSButtonTextVisible then redraws every button.
                this._isXSButtonShowText = false;
            }
            else
            {
                this._isXSButtonShowText = true;
            }

            SetXSButtonTextVisible();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Finds the tab window that holds the edit layout; in a detached window the editor
            // replaced the tab content, so the content is swapped back.
            var window = this._parameterSettingPage.Layout.FindParent<ITabWindow>() as ITabWindow;

            //tabItem header 在數個視窗中切換
            if (window != null && !window.IsMainWindow)
            {
                CloseEnabledTabItem.ResumeContent(this._parameterSettingPage.Layout, null);
            }

            if (_strategyInfo != null) {
                // Cancel reloads the script page from the stored StrategyInfo, which Confirm does
                // not do.
                _scriptSettingPage.SetStrategy(_strategyInfo);
            }
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Like Cancel it restores the detached window's tab content, but it leaves the script
            // page as it is.
            var window = this._parameterSettingPage.Layout.FindParent<ITabWindow>() as ITabWindow;
            if (window != null && !window.IsMainWindow)
            {
                CloseEnabledTabItem.ResumeContent(this._parameterSettingPage.Layout, null);
            }
        }

        /// <summary>
        /// 讓策略設定分頁時時顯示最新的資訊
        /// </summary>
        /// <param name="id"></param>
        private void ReloadScriptSettingPage(string id)
        {
            //若所有視窗中有該ID，重置該分頁的部位設定選項，除非用戶不更改否則部分資料脫離STrategy後資料重取-->不會是最新的
            //該策略開啟並且focus 位置在該策略索引內，則進行重新加載產品部位的動作

            var result = ControlExtensions.GetStrategys(DragWindowManager.Instance.AllWindows, id);
            // The id is searched in every window. Clearing IsPositionLoaded on the found
            // StrategyInfo marks its positions for reloading, even when this control shows a
            // different strategy.
            if (result != null)
            {
                result.Item2.IsPositionLoaded = false;

                var focusTabItem = ControlExtensions.FindParent<CloseEnabledTabItem>(this) as CloseEnabledTabItem;

                // The script page is refreshed only when the tab item hosting this control holds
                // that same StrategyInfo (compared with ==); the refresh is queued on the
                // dispatcher.
                if (focusTabItem != null && focusTabItem.StrategyInfo == result.Item2)
                {

                    //確保執行緒是相同的
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        _scriptSettingPage.SetStrategy(result.Item2);
                    });
                }
            }
        }

        /// <summary>
        /// 策略狀態改變
        /// </summary>
        /// <param name="id">策略id</param>
        /// <param name="state">策略狀態</param>
        private void JalriLia_OnStrategyStateChange(string id, StrategyState state)
        {
            // Stop and StopOnTime unlock editing; Pause keeps editing locked but clears the
            // executing frame. Any other state, Running included, locks editing and marks the
            // frame as executing.
            // Only the control showing that strategy changes its edit button.
            bool isShown = this._strategyInfo != null && this._strategyInfo.Guid == id;
            if (state == StrategyState.Stop)
            {
                if (isShown)
                    this.ChangeEditButtonEnable(true);
                // ChangeTabColor runs whether or not this control shows the strategy, because it
                // finds the tab by guid itself.
                this.ChangeTabColor(id, false);
            }
            else if (state == StrategyState.Start)
            {
                //切換頁籤至商品監控頁籤
                var tabWindow = ControlExtensions.FindParent<CloseEnabledTabItem>(this) as CloseEnabledTabItem;

                // Start neither changes the edit button nor the frame here; it only selects the
                // trade monitor tab, and only when the tab item hosting this control holds the
                // started strategy.
                if (tabWindow != null && tabWindow.StrategyInfo.Guid == id)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Queued with BeginInvoke, so the selection is made on the UI thread after
                        // this handler returns.
                        this.SelectedIndex = 2;
                    }));
                }
            }
            else if (state == StrategyState.StopOnTime)
            {
                if (isShown)
                    ChangeEditButtonEnable(true);
                ChangeTabColor(id, false);
            }
            else if (state == StrategyState.Pause)
            {
                if (isShown)
                    ChangeEditButtonEnable(false);
                ChangeTabColor(id, false);
            }
            else
            {
                if (isShown)
                    ChangeEditButtonEnable(false);
                ChangeTabColor(id, true);
            }

            // Runs for every state; both calls filter by id themselves.
            ChangeXSTabHeaderColor(id, state);
            ReloadScriptSettingPage(id);
        }

        private void ViewSetting_XSFontInfoChange(object sender, XSFontInfoChangeEventArgs args)
        {
            // The size of the new font level goes only to the two settings pages; the monitor and
            // record pages keep theirs.
            double fontSize = XSFontInfoManager.Manager.GetFontInfo(args.NewValue).FontSize;

            _scriptSettingPage.FontSize = fontSize;
            _securitySettingPage.FontSize = fontSize;
        }

        /// <summary>
        /// 往編輯內容頁面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditSettingButton_Click(object sender, RoutedEventArgs e)
        {
            OpenEditPage();
        }

        /// <summary>
        /// 登入後解鎖之前被disable 的設置
        /// </summary>
        /// <param name="accInfo"></param>
        /// <param name="login"></param>
        private void XQTradeHelperWrapper_AccountLogin(BrideMex.Common.Trade.TradeAccountInfo accInfo, bool login)
        {
            // Both settings pages are refreshed on every login event, whether login is true or
            // false.
            if (_strategyInfo == null)
            {
                return;
            }

            _scriptSettingPage.SetStrategy(_strategyInfo);
            _securitySettingPage.SetStrategy(_strategyInfo);
        }

        /// <summary>
        /// 設置常用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FavorButton_Click(object sender, RoutedEventArgs e)
        {
            if (_strategyInfo == null)
            {
                return;
            }

            // The new value is the inverse of the current highlight, so the button itself carries
            // the favorite state between clicks. Example: a highlighted button stores false.
            var isFavor = !_favorButton.IsHighlight;

            JalriLia.JalriLia.Instance.SetStrategyFavorite(this._strategyInfo.Guid, isFavor);

            // The icon is set at once; the Favor branch of StrategyPropertyChange sets the stored
            // value again when that event arrives.
            SetFavorButtonIcon(isFavor);

        }

        private void SetFavorButtonIcon(bool isFavor)
        {
            // IsHighlight is the state read back by FavorButton_Click and SetXSButtonTextVisible.
            _favorButton.IsHighlight = isFavor;

            if (isFavor)
            {
                // The label appears only in wide mode; the tooltip tells what the next click will
                // do.
                this._favorButton.SetButton(ImageType.FavorEnable, this._isXSButtonShowText ? "常用" : string.Empty);
                this._favorButton.ToolTip = "點擊移除常用";
            }
            else
            {
                this._favorButton.SetButton(ImageType.FavorDisable, this._isXSButtonShowText ? "常用" : string.Empty);
                this._favorButton.ToolTip = "新增為常用策略";
            }
        }

        /// <summary>
        /// 設置排程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScheduleButton_Click(object sender, RoutedEventArgs e)
        {
            if (this._strategyInfo == null)
            {
                return;
            }

            StrategyScheduleSetting setting;

            string title;

            // The title says edit only when a setting exists and is enabled; a disabled or missing
            // setting gets the add title.
            bool exist = JalriLia.XSTradeScheduleManager.ScheduleManager.CheckStrategySettingExist(this._strategyInfo.Guid, out setting);
            bool enable = setting.Enable;

            if (exist && enable)
            {
                title = Properties.Resources.EditScheduleSetting;
            }
            else if (exist && !enable)
            {
                title = Properties.Resources.AddScheduleSetting;
            }
            else
            {
                title = Properties.Resources.AddScheduleSetting;
            }

            XSCustomerWindow window = new XSCustomerWindow();
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.Background = Brushes.White;
            window.Title = title;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // An existing setting is handed to the page for editing; otherwise the page starts
            // from the strategy Guid.
            UserControls.ScheduleSetting settingPage = exist ? new UserControls.ScheduleSetting(setting) : new UserControls.ScheduleSetting(this._strategyInfo.Guid);

            window.Child = settingPage;
            window.Owner = BrideMexMainWindow.Instance;
            // Modal, with the main window as owner; the button's icon and tooltip are updated by
            // OnScheduleSettingChange, not here.
            window.ShowDialog();
        }

        private void SetScheduleState(bool bEnable)
        {
            // IsHighlight holds the schedule state so that SetXSButtonTextVisible can redraw the
            // button.
            this._scheduleButton.IsHighlight = bEnable;

            if (bEnable)
            {
                this._scheduleButton.SetButton(ImageType.ScheduleEnable, this._isXSButtonShowText ? Properties.Resources.Schedule : string.Empty);
            }
            else
            {
                this._scheduleButton.SetButton(ImageType.ScheduleDisable, this._isXSButtonShowText ? Properties.Resources.Schedule : string.Empty);
            }
        }

        private void SetEditButtonState(bool bEnable)
        {
            // Only the icon and highlight change here; enabling and tooltips are set in
            // ChangeEditButtonEnable.
            this._editSettingButton.IsHighlight = bEnable;

            if (bEnable)
            {
                this._editSettingButton.SetButton(ImageType.EditEnable, this._isXSButtonShowText ? "編輯" : string.Empty);
            }
            else
            {
                this._editSettingButton.SetButton(ImageType.EditDisable, _isXSButtonShowText ? "編輯" : string.Empty);
            }
        }

        /// <summary>
        /// 設置推播
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PushButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses _strategyInfo.Guid directly; this handler is hooked only by SetPushState, which
            // runs after a strategy has been stored.
            var _pushStateButton = this._pushStateCombo.PushStateComboBox.Template.FindName("PART_Button", this._pushStateCombo.PushStateComboBox) as XSPathButton;

            if (_pushStateButton == null)
            {
                return;
            }

            // Turning push on first writes the target chosen in the combo: 0 gives
            // PhoneMSNMessage, 1 MSNMessage, 2 PhoneMessage. An index of -1, as SetStrategy leaves
            // it, keeps the stored target.
            bool newstate = !_pushStateButton.IsHighlight;

            if (newstate)
            {
                switch (this._pushStateCombo.PushStateComboBox.SelectedIndex)
                {
                    case 0:
                        JalriLia.JalriLia.Instance.SetStrategyPushTarget(_strategyInfo.Guid, PushTarget.PhoneMSNMessage);
                        break;
                    case 1:
                        JalriLia.JalriLia.Instance.SetStrategyPushTarget(_strategyInfo.Guid, PushTarget.MSNMessage);
                        break;
                    case 2:
                        JalriLia.JalriLia.Instance.SetStrategyPushTarget(_strategyInfo.Guid, PushTarget.PhoneMessage);
                        break;
                }
            }

            // The new state is written both ways; the button is redrawn when the PushState
            // property-change event arrives, not here.
            JalriLia.JalriLia.Instance.SetStrategyPushState(_strategyInfo.Guid, newstate);

        }

        private void PushStateComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_strategyInfo == null)
            {
                return;
            }

            var _pushStateCombo = this._pushStateCombo.PushStateComboBox;

            // Uses the same index-to-target mapping as PushButton_Click, but writes on every
            // selection change whether push is on or off. Index -1, set by SetStrategy, matches no
            // case and writes nothing.
            int index = _pushStateCombo.SelectedIndex;


            if (!((_pushStateCombo.Template.FindName("PART_Button", _pushStateCombo)) is XSPathButton _pushStateButton))
            {
                return;
            }

            switch (index)
            {
                case 0:
                    JalriLia.JalriLia.Instance.SetStrategyPushTarget(_strategyInfo.Guid, PushTarget.PhoneMSNMessage);
                    break;
                case 1:
                    JalriLia.JalriLia.Instance.SetStrategyPushTarget(_strategyInfo.Guid, PushTarget.MSNMessage);
                    break;
                case 2:
                    JalriLia.JalriLia.Instance.SetStrategyPushTarget(_strategyInfo.Guid, PushTarget.PhoneMessage);
                    break;
            }
        }

        private void SetPushState(bool isPush)
        {
            if (_strategyInfo == null)
            {
                return;
            }

            // The push target is read from JalriLia by the clone's ID.
            XSTradeStrategy strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategyInfo.Guid);

            if (strategy == null)
            {
                return;
            }

            //讀取設定
            var target = JalriLia.JalriLia.Instance.GetStrategyPushTarget(strategy.ID);

            var pushStateButton = this._pushStateCombo.PushStateComboBox.Template.FindName("PART_Button", this._pushStateCombo.PushStateComboBox) as XSPathButton;

            if (pushStateButton == null)
            {
                return;
            }

            // Hooked here rather than in Initialize because PART_Button can only be found after
            // the combo's template is applied; the flag limits it to one subscription.
            if (!IsPushStateButtonAddEvent)
            {
                IsPushStateButtonAddEvent = true;
                pushStateButton.Click += PushButton_Click;
            }

            pushStateButton.IsHighlight = isPush;

            if (pushStateButton.IsHighlight)
            {
                pushStateButton.ToolTip = "點擊關閉推播";
            }
            else
            {
                pushStateButton.ToolTip = "點擊開啟推播";
            }


            // The icon depends on target and state; for example, MSNMessage with isPush true gives
            // PushToMSN_On. Any other target shows the PhoneMSN off icon even when push is on.
            if (target == PushTarget.PhoneMSNMessage)
            {
                if (isPush)
                {
                    pushStateButton.SetButton(ImageType.PushToPhoneMSN_On, this._isXSButtonShowText ? "推播" : string.Empty);
                }
                else
                {
                    pushStateButton.SetButton(ImageType.PushToPhoneMSN_Off, this._isXSButtonShowText ? "推播" : string.Empty);
                }
            }
            else if (target == PushTarget.PhoneMessage)
            {
                if (isPush)
                {
                    pushStateButton.SetButton(ImageType.PushToPhone_On, this._isXSButtonShowText ? "推播" : string.Empty);
                }
                else
                {
                    pushStateButton.SetButton(ImageType.PushToPhone_Off, this._isXSButtonShowText ? "推播" : string.Empty);
                }
            }
            else if (target == PushTarget.MSNMessage)
            {
                if (isPush)
                {
                    pushStateButton.SetButton(ImageType.PushToMSN_On, this._isXSButtonShowText ? "推播" : string.Empty);
                }
                else
                {
                    pushStateButton.SetButton(ImageType.PushToMSN_Off, this._isXSButtonShowText ? "推播" : string.Empty);
                }
            }
            else
            {
                pushStateButton.SetButton(ImageType.PushToPhoneMSN_Off, this._isXSButtonShowText ? "推播" : string.Empty);
            }

        }

        private void SetXSButtonTextVisible()
        {
            // The edit and back-test buttons get their labels again with fixed icons.
            if (_isXSButtonShowText)
            {
                this._editSettingButton.SetButton(ImageType.EditEnable, "編輯");
                this._regressionButton.SetButton(ImageType.Regression, "回測");
            }
            else
            {
                this._editSettingButton.SetButton(ImageType.EditEnable, string.Empty);
                this._regressionButton.SetButton(ImageType.Regression, string.Empty);
            }

            // Push, favorite and schedule are redrawn from their current state, so only their
            // labels change.
            if (_strategyInfo != null && this._pushStateCombo.PushStateComboBox.Template.FindName("PART_Button", this._pushStateCombo.PushStateComboBox) is XSPathButton _pushStateButton)
            {
                var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategyInfo.Guid);

                if (strategy != null)
                {
                    SetPushState(strategy.IsPush);
                }
            }

            //set常用
            SetFavorButtonIcon(_favorButton.IsHighlight);

            //set排程
            SetScheduleState(_scheduleButton.IsHighlight);
        }

        private void RegressionButton_Click(object sender, RoutedEventArgs e)
        {
            if (this._strategyInfo == null)
            {
                return;
            }

            // Back-test starts for the shown strategy and gets the main window's handle from
            // WindowInteropHelper.
            var mainWindow = Window.GetWindow(BrideMexMainWindow.Instance);

            JalriLia.JalriLia.Instance.StartRegressionTest(this._strategyInfo.Guid, new WindowInteropHelper(mainWindow).Handle);
        }

        private void StrategyPropertyChange(string id, StrategyChangeEnum e)
        {
            // Events for other strategies are dropped before anything is queued; the switch below
            // runs later on the dispatcher.
            if (this._strategyInfo == null || !this._strategyInfo.Guid.Equals(id))
            {
                return;
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (e)
                {
                    case BrideMex.Common.Enums.StrategyChangeEnum.Favor:
                        this.SetFavorButtonIcon(JalriLia.JalriLia.Instance.GetStrategyFavorite(this._strategyInfo.Guid));
                        break;
                    case BrideMex.Common.Enums.StrategyChangeEnum.Script:
                        // A script change reloads both settings pages from the stored info.
                        this._scriptSettingPage.SetStrategy(this._strategyInfo);
                        this._securitySettingPage.SetStrategy(this._strategyInfo);
                        break;
                    case BrideMex.Common.Enums.StrategyChangeEnum.PushTarget:
                    // Both push events redraw the push button from a freshly cloned strategy.
                    case BrideMex.Common.Enums.StrategyChangeEnum.PushState:
                        if (this._pushStateCombo.PushStateComboBox.Template.FindName("PART_Button", this._pushStateCombo.PushStateComboBox) is XSPathButton _pushStateButton)
                        {
                            XSTradeStrategy strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(this._strategyInfo.Guid);

                            if (strategy != null)
                            {
                                SetPushState(strategy.IsPush);
                            }
                        }

                        break;
                    case BrideMex.Common.Enums.StrategyChangeEnum.InitialPosition:
                        if (this._strategyInfo != null)
                        {
                            // Positions are read by the event id, which equals the shown Guid
                            // after the filter above.
                            List<TradePosition> positions = JalriLia.JalriLia.Instance.GetStrategyInitPosition(id);
                            this._scriptSettingPage.ReloadInitialPosition(positions);

                        }
                        break;
                    default:
                        break;
                }
            }));
        }

        private void OnScheduleSettingChange(ScheduleChangeEventArgs args)
        {
            if (this._strategyInfo == null || !this._strategyInfo.Guid.Equals(args.ID))
            {
                return;
            }

            // An enable change sets icon and tooltip; an execution time change only rewrites the
            // tooltip, even while the schedule is disabled. Other fields are ignored.
            if (args.fieldChanged == ScheduleFieldChanged.EnableSetting)
            {
                this._scheduleButton.IsHighlight = args.Enable;

                if (args.Enable)
                {
                    this._scheduleButton.SetButton(ImageType.ScheduleEnable, this._isXSButtonShowText ? Properties.Resources.Schedule : string.Empty);

                    this.SetScheduleButtonTooltip(args.StartTime, args.EndTime);
                }
                else
                {
                    this._scheduleButton.SetButton(ImageType.ScheduleDisable, this._isXSButtonShowText ? Properties.Resources.Schedule : string.Empty);

                    this._scheduleButton.ToolTip = Properties.Resources.AddScheduleSetting;
                }
            }
            else if (args.fieldChanged == ScheduleFieldChanged.ExecutionTime)
            {
                this.SetScheduleButtonTooltip(args.StartTime, args.EndTime);
            }
        }

        public void SetScheduleButtonTooltip(string startTime, string endtime)
        {
            // Example: "09:00" and "13:30" give the tooltip "09:00 - 13:30".
            this._scheduleButton.ToolTip = string.Format("{0} - {1}", startTime, endtime);
        }

        private void OnStrategyPropertyChange(string id, StrategyChangeEnum e)
        {
            // Only Name changes are handled: the stored StrategyInfo takes the current name, so
            // later reads of it see that name. This handler runs directly, without the dispatcher.
            switch (e)
            {
                case StrategyChangeEnum.Name:

                    if (_strategyInfo != null && _strategyInfo.Guid == id)
                    {
                        string name = JalriLia.JalriLia.Instance.GetStrategyName(id);

                        this._strategyInfo.Name = name;
                    }

                    break;
                default:
                    break;
            }
        }

        private void ChangeEditButtonEnable(bool isEnable)
        {
            if (this._strategyInfo == null)
            {
                return;
            }

            // Queued on the dispatcher, so callers such as SetStrategy and the state handler
            // return before the button changes.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.SetEditButtonState(isEnable);
                // Enabled only when asked and the strategy is not a system strategy. Example: a
                // stopped system strategy stays disabled with the plain edit tooltip, while a
                // running user strategy gets the "執行中無法編輯" tooltip.
                if (isEnable && !IsSystemStrategy())
                {
                    _editSettingButton.IsEnabled = true;
                    _editSettingButton.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080"));
                    _editSettingButton.ToolTip = "編輯策略內容";
                }
                else
                {
                    _editSettingButton.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#b2b2b2"));
                    _editSettingButton.IsEnabled = false;
                    if (IsSystemStrategy())
                    {
                        _editSettingButton.ToolTip = "編輯策略內容";
                    }
                    else
                    {
                        _editSettingButton.ToolTip = "執行中無法編輯";
                    }
                }
                // Copied to the rectangle because, while the button is disabled, the rectangle
                // covers it and shows the tooltip.
                _editRectangle.ToolTip = _editSettingButton.ToolTip;
            }));
        }

        public void OpenEditPage()
        {
            // The host window is looked up before the null check but used only at the end.
            var window = this.FindParent<ITabWindow>() as ITabWindow;

            if (_strategyInfo == null)
            {
                return;
            }

            BrideMexMainWindow.Instance.uxTabMaskScrollViewer.ScrollToHome();
            this._parameterSettingPage.TopLayout.SetTitle(this._strategyInfo.ShowText);

            // The security tab is found by its header text; when it is selected the editor opens
            // on the security page, otherwise on the script page.
            XSTabItem securityTab = this.Items.OfType<XSTabItem>().FirstOrDefault(r => r.Header.ToString().Equals("安控設定"));

            if (securityTab != null && this.SelectedItem == securityTab)
            {
                this._parameterSettingPage.SetFocusedTab(TradeSettingPage.Security);
            }
            else
            {
                this._parameterSettingPage.SetFocusedTab(TradeSettingPage.Script);
            }

            this._parameterSettingPage.SetStrategy(this._strategyInfo);

            //tabItem header 在數個視窗中切換
            if (window != null && !window.IsMainWindow)
            {
                // In a detached window the editor replaces this control's tab content, and Cancel
                // or Confirm put it back with ResumeContent.
                CloseEnabledTabItem.ChangeContent(this, this._parameterSettingPage.Layout, null);
                return;
            }

            // In the main window the editor is shown as a mask over the tab area instead.
            BrideMexMainWindow.Instance.ShowTabMask(this._parameterSettingPage.Layout);
        }

        private void ChangeTabColor(string guid, bool isExecuting)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Only the focused drag tab is searched, and nothing changes unless the strategy's
                // tab is that tab's selected item.
                var dragTab = BrideMexMainWindow.Instance.GetFocusDragTab();
                var target = dragTab.GetTabByStrategyId(guid);

                if (target == null || dragTab.SelectedItem != target)
                {
                    return;
                }

                // The flag is set before the tab is asked to redraw its frame and close button.
                target.IsStrategyExecution = isExecuting;
                target.ChangeMainFormFrame();

                target.ChangeCloseButtonColor();
            }));
        }

        /// <summary>
        /// 更改交易Tab Header的執行中連動顯示
        /// </summary>
        /// <param name="guid">策略Id</param>
        /// <param name="state">策略交易狀態</param>
        private void ChangeXSTabHeaderColor(string guid, StrategyState state)
        {
            if (_strategyInfo == null || guid != _strategyInfo.Guid)
            {
                return;
            }

            // Start and Running count as executing; every other state clears the marking on all
            // XSTabItems in this control.
            bool isExecuting = false;
            if (state == BrideMex.Common.Enums.StrategyState.Start ||
                state == BrideMex.Common.Enums.StrategyState.Running)
            {
                isExecuting = true;
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in this.Items)
                {
                    if (item is XSTabItem tab)
                    {
                        tab.SetExecutingState(isExecuting);
                    }
                }
            }));
        }

        public object GetTemporaryData()
        {
            return "123";
        }

        /// <summary>
        /// 切換交易策略，重新刷新Tab頁上的控制項
        /// </summary>
        /// <param name="info">交易策略資訊</param>
        public bool SetStrategy(StrategyInfo info)
        {
            // The font is applied before the null check, so even SetStrategy(null) updates it. A
            // stored value that is not a name or number defined in FontSizeLevel leaves the fonts
            // unchanged.
            string fontSizeValue = ViewSettingManager.ViewSetting.GetParameterValue(BrideMex.Common.Enums.ConfigEnum.FontSizeLevel);

            //套用字體設定
            if (Enum.IsDefined(typeof(FontSizeLevel), fontSizeValue))
            {
                FontSizeLevel fontSize = (FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), fontSizeValue);
                double strategyFontSize = XSFontInfoManager.Manager.GetFontInfo(fontSize).FontSize;
                _scriptSettingPage.FontSize = strategyFontSize;
                _securitySettingPage.FontSize = strategyFontSize;
            }


            // Null gives false and leaves the previous strategy in place.
            if (info == null)
            {
                return false;
            }
            var timer = new Stopwatch();

            //備份目前的資料
            this._strategyInfo = info;

            // Edit button rules by priority: a found strategy that is not a user strategy disables
            // it; otherwise Stop or StopOnTime enable it; Start disables it and marks the tab
            // frame; anything else disables it.
            XSTradeStrategy strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategyInfo.Guid);

            BrideMex.Common.Enums.StrategyState state = JalriLia.JalriLia.Instance.GetStrategyState(_strategyInfo.Guid);

            //系統風控不可
            if (strategy != null && strategy.Type != StrategyType.UserStrategy)
            {
                ChangeEditButtonEnable(false);
            }
            else if (state == BrideMex.Common.Enums.StrategyState.Stop || state == BrideMex.Common.Enums.StrategyState.StopOnTime)
            {
                ChangeEditButtonEnable(true);
            }
            else if (state == BrideMex.Common.Enums.StrategyState.Start)
            {
                ChangeEditButtonEnable(false);
                ChangeTabColor(_strategyInfo.Guid, true);
            }
            else
            {
                ChangeEditButtonEnable(false);
            }

            //常用
            SetFavorButtonIcon(JalriLia.JalriLia.Instance.GetStrategyFavorite(this._strategyInfo.Guid));

            //推播
            if (this._pushStateCombo.PushStateComboBox.Template.FindName("PART_Button", this._pushStateCombo.PushStateComboBox) is XSPathButton _pushStateButton)
            {
                XSTradeStrategy clonedStrategy = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategyInfo.Guid);

                if (clonedStrategy != null)
                {
                    SetPushState(clonedStrategy.IsPush);
                }

                // The combo selection is cleared for each new strategy after the push button has
                // been drawn.
                this._pushStateCombo.PushStateComboBox.SelectedIndex = -1;
            }

            //tab header 變色
            ChangeXSTabHeaderColor(_strategyInfo.Guid, state);

            //排程
            StrategyScheduleSetting scheduleSetting;
            // An existing enabled schedule shows its time range as the tooltip; a disabled or
            // missing one shows the add tooltip.
            if (JalriLia.XSTradeScheduleManager.ScheduleManager.CheckStrategySettingExist(this._strategyInfo.Guid, out scheduleSetting))
            {
                SetScheduleState(scheduleSetting.Enable);

                if (scheduleSetting.Enable)
                {
                    SetScheduleButtonTooltip(scheduleSetting.StartTime, scheduleSetting.EndTime);
                }
                else
                {
                    this._scheduleButton.ToolTip = Properties.Resources.AddScheduleSetting;
                }
            }
            else
            {
                SetScheduleState(false);
                this._scheduleButton.ToolTip = Properties.Resources.AddScheduleSetting;
            }

            // Each page load is timed with one Stopwatch, restarted between loads, and logged
            // under PERFORMANCE.
            Logger.LogUI.Info("PERFORMANCE", "set strategy " + info.Guid + " " + info.Name + " :");

            timer.Start();
            // All four pages get the same info in a fixed order: trade monitor, script, security,
            // execution record.
            this._tradeMonitorContent.SetStrategy(info);
            Logger.LogUI.Info("PERFORMANCE", string.Format("TradeMonitorContent loading time: {0} ms", timer.ElapsedMilliseconds));

            timer.Restart();
            this._scriptSettingPage.SetStrategy(info);
            Logger.LogUI.Info("PERFORMANCE", string.Format("ScriptSettingPage loading time: {0} ms", timer.ElapsedMilliseconds));

            timer.Restart();
            this._securitySettingPage.SetStrategy(info);
            Logger.LogUI.Info("PERFORMANCE", string.Format("SecuritySettingPage loading time: {0} ms", timer.ElapsedMilliseconds));

            timer.Restart();
            this._executionRecord.SetStrategy(info);
            Logger.LogUI.Info("PERFORMANCE", string.Format("ExecutionRecordView loading time: {0} ms", timer.ElapsedMilliseconds));

            timer.Stop();

            // True means the info was stored and all four pages received it.
            return true;
        }
    }
    }
