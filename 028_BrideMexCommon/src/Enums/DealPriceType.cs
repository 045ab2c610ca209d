namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Values are explicit; default(DealPriceType) is AdjustPrice, 0.
    /// </summary>
    public enum DealPriceType
    {
        AdjustPrice = 0,
        CustomPrice = 1
    }
}
