namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Set as LayoutChangeEventArgs.layout. An unset field holds zero, which is Both.
    /// </summary>
    public enum SymbolProfitLayout
    {
        Both = 0,
        Detail = 1,
        HorizontalDownUp = 2,
        HorizontalEven = 3,
        HorizontalUpDown = 4,
        List = 5
    }
}
