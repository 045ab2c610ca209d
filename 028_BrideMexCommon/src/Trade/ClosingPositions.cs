using BrideMex.Common.Enums;

namespace BrideMex.Common.Trade
{
    /// <summary>
    /// 收盘清仓参数
    /// </summary>
    public class ClosingPositions
    {
        public bool Daily { get; set; }

        public ClosingTimeType TimeType { get; set; }

        /// <summary>
        /// Defaults to today's midnight in round-trip "o" form, ending in T00:00:00.0000000 plus
        /// the local offset. It is taken when the object is built.
        /// </summary>
        public string Time { get; set; } = System.DateTime.Today.ToString("o");

        /// <summary>
        /// Both price settings start non-null.
        /// </summary>
        public ClosingPriceSetting BuyPrice { get; set; } = new ClosingPriceSetting();

        public ClosingPriceSetting SellPrice { get; set; } = new ClosingPriceSetting();
    }
}
