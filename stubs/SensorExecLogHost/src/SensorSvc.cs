// Stands in for the host's sensor service behind IXQSensorSvcWrapper: the sensors (name, classify
// folder, type) kept in memory, and which of them are executing.
using System;
using System.Collections.Generic;
using XQSensorExecLog.Common.Enums;
using XQSensorExecLog.Common.Events;
using XQSensorExecLog.Common.Interfaces;

namespace SensorExecLogHost
{
    public class SensorSvc : IXQSensorSvcWrapper
    {
        private class SensorInfo
        {
            public string Name;
            public string Folder;
            public XQSensorType Type;
            public bool Executing;
        }

        private readonly Dictionary<string, SensorInfo> _sensors = new Dictionary<string, SensorInfo>();
        private bool _eventsOn;

        public event OnXQSensorStatusChangeEvent XQSensorStatusChangeEvent;
        public event OnXQSensorListChangeEvent XQSensorListChangeEvent;

        public void AddSensor(string sensorID, string name, string folder, XQSensorType type)
        {
            lock (_sensors) _sensors[sensorID] = new SensorInfo { Name = name, Folder = folder, Type = type };
            if (_eventsOn) XQSensorListChangeEvent?.Invoke(ChangeAction.Add);
        }

        public void DeleteSensor(string sensorID)
        {
            lock (_sensors) _sensors.Remove(sensorID);
            if (_eventsOn) XQSensorListChangeEvent?.Invoke(ChangeAction.Delete);
        }

        public void SetExecuting(string sensorID, bool executing)
        {
            lock (_sensors) _sensors[sensorID].Executing = executing;
            if (_eventsOn) XQSensorStatusChangeEvent?.Invoke();
        }

        public int GetXQSensorType(string sensorID) => (int)(Find(sensorID)?.Type ?? XQSensorType.XQSensorType_User);

        public string GetXQSensorClassifyFolder(string sensorID) => Find(sensorID)?.Folder ?? "";

        public string GetXQSensorName(string sensorID) => Find(sensorID)?.Name ?? "";

        /// <summary>The executing sensors' IDs joined by commas ("" when none runs).</summary>
        public string GetExecutingSensorID()
        {
            var ids = new List<string>();
            lock (_sensors)
                foreach (var pair in _sensors)
                    if (pair.Value.Executing) ids.Add(pair.Key);
            return string.Join(",", ids);
        }

        public bool IsXQSensorExist(string sensorID) => Find(sensorID) != null;

        public bool AddIXQSensorSvcEvent()
        {
            _eventsOn = true;
            return true;
        }

        private SensorInfo Find(string sensorID)
        {
            lock (_sensors) return sensorID != null && _sensors.TryGetValue(sensorID, out var info) ? info : null;
        }
    }
}
