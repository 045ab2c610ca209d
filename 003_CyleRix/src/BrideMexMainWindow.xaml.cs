/*
 * Hosts the main window of the trading tool: a single drag-and-drop tab control inside a splitter,
 * a strategy tree and a top toolbar, with tabs that open strategy pages, can be torn off into
 * separate windows and are restored per user. Login runs InitData, which logs in the child views
 * and rebuilds the saved tabs through LoadPages; Logout saves them through SavePages, clears the
 * tabs and logs out torn-off windows. Tree clicks, scheduled executions and strategy renames
 * arrive as events, and each ends by opening, reordering or relabelling CloseEnabledTabItem
 * instances. Those items carry a StrategyInfo whose Guid identifies the page, with the fixed id
 * "ExecutingOverview" kept at index 0. Closing the window normally only hides it; CloseFinal is
 * the path that lets it really close.
 */
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shell;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.MainFormSetting;
using BrideMex.Common.StrategyEventArgs;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Interface.Manager;
using BrideMex.Interface.Util;
using BrideMex.Utilities.Storage;
using CyleRix.Components;
using CyleRix.Components.CustomerTabControl;
using CyleRix.Components.DragTabWindow;
using CyleRix.Components.Interface;
using CyleRix.Components.MessageBox;
using CyleRix.Components.Splitter;
using CyleRix.Components.XSWindow;
using CyleRix.Extensions;
using CyleRix.Interface;
using CyleRix.Modules;
using CyleRix.Properties;
using CyleRix.Singleton;
using CyleRix.Utility;
using CyleRix.ViewConfig;
using JalriLia;
using static JalriLia.ClassifyTreeManager;

