/*
 * Sends strategy state, profit details, execution-record history, account lists, automated-trading
 * error alerts and trade-server connection changes to a mobile monitor, mostly through
 * XSATMonitor.SendMessageToMoblie with a command code. Login must run first. It creates the
 * monitor, the push-notification helpers and the record reader, and starts two timers. Error
 * records and trade-server messages are not sent when they arrive. ProcessATErrors and
 * ProcessTradeMessage buffer them under locks, and the two timer handlers drain those buffers
 * every 5000 ms. A reply too large for a fixed UTF-16 byte budget is split into numbered JSON
 * envelopes, and only the last envelope carries Complete 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrideMex.Common;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Enums;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.Trade;
using BrideMex.Common.XSTradeProfit;
using BrideMex.Interface;
using BrideMex.Interface.Manager;
using BrideMex.Utilities.Logger;
using JalriLia.ExecutionRecord;
using static BrideMex.Utilities.Logger.Logger;

namespace JalriLia.PushNotification
{
    /// <summary>
    /// Each public Process* method handles one incoming command or event. The private region builds
    /// the text payloads that those methods and the timer handlers send.
    /// </summary>
    public class PushNotificationManager
    {
        /// <summary>
        /// Created in Login. Until then it is null, so Mobile_SendMessage and the payload builders
        /// that call its Field and GetFormattedMessage methods need Login first.
        /// </summary>
        private MobilePushNotification _mobilePushNotification;
        /// <summary>
        /// Created in Login. XQAlert_PushNotification passes records straight to it.
        /// </summary>
        private XQAlertPushNotification _xqAlertPushNotification;
        /// <summary>
        /// Used only for the preference lookup in ProcessATErrors, which goes through ?. and so
        /// accepts a null value.
        /// </summary>
        private IXQAppInfoManager _xqAppMgr;
        /// <summary>
        /// Created in Login with the heartbeat interval. It is the send path for every monitor
        /// command issued in this class.
        /// </summary>
        private XSATMonitor _monitor;
        private IXQTradeHelperWrapper _tradeHelperWrapper;
        /// <summary>
        /// Opened for the requested strategy by each record-history request. The production and
        /// test history paths share this one reader.
        /// </summary>
        private ExecutionRecordReader _recordReader;
        /// <summary>
        /// Heartbeat period in milliseconds, handed to XSATMonitor in Login.
        /// </summary>
        private const int _heartbeat_interval = 15000;
        /// <summary>
        /// Budget for one outgoing payload, measured in UTF-16 bytes as Encoding.Unicode counts
        /// them. For example, a 10-character string uses 20 of these 3000 bytes.
        /// </summary>
        private const int RTMessageSize = 3000;
        /// <summary>
        /// Period of the error-flush timer in milliseconds.
        /// </summary>
        private const int _ATErrorSend_interval = 5000;
        private const int _tradeServerState_interval = 5000;
        /// <summary>
        /// Joins the strategy ID and the error message into an _ATErrorDict key. MakeATErrorList
        /// splits the key on this character again and needs exactly two parts back.
        /// </summary>
        private char _dictKeyDeli = ',';
        /// <summary>
        /// Separates formatted records inside a RecordHistory payload. Chunking splits on it, so a
        /// record is never cut between two parts.
        /// </summary>
        private char _recordHistoryDeli = '\x04';
        /// <summary>
        /// Separates per-symbol entries in a profit-detail payload. The fields inside one entry are
        /// separated by character 0x6 instead.
        /// </summary>
        private char _profitDeli = '\x05';
        /// <summary>
        /// Guards _ATErrorDict and _ATErrorQueue as a pair, because ProcessATErrors and the timer
        /// thread both change them.
        /// </summary>
        private Object _ATErrorLock = new Object();
        /// <summary>
        /// Guards _tradeServerStateDict between ProcessTradeMessage and the trade-server timer
        /// thread.
        /// </summary>
        private Object _tradeServerStateLock = new Object();
        /// <summary>
        /// Groups error records by key. Repeats of one message from one strategy therefore go out
        /// as one alert that lists many symbols.
        /// </summary>
        private Dictionary<string, List<ExecutionRecordItem>> _ATErrorDict;
        /// <summary>
        /// Collects trade messages per TSID during one timer period. The timer compares the first
        /// and last message of each list.
        /// </summary>
        private Dictionary<string, List<TradeMessage>> _tradeServerStateDict;

        /// <summary>
        /// Holds each key once, in first-arrival order, so groups are flushed oldest first. Every
        /// queued key has a dictionary entry, because both are added together and removed in the
        /// same locked pass.
        /// </summary>
        private Queue<string> _ATErrorQueue;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why both handlers
        /// take their lock before touching shared state.
        /// </summary>
        private System.Timers.Timer _ATErrorTimer;
        private System.Timers.Timer _tradeServerStateTimer;

        /// <summary>
        /// Only allocates the buffers and timers. Nothing runs until Login attaches the handlers
        /// and starts the timers.
        /// </summary>
        public PushNotificationManager()
        {
            _ATErrorDict = new Dictionary<string, List<ExecutionRecordItem>>();
            _ATErrorQueue = new Queue<string>();
            _ATErrorTimer = new System.Timers.Timer(_ATErrorSend_interval);

            _tradeServerStateDict = new Dictionary<string, List<TradeMessage>>();
            // Built with the same 5000 ms constant as the error timer, so both timers tick at that
            // rate.
            _tradeServerStateTimer = new System.Timers.Timer(_ATErrorSend_interval);
        }

        /// <summary>
        /// Methods that use _monitor, _mobilePushNotification or _recordReader without a null guard
        /// throw NullReferenceException if called before this. Only Monitor_Shutdown,
        /// Monitor_IsMonitoring and UpdateAccountList check for a missing dependency.
        /// </summary>
        public void Login(IXQAppInfoManager xqAppMgr, IXQTradeHelperWrapper XQTradeHelperWrapper)
        {
            _xqAppMgr = xqAppMgr;
            _mobilePushNotification = new MobilePushNotification(JalriLia.Instance);
            _xqAlertPushNotification = new XQAlertPushNotification(JalriLia.Instance);
            _monitor = new XSATMonitor(xqAppMgr, _heartbeat_interval);
            _tradeHelperWrapper = XQTradeHelperWrapper;
            _recordReader = new ExecutionRecordReader();

            // Each handler is attached before its timer starts, so the first tick already reaches
            // it.
            _ATErrorTimer.Elapsed += new ElapsedEventHandler(ATErrorTimer_Elapsed);
            _ATErrorTimer.Start();

            _tradeServerStateTimer.Elapsed += new ElapsedEventHandler(_tradeServerStateTimer_Elapsed);
            _tradeServerStateTimer.Start();
        }

        /// <summary>
        /// Stops both timers and the monitor. Buffered errors and trade messages stay in memory and
        /// are flushed once Login starts the timers again.
        /// </summary>
        public void LogOut()
        {
            _ATErrorTimer.Stop();
            _tradeServerStateTimer.Stop();
            _monitor.Off();
        }

        public bool Monitor_SendInitialize()
        {
            // Sends the Initialize command with an empty body and returns the monitor's success
            // flag unchanged.
            return _monitor.SendMessageToMoblie("", (int)MonitorCommands.Initialize);
        }

        public void Monitor_Shutdown()
        {
            // Uses ?. so it does nothing before Login.
            _monitor?.Off();

        }

        public bool Monitor_IsMonitoring()
        {
            // Returns false before Login, when no monitor exists yet.
            if (_monitor == null) return false;
            return _monitor.Monitoring;
        }

        public void Monitor_Launch()
        {
            // Needs Login first, because _monitor is used without a null check.
            _monitor.Launch();
        }

        public void UpdateAccountList()
        {
            // Returns silently before Login. Each account becomes one JSON object, and AccType
            // holds the enum's integer as a string, so type 2 is sent as "2".
            if (_tradeHelperWrapper == null) return;
            List<TradeAccountInfo> list = _tradeHelperWrapper.GetAccountList();
            JArray jArray = new JArray();
            foreach (TradeAccountInfo item in list)
            {
                int type = (int)item.AccountType;
                JObject jobject = new JObject
                {
                    { "TradeAccount", item.AccountID },
                    { "TSID", item.TSID },
                    { "AccType", type.ToString()},
                    { "AccDisplayName", item.AccountName },
                };
                jArray.Add(jobject);
            }
            // The array is wrapped under an AccountList key, so the body has the form
            // {"AccountList":[{...},{...}]}.
            JObject jbody = new JObject { { "AccountList", jArray } };
            _monitor.SendMessageToMoblie(JsonConvert.SerializeObject(jbody), (int)MonitorCommands.UpdateAccountList);
        }

        /// <summary>
        /// Adds up the strategy's per-symbol profit data and sends one UpdateStrategyState message.
        /// With no profit record, all four totals stay 0.
        /// </summary>
        public void UpdateState(XSTradeStrategy strategy)
        {
            StrategyProfit strategyProfit = JalriLia.Instance.ProfitManager.GetStrategyProfitRef(strategy.ID);

            int RealizeProfit = 0;
            int RealizeLoss = 0;
            int PositionLong = 0;
            int PositionShort = 0;

            if (strategyProfit != null && strategyProfit.SymbolProfitDetail != null)
            {
                foreach (var item in strategyProfit.SymbolProfitDetail)
                {
                    // Realized profit and loss are split by sign. Symbol values +100, -40 and +20
                    // give RealizeProfit 120 and RealizeLoss -40. Positions 3 and -2 likewise give
                    // PositionLong 3 and PositionShort -2.
                    int realizeProfitLoss = item.Value.ProfitData.RealtimeFilled;
                    if (realizeProfitLoss >= 0)
                        RealizeProfit += realizeProfitLoss;
                    else
                        RealizeLoss += realizeProfitLoss;

                    int position = item.Value.ProfitData.Position;
                    if (position >= 0)
                        PositionLong += position;
                    else
                        PositionShort += position;
                }
            }

            // Convert.ToInt32 below rounds this decimal to the nearest integer, with ties going to
            // the even value, so 2.5 is sent as 2 and 3.5 as 4.
            decimal day_profit = JalriLia.Instance.ProfitManager.GetStrategyDayProfit(strategy.ID);
            string tradeAccountString = "";
            // When the account is not logged in, its name is wrapped in a resource format string,
            // so the mobile side can show that state.
            if (JalriLia.Instance.XQTradeHelperWrapper.IsTradeAccountsLogin(strategy.TradeParameter.Account.AccountID))
            {
                tradeAccountString = strategy.TradeParameter.Account.AccountName;
            }
            else
            {
                tradeAccountString = String.Format(Properties.Resource.TradeAccountNotLoginFormat, strategy.TradeParameter.Account.AccountName);
            }
            try
            {
                // Real-deal accounts get the full state, including the account text. Other
                // accounts get the variant that takes no account string.
                if (strategy.TradeParameter.Account.EnableRealDeal)
                {
                    _monitor.SendMessageToMoblie(strategy.StateJsonString(Convert.ToInt32(day_profit), PositionLong, PositionShort, RealizeProfit, RealizeLoss, tradeAccountString), (int)MonitorCommands.UpdateStrategyState);
                }
                else
                {
                    _monitor.SendMessageToMoblie(strategy.StateJsonStringNotRealDeal(Convert.ToInt32(day_profit), PositionLong, PositionShort, RealizeProfit, RealizeLoss), (int)MonitorCommands.UpdateStrategyState);
                }
            }
            catch (Exception e)
            {
                // The failure is logged with the strategy ID and profit and is not rethrown, so
                // the caller keeps running.
                LogManager.Error(e);
                LogManager.Error($"[SendMessageToMobile] StrategyID={strategy.ID}, Profit={day_profit}");
            }
        }

        /// <summary>
        /// Buffers error records for later alerting and sends nothing itself. Only strategies with
        /// push enabled and a push target of XQAlertContent or All are buffered.
        /// ATErrorTimer_Elapsed sends them later.
        /// </summary>
        public void ProcessATErrors(string strategyID, List<ExecutionRecordItem> items)
        {
            XSTradeStrategy strategy = JalriLia.Instance.GetClonedStrategy(strategyID);
            if (strategy == null) return;
            if (!strategy.IsPush || (strategy.PushTarget != PushTarget.XQAlertContent && strategy.PushTarget != PushTarget.All)) return;

            lock (_ATErrorLock)
            {
                foreach (ExecutionRecordItem item in items)
                {
                    // Only GeneralAT, SymbolError and ChangeCover records count here. Any other
                    // type is ignored.
                    if (IsATError(item.Type))
                    {
                        if (IsRaiseRumtimeError(item))
                        {
                            // A runtime-error record, as IsRaiseRumtimeError defines it, is
                            // dropped when the system preference reads "0". A missing app manager
                            // yields null, which is not "0", so the record is kept.
                            if (_xqAppMgr?.GetXQSysParam("szKey_Preference_PushRaiseRuntimeErrorAT") == "0") continue;
                        }
                        // Example: strategy S1 logging the same message twice yields one key
                        // "S1,<message>". That key is queued once and its list holds two items.
                        string key = strategyID + _dictKeyDeli + item.Message;
                        if (!_ATErrorDict.ContainsKey(key))
                        {
                            _ATErrorDict.Add(key, new List<ExecutionRecordItem>());
                            _ATErrorQueue.Enqueue(key);
                        }
                        _ATErrorDict[key].Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Answers a profit-detail request. The command must contain ID and Timestamp, while the
        /// reply spells its key TimeStamp. On a missing field the command is logged and nothing is
        /// sent.
        /// </summary>
        public void ProcessStrategyDetailCmd(JObject cmd)
        {
            LogManager.Info("ProcessStrategyDetailCmd");
            JToken temp;
            if (!cmd.TryGetValue("ID", out temp))
            {
                LogManager.Error("Unknow RT command: ", cmd.ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[0]));
                return;
            }
            string id = temp.Value<string>();
            if (!cmd.TryGetValue("Timestamp", out temp))
            {
                LogManager.Error("Unknow RT command: ", cmd.ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[0]));
                return;
            }
            string timeStamp = temp.Value<string>();

            JObject staticObj = new JObject
            {
                { "ID", id },
                { "TimeStamp", timeStamp },
                { "Seq", 0 },
                { "Complete", 0 },
                { "Profits", "" }
            };
            // The size of an envelope with an empty Profits value is taken off the budget. If that
            // envelope serializes to 70 characters, it costs 140 bytes and leaves 2860 bytes, or
            // 1430 characters, for the profit text.
            int maxSize = RTMessageSize - Encoding.Unicode.GetByteCount(JsonConvert.SerializeObject(staticObj));
            string profits = MakeStrategyDetailProfitString(id);

            LogManager.Info("ProcessStrategyDetailCmd : MakeStrategyDetailProfitString");

            // The text fits in one message. Seq 0 together with Complete 1 tells the receiver that
            // no more parts follow.
            if (Encoding.Unicode.GetByteCount(profits) < maxSize)
            {
                JObject jbody = new JObject
                {
                    { "ID", id },
                    { "TimeStamp", timeStamp },
                    { "Seq", 0 },
                    { "Complete", 1 },
                    { "Profits", profits }
                };

                LogManager.Info("ProcessStrategyDetailCmd : SendMessageToMoblie 0");
                _monitor.SendMessageToMoblie(JsonConvert.SerializeObject(jbody), (int)MonitorCommands.UpdateStrategyDetailRT);
            }
            else
            {
                // Otherwise the entries are packed whole. Splitting on the entry separator keeps
                // each symbol's fields together in one part.
                string[] splitLines = profits.Split(_profitDeli);
                int seq = 0;
                string tempProfitString = string.Empty;
                for (int i = 0; i < splitLines.Length; i++)
                {
                    var obj = new JObject
                    {
                        { "ID", id },
                        { "TimeStamp", timeStamp },
                        { "Seq", seq },
                        { "Complete", 0 },
                        { "Profits", tempProfitString }
                    };
                    // The limit is recomputed for the envelope as it would be sent now, holding
                    // the current buffer and Seq. If the next entry does not fit, that envelope
                    // goes out with Complete 0, Seq goes up by one and the buffer starts over.
                    maxSize = RTMessageSize - Encoding.Unicode.GetByteCount(JsonConvert.SerializeObject(obj));
                    if (Encoding.Unicode.GetByteCount(tempProfitString) + Encoding.Unicode.GetByteCount(splitLines[i]) > maxSize)
                    {
                        _monitor.SendMessageToMoblie(JsonConvert.SerializeObject(obj), (int)MonitorCommands.UpdateStrategyDetailRT);
                        seq++;
                        tempProfitString = string.Empty;

                    }
                    // The separator is added only between entries, so a part never begins with
                    // one.
                    if (tempProfitString == string.Empty)
                    {
                        tempProfitString += splitLines[i];
                    }
                    else
                    {
                        tempProfitString += _profitDeli + splitLines[i];
                    }
                }
                // The remaining buffer is sent as the final part with Complete 1. The receiver
                // therefore sees Seq 0 to n, and only part n is complete.
                var lastObj = new JObject
                {
                    { "ID", id },
                    { "TimeStamp", timeStamp },
                    { "Seq", seq },
                    { "Complete", 1 },
                    { "Profits", tempProfitString }
                };

                LogManager.Info("ProcessStrategyDetailCmd : SendMessageToMoblie last");
                _monitor.SendMessageToMoblie(JsonConvert.SerializeObject(lastObj), (int)MonitorCommands.UpdateStrategyDetailRT);
            }
        }

        /// <summary>
        /// Declared async void, so the caller regains control at the first await and cannot observe
        /// completion. The file reads run on the thread pool through Task.Run.
        /// </summary>
        public async void ProcessRecordHistoryCmd(JObject cmd)
        {
            LogManager.Info("ProcessRecordHistoryCmd");
            JToken temp;
            if (!cmd.TryGetValue("ID", out temp))
            {
                LogManager.Error("Unknow RT command: ", cmd.ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[0]));
                return;
            }
            string id = temp.Value<string>();
            if (!cmd.TryGetValue("Timestamp", out temp))
            {
                LogManager.Error("Unknow RT command: ", cmd.ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[0]));
                return;
            }
            string timeStamp = temp.Value<string>();

            // A strategy that cannot be found gives null, and null == -1 is false, so the request
            // goes on. Only an explicit -1 stops it.
            long? lastInstanceID = JalriLia.Instance.GetClonedStrategy(id)?.LastInstanceID;
            if (lastInstanceID == -1)
            {
                LogManager.Info("ProcessRecordHistoryCmd LastInstanceID == -1");
                return;
            }

            // Opens the record store of the requested strategy before the two reads below.
            if (_recordReader != null) _recordReader.OpenRead(id);

            DateTime.TryParse(timeStamp, out DateTime checkPoint);
            List<ExecutionRecordItem> itemLists = new List<ExecutionRecordItem>();
            // execTime starts at the current time, and GetLastExecTime overwrites it through its
            // out parameter.
            DateTime execTime = DateTime.Now;

            await Task.Run(() =>
            {
                // This return leaves only the lambda. The method still fetches records from
                // whatever execTime holds afterwards.
                if (!_recordReader.GetLastExecTime(out execTime))
                {
                    LogManager.Error("ProcessRecordHistoryCmd : GetLastExecTime");
                    return;
                }
            });

            await Task.Run(() =>
            {
                // Reads every record from the last execution time up to now, in ascending
                // trigger-time order, with no count limit. A null result leaves itemLists null,
                // and MakeRecordListString turns that into an empty string.
                itemLists = _recordReader.FetchRangeByTriggerTime(execTime, DateTime.Now, int.MaxValue, ExecutionRecordOrdering.TriggerTimeAsc, new SearchCondition(), out _)?.ToList();
                if (itemLists == null)
                {
                    LogManager.Error("ProcessRecordHistoryCmd : FetchRangeByTriggerTime list null");
                    return;
                }
            });

            JObject staticObj = new JObject
            {
                { "ID", id },
                { "TimeStamp", timeStamp },
                { "Seq", 0 },
                { "Complete", 0 },
                { "Records", "" }
            };
            int maxSize = RTMessageSize - Encoding.Unicode.GetByteCount(JsonConvert.SerializeObject(staticObj));
            // Each item is formatted by the mobile helper, and the results are joined with
            // _recordHistoryDeli, which is the separator the split below relies on.
            string records = MakeRecordListString(id, itemLists);

            LogManager.Info("ProcessRecordHistoryCmd : MakeRecordListString");

            // Same packing scheme as ProcessStrategyDetailCmd, but split on the record separator
            // and sent under the RecordHistory command.
            if (Encoding.Unicode.GetByteCount(records) < maxSize)
            {
                JObject jbody = new JObject
                {
                    { "ID", id },
                    { "TimeStamp", timeStamp },
                    { "Seq", 0 },
                    { "Complete", 1 },
                    { "Records", records }
                };

                LogManager.Info("ProcessRecordHistoryCmd : SendMessageToMoblie 0");
                _monitor.SendMessageToMoblie(JsonConvert.SerializeObject(jbody), (int)MonitorCommands.RecordHistory);
            }
            else
            {
                string[] splitLines = records.Split(_recordHistoryDeli);
                int seq = 0;
                string tempRecordString = string.Empty;
                for (int i = 0; i < splitLines.Length; i++)
                {
                    var obj = new JObject
                    {
                        { "ID", id },
                        { "TimeStamp", timeStamp },
                        { "Seq", seq },
                        { "Complete", 0 },
                        { "Records", tempRecordString }
                    };
                    maxSize = RTMessageSize - Encoding.Unicode.GetByteCount(JsonConvert.SerializeObject(obj));
                    // The fit test adds a fixed 4 bytes to the sum before comparing it with the
                    // recomputed limit.
                    if (Encoding.Unicode.GetByteCount(tempRecordString) + 4 + Encoding.Unicode.GetByteCount(splitLines[i]) > maxSize)
                    {
                        _monitor.SendMessageToMoblie(JsonConvert.SerializeObject(obj), (int)MonitorCommands.RecordHistory);
                        seq++;
                        tempRecordString = string.Empty;

                    }
                    if (tempRecordString == string.Empty)
                    {
                        tempRecordString += splitLines[i];
                    }
                    else
                    {
                        tempRecordString += _recordHistoryDeli + splitLines[i];
                    }
                }
                var lastObj = new JObject
                {
                    { "ID", id },
                    { "TimeStamp", timeStamp },
                    { "Seq", seq },
                    { "Complete", 1 },
                    { "Records", tempRecordString }
                };

                LogManager.Info("ProcessRecordHistoryCmd : SendMessageToMoblie last");
                _monitor.SendMessageToMoblie(JsonConvert.SerializeObject(lastObj), (int)MonitorCommands.RecordHistory);
            }
        }

        /// <summary>
        /// Ignores the command's contents and resends the whole account list.
        /// </summary>
        public void ProcessAccountListCmd(JObject cmd)
        {
            LogManager.Info("ProcessAccountListCmd");
            UpdateAccountList();
        }

        /// <summary>
        /// Does nothing unless some strategy is executing. Otherwise it logs the event for each
        /// affected strategy and buffers the message for the trade-server timer.
        /// </summary>
        public void ProcessTradeMessage(TradeMessage tradeMessage)
        {
            List<string> listRT = JalriLia.Instance.GetExecutingList(false);

            if (listRT == null || listRT.Count == 0) return;

            // ActionMsg is set on the passed-in message itself from resources, for disconnect and
            // reconnect only. Any other status keeps its existing text.
            if (tradeMessage.Status == (int)TradeServerStatus.ATDisconnect)
            {
                tradeMessage.ActionMsg = Properties.Resource.ActionType_ATTradeDisconnect;
            }
            else if (tradeMessage.Status == (int)TradeServerStatus.ATReconnect)
            {
                tradeMessage.ActionMsg = Properties.Resource.ActionType_ATTradeReconnect;
            }

            // strategyIDList is rebuilt on the message object. The timer later sends only to the
            // IDs in the last message of each TSID.
            tradeMessage.strategyIDList = new List<string>();
            bool finde = true;
            foreach (var stratID in listRT)
            {
                var realStrategy = JalriLia.Instance.GetClonedStrategy(stratID);
                // A strategy matches only when both its TSID and its account ID equal those of the
                // message.
                if (realStrategy != null && realStrategy.TradeParameter.Account.TSID == tradeMessage.TSID && realStrategy.TradeParameter.Account.AccountID == tradeMessage.AccountID)
                {
                    finde = false;
                    tradeMessage.strategyIDList.Add(stratID);

                    Executer executer = JalriLia.Instance.GetExecuter(stratID);
                    if (executer != null)
                    {
                        // For a matching strategy with an executer, a disconnect or reconnect is
                        // written both as a custom log line and as an execution record. A
                        // reconnect carries an empty message.
                        if (tradeMessage.Status == (int)TradeServerStatus.ATDisconnect)
                        {
                            ExecutionRecordItem cusLog = new ExecutionRecordItem
                            {
                                TriggerTime = DateTime.Now,
                                Type = ActionType.TradeServerStateATDisconnect,
                                TypeString = Properties.Resource.ActionType_ATTradeDisconnect,
                                Message = Properties.Resource.ATTradeDisconnect
                            };

                            executer.SendCustomLogs(cusLog);

                            JalriLia.Instance.AddCustomExecutionRecord(
                                cusLog.TriggerTime,
                                cusLog.Symbol,
                                realStrategy.ID,
                                cusLog.Type,
                                cusLog.Message);
                        }
                        else if (tradeMessage.Status == (int)TradeServerStatus.ATReconnect)
                        {
                            ExecutionRecordItem cusLog = new ExecutionRecordItem
                            {
                                TriggerTime = DateTime.Now,
                                Type = ActionType.TradeServerStateATReconnect,
                                TypeString = Properties.Resource.ActionType_ATTradeReconnect,
                                Message = ""
                            };

                            executer.SendCustomLogs(cusLog);

                            JalriLia.Instance.AddCustomExecutionRecord(
                                cusLog.TriggerTime,
                                cusLog.Symbol,
                                realStrategy.ID,
                                cusLog.Type,
                                cusLog.Message);
                        }
                    }
                }
            }
            // finde stays true when no strategy matched, and then the message is not buffered.
            if (finde) return;

            lock (_tradeServerStateLock)
            {
                // Messages are grouped by TSID in arrival order, so the timer can compare the
                // first and last of each group.
                if (_tradeServerStateDict.ContainsKey(tradeMessage.TSID) == false)
                {
                    _tradeServerStateDict.Add(tradeMessage.TSID, new List<TradeMessage>());
                }
                _tradeServerStateDict[tradeMessage.TSID].Add(tradeMessage);
            }
        }

        /// <summary>
        /// Passes the records straight to the mobile helper created in Login.
        /// </summary>
        public void Mobile_SendMessage(string strategyId, List<ExecutionRecordItem> records)
        {
            _mobilePushNotification.SendMessage(strategyId, records);
        }

        /// <summary>
        /// Passes the records straight to the alert helper created in Login.
        /// </summary>
        public void XQAlert_PushNotification(string strategyID, List<ExecutionRecordItem> records)
        {
            _xqAlertPushNotification.PushToXQAlert(strategyID, records);
        }

        #region 私有方法
        /// <summary>
        /// Runs on the timer thread every 5000 ms and flushes the buffered error groups oldest
        /// first. A group may need several messages.
        /// </summary>
        private void ATErrorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_ATErrorLock)
            {
                int times = 0;
                // The queue is only read inside this foreach, because dequeuing while enumerating
                // would throw InvalidOperationException. Sent keys are counted here and dequeued
                // afterwards.
                foreach (string dictKey in _ATErrorQueue)
                {
                    if (_ATErrorDict.ContainsKey(dictKey))
                    {
                        var strList = MakeATErrorList(dictKey);
                        bool isOK = true;
                        foreach (var str in strList)
                        {
                            if (!_monitor.SendMessageToMoblie(str, (int)MonitorCommands.ATOnError))
                            {
                                isOK = false;
                                break;
                            }
                            // The entry is removed only after every part has sent, so a failed
                            // part leaves the key and its items in place for the next tick.
                        }
                        // Stopping at the first failed key keeps the sent keys at the front of the
                        // queue. With keys A, B and C where B fails, times is 1 and only A is
                        // dequeued.
                        if (!isOK) break;
                        _ATErrorDict.Remove(dictKey);
                        times++;
                    }
                }

                while (times > 0)
                {
                    _ATErrorQueue.Dequeue();
                    times--;
                }
            }
        }

        /// <summary>
        /// Sends at most one state change per TSID per tick, to each qualifying strategy, and then
        /// empties the buffer.
        /// </summary>
        private void _tradeServerStateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_tradeServerStateLock)
            {
                List<string> listRT = JalriLia.Instance.GetExecutingList(false);
                // With nothing executing, the handler returns before Clear, so the buffered
                // messages wait for a later tick.
                if (listRT == null || listRT.Count == 0) return;

                foreach (var TSID in _tradeServerStateDict.Keys)
                {
                    var TSList = _tradeServerStateDict[TSID];
                    TradeMessage firstMsg = TSList[0];
                    TradeMessage lastMsg = TSList[TSList.Count - 1];

                    // Changes that cancel out are not reported. A disconnect then a reconnect
                    // within one tick differ from first to last and send nothing. Disconnect,
                    // reconnect, disconnect sends the final disconnect. A single message is
                    // reported on its own.
                    if (firstMsg.Status == lastMsg.Status || TSList.Count <= 1)
                    {
                        string TSName = lastMsg.TSName;
                        DateTime Time = lastMsg.Time;
                        int Status = (int)lastMsg.Status;
                        string ActionMsg = lastMsg.ActionMsg;
                        string Message = "";
                        // Only a disconnect gets message text. Every other status sends an empty
                        // Message.
                        if (Status == (int)TradeServerStatus.ATDisconnect)
                        {
                            Message = Properties.Resource.ATTradeDisconnect;
                        }

                        foreach (var strategyId in lastMsg.strategyIDList)
                        {
                            XSTradeStrategy s = JalriLia.Instance.GetClonedStrategy(strategyId);

                            // Push settings are read from a fresh clone at send time, not when the
                            // message arrived.
                            if (s != null && s.IsPush && (s.PushTarget == PushTarget.XQAlertContent || s.PushTarget == PushTarget.All))
                            {
                                string Name = s.Name;
                                //具體到XQAlert/Mobile的格式在該模組管理
                                string strPushMsg = new StringBuilder()
                                    .Append(_mobilePushNotification.Field("TSID", TSID))
                                    .Append(_mobilePushNotification.Field("TSName", TSName))
                                    .Append(_mobilePushNotification.Field("ID", strategyId))
                                    .Append(_mobilePushNotification.Field("Name", Name))
                                    .Append(_mobilePushNotification.Field("DateTime", Time))
                                    .Append(_mobilePushNotification.Field("Status", Status))
                                    .Append(_mobilePushNotification.Field("ActionMsg", ActionMsg))
                                    .Append(_mobilePushNotification.Field("Message", Message))
                                    .ToString();

                                // The send result is not checked, and Clear below removes the
                                // message whether or not it went out.
                                _monitor.SendMessageToMoblie(strPushMsg, (int)MonitorCommands.TradeServerStateChange);
                            }
                        }

                    }
                }
                _tradeServerStateDict.Clear();
            }
        }

        /// <summary>
        /// Builds one or more alert texts for a grouped key. Every text has the same header fields
        /// and carries a share of the key's symbol list.
        /// </summary>
        private List<string> MakeATErrorList(string key)
        {
            // **Symbols內使用的分隔符號
            // Cell: ';'
            // Field: '|'
            char strSplit = ';';

            var result = new List<string>();

            // If the strategy ID or the message contains a comma, the split gives more than two
            // parts. No texts are built, and the timer then counts the key as sent.
            string[] args = key.Split(_dictKeyDeli);
            if (args.Length != 2) return result;

            string strategyID = args[0];
            string messageArg = args[1];
            XSTradeStrategy strategy = JalriLia.Instance.GetClonedStrategy(strategyID);
            if (strategy == null) return result;

            // An empty list for the key yields no messages. The caller then counts the key as sent
            // and removes it from both the queue and the dictionary.
            if (_ATErrorDict[key].FirstOrDefault() == null) return result;
            // Only the first item's Type and TypeString are used, for the whole group.
            ActionType type = _ATErrorDict[key].First().Type;
            string typeMsg = _ATErrorDict[key].First().TypeString;

            // DateTime is the build time, not a trigger time. The header stays in sbBasic so that
            // each earlier part can copy it.
            var sbBasic = new StringBuilder()
                .Append(_mobilePushNotification.Field("ID", strategy.ID))
                .Append(_mobilePushNotification.Field("Name", strategy.Name))
                .Append(_mobilePushNotification.Field("DateTime", DateTime.Now))
                .Append(_mobilePushNotification.Field("AppLang", "TW"))
                .Append(_mobilePushNotification.Field("ActionType", (int)type))
                .Append(_mobilePushNotification.Field("ActionMsg", typeMsg))
                .Append(_mobilePushNotification.Field("Message", messageArg));
            // The budget left after the header applies to the Symbols list only, and the length of
            // the Symbols field wrapper is not included.
            int maxSize = RTMessageSize - Encoding.Unicode.GetByteCount(sbBasic.ToString());
            string tempATErrList = string.Empty;
            foreach (ExecutionRecordItem item in _ATErrorDict[key])
            {
                string strSymbol = item.Symbol;
                string strTriggerTime = item.TriggerTime.ToString("HHmmss");
                // Each entry joins the symbol and its 24-hour trigger time with '|'. Symbol ABC at
                // 09:05:03 gives "ABC|090503", and an empty symbol gives an empty entry.
                string fieldData = strSymbol.Length > 0 ? strSymbol + "|" + strTriggerTime : string.Empty;

                // If the next entry would push the list past the budget, the header copy plus the
                // current list becomes one text and the list starts over.
                if (Encoding.Unicode.GetByteCount(tempATErrList) + Encoding.Unicode.GetByteCount(fieldData) > maxSize)
                {
                    //具體到XQAlert/Mobile的格式在該模組管理
                    string strPushMsg = new StringBuilder(sbBasic.ToString())
                        .Append(_mobilePushNotification.Field("Symbols", tempATErrList))
                        .ToString();
                    result.Add(strPushMsg);

                    tempATErrList = string.Empty;
                }

                // ';' goes only between entries, so each part's list starts with an entry.
                if (tempATErrList == string.Empty)
                {
                    tempATErrList += fieldData;
                }
                else
                {
                    tempATErrList += strSplit + fieldData;
                }
            }

            //具體到XQAlert/Mobile的格式在該模組管理
            string strMsg = sbBasic
                .Append(_mobilePushNotification.Field("Symbols", tempATErrList))
                .ToString();
            // The last part appends Symbols to sbBasic itself, since that is the builder's final
            // use. This part is added even when the list is empty.
            result.Add(strMsg);

            return result;
        }

        /// <summary>
        /// Returns an empty string when the strategy has no profit data. Otherwise each symbol
        /// entry holds symbol, state, position, realized and unrealized profit or loss, joined by
        /// character 0x6, and entries are joined by _profitDeli.
        /// </summary>
        private string MakeStrategyDetailProfitString(string strategyID)
        {
            string profits = string.Empty;
            StrategyProfit strategyProfit = JalriLia.Instance.ProfitManager.GetStrategyProfitRef(strategyID);

            if (strategyProfit == null || strategyProfit.SymbolProfitDetail == null)
            {
                return profits;
            }

            foreach (var item in strategyProfit.SymbolProfitDetail)
            {
                string symbol = item.Key;
                Int16 symbolState = (Int16)item.Value.State;
                int position = item.Value.ProfitData.Position;
                int realizeProfitLoss = item.Value.ProfitData.RealtimeFilled;
                double unrealizeProfitLoss = (double)item.Value.SectionCProfit;

                if (profits != string.Empty)
                {
                    profits += _profitDeli;
                }

                // Example: symbol A with state 1, position 2, realized -30 and unrealized 12.5
                // becomes A, 1, 2, -30 and 12.5 with a 0x6 character between each pair.
                profits += symbol + (char)0x6 + symbolState.ToString("G") + (char)0x6 + position.ToString("G") + (char)0x6 + realizeProfitLoss.ToString("G") + (char)0x6 + unrealizeProfitLoss.ToString("G");
            }

            return profits;
        }

        /// <summary>
        /// Formats each record through the mobile helper and joins the results with
        /// _recordHistoryDeli. Records that format to an empty string are skipped, and null input
        /// gives an empty string.
        /// </summary>
        private string MakeRecordListString(string id, List<ExecutionRecordItem> itemLists)
        {
            string recordList = string.Empty;

            if (itemLists == null) return recordList;

            foreach (ExecutionRecordItem item in itemLists)
            {

                string msg = _mobilePushNotification.GetFormattedMessage(id, JalriLia.Instance.GetStrategyName(id), item);
                if (msg == string.Empty) continue;

                if (recordList == string.Empty)
                {
                    recordList = msg;
                }
                else
                {
                    recordList += _recordHistoryDeli + msg;
                }
            }

            return recordList;
        }

        /// <summary>
        /// True for GeneralAT, SymbolError and ChangeCover, and false for every other type.
        /// </summary>
        private bool IsATError(ActionType actionType)
        {
            switch (actionType)
            {
                case ActionType.GeneralAT:
                    return true;
                case ActionType.SymbolError:
                    return true;
                case ActionType.ChangeCover:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for a SymbolError record whose RecordData, cast to SymbolError, has ErrCode
        /// 1301. A failed cast or access is caught, logged and reported as false.
        /// </summary>
        public bool IsRaiseRumtimeError(ExecutionRecordItem item)
        {
            try
            {
                if (item.Type != ActionType.SymbolError) return false;
                if (((SymbolError)item.RecordData).ErrCode  == 1301)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                LogManager.Error("IsRaiseRumtimeError failed");
                return false;
            }
        }

#endregion

#region Mobile疑難排解工具

        /// <summary>
        /// Runs the real send first. It then rebuilds the same envelopes and returns them as one
        /// string of JSON objects placed side by side, so the split can be inspected.
        /// </summary>
        public string RTStrategyDetailCmdTest(JObject cmd)
        {
            ProcessStrategyDetailCmd(cmd);

            string result = string.Empty;
            JToken temp;
            if (!cmd.TryGetValue("ID", out temp))
            {
                LogManager.Error("Unknow RT command: ", cmd.ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[0]));
                return string.Empty;
            }
            string id = temp.Value<string>();
            if (!cmd.TryGetValue("Timestamp", out temp))
            {
                LogManager.Error("Unknow RT command: ", cmd.ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[0]));
                return string.Empty;
            }
            string timeStamp = temp.Value<string>();
            JObject staticObj = new JObject
            {
                { "ID", id },
                { "TimeStamp", timeStamp },
                { "Seq", 0 },
                { "Complete", 0 },
                { "Profits", "" }
            };
            int maxSize = RTMessageSize - Encoding.Unicode.GetByteCount(JsonConvert.SerializeObject(staticObj));
            string profits = MakeStrategyDetailProfitString(id);
            if (Encoding.Unicode.GetByteCount(profits) < maxSize)
            {
                JObject jbody = new JObject
                {
                    { "ID", id },
                    { "TimeStamp", timeStamp },
                    { "Seq", 0 },
                    { "Complete", 1 },
                    { "Profits", profits }
                };
                result += JsonConvert.SerializeObject(jbody);
            }
            else
            {
                // Splits on the literal 0x5 character, the same value as _profitDeli.
                string[] splitLines = profits.Split('\x05');
                int seq = 0;
                string tempProfitString = string.Empty;
                for (int i = 0; i < splitLines.Length; i++)
                {
                    var obj = new JObject
                    {
                        { "ID", id },
                        { "TimeStamp", timeStamp },
                        { "Seq", seq },
                        { "Complete", 0 },
                        { "Profits", tempProfitString }
                    };
                    maxSize = RTMessageSize - Encoding.Unicode.GetByteCount(JsonConvert.SerializeObject(obj));
                    if (Encoding.Unicode.GetByteCount(tempProfitString) + Encoding.Unicode.GetByteCount(splitLines[i]) > maxSize)
                    {
                        result += JsonConvert.SerializeObject(obj);
                        seq++;
                        tempProfitString = string.Empty;

                    }
                    if (tempProfitString == string.Empty)
                    {
                        tempProfitString += splitLines[i];
                    }
                    else
                    {
                        tempProfitString += '\x05' + splitLines[i];
                    }
                }
                var lastObj = new JObject
                {
                    { "ID", id },
                    { "TimeStamp", timeStamp },
                    { "Seq", seq },
                    { "Complete", 1 },
                    { "Profits", tempProfitString }
                };
                result += JsonConvert.SerializeObject(lastObj);
            }

            return result;
        }

        /// <summary>
        /// Starts the real history send without awaiting it, then repeats the read and packing, and
        /// returns the envelopes as concatenated JSON. Both paths use the shared _recordReader.
        /// </summary>
        public async Task<string> RTRecordHistoryTest(JObject cmd)
        {
            ProcessRecordHistoryCmd(cmd);

            string result = string.Empty;
            JToken temp;
            if (!cmd.TryGetValue("ID", out temp))
            {
                LogManager.Error("Unknow RT command: ", cmd.ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[0]));
                return result;
            }
            string id = temp.Value<string>();
            if (!cmd.TryGetValue("Timestamp", out temp))
            {
                LogManager.Error("Unknow RT command: ", cmd.ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[0]));
                return result;
            }
            string timeStamp = temp.Value<string>();

            long? lastInstanceID = JalriLia.Instance.GetClonedStrategy(id)?.LastInstanceID;
            if (lastInstanceID == -1)
            {
                return result;
            }

            if (_recordReader != null) _recordReader.OpenRead(id);

            DateTime.TryParse(timeStamp, out DateTime checkPoint);
            List<ExecutionRecordItem> itemLists = new List<ExecutionRecordItem>();
            DateTime execTime = DateTime.Now;

            await Task.Run(() =>
            {
                // The success flag of GetLastExecTime is not checked here, so execTime is used as
                // it comes back.
                _recordReader.GetLastExecTime(out execTime);
            });

            await Task.Run(() =>
            {
                itemLists = _recordReader.FetchRangeByTriggerTime(execTime, DateTime.Now, int.MaxValue, ExecutionRecordOrdering.TriggerTimeAsc, new SearchCondition(), out _)?.ToList();
                if (itemLists == null)
                {
                    LogUI.Info("ProcessRecordHistoryCmd : FetchRangeByTriggerTime list null");
                    return;
                }
            });

            JObject staticObj = new JObject
            {
                { "ID", id },
                { "TimeStamp", timeStamp },
                { "Seq", 0 },
                { "Complete", 0 },
                { "Records", "" }
            };
            int maxSize = RTMessageSize - Encoding.Unicode.GetByteCount(JsonConvert.SerializeObject(staticObj));
            string records = MakeRecordListString(id, itemLists);
            if (Encoding.Unicode.GetByteCount(records) < maxSize)
            {
                JObject jbody = new JObject
                {
                    { "ID", id },
                    { "TimeStamp", timeStamp },
                    { "Seq", 0 },
                    { "Complete", 1 },
                    { "Records", records }
                };
                result += JsonConvert.SerializeObject(jbody);
            }
            else
            {
                string[] splitLines = records.Split(_recordHistoryDeli);
                int seq = 0;
                string tempRecordString = string.Empty;
                for (int i = 0; i < splitLines.Length; i++)
                {
                    var obj = new JObject
                    {
                        { "ID", id },
                        { "TimeStamp", timeStamp },
                        { "Seq", seq },
                        { "Complete", 0 },
                        { "Records", tempRecordString }
                    };
                    maxSize = RTMessageSize - Encoding.Unicode.GetByteCount(JsonConvert.SerializeObject(obj));
                    // This fit test has no extra 4 bytes, so its part boundaries can differ from
                    // the ones ProcessRecordHistoryCmd sends.
                    if (Encoding.Unicode.GetByteCount(tempRecordString) + Encoding.Unicode.GetByteCount(splitLines[i]) > maxSize)
                    {
                        result += JsonConvert.SerializeObject(obj);
                        seq++;
                        tempRecordString = string.Empty;

                    }
                    if (tempRecordString == string.Empty)
                    {
                        tempRecordString += splitLines[i];
                    }
                    else
                    {
                        tempRecordString += _recordHistoryDeli + splitLines[i];
                    }
                }
                var lastObj = new JObject
                {
                    { "ID", id },
                    { "TimeStamp", timeStamp },
                    { "Seq", seq },
                    { "Complete", 1 },
                    { "Records", tempRecordString }
                };
                result += JsonConvert.SerializeObject(lastObj);
            }

            return result;
        }
        /// <summary>
        /// Returns an empty string without building anything.
        /// </summary>
        public string UpdateStateTest(XSTradeStrategy strategy)
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds the same account JSON as UpdateAccountList, except that AccType is a number
        /// rather than a string. There is no null check on _tradeHelperWrapper, so Login must come
        /// first.
        /// </summary>
        public string UpdateAccountListTest()
        {

            List<TradeAccountInfo> list = _tradeHelperWrapper.GetAccountList();
            JArray jArray = new JArray();
            foreach (TradeAccountInfo item in list)
            {
                JObject jobject = new JObject
                {
                    { "TradeAccount", item.AccountID },
                    { "TSID", item.TSID },
                    { "AccType", (int)item.AccountType },
                    { "AccDisplayName", item.AccountName },
                };
                jArray.Add(jobject);
            }
            JObject jbody = new JObject { { "AccountList", jArray } };
            return JsonConvert.SerializeObject(jbody);
        }

#endregion
    }
}
