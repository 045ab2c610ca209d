/*
 * A WPF tab item shows one strategy page inside a DragSupportTabControl, with a header icon, a
 * title of limited width, a close button and a right-click menu. OnApplyTemplate wires the
 * template parts to mouse handlers and builds the menu. StrategyInfo must therefore be set before
 * the template is applied. Closing goes through Close, which removes the tab from its parent and
 * rebuilds the page of whichever tab is then selected. ChangeContent and ResumeContent swap the
 * content for a temporary page and back, keep the original in TemporaryPage, pass data through
 * TemporaryData and toggle the parent's colored border.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Utilities.Storage;
using CyleRix.Components.CustomerTabControl;
using CyleRix.Components.ScriptSetting;
using CyleRix.Extensions;
using CyleRix.Interface;
using CyleRix.Modules;
using CyleRix.Properties;
using JalriLia;
using static JalriLia.ClassifyTreeManager;
using ControlExtensions = CyleRix.Extensions.ControlExtensions;

namespace CyleRix.Components.DragTabWindow
{
    /// <summary>
    /// The static constructor points DefaultStyleKey at this type, so its own default style and
    /// template are used rather than the plain TabItem ones.
    /// </summary>
    [Serializable]
    [TemplatePart(Name = "TabItemCloseButtonHoverForegroundBrush", Type = typeof(SolidColorBrush))]
    [TemplatePart(Name = "TabItemCloseButtonHoverBackgroundBrush", Type = typeof(SolidColorBrush))]
    [TemplatePart(Name = "buttonBorder", Type = typeof(Border))]
    [TemplatePart(Name = "tabItemBorder", Type = typeof(Border))]
    [TemplatePart(Name = "buttonPath", Type = typeof(Path))]
    [TemplatePart(Name = "uxHeaderIconPath", Type = typeof(Path))]
    [TemplatePart(Name = "uxTextBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "tabItemCloseButton", Type = typeof(Button))]
    public class CloseEnabledTabItem : TabItem
    {
        #region Parameter

        /// <summary>
        /// Stays null until OnApplyTemplate runs. OnContentChanged and the mouse-leave handler
        /// check it and skip recoloring while it is null.
        /// </summary>
        private Button _closeButton;
        /// <summary>
        /// The close button's inner border is looked up lazily in the button's own template on the
        /// first mouse move or leave, because GetTemplateChild on this tab only reaches this tab's
        /// parts.
        /// </summary>
        private Border _border;
        private Border _tabItemBorder;
        private Path _path;
        private Path _uxHeaderIconPath;
        private TextBlock _textBlock;
        private Grid _headerGrid;
        /// <summary>
        /// Brushes read from the close button's style resources: the unselected foreground, the
        /// hover or selected foreground, and the hover background. They stay null for the
        /// executing-overview tab, which loads none of them.
        /// </summary>
        private SolidColorBrush _pathForground;
        private SolidColorBrush _foregroundBrush;
        private SolidColorBrush _backgroundBrush;
        /// <summary>
        /// Kept as a field so the right-click handler can enable or dim the edit item each time,
        /// according to the current page.
        /// </summary>
        private MenuItem _editPageMenuItem;
        /// <summary>
        /// Selects the orange rather than the blue frame color and the highlighted close button
        /// brush. It also makes closing ask for confirmation on non-overview tabs.
        /// </summary>
        public static DependencyProperty IsStrategyExecutionProperty = DependencyProperty.Register(
            "IsStrategyExecution", typeof(bool), typeof(CloseEnabledTabItem));
        private StrategyInfo _strategyInfo;

        /// <summary>
        /// -1 means no width has been requested. OnApplyTemplate only applies a stored width when
        /// the value differs from -1, so a width set before the template exists still takes effect.
        /// </summary>
        private double _headerTextWidth = -1;
        private readonly Color _darkOrange = (Color)ColorConverter.ConvertFromString("#ed843e");
        private readonly Color _blue = (Color)ColorConverter.ConvertFromString("#1d4ba4");
        /// <summary>
        /// Read once when the tab is constructed. IsOpenContextMenu uses it as the storage location
        /// for the script settings.
        /// </summary>
        private readonly string _dbPath = BrideMexMgr.Instance.UserConfig.UserDataPath;
        public bool IsStrategyExecution
        {
            get { return (bool)GetValue(IsStrategyExecutionProperty); }
            set { SetValue(IsStrategyExecutionProperty, value); }
        }

        #endregion
        #region Event
        /// <summary>
        /// A bubbling event, so an ancestor can handle a double click on any tab header without
        /// subscribing to each tab. It is raised when the header grid reports a ClickCount of 2.
        /// </summary>
        public static readonly RoutedEvent TabHeaderDoubleClickEvent =
            EventManager.RegisterRoutedEvent("TabHeaderDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CloseEnabledTabItem));

        #endregion
        static CloseEnabledTabItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CloseEnabledTabItem), new FrameworkPropertyMetadata(typeof(CloseEnabledTabItem)));
        }

        #region property

        /// <summary>
        /// The setter ignores null, so once a StrategyInfo is assigned it can be replaced but never
        /// cleared. Several handlers dereference it without a check.
        /// </summary>
        public StrategyInfo StrategyInfo
        {
            get { return _strategyInfo; }
            set
            {
                if (value != null)
                {
                    _strategyInfo = value;
                }
            }
        }

        /// <summary>
        /// Returns -1 until the icon, text block and close button exist. Otherwise it adds the icon
        /// width, the capped header text width, the button width and a fixed padding of 30.
        /// Example: 16 + 100 + 20 + 30 = 166.
        /// </summary>
        public double TabItemWidth
        {
            get
            {
                if (_uxHeaderIconPath == null ||
                    _textBlock == null ||
                    _closeButton == null)
                {
                    return -1;
                }

                double tabItemPadding = 30;
                return _uxHeaderIconPath.ActualWidth + this.HeaderWidth + _closeButton.ActualWidth + tabItemPadding;
            }
        }

        /// <summary>
        /// Measures the current title with the text block's font size and family, capped at the
        /// block's MaxWidth. Example: measured 250 with a MaxWidth of 200 gives 200. Before the
        /// template is applied it returns -1.
        /// </summary>
        public double HeaderWidth
        {
            get
            {
                if (_textBlock == null)
                {
                    return -1;
                }
                double width = _textBlock.Text.GetTextWidth(_textBlock.FontSize, _textBlock.FontFamily);
                if (width > _textBlock.MaxWidth)
                {
                    return _textBlock.MaxWidth;
                }
                return width;
            }
        }

        /// <summary>
        /// Negative values are clamped to 0 and stored. If the text block already exists, the width
        /// is applied at once. Example: -5 stores and applies 0. Once any value is set, the -1 "not
        /// requested" state cannot come back.
        /// </summary>
        public double SetHeaderTextWidth
        {
            get { return _headerTextWidth; }
            set
            {
                double width = value < 0 ? 0 : value;
                if (_textBlock != null)
                {
                    _textBlock.Width = width;
                }
                _headerTextWidth = width;
            }
        }

        /// <summary>
        /// Holds the tab's original content while ChangeContent shows another page. ResumeContent
        /// puts it back.
        /// </summary>
        public object TemporaryPage { get; set; }
        public object TemporaryData { get; set; }
        /// <summary>
        /// True only when the content is a UIElement and the mouse is over it. A pointer over the
        /// header therefore gives false.
        /// </summary>
        public bool IsContentClick
        {
            get
            {
                if (Content != null && Content is UIElement && (Content as UIElement).IsMouseOver)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion
        #region method
        /// <summary>
        /// Delegates to the first XSBottomTabControl found among the visual descendants of the
        /// content.
        /// </summary>
        public void OpenEditPage()
        {
            var pages = (Content as UIElement).GetVisualChildCollection<XSBottomTabControl>();
            if (Content is UIElement && pages != null && pages.Any())
            {
                pages.First().OpenEditPage();
            }
        }

        /// <summary>
        /// The source can be any element inside a tab; the method walks up to the owning tab.
        /// Content is cleared before the target is assigned, so the old page is detached before the
        /// new one is attached. The old page is then remembered for ResumeContent, and the parent's
        /// border thickness is set to 0, which hides the colored frame while the temporary page is
        /// shown.
        /// </summary>
        public static void ChangeContent(FrameworkElement source, FrameworkElement target, object temporaryData = null)
        {
            if (source == null || target == null)
            {
                return;
            }

            var closeEnabledTabItem = source.FindParent<CloseEnabledTabItem>() as CloseEnabledTabItem;
            if (closeEnabledTabItem == null)
            {
                return;
            }
            var tempPage = closeEnabledTabItem.Content;
            closeEnabledTabItem.Content = null;
            closeEnabledTabItem.Content = target;
            closeEnabledTabItem.TemporaryPage = tempPage;
            closeEnabledTabItem.TemporaryData = temporaryData;

            var parentControl = closeEnabledTabItem.Parent as DragSupportTabControl;
            if (parentControl != null)
            {
                parentControl.BorderThickness = new Thickness(0);
            }
        }

        /// <summary>
        /// Puts back TemporaryPage without clearing it, so a second call restores the same page
        /// again. TemporaryData is replaced by the argument (null by default), and the restored
        /// page can read it through GetTemporaryData. The parent frame returns at 4 pixels: orange
        /// when executing, blue otherwise.
        /// </summary>
        public static void ResumeContent(FrameworkElement source, object temporaryData = null)
        {
            if (source == null)
            {
                return;
            }

            var closeEnabledTabItem = source.FindParent<CloseEnabledTabItem>() as CloseEnabledTabItem;
            if (closeEnabledTabItem == null)
            {
                return;
            }
            closeEnabledTabItem.Content = null;
            closeEnabledTabItem.Content = closeEnabledTabItem.TemporaryPage;
            closeEnabledTabItem.TemporaryData = temporaryData;
            var parentControl = closeEnabledTabItem.Parent as DragSupportTabControl;
            if (parentControl != null)
            {
                var color = (closeEnabledTabItem.IsStrategyExecution ? closeEnabledTabItem._darkOrange : closeEnabledTabItem._blue);
                parentControl.BorderThickness = new Thickness(4);
                parentControl.BorderBrush = new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Returns the TemporaryData of the nearest enclosing tab, or null when there is no source
        /// or no enclosing tab.
        /// </summary>
        public static object GetTemporaryData(DependencyObject source)
        {
            if (source == null)
            {
                return null;
            }

            var closeEnabledTabItem = source.FindParent<CloseEnabledTabItem>();
            if (closeEnabledTabItem != null)
            {
                return closeEnabledTabItem.TemporaryData;
            }

            return null;
        }

        /// <summary>
        /// Uses the same measurement and MaxWidth cap as HeaderWidth, but for any text. It reads
        /// _textBlock directly, so the template must already be applied.
        /// </summary>
        public double GetTextWidth(string text)
        {
            double width = text.GetTextWidth(_textBlock.FontSize, _textBlock.FontFamily);
            if (width > _textBlock.MaxWidth)
            {
                return _textBlock.MaxWidth;
            }

            return width;
        }

        /// <summary>
        /// Removes this tab from its parent control and lets the parent recompute which tabs are
        /// hidden. The tab that is selected afterwards then gets a fresh page from GetSplitPage for
        /// its system and item type, and SplitPageCreator configures that page with the tab's
        /// StrategyInfo. Finally this tab's own content is released. Without a
        /// DragSupportTabControl parent, only the content is cleared.
        /// </summary>
        public void Close()
        {
            var dragSupportTabControl = Parent as DragSupportTabControl;
            if (dragSupportTabControl != null)
            {
                dragSupportTabControl.RemoveTabItem(this);
                dragSupportTabControl.HiddenTabs();
            }
            
            var selectPage = dragSupportTabControl?.SelectedItem as CloseEnabledTabItem;
            if (selectPage != null && selectPage.StrategyInfo != null)
            {
                selectPage.Content = dragSupportTabControl.GetSplitPage(
                    selectPage.StrategyInfo.SystemType,
                    selectPage.StrategyInfo.ItemType);
                SplitPageCreator.Instance.SetSplitPage(selectPage.Content, selectPage.StrategyInfo);
            }

            Content = null;
        }

        /// <summary>
        /// Reuses the mouse-leave handler with null arguments. This clears the hover background and
        /// picks the foreground from the current selection and execution state.
        /// </summary>
        public void ChangeCloseButtonColor()
        {
            _headerGrid_MouseLeave(null, null);
        }

        /// <summary>
        /// Only a selected tab recolors the focused drag tab control's border: orange when a
        /// strategy is executing, blue otherwise. An unselected tab leaves the border as it is.
        /// </summary>
        public void ChangeMainFormFrame()
        {
            var focusedDragTabControl = BrideMexMainWindow.Instance.GetFocusDragTab();

            if (IsSelected && IsStrategyExecution)
            {
                focusedDragTabControl.BorderBrush = new SolidColorBrush(_darkOrange);
            }
            else if (IsSelected && !IsStrategyExecution)
            {
                focusedDragTabControl.BorderBrush = new SolidColorBrush(_blue);
            }
        }

        /// <summary>
        /// Maps a page name to path markup for the header icon. Only the two names below have
        /// markup; any other name passes an empty string to Geometry.Parse.
        /// </summary>
        private Geometry SetIcon(string name)
        {
            string pathGeometry = string.Empty;
            switch (name)
            {
                case "GetUserSplitPage":
                    pathGeometry = @"F1 M16,16z M0,0z M15.891,6.702C16.548,10.651 14.177,14.476 10.345,15.648 6.514,16.821 2.405,14.979 0.734999999999999,11.34 0.567999999999999,10.976 0.727999999999999,10.546 1.092,10.379 1.204,10.327 1.324,10.307 1.439,10.314L3.543,10.314C3.943,10.314 4.268,10.638 4.268,11.038 4.268,11.405 3.995,11.708 3.641,11.756L3.543,11.763 2.643,11.763C4.243,14.047 7.168,15.104 9.92,14.263 13.056,13.303 14.997,10.172 14.46,6.939 14.394,6.544 14.661,6.171 15.056,6.105 15.452,6.04 15.826,6.307 15.891,6.702z M8.101,2.816C8.467,2.816,8.771,3.088,8.819,3.442L8.826,3.54 8.826,4.13C9.417,4.281 10.053,4.594 10.718,5.069 11.043,5.302 11.118,5.755 10.885,6.08 10.652,6.406 10.199,6.48 9.873,6.248 8.759,5.452 7.97,5.321 7.493,5.603 7.155,5.803 6.961,6.256 7.022,6.587 7.1,7.014 7.541,7.245 8.36,7.387L8.541,7.415C10.877,7.751 11.839,9.579 10.708,11.085 10.254,11.69 9.594,12.058 8.825,12.165L8.825,12.822C8.825,13.222 8.501,13.547 8.1,13.547 7.733,13.547 7.43,13.274 7.381,12.92L7.375,12.822 7.375,12.075C6.711,11.913 6.019,11.587 5.342,11.086 5.02,10.848 4.952,10.394 5.19,10.072 5.42899999999999,9.751 5.88299999999999,9.683 6.20499999999999,9.922 7.68399999999999,11.015 8.99499999999999,10.95 9.547,10.215 9.951,9.677 9.67299999999999,9.092 8.49699999999999,8.877L8.332,8.85C7.75,8.764 7.363,8.674 6.92899999999999,8.472 6.225,8.144 5.73499999999999,7.612 5.595,6.848 5.427,5.933 5.88,4.871 6.755,4.355 6.949,4.23999999999999 7.156,4.15499999999999 7.375,4.09899999999999L7.375,3.54C7.375,3.14,7.699,2.816,8.1,2.816z M15.257,4.642C15.425,5.006 15.267,5.437 14.902,5.604 14.797,5.653 14.686,5.674 14.577,5.671L12.455,5.671C12.055,5.671 11.729,5.346 11.729,4.946 11.729,4.579 12.002,4.276 12.356,4.228L12.455,4.221 13.347,4.221C11.744,1.949 8.825,0.899 6.079,1.739 2.949,2.697 1.009,5.819 1.538,9.047 1.603,9.442 1.335,9.815 0.938999999999999,9.88 0.543999999999999,9.945 0.170999999999999,9.677 0.105999999999999,9.282 -0.541,5.337 1.829,1.523 5.654,0.35 9.479,-0.82 13.581,1.013 15.257,4.641z";
                    break;
                case "ExecutingOverview":
                    pathGeometry = "M14 25c6.075 0 11-4.925 11-11S20.075 3 14 3 3 7.925 3 14s4.925 11 11 11zM12.555 9.168A1 1 0 0 0 11 10v8a1 1 0 0 0 1.555.832l6-4a1 1 0 0 0 0-1.664l-6-4zM16.197 14 13 16.131v-4.263L16.197 14zM5 14a9 9 0 1 0 18 0 9 9 0 0 0-18 0z";
                    break;
            }

            return Geometry.Parse(pathGeometry);
        }
        #endregion
        #region virtual method
        /// <summary>
        /// Runs after each content swap made by ChangeContent, ResumeContent or Close. It gives the
        /// close button the highlighted brush when the tab is selected or executing, and the
        /// unselected brush otherwise.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (_closeButton == null)
            {
                return;
            }
            if (IsSelected || IsStrategyExecution)
            {
                _closeButton.Foreground = _foregroundBrush;
            }
            else
            {
                _closeButton.Foreground = _pathForground;
            }
        }

        /// <summary>
        /// Closes the tab, then detaches the header and border handlers that OnApplyTemplate
        /// attached, so those template parts stop holding this tab through their events.
        /// </summary>
        public void UnSubscribe()
        {
            this.Close();
            if (_headerGrid != null)
            {
                _headerGrid.MouseLeftButtonDown -= HeaderGrid_MouseLeftButtonDown;
                _headerGrid.MouseMove -= HeaderGrid_MouseMove;
                _headerGrid.MouseLeave -= _headerGrid_MouseLeave;
                _headerGrid.PreviewMouseLeftButtonUp -= HeaderGrid_PreviewMouseLeftButtonUp;
            }

            if (_tabItemBorder != null)
            {
                _tabItemBorder.MouseEnter -= TabItemBorder_MouseEnter;
                _tabItemBorder.PreviewMouseRightButtonUp -= TabItemBorder_PreviewMouseRightButtonUp;
            }
        }

        /// <summary>
        /// Needs StrategyInfo already set: its PageName picks the icon, its Guid decides whether
        /// the close button is shown, and the context menu reads its SystemType. The menu is built
        /// last because it attaches to _tabItemBorder.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _headerGrid = GetTemplateChild("gridHeader") as Grid;
            if (_headerGrid != null)
            {
                _headerGrid.MouseLeftButtonDown += HeaderGrid_MouseLeftButtonDown;
            }
            _headerGrid.MouseMove += HeaderGrid_MouseMove;
            _headerGrid.MouseLeave += _headerGrid_MouseLeave;
            _headerGrid.PreviewMouseLeftButtonUp += HeaderGrid_PreviewMouseLeftButtonUp;

            _uxHeaderIconPath = GetTemplateChild("uxHeaderIconPath") as Path;
            _uxHeaderIconPath.Data = SetIcon(StrategyInfo.PageName);
            _textBlock = GetTemplateChild("uxTextBlock") as TextBlock;
            // Applies a width that was recorded by SetHeaderTextWidth before the template existed.
            if (_textBlock != null && _headerTextWidth != -1)
            {
                _textBlock.Width = _headerTextWidth;
            }

            _tabItemBorder = GetTemplateChild("tabItemBorder") as Border;
            _tabItemBorder.MouseEnter += TabItemBorder_MouseEnter;
            _tabItemBorder.PreviewMouseRightButtonUp += TabItemBorder_PreviewMouseRightButtonUp;
            // The executing-overview tab is recognised by its Guid. Its close button is collapsed
            // and no brushes are loaded, so it cannot be closed from its header.
            if (StrategyInfo != null && StrategyInfo.Guid == "ExecutingOverview")
            {
                _closeButton = GetTemplateChild("tabItemCloseButton") as Button;
                _closeButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                _closeButton = GetTemplateChild("tabItemCloseButton") as Button;
                // Each brush is looked up by resource key in the close button's own style.
                _pathForground = _closeButton.Style.Resources["PathButtonUnSelectedForeground"] as SolidColorBrush;
                _foregroundBrush = _closeButton.Style.Resources["TabItemCloseButtonHoverForegroundBrush"] as SolidColorBrush;
                _backgroundBrush = _closeButton.Style.Resources["TabItemCloseButtonHoverBackgroundBrush"] as SolidColorBrush;
            }

            // When the focused drag tab control has flagged that hidden tabs need recomputing, a
            // newly templated tab triggers the recomputation once and clears the flag.
            var focusDragTab = BrideMexMainWindow.Instance.GetFocusDragTab();
            if (focusDragTab != null && focusDragTab.IsNeedHiddenTab)
            {
                focusDragTab.IsNeedHiddenTab = false;
                focusDragTab.HiddenTabs();
            }

            InitialContextMenu();
        }

        /// <summary>
        /// Merges the context menu resource dictionary into this tab's resources so the menu styles
        /// resolve. It then builds a new menu whose items carry Tag strings that MenuItemClick
        /// dispatches on.
        /// </summary>
        private void InitialContextMenu()
        {
            ResourceDictionary dic = new ResourceDictionary();
            dic.Source = new Uri("pack://application:,,,/CyleRix;component/Components/Resources/XSContextMenuResource.xaml");
            if (dic != null)
            {
                Resources.MergedDictionaries.Add(dic);
            }
            _tabItemBorder.ContextMenu = new ContextMenu();

            MenuItem closeSinglePage = new MenuItem
            {
                Header = "關閉",
                Tag = "close"
            };
            closeSinglePage.Click += MenuItemClick;

            MenuItem closeAllPageButThis = new MenuItem
            {
                Header = "關閉其他文件",
                Tag = "closeAllButThis"
            };
            closeAllPageButThis.Click += MenuItemClick;

            MenuItem closeAllPage = new MenuItem
            {
                Header = "關閉全部文件",
                Tag = "closeAll"
            };
            closeAllPage.Click += MenuItemClick;

            Separator separator = new Separator();
            _editPageMenuItem = new MenuItem
            {
                Header = "編輯",
                Tag = "edit"
            };
            _editPageMenuItem.Click += MenuItemClick;

            MenuItem strategyPositioning = new MenuItem
            {
                Header = "快速定位",
                Tag = "strategyPositioning"
            };
            strategyPositioning.Click += MenuItemClick;

            // The executing-overview tab only offers "close others". Every other tab gets close,
            // close others, close all, a separator, edit and quick positioning.
            if (StrategyInfo.SystemType == TreeViewSystemType.ExecutingOverview)
            {
                _tabItemBorder.ContextMenu.Items.Add(closeAllPageButThis);
            }
            else
            {
                _tabItemBorder.ContextMenu.Items.Add(closeSinglePage);
                _tabItemBorder.ContextMenu.Items.Add(closeAllPageButThis);
                _tabItemBorder.ContextMenu.Items.Add(closeAllPage);
                _tabItemBorder.ContextMenu.Items.Add(separator);
                _tabItemBorder.ContextMenu.Items.Add(_editPageMenuItem);
                _tabItemBorder.ContextMenu.Items.Add(strategyPositioning);
            }

            _tabItemBorder.ContextMenu.Loaded += ContextMenu_Loaded;
        }

        /// <summary>
        /// Rescales the menu by the window's DPI factor divided by the device factor taken from the
        /// composition target; 96 DPI is assumed when the tab has no presentation source. Example:
        /// a factor of 1.25 on a 120 DPI monitor (device factor 1.25) gives a scale of 1.
        /// </summary>
        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            Visual visual = e.Source as Visual;
            ContextMenu contextMenu = sender as ContextMenu;
            if (visual != null)
            {
                var dpi = BrideMexMainWindow.Instance.GetDPIScale();
                double actualDpiX = 96;
                double actualDpiY = 96;
                PresentationSource source = PresentationSource.FromVisual(this);
                if (source != null)
                {
                    actualDpiX = 96 * source.CompositionTarget.TransformToDevice.M11;
                    actualDpiY = 96 * source.CompositionTarget.TransformToDevice.M22;
                }
                contextMenu.LayoutTransform = new ScaleTransform(dpi / (actualDpiX / 96), dpi / (actualDpiY / 96));
                contextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Dispatches on the menu item's Tag. "closeAllButThis" passes this tab to CloseAllTab so
        /// it stays open, and "closeAll" passes null.
        /// </summary>
        private void MenuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            var focusDragTab = BrideMexMainWindow.Instance.GetFocusDragTab();
            string tag = menuItem.Tag.ToString();
            switch (tag)
            {
                case "close":
                    // Closing a non-overview tab with an executing strategy first asks for
                    // confirmation; a false answer leaves the tab open.
                    if (StrategyInfo.SystemType != TreeViewSystemType.ExecutingOverview && IsStrategyExecution && !BrideMexMainWindow.Instance.CheckExecutingNotify())
                    {
                        return;
                    }
                    this.Close();
                    break;
                case "closeAllButThis":
                    focusDragTab.CloseAllTab(this);
                    break;
                case "closeAll":
                    focusDragTab.CloseAllTab(null);
                    break;
                case "edit":
                    this.OpenEditPage();
                    break;
                case "strategyPositioning":
                    focusDragTab.TriggerPositioningClicked(StrategyInfo);
                    break;
            }
        }

        /// <summary>
        /// A CLR wrapper so callers can subscribe to the routed double-click event with ordinary +=
        /// syntax.
        /// </summary>
        public event RoutedEventHandler TabHeaderDoubleClick
        {
            add
            {
                AddHandler(TabHeaderDoubleClickEvent, value);
            }
            remove
            {
                RemoveHandler(TabHeaderDoubleClickEvent, value);
            }
        }
        /// <summary>
        /// Loads the script settings from _dbPath and the cloned strategy for this tab's Guid. It
        /// returns false when a cloned strategy exists with a type other than No, and either there
        /// are no settings or the first setting has IsShowEditable. Example: no settings plus a
        /// clone of a non-No type gives false; a first setting without IsShowEditable gives true.
        /// Only the first setting is examined.
        /// </summary>
        private bool IsOpenContextMenu()
        {
            var loadSetting = new StrategyDataStorage<ScriptDBSettingItem>(_dbPath);
            List<ScriptDBSettingItem> dbSetting = loadSetting.Load().ToList();
            var cloneStrategy = JalriLia.JalriLia.Instance.GetClonedStrategy(this._strategyInfo.Guid);
            if (dbSetting.Any() && dbSetting.First().IsShowEditable && cloneStrategy != null && cloneStrategy.Type !=
                StrategyType.No)
            {
                return false;
            }
            else if (!dbSetting.Any() && cloneStrategy != null && cloneStrategy.Type != StrategyType.No)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Selects this tab in the parent first, so the menu acts on the tab whose page is shown.
        /// The edit item is then enabled only when the page's bottom tab control is editable and
        /// not a system strategy; a disabled item is dimmed to half opacity.
        /// </summary>
        private void TabItemBorder_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var parentControl = this.FindParent<DragSupportTabControl>() as DragSupportTabControl;
            if (parentControl != null)
            {
                parentControl.SelectedItem = this;
                var pages = (Content as UIElement).GetVisualChildCollection<XSBottomTabControl>();
                if (Content is UIElement && pages != null && pages.Any())
                {
                    var controlPanel = pages.First();
                    if (!controlPanel.IsEditable() ||
                        controlPanel.IsSystemStrategy())
                    {
                        _editPageMenuItem.IsEnabled = false;
                        _editPageMenuItem.Opacity = 0.5;;
                    }
                    else
                    {
                        _editPageMenuItem.IsEnabled = true;
                        _editPageMenuItem.Opacity = 1;
                    }
                }
            }
        }

        /// <summary>
        /// The tooltip is recomputed on each mouse entry rather than once. The overview tab shows a
        /// fixed resource string; other tabs show the tree path for their Guid.
        /// </summary>
        private void TabItemBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            if (StrategyInfo == null)
            {
                return;
            }
            if (StrategyInfo.SystemType ==
                TreeViewSystemType.ExecutingOverview)
            {
                _tabItemBorder.ToolTip = CyleRix.Properties.Resources.ExecutingOverView;
            }
            else
            {
                 _tabItemBorder.ToolTip = TreeViewManager.GetTreeItemPath(StrategyInfo.Guid);
            }
        }

        /// <summary>
        /// Resolves the close button's border lazily and returns while the template parts are
        /// missing. It clears the hover background and resets the foreground according to selection
        /// and execution state. ChangeCloseButtonColor also calls it.
        /// </summary>
        private void _headerGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_border == null && _closeButton != null)
            {
                _border = _closeButton.Template.FindName("buttonBorder", _closeButton) as Border;
            }
            if (_border == null || _closeButton == null)
            {
                return;
            }
            _border.Background = null;
            if (IsSelected || IsStrategyExecution)
            {
                _closeButton.Foreground = _foregroundBrush;
            }
            else
            {
                _closeButton.Foreground = _pathForground;
            }
        }

        /// <summary>
        /// Closes the tab when the button is released over a visible close button. The hit box
        /// starts one pixel left of and above the button, and its right and bottom edges equal the
        /// button's own. Example: a button at (80, 4) of size 16 covers x from 79 to 96 and y from
        /// 3 to 20.
        /// </summary>
        private void HeaderGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point closeButtonPoint = _closeButton.TranslatePoint(new Point(0, 0), _headerGrid);
            Point mousePoint = Mouse.GetPosition(_headerGrid);
            double closeButtonLeft = closeButtonPoint.X - 1;
            double closeButtonRight = closeButtonLeft + _closeButton.Width + 1;
            double closeButtonTop = closeButtonPoint.Y - 1;
            double closeButtonBottom = closeButtonTop + _closeButton.Height + 1;
            if (_closeButton.Visibility == Visibility.Visible &&
                mousePoint.X >= closeButtonLeft &&
                mousePoint.X <= closeButtonRight &&
                mousePoint.Y >= closeButtonTop &&
                mousePoint.Y <= closeButtonBottom)
            {
                // Confirmation is required for the same case as the "close" menu item: a
                // non-overview tab whose strategy is executing.
                if (StrategyInfo.SystemType !=TreeViewSystemType.ExecutingOverview  && IsStrategyExecution && !BrideMexMainWindow.Instance.CheckExecutingNotify())
                {
                    return;
                }
                this.Close();
            }
        }

        /// <summary>
        /// The button's border and glyph path are looked up from its template on the first mouse
        /// movement over the header.
        /// </summary>
        private void HeaderGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (_border == null)
            {
                _border = _closeButton.Template.FindName("buttonBorder", _closeButton) as Border;
                _path = _closeButton.Template.FindName("buttonPath", _closeButton) as Path;
            }

            Point closeButtonPoint = _closeButton.TranslatePoint(new Point(0, 0), _headerGrid);
            Point mousePoint = Mouse.GetPosition(_headerGrid);
            double closeButtonLeft = closeButtonPoint.X;
            double closeButtonRight = closeButtonLeft + _closeButton.Width;
            double closeButtonTop = closeButtonPoint.Y;
            double closeButtonBottom = closeButtonTop + _closeButton.Height;
        }

        /// <summary>
        /// A ClickCount of 2 raises the bubbling header double-click event, with this tab as the
        /// source.
        /// </summary>
        private void HeaderGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                RaiseEvent(new RoutedEventArgs(TabHeaderDoubleClickEvent, this));
            }
        }
        #endregion

    }
}
