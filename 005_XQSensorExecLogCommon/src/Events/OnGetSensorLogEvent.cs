/*
 * A callback type that hands a list of log rows to GetSensorLogEvent subscribers.
 */
using System.Collections.Generic;
using XQSensorExecLog.Common.RowData;

namespace XQSensorExecLog.Common.Events
{
	public delegate void OnGetSensorLogEvent(List<SensorLogRowData> rowDatas);
}
