/*
 * Builds a daily profit summary for one strategy. Header values are copied by reflection from a
 * StrategyStatement, and the totals are sums over the per-symbol SymbolProfit entries. The usual
 * order is: construct with the statement, call CopyValuefromStrategyStatement, fill
 * SymbolProfitDetail, then call the summation methods. The statement and positions are excluded
 * from JSON.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json;

namespace BrideMex.Common.XSTradeProfit
{
    using BrideMex.Common.BianryDataFormat;
    using BrideMex.Common.Trade;

    /// <summary>
    /// 策略當日收益統計
    /// </summary>
    public class StrategyProfit
    {
        /// <summary>
        /// 策略ID
        /// </summary>
        public string StrategyID { get; set; }

        //必須從StrategyStatement中拷貝數據
        /// <summary>
        /// 手續費類型
        /// </summary>
        public FeeType TradeFeeType { get; set; }

        /// <summary>
        /// 手續費
        /// </summary>
        public decimal Fee { get; set; }
        /// <summary>
        /// 總收益
        /// </summary>
        public decimal TotalProfit  { get; set; }

        /// <summary>
        /// 量化交易收益
        /// </summary>
        public decimal SectionCProfit { get; set; }

        /// <summary>
        /// 股票代碼 ，收益字典
        /// </summary>
        public ConcurrentDictionary<string, SymbolProfit> SymbolProfitDetail { get; set; } = new ConcurrentDictionary<string, SymbolProfit>();


        [JsonIgnore]
        public StrategyStatement StrategyStatementData { get; set; }
        [JsonIgnore]
        public ConcurrentDictionary<string, TradePosition> StrategyPositions { get; set; } = new ConcurrentDictionary<string, TradePosition>();



        public StrategyProfit()
        {
        }

        public StrategyProfit(StrategyStatement s)
        {
            this.StrategyStatementData = s;
        }

        public  void CopyValuefromStrategyStatement()
        {

            // Each public writable property takes the value of the StrategyStatement public field
            // with the same name; properties with no such field keep their values.
            // StrategyStatementData must be set first, because reading an instance field with a
            // null target throws. A field whose type the property cannot accept makes SetValue
            // throw.
            foreach (PropertyInfo p in this.GetType().GetProperties())
            {
                if (p == null) continue;
                if(p.CanWrite == false) continue;
                var leftf = typeof(StrategyStatement).GetField(p.Name);
               
                if (leftf == null) continue;

                var s = leftf.GetValue(this.StrategyStatementData);
                p.SetValue(this, s);
            }
        }


        /// <summary>
        /// 生成總的損益
        /// </summary>
        /// <returns></returns>
        public decimal SummationTotalProfit()
        {
            // An empty dictionary sums to 0. For example, symbols at 120 and -45 give 75. The
            // result is also stored in TotalProfit.
            TotalProfit = SymbolProfitDetail.Select(s => s.Value.TotalProfit).Sum();
            return TotalProfit;
        }

        /// <summary>
        /// 生成量化交易損益
        /// </summary>
        /// <returns></returns>
        public decimal SummationSectionCProfit()
        {
            SectionCProfit = SymbolProfitDetail.Select(s => s.Value.SectionCProfit).Sum();
            return SectionCProfit;
        }
    }
}
