/*
 * Turns an action type and its payload into a localized execution-record message. Both Format
 * overloads look up a per-action formatter in _toMessage, invoke it with the payload, and fall
 * back to EmptyMessage after logging when the action has no entry or the formatter throws. The
 * private helpers read named members from the dynamic payload and fill resource format strings;
 * several return EmptyMessage outright.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using BrideMex.Common.Enums;
using BrideMex.Utilities.Logger;
using JalriLia.Properties;

namespace JalriLia.ExecutionRecord
{
    public static partial class ExecutionRecordMessage
    {
        public static string EmptyMessage => Resource.ExecutionRecord_EmptyMessage;

        public static string Format(ActionType act, dynamic data)
        {
            // Checking first turns an unmapped action into a logged error with its enum name
            // instead of a KeyNotFoundException.
            if (!_toMessage.ContainsKey(act))
            {
                Logger.LogManager.Error(nameof(ExecutionRecordMessage), $"cannot format this ActionType: {act:G}");
                return EmptyMessage;
            }

            // A formatter failure, such as a missing payload member or a failed cast, is logged
            // with the exception and yields EmptyMessage.
            try
            {
                return _toMessage[act].Invoke(data);
            }
            catch (Exception _e)
            {
                Logger.LogManager.Error(nameof(ExecutionRecordMessage), "format error.");
                Logger.LogManager.Error(nameof(ExecutionRecordMessage), _e);
                return EmptyMessage;
            }
        }

        /// <summary>
        /// Same lookup and fallback as the dynamic overload, for payloads held as a JObject.
        /// </summary>
        public static string Format(ActionType act, JObject data)
        {
            if (!_toMessage.ContainsKey(act))
            {
                Logger.LogManager.Error(nameof(ExecutionRecordMessage), $"cannot format this ActionType: {act:G}");
                return EmptyMessage;
            }

            try
            {
                return _toMessage[act].Invoke(data);
            }
            catch (Exception _e)
            {
                Logger.LogManager.Error(nameof(ExecutionRecordMessage), "format error.");
                Logger.LogManager.Error(nameof(ExecutionRecordMessage), _e);
                return EmptyMessage;
            }
        }

        private static string GetBuySellString(dynamic data)
        {
            // A BS of 0 selects the bid text; any other value, such as 1, selects the ask text.
            return data.BS == 0 ? Resource.ExecutionRecord_Bid : Resource.ExecutionRecord_Ask;
        }

        private static string GetTradeOrderLabel(dynamic data)
        {
            var tmp = (string) data.Label;
            // A null or empty label yields an empty string, while "X" yields "[X] ", whose
            // trailing space lets it prefix the rest of a message.
            if (string.IsNullOrEmpty(tmp))
            {
                return string.Empty;
            }

            return $"[{tmp}] ";
        }
        
        /// <summary>
        /// Start, UI start, termination and reconnect records carry no text and return
        /// EmptyMessage.
        /// </summary>
        private static string Format_ATStart(dynamic data)
        {
            return EmptyMessage;
        }

        private static string Format_ATStartUI(dynamic data)
        {
            return EmptyMessage;
        }

        private static string Format_ATStartFail(dynamic data)
        {
            return string.Format(Resource.ExecutionRecord_Fmt_ATStartFail, (string) data.Cause);
        }

        private static string Format_ATStop(dynamic data)
        {
            return string.Format(Resource.ExecutionRecord_Fmt_ATStop, (string) data.Cause);
        }

        private static string Format_ATTerminated(dynamic data)
        {
            return EmptyMessage;
        }

        private static string Format_ATAddSymbols(dynamic data)
        {
            // The payload's Symbols must be a List<string>; each symbol is formatted, and the
            // results are joined with commas and no spaces.
            IEnumerable<string> d = ((List<string>) data.Symbols).Select(s => JalriLia.Instance.XQSymbolGroupUtil.FormatStockNameAT(s));

            var txtData = string.Join(",", d);

            return string.Format(Resource.ExecutionRecord_Fmt_ATAddSymbols, txtData);
        }
        
        private static string Format_ATDisconnect(dynamic data)
        {
            return string.Format(Resource.ExecutionRecord_Fmt_ATDisconnect, (string) data.ErrMsg);
        }

        private static string Format_ATReconnect(dynamic data)
        {
            return EmptyMessage;
        }

        private static string Format_SymbolAlert(dynamic data)
        {
            return string.Format(Resource.ExecutionRecord_Fmt_SymbolAlert, (string) data.Alert);
        }
    }
}
