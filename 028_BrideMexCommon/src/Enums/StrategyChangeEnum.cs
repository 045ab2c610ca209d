namespace BrideMex.Common.Enums
{
    public enum StrategyChangeEnum
    {
        ClearSymbolsExecState = 0,
        CycleClean = 1,
        ExcuteAmountChange = 2,
        Favor = 3,
        Favorite = 4,
        InitialPosition = 5,
        Name = 6,
        Push = 7,
        Push1 = 8,
        Push2 = 9,
        PushState = 10,
        PushTarget = 11,
        Rename = 12,
        ScheduleSetting = 13,
        Script = 14,
        SettingChange = 15,
        StateChange = 16,
        StrategyCatched = 17,
        StrategyName = 18,
        TradeAccount = 19,
        TradeParam = 20,
        modifyInitPosition = 21,
        swStrategyAccount = 22
    }
}
