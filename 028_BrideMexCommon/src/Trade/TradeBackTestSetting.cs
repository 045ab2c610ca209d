using System.Collections.Generic;
using BrideMex.Common.Enums;

namespace BrideMex.Common.Trade
{
    public class TradeBackTestSetting
    {
        public bool AdjustHolding { get; set; }

        public bool ReturnZero { get; set; }

        public TradeCostValueType TradeCostType { get; set; }

        /// <summary>
        /// Read according to TradeCostType, as either a percentage or a flat value. The default
        /// type is Percentage.
        /// </summary>
        public double TradeCostValue { get; set; }

        public BackTestPositionType Type { get; set; }

        public int Value { get; set; }

        /// <summary>
        /// Starts empty, not null.
        /// </summary>
        public List<BackTestAccountPosition> AccountPositions { get; set; } = new List<BackTestAccountPosition>();
    }
}
