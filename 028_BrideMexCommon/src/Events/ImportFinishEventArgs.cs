using System;
using System.Collections.Generic;
using BrideMex.Common.ExportImport;

namespace BrideMex.Common.Events
{
    /// <summary>
    /// Both lists and ImportScripts start non-null, so handlers see empty values unless a setter
    /// assigns null.
    /// </summary>
    public class ImportFinishEventArgs : EventArgs
    {
        public List<AutoTradeImportResult> AutoTradeList { get; set; } = new List<AutoTradeImportResult>();

        public List<XQFilterStockImportResult> FilterStockList { get; set; } = new List<XQFilterStockImportResult>();

        public string ImportScripts { get; set; } = string.Empty;
    }
}
