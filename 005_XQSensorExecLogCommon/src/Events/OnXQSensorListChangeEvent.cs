/*
 * A callback type for the sensor wrapper's list-change event, which passes a ChangeAction.
 */
using XQSensorExecLog.Common.Enums;

namespace XQSensorExecLog.Common.Events
{
	public delegate void OnXQSensorListChangeEvent(ChangeAction action);
}
