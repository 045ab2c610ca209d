/*
 * A parameterless callback type for the log wrapper's RemoveLogEvent, carrying no data.
 */
namespace XQSensorExecLog.Common.Events
{
	public delegate void OnRemoveLogEvent();
}
