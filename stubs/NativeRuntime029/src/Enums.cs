// Stand-in for enums of the native runtime 029_part compiles against (the host's trade and data-engine
// headers): passed by value, no members are read.

public enum DasAccType { }

namespace DAQEngineMsg
{
    public enum Status { }
}

namespace XSTradeProxyClientDef
{
    public enum NotifyType { }
}
