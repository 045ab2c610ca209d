/*
 * Holds one sensor log row as plain string properties. This includes fields that look numeric,
 * such as SeqNum, Price, Volume and Time_ms, so numeric parsing or sorting is left to the caller.
 */
using System;


namespace XQSensorExecLog.Common.RowData
{
    public class SensorLogRowData
    {
        public string ID { get; set; }
        public string SeqNum { get; set; }
        public string Name { get; set; }
        public string Date { get; set; }
        public string Product { get; set; }
        public string Action { get; set; }
        public string Price { get; set; }
        public string RecDate { get; set; }
        public string Volume { get; set; }
        public string PriceChange { get; set; }
        public string PriceChangeRatio { get; set; }
        public string Message { get; set; }
        public string Time_ms { get; set; }
    }
}
