namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Many names share the first five values; for example, Broker, Holdings and FromAccount are
    /// all 2, and ToString of a shared value may return any of them. Values 5 to 16 each have
    /// exactly one name.
    /// </summary>
    public enum InitPositionSource
    {
        None = 0,
        NotLoadPosition = None,
        SourceIsNoPosition = None,
        Default = 1,
        DefaultPosition = Default,
        FromDefault = Default,
        AccountHolding = 2,
        FromAccount = AccountHolding,
        Holdings = AccountHolding,
        BaseOnCurrent = AccountHolding,
        Broker = AccountHolding,
        BrokerPositionSource = AccountHolding,
        LastExec = 3,
        LastExecPosition = LastExec,
        LastExecution = LastExec,
        FromLastExec = LastExec,
        BaseOnLastExec = LastExec,
        Custom = 4,
        CustomPosition = Custom,
        Manual = Custom,
        AsInventory = 5,
        BaseonPre = 6,
        ExecuteInputPosition = 7,
        File = 8,
        FromExchange = 9,
        FromShares = 10,
        FromTrade = 11,
        Now = 12,
        Real = 13,
        RecordSource = 14,
        Script = 15,
        Snapshot = 16
    }
}
