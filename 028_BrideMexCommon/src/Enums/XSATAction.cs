namespace BrideMex.Common.Enums
{
    public enum XSATAction
    {
        /// <summary>
        /// Numbering starts at 100, so zero, the value of an unset field, matches no action.
        /// </summary>
        AddSymbol = 100,
        AddSymbolWitPositon = 101,
        Drop = 102,
        ExecLogDb = 103,
        InitPosition = 104,
        Log = 105,
        ModifyMarketPosition = 106,
        Replace = 107,
        Reset = 108,
        ResetPosition = 109,
        Stop = 110,
        StopSymbol = 111,
        UpdateMarketPosition = 112,
        XsatBase = 113
    }
}
