/*
 * A contract for looking up a sensor's type, classify folder, name and existence by ID string. It
 * also gives the executing sensor's ID and exposes status-change and list-change events.
 */
using XQSensorExecLog.Common.Events;

namespace XQSensorExecLog.Common.Interfaces
{
	public interface IXQSensorSvcWrapper
	{
		int GetXQSensorType(string sensorID);
		string GetXQSensorClassifyFolder(string sensorID);
		string GetXQSensorName(string sensorID);
		string GetExecutingSensorID();
		bool IsXQSensorExist(string sensorID);
		bool AddIXQSensorSvcEvent();
		event OnXQSensorStatusChangeEvent XQSensorStatusChangeEvent;
		event OnXQSensorListChangeEvent XQSensorListChangeEvent;
	}
}
