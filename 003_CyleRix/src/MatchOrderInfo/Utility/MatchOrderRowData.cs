/*
 * Models one row of the order list as WPF dependency properties, so a bound grid updates a cell
 * whenever a setter runs. The class has no constructor logic, so callers create and fill each row.
 * In this document the view model reads OrderNo to match rows, Cancelable to decide which rows may
 * be checked, and IsChecked to work out its header check box and multi-stop flags. Every property
 * is registered with null metadata and so starts at its type's default until set: false, zero,
 * null, DateTime.MinValue or the enum's zero member. Reads and writes must happen on the thread
 * that created the row.
 */
using System;
using System.Windows;
using BrideMex.Common.Enums;

namespace CyleRix.MatchOrderInfo.Utility
{
    public class MatchOrderRowData : DependencyObject
    {
        #region Property
        /// <summary>
        /// IsChecked is written by the view model's select-all and reset methods and read back when
        /// it recomputes the header. A checked row whose Cancelable is false is ignored by that
        /// header logic.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked",
            typeof(bool),
            typeof(MatchOrderRowData),
            null);

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// OrderTime and MatchTime are separate timestamps. An unset one reads as DateTime.MinValue
        /// rather than null, because the property type is a non-nullable DateTime.
        /// </summary>
        public static readonly DependencyProperty OrderTimeProperty = DependencyProperty.Register(
            "OrderTime",
            typeof(DateTime),
            typeof(MatchOrderRowData),
            null);

        public DateTime OrderTime
        {
            get { return (DateTime)GetValue(OrderTimeProperty); }
            set { SetValue(OrderTimeProperty, value); }
        }

        public static readonly DependencyProperty MatchTimeProperty = DependencyProperty.Register(
            "MatchTime",
            typeof(DateTime),
            typeof(MatchOrderRowData),
            null);

        public DateTime MatchTime
        {
            get { return (DateTime)GetValue(MatchTimeProperty); }
            set { SetValue(MatchTimeProperty, value); }
        }

        /// <summary>
        /// Symbol and StockName are plain strings with no validation; either one is null until
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register(
            "Symbol",
            typeof(string),
            typeof(MatchOrderRowData),
            null);

