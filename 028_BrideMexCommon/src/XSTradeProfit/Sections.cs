namespace BrideMex.Common.XSTradeProfit
{
    public enum Sections
    {
        A = 0,
        B = 1,
        C = 2
    }
}
