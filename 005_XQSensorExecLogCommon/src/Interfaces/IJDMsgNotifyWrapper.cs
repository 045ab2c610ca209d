/*
 * A contract for sending a typed message, plus an event with the matching signature.
 */
using XQSensorExecLog.Common.Enums;
using XQSensorExecLog.Common.Events;

namespace XQSensorExecLog.Common.Interfaces
{
	public interface IJDMsgNotifyWrapper
	{
		void DoJDAddMsgDataNotify(JDMsgDataNotify type, string msg);
		event OnJDMsgNotifyEvent JDMsgNotifyEvent;
	}
}
