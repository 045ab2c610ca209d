namespace BrideMex.Common.Enums
{
    public enum TradeCondition
    {
        /// <summary>
        /// Zero is ROD, which an unset TradeAccountSetting.Condition holds.
        /// </summary>
        ROD = 0,
        IOC = 1,
        FOK = 2
    }
}
