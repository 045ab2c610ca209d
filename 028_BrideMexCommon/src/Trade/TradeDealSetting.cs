namespace BrideMex.Common.Trade
{
    /// <summary>
    /// Default buy and sell prices of orders.
    /// </summary>
    public class TradeDealSetting
    {
        public PriceDealSetting BuyPrice { get; set; } = new PriceDealSetting();

        public PriceDealSetting SellPrice { get; set; } = new PriceDealSetting();
    }
}
