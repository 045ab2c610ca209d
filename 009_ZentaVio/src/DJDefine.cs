using System;

namespace ZentaVio
{
    /// <summary>
    /// Constant and enum holders of the framework. Results follow the framework's rule: a positive
    /// value is success, 0 is "not yet / off", a negative value is a failure.
    /// </summary>
    public static class DJDefine
    {
        public const int DJ_OK = 1;
        public const int OK = 1;
        public const int ON = 1;
        public const int OFF = 0;
        public const int HOME = 0;
        public const int Const_one = 1;
        public const int Const_zero = 0;
        public const int STATUS_ONE = 1;
    }

    public static class DJLogLevel
    {
        public const int PRIORITY_LEVEL10 = 10;
    }

    public static class DJDebugLev
    {
        public const int DJCOMMON_TRACE = 10;
    }

    public static class DJLogType
    {
        public const int ERROR = 10;
    }

    public enum DJLogFlag
    {
        TotalLog = 10,
    }

    public static class DJError
    {
        public const int SUCCESS = 1;
        public const int FAILED = 0;
    }

    public static class DJErrDefine
    {
        public const int E_SUCCESS = 1;
        public const int E_FAILURE = -1;
    }

    public enum DJErrorCode
    {
        Failed = -1,
        Continue = 0,
        Success = 1,
    }

    public enum ErrorCode
    {
        EC_COMMERROR = -1,
        EC_SUCCESS = 1,
    }

    public enum INIT_STATUS
    {
        IS_INIT_NONE = 0,
        IS_INIT_SUCCESS = 1,
    }

    public static class DJValues
    {
        public const int INITIALIZE = 1;
    }

    /// <summary>
    /// Task status values besides 0 (not initialized) and 1 (initialized).
    /// </summary>
    public enum DJStatus
    {
        Limit = -1,
        Running = 1,
    }

    public enum DJEventCategory
    {
        SVS_OFF = -2,
    }

    public static class DJThreadDefine
    {
        public const int THREAD_STATUS_START = 1;
    }

    /// <summary>
    /// DJDateInfo.GetDateInfo / GetTimeInfo format types.
    /// </summary>
    public static class DJDateFormatKind
    {
        public const int dateString = 0;
        public const int timeString = 0;
    }

    public enum TimeFormatType
    {
        ClientTime = 0,
    }

    public static class EnumDateType
    {
        public const int DateTime = 10;
    }

    public enum EnumTradeType
    {
        All = 0,
        Future = 1,
        Option = 2,
    }

    /// <summary>
    /// Kinds of a Taiwan futures exchange contract (DJTFEFutureSymbol / DJTFEOptionsSymbol).
    /// </summary>
    public enum TFU
    {
        ChinaSpot = 0,
        ChinaSingle = 1,
        ChinaCombination = 2,
    }

    public enum ToolConfig
    {
        DefPrecision = 2,
    }

    /// <summary>
    /// DJSymbolSource.DataKind as DJSymbolToolService.CreateSourceData reads it: 1 an XML document
    /// (GetSourceDataNode), 2 a text file of lines (GetSourceDataString) such as a daily CSV.
    /// </summary>
    public static class DJDataKind
    {
        public const int XML = 1;
        public const int DAILY = 2;
    }

    public static class DJEventType
    {
        public const int NORMAL = 0;
        public const int BINARY = 1;
    }

    public enum DJEventSearchType
    {
        PLAIN = DJConstant.EVENT_TYPE_LOG,
    }

    public static class DJEventName
    {
        public const string MESSAGE = "MESSAGE";
        public const string TIME = "TIME";
        public const string CHANGERUNNING = "CHANGERUNNING";
    }

    public static class DJSocketEventHeadID
    {
        public const string SENDCOMPLETED = "SENDCOMPLETED";
    }

    /// <summary>
    /// Field sizes of the socket event frame (FenroDex.ProcessorSocketEventSend): network-order
    /// Int32 values.
    /// </summary>
    public static class DJSocketEventHeadSize
    {
        public const int TotalSize = 4;
        public const int Kind = 4;
        public const int Mode = 4;
        public const int Type = 4;
        public const int KeySize = 4;
        public const int ValueSize = 4;
    }

    public static class MELVINIXAsyncChannelContainerEventName
    {
        public const string ADDCHANNEL = "ADDCHANNEL";
        public const string CLOSECHANNEL = "CLOSECHANNEL";
        public const string CLOSECHANNELBYKEY = "CLOSECHANNELBYKEY";
        public const string CLOSEALLCHANNEL = "CLOSEALLCHANNEL";
        public const string ADDWATCHLIST = "ADDWATCHLIST";
        public const string ADDWATCHLISTS = "ADDWATCHLISTS";
        public const string REMOVEWATCHLIST = "REMOVEWATCHLIST";
        public const string REMOVEWATCHLISTALL = "REMOVEWATCHLISTALL";
        public const string SETKEY = "SETKEY";
        public const string SENDMESSAGE = "SENDMESSAGE";
        public const string RECEIVEMESSAGE = "RECEIVEMESSAGE";
        public const string DUPLICATEPEER = "DUPLICATEPEER";
        public const string ALIVE = "ALIVE";
        public const string GENERATEMONITOR = "GENERATEMONITOR";
        public const string GETOBJECTINFO = "GETOBJECTINFO";
    }

    public static class MELVINIXAsyncWorkerEventName
    {
        public const string ADDCHANNEL = "ADDCHANNEL";
        public const string CLOSECHANNEL = "CLOSECHANNEL";
    }

    /// <summary>
    /// Carries the callback of DJEventProcessor.GetObjectInofSafe through the processor's queue.
    /// </summary>
    public class DJDJEventProcessorCallbackState
    {
        public DJEventProcessorCallback Callback;
        public object Token;
    }
}
