namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Type of MatchOrderRecord.PriceType. An unset field holds zero.
    /// </summary>
    public enum TradePriceType
    {

    }
}
