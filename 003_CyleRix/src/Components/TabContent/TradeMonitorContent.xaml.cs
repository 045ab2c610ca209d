/*
 * Hosts a profit view in the upper content area and a match-order view in the lower one, in a grid
 * whose row 0 is split from the rest by a splitter. The constructor creates both views and hooks
 * their events. On Loaded the views are placed, the saved layout and upper height are read, and
 * that layout is applied without writing it back. Later layout switches, splitter drags and
 * resizes keep the lower area at least 100 px tall and store the layout and height through
 * ViewSettingManager. Search changes in the profit view are forwarded to the match-order view, and
 * SetStrategy hands a strategy to both views and logs how long each took.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;


namespace CyleRix.Components.TabContent
{
    /// <summary>
    /// TradeMonitorContent.xaml 的互動邏輯
    /// </summary>
    public partial class TradeMonitorContent : UserControl, CyleRix.Interface.IStrategyContent
    {
        /// <summary>
        /// Current layout mode; it is stored as an integer string and decides how row 0 and the
        /// lower area are shown.
        /// </summary>
        private BrideMex.Common.Enums.SymbolProfitLayout _layout;
        /// <summary>
        /// Upper row height last chosen: used as pixels in the Both layout and as a star weight in
        /// the List layout.
        /// </summary>
        private double _height;
        public StrategyProfit.View.SymbolProfit _symbolProfit;

        private MatchOrderInfo.Views.MatchOrderView _matchOrderView;


        public TradeMonitorContent()
        {
            // Creates the two child views and hooks their events; the Row0 and Splitter elements
            // used by the handlers come from InitializeComponent.
            Initialize();
            // Points XAML bindings at this control's own members.
            this.DataContext = this;
            InitializeComponent();
            this.Loaded += TradeMonitorContent_Loaded;
        }

        private void TradeMonitorContent_Loaded(object sender, RoutedEventArgs e)
        {
            // The child views are attached only once the control has loaded.
            this.UpContentControl.Content = _symbolProfit;
            this.DownContentControl.Content = _matchOrderView;
            // LoadSetting reads ActualHeight, which is normally measured by the time Loaded fires.
            LoadSetting();
            // isLoad is true, so the values just read are applied but not saved again.
            LayoutChange(_layout, true);
        }

        private bool Initialize()
        {
            _matchOrderView = new MatchOrderInfo.Views.MatchOrderView();
            _symbolProfit = new StrategyProfit.View.SymbolProfit();
            _symbolProfit.SearchTextChanged += SymbolProfit_SearchTextChanged;
            _symbolProfit.LayoutChanged += _symbolProfit_LayoutChanged;
            this.SizeChanged += TradeMonitorContent_SizeChanged;
            return true;
        }

        private void TradeMonitorContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The pixel clamp applies only in the Both layout; List and Detail size row 0 by star
            // weight or content.
            if (BrideMex.Common.Enums.SymbolProfitLayout.Both == _layout)
            {
                // 450 is the fallback while the control has no measured height yet.
                double totalHeight = this.ActualHeight > 0 ? this.ActualHeight : 450;
                double minBottomHeight = 100;
                double splitterHeight = this.Splitter.Height;

                double currentRow0Height = Row0.Height.Value;

                // Example: with a height of 450, a 5 px splitter and row 0 at 400, the lower area
                // would get 45 px, so row 0 drops to 450 - 100 - 5 = 345.
                if (totalHeight - currentRow0Height - splitterHeight < minBottomHeight)
                {
                    currentRow0Height = totalHeight - minBottomHeight - splitterHeight;
                    // If the control is shorter than 100 px plus the splitter, row 0 collapses to
                    // zero.
                    if (currentRow0Height < 0)
                    {
                        currentRow0Height = 0;
                    }

                    Row0.Height = new GridLength(currentRow0Height, GridUnitType.Pixel);
                    _height = Row0.Height.Value;
                    // Saved only when the resize forced a clamp.
                    SaveSetting();
                }
            }

        }
        #region event delegate
        /// <summary>
        /// 布局切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _symbolProfit_LayoutChanged(object sender, BrideMex.Common.Events.LayoutChangeEventArgs e)
        {
            // Applies the layout picked in the profit view and saves it, because isLoad is false.
            this.LayoutChange(e.layout);
        }

        private void SymbolProfit_SearchTextChanged(object sender, BrideMex.Common.Events.SearchChangeEventArgs e)
        {
            // Passes the profit view's search change to the match-order view unchanged, with the
            // original sender.
            _matchOrderView.SearchTextChenge(sender, e);
        }

        private void Splitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            double totalHeight = this.ActualHeight > 0 ? this.ActualHeight : 450;
            double minBottomHeight = 100;
            double splitterHeight = this.Splitter.Height;

            double currentRow0Height = Row0.Height.Value;

            // Same clamp as in the resize handler, but the height is saved after every drag,
            // clamped or not.
            if (totalHeight - currentRow0Height - splitterHeight < minBottomHeight)
            {
                currentRow0Height = totalHeight - minBottomHeight - splitterHeight;
                if (currentRow0Height < 0)
                {
                    currentRow0Height = 0;
                }
                Row0.Height = new GridLength(currentRow0Height, GridUnitType.Pixel);
            }
            _height = Row0.Height.Value;
            SaveSetting();
        }
        #endregion

        #region interface
        /// <summary>
        /// 切换数据
        /// </summary>
        /// <returns></returns>
        public object GetTemporaryData()
        {
            return "123";
        }

        /// <summary>
        /// 设置策略
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool SetStrategy(CyleRix.Interface.StrategyInfo info)
        {
            var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(info.Guid);
            // as-cast yields null when the stored temporary data is of another type.
            var tempData = info.TemporaryData as CyleRix.StrategyProfit.Interface.SymbolProfitInitializeArgs;
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            // The callback writes the argument it receives back into info.TemporaryData.
            this._symbolProfit.ViewModel.ChangeStrategy(info.Guid, tempData, (oldArg) =>
            {
                info.TemporaryData = oldArg;
            });
            // The stopwatch is restarted between the two calls, so each log line times one view
            // only.
            BrideMex.Utilities.Logger.Logger.LogUI.Info("PERFORMANCE", $"StrategyProfit loading time: {sw.ElapsedMilliseconds} ms");
            sw.Restart();
            this._matchOrderView.SetStrategy(info);
            BrideMex.Utilities.Logger.Logger.LogUI.Info("PERFORMANCE", $"MatchOrderView loading time: {sw.ElapsedMilliseconds} ms");
            sw.Stop();

            return true;
        }
        #endregion


        #region common
        /// <summary>
        /// 保存设定
        /// </summary>
        private void SaveSetting()
        {
            // Convert.ToInt64 rounds the height to the nearest whole number, so 345.6 is stored as
            // "346".
            ViewConfig.ViewSettingManager.ViewSetting.SetParameterValue(BrideMex.Common.Enums.ConfigEnum.SymbolProfitLayout, Convert.ToInt64(_layout).ToString());
            ViewConfig.ViewSettingManager.ViewSetting.SetParameterValue(BrideMex.Common.Enums.ConfigEnum.UpperContentHeight, Convert.ToInt64(_height).ToString());
        }

        /// <summary>
        /// 加载设定
        /// </summary>
        private void LoadSetting()
        {
            string layoutItem = ViewConfig.ViewSettingManager.ViewSetting.GetParameterValue(BrideMex.Common.Enums.ConfigEnum.SymbolProfitLayout);
            string heightItem = ViewConfig.ViewSettingManager.ViewSetting.GetParameterValue(BrideMex.Common.Enums.ConfigEnum.UpperContentHeight);

            // 处理 layout
            if (string.IsNullOrEmpty(layoutItem))
            {
                _layout = BrideMex.Common.Enums.SymbolProfitLayout.Both;
            }
            else
            {
                // Parsed as a long, then narrowed to int and cast to the enum; a number with no
                // matching case falls to the default branch in LayoutChange, which changes
                // nothing.
                _layout = (BrideMex.Common.Enums.SymbolProfitLayout)(int)Convert.ToInt64(layoutItem);
            }

            double totalHeight = this.ActualHeight > 0 ? this.ActualHeight : 450;
            double minBottomHeight = 100;

            double upperHeight;
            if (string.IsNullOrEmpty(heightItem))
            {
                // With no saved height, the upper area starts at half the total, e.g. 225 for 450.
                upperHeight = totalHeight / 2;
            }
            else
            {
                upperHeight = Convert.ToDouble(heightItem);
            }

            // Same 100 px minimum for the lower area as at resize; Row0 itself is set later by
            // LayoutChange.
            if (totalHeight - upperHeight - this.Splitter.Height < minBottomHeight)
            {
                upperHeight = totalHeight - minBottomHeight - this.Splitter.Height;
                if (upperHeight < 0)
                {
                    upperHeight = 0;
                }
            }
            _height = upperHeight;
        }

        /// <summary>
        /// 布局更改
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="isLoad"></param>
        private void LayoutChange(BrideMex.Common.Enums.SymbolProfitLayout layout, bool isLoad = false)
        {
            switch (layout)
            {
                case BrideMex.Common.Enums.SymbolProfitLayout.List:
                    _symbolProfit.uxListView.Visibility = Visibility.Visible;
                    _symbolProfit.uxDashBoard.Visibility = Visibility.Hidden;
                    // List: the upper area takes at least half the height, row 0 becomes a star
                    // row weighted by _height, and the splitter and lower area are hidden.
                    this.UpContentControl.MinHeight = this.ActualHeight / 2;
                    Row0.Height = new GridLength(_height, GridUnitType.Star);
                    this.Splitter.Visibility = Visibility.Hidden;
                    this.DownContentControl.Visibility = Visibility.Hidden;
                    _layout = layout;
                    break;
                case BrideMex.Common.Enums.SymbolProfitLayout.Detail:
                    // Detail: both parts of the profit view are hidden and row 0 shrinks to fit
                    // its content, leaving the lower view visible.
                    _symbolProfit.uxListView.Visibility = Visibility.Hidden;
                    _symbolProfit.uxDashBoard.Visibility = Visibility.Hidden;
                    this.UpContentControl.MinHeight = 0;
                    // NaN clears any fixed height so the content control sizes itself.
                    this.UpContentControl.Height = double.NaN;
                    Row0.Height = GridLength.Auto;
                    this.Splitter.Visibility = Visibility.Hidden;
                    this.DownContentControl.Visibility = Visibility.Visible;
                    _layout = layout;
                    break;
                case BrideMex.Common.Enums.SymbolProfitLayout.Both:
                    _symbolProfit.uxListView.Visibility = Visibility.Visible;
                    _symbolProfit.uxDashBoard.Visibility = Visibility.Visible;
                    // Both: row 0 gets a fixed pixel height, and the upper control's minimum is
                    // pinned to that same height.
                    Row0.Height = new GridLength(_height, GridUnitType.Pixel);
                    this.UpContentControl.MinHeight = _height;
                    this.Splitter.Visibility = Visibility.Visible;
                    this.DownContentControl.Visibility = Visibility.Visible;
                    _layout = layout;
                    break;
                default:
                    break;
            }
            // Any switch outside loading is saved, including a value that hit the default branch.
            if (!isLoad)
            {
                SaveSetting();
            }
        }
        #endregion
    }
}
