/*
 * A callback that passes one log row along with its state, status code and 64-bit date.
 */
using System;
using XQSensorExecLog.Common.Enums;
using XQSensorExecLog.Common.RowData;

namespace XQSensorExecLog.Common.Events
{
	public delegate void OnLogArrivalEvent(SensorLogRowData rowData, SENSOREXEC_STATE state,
		SENSOREXEC_STATUSCODE statusCode, Int64 lDate);
}
