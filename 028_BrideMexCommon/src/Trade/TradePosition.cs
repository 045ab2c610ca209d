namespace BrideMex.Common.Trade
{
    /// <summary>
    /// A position held in one symbol: quantity (negative when short), average price and entry label.
    /// </summary>
    public class TradePosition
    {
        public string Symbol { get; set; } = string.Empty;

        public int Position { get; set; }

        public decimal Price { get; set; }

        public string Entry { get; set; } = string.Empty;

        public bool FromLastExecution { get; set; }
    }
}
