/*
 * Builds a display string for an order record held in a dynamic object. It takes a label from
 * GetTradeOrderLabel, chooses the buy or sell price text, and fills a resource format string with
 * them.
 */
using System;
using System.Windows;
using BrideMex.Common;

namespace JalriLia.ExecutionRecord
{
    public static partial class ExecutionRecordMessage
    {
        #region 私有成员函数

        /// <summary>
        /// 格式化下单记录
        /// </summary>
        private static string Format_SOOrder(dynamic data)
        {
            string sopArg = GetTradeOrderLabel(data);
            string bpArg = Properties.Resource.ExecutionRecord_MarketPrice; // 买入价格参数
            string spArg = Properties.Resource.ExecutionRecord_MarketPrice; // 卖出价格参数
            // Price mode 0 uses the numeric price; any other mode keeps the market-price resource
            // text.
            if (data.BuyPriceMode == 0)
            {
                bpArg = data.BuyPrice.ToString();
            }
            if (data.SellPriceMode == 0)
            {
                spArg = data.SellPrice.ToString();
            }
            String priceString = string.Empty;
            // If Filled equals P1, the price part stays empty. If Filled is below P1 (e.g. 3 vs
            // 5), the buy price is shown; otherwise the sell price is shown.
            if (data.Filled != data.P1)
            {
                if (data.Filled < data.P1)
                {
                    priceString = Properties.Resource.ExecutionRecord_Price + ":" + bpArg + " ";
                }
                else
                {
                    priceString = Properties.Resource.ExecutionRecord_Price + ":" + spArg + " ";
                }
            }
            // Format arguments 0 to 4 are the label, Filled, P1, the price text and Line.
            return string.Format(
                                Properties.Resource.ExecutionRecord_Fmt_SOOrder,
                                sopArg,
                                data.Filled,
                                data.P1,
                                priceString,
                                data.Line
            );
        }

        #endregion // 私有成员函数
    }
}