        public string Symbol
        {
            get { return (string)GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }

        public static readonly DependencyProperty StockNameProperty = DependencyProperty.Register(
            "StockName",
            typeof(string),
            typeof(MatchOrderRowData),
            null);

        public string StockName
        {
            get { return (string)GetValue(StockNameProperty); }
            set { SetValue(StockNameProperty, value); }
        }

        /// <summary>
        /// The trade enums below are unset until a caller assigns them, and until then each holds
        /// whichever member has the value zero.
        /// </summary>
        public static readonly DependencyProperty DealTypeProperty = DependencyProperty.Register(
            "DealType",
            typeof(TradeDealType),
            typeof(MatchOrderRowData),
            null);

        public TradeDealType DealType
        {
            get { return (TradeDealType)GetValue(DealTypeProperty); }
            set { SetValue(DealTypeProperty, value); }
        }

        public static readonly DependencyProperty OrderTypeProperty = DependencyProperty.Register(
            "OrderType",
            typeof(TradeOrderType),
            typeof(MatchOrderRowData),
            null);

        public TradeOrderType OrderType
        {
            get { return (TradeOrderType)GetValue(OrderTypeProperty); }
            set { SetValue(OrderTypeProperty, value); }
        }

        public static readonly DependencyProperty PriceTypeProperty = DependencyProperty.Register(
            "PriceType",
            typeof(TradePriceType),
            typeof(MatchOrderRowData),
            null);

        public TradePriceType PriceType
        {
            get { return (TradePriceType)GetValue(PriceTypeProperty); }
            set { SetValue(PriceTypeProperty, value); }
        }

        public static readonly DependencyProperty BuySellProperty = DependencyProperty.Register(
            "BuySell",
            typeof(TradeBuySellType),
            typeof(MatchOrderRowData),
            null);

        public TradeBuySellType BuySell
        {
            get { return (TradeBuySellType)GetValue(BuySellProperty); }
            set { SetValue(BuySellProperty, value); }
        }

        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register(
            "Condition",
            typeof(TradeCondition),
            typeof(MatchOrderRowData),
            null);

        public TradeCondition Condition
        {
            get { return (TradeCondition)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset",
            typeof(TradeOffset),
            typeof(MatchOrderRowData),
            null);

        public TradeOffset Offset
        {
            get { return (TradeOffset)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// OriginalOrder, Matched and UnMatched are stored independently. This class keeps no sum
        /// or bound between them and accepts any int, negative values included.
        /// </summary>
        public static readonly DependencyProperty OriginalOrderProperty = DependencyProperty.Register(
            "OriginalOrder",
            typeof(int),
            typeof(MatchOrderRowData),
            null);

        public int OriginalOrder
        {
            get { return (int)GetValue(OriginalOrderProperty); }
            set { SetValue(OriginalOrderProperty, value); }
        }

        public static readonly DependencyProperty MatchedProperty = DependencyProperty.Register(
            "Matched",
            typeof(int),
            typeof(MatchOrderRowData),
            null);

        public int Matched
        {
            get { return (int)GetValue(MatchedProperty); }
            set { SetValue(MatchedProperty, value); }
        }

        public static readonly DependencyProperty UnMatchedProperty = DependencyProperty.Register(
            "UnMatched",
            typeof(int),
            typeof(MatchOrderRowData),
            null);

        public int UnMatched
        {
            get { return (int)GetValue(UnMatchedProperty); }
            set { SetValue(UnMatchedProperty, value); }
        }

        /// <summary>
        /// State holds the order state enum. Whether a row can be cancelled is kept separately in
        /// Cancelable and is not derived from State here.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            "State",
            typeof(TradeOrderState),
            typeof(MatchOrderRowData),
            null);

        public TradeOrderState State
        {
            get { return (TradeOrderState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Prices are doubles, so decimal prices may carry binary rounding. Format them for display
        /// rather than comparing them for exact equality.
        /// </summary>
        public static readonly DependencyProperty OrderPriceProperty = DependencyProperty.Register(
            "OrderPrice",
            typeof(double),
            typeof(MatchOrderRowData),
            null);

        public double OrderPrice
        {
            get { return (double)GetValue(OrderPriceProperty); }
            set { SetValue(OrderPriceProperty, value); }
        }

        public static readonly DependencyProperty MatchPriceProperty = DependencyProperty.Register(
            "MatchPrice",
            typeof(double),
            typeof(MatchOrderRowData),
            null);

        public double MatchPrice
        {
            get { return (double)GetValue(MatchPriceProperty); }
            set { SetValue(MatchPriceProperty, value); }
        }

        /// <summary>
        /// Account and Broker are stored exactly as given, and no format is enforced.
        /// </summary>
        public static readonly DependencyProperty AccountProperty = DependencyProperty.Register(
            "Account",
            typeof(string),
            typeof(MatchOrderRowData),
            null);

        public string Account
        {
            get { return (string)GetValue(AccountProperty); }
            set { SetValue(AccountProperty, value); }
        }

        public static readonly DependencyProperty BrokerProperty = DependencyProperty.Register(
            "Broker",
            typeof(string),
            typeof(MatchOrderRowData),
            null);

        public string Broker
        {
            get { return (string)GetValue(BrokerProperty); }
            set { SetValue(BrokerProperty, value); }
        }

        /// <summary>
        /// OrderNo is the key the view model uses to match rows against its filtered view and to
        /// look rows up. Rows sharing an OrderNo are all changed together by the check logic, and
        /// the lookup returns the first of them.
        /// </summary>
        public static readonly DependencyProperty OrderNoProperty = DependencyProperty.Register(
            "OrderNo",
            typeof(string),
            typeof(MatchOrderRowData),
            null);

        public string OrderNo
        {
            get { return (string)GetValue(OrderNoProperty); }
            set { SetValue(OrderNoProperty, value); }
        }

        /// <summary>
        /// OrderKey is a separate string from OrderNo; the view model's lookups go by OrderNo, not
        /// OrderKey.
        /// </summary>
        public static readonly DependencyProperty OrderKeyProperty = DependencyProperty.Register(
            "OrderKey",
            typeof(string),
            typeof(MatchOrderRowData),
            null);

        public string OrderKey
        {
            get { return (string)GetValue(OrderKeyProperty); }
            set { SetValue(OrderKeyProperty, value); }
        }

        /// <summary>
        /// Cancelable gates the check box logic: the view model only checks, counts or enables
        /// select-all for rows where it is true.
        /// </summary>
        public static readonly DependencyProperty CancelableProperty = DependencyProperty.Register(
            "Cancelable",
            typeof(bool),
            typeof(MatchOrderRowData),
            null);

        public bool Cancelable
        {
            get { return (bool)GetValue(CancelableProperty); }
            set { SetValue(CancelableProperty, value); }
        }
        #endregion
    }
}
