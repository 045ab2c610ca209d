/*
 * Turns execution record objects into display strings by reading their fields dynamically and
 * filling localized Resource formats; two record kinds always yield EmptyMessage.
 */
using JalriLia.Properties;

namespace JalriLia.ExecutionRecord
{
    public static partial class ExecutionRecordMessage
    {
        private static string Format_PlaySound(object data)
        {
            // Fields bind at run time, so a record lacking Line or Sound throws on read.
            dynamic record = data;
            int line = record.Line;
            string text = record.Sound;
            if (line > 0)
            {
                string lineText = string.Format(Resource.ExecutionRecord_Fmt_PlaySound_Line, line.ToString());
                text = text + " " + lineText;
            }
            return text;
        }

        private static string Format_SymbolRestart(object data)
        {
            return EmptyMessage;
        }

        private static string Format_SymbolResetPosition(object data)
        {
            dynamic record = data;
            return string.Format(Resource.ExecutionRecord_Fmt_SymbolResetPosition, record.Position, record.AvgPrice);
        }

        private static string Format_RTUpdateStatus(object data)
        {
            return EmptyMessage;
        }

        private static string Format_SOCancelAllOrders(object data)
        {
            dynamic record = data;
            string label = GetTradeOrderLabel(record);
            // Format placeholders receive label, P0, Filled and Line in that order.
            return string.Format(Resource.ExecutionRecord_Fmt_SOCancelAllOrders, label, record.P0, record.Filled, record.Line);
        }
    }
}
