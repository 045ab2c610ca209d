using BrideMex.Common.Enums;

namespace BrideMex.Common.Trade
{
    public class ClosingPriceSetting
    {
        public ClosingPriceType Type { get; set; }

        /// <summary>
        /// Read together with Type. Zero until set.
        /// </summary>
        public int Count { get; set; }
    }
}
