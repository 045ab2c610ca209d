namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Chooses one of three limits to check: per symbol, per strategy, or symbol count.
    /// </summary>
    public enum SecurityCheckOption
    {
        MaxPositionPerSymbol = 0,
        MaxStrategyPosition = 1,
        MaxSymbols = 2
    }
}
