namespace BrideMex.Common.Trade
{
    /// <summary>
    /// Starting holding of one symbol for a backtest. Price is decimal, not double.
    /// </summary>
    public class BackTestAccountPosition
    {
        public string Symbol { get; set; }

        public int Position { get; set; }

        public decimal Price { get; set; }
    }
}
