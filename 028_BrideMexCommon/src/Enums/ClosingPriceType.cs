namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Values are explicit; default(ClosingPriceType) is Lastest, 0.
    /// </summary>
    public enum ClosingPriceType
    {
        Lastest = 0,
        LowerLimit = 1,
        Market = 2,
        RangedMarket = 3,
        UpLimit = 4
    }
}
