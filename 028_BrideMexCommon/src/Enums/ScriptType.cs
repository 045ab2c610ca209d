namespace BrideMex.Common.Enums
{
    public enum ScriptType
    {
        None = 0,
        /// <summary>
        /// Five other names share this value, so a switch can use only one of them as a case label.
        /// </summary>
        AutoTrade = 1,
        AutoTradeScript = AutoTrade,
        SCRIPT_TYPE_XQ_STRATEGY = AutoTrade,
        STRATEGY_SCRIPT = AutoTrade,
        Type_TradeScript = AutoTrade,
        Favorites = 2,
        PY_STRATEGY = 3,
        骨感螞蟻K線 = AutoTrade
    }
}
