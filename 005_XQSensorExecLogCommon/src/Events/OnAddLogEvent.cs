/*
 * A parameterless callback type for the log wrapper's AddLogEvent, carrying no data.
 */
namespace XQSensorExecLog.Common.Events
{
	public delegate void OnAddLogEvent();
}
