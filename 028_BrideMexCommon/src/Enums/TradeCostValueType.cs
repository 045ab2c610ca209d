namespace BrideMex.Common.Enums
{
    public enum TradeCostValueType
    {
        /// <summary>
        /// Tells how TradeBackTestSetting.TradeCostValue is read. An unset field holds Percentage.
        /// </summary>
        Percentage = 0,
        Value = 1
    }
}
