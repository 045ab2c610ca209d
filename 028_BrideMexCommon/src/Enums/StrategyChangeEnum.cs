namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Values are sparse (4, 8, 10 to 12 and 16 are unused), and unrelated names share values.
    /// TradeAccount equals ClearSymbolsExecState, and StateChange equals SettingChange.
    /// </summary>
    public enum StrategyChangeEnum
    {
        ClearSymbolsExecState = 0,
        CycleClean = 1,
        ExcuteAmountChange = 2,
        Favor = 3,
        Favorite = Favor,
        InitialPosition = 5,
        Name = 6,
        Push = 7,
        Push1 = Push,
        Push2 = 9,
        PushState = Push,
        PushTarget = Push2,
        Rename = Name,
        ScheduleSetting = 13,
        Script = 14,
        SettingChange = 15,
        StateChange = SettingChange,
        StrategyCatched = 17,
        StrategyName = Name,
        TradeAccount = ClearSymbolsExecState,
        TradeParam = InitialPosition,
        modifyInitPosition = InitialPosition,
        swStrategyAccount = ClearSymbolsExecState
    }
}
