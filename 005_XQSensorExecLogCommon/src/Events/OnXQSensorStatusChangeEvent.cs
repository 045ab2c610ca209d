/*
 * A parameterless callback type for the sensor wrapper's status-change event, carrying no
 * arguments.
 */
namespace XQSensorExecLog.Common.Events
{
	public delegate void OnXQSensorStatusChangeEvent();
}
