/*
 * A contract for the sensor log service. Each query returns an Int64 result, and the synchronous
 * queries hand back dates, sensor IDs or rows through out lists. GetSensorLog_async returns no
 * rows and takes a client ID, the same kind of argument GetSensorLog_Cancel takes.
 */
using System;
using System.Collections.Generic;
using XQSensorExecLog.Common.Events;
using XQSensorExecLog.Common.RowData;

namespace XQSensorExecLog.Common.Interfaces
{
	public interface IXSSensorLogSvcWrapper
	{
		Int64 GetSensorLogDate(out List<Int64> dateList);
		Int64 QuerySensorID(out List<string> sensorIDList);
		Int64 GetSensorLog_Cancel(int nClientID);
		/// <summary>
		/// Sensor and symbol IDs are each passed as a single string, not a list.
		/// </summary>
		Int64 GetSensorLog_async(string sensorIDs, string symbolIDs, int nFilter, Int64 lDate, int nClientID);
		Int64 GetSensorLogByCount(string sensorIDs, string symbolIDs, int nFilter, Int64 lDate, Int64 lTime_ms,
			int count, out List<SensorLogRowData> rows);
		/// <summary>
		/// The Latter and Earlier methods take identical parameters: a date, a sequence number, a
		/// row count and an all-day flag.
		/// </summary>
		Int64 GetSensorLogByDateAndSeqNumAndCountLatter(string sensorIDs, string symbolIDs, int nFilter,
			Int64 lDate, Int64 lSeqNum, int count, bool getAllDay, out List<SensorLogRowData> rows);
		Int64 GetSensorLogByDateAndSeqNumAndCountEarlier(string sensorIDs, string symbolIDs, int nFilter,
			Int64 lDate, Int64 lSeqNum, int count, bool getAllDay, out List<SensorLogRowData> rows);
		Int64 AddEvent();
		event OnGetSensorLogEvent GetSensorLogEvent;
		event OnLogArrivalEvent LogArrivalEvent;
		event OnAddLogEvent AddLogEvent;
		event OnRemoveLogEvent RemoveLogEvent;
		
	}
}
