// Stand-in for the trading engine behind the host's IXSTradeDAQEngineProxyClient. It keeps the
// strategies it was told to run and the records of each run; it answers start/stop commands with
// the binary records the program parses (BrideMex.Common.BianryDataFormat, sequential layout)
// and XSATFrame queries (records, counts, run times, filled positions) from what it has recorded.
// It runs no scripts: fills happen when the caller reports one with ReportFill. State notices
// (start, symbol start, stop) go to the program but are not kept among a run's records.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Enums;
using BrideMex.Common.Trade;
using BrideMex.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace XSTradeEngine
{
    public class XSTradeDAQEngineProxyClient : IXSTradeDAQEngineProxyClient
    {
        private class Record
        {
            public DateTime ExecTime;
            public ActionType Action;
            public DateTime TriggerTime;
            public string SymbolID;
            public int EventSerialID;
            public byte[] Data;
        }

        private class Run
        {
            public string StrategyID;
            public long InstanceID;
            public DateTime ExecTime;
            public List<string> Symbols = new List<string>();
            public bool Running;
            public Dictionary<string, Tuple<int, double>> Positions = new Dictionary<string, Tuple<int, double>>();
        }

        private static readonly HashSet<ActionType> Notices = new HashSet<ActionType> { ActionType.ATStartUI, ActionType.SymbolInit, ActionType.ATStop, ActionType.StrategyStop, ActionType.Start };

        private readonly object _lock = new object();
        private readonly Dictionary<string, Run> _runs = new Dictionary<string, Run>();
        private readonly List<Record> _records = new List<Record>();
        private readonly Dictionary<string, List<DateTime>> _execTimes = new Dictionary<string, List<DateTime>>();
        private readonly object _deliverLock = new object();
        private int _serial = -1;
        private DAQEngineStatus _status = DAQEngineStatus.Connected;

        public event DataEvent DataNotify;

        public event StatusEvent StatusNotify;

        public event BinaryDataEvent BinaryDataNotify;

        /// <summary>Every command and query received, as sent.</summary>
        public List<string> Received { get; } = new List<string>();

        public DAQEngineStatus GetDAQEngineStatus() => _status;

        public void SetStatus(DAQEngineStatus status)
        {
            _status = status;
            StatusNotify?.Invoke(status);
        }

        public bool IsRunning(string strategyID)
        {
            lock (_lock)
            {
                return _runs.TryGetValue(strategyID, out var r) && r.Running;
            }
        }

        public bool SendData(string data)
        {
            if (_status == DAQEngineStatus.ConnectFail || _status == DAQEngineStatus.ErrorEixt)
            {
                return false;
            }
            JObject cmd;
            try
            {
                cmd = JObject.Parse(data);
            }
            catch (JsonException)
            {
                return false;
            }
            lock (_lock)
            {
                Received.Add(data);
            }
            // Answers go out after SendData returns, as from a separate process.
            Task.Run(() => Dispatch(cmd));
            return true;
        }

        private void Dispatch(JObject cmd)
        {
            if (cmd["XsatType"] != null)
            {
                Answer(cmd);
            }
            else if (cmd["Type"] != null)
            {
                var type = (XSATAction)cmd.Value<int>("Type");
                string id = cmd.Value<string>("StrategyID");
                if (type == XSATAction.Stop)
                {
                    StopRun(id, cmd.Value<string>("Reason"));
                }
                else if (type == XSATAction.Log)
                {
                    SendLogs(id, cmd.SelectToken("Extra.Logs") as JArray);
                }
                else if (type == XSATAction.AddSymbol)
                {
                    AddSymbols(id, cmd["Data"].Values<string>());
                }
                else if (type == XSATAction.StopSymbol)
                {
                    foreach (var symbol in cmd["Data"].Values<string>())
                    {
                        Send(id, ActionType.SymbolStop, symbol, new SymbolStop { Cause = cmd.Value<string>("Reason") });
                    }
                }
            }
            else if (cmd["Action"] != null)
            {
                int action = cmd.Value<int>("Action");
                if (action == (int)FrameAction.DeleteStrategyRecord)
                {
                    var ids = cmd.Value<string>("Strategies").Split(',');
                    lock (_lock)
                    {
                        foreach (var id in ids)
                        {
                            _execTimes.Remove(id);
                            _runs.Remove(id);
                        }
                        _records.RemoveAll(r => ids.Contains(StrategyOf(r)));
                    }
                }
                else if (action < (int)XSATAction.AddSymbol)
                {
                    StartRun(cmd);
                }
                else if (action == (int)XSATAction.Reset)
                {
                    ResetPositions(cmd);
                }
            }
        }

        private void StartRun(JObject cmd)
        {
            var data = cmd.Value<JObject>("Data");
            var run = new Run
            {
                StrategyID = data.Value<string>("ID"),
                InstanceID = cmd.Value<long>("InstanceID"),
                ExecTime = cmd.Value<DateTime>("StartTime")
            };
            var logs = cmd.SelectToken("Extra.Logs") as JArray;
            // A start that carries the program's start-failure record is only logged.
            bool failed = logs != null && logs.Any(l => l.Value<int>("ActionType") == (int)ActionType.Failed);
            run.Running = !failed;
            var symbols = data.SelectToken("TradeSetting.SymbolSetting");
            if (symbols != null)
            {
                run.Symbols = symbols.Values<string>().Where(s => !string.IsNullOrEmpty(s)).ToList();
            }
            lock (_lock)
            {
                _runs[run.StrategyID] = run;
                if (!_execTimes.TryGetValue(run.StrategyID, out var times))
                {
                    _execTimes[run.StrategyID] = times = new List<DateTime>();
                }
                times.Add(run.ExecTime);
            }
            SendLogs(run.StrategyID, logs);
            if (failed)
            {
                return;
            }
            Send(run.StrategyID, ActionType.ATStartUI, string.Empty, new ATStartUI());
            foreach (var symbol in run.Symbols)
            {
                Send(run.StrategyID, ActionType.SymbolInit, symbol, new SymbolInit());
            }
        }

        /// <summary>The program's own log lines become records of the strategy's run.</summary>
        private void SendLogs(string strategyID, JArray logs)
        {
            foreach (JObject log in logs ?? new JArray())
            {
                Send(strategyID, (ActionType)log.Value<int>("ActionType"), log.Value<string>("SymbolID"), null);
            }
        }

        /// <summary>Symbols added to a running strategy start as at its start.</summary>
        private void AddSymbols(string strategyID, IEnumerable<string> symbols)
        {
            var added = new List<string>();
            lock (_lock)
            {
                if (!_runs.TryGetValue(strategyID, out var run) || !run.Running)
                {
                    return;
                }
                added = symbols.Where(s => !string.IsNullOrEmpty(s) && !run.Symbols.Contains(s)).Distinct().ToList();
                run.Symbols.AddRange(added);
            }
            foreach (var symbol in added)
            {
                Send(strategyID, ActionType.SymbolInit, symbol, new SymbolInit());
            }
        }

        /// <summary>
        /// A running strategy's positions on the listed symbols become the given ones: the engine
        /// answers with the strategy's reset statement, each symbol starting from its new position.
        /// </summary>
        private void ResetPositions(JObject cmd)
        {
            string id = cmd.Value<string>("StrategyID");
            var symbols = cmd["Syms"].Values<string>().ToList();
            var positions = cmd["InitPositions"].Children<JObject>().ToList();
            var tail = new List<byte>();
            lock (_lock)
            {
                if (!_runs.TryGetValue(id, out var run) || !run.Running)
                {
                    return;
                }
                for (int i = 0; i < symbols.Count; i++)
                {
                    int qty = positions[i].Value<int>("Position");
                    double price = positions[i].Value<double>("Price");
                    run.Positions[symbols[i]] = Tuple.Create(qty, price);
                    tail.AddRange(Bytes(new SymbolProfitData { StrategyID = id, SymbolID = symbols[i], LotMultiplier = 1, InitPosition = qty, InitPositionPrice = price, Position = qty }));
                }
                var statement = new StrategyStatement
                {
                    StrategyID = id,
                    SymbolProfitCount = symbols.Count,
                    PositionCount_Long = run.Positions.Values.Count(p => p.Item1 > 0),
                    PositionCount_Short = run.Positions.Values.Count(p => p.Item1 < 0)
                };
                tail.InsertRange(0, Bytes(statement));
            }
            Send(id, ActionType.StrategyReset, string.Empty, null, tail.ToArray(), hasStrategyStatement: true);
        }

        private void StopRun(string strategyID, string reason)
        {
            var tail = new List<byte>();
            lock (_lock)
            {
                if (!_runs.TryGetValue(strategyID, out var run) || !run.Running)
                {
                    return;
                }
                run.Running = false;
                // The stop record carries the run's closing statement: each traded symbol with its
                // position; its deals went out with the fills.
                var statement = new StrategyStatement { StrategyID = strategyID, SymbolProfitCount = run.Positions.Count };
                tail.AddRange(Bytes(statement));
                foreach (var pos in run.Positions)
                {
                    tail.AddRange(Bytes(new SymbolProfitData { StrategyID = strategyID, SymbolID = pos.Key, LotMultiplier = 1, Position = pos.Value.Item1 }));
                }
            }
            Send(strategyID, ActionType.ATStop, string.Empty, new ATStop { Cause = reason ?? string.Empty }, tail.ToArray(), hasStrategyStatement: true);
            Send(strategyID, ActionType.StrategyStop, string.Empty, null);
        }

        /// <summary>
        /// The strategy's script filled qty (negative sells) at price: the fill record goes out
        /// with the symbol's statement and the strategy's profit statement.
        /// </summary>
        public void ReportFill(string strategyID, string symbol, int qty, double price)
        {
            Run run;
            Tuple<int, double> pos;
            lock (_lock)
            {
                run = _runs[strategyID];
                run.Positions.TryGetValue(symbol, out pos);
                int oldQty = pos?.Item1 ?? 0;
                double oldAvg = pos?.Item2 ?? 0;
                int newQty = oldQty + qty;
                double avg = newQty == 0 ? 0 : (Math.Sign(oldQty) == Math.Sign(qty) || oldQty == 0 ? (oldQty * oldAvg + qty * price) / newQty : oldAvg);
                pos = Tuple.Create(newQty, avg);
                run.Positions[symbol] = pos;
            }
            string time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            var filled = new SOFilled { BS = qty > 0 ? 0 : 1, Section = 3, IsInitPos = 0, Qty = qty, Price = price, DateTime = time, Label = string.Empty };
            var deal = new DealDetailData { Qty = qty, Price = price, Sec = 3, DealTime = time };
            var symbolStatement = new SymbolStatementData { StrategyID = strategyID, SymbolID = symbol, Position = pos.Item1, AveragePrice = pos.Item2 };
            var profit = new SymbolProfitData { StrategyID = strategyID, SymbolID = symbol, LotMultiplier = 1, Position = pos.Item1, DealCount = 1 };
            var statement = new StrategyStatement
            {
                StrategyID = strategyID,
                SymbolProfitCount = 1,
                QuantityBought = qty > 0 ? qty : 0,
                QuantitySold = qty < 0 ? -qty : 0,
                PositionCount_Long = pos.Item1 > 0 ? 1 : 0,
                PositionCount_Short = pos.Item1 < 0 ? 1 : 0
            };
            var tail = Bytes(symbolStatement).Concat(Bytes(statement)).Concat(Bytes(profit)).Concat(Bytes(deal)).ToArray();
            Send(strategyID, ActionType.SOFilled, symbol, filled, tail, hasSymbolStatement: true, hasStrategyStatement: true);
        }

        private void Send(string strategyID, ActionType action, string symbol, object record, byte[] tail = null, bool hasSymbolStatement = false, bool hasStrategyStatement = false)
        {
            byte[] payload = record == null ? new byte[0] : Bytes(record);
            Record rec;
            // Records go out one at a time, numbered in the order they are sent.
            lock (_deliverLock)
            {
                lock (_lock)
                {
                    _runs.TryGetValue(strategyID, out var run);
                    rec = new Record
                    {
                        ExecTime = run?.ExecTime ?? DateTime.Now,
                        Action = action,
                        TriggerTime = DateTime.Now,
                        SymbolID = symbol ?? string.Empty,
                        EventSerialID = ++_serial,
                        Data = payload
                    };
                    if (!Notices.Contains(action))
                    {
                        _records.Add(rec);
                        _strategyOf[rec] = strategyID;
                    }
                }
                var header = new ATResultData
                {
                    ActionType = (int)action,
                    StrategyID = strategyID,
                    SymbolID = rec.SymbolID,
                    TriggerTime = rec.TriggerTime.ToString("yyyy/MM/dd HH:mm:ss.fff"),
                    EventSerialID = rec.EventSerialID,
                    HasSymbolStatementData = hasSymbolStatement,
                    HasStrategyStatement = hasStrategyStatement
                };
                BinaryDataNotify?.Invoke(Bytes(header).Concat(payload).Concat(tail ?? new byte[0]).ToArray());
            }
        }

        private readonly Dictionary<Record, string> _strategyOf = new Dictionary<Record, string>();

        private string StrategyOf(Record r) => _strategyOf.TryGetValue(r, out var id) ? id : null;

        private void Answer(JObject frame)
        {
            var response = new JObject { ["Token"] = frame.Value<string>("Cookie") };
            var data = frame.Value<JObject>("Data") ?? new JObject();
            string id = data.Value<string>("StrategyId");
            lock (_lock)
            {
                switch (frame.Value<string>("Action"))
                {
                    case "SingleExecRecords":
                        var found = Query(id, data);
                        if (data.Value<string>("Order") == "DESC")
                        {
                            found.Reverse();
                        }
                        var page = found.Skip(data.Value<int?>("Index") ?? 0).Take(data.Value<int?>("Count") ?? int.MaxValue);
                        response["Records"] = new JArray(page.Select(r => new JObject
                        {
                            ["ActionType"] = (int)r.Action,
                            ["TriggerTime"] = r.TriggerTime,
                            ["SymbolID"] = r.SymbolID,
                            ["EventSerialID"] = r.EventSerialID,
                            ["Data"] = Convert.ToBase64String(r.Data)
                        }));
                        break;
                    case "SingleExecRecordsCount":
                        response["Count"] = Query(id, data).Count;
                        break;
                    case "StrategyExecTime":
                        response["ExecTimeList"] = new JArray((_execTimes.TryGetValue(id ?? string.Empty, out var times) ? times : new List<DateTime>()).Cast<object>().ToArray());
                        break;
                    case "StrategyFilledEntryRecords":
                        var positions = _runs.TryGetValue(id ?? string.Empty, out var run) ? run.Positions : new Dictionary<string, Tuple<int, double>>();
                        response["Records"] = new JArray(positions.Where(p => p.Value.Item1 != 0).Select(p => new JObject
                        {
                            ["SymbolID"] = p.Key,
                            ["Position"] = p.Value.Item1,
                            ["AvgPrice"] = p.Value.Item2,
                            ["Entry"] = run.ExecTime.ToString("yyyy/MM/dd HH:mm:ss.fff")
                        }));
                        break;
                    case "GetSize":
                        response["Size"] = _records.Sum(r => r.Data.Length);
                        break;
                    case "SetKeepDays":
                        // Records of runs started more than Days days ago are dropped.
                        var cutoff = DateTime.Now.AddDays(-frame.Value<int>("Days"));
                        _records.RemoveAll(r => r.ExecTime < cutoff);
                        foreach (var runTimes in _execTimes.Values)
                        {
                            runTimes.RemoveAll(t => t < cutoff);
                        }
                        break;
                    default:
                        break;
                }
            }
            DataNotify?.Invoke(XSTradeProxyNotifyType.ATServiceNotify, response.ToString(Formatting.None));
        }

        /// <summary>Records of the strategy's run at Dt, up to the filter's trigger time, in time order.</summary>
        private List<Record> Query(string strategyID, JObject data)
        {
            DateTime? dt = data["Dt"] == null ? (DateTime?)null : data.Value<DateTime>("Dt");
            var filter = data.Value<JObject>("Filter") ?? new JObject();
            var actions = (filter["Actions"] as JArray)?.Values<int>().ToList() ?? new List<int>();
            string keyword = filter.Value<string>("SymbolKeyword") ?? string.Empty;
            DateTime? until = filter["TriggerTime"] == null ? (DateTime?)null : filter.Value<DateTime>("TriggerTime");
            return _records.Where(r => StrategyOf(r) == strategyID
                    && (dt == null || r.ExecTime == dt.Value)
                    && (actions.Count == 0 || actions.Contains((int)r.Action))
                    && r.SymbolID.Contains(keyword)
                    && (until == null || r.TriggerTime <= until.Value))
                .OrderBy(r => r.TriggerTime).ThenBy(r => r.EventSerialID).ToList();
        }

        private static byte[] Bytes(object record)
        {
            int size = Marshal.SizeOf(record.GetType());
            var bytes = new byte[size];
            IntPtr p = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(record, p, false);
            Marshal.Copy(p, bytes, 0, size);
            Marshal.FreeHGlobal(p);
            return bytes;
        }
    }
}
