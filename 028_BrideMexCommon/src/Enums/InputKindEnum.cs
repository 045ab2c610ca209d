namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Null is 3, not 0; default(InputKindEnum) is DateRange.
    /// </summary>
    public enum InputKindEnum
    {
        DateRange = 0,
        Dict = 1,
        ExchangeRange = 2,
        Null = 3,
        NumRange = 4,
        SymbolPrice = 5
    }
}
