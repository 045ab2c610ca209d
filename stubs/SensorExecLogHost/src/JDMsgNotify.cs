// Stands in for the host's message notifier behind IJDMsgNotifyWrapper: a message posted with
// DoJDAddMsgDataNotify comes back to the subscribers through JDMsgNotifyEvent.
using XQSensorExecLog.Common.Enums;
using XQSensorExecLog.Common.Events;
using XQSensorExecLog.Common.Interfaces;

namespace SensorExecLogHost
{
    public class JDMsgNotify : IJDMsgNotifyWrapper
    {
        public event OnJDMsgNotifyEvent JDMsgNotifyEvent;

        public void DoJDAddMsgDataNotify(JDMsgDataNotify type, string msg)
        {
            JDMsgNotifyEvent?.Invoke(type, msg);
        }
    }
}
