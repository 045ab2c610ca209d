// Stands in for what the host's sensor and sensor-log services hold: reads the sensors and log rows
// of the input file (SensorExecLogInput.xml beside the host) into the stand-in services, then adds
// the rows under Later one at a time, as the host's service does when sensors run.
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Xml;
using XQSensorExecLog.Common.Enums;
using XQSensorExecLog.Common.RowData;

namespace SensorExecLogHost
{
    public static class InputFile
    {
        public static readonly string DefaultPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SensorExecLogInput.xml");

        /// <summary>Loads the file's sensors and rows; the returned task ends after the last later row.</summary>
        public static Task Load(string path, SensorSvc sensorSvc, SensorLogSvc logSvc)
        {
            XmlDocument input = new XmlDocument();
            input.Load(path);
            foreach (XmlElement sensor in input.SelectNodes("/SensorExecLogInput/Sensor"))
            {
                string id = sensor.GetAttribute("ID");
                sensorSvc.AddSensor(id, sensor.GetAttribute("Name"), sensor.GetAttribute("Folder"),
                    (XQSensorType)Enum.Parse(typeof(XQSensorType), sensor.GetAttribute("Type")));
                sensorSvc.SetExecuting(id, sensor.GetAttribute("Executing") == "true");
            }
            foreach (XmlElement log in input.SelectNodes("/SensorExecLogInput/Log"))
            {
                AddLog(log, logSvc);
            }
            XmlElement later = (XmlElement)input.SelectSingleNode("/SensorExecLogInput/Later");
            return Task.Run(async () =>
            {
                foreach (XmlElement log in input.SelectNodes("/SensorExecLogInput/Later/Log"))
                {
                    await Task.Delay(int.Parse(later.GetAttribute("every")));
                    AddLog(log, logSvc);
                }
            });
        }

        private static void AddLog(XmlElement log, SensorLogSvc logSvc)
        {
            SensorLogRowData row = new SensorLogRowData();
            foreach (var property in typeof(SensorLogRowData).GetProperties())
            {
                property.SetValue(row, log.GetAttribute(property.Name));
            }
            DateTime date = DateTime.ParseExact(row.Date, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            Enum.TryParse(log.GetAttribute("StatusCode"), out SENSOREXEC_STATUSCODE statusCode);
            logSvc.AddLog(row, (SENSOREXEC_STATE)Enum.Parse(typeof(SENSOREXEC_STATE), log.GetAttribute("State")), statusCode,
                long.Parse(date.ToString("yyyyMMdd")), (long)date.TimeOfDay.TotalMilliseconds);
        }
    }
}
