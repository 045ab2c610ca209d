/*
 * Turns symbol start and stop execution records into display text: stop and failed-start records
 * insert their Cause into resource format strings, while init and start records produce
 * EmptyMessage.
 */
namespace JalriLia.ExecutionRecord {

    

    using System.Windows;

    public static partial class ExecutionRecordMessage {

        // 普通信息
        private static string Format_SymbolStop(dynamic data) => string.Format(Properties.Resource.ExecutionRecord_Fmt_SymbolStop, data.Cause);
        private static string Format_SymbolInit(dynamic data) => EmptyMessage;
        /// <summary>
        /// Cause is looked up at runtime through dynamic binding, so the data object must expose a
        /// member with that name.
        /// </summary>
        private static string Format_SymbolStartFail(dynamic data) => string.Format(Properties.Resource.ExecutionRecord_Fmt_SymbolStartFail, data.Cause);
        private static string Format_SymbolStart(dynamic data) => EmptyMessage;
    }
}
