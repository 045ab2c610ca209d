using System;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Enums;

namespace BrideMex.Common.ExecuteRecord
{
    /// <summary>
    /// One row of a strategy's execution record.
    /// </summary>
    public class ExecutionRecordItem
    {
        public DateTime TriggerTime { get; set; }

        public string Symbol { get; set; }

        public string StockName { get; set; }

        public ActionType Type { get; set; }

        public int EventSerialID { get; set; }

        public int Index { get; set; }

        public string TypeString { get; set; }

        public ExecutionRecordActionTypeColor TypeBrush { get; set; }

        public string Message { get; set; }

        public ExecutionRecordMessageColor MessageBrush { get; set; }

        private int? _section;

        /// <summary>
        /// The fill's section; a row made from a live fill record reads it from the record.
        /// </summary>
        public int Section
        {
            get => _section ?? (RecordData is SOFilled filled ? filled.Section : 0);
            set => _section = value;
        }

        /// <summary>
        /// The binary record the row was made from, when it came from the trading engine.
        /// </summary>
        public object RecordData { get; set; }

        public TriggerRecordExtraFields ExtraFields { get; set; }

        public bool IsCustom { get; set; }
    }
}
