/*
 * Builds the text of a blocked-order execution record by filling a resource format string with the
 * order label, Filled, P1, a buy/sell price string, Line and ErrMsg.
 */
using System;
using System.Collections.Concurrent;

namespace JalriLia.ExecutionRecord
{
    public static partial class ExecutionRecordMessage
    {
        private static string Format_SOOrderBlocked(dynamic data)
        {
            //format dvc
            string tradeOrderType = GetTradeOrderLabel(data);

            //format gia
            string fmt_price = Properties.Resource.ExecutionRecord_MarketPrice;
            // Both prices default to the market-price label, and a mode of 0 replaces each with
            // its literal value.
            string short_fmt_price = Properties.Resource.ExecutionRecord_MarketPrice;
            if (data.BuyPriceMode == 0)
                fmt_price = data.BuyPrice.ToString();
            if (data.SellPriceMode == 0)
                short_fmt_price = data.SellPrice.ToString();
            // Matching prices collapse to one, e.g. 100 and 100 give "100", while 100 and market
            // give "100/" plus the label.
            string price = (fmt_price == short_fmt_price) ? fmt_price : $"{fmt_price}/{short_fmt_price}";

            return String.Format(Properties.Resource.ExecutionRecord_Fmt_SOOrderBlocked, tradeOrderType, data.Filled, data.P1, price, data.Line, data.ErrMsg);
        }
    }
}
