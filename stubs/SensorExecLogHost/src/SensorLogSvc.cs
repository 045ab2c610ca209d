// Stands in for the host's sensor-log service behind IXSSensorLogSvcWrapper: log rows kept in
// memory by date (yyyyMMdd) and sequence number, queried by sensor, symbol and type filter, paged
// by sequence number, with the events raised when a row arrives or a day's log is added or removed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using XQSensorExecLog.Common;
using XQSensorExecLog.Common.Enums;
using XQSensorExecLog.Common.Events;
using XQSensorExecLog.Common.Interfaces;
using XQSensorExecLog.Common.RowData;

namespace SensorExecLogHost
{
    public class SensorLogSvc : IXSSensorLogSvcWrapper
    {
        private class LogEntry
        {
            public SensorLogRowData Row;
            public SENSOREXEC_STATE State;
            public long Date;
            public long SeqNum;
            public long Time_ms;
        }

        private const long FAIL = (long)XSHResults.FALSE;
        private readonly List<LogEntry> _entries = new List<LogEntry>();
        private readonly HashSet<int> _cancelled = new HashSet<int>();
        private long _lastSeqNum;
        private bool _eventsOn;

        public event OnGetSensorLogEvent GetSensorLogEvent;
        public event OnLogArrivalEvent LogArrivalEvent;
        public event OnAddLogEvent AddLogEvent;
        public event OnRemoveLogEvent RemoveLogEvent;

        /// <summary>Stores a row under the next sequence number and raises the arrival.</summary>
        public void AddLog(SensorLogRowData row, SENSOREXEC_STATE state, SENSOREXEC_STATUSCODE statusCode, long date, long time_ms)
        {
            bool newDay;
            lock (_entries)
            {
                newDay = !_entries.Any(e => e.Date == date);
                row.SeqNum = (++_lastSeqNum).ToString();
                row.Time_ms = time_ms.ToString();
                _entries.Add(new LogEntry { Row = row, State = state, Date = date, SeqNum = _lastSeqNum, Time_ms = time_ms });
            }
            if (!_eventsOn) return;
            if (newDay) AddLogEvent?.Invoke();
            LogArrivalEvent?.Invoke(Copy(row), state, statusCode, date);
        }

        /// <summary>Drops one day's log.</summary>
        public void RemoveLog(long date)
        {
            lock (_entries) _entries.RemoveAll(e => e.Date == date);
            if (_eventsOn) RemoveLogEvent?.Invoke();
        }

        public Int64 GetSensorLogDate(out List<Int64> dateList)
        {
            lock (_entries) dateList = _entries.Select(e => e.Date).Distinct().OrderBy(d => d).ToList();
            return ResultCode.SUCCESS;
        }

        public Int64 QuerySensorID(out List<string> sensorIDList)
        {
            lock (_entries) sensorIDList = _entries.Select(e => e.Row.ID).Distinct().ToList();
            return ResultCode.SUCCESS;
        }

        public Int64 GetSensorLog_Cancel(int nClientID)
        {
            lock (_cancelled) _cancelled.Add(nClientID);
            return ResultCode.SUCCESS;
        }

        public Int64 GetSensorLog_async(string sensorIDs, string symbolIDs, int nFilter, Int64 lDate, int nClientID)
        {
            lock (_cancelled) _cancelled.Remove(nClientID);
            Task.Run(() =>
            {
                List<SensorLogRowData> rows = Select(sensorIDs, symbolIDs, nFilter, e => e.Date == lDate).Select(e => Copy(e.Row)).ToList();
                lock (_cancelled) if (_cancelled.Remove(nClientID)) return;
                GetSensorLogEvent?.Invoke(rows);
            });
            return ResultCode.SUCCESS;
        }

        public Int64 GetSensorLogByCount(string sensorIDs, string symbolIDs, int nFilter, Int64 lDate, Int64 lTime_ms,
            int count, out List<SensorLogRowData> rows)
        {
            rows = Select(sensorIDs, symbolIDs, nFilter, e => e.Date == lDate && e.Time_ms >= lTime_ms)
                .Take(count).Select(e => Copy(e.Row)).ToList();
            return ResultCode.SUCCESS;
        }

