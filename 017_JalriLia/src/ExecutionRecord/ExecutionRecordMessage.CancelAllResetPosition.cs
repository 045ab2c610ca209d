/*
 * Builds localized execution-record text for cancel-all and position-reset events by passing
 * members of a dynamic payload into resource format strings, so each member is looked up only at
 * run time.
 */
namespace JalriLia.ExecutionRecord
{
    public static partial class ExecutionRecordMessage
    {
        static string Format_SOCancelAllOrdersCompleted(dynamic data) => 
            string.Format(Properties.Resource.ExecutionRecord_Fmt_SOCancelAllOrdersCompleted, GetTradeOrderLabel(data), data.Position);

        /// <summary>
        /// Arguments fill placeholders {0} to {4} in order: ErrMsg, order label, P0, Filled, Line.
        /// </summary>
        static string Format_SOCancelAllOrdersBlocked(dynamic data) => 
            string.Format(Properties.Resource.ExecutionRecord_Fmt_SOCancelAllOrdersBlocked, data.ErrMsg, GetTradeOrderLabel(data), data.P0, data.Filled, data.Line);

        static string Format_SymbolResetPositionSync(dynamic data) => 
            string.Format(Properties.Resource.ExecutionRecord_Fmt_SymbolResetPosition, data.Position, data.AvgPrice);

        /// <summary>
        /// Returns empty text whatever the payload holds.
        /// </summary>
        static string Format_ATTradeReconnect(dynamic dynamic) => string.Empty;

        /// <summary>
        /// Ignores the payload and returns the resource text unformatted.
        /// </summary>
        static string Format_ATTradeDisconnect(dynamic dynamic) => Properties.Resource.ATTradeDisconnect;

        static string Format_SymbolResetPositionStart(dynamic dynamic) => 
            string.Format(Properties.Resource.ExecutionRecord_Fmt_SymbolResetPositionStart, dynamic.Cause, dynamic.Position, dynamic.AvgPrice);
    }
}
