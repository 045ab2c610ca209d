namespace BrideMex.Common.XSTradeProfit
{
    /// <summary>
    /// Numbering starts at 1, so default(Sections), which is 0, is not one of the named members.
    /// </summary>
    public enum Sections
    {
        A = 1,
        B = 2,
        C = 3
    }
}
