/*
 * Supplies WPF value converters that turn order data into display text for the match-order views.
 * Each converter is also a MarkupExtension, so XAML can use it inline, and ProvideValue hands back
 * one lazily created static instance per converter type. TradeOrderConversions maps a
 * TradeOrderType to a fixed label. BuySellConversions builds a label from several fields of a
 * whole MatchOrderRowData row, using localized resource strings. StockNameConversions passes the
 * bound value's text to the JalriLia singleton for formatting, and every ConvertBack returns null,
 * so the converters only serve one-way display.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using BrideMex.Common.Enums;

namespace CyleRix.MatchOrderInfo.Converter
{
    public class TradeOrderConversions : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance reused by every XAML usage of this converter; it is created on the first
        /// ProvideValue call and then kept for the lifetime of the process.
        /// </summary>
        private static TradeOrderConversions _converter;
        /// <summary>
        /// Returns the shared instance rather than the object XAML constructed, so every binding
        /// uses the same converter; Convert keeps no state, so sharing does not change any output.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new TradeOrderConversions();
            }
            return _converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null binding value shows as an empty cell instead of reaching the unboxing cast
            // below.
            if (value == null)
            {
                return string.Empty;
            }

            // This unboxing cast needs a boxed TradeOrderType or a boxed value of its underlying
            // integer type; any other type throws InvalidCastException here.
            TradeOrderType type = (TradeOrderType) value;
    
            // The labels are fixed literals rather than resource lookups, so they ignore the
            // culture argument.
            switch (type)
            {
                case TradeOrderType.Cash:
                    return "現股";
                case TradeOrderType.CashFSell:
                    return "代資";
                case TradeOrderType.CashSSell:
                    return "代券";
                case TradeOrderType.OwnAccountF:
                    return "自資";
                case TradeOrderType.OwnAccountS:
                    return "自券";
                case TradeOrderType.MarginTrading:
                    return "融資";
                case TradeOrderType.ShortSell:
                    return "融券";
                case TradeOrderType.CashOffset:
                    return "資沖";
                case TradeOrderType.SSellOffset:
                    return "券沖";
                case TradeOrderType.DayTrading:
                    return "當沖";
                case TradeOrderType.AuctionOrder:
                    return "Auction order";
                case TradeOrderType.AuctionLimitOrder:
                    return "Auction Limit order";
                case TradeOrderType.LimitOrder:
                    return "Limit order";
                case TradeOrderType.EnhancedLimitOrder:
                    return "Enhanced Limit order";
                case TradeOrderType.Stop:
                    return "Stop";
                case TradeOrderType.BuyFirst:
                    return "先買後賣";
                case TradeOrderType.SellFirst:
                    return "先賣後買";
                // Any value with no case here, including an integer outside the defined members,
                // shows the literal text Error.
                default:
                    return "Error";
            }       
        }

        /// <summary>
        /// Returns null without converting, because there is no reverse mapping from a label back
        /// to an enum value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class BuySellConversions : MarkupExtension, IValueConverter
    {
        private static BuySellConversions _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new BuySellConversions();
            }
            return _converter;
        }

        /// <summary>
        /// The bound value must be the whole MatchOrderRowData row rather than a single field;
        /// anything else, including null, yields an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var type = value as CyleRix.MatchOrderInfo.Utility.MatchOrderRowData;
            if (type == null)
            {
                return string.Empty;
            }

            // The prefix depends on the deal type: New deals start with the order-type text, while
            // Close and DayTrade deals start with the offset text; both then append the buy/sell
            // text and the condition text. For example, New with Cash, Buy and ROD gives the OT0,
            // BS0 and ROD resource strings joined with no separator.
            switch (type.DealType)
            {
                case TradeDealType.New:
                    return new System.Text.StringBuilder(OrderTypeText(type.OrderType)).Append(BuySellTypeText(type.BuySell)).Append(ConditionText(type.Condition)).ToString();
                case TradeDealType.Close:
                case TradeDealType.DayTrade:
                    return new System.Text.StringBuilder(OffsetText(type.Offset)).Append(BuySellTypeText(type.BuySell)).Append(ConditionText(type.Condition)).ToString();
                default:
                    return string.Empty;
            }                       
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Only Cash, MarginTrading and ShortSell have a prefix; any other order type contributes
        /// an empty string, so the label starts directly with the buy/sell text.
        /// </summary>
        private string OrderTypeText(TradeOrderType ot)
        {
            switch (ot)
            {
                case TradeOrderType.Cash:
                    return CyleRix.Properties.Resources.MatchOrderInfo_OrderType_OT0;
                case TradeOrderType.MarginTrading:
                    return CyleRix.Properties.Resources.MatchOrderInfo_OrderType_OT5;
                case TradeOrderType.ShortSell:
                    return CyleRix.Properties.Resources.MatchOrderInfo_OrderType_OT6;
                default:
                    return string.Empty;
            }          
        }

        private string BuySellTypeText(TradeBuySellType bs)
        {
            switch (bs)
            {
                case TradeBuySellType.Buy:
                    return CyleRix.Properties.Resources.MatchOrderInfo_BuySell_BS0;
                case TradeBuySellType.Sell:
                    return CyleRix.Properties.Resources.MatchOrderInfo_BuySell_BS1;
                default:
                    return string.Empty;
            }          
        }

        /// <summary>
        /// Like the other helpers, this returns string.Empty for unmapped values, so a missing part
        /// drops out of the composed label instead of breaking it.
        /// </summary>
        private string ConditionText(TradeCondition cond)
        {
            switch (cond)
            {
                case TradeCondition.FOK:
                    return CyleRix.Properties.Resources.MatchOrderInfo_Condition_FOK;
                case TradeCondition.IOC:
                    return CyleRix.Properties.Resources.MatchOrderInfo_Condition_IOC;
                case TradeCondition.ROD:
                    return CyleRix.Properties.Resources.MatchOrderInfo_Condition_ROD;
                default:
                    return string.Empty;
            }           
        }

        private string OffsetText(TradeOffset offset)
        {
            switch (offset)
            {
                case TradeOffset.New:
                    return CyleRix.Properties.Resources.MatchOrderInfo_Offset_New;
                case TradeOffset.Close:
                    return CyleRix.Properties.Resources.MatchOrderInfo_Offset_Close;
                case TradeOffset.DayTrade:
                    return CyleRix.Properties.Resources.MatchOrderInfo_Offset_DayTrade;
                case TradeOffset.Auto:
                    return CyleRix.Properties.Resources.MatchOrderInfo_Offset_Auto;
                default:
                    return string.Empty;
            }           
        }
    }

    public class StockNameConversions : MarkupExtension, IValueConverter
    {
        private static StockNameConversions _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new StockNameConversions();
            }
            return _converter;
        }

        /// <summary>
        /// The bound value is formatted through its ToString() text, so a non-string value is
        /// passed on as that text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Depends on the JalriLia singleton being available whenever a binding
            // is evaluated.
            return JalriLia.JalriLia.Instance.XQSymbolGroupUtil.FormatStockNameAT(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
