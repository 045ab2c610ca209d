using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CyleRix.Interface;

namespace CyleRix.Components.TabContent
{
    /// <summary>
    /// The "security setting" tab of a strategy page: shows the strategy's risk limits (read
    /// only; they are edited in the strategy wizard, which a double-click opens).
    /// </summary>
    public class SecuritySettingPage : UserControl, IStrategyContent
    {
        private readonly Grid _grid = new Grid { Margin = new Thickness(12) };

        public SecuritySettingPage()
        {
            // Labels take their natural width and values fill the rest.
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Content = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = _grid };
        }

        /// <summary>
        /// Without a guid, or with no strategy for it, this returns false and the shown rows are
        /// left unchanged.
        /// </summary>
        public bool SetStrategy(StrategyInfo info)
        {
            if (string.IsNullOrEmpty(info?.Guid))
            {
                return false;
            }
            var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(info.Guid);
            if (strategy == null)
            {
                return false;
            }
            var s = strategy.TradeParameter.SecuritySetting;
            // Each pair is a label and its value, shown in this order.
            var rows = new List<Tuple<string, object>>
            {
                Tuple.Create<string, object>("啟用安控設定", s.EnableSecuritySetting ? "是" : "否"),
                Tuple.Create<string, object>("多空方向", s.LongShort),
                Tuple.Create<string, object>("單一商品最大部位", s.MaxPositionPerSymbol),
                Tuple.Create<string, object>("策略最大部位", s.MaxStrategyPosition),
                Tuple.Create<string, object>("最大商品數", s.MaxSymbols),
                Tuple.Create<string, object>("每分鐘最大部位變動", s.MaxPositionChangePerMinute),
                Tuple.Create<string, object>("每日最大交易次數", s.TradeMaximumPerDay),
                Tuple.Create<string, object>("單一商品每日最大進場次數", s.MaxEntryPerSymbolDay),
                Tuple.Create<string, object>("每日最大交易金額", s.MaxDailyTradeAmount),
                Tuple.Create<string, object>("單一商品每日最大交易金額", s.MaxDailyTradeAmountPerSymbol),
            };
            // Old rows are cleared so that a second call replaces the list instead of appending to
            // it.
            _grid.Children.Clear();
            _grid.RowDefinitions.Clear();
            foreach (var row in rows)
            {
                _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var name = new TextBlock { Text = row.Item1, Margin = new Thickness(0, 2, 16, 2) };
                // Convert.ToString turns a null value into an empty string.
                var value = new TextBlock { Text = Convert.ToString(row.Item2), Margin = new Thickness(0, 2, 0, 2) };
                // The new row's index is the row count minus one.
                Grid.SetRow(name, _grid.RowDefinitions.Count - 1);
                Grid.SetRow(value, _grid.RowDefinitions.Count - 1);
                Grid.SetColumn(value, 1);
                _grid.Children.Add(name);
                _grid.Children.Add(value);
            }
            return true;
        }

        public object GetTemporaryData()
        {
            // The page holds nothing to keep because it only displays values.
            return null;
        }
    }
}
