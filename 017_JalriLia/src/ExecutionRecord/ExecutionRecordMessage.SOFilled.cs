/*
 * Builds the notification text for a fully filled SO order from a dynamic record, picking one of
 * two resource format strings by the IsInitPos value.
 */
using System;

namespace JalriLia.ExecutionRecord
{
    // 轉換成交回報後續動作之熱戰通知訊息
    public static partial class ExecutionRecordMessage
    {
        // SO 完全成交訊息
        private static string Format_SOFilled(dynamic data)
        {
            // IsInitPos 2 or 3 selects the reset format, which has no trade-order label; any other
            // value takes the labelled branch.
            if (data.IsInitPos == 2 || data.IsInitPos == 3)
            {
                string buySell = GetBuySellString(data);
                // Quantity is cast to int and made positive, so -5 shows as 5; buySell carries the
                // direction. Price is rounded to three decimals, so 101.23456 becomes 101.235.
                return String.Format(Properties.Resource.ExecutionRecord_Fmt_SOFilledReset,
                                     DateTime.Parse(data.DateTime),
                                     buySell,
                                     Math.Abs((int) data.Qty),
                                     Math.Round(data.Price, 3));
            }
            else
            {
                string label = GetTradeOrderLabel(data);
                string buySell = GetBuySellString(data);
                double price = Math.Round(data.Price, 3);
                // Arguments run label, time, side, quantity, price, one place later than the reset
                // format.
                return String.Format(Properties.Resource.ExecutionRecord_Fmt_SOFilled,
                                     label,
                                     DateTime.Parse(data.DateTime),
                                     buySell,
                                     Math.Abs((int) data.Qty),
                                     price);
            }
        }
    }
}
