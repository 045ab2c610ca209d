/*
 * Deal record built from a binary-format deal entry. The constructor casts the price to decimal
 * and the section code to Sections, and parses the time text into a DateTime. DealTime serializes
 * under the JSON key "DateTime".
 */
using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace BrideMex.Common.XSTradeProfit
{
    public struct DealDetail
    {
        /// <summary>
        /// 成交数量
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 Qty;
        /// <summary>
        /// 成交价格
        /// </summary>
        [MarshalAs(UnmanagedType.R8)]
        public decimal Price;

        /// <summary>
        /// 成交分部
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public Sections Sec;

        /// <summary>
        /// 成交时间
        /// </summary>
        [JsonProperty("DateTime")]
        public DateTime DealTime;

        #region 構造函數

        //轉換構造函數
        public DealDetail(BianryDataFormat.DealDetailData data)
        {
            this.Qty = data.Qty;
            this.Price = (decimal)data.Price;
            this.Sec = (Sections)data.Sec;
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // read, so one bad time string aborts the whole conversion.
            this.DealTime = DateTime.Parse(data.DealTime);
        }
        #endregion
    }
}
