/*
 * Builds display text for two execution-record events from dynamic payloads: an ignored order,
 * rendered through a resource format string with its label, fill, P1, price, line and error, and a
 * trade action that passes through its message.
 */
using Newtonsoft.Json.Linq;

using JalriLia.Properties;


namespace JalriLia.ExecutionRecord
{
    /// <summary>
    /// 做为调用者, 
    /// 定义一套调用员成功/失败信息枚举
    /// </summary>
    public static partial class ExecutionRecordMessage
    {
        #region const sring method
        private static string Format_SOOrderIgnored(dynamic data)
        {
            string orderLabel = GetTradeOrderLabel(data);
            string buyPrice = Resource.ExecutionRecord_MarketPrice;
            string sellPrice = Resource.ExecutionRecord_MarketPrice;

            // Mode 0 shows the numeric price; any other mode keeps the market-price resource text.
            if (data.BuyPriceMode == 0)
            {
                buyPrice = data.BuyPrice.ToString();
            }
            if (data.SellPriceMode == 0)
            {
                sellPrice = data.SellPrice.ToString();
            }

            // Equal texts collapse, e.g. 10 and 10 give "10", while 10 and 12 give "10/12".
            string price;
            if (buyPrice == sellPrice)
                price = buyPrice;
            else
                price = buyPrice + "/" + sellPrice;

            return string.Format(Resource.ExecutionRecord_Fmt_SOOrderIgnored
                , orderLabel
                , data.Filled
                , data.P1
                , price
                , data.Line
                , data.ErrMsg
                );
        }

        private static string Format_TradeProcSOrderAction(dynamic data)
        {
            string act = data.Message;
            // Null or empty messages fall back to EmptyMessage.
            if (!string.IsNullOrEmpty(act))
                return act;
            return EmptyMessage;
        }
        #endregion
    }

}
