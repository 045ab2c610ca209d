// Stand-in for the native host's XQAppWrapper assembly: the script service enums and the
// notification type the host passes to BrideMexHelper's callbacks.
using System;

namespace XQAppWrapper
{
    public enum SCRIPT_CATEGORY
    {
        CATEGORY_INDICATOR = 0,
        CATEGORY_SENSOR = 1,
        CATEGORY_FILTER = 2,
        CATEGORY_FUNCTION = 3,
        CATEGORY_TRADE = 4,
    }

    public enum SCRIPT_NODE_TYPE
    {
        NODETYPE_SCRIPT_FOLDER = 0,
        NODETYPE_SCRIPT_FILE = 1,
    }

    public enum COMPILE_STATE
    {
        STATE_NONE = 0,
        STATE_COMPILING = 1,
        STATE_COMPILE_DONE = 2,
    }

    public enum COMPILE_NODE_RESULT
    {
        RESULT_NONE = 0,
        RESULT_SUCCESS = 1,
        RESULT_FAIL = 2,
    }

    public enum SCRIPTNODE_CHANGEEVENT
    {
        NODEEVENT_SCRIPTGROUP_CHANGE = 0,
        NODEEVENT_SCRIPT_CHANGE = 1,
        NODEEVENT_SCRIPTGROUP_FILTER_CHANGE = 2,
    }

    public enum STRATEGY_CHANGE_ACTION
    {
        ADD = 0,
        DELETE = 1,
        UPDATE = 2,
    }

    /// <summary>
    /// The host's script service, the sender of script node events.
    /// </summary>
    public interface IXSScriptSvc
    {
    }

    /// <summary>
    /// The host's message notifications; listeners receive each notification raised.
    /// </summary>
    public class MsgDataNotify
    {
        public enum NotifyType
        {
            NOTIFY_NONE = 0,
            NOTIFY_SYS_MODULE_UI_IDLE = 14,
        }

        public event Action<NotifyType, string> Notify;

        public void Raise(NotifyType type, string message)
        {
            Notify?.Invoke(type, message);
        }
    }
}
