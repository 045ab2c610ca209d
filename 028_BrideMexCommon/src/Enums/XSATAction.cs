namespace BrideMex.Common.Enums
{
    public enum XSATAction
    {
        AddSymbol = 0,
        AddSymbolWitPositon = 1,
        Drop = 2,
        ExecLogDb = 3,
        InitPosition = 4,
        Log = 5,
        ModifyMarketPosition = 6,
        Replace = 7,
        Reset = 8,
        ResetPosition = 9,
        Stop = 10,
        StopSymbol = 11,
        UpdateMarketPosition = 12,
        XsatBase = 13
    }
}