namespace CyleRix
{
    /// <summary>
    /// BrideMexMainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class BrideMexMainWindow : DpiAwareWindow, System.ComponentModel.INotifyPropertyChanged, ITabWindow, IDragToTabWindow
    {
        /// <summary>
        /// Set in InitData or lazily by LoadTabSettings; TrialButtonClick does nothing while it is
        /// still null.
        /// </summary>
        private IXQAppInfoManager _xqAppMgr = null;
        private IXQSymbolGroupUtil _xqSymbolUtil = null;

        /// <summary>
        /// Guards InitData so repeated logins do not reload pages; Logout resets it to false.
        /// </summary>
        private bool _bInit = false;
        /// <summary>
        /// Built by SetDragTabControl; with RestrictSplitCount at 1 it holds exactly one tab
        /// control, so the loops over it touch one control.
        /// </summary>
        private List<DragSupportTabControl> _tabControls = null;
        /// <summary>
        /// Created on the first OnDragEnter and closed and set back to null by OnDrageLeave, so
        /// each drag gets a fresh overlay.
        /// </summary>
        private DropOverlayWindow _overlayWindow = null;
        private XQSplitter _xqSplitter = null;

        /// <summary>
        /// Static bridge used by the static AddTabItem overload so other code can open a tab
        /// without a window reference; it points at the most recently constructed window.
        /// </summary>
        private static Action<object, TreeItemDoubleClickEventArgs> _addTabItem = null;
        /// <summary>
        /// Number of tab controls SetDragTabControl creates.
        /// </summary>
        private readonly int RestrictSplitCount = 1;
        /// <summary>
        /// True only while LoadPages restores saved tabs; AddTabItem and SetHistoryTab then skip
        /// auto-selection and direct page binding.
        /// </summary>
        private bool _isLoadOldPage = false;
        private Button _trialButton = null;
        private bool _isLogin=false;
        /// <summary>
        /// Set only by CloseFinal; while false, Window_Closing cancels the close and hides the
        /// window instead.
        /// </summary>
        private bool _finalized = false;

        /// <summary>
        /// Last known DPI scale, starting at 1 and updated in OnLoad and
        /// BrideMexMainWindow_DpiScaleChanged; returned by GetDPIScale.
        /// </summary>
        private double _dpiScale = 1;

        /// <summary>
        /// Assigned in Initialize, so it refers to the latest constructed main window.
        /// </summary>
        public static BrideMexMainWindow Instance;

        public BrideMexMainWindow()
        {
            this.InitializeComponent();
            // Initialize must run after InitializeComponent because it reads the named XAML
            // elements uxStrategyScript, uxTopToolBar, uxTreeView and the others.
            this.Initialize();
        }

        /// <summary>
        /// Flattens the CloseEnabledTabItem entries of every tab control into a new list; items of
        /// any other type are skipped. Hidden history entries are not included.
        /// </summary>
        public IEnumerable<object> AllItemsCollection {
            get {
                var items = new List<CloseEnabledTabItem>();
                foreach (var tab in _tabControls) {
                    IEnumerable<CloseEnabledTabItem> colletions = tab.Items.OfType<CloseEnabledTabItem>();
                    if (colletions.Any()) {
                        items.AddRange(colletions);
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// Always true here; DragWindowManager and the handlers below use it to tell this window
        /// apart from torn-off tab windows.
        /// </summary>
        public bool IsMainWindow { get { return true; } }

        public System.Windows.Interop.RenderMode UIRenderMode { get; set; }

        #region Initialize

        private void Initialize()
        {
            // Three global exception hooks are installed: AppDomain, dispatcher and unobserved
            // task exceptions, each writing to the same log file.
            System.AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ExceptionHandler);
            this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            // Static Instance and _addTabItem are bound to this window before any event can fire,
            // so static callers reach this instance.
            Instance = this;
            this.DataContext = this;
            _isLoadOldPage = false;
            this.Loaded += OnLoad;
            this.SourceInitialized += OnSourceInitialized;
            this.MouseDown += MainWindow_MouseDown;
            this.PreviewMouseLeftButtonDown += BrideMexMainWindow_PreviewMouseLeftButtonDown;
            this.DpiScaleChanged += BrideMexMainWindow_DpiScaleChanged;

            // The splitter wraps the script grid and is given the first (and only) tab control as
            // its content; GetFocusDragTab later reads the focused container from this splitter.
            _tabControls = this.SetDragTabControl();
            _xqSplitter = new XQSplitter(this.uxStrategyScript.uxGrid);
            _xqSplitter.SetUIEelement(_tabControls.First());

            // Registering with DragWindowManager puts this window in AllWindows, which
            // IsControlExisted and the rename handler search by strategy id.
            DragWindowManager.Instance.Register(this);
            this.uxTopToolBar.XSExecutingOverviewClick += TopToolBar_ExecutingOverviewClick;
            this.uxTopToolBar.SetTreeEvent(this.uxTreeView.XSTreeEvents);
            this.uxTreeView.XSTreeEvents.TreeItemDoubleClick += TreeItemDoubleClick;
            this.uxTreeView.XSTreeEvents.TreeItemClick += XSTreeEvents_TreeItemClick;
            JalriLia.JalriLia.Instance.StrategyPropertyChange += Instance_StrategyPropertyChange;
            JalriLia.XSTradeScheduleManager.ScheduleManager.ScheduleExecuteNotify += OnScheduleExecuteNotify;
            // Every tab control shares the same SelectionChanged handler, which saves the outgoing
            // page and binds the incoming one.
            _tabControls.ForEach(r => r.SelectionChanged += new SelectionChangedEventHandler(TabControlSelectionChanged));
            _addTabItem = new Action<object, TreeItemDoubleClickEventArgs>(this.TreeItemDoubleClick);
            this.uxContentDecorator.Loaded += UxContentDecorator_Loaded;
            // MvvmLight's DispatcherHelper captures the current dispatcher, so it must be
            // initialised here on the UI thread.
            DispatcherHelper.Initialize();
            this.uxTabMaskScrollViewer.PreviewMouseWheel += TabMaskScrollViewer_PreviewMouseWheel;
        }

        /// <summary>
        /// Builds a custom WindowChrome with no Aero caption buttons, a 5-pixel resize border and a
        /// caption as tall as row 0 of the template grid "WindowGrid"; if the grid is missing or
        /// not yet measured (height 0), the caption falls back to 32. Called from OnLoad, after the
        /// template has been applied.
        /// </summary>
        private void ConfigureMainWindowChrome()
        {
            var captionHeight = 32d;
            var grid = this.GetTemplateChild("WindowGrid") as Grid;
            if(grid != null && grid.RowDefinitions.Any())
            {
                var captionHeightActual = grid.RowDefinitions[0].ActualHeight;
                captionHeight = captionHeightActual > 0 ? captionHeightActual : captionHeight;
            }
            var chrome = new WindowChrome { CaptionHeight = captionHeight, UseAeroCaptionButtons = false, ResizeBorderThickness = new Thickness(5), NonClientFrameEdges = NonClientFrameEdges.None };
            WindowChrome.SetWindowChrome(this, chrome);
        }

        #endregion Initialize

        #region Event Processing

        /// <summary>
        /// Shows the risk agreement once per user: the setting value "1" means already agreed and
        /// skips the dialog. Agreeing stores "1" and saves the settings before returning true; any
        /// other button returns false and stores nothing, so the dialog appears again next time.
        /// </summary>
        public bool ConfirmSign()
        {
            var currentConfirm = ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.RiskConfirmation);
            if (string.IsNullOrEmpty(currentConfirm) || currentConfirm != "1")
            {
                if (XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning, Properties.Resources.RiskSignTitle, Properties.Resources.RiskSignText, this, XSMessageBoxButtonType.AgreeDisAgree).ButtonState == XSMessageBoxButtonType.Confirm)
                {
                    ViewSettingManager.ViewSetting.SetParameterValue(ConfigEnum.RiskConfirmation, "1");
                    ViewSettingManager.ViewSetting.Save();
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Handles only name changes. GetStrategys returns the window that owns the strategy id and
        /// its StrategyInfo, or null when no window has it, in which case nothing happens.
        /// </summary>
        private void Instance_StrategyPropertyChange(string id, StrategyChangeEnum e)
        {
            if (e == StrategyChangeEnum.Name)
            {
                var result = DragWindowManager.Instance.AllWindows.GetStrategys(id);
                if (result != null)
                {
                    var newName = JalriLia.JalriLia.Instance.GetStrategyName(id);
                    var window = result.Item1;
                    // For a torn-off window, the window title and its first tab item are renamed;
                    // First throws if that window has no CloseEnabledTabItem.
                    if (!window.IsMainWindow)
                    {
#pragma warning disable CS0467 // 不明確對 參考; 請使用關鍵字 'new'、'override' 或 'virtual'
                        (window as Window).Title = newName;
#pragma warning restore CS0467 // 不明確對 參考; 請使用關鍵字 'new'、'override' 或 'virtual'
                        var item = result.Item1.AllItemsCollection.OfType<CloseEnabledTabItem>().First();
                        item.Header = newName;
                        item.StrategyInfo.Name = newName;
                    }
                    else
                    {
                        // In the main window, the tab item is matched by reference to the returned
                        // StrategyInfo; the info's Name is updated even when no visible tab
                        // matches, so an entry kept only in the history list is renamed too, and
                        // HiddenTabs refreshes that list.
                        var item = result.Item1.AllItemsCollection.OfType<CloseEnabledTabItem>().Where(r => r.StrategyInfo == result.Item2).FirstOrDefault();
                        if (item != null)
                        {
                            item.Header = newName;
                        }
                        result.Item2.Name = newName;
                        this.GetFocusDragTab().HiddenTabs();
                    }
                }
            }
        }

        /// <summary>
        /// Splits scheduled strategy ids into those that go straight to Execute and those that
        /// first need a custom-position check. Ids for which no strategy is returned are dropped.
        /// The checks and the executions run through Dispatcher.BeginInvoke, so they happen on the
        /// UI thread whatever thread raised the notification.
        /// </summary>
        private void OnScheduleExecuteNotify(List<string> idList)
        {
            List<string> checkItems = new List<string>();
            List<string> results = new List<string>();
            foreach (var guid in idList)
            {
                XSTradeStrategy strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(guid);
                if (strategy != null)
                {
                    // With a broker position source the initial-position flag is turned off on the
                    // returned strategy object, so such strategies never take the check path
                    // below.
                    if (strategy.TradeParameter.PositionSource == InitPositionSource.BrokerPositionSource)
                    {
                        strategy.TradeParameter.EnableInitPosition = false;
                    }
                    string accountID = strategy.TradeParameter.Account.AccountID;
                    // The check path needs all of: a real-deal account, initial position enabled,
                    // the account logged in, and the strategy waiting to execute or expired; any
                    // other case goes straight to results.
                    if (strategy.TradeParameter.Account.EnableRealDeal && strategy.TradeParameter.EnableInitPosition && JalriLia.JalriLia.Instance.XQTradeHelperWrapper.IsTradeAccountsLogin(accountID))
                    {
                        if (JalriLia.JalriLia.Instance.GetStrategyState(guid) == StrategyState.WatingExecute
                            || JalriLia.JalriLia.Instance.GetStrategyState(guid) == StrategyState.Expired)
                        {
                            checkItems.Add(guid);
                            continue;
                        }
                    }
                    results.Add(guid);
                }
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (checkItems.Count > 0)
                {
                    // Ids confirmed through the check callback are appended to results, the same
                    // list the loop below executes.
                    CustomPositionUtility.NotifyCheckCustomPosition(checkItems.AsEnumerable(), (guid) =>
                    {
                        results.Add(guid);
                    }, null, ExecuteBy.ByAutoTradeProgram);
                }

                foreach (var guid in results)
                {
                    JalriLia.JalriLia.Instance.Execute(guid, ExecuteBy.ByAutoTradeProgram);
                }
            }));
        }

        /// <summary>
        /// Recomputes the caption height when the DPI scale changes; a scale of 0 is ignored.
        /// Example: row 0 at 32 units, new scale 1.5 and SystemDpiScale 1.0 give a caption height
        /// of 48. A non-positive result leaves the chrome unchanged.
        /// </summary>
        private void BrideMexMainWindow_DpiScaleChanged(object sender, DpiScaleChangedEventArgs e)
        {
            if(e.NewDpiScale == 0) { return; }
            _dpiScale = e.NewDpiScale;
            var grid = this.GetTemplateChild("WindowGrid") as Grid;
            if (grid != null && grid.RowDefinitions.Any())
            {
                var captionHeightActual = grid.RowDefinitions[0].ActualHeight * (e.NewDpiScale / SystemDpiScale);
                if(captionHeightActual <= 0) { return; }
                // A frozen WindowChrome cannot have CaptionHeight set, so a frozen chrome is
                // replaced by an unfrozen copy before the assignment.
                var _chrome = WindowChrome.GetWindowChrome(this);
                if (_chrome.IsFrozen)
                {
                    _chrome = (WindowChrome)_chrome.Clone();
                    WindowChrome.SetWindowChrome(this, _chrome);
                }
                _chrome.CaptionHeight = captionHeightActual;
            }
        }

        /// <summary>
        /// Scrolls the mask's ScrollViewer by the raw wheel delta: one notch up (delta +120) lowers
        /// the vertical offset by 120.
        /// </summary>
        private void TabMaskScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var view = (ScrollViewer)sender;
            view.ScrollToVerticalOffset(view.VerticalOffset - e.Delta);
        }

        /// <summary>
        /// Writes the exception text to log\UnhandledException.txt.enc under the current directory;
        /// WriteAllText overwrites, so the file holds only the latest exception. The other two
        /// handlers write to the same file.
        /// </summary>
        private static void ExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            File.WriteAllText(Path.Combine(Environment.CurrentDirectory, "log", "UnhandledException.txt.enc"), args.ExceptionObject.ToString());
        }

        private void Dispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            File.WriteAllText(Path.Combine(Environment.CurrentDirectory, "log", "UnhandledException.txt.enc"), e.Exception.ToString());
            // Marking the dispatcher exception handled keeps the application running after it is
            // logged.
            e.Handled = true;
        }

