/*
 * Turns execution-record events into ExecutionRecordItem display rows. The inputs are a live
 * ATResultData with already-decoded data, a JSON object whose Data is itself a JSON object, a
 * historical JSON object whose Data is a base64 binary payload, or a caller-supplied custom
 * message. The three event converters first drop any action type missing from the shared filter
 * set, returning false with a null record. They then fill the same fields: stock name ("--" when
 * there is no symbol), type text and colour, message text and colour, and optional trigger extra
 * fields. Two type-colour converters exist because decoded objects and JSON objects expose the
 * buy/sell fields differently, while the message colour depends only on the action type.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Enums;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Utilities;

namespace JalriLia.ExecutionRecord
{
    internal static class ExecutionRecordConverter
    {
        #region 欄位
        /// <summary>
        /// Allow-list shared by ToExecutionRecordData, ToExecutionRecord and ToHistExecutionRecord;
        /// any action type not listed here produces no record. ToCustomExecutionRecord does not
        /// consult it.
        /// </summary>
        private static HashSet<ActionType> _filterSet = new HashSet<ActionType>()
        {
            ActionType.NA,  //0
            ActionType.StrategyInitialized,
            ActionType.OutputMessage,
            ActionType.Device,
            ActionType.DataFile,
            ActionType.Symbol,

            ActionType.Position,
            ActionType.Order,
            ActionType.Filled,
            ActionType.Strategy,
            ActionType.StrategyThreadStart,

            ActionType.SOOrder,
            ActionType.SOFilled,

            ActionType.StrategyThreadEnd,
            ActionType.Throttle,
            ActionType.StrategyErrorMessage,
            ActionType.Throttle3,
            ActionType.Throttle5,
            ActionType.Throttle10,

            ActionType.DTQ_Flag,
            ActionType.HasChild,
            ActionType.NoChild,

            ActionType.XQStockList,
            ActionType.StockFilter,
            ActionType.EXQStockList,
            ActionType.OtherSymbol,
            ActionType.OtherSymbolA,

            ActionType.SimDailyDate,
            ActionType.EncryptDate,
            ActionType.ProductSet,
            ActionType.BuyMoney,
            ActionType.SellMoney,

            ActionType.Init_XQStockList,
            ActionType.Init_OtherSymbol,
            ActionType.Init_DefinedProduct,
            ActionType.Init_Parameter,
        };
        #endregion

        /// <summary>
        /// Builds a record from a live result whose payload is already decoded: data is passed
        /// unchanged to the text, colour and message converters and kept as RecordData. ExtraFields
        /// comes from triggerInfo only when the nullable has a value.
        /// </summary>
        public static bool ToExecutionRecordData(
            ATResultData result,
            object data,
            TriggerInfo? triggerInfo,
            out ExecutionRecordItem record)
        {
            // The integer is cast without range checking; an undefined value simply fails the
            // Contains test below.
            var type = (ActionType)result.ActionType;
            if (!_filterSet.Contains(type))
            {
                record = null;
                return false;
            }

            // The trigger time arrives as text and is parsed with the current culture;
            // DateTime.Parse throws FormatException if the text is not a recognisable date.
            var triggerTime = DateTime.Parse(result.TriggerTime);
            var symbol = result.SymbolID;

            record = new ExecutionRecordItem
            {
                TriggerTime = triggerTime,
                Symbol = symbol,
                StockName =  string.IsNullOrEmpty(symbol)
                    ? "--" : JalriLia.Instance.XQSymbolGroupUtil.FormatStockNameAT(symbol),
                Type = type,
                EventSerialID = result.EventSerialID,
                TypeString = ActionTypeConverter.Convert(type, data),
                TypeBrush = ActionColorConverter.Convert(type, data),
                Message = ExecutionRecordMessage.Format(type, data),
                MessageBrush = MessageColorConverter.Convert(type),
                RecordData = data,
                ExtraFields = triggerInfo == null ? null : new TriggerRecordExtraFields(triggerInfo.Value)
            };

            return true;
        }

        /// <summary>
        /// Builds a record from a JSON object whose Data is a nested JObject, so the JSON-reading
        /// ActionTypeColorConverter is used instead of ActionColorConverter. Unlike the other two
        /// converters, it sets neither EventSerialID nor RecordData, and it takes extra fields from
        /// the object's optional TriggerInfo member.
        /// </summary>
        public static bool ToExecutionRecord(JObject obj, out ExecutionRecordItem record)
        {
            var type = (ActionType)(obj.GetValue("ActionType").Value<int>());
            if (!_filterSet.Contains(type))
            {
                record = null;
                return false;
            }

            var data = obj.GetValue("Data").Value<JObject>();
            var triggerTime = obj.GetValue("TriggerTime").Value<DateTime>();
            var symbol = obj.GetValue("SymbolID").Value<string>();

            record = new ExecutionRecordItem
            {
                TriggerTime = triggerTime,
                Symbol = symbol,
                StockName = string.IsNullOrEmpty(symbol) 
                    ? "--" : JalriLia.Instance.XQSymbolGroupUtil.FormatStockNameAT(symbol),
                Type = type,
                TypeString = ActionTypeConverter.Convert(type, data),
                TypeBrush = ActionTypeColorConverter.Convert(type, data),
                Message = ExecutionRecordMessage.Format(type, data),
                MessageBrush = MessageColorConverter.Convert(type),
                ExtraFields = GetExtraField(obj)
            };

            return true;
        }

        /// <summary>
        /// Builds a record from a stored JSON object whose Data is a base64 string of the binary
        /// format. The payload is decoded only when the string is non-empty and
        /// ATResultParser.RecordDataTypes has a type registered for this action; otherwise data
        /// stays null for every converter below.
        /// </summary>
        public static bool ToHistExecutionRecord(JObject obj, out ExecutionRecordItem record)
        {
            var type = (ActionType)(obj.GetValue("ActionType").Value<int>());
            if (!_filterSet.Contains(type))
            {
                record = null;
                return false;
            }

            object data = null;
            var rawData = obj.GetValue("Data").Value<string>();
            if (!string.IsNullOrEmpty(rawData) 
                    && ATResultParser.RecordDataTypes.ContainsKey(type))
            {
                // Reading starts at offset 0, so the payload is taken from the first byte of the
                // decoded buffer; Convert.FromBase64String throws FormatException on malformed
                // base64.
                int index = 0;
                var dataType = ATResultParser.RecordDataTypes[type];
                data = ATResultParser.Deserialize(Convert.FromBase64String(rawData), ref index, dataType);
            }
            var triggerTime = obj.GetValue("TriggerTime").Value<DateTime>();
            var symbol = obj.GetValue("SymbolID").Value<string>();
            var eventSerialID = obj.GetValue("EventSerialID").Value<int>();
            // Section is copied only for SOFilled records; every other type keeps 0.
            var section = 0;
            if (type == ActionType.SOFilled)
            {
                section = ((SOFilled)data).Section;
            }

            record = new ExecutionRecordItem
            {
                TriggerTime = triggerTime,
                Symbol = symbol,
                StockName = string.IsNullOrEmpty(symbol)
                    ? "--" : JalriLia.Instance.XQSymbolGroupUtil.FormatStockNameAT(symbol),
                Type = type,
                EventSerialID = eventSerialID,
                TypeString = ActionTypeConverter.Convert(type, data),
                TypeBrush = ActionColorConverter.Convert(type, data),
                Message = ExecutionRecordMessage.Format(type, data),
                MessageBrush = MessageColorConverter.Convert(type),
                Section = section,
                RecordData = data,
                ExtraFields = GetExtraField(obj)
            };

            return true;
        }

        /// <summary>
        /// Wraps an arbitrary message as a record without filtering and always returns true. Type
        /// text and colour are derived from the type alone with null data, the message is used
        /// verbatim, and IsCustom marks it as not coming from an event.
        /// </summary>
        public static bool ToCustomExecutionRecord(
            DateTime time, string symbolId, ActionType type,  string message, out ExecutionRecordItem record)
        {
            record = new ExecutionRecordItem
            {
                TriggerTime = time,
                Symbol = symbolId,
                StockName = string.IsNullOrEmpty(symbolId)
                    ? "--" : JalriLia.Instance.XQSymbolGroupUtil.FormatStockNameAT(symbolId),
                Type = type,
                TypeString = ActionTypeConverter.Convert(type, null),
                TypeBrush = ActionTypeColorConverter.Convert(type, null),
                Message = message,
                MessageBrush = MessageColorConverter.Convert(type),
                IsCustom = true
            };
            return true;
        }

        /// <summary>
        /// 將TriggerTime 轉換為單筆紀錄獲取的格式
        /// </summary>
        /// <param name="triggerTime"></param>
        /// <returns></returns>
        public static string ToSingleRecordTriggerTime(DateTime triggerTime)
        {
            // Quoted separators keep the output independent of the current culture's date and time
            // separators.
            var timePart = triggerTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff");
            // The offset comes from DateTime.Now, not from triggerTime, so it is the machine's
            // current local offset whatever Kind triggerTime has. "%K" forces the single-character
            // custom specifier, and removing the colon turns "+08:00" into "+0800".
            var offset = DateTime.Now.ToString("%K").Replace(":", "");
            return timePart + offset;
        }

        /// <summary>
        /// Returns null when the object is null or has no TriggerInfo member. Otherwise each key
        /// that is present is copied into the matching property and absent keys leave that property
        /// at its default. Several JSON names differ from the property names: PriceChange to
        /// Change, Uplimit to UpLimit, KVolume to CurrentK_Volume, TotalVolume to TotalVol.
        /// </summary>
        private static TriggerRecordExtraFields GetExtraField(JObject jobj)
        {
            if (jobj == null)
            {
                return null;
            }

            JToken val;
            if (!jobj.TryGetValue("TriggerInfo", out val))
            {
                return null;
            }

            var extraField = new TriggerRecordExtraFields();
            var triggerInfo = val.Value<JObject>();
            if (triggerInfo.TryGetValue("Date", out val))
            {
                extraField.DataDate = val.Value<long>();
            }
            if (triggerInfo.TryGetValue("Time", out val))
            {
                extraField.DataTime = val.Value<long>();
            }
            if (triggerInfo.TryGetValue("Price", out val))
            {
                extraField.Price = val.Value<double>();
            }
            if (triggerInfo.TryGetValue("PreClose", out val))
            {
                extraField.PreClose = val.Value<double>();
            }
            if (triggerInfo.TryGetValue("PriceChange", out val))
            {
                extraField.Change = val.Value<double>();
            }
            if (triggerInfo.TryGetValue("PriceChangeRatio", out val))
            {
                extraField.ChangeRatio = val.Value<double>();
            }
            if (triggerInfo.TryGetValue("Bid", out val))
            {
                extraField.Bid = val.Value<double>();
            }
            if (triggerInfo.TryGetValue("Ask", out val))
            {
                extraField.Ask = val.Value<double>();
            }
            if (triggerInfo.TryGetValue("Uplimit", out val))
            {
                extraField.UpLimit = val.Value<double>();
            }
            if (triggerInfo.TryGetValue("Downlimit", out val))
            {
                extraField.DownLimit = val.Value<double>();
            }
            if (triggerInfo.TryGetValue("Volume", out val))
            {
                extraField.Volume = val.Value<long>();
            }
            if (triggerInfo.TryGetValue("KVolume", out val))
            {
                extraField.CurrentK_Volume = val.Value<long>();
            }
            if (triggerInfo.TryGetValue("TotalVolume", out val))
            {
                extraField.TotalVol = val.Value<long>();
            }

            return extraField;
        }
    }

    /// <summary>
    /// Chooses the type colour from a decoded payload object: SOOrder and SOFilled are judged by
    /// their contents, a fixed group of system-like types gets Other, and everything else gets
    /// Normal.
    /// </summary>
    internal static class ActionColorConverter
    {
        public static ExecutionRecordActionTypeColor Convert(ActionType type, object data)
        {
            switch (type)
            {
                case ActionType.SOOrder:
                    return SOOrderBrush(data);
                case ActionType.SOFilled:
                    return SOFilledBrush(data);
                case ActionType.StrategyInitialized:
                case ActionType.Device:
                case ActionType.OutputMessage:
                case ActionType.StockFilter:
                case ActionType.AnalyzedSignalList:
                case ActionType.Init_OtherSymbol:
                case ActionType.Init_XQStockList:
                    return ExecutionRecordActionTypeColor.Other;
                default:
                    return ExecutionRecordActionTypeColor.Normal;
            }
        }

        #region private methods
        /// <summary>
        /// BS equal to 0 gives Buy and any other value gives Sell; data that is not an SOFilled,
        /// including null, gives Normal.
        /// </summary>
        private static ExecutionRecordActionTypeColor SOFilledBrush(object data)
        {
            if (data is SOFilled)
            {
                if (((SOFilled)data).BS == 0)
                {
                    return ExecutionRecordActionTypeColor.Buy;
                }
                return ExecutionRecordActionTypeColor.Sell;
            }
            return ExecutionRecordActionTypeColor.Normal;
        }

        /// <summary>
        /// Compares Filled with P1: Filled 0 and P1 1 gives Buy, Filled 2 and P1 1 gives Sell, and
        /// equal values or a non-SOOrder payload give Normal.
        /// </summary>
        private static ExecutionRecordActionTypeColor SOOrderBrush(object data)
        {
            if (data is SOOrder)
            {
                var soOrder = (SOOrder)data;
                if (soOrder.Filled < soOrder.P1)
                {
                    return ExecutionRecordActionTypeColor.Buy;
                }
                if (soOrder.Filled > soOrder.P1)
                {
                    return ExecutionRecordActionTypeColor.Sell;
                }
            }
            return ExecutionRecordActionTypeColor.Normal;
        }
        #endregion
    }

    /// <summary>
    /// Same type-to-colour mapping as ActionColorConverter, but it reads the SOOrder and SOFilled
    /// fields as keys of a JSON object rather than from typed payloads.
    /// </summary>
    internal static class ActionTypeColorConverter
    {
        public static ExecutionRecordActionTypeColor Convert(ActionType type, Newtonsoft.Json.Linq.JObject data)
        {
            switch (type)
            {
                case ActionType.SOOrder:
                    return SOOrderBrush(data);
                case ActionType.SOFilled:
                    return SOFilledBrush(data);
                case ActionType.StrategyInitialized:
                case ActionType.Device:
                case ActionType.OutputMessage:
                case ActionType.StockFilter:
                case ActionType.AnalyzedSignalList:
                case ActionType.Init_OtherSymbol:
                case ActionType.Init_XQStockList:
                    return ExecutionRecordActionTypeColor.Other;
                default:
                    return ExecutionRecordActionTypeColor.Normal;
            }
        }

        #region private methods
        private static ExecutionRecordActionTypeColor SOFilledBrush(Newtonsoft.Json.Linq.JObject data)
        {
            JToken val;
            // A missing BS key gives Normal; when present, 0 gives Buy and any other integer gives
            // Sell.
            if (data.TryGetValue("BS", out val))
            {
                if (val.Value<int>() == 0)
                {
                    return ExecutionRecordActionTypeColor.Buy;
                }
                return ExecutionRecordActionTypeColor.Sell;
            }
            return ExecutionRecordActionTypeColor.Normal;
        }

        private static ExecutionRecordActionTypeColor SOOrderBrush(Newtonsoft.Json.Linq.JObject data)
        {
            JToken filled, p1;
            // Both keys must exist before comparing; if either is missing, the result falls
            // through to Normal.
            if (data.TryGetValue("Filled", out filled) && data.TryGetValue("P1", out p1))
            {
                var filledVal = filled.Value<int>();
                var p1Val = p1.Value<int>();
                if (filledVal < p1Val)
                {
                    return ExecutionRecordActionTypeColor.Buy;
                }
                if (filledVal > p1Val)
                {
                    return ExecutionRecordActionTypeColor.Sell;
                }
            }
            return ExecutionRecordActionTypeColor.Normal;
        }
        #endregion
    }

    /// <summary>
    /// Only Order, SOOrder and SOFilled messages are shown in yellow; every other type, including
    /// unknown ones, is white.
    /// </summary>
    internal static class MessageColorConverter
    {
        public static ExecutionRecordMessageColor Convert(ActionType type)
        {
            switch (type)
            {
                case ActionType.Order:
                case ActionType.SOOrder:
                case ActionType.SOFilled:
                    return ExecutionRecordMessageColor.Yellow;
                default:
                    return ExecutionRecordMessageColor.White;
            }
        }
    }
}
