namespace BrideMex.Common.Enums
{
    /// <summary>
    /// None, No and Undefine are the same value, zero, which an unset field holds.
    /// </summary>
    public enum StrategyType
    {
        None = 0,
        No = None,
        Undefine = None,
        User = 1,
        StrategyType_User = User,
        UserStrategy = User,
        System = 2,
        SystemStrategy = System,
        Alert = 3,
        MarketInventory = 4,
        Normal = 5,
        SL = 6,
        Script = 7,
        XSAT = 8
    }
}