        private void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            File.WriteAllText(Path.Combine(Environment.CurrentDirectory, "log", "UnhandledException.txt.enc"), e.Exception.ToString());
            // SetObserved stops the unobserved task exception from being escalated by the task
            // scheduler.
            e.SetObserved();
            return;
        }

        /// <summary>
        /// Single clicks and double clicks on tree items do the same thing: open or surface the
        /// item in the focused tab, then refresh the history list.
        /// </summary>
        private void XSTreeEvents_TreeItemClick(object sender, TreeItemClickEventArgs args)
        {
            var tab = this.GetFocusDragTab();
            this.OpenTabItem(args.ItemId, args.SystemType, args.ItemType, tab);
            tab.HiddenTabs();
        }

        /// <summary>
        /// 雙擊各連結觸發事件
        /// </summary>
        /// <param name="args"></param>
        private void TreeItemDoubleClick(object sender, TreeItemDoubleClickEventArgs args)
        {
            var tab = this.GetFocusDragTab();
            this.OpenTabItem(args.ItemId, args.SystemType, args.ItemType, tab);
            tab.HiddenTabs();
        }

        /// <summary>
        /// 執行總覽按鈕事件
        /// </summary>
        private void TopToolBar_ExecutingOverviewClick(object sender, EventArgs e)
        {
            this.BringOverviewToFront();
        }

        /// <summary>
        /// Opens the overview tab, or moves an existing one to the front through IsControlExisted,
        /// then refreshes the history list.
        /// </summary>
        private void BringOverviewToFront()
        {
            this.OpenExecuteOverviewTab();
            this.GetFocusDragTab().HiddenTabs();
        }

        /// <summary>
        /// 開啟執行畫面
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public bool OpenTabItem(string guid)
        {
            return this.OpenTabItem(guid, TreeViewSystemType.UserStrategy, TreeViewItemType.StrategyEndNode, this.GetFocusDragTab());
        }

        private bool OpenTabItem(string guid, TreeViewSystemType systemType, TreeViewItemType itemType, DragSupportTabControl tab)
        {
            // Only strategy end nodes with a non-empty id open a page; folders and other node
            // types return false.
            if (string.IsNullOrEmpty(guid) || itemType != TreeViewItemType.StrategyEndNode)
                return false;

            // When the id is already shown, IsControlExisted has already brought it forward, so
            // this returns false without adding a duplicate tab.
            if (this.IsControlExisted(guid))
            {
                this.GetFocusDragTab().HiddenTabs();
                return false;
            }

            var name = JalriLia.JalriLia.Instance.GetStrategyName(guid);
            // An id the strategy engine returns no name for is treated as unknown and nothing is
            // opened.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            // PageName stores the Name of the page element GetSplitPage returns, or an empty
            // string when it returns null.
            var content = tab.GetSplitPage(systemType, itemType);
            var info = new StrategyInfo()
            {
                Name = name,
                PageName = content != null ? ((FrameworkElement)content).Name : string.Empty,
                Guid = guid,
                SystemType = systemType,
                ItemType = itemType
            };
            this.AddTabItem(name, info, content);
            this.GetFocusDragTab().HiddenTabs();
            return true;
        }

        /// <summary>
        /// Opens the execution overview under the fixed id "ExecutingOverview", which serves as
        /// both Guid and PageName; AddTabItem always puts it at index 0. Returns false when it
        /// already exists and was only brought forward.
        /// </summary>
        private bool OpenExecuteOverviewTab()
        {
            var tab = this.GetFocusDragTab();

            if (this.IsControlExisted("ExecutingOverview"))
            {
                this.GetFocusDragTab().HiddenTabs();
                return false;
            }

            var content = tab.GetSplitPage(TreeViewSystemType.ExecutingOverview, TreeViewItemType.None);
            var info = new StrategyInfo()
            {
                Name = Properties.Resources.ExecutingOverView,
                PageName = "ExecutingOverview",
                Guid = "ExecutingOverview",
                SystemType = TreeViewSystemType.ExecutingOverview,
                ItemType = TreeViewItemType.None
            };
            this.AddTabItem(Properties.Resources.ExecutingOverView, info, content);
            this.GetFocusDragTab().HiddenTabs();
            tab.SelectedIndex = 0; //一定要有，不然拿新字順序不會改變
            return true;
        }

        /// <summary>
        /// Looks up the id across all registered windows and, when found, surfaces it instead of
        /// letting the caller open it again. In the main window it moves an open tab to the first
        /// position, or restores an entry from the history list as a new tab; in a torn-off window
        /// it makes that window topmost. Returns true when the id was found and surfaced. It
        /// returns false when the id is unknown, or when the main window has neither a tab nor a
        /// StrategyInfo for it.
        /// </summary>
        private bool IsControlExisted(string itemId)
        {
            var contentResult = DragWindowManager.Instance.AllWindows.GetStrategys(itemId);
            if (contentResult != null)
            {
                if (contentResult.Item1.IsMainWindow)
                {
                    var tab = GetFocusDragTab();
                    var firstItem = tab.Items.OfType<CloseEnabledTabItem>().Where(r => r.StrategyInfo.Guid == itemId);
                    //是否有開啟過
                    if (firstItem.Any())
                    {
                        tab.InsertItemToFirst(firstItem.First());
                        DragWindowManager.Instance.SetWindowActivate(contentResult.Item1 as Window);
                    }
                    else if (contentResult.Item2 != null)
                    {
                        // The history entry is removed before re-adding so the id is not listed
                        // both as a tab and in the history list.
                        tab.RemoveHistoryListItem(itemId);
                        this.AddTabItem(contentResult.Item2.Name, contentResult.Item2, tab.GetSplitPage(contentResult.Item2.SystemType, contentResult.Item2.ItemType));
                        DragWindowManager.Instance.SetWindowActivate(contentResult.Item1 as Window);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    DragWindowManager.Instance.SetWindowTopmost(contentResult.Item1 as Window);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// SelectionChanged bubbles up from nested selectors such as list boxes inside pages;
        /// requiring both Source and OriginalSource to be a DragSupportTabControl ignores those.
        /// </summary>
        private void TabControlSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.Source is DragSupportTabControl && e.OriginalSource is DragSupportTabControl)
            {
                var tab = sender as DragSupportTabControl;
                if (tab == null) { return; }

                // A click inside a tab's content must not switch tabs: the removed item's index is
                // stored and reselected. That reselection raises this event again, and the branch
                // below then sees the stored index, resets it to -1 and returns, which completes
                // the revert in two passes.
                if (this.IsTabContentClick() && !tab.IsSwapTabItems && e.RemovedItems.Count > 0 && this.TabContentClickIndex == -1)
                {
                    this.TabContentClickIndex = tab.Items.IndexOf(e.RemovedItems[0]);
                    tab.SelectedIndex = this.TabContentClickIndex;
                    return;
                }

                if (this.TabContentClickIndex != -1)
                {
                    this.TabContentClickIndex = -1;
                    return;
                }

                var selectedItem = tab.SelectedItem as CloseEnabledTabItem;
                if (selectedItem == null) { return; }

                // After a header double-click the page content is rebuilt for the selected item
                // and bound, and the save of the outgoing page is skipped.
                if (e.AddedItems.Count > 0 && tab.IsHeaderDoubleClick)
                {
                    tab.IsHeaderDoubleClick = false;
                    tab.ClearTabItemContent(selectedItem.StrategyInfo.SystemType, selectedItem.StrategyInfo.ItemType);
                    if (selectedItem.Content == null)
                    {
                        selectedItem.Content = tab.GetSplitPage(selectedItem.StrategyInfo.SystemType, selectedItem.StrategyInfo.ItemType);
                    }
                    SplitPageCreator.Instance.SetSplitPage(selectedItem.Content, selectedItem.StrategyInfo);
                    return;
                }

                // On a plain switch, the outgoing page's state is saved through SaveSplitPage. A
                // swap set by AddTabItem skips that save and clears the flag, so it applies to one
                // selection change only.
                if (!tab.IsSwapTabItems) //不是Swap切換Tab比照，表示是做View的頁面切換更新
                {
                    //移除Remove頁面更新
                    if (e.RemovedItems.Count > 0)
                    {
                        var removedItem = e.RemovedItems[0] as CloseEnabledTabItem;
                        SplitPageCreator.Instance.SaveSplitPage(removedItem.Content, removedItem.StrategyInfo);
                    }
                }
                else //是Swap切換Tab
                {
                    tab.IsSwapTabItems = false;
                }

                //加入Add新頁面畫面更新
                if (selectedItem.StrategyInfo == null) { return; }
                // The incoming item's content is created on demand; the overview id always gets
                // the ExecutingOverview page regardless of its stored types.
                tab.ClearTabItemContent(selectedItem.StrategyInfo.SystemType, selectedItem.StrategyInfo.ItemType);
                if (selectedItem.Content == null)
                {
                    if (selectedItem.StrategyInfo.Guid == "ExecutingOverview")
                    {
                        selectedItem.Content = tab.GetSplitPage(TreeViewSystemType.ExecutingOverview, TreeViewItemType.None);
                    }
                    else
                    {
                        selectedItem.Content = tab.GetSplitPage(selectedItem.StrategyInfo.SystemType, selectedItem.StrategyInfo.ItemType);
                    }
                }
                SplitPageCreator.Instance.SetSplitPage(selectedItem.Content, selectedItem.StrategyInfo);

            }
        }

        /// <summary>
        /// True when any item in the focused tab reports a click inside its content;
        /// TabControlSelectionChanged uses it to undo selection changes caused by such clicks.
        /// </summary>
        public bool IsTabContentClick()
        {
            var tabItems = this.GetFocusDragTab().Items.OfType<CloseEnabledTabItem>();
            if (tabItems.Any())
            {
                var result = tabItems.FirstOrDefault(r => r.IsContentClick);
                return result != null;
            }
            return false;
        }

        #endregion Event Processing

        #region Additional UI Logic

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        #region ITabWindow Members

        /// <summary>
        /// Returns -1 for the main window in ITabWindow.
        /// </summary>
        public int TabIndex
        {
            get { return -1; }
        }

        public System.Windows.Controls.ItemCollection TabItems
        {
            get
            {
                return GetFocusDragTab().Items;
            }
        }

        /// <summary>
        /// Placement rules: the overview always goes to index 0; with tabIndex -1 and existing
        /// items the new tab goes to index 1 and, outside restoring, is selected with
        /// IsSwapTabItems set; a positive tabIndex also inserts at 1 without selecting; otherwise
        /// (empty tab control or tabIndex 0 or another negative value) it is appended.
        /// </summary>
        public void AddTabItem(string tabHeader, StrategyInfo info, object content, int tabIndex = -1)
        {
            var dragTab = this.GetFocusDragTab();
            var item = new CloseEnabledTabItem();
            item.Header = tabHeader;
            item.Content = content;
            item.StrategyInfo = info;
            item.TabHeaderDoubleClick += this.Item_TabHeaderDoubleClick;

            if (item.StrategyInfo.Guid == "ExecutingOverview")
            {
                dragTab.Items.Insert(0, item);
            }
            else if (tabIndex == -1 && dragTab.Items.Count > 0)
            {
                dragTab.Items.Insert(1, item);
                if (!_isLoadOldPage) {
                    dragTab.IsSwapTabItems = true;
                    dragTab.SelectedIndex = 1;
                }
            }
            else if (tabIndex > 0 && dragTab.Items.Count > 0)
            {
                dragTab.Items.Insert(1, item);
            }
            else
            {
                dragTab.Items.Add(item);
            }

            // When the new item is the only one and pages are not being restored, its page is
            // bound directly here.
            if (item.StrategyInfo != null && dragTab.Items.Count == 1 && !_isLoadOldPage)
            {
                SplitPageCreator.Instance.SetSplitPage(item.Content, item.StrategyInfo);
            }
        }

        /// <summary>
        /// Appends a tab at the end without changing the selection; a headerWidth of -1 keeps the
        /// default header text width.
        /// </summary>
        public void SetHistoryTab(string tabHeader, StrategyInfo info, object content, double headerWidth = -1)
        {
            var item = new CloseEnabledTabItem();
            var dragTab = this.GetFocusDragTab();
            item.Header = tabHeader;
            item.Content = content;
            item.StrategyInfo = info;
            item.TabHeaderDoubleClick += this.Item_TabHeaderDoubleClick;
            if (headerWidth != -1)
            { item.SetHeaderTextWidth = headerWidth; }
            dragTab.Items.Add(item);

            if (item.StrategyInfo != null && dragTab.Items.Count == 1 && !_isLoadOldPage)
            {
                SplitPageCreator.Instance.SetSplitPage(item.Content, item.StrategyInfo);
            }
        }

        /// <summary>
        /// Drop target for a tab dragged from another window: it goes into the tab control under
        /// the mouse, or nothing happens when there is none. The content is rebuilt from the info's
        /// types unless info is null, and the tab is inserted at 1 (or 0 when empty) and selected.
        /// </summary>
        public void AddTabItem(string tabHeader, StrategyInfo info, object content, System.Windows.Point mousePosition)
        {
            DragSupportTabControl mouseTab = this.GetMouseMoveTabControl(mousePosition);
            if (mouseTab == null) { return; }

            var item = new CloseEnabledTabItem();
            item.Header = tabHeader;
            item.Content = info == null ? content : mouseTab.GetSplitPage(info.SystemType, info.ItemType);
            item.StrategyInfo = info;
            var index = mouseTab.Items.Count == 0 ? 0 : 1;
            mouseTab.Items.Insert(index, item);
            item.TabHeaderDoubleClick += this.Item_TabHeaderDoubleClick;
            mouseTab.SelectedIndex = index;

            if (item.StrategyInfo != null && mouseTab.Items.Count == 1)
            {
                SplitPageCreator.Instance.SetSplitPage(item.Content, item.StrategyInfo);
            }
        }

        /// <summary>
        /// Static path to open a tab through the last constructed main window; it does nothing if
        /// no window has set _addTabItem.
        /// </summary>
        public static void AddTabItem(string guid, TreeViewSystemType systemType, TreeViewItemType itemType)
        {
            TreeItemDoubleClickEventArgs args = new TreeItemDoubleClickEventArgs();
            args.ItemId = guid;
            args.SystemType = systemType;
            args.ItemType = itemType;
            _addTabItem?.Invoke(null, args);
        }

        public void RemoveTabItem(TabItem tabItem)
        {
            var dragTab = this.GetFocusDragTab();
            if (dragTab.Items.Contains(tabItem))
            {
                (tabItem as CloseEnabledTabItem).TabHeaderDoubleClick -= this.Item_TabHeaderDoubleClick;
                dragTab.Items.Remove(tabItem);
            }
        }

        /// <summary>
        /// Tears a double-clicked tab off into a new window at the mouse's screen position, sized
        /// like this window, then removes it from this tab control. The overview tab cannot be torn
        /// off. IsHeaderDoubleClick is set first so the selection change this causes reloads
        /// content instead of saving it.
        /// </summary>
        private void Item_TabHeaderDoubleClick(object sender, RoutedEventArgs e)
        {
            DragSupportTabControl dragControl = this.GetFocusDragTab();
            var selectedTabItem = e.Source as CloseEnabledTabItem;
            if (selectedTabItem != null)
            {
                //執行總覽頁不能雙擊進行視窗拉開
                if (selectedTabItem.StrategyInfo != null && selectedTabItem.StrategyInfo.Guid == "ExecutingOverview")
                {
                    return;
                }
                dragControl.IsHeaderDoubleClick = true;
                var position = this.PointToScreen(Mouse.GetPosition(selectedTabItem));
                this.CreateTabWindow(position.X, position.Y, this.ActualWidth, this.ActualHeight, selectedTabItem, dragControl.TabIndex);
                dragControl.RemoveTabItem(selectedTabItem);
                dragControl.HiddenTabs();
            }
        }

        /// <summary>
        /// Shows a topmost overlay over the tab control under the mouse while a tab is dragged over
        /// this window. The IsMainWindow guard never exits here because it is always true. The tab
        /// control's screen origin is converted with GetOriginalPixelSize before placing the
        /// overlay.
        /// </summary>
        public void OnDragEnter(System.Windows.Point mousePosition)
        {
            if (!this.IsMainWindow) { return; }
            if (_overlayWindow == null)
            {
                _overlayWindow = new DropOverlayWindow();
            }
            DragSupportTabControl mouseTab = this.GetMouseMoveTabControl(mousePosition);
            if (mouseTab == null) { return; }

            this.Focus();
            var convertPosition = mouseTab.PointToScreen(new Point(0, 0));
            var originalPixelSize = this.GetOriginalPixelSize(new System.Windows.Vector(convertPosition.X, convertPosition.Y));
            _overlayWindow.Left = originalPixelSize.X;
            _overlayWindow.Top = originalPixelSize.Y;
            _overlayWindow.Width = mouseTab.ActualWidth;
            _overlayWindow.Height = mouseTab.ActualHeight;
            _overlayWindow.Topmost = true;
            _overlayWindow.Show();
        }

        public void OnDrageLeave()
        {
            if (_overlayWindow != null)
            {
                _overlayWindow.Close();
                _overlayWindow = null;
            }
        }

        /// <summary>
        /// Hit test for drags: false while minimised or while the edit mask is visible. When
        /// maximised, the window origin is taken from the monitor working area; the test is strict,
        /// so points on the edge do not count.
        /// </summary>
        public bool IsDragMouseOver(System.Windows.Point mousePosition)
        {
            if (this.WindowState == WindowState.Minimized || this.uxTabContentMask.Visibility == Visibility.Visible) { return false; }
            double left, top;
            if (this.WindowState == WindowState.Maximized)
            {
                var point = GetMonitorPosition(this);
                left = point.X;
                top = point.Y;
            }
            else
            {
                left = this.Left;
                top = this.Top;
            }
            return mousePosition.X > left && mousePosition.X < left + this.ActualWidth &&
                mousePosition.Y > top && mousePosition.Y < top + this.ActualHeight;
        }

        public void OnMouseLeaveTabControl(Point mousePosition)
        {
            if (this.GetMouseMoveTabControl(mousePosition) == null)
            {
                this.OnDrageLeave();
            }
        }

        public bool IsDragMouseOverTabZone(System.Windows.Point mousePosition)
        {
            if (_overlayWindow == null) { return false; }
            return _overlayWindow.IsMouseOverTabTarget(mousePosition);
        }

        /// <summary>
        /// PointToScreen gives device pixels; the composition target's TransformFromDevice turns
        /// them into device-independent units.
        /// </summary>
        private Point GetWindowPosition(System.Windows.Media.Visual window)
        {
            var point = this.PointToScreen(new Point(0, 0));
            var m = PresentationSource.FromVisual(window).CompositionTarget.TransformFromDevice;
            return m.Transform(point);
        }

        /// <summary>
        /// Picks the first screen whose working-area origin is within one window width and height
        /// up and left of the window's top-left corner, and returns that origin; with no match it
        /// returns (0,0).
        /// </summary>
        private System.Drawing.Point GetMonitorPosition(System.Windows.Media.Visual window)
        {
            var position = this.GetWindowPosition(window);
            var results = System.Windows.Forms.Screen.AllScreens
                .Where(r => position.X >= r.WorkingArea.X && position.X < r.WorkingArea.X + this.ActualWidth &&
                position.Y >= r.WorkingArea.Y && position.Y < r.WorkingArea.Y + this.ActualHeight);
            if (results != null && results.Any())
            {
                return results.First().WorkingArea.Location;
            }
            return System.Drawing.Point.Empty;
        }

        /// <summary>
        /// Creates RestrictSplitCount hidden tab controls numbered from 0, all flagged as created
        /// by the main window.
        /// </summary>
        private List<DragSupportTabControl> SetDragTabControl()
        {
            var ctrls = new List<DragSupportTabControl>();
            for (int i = 0; i < this.RestrictSplitCount; ++i)
            {
                ctrls.Add(new DragSupportTabControl(this.IsMainWindow)
                {
                    TabIndex = i,
                    IsMainWindowCreated = true,
                    Visibility = Visibility.Hidden,
                    BorderThickness = new Thickness(4),
                    Margin = new Thickness(-1, 0, 0, 0)
                });
            }
            return ctrls;
        }

        public DragSupportTabControl GetFocusDragTab()
        {
            // Returns the child of the first splitter container flagged as focused.
            return _xqSplitter.Containers.Find(r => r.IsControlFocus).Child as DragSupportTabControl;
        }

        /// <summary>
        /// Returns the first tab control attached to the visual tree whose on-screen rectangle
        /// contains the point, edges included, or null.
        /// </summary>
        private DragSupportTabControl GetMouseMoveTabControl(System.Windows.Point mousePosition)
        {
            foreach (var tab in _tabControls)
            {
                if (tab.Parent != null)
                {
                    var convertPosition = tab.PointToScreen(new Point(0, 0));
                    var originalPixelSize = this.GetOriginalPixelSize(new System.Windows.Vector(convertPosition.X, convertPosition.Y));
                    if (mousePosition.X >= originalPixelSize.X && mousePosition.X <= originalPixelSize.X + tab.ActualWidth &&
                        mousePosition.Y >= originalPixelSize.Y && mousePosition.Y <= originalPixelSize.Y + tab.ActualHeight)
                    {
                        return tab;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the page registered as "GetUserSplitPage" for its first XSBottomTabControl; it
        /// returns null when there is no focused tab, no such page, or no child list.
        /// </summary>
        public XSBottomTabControl GetXSBottomTabControl()
        {
            var dragTab = this.GetFocusDragTab();
            if (dragTab == null) { return null; }
            var page = dragTab.SplitPages.Find(r => r.PageName.Equals("GetUserSplitPage"))?.Page;
            if (page == null) { return null; }
            var list = page.GetVisualChildCollection<XSBottomTabControl>();
            if (list == null) return null;
            return list.First();

        }

        public void ChangeBackgroundColor(System.Windows.Media.Color color)
        {
            this.uxStrategyScript.uxGrid.Background = new SolidColorBrush(color);
        }

        #endregion ITabWindow Members

        /// <summary>
        /// 開啟時讀取上次設定值
        /// </summary>
        private void LoadPages()
        {
            if (this.Visibility != Visibility.Visible)
            {
                this.IsVisibleChanged += BrideMexMainWindow_IsVisibleChanged;
                return;
            }

            var tabSettings = LoadTabSettings();
            if (tabSettings != null && tabSettings.Any())
            {
                // Settings are sorted by TabIndex and reversed, so the highest index is opened
                // first. The first page opened is appended, later ones are inserted at position 1,
                // and the overview goes to position 0.
                tabSettings = tabSettings.OrderBy(r => r.TabIndex).ToList();
                tabSettings.Reverse();
            }

            var tab = this.GetFocusDragTab();
            _isLoadOldPage = true;
            foreach (var item in tabSettings)
            {
                if (item.SystemType == TreeViewSystemType.ExecutingOverview)
                {
                    this.OpenExecuteOverviewTab();
                    continue;
                }
                this.OpenTabItem(item.SetInfo, item.SystemType, item.ItemType, tab);
            }
            _isLoadOldPage = false;
            // While restoring, AddTabItem skips binding pages, so the first item's page is bound
            // here once, and selection is then moved to index 0.
            if (tab.Items.Count > 0)
            {
                CloseEnabledTabItem item = null;
                item = tab.Items[0] as CloseEnabledTabItem;
                SplitPageCreator.Instance.SetSplitPage(item.Content, item.StrategyInfo);
            }
            tab.HiddenTabs();
            if (tab.Items.Count > 0)
            {
                tab.SelectedIndex = 0;
            }
            if (_trialButton != null)
            {
                ShowTrialButton();
            }
            // Ends by surfacing the overview, which opens it if the saved settings did not contain
            // it.
            BringOverviewToFront();
        }

        private void BrideMexMainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                // The handler detaches itself before loading, so a later visibility change does
                // not reload the pages.
                this.IsVisibleChanged -= BrideMexMainWindow_IsVisibleChanged;
                this.LoadPages();
            }
        }

        private void SavePages()
        {
            var tabSettings = this.GetTabItemSettings();
            this.SaveTabSettings(tabSettings.ToList());
        }

        /// <summary>
        /// Serialises the tab layout. The splitter direction is mapped crosswise (Horizontal to
        /// Vertical, Vertical to Horizontal, anything else to None). Visible tabs record their own
        /// index; history-list entries follow, numbered on from the count so far, for example 3
        /// visible tabs (0 to 2) then 2 history entries as 3 and 4.
        /// </summary>
        public IEnumerable<TabSettingItem> GetTabItemSettings()
        {
            var settings = new List<TabSettingItem>();
            var split = TabSettingEnum.None;
            if (this._xqSplitter.SplitterDirection == XQSplitterDirection.Horizontal)
            {
                split = TabSettingEnum.Vertical;
            }
            else if (this._xqSplitter.SplitterDirection == XQSplitterDirection.Vertical)
            {
                split = TabSettingEnum.Horizontal;
            }
            var tabs = _tabControls.ToList();
            foreach (var tab in tabs)
            {
                int splitIndex = tabs.IndexOf(tab);
                foreach (CloseEnabledTabItem item in tab.Items)
                {
                    var setting = new TabSettingItem() { SplitOrientation = split, SplitIndex = splitIndex, TabIndex = tab.Items.IndexOf(item), SystemType = item.StrategyInfo.SystemType, ItemType = item.StrategyInfo.ItemType, SetInfo = item.StrategyInfo.Guid };
                    settings.Add(setting);
                }
                //加入將歷史視窗裡面的index存到Setting裡
                var lastIndex = settings.Count;
                foreach (var item in tab.HiddenListBox.Items)
                {
                    var info = item as StrategyInfo;
                    var setting = new TabSettingItem() { SplitOrientation = split, SplitIndex = splitIndex, TabIndex = lastIndex, SystemType = info.SystemType, ItemType = info.ItemType, SetInfo = info.Guid };
                    settings.Add(setting);
                    lastIndex += 1;
                }
            }
            return settings;
        }

        /// <summary>
        /// Reads the stored tab settings from the user data path, and fetches the app info manager
        /// if it is not set yet.
        /// </summary>
        public List<TabSettingItem> LoadTabSettings()
        {
            if (this._xqAppMgr == null)
            {
                this._xqAppMgr = BrideMexMgr.Instance.XQAppInfoManager;
            }

            StrategyDataStorage<TabSettingItem> tabSetting = new StrategyDataStorage<TabSettingItem>(BrideMexMgr.Instance.UserConfig.UserDataPath);
            return tabSetting.Load().ToList();
        }

        /// <summary>
        /// Replaces the stored settings: everything is deleted first, then the given items are
        /// saved; the return value is the result of SaveRange.
        /// </summary>
        public bool SaveTabSettings(List<TabSettingItem> tabItems)
        {
            StrategyDataStorage<TabSettingItem> tabSetting = new StrategyDataStorage<TabSettingItem>(BrideMexMgr.Instance.UserConfig.UserDataPath);
            tabSetting.DeleteAll();
            return tabSetting.SaveRange(tabItems);
        }

        /// <summary>
        /// Asks before closing while strategies are executing, unless the user chose "no reminder"
        /// today. The stored yyyyMMdd date suppresses the prompt until the calendar date moves past
        /// it; an unparsable value leaves the prompt on. Cancel returns false; confirming with the
        /// box ticked stores today's date.
        /// </summary>
        public bool CheckExecutingNotify()
        {
            bool needNotify = true;
            var oldDate = ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.CloseTradeNotifyDate); //不再提醒，紀錄當天日期
            if (oldDate != string.Empty)
            {
                try
                {
                    DateTime temp = DateTime.ParseExact(oldDate, "yyyyMMdd", null);
                    needNotify = DateTime.Now.Date > temp.Date;
                }
                catch (Exception)
                { }
            }

            if (needNotify)
            {
                XSMessageBoxResult result = XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, Properties.Resources.AutoTradeStillExecuting, Properties.Resources.PressStopAT, Properties.Resources.NoRemindToday, true, this, XSMessageBoxButtonType.ConfirmCancel, true);
                if (result.ButtonState == XSMessageBoxButtonType.Cancel)
                { return false; }
                if (result.IsChecked == true)
                {
                    ViewSettingManager.ViewSetting.SetParameterValue(ConfigEnum.CloseTradeNotifyDate, DateTime.Today.ToString("yyyyMMdd"));
                    ViewSettingManager.ViewSetting.Save();
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false with no dialog when the edit mask is hidden. Otherwise "繼續修改" returns true
        /// so the caller keeps the window, and any other result sets discardChange, closes the mask
        /// and returns false.
        /// </summary>
        public bool CheckEditingNotify(out bool discardChange)
        {
            discardChange = false;
            if (this.uxTabContentMask.Visibility == Visibility.Hidden)
            {
                return false;
            }

            XSMessageBox messageBox = XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert
                , string.Empty, "此編輯交易設定仍未完成", string.Empty, false, this
                , XSMessageBoxButtonType.ConfirmCancel, false).MessageBox;
            messageBox.uxConfirmButton.Content = "繼續修改";
            messageBox.uxCancelButton.Content = "放棄變更";
            WindowUtility.ShowDialogOnlyBlockParent(messageBox);
            if (messageBox.ButtonState == XSMessageBoxButtonType.Confirm)
            {
                return true;
            }
            else
            {
                discardChange = true;
                CloseTabMask();
                return false;
            }
        }

        #endregion Additional UI Logic

        /// <summary>
        /// Unless CloseFinal was called, the close is cancelled and the window is only collapsed
        /// once the checks pass. An open edit mask, a discarded edit, or a cancelled executing
        /// prompt each return early, leaving the window visible.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_finalized)
            {
                e.Cancel = true;
            }

            if (CheckEditingNotify(out bool discardChange))
            {
                return;
            }
            if (discardChange)
            {
                return;
            }

            if (JalriLia.JalriLia.Instance.GetExecutingList(false).Count > 0
                && !this.CheckExecutingNotify())
            {
                return;
            }

            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hooks the template's trial button and scales the title bar by DPI band. Example: a
        /// device scale of 1.5 becomes 1.25, so the title bar is scaled by 1.25/1.5 and row 0
        /// becomes 32 × 1.25 / 1.5 ≈ 26.7 units, which is 40 device pixels. Below 1.25 the title
        /// bar keeps its physical size (factor 1/scale); from 2.25 up, 0.5 is subtracted.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _trialButton = (Button)GetTemplateChild("TrialButton");
            if (_trialButton != null)
            {
                _trialButton.Click += TrialButtonClick;
                ShowTrialButton();
            }
            var titleBar = (DockPanel)GetTemplateChild("TitleDockPanel");
            var grid = (Grid)GetTemplateChild("WindowGrid");
            if (titleBar != null && grid != null)
            {
                var matrix = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                var dx = matrix.M11;
                var dy = matrix.M22;
                if (dy < 1.25) { dx = dy = 1.0; }
                else if (1.25 <= dy && dy < 2.25) { dx -= 0.25; dy -= 0.25; }
                else if (2.25 <= dy) { dx -= 0.5; dy -= 0.5; }
                var scaleTransform = new ScaleTransform(dx / matrix.M11, dy / matrix.M22);
                if (scaleTransform.CanFreeze) scaleTransform.Freeze();
                grid.RowDefinitions[0].Height = new GridLength(32 * dy / matrix.M22, GridUnitType.Pixel);
                titleBar.LayoutTransform = scaleTransform;
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Detaching first makes this run once.
            this.Loaded -= OnLoad;
            Title = "自動交易中心 - " + JalriLia.JalriLia.Instance.XQAppWrapper.GetApInfo("APPNAME");

            // A window at least as wide as the primary screen is shrunk to two thirds of it, but
            // never below MinWidth; for example a screen width of 1920 gives 1280.
            if (this.Width >= System.Windows.SystemParameters.PrimaryScreenWidth)
            {
                var adjustWidth = System.Windows.SystemParameters.PrimaryScreenWidth * 2 / 3;
                this.Width = adjustWidth < this.MinWidth ? this.MinWidth : adjustWidth;
            }
            var source = e.Source as Visual;
            _dpiScale = VisualTreeHelper.GetDpi(source).DpiScaleX;
            ConfigureMainWindowChrome();
        }

        /// <summary>
        /// Opens the trial dialog owned by this window's handle; it does nothing before _xqAppMgr
        /// has been obtained.
        /// </summary>
        private void TrialButtonClick(object sender, RoutedEventArgs e)
        {
            if (this._xqAppMgr == null)
            {
                return;
            }
            var hwnd = new WindowInteropHelper(this).Handle;
            _xqAppMgr.ShowTrialDialog(hwnd);
        }

        /// <summary>
        /// Clicks that reach the window itself clear keyboard focus, so focused inputs lose it.
        /// </summary>
        void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Input.Keyboard.ClearFocus();
        }

        /// <summary>
        /// Preview is used so activation in DragWindowManager happens even when a child control
        /// handles the click.
        /// </summary>
        private void BrideMexMainWindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragWindowManager.Instance.SetWindowActivate(this);
        }

        #region ITabWindow Members

        /// <summary>
        /// The mask shows an element over the tabs; while it is visible IsDragMouseOver rejects
        /// drops and Window_Closing prompts about unfinished edits. Closing it raises TabMaskClosed
        /// with null arguments.
        /// </summary>
        public void CloseTabMask()
        {
            this.uxTabContentMask.Visibility = Visibility.Hidden;
            this.TabMaskClosed?.Invoke(this, null);
        }

        public void ShowTabMask(UIElement element)
        {
            this.uxBorder.Child = element;
            this.uxTabContentMask.Visibility = Visibility.Visible;
        }

        public event EventHandler<object> TabMaskClosed;
        public event EventHandler XqLogout;
        public event EventHandler XqLogin;
        #endregion ITabWindow Members

        private void UxContentDecorator_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing before subscribing keeps exactly one XSRatioChange handler even if
            // this runs again.
            this.uxContentDecorator.Loaded -= UxContentDecorator_Loaded;
            ViewSettingManager.ViewSetting.XSRatioChange -= OnXSRatioChange;
            ViewSettingManager.ViewSetting.XSRatioChange += OnXSRatioChange;

            this.UpdateXSPanelRatio();
        }

        private void OnXSRatioChange(object sender, XSRatioChangeEventArgs args)
        {
            this.UpdateXSPanelRatio();
        }

        /// <summary>
        /// Reads the panel ratio setting, using "1" when it is empty, and applies the matching
        /// scale only when the text matches a RatioLevel member name; otherwise the content scale
        /// is left unchanged.
        /// </summary>
        void UpdateXSPanelRatio()
        {
            string ratioLevel = ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.XQPanelRatio);

            ratioLevel = string.IsNullOrEmpty(ratioLevel) ? "1" : ratioLevel;
            if (!Enum.IsDefined(typeof(RatioLevel), ratioLevel))
                return;

            RatioLevel level = (RatioLevel)Enum.Parse(typeof(RatioLevel), ratioLevel);
            double scaling = XSFontInfoManager.Manager.GetPanelRatio(level).LevelValue;
            this.SetContentScaling(scaling);
        }

        public bool IsLogin()
        {
            return _isLogin;
        }

        /// <summary>
        /// 登入方法
        /// </summary>
        public void Login()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.XqLogin?.Invoke(this, null);
                this.InitData();
                _isLogin = true;
            }));
        }

        /// <summary>
        /// -1 means no content-click revert is pending in TabControlSelectionChanged.
        /// </summary>
        private int TabContentClickIndex = -1;
        /// <summary>
        /// The only path that lets Window_Closing keep the close instead of hiding the window.
        /// </summary>
        public void CloseFinal()
        {
            _finalized = true;
            this.Close();
        }

        private void InitData()
        {
            if (_bInit) return;

            this._xqAppMgr = BrideMex.BrideMexMgr.Instance.XQAppInfoManager;
            this._xqSymbolUtil = BrideMex.BrideMexMgr.Instance.XQSymbolUtil;
            // Settings and child views log in before LoadPages, which reads per-user tab settings
            // from the user data path.
            ViewSettingManager.ViewSetting.Login();
            this.uxTopToolBar.Login();
            this.uxTreeView.Login();
            this.LoadPages();
            this._bInit = true;
        }

        public void Logout()
        {
            ViewSettingManager.ViewSetting.Logout();
            // Pages are saved synchronously before the queued clear removes the tabs, so the saved
            // layout reflects the logged-in state.
            this.SavePages();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.uxTreeView.Logout();
                this.uxTopToolBar.Logout();
                _tabControls.ForEach(r => r.Items.Clear());
            }));
            this._bInit = false;
            _isLogin = false;
            // Works on a copy of AllWindows, from last to first, and logs out each TabWindow; the
            // main window itself is skipped.
            var windows = DragWindowManager.Instance.AllWindows.ToList();
            for (int i = windows.Count - 1; i >= 0; --i)
            {
                var window = windows[i];
                if (!window.IsMainWindow)
                {
                    var mask = window as TabWindow;
                    if (mask != null)
                        mask.Logout();
                }
            }
            this.XqLogout?.Invoke(this, null);
        }

        /// <summary>
        /// Opens the strategy wizard for the given script under the "UserRoot" tree item; a
        /// cancelled wizard returns false. On success the strategy is added to the tree and the
        /// first bottom tab of Instance is selected. The int type is cast directly to ScriptType.
        /// </summary>
        public bool OpenWizzardWithScript(string groupid, string scriptID, int type)
        {
            XSTradeStrategy strategy;
            var script = BrideMexMgr.Instance.XQScriptMgr.GetXQScript(groupid, scriptID, (ScriptType)type);
            var root = TreeViewManager.GetTreeItemSourceById("UserRoot");
            if (!WizardUtility.OpenWizard(out strategy, root.ItemId, script, this))
            {
                return false;
            }
            TreeViewManager.CreateStrategy(root, strategy);
            Instance.GetXSBottomTabControl().SelectedIndex = 0;
            return true;
        }

        public void SetContentScaling(double ratio)
        {
            this.uxContentDecorator.Scale(ratio);
        }

        /// <summary>
        /// Reads the executing assembly's own .config file and does nothing if it is absent. A
        /// RenderMode of "1" switches this window to software rendering; MaxRecord, FetchRecord and
        /// TrimRecord set record view counts, and int.Parse throws on a non-integer value.
        /// </summary>
        protected void OnSourceInitialized(object sender, EventArgs e)
        {
            string configFile = System.Reflection.Assembly.GetExecutingAssembly().Location + ".config";
            if (!File.Exists(configFile))
            {
                return;
            }

            System.Configuration.ExeConfigurationFileMap fileMap = new System.Configuration.ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = configFile;

            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(
                fileMap, System.Configuration.ConfigurationUserLevel.None);

            if (config.AppSettings.Settings["RenderMode"] != null)
            {
                string mode = config.AppSettings.Settings["RenderMode"].Value;
                HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
                if (source != null && mode == "1")
                {
                    this.UIRenderMode = RenderMode.SoftwareOnly;
                    source.CompositionTarget.RenderMode = this.UIRenderMode;
                }
            }

            if (config.AppSettings.Settings["MaxRecord"] != null)
            {
                GlobalObject.Instance.RecordViewMaxCnt = int.Parse(config.AppSettings.Settings["MaxRecord"].Value);
            }

            if (config.AppSettings.Settings["FetchRecord"] != null)
            {
                GlobalObject.Instance.RecordViewFetchCnt = int.Parse(config.AppSettings.Settings["FetchRecord"].Value);
            }

            if (config.AppSettings.Settings["TrimRecord"] != null)
            {
                GlobalObject.Instance.RecordViewTrimCnt = int.Parse(config.AppSettings.Settings["TrimRecord"].Value);
            }
        }

        /// <summary>
        /// Only the Trial authorisation shows the button; the same Visibility is copied to
        /// GlobalObject so other views can follow it. Nothing changes when the app wrapper or
        /// button is missing.
        /// </summary>
        private void ShowTrialButton()
        {
            var appMgr = JalriLia.JalriLia.Instance.XQAppWrapper;
            if (appMgr == null || _trialButton == null) return;
            var auth = appMgr.GetAutoTradeAuth();
            switch (auth)
            {
                case AutoTradeAuth.Normal:
                    GlobalObject.Instance.ShowTrialButton = _trialButton.Visibility = Visibility.Collapsed;
                    break;

                case AutoTradeAuth.Trial:
                    GlobalObject.Instance.ShowTrialButton = _trialButton.Visibility = Visibility.Visible;
                    break;

                default:
                    GlobalObject.Instance.ShowTrialButton = _trialButton.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        public double GetDPIScale()
        {
            return _dpiScale;
        }

        /// <summary>
        /// Swaps the maximise button's icon between the ResizeFrame and MaximizeFrame resources to
        /// match the new window state.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            var maxButton = (Button)GetTemplateChild("MaxButton");
            if (maxButton != null)
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    maxButton.Content = FindResource("ResizeFrame");
                }
                else
                {
                    maxButton.Content = FindResource("MaximizeFrame");
                }
                maxButton.Padding = new Thickness(8, 8, 8, 8);
            }
            base.OnStateChanged(e);
        }
    }
}
