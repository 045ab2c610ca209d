/*
 * Bindable segment of a stacked bar, with label text and value held as dependency properties.
 * BlockColor is an ordinary property, so setting it after binding raises no change notification.
 */
using System.Windows;
using System.Windows.Media;

namespace BrideMex.Common.XSTradeProfit
{
    public class StackedBarData : DependencyObject
    {
        public static readonly DependencyProperty BlockInfoProperty =
          DependencyProperty.Register("BlockInfo",typeof(string),typeof(StackedBarData));

        public string BlockInfo
        {
            get => (string)GetValue(BlockInfoProperty);
            set => SetValue(BlockInfoProperty, value);
        }

        public static readonly DependencyProperty BlockValueProperty =
         DependencyProperty.Register("BlockValue", typeof(double), typeof(StackedBarData));

        public double BlockValue
        {
            get => (double)GetValue(BlockValueProperty);
            set => SetValue(BlockValueProperty, value);
        }

        //颜色
        public SolidColorBrush BlockColor { get; set; }
    }
}
