/*
 * Reads typed values out of one JSON server response. Parse wraps a JObject, and each getter looks
 * up its own top-level field (ExecTimeList, Records or Count), converts it and logs under
 * PARSE_FRAME on failure. Execution records and trade positions both come from the Records array.
 * Each is converted in parallel into a pre-sized list, and rows that failed conversion are then
 * dropped.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrideMex.Common;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.Trade;
using static BrideMex.Utilities.Logger.Logger;
using JalriLia.ExecutionRecord;

namespace JalriLia.XSATFrame.Server
{
    public class FrameParser
    {
        private JObject _resp;

        /// <summary>
        /// A null resp is accepted; every getter then takes its not-found path.
        /// </summary>
        public static FrameParser Parse(JObject resp)
        {
            return new FrameParser()
            {
                _resp = resp
            };
        }

        public bool GetExecTimeList(out List<DateTime> result)
        {
            if (_resp == null || !_resp.TryGetValue("ExecTimeList", out JToken t))
            {
                LogManager.Error("PARSE_FRAME", "field 'ExecTimeList' not found");
                result = null;
                return false;
            }

            try
            {
                // Falls into the catch if the token is not an array or an element cannot convert
                // to DateTime.
                result = t.Value<JArray>().ToObject<List<DateTime>>();
                return true;
            }
            catch (Exception ex)
            {
                LogManager.Error("PARSE_FRAME", "GetExecTimeList: parse json error");
                LogManager.Error("PARSE_FRAME", ex);
                result = null;
                return false;
            }
        }

        public bool GetExecRecords(out List<ExecutionRecordItem> result, out int count)
        {
            count = 0;
            if (_resp == null || !_resp.TryGetValue("Records", out JToken t))
            {
                LogManager.Error("PARSE_FRAME", "field 'Records' not found");
                result = null;
                return false;
            }

            try
            {
                JArray tokens = t.Value<JArray>();
                // count is the raw array length, taken before failed rows are removed. With 5
                // tokens of which 2 fail, count is 5 and result holds 3 items in their original
                // order.
                count = tokens.Count;
                // The list is pre-filled with nulls so each parallel iteration writes only its own
                // index. This keeps input order without locking, and any slot left null marks a
                // failed row.
                var ret = new List<ExecutionRecordItem>(new ExecutionRecordItem[tokens.Count]);
                // An exception in any iteration surfaces as an AggregateException, which the catch
                // handles by failing the whole call.
                Parallel.For(0, tokens.Count, (i) =>
                {
                    if (ExecutionRecordConverter.ToHistExecutionRecord(tokens[i].Value<JObject>(), out ExecutionRecordItem record))
                    {
                        // EventSerialID is taken from the raw token after conversion and
                        // overwrites the record's value only when the key is present.
                        if (tokens[i].Value<JObject>().TryGetValue("EventSerialID", out JToken j))
                        {
                            record.EventSerialID = j.Value<int>();
                        }

                        ret[i] = record;
                    }
                });
                ret.RemoveAll((o) => o == null);
                result = ret;
                return true;
            }
            catch (Exception ex)
            {
                LogManager.Error("PARSE_FRAME", "GetExecRecords: parse json error");
                LogManager.Error("PARSE_FRAME", ex);
                result = null;
                return false;
            }
        }

        public int GetExecRecordsCount()
        {
            if (_resp == null || !_resp.TryGetValue("Count", out JToken t))
            {
                LogManager.Error("PARSE_FRAME", "field 'Count' not found");
                return 0;
            }

            try
            {
                // Returns 0 when Count is missing or unparsable as well as when it really is 0, so
                // callers cannot tell these apart.
                return t.Value<int>();
            }
            catch (Exception ex)
            {
                LogManager.Error("PARSE_FRAME", "GetExecRecords: parse json error");
                LogManager.Error("PARSE_FRAME", ex);
                return 0;
            }
        }


        public List<TradePosition> GetTradePositions()
        {
            // Returns an empty list rather than null when Records is missing. There is no
            // try/catch, so a non-array Records or a bad field value throws to the caller.
            var ret = new List<TradePosition>();
            if (_resp == null || !_resp.TryGetValue("Records", out JToken t))
            {
                LogManager.Error("PARSE_FRAME", "field 'Count' not found");
                return ret;
            }
            JArray tokens = t.Value<JArray>();
            _ = tokens.Count;
            var result = new List<TradePosition>(new TradePosition[tokens.Count]);

            Parallel.For(0, tokens.Count, (i) =>
            {
                if (ToTradePosition(tokens[i].Value<JObject>(), out TradePosition tp))
                {
                    result[i] = tp;
                }
            });

            result.RemoveAll((o) => o == null);
            return result;
        }

        private bool ToTradePosition(JObject obj, out TradePosition tradePosition)
        {
            // FromLastExecution is set on every position built here. The keys SymbolID, Position,
            // AvgPrice and Entry are required in that order. The first missing one returns false,
            // and the caller then leaves that slot null, so the partly filled object is discarded.
            tradePosition = new TradePosition()
            {
                FromLastExecution = true
            };

            if (!obj.TryGetValue("SymbolID", out JToken t))
            {
                return false;
            }

            tradePosition.Symbol = t.Value<string>();

            if (!obj.TryGetValue("Position", out t))
            {
                return false;
            }

            tradePosition.Position = t.Value<int>();

            if (!obj.TryGetValue("AvgPrice", out t))
            {
                return false;
            }

            tradePosition.Price = t.Value<decimal>();

            if (!obj.TryGetValue("Entry", out t))
            {
                return false;
            }

            tradePosition.Entry = t.Value<string>();

            return true;
        }
    }
}
