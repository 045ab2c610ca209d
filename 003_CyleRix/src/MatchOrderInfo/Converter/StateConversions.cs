/*
 * Converts a TradeOrderState into its localized display text and can be used in XAML as a markup
 * extension. ProvideValue caches one static instance, so every binding that uses the extension
 * shares the same converter. Convert maps each listed state to a resource string from the
 * project's Resources. A null value gives an empty string, and any state not listed gives the
 * literal "Error". ConvertBack returns null, so the conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using BrideMex.Common.Enums;
using CyleRix.Properties;

namespace CyleRix.MatchOrderInfo.Converter
{
    /// <summary>
    ///     定义状态的枚举转换.
    /// </summary>
    public class StateConversions : MarkupExtension, System.Windows.Data.IValueConverter
    {
        private static StateConversions _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Created lazily on first use and reused for every later ProvideValue call.
            if (_converter == null)
            {
                _converter = new StateConversions();
            }

            return _converter;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // Null shows as an empty cell instead of reaching the enum cast below.
                return string.Empty;
            }

            // The bound value must unbox to TradeOrderState. A value of another type, such as a
            // string, throws InvalidCastException instead of reaching the default branch.
            switch ((TradeOrderState) value)
            {
                    #region 委托状态 10 - 19

                case TradeOrderState.ORDER_EVT:
                    return Resources.TradeOrderState_OrderEvent;
                case TradeOrderState.ORDERFAIL_EVT:
                    return Resources.TradeOrderState_OrderFailEvent;
                case TradeOrderState.ORDERFAILBYEXCH_EVT:
                    return Resources.TradeOrderState_OrderFailEventByExch;

                    #endregion

                    #region 撤单状态 20 - 29

                case TradeOrderState.CANCEL_EVT:
                    return Resources.TradeOrderState_CancelEvent;
                case TradeOrderState.CANCELFAIL_EVT:
                    return Resources.TradeOrderState_CancelFailEvent;
                case TradeOrderState.CANCELFAIL_ALREADYMATCH_EVT:
                    return Resources.TradeOrderState_CancelFailAlreadyMatched;

                    #endregion

                    #region 改单量状态 30 - 39

                case TradeOrderState.MODIFYVOL_EVT:
                    return Resources.TradeOrderState_ModifyVolEvent;
                case TradeOrderState.MODIFYVOLFAIL_EVT:
                    return Resources.TradeOrderState_ModifyVolFailEvent;

                    #endregion

                    #region 成交状态 40 - 49

                case TradeOrderState.MATCH_DONE:
                    return Resources.TradeOrderState_MatchEvent;
                case TradeOrderState.MATCH_PARTAIL_DONE:
                    return Resources.TradeOrderState_PartialMatch;

                    #endregion

                    #region 改价格状态 60 - 69

                case TradeOrderState.MODIFYPRICE_EVT:
                    return Resources.TradeOrderState_ModifyPriceEvent;
                case TradeOrderState.MODIFYPRICEFAIL_EVT:
                    return Resources.TradeOrderState_ModifyPriceFailEvent;
                case TradeOrderState.MODIFYPRICEFAIL_ALREADYMATCH_EVT:
                    return Resources.TradeOrderState_ModifyPriceFailAlreadyMatched;

                    #endregion

                    #region 回退状态 70 - 79

                case TradeOrderState.ALLCHARGEBACK_EVT:
                    return Resources.TradeOrderState_AllChargeBack;
                case TradeOrderState.PARTAILCHARGEBACK_EVT:
                    return Resources.TradeOrderState_PartialChargeBack;
                case TradeOrderState.ALLCHARGEBACK_EVT2:
                    return Resources.TradeOrderState_AllChargeBack2;
                case TradeOrderState.PARTAILCHARGEBACK_EVT2:
                    return Resources.TradeOrderState_PartialChargeBack2;

                    #endregion

                // Any state without a case, including one added to the enum later, shows the fixed
                // text "Error" rather than a localized string.
                default:
                    return "Error";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Display-only: edited text is never turned back into a state.
            return null;
        }

        #endregion
    }
}
