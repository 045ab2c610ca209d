/*
 * Bindable row of an order report that carries TrustTime, TrustId, StockId, Price and UpdateTime
 * as dependency properties, so a bound grid or list refreshes whenever any field is set.
 */
using System;

using System.Windows;
namespace BrideMex.Common
{
    public class XSTradeOrderReportData : DependencyObject
    {
        /// <summary>
        /// With no default metadata, both time properties read default(DateTime), which is
        /// DateTime.MinValue, until they are assigned. A DateTime keeps the Kind it was assigned
        /// with.
        /// </summary>
        public static readonly DependencyProperty TrustTimeProperty =
           DependencyProperty.Register("TrustTime", typeof(DateTime), typeof(XSTradeOrderReportData));
        public DateTime TrustTime
        {
            get => (DateTime)GetValue(TrustTimeProperty);
            set => SetValue(TrustTimeProperty, value);
        }
        public static readonly DependencyProperty TrustIdProperty =
            DependencyProperty.Register("TrustId", typeof(string), typeof(XSTradeOrderReportData));
        public string TrustId
        {
            get => (string)GetValue(TrustIdProperty);
            set => SetValue(TrustIdProperty, value);           
        }

        public static readonly DependencyProperty StockIdProperty =
            DependencyProperty.Register("StockId", typeof(string), typeof(XSTradeOrderReportData));
        public string StockId
        {
            get => (string)GetValue(StockIdProperty);
            set => SetValue(StockIdProperty, value);
        }
        /// <summary>
        /// Price reads 0.0 until set. Because it is a double, values from decimal sources such as
        /// DealDetail.Price need an explicit cast before they are stored.
        /// </summary>
        public static readonly DependencyProperty PriceProperty =
            DependencyProperty.Register("Price", typeof(double), typeof(XSTradeOrderReportData));
        public double Price
        {
            get => (double)GetValue(PriceProperty);
            set => SetValue(PriceProperty, value);
        }
        public static readonly DependencyProperty UpdateTimeProperty =
            DependencyProperty.Register("UpdateTime", typeof(DateTime), typeof(XSTradeOrderReportData));
        public DateTime UpdateTime
        {
            get => (DateTime)GetValue(UpdateTimeProperty);
            set => SetValue(UpdateTimeProperty, value);
        }
    }
}
