namespace BrideMex.Common.ExportImport
{
    /// <summary>
    /// Options of a strategy package export.
    /// </summary>
    public class XSTradeStrategyExportSetting
    {
        public string FilePath { get; set; } = string.Empty;

        public string ExportKey { get; set; } = string.Empty;

        public bool RefDependencyFunction { get; set; }

        /// <summary>
        /// ExportItems takes this value as is. ExportScriptBytes takes the opposite, canViewCode.
        /// </summary>
        public bool CannotViewCode { get; set; }

        public bool OldStylePath { get; set; }

        public bool IncludeScript { get; set; }

        public bool IncludeFilterStock { get; set; }
    }
}
