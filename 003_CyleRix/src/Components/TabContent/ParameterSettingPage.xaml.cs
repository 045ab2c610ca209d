/*
 * Builds the trade-setting editor shown in a tab: a title bar page with Confirm and Cancel above a
 * tab control that holds the script and safety setting pages. The title page listens to the global
 * JalriLia strategy-change event to keep its title in step with a renamed strategy.
 * ParameterSettingContent creates the wizard pages, lays both parts out in a split grid and routes
 * the button clicks to the wizard and to the main window's tab mask. SetStrategy loads a cloned
 * strategy into the pages, and SetFocusedTab selects a tab by its header text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using JalriLia;
using CyleRix.Components.Interface;
using CyleRix.Components.Splitter;
using CyleRix.Components.CustomerTabControl;
using CyleRix.Interface;
using CyleRix.StrategySettingWizard.Wizard;

namespace CyleRix.Components.TabContent
{
    /// <summary>
    /// ParameterSettingPage.xaml 的互動邏輯
    /// </summary>
    public partial class ParameterSettingPage : UserControl
    {
        public ParameterSettingPage()
        {
            this.InitializeComponent();
            Loaded += ParameterSettingPage_Loaded;
        }

        private void ParameterSettingPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes to a process-wide event when the page loads. The host window's Closing
            // handler is where it unsubscribes.
            JalriLia.JalriLia.Instance.StrategyPropertyChange += OnStrategyPropertyChange;
            var window = Window.GetWindow(this);
            if (window == null)
            {
                return;
            }

            // Nothing is attached if the page is not yet inside a window, so no unsubscription
            // will follow in that case.
            window.Closing += window_Closing;
        }

        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var tabWindow = sender as ITabWindow;

            // Keeps the subscription when the closing window is the main tab window or is not an
            // ITabWindow at all. Only a secondary ITabWindow detaches.
            if (tabWindow == null || tabWindow.IsMainWindow)
            {
                return;
            }

            JalriLia.JalriLia.Instance.StrategyPropertyChange -= OnStrategyPropertyChange;
            this.Loaded -= ParameterSettingPage_Loaded;
        }

        private void OnStrategyPropertyChange(string id, StrategyChangeEnum e)
        {
            // Only name changes matter. The title shows the name of whichever strategy id was
            // reported.
            if (e != StrategyChangeEnum.StrategyName)
            {
                return;
            }

            var uxName = JalriLia.JalriLia.Instance.GetStrategyName(id);
            SetTitle(uxName);
        }

        public void SetTitle(string strategyName)
        {
            uxTitle.Text = "編輯交易設定 - " + strategyName;
        }
    }

    /// <summary>
    /// Holds the splitter layout, the title page, the tab control and the wizard pages built by
    /// Initialize. Layout and TopLayout expose the built parts to the host.
    /// </summary>
    public class ParameterSettingContent : IStrategyContent
    {
        private XQSplitter _splitter;        
        private Grid _layout;

        private IDisposable _settingPagesDisposer;
        private StrategySettingTabWizard _settingPages;
        private ParameterSettingPage _topLayout;
        private XSTabControl _tabControl;

        public ParameterSettingContent()
        {
            this.Initialize();
        }

        private bool Initialize()
        {
            _splitter = new XQSplitter(null);

            // The edit pages start on a fresh XSTradeStrategy. The real strategy arrives later
            // through SetStrategy.
            _settingPagesDisposer = Utility.WizardUtility.GetEditPages(Window.GetWindow(BrideMexMainWindow.Instance), new BrideMex.Common.XSTradeStrategy(), out _settingPages);
            _tabControl = new XSTabControl();
            _tabControl.AddTabItem("腳本設定", _settingPages.BasicSetting);
            _tabControl.AddTabItem("安控設定", _settingPages.TradeSetting);

            _topLayout = new ParameterSettingPage();
            _topLayout.Confirm.Click += new RoutedEventHandler(Confirm_Click);
            _topLayout.Cancel.Click += new RoutedEventHandler(Cancel_Click);

            // Passes both buttons to the wizard pages, which then manage whether they are enabled.
            _settingPages.HandleButtonEnablity(_topLayout.Confirm, _topLayout.Cancel);

            // The first row is a fixed 60 pixels holding the title page. The second takes the
            // remaining space with the tab control.
            _layout = _splitter.CreateSplitGrid(new List<Tuple<double, bool, GridUnitType>>() {
                new Tuple<double, bool, GridUnitType>(60, false, GridUnitType.Pixel),
                new Tuple<double, bool, GridUnitType>(1, true, GridUnitType.Star)
            }, new List<UIElement>() { _topLayout, _tabControl }, XQSplitterDirection.Horizontal);
            
            _layout.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            _layout.Name = "ParameterSettingContent";

            return true;
        }

        public Grid Layout
        {
            get
            {
                return _layout;
            }
        }

        public ParameterSettingPage TopLayout
        {
            get
            {
                return _topLayout;
            }
        }

        public void SetFocusedTab(TradeSettingPage focusedPage)
        {
            var allXSTabItems = _tabControl.Items.OfType<XSTabItem>();
            if (!allXSTabItems.Any())
            {
                return;
            }

            // The headers are matched by exact text, so they must stay identical to the strings
            // passed to AddTabItem in Initialize.
            var basicTab = allXSTabItems.FirstOrDefault(r => r.Header.ToString().Equals("腳本設定"));
            var tradeTab = allXSTabItems.FirstOrDefault(r => r.Header.ToString().Equals("安控設定"));

            // A requested tab that is not found leaves the current selection unchanged.
            if (basicTab != null && focusedPage == TradeSettingPage.Script)
            {
                _tabControl.SelectedItem = basicTab;
            }
            else if (tradeTab != null && focusedPage == TradeSettingPage.Security)
            {
                _tabControl.SelectedItem = tradeTab;
            }
        }
        
        /// <summary>
        /// Confirm_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // If Finish returns false, the tab mask stays open so the user can correct the
            // settings.
            if (!_settingPages.Finish())
            {
                return;
            }

            BrideMexMainWindow.Instance.CloseTabMask();
        }

        /// <summary>
        /// Cancel_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel is unconditional. The wizard is told to cancel and the mask is closed right
            // away.
            _settingPages.Cancel();
            BrideMexMainWindow.Instance.CloseTabMask();
        }

        public object GetTemporaryData()
        {
            return "123";
        }

        public bool SetStrategy(StrategyInfo info)
        {
            // The pages edit a clone fetched by Guid. ChangeStrategy receives it with both flags
            // false, and the method always reports true.
            var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(info.Guid);
            _settingPages.ChangeStrategy(strategy, false, false);
            return true;
        }
    }
}
