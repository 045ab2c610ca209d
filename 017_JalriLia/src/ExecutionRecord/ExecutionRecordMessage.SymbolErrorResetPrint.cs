/*
 * Turns dynamic event data for symbol errors, real-time entry, session and day resets, and print
 * events into display text by filling resource format strings with the data's fields.
 */
#pragma warning disable 1591

namespace JalriLia.ExecutionRecord
{
    using BrideMex.Common;
    using global::JalriLia.Properties;

    public static partial class ExecutionRecordMessage
    {
        /// <summary>
        /// Members such as ErrMsg are bound at run time, so data lacking them fails only when the
        /// formatter runs.
        /// </summary>
        private static string Format_SymbolError(dynamic data) => string.Format(Resource.ExecutionRecord_Fmt_SymbolError, data.ErrMsg);
        private static string Format_SymbolEnterRealTime(dynamic data) => string.Format(Resource.ExecutionRecord_Fmt_SymbolEnterRealTime, data.FilledPosition, data.FilledAvgPrice);
        private static string Format_SymbolResetSession(dynamic data) => string.Format(Resource.ExecutionRecord_Fmt_SymbolResetSession, data.Position);
        private static string Format_SymbolResetDay(dynamic data) => string.Format(Resource.ExecutionRecord_Fmt_SymbolResetDay, data.Position);

        private static string Format_Print(dynamic data)
        {
            // A null or empty message falls back to EmptyMessage.
            string info = data.Message;
            return !string.IsNullOrEmpty(info) ? info : EmptyMessage;
        }
    }
}

#pragma warning restore 1591
