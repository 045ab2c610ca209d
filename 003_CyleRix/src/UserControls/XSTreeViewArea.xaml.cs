/*
 * Hosts a single strategy tree inside TreeViewRootPanel and rebuilds it on Login and whenever
 * TreeViewManager raises LayoutReload. Every tree built here is connected to one shared
 * XSTreeEvents instance, so handlers attached through the XSTreeEvents property keep working
 * across rebuilds. Logout simply removes the current tree.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using CyleRix.StrategyTreeView;
using CyleRix.StrategyTreeView.Utility;
using CyleRix.StrategyTreeView.Interface;
using static JalriLia.ClassifyTreeManager;

namespace CyleRix.UserControls
{
    /// <summary>
    /// Interaction logic for XSTreeViewArea.xaml
    /// </summary>
    public partial class XSTreeViewArea : UserControl
    {
        /// <summary>
        /// Created once and never replaced, so XSTreeEvents returns the same object for the
        /// control's whole lifetime.
        /// </summary>
        private XSTreeEvents _xsTreeEvents = null;
        public IXSTreeEvents XSTreeEvents
        {
            get { return _xsTreeEvents; }
        }
        public ObservableCollection<TreeViewTabData> XSTrees { get; set; }

        public XSTreeViewArea()
        {
            _xsTreeEvents = new XSTreeEvents();
            InitializeComponent();
            DataContext = this;

            Loaded += XSTreeViewArea_Loaded;
        }

        private void XSTreeViewArea_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooked after the first Loaded, so a control that loads again does not subscribe to
            // LayoutReload a second time.
            Loaded -= XSTreeViewArea_Loaded;
            TreeViewManager.LayoutReload += TreeViewManager_LayoutReload;
        }

        private void TreeViewManager_LayoutReload(object sender, EventArgs arge)
        {
            // The rebuild is queued on the UI thread. UpdateLayout forces a layout pass before the
            // loading icon is hidden again.
            Dispatcher.InvokeAsync(() =>
            {
                LoadingIcon.Visibility = Visibility.Visible;
                // destory tree view
                TreeViewRootPanel.Child = null;
                // create tree view
                TreeViewRootPanel.Child = CreatTreeView(1);
                UpdateLayout();
                LoadingIcon.Visibility = Visibility.Collapsed;
            });
        }

        private void ReLoadFontSize()
        {
            string val = CyleRix.ViewConfig.ViewSettingManager.ViewSetting.GetParameterValue(BrideMex.Common.Enums.ConfigEnum.FontSize);
            double size = 16;
            if (double.TryParse(val, out size))
            {
                FontSize = size;
            }
        }

        /// <summary>
        /// Index 1 builds a StrategyTreeView and index 2 a TradeAccountTreeView. Any other index
        /// returns null, which leaves the panel empty; this control only passes 1.
        /// </summary>
        private XSTreeViewBase CreatTreeView(int index)
        {
            XSTreeViewBase child = null;
            // tree index
            switch (index)
            {
                case 1:// 策略
                    child = new StrategyTreeView();
                    child.SetEventConnect(_xsTreeEvents);
                    break;
                case 2:// 交易帳號
                    child = new TradeAccountTreeView();
                    child.SetEventConnect(_xsTreeEvents);
                    break;
            }
            return child;
        }

        // 登入
        public void Login()
        {
            // Does nothing until TreeViewManager has been initialized.
            if (!TreeViewManager.IsInitialized)
                return;

            LoadingIcon.Visibility = Visibility.Visible;
            // create strategy tree view
            TreeViewRootPanel.Child = CreatTreeView(1);
            LoadingIcon.Visibility = Visibility.Collapsed;
        }

        // 登出
        public void Logout()
        {
            // destory tree view
            TreeViewRootPanel.Child = null;
        }
    }

    public class TreeViewTabData : DependencyObject
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(TreeViewTabData));

        public string TabName { get; set; }
        public int TreeType { get; set; }
        public XSTreeViewBase TreeElement { get; set; }
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
    }
}