        /// <summary>Up to count rows after lSeqNum, oldest first: of lDate, or from lDate on when getAllDay.</summary>
        public Int64 GetSensorLogByDateAndSeqNumAndCountLatter(string sensorIDs, string symbolIDs, int nFilter,
            Int64 lDate, Int64 lSeqNum, int count, bool getAllDay, out List<SensorLogRowData> rows)
        {
            rows = Select(sensorIDs, symbolIDs, nFilter, e => e.SeqNum > lSeqNum && (getAllDay ? e.Date >= lDate : e.Date == lDate))
                .Take(count).Select(e => Copy(e.Row)).ToList();
            return ResultCode.SUCCESS;
        }

        /// <summary>Up to count rows before lSeqNum nearest to it, oldest first: of lDate, or up to lDate when getAllDay.</summary>
        public Int64 GetSensorLogByDateAndSeqNumAndCountEarlier(string sensorIDs, string symbolIDs, int nFilter,
            Int64 lDate, Int64 lSeqNum, int count, bool getAllDay, out List<SensorLogRowData> rows)
        {
            List<LogEntry> found = Select(sensorIDs, symbolIDs, nFilter, e => e.SeqNum < lSeqNum && (getAllDay ? e.Date <= lDate : e.Date == lDate));
            rows = found.Skip(Math.Max(0, found.Count - count)).Select(e => Copy(e.Row)).ToList();
            return ResultCode.SUCCESS;
        }

        public Int64 AddEvent()
        {
            _eventsOn = true;
            return ResultCode.SUCCESS;
        }

        private List<LogEntry> Select(string sensorIDs, string symbolIDs, int nFilter, Func<LogEntry, bool> range)
        {
            string[] sensors = (sensorIDs ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string[] symbols = (symbolIDs ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            lock (_entries)
                return _entries.Where(e => range(e)
                        && (sensors.Length == 0 || sensors.Contains(e.Row.ID))
                        && (symbols.Length == 0 || symbols.Contains(e.Row.Product))
                        && IsOfType((XQSENSORLOGSVC_FILTER)nFilter, e.State))
                    .OrderBy(e => e.SeqNum).ToList();
        }

        /// <summary>The host's service answers with its own row objects, not the stored ones.</summary>
        private static SensorLogRowData Copy(SensorLogRowData row)
        {
            SensorLogRowData copy = new SensorLogRowData();
            foreach (var property in typeof(SensorLogRowData).GetProperties())
            {
                property.SetValue(copy, property.GetValue(row));
            }
            return copy;
        }

        private static bool IsOfType(XQSENSORLOGSVC_FILTER filter, SENSOREXEC_STATE state)
        {
            switch (filter)
            {
                case XQSENSORLOGSVC_FILTER.TRIGGER: return state == SENSOREXEC_STATE.TRIGGERED;
                case XQSENSORLOGSVC_FILTER.EXECUTION: return state != SENSOREXEC_STATE.TRIGGERED;
                case XQSENSORLOGSVC_FILTER.ORDER:
                    return state == SENSOREXEC_STATE.ORDER_SENTORDER || state == SENSOREXEC_STATE.ORDER_EXITORDER
                        || state == SENSOREXEC_STATE.ORDER_SENTSAFETYORDER;
                case XQSENSORLOGSVC_FILTER.ORDERSTATUS: return state == SENSOREXEC_STATE.ORDER_SENTSAFETYORDER;
                case XQSENSORLOGSVC_FILTER.ORDEREXECUTE: return state == SENSOREXEC_STATE.ORDER_SENTORDER;
                case XQSENSORLOGSVC_FILTER.ORDERSAFETY: return state == SENSOREXEC_STATE.ORDER_EXITORDER;
                case XQSENSORLOGSVC_FILTER.PUSH:
                    return state == SENSOREXEC_STATE.PUSH_JDSENDSUCCESS || state == SENSOREXEC_STATE.PUSH_JDSENDFAILED
                        || state == SENSOREXEC_STATE.PUSH_CMSENDSUCCESS || state == SENSOREXEC_STATE.PUSH_CMSENDFAILED;
                default: return true;
            }
        }
    }
}
