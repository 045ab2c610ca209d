/*
 * A callback carrying a notify type and message text, the same parameters as DoJDAddMsgDataNotify.
 */
using XQSensorExecLog.Common.Enums;

namespace XQSensorExecLog.Common.Events
{
	public delegate void OnJDMsgNotifyEvent(JDMsgDataNotify type, string msg);
}
