/*
 * Builds JSON command messages for one running strategy instance and sends them through the DAQ
 * engine proxy client. Execute, stop, log, add-symbol and stop-symbol messages all carry
 * InstanceNum and the strategy ID. Execute works on a clone of the strategy and fills it with
 * settings read from the JalriLia singleton. For broker-sourced strategies it merges filled
 * positions into the initial positions and attaches any queued external trigger records. It then
 * arms an optional run-time limit that calls Stop. Timed sends start a delay that raises OnTimeout
 * unless CancelTimeout runs first. A FIFO queue of pre-execute steps is dispatched from its head
 * by NextPreExecute and popped by FinishPreExecute.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.Script;
using BrideMex.Common.Trade;
using BrideMex.Interface;
using BrideMex.Utilities.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using JalriLia.Properties;

namespace JalriLia
{
    public class Executer
    {
        /// <summary>
        /// Every send goes through this client, and its engine status is checked before each send.
        /// </summary>
        public IXSTradeDAQEngineProxyClient _proxyClient;

        /// <summary>
        /// Value in milliseconds: 180 * 1000 = 180000 ms, three minutes. Execute, Stop, delete and
        /// modify commands pass it to SendCommand. Log and symbol commands pass 0, so they never
        /// arm a timeout.
        /// </summary>
        public int ResponseTimeOut { get; set; } = 180 * 1000;
        /// <summary>
        /// Run-time limit in milliseconds used by limitExecuteTime; -1 skips the limit timer
        /// entirely.
        /// </summary>
        public int LimitTime { get; set; } = -1;
        /// <summary>
        /// Cast to int and written as the "Action" field of the execute message.
        /// </summary>
        public ExecuteBy ExecuteType { get; set; } = ExecuteBy.Batch;
        /// <summary>
        /// Selects the reason text in Stop; the limit timer overwrites it with StopBy.Limit before
        /// stopping.
        /// </summary>
        public StopBy StopType { get; set; } = StopBy.Mannual;
        public DateTime StartTime { get; set; } = DateTime.Now;
        public int ScritpInstanceID { get; set; } = -1;
        public long InstanceNum { get; set; }
        public XSTradeStrategy Strategy { get; set; }
        public bool DeleteTrade { get; set; }
        /// <summary>
        /// Set to true after Execute sends its command; nothing in this class sets it back.
        /// </summary>
        public bool Sending { get; set; }
        public string ExtraSymbols { get; set; } = string.Empty;
        public int ScriptArgSymbolCount { get; set; }

        /// <summary>
        /// Response-timeout source. Each timed send replaces it, and CancelTimeout or Logout
        /// cancels it.
        /// </summary>
        private CancellationTokenSource _ctSource;
        /// <summary>
        /// Limit-timer source. Each limitExecuteTime call replaces it, and Stop or Logout cancels
        /// it.
        /// </summary>
        private CancellationTokenSource _limitCancelSource;

        public ExcuteTimeoutEventHandler OnTimeout { get; set; }

        /// <summary>
        /// External trigger records held until the next Execute, which emits them in Extra.Logs and
        /// then clears the list.
        /// </summary>
        private List<TriggerRecord> _extraRecord = new List<TriggerRecord>();

        /// <summary>
        /// Item1 is the symbol group ID that FinishPreExecute matches. Item2 selects the
        /// pre-execute routine. Item3 chooses filter-stock or script-arg checking for the default
        /// group. Item4 is the script arg for the latter.
        /// </summary>
        public Queue<Tuple<string, SymbolGroupType, bool, XQScriptArg>> PreExecuteQueue { get; set; }

        public Executer(IXSTradeDAQEngineProxyClient proxyClient)
        {
            _proxyClient = proxyClient;
            PreExecuteQueue = new Queue<Tuple<string, SymbolGroupType, bool, XQScriptArg>>();
        }

        /// <summary>
        /// 外部parameter執行紀錄
        /// </summary>
        /// <param name="record"></param>
        public void AddCustomExecuteRecord(TriggerRecord record)
        {
            // Only stores the record; it is sent with the next Execute, not now.
            this._extraRecord.Add(record);
        }

        /// <summary>
        /// 送出自訂之Log message
        /// </summary>
        /// <param name="records"></param>
        public void SendCustomLogs(List<TriggerRecord> records)
        {
            // An empty list sends nothing.
            if (records.Count <= 0)
            {
                return;
            }

            //執行類型
            var json = new
            {
                Type = XSATAction.Log,
                InstanceID = this.InstanceNum,
                StrategyID = this.Strategy.ID,
                Extra = new
                {
                    Logs = records.Select(t =>
                    {
                        // Same log shape as Execute's Extra.Logs, with TriggerTime in round-trip
                        // "o" format.
                        return new
                        {
                            ActionType = t.State,
                            TriggerTime = t.TriggerTime.ToString("o"),
                            SymbolID = t.SymbolID,
                            Data = t.Data
                        };
                    })
                }
            };

            // A timeout of 0 makes SendCommand return right after sending, with no timer and no
            // change to _ctSource.
            SendCommand(JsonConvert.SerializeObject(json), 0);
        }

        /// <summary>
        /// 送出自訂之Log message
        /// </summary>
        /// <param name="item"></param>
        public void SendCustomLogs(ExecutionRecordItem item)
        {
            // Wraps the single item in a one-element array so the message has the same Logs array
            // shape as the list overload.
            JArray logList = new JArray();

            var data = new JObject
            {
                { "TypeString", item.TypeString },
                { "Message", item.Message },
            };

            var log = new JObject
            {
                { "ActionType", (int)item.Type },
                { "TriggerTime", item.TriggerTime.ToString("o") },
                { "SymbolID", "" },
                { "Data", data },
            };

            logList.Add(log);

            var json = new
            {
                Type = XSATAction.Log,
                InstanceID = this.InstanceNum,
                StrategyID = this.Strategy.ID,
                Extra = new
                {
                    Logs = logList
                }
            };

            SendCommand(JsonConvert.SerializeObject(json), 0);
        }

        /// <summary>
        /// 送出動態標的
        /// </summary>
        /// <param name="symbols"></param>
        public void AddSymbol(string symbols)
        {
            // Without a strategy nothing is sent and no error is logged.
            if (this.Strategy == null)
            {
                return;
            }

            var json = new
            {
                Type = XSATAction.AddSymbol,
                InstanceID = this.InstanceNum,
                StrategyID = this.Strategy.ID,
                Data = symbols.Split(',')
            };

            SendCommand(JsonConvert.SerializeObject(json), 0);
        }

        // 修改執行中listener的標的
        public void StopSymbol(string symbols, bool deleteTrade)
        {
            if (this.Strategy == null)
            {
                return;
            }

            var json = new
            {
                Type = XSATAction.StopSymbol,
                InstanceID = this.InstanceNum,
                StrategyID = this.Strategy.ID,
                Data = symbols.Split(','),
                Reason = "使用者停止"
            };

            SendCommand(JsonConvert.SerializeObject(json), 0);
        }

        /// <summary>
        /// Appended at the tail; it runs only once every earlier entry has been finished.
        /// </summary>
        public void AddPreExecute(string id, SymbolGroupType symbolGroupType, bool bExecSymbol, XQScriptArg arg = null)
        {
            PreExecuteQueue.Enqueue(new Tuple<string, SymbolGroupType, bool, XQScriptArg>(id, symbolGroupType, bExecSymbol, arg));
        }

        public bool NextPreExecute()
        {
            if (this.PreExecuteQueue.Count == 0)
            {
                return false;
            }

            // Peek rather than Dequeue, so the entry stays at the head until FinishPreExecute
            // confirms it. Calling this again first would dispatch the same entry again.
            var targetTuple = this.PreExecuteQueue.Peek();

            switch (targetTuple.Item2)
            {
                case SymbolGroupType.SingalSymbol:
                    JalriLia.Instance.PreExecuteTrade(this);
                    break;
                case SymbolGroupType.ScriptDefaultSymbolGroup:
                    if (targetTuple.Item3)
                    {
                        JalriLia.Instance.PreExecuteFilterStock(this);
                    }
                    else
                    {
                        JalriLia.Instance.PreCheckScriptArgFilterStock(this, targetTuple.Item4);
                    }

                    break;
            }

            // Returns true whenever the queue is non-empty, even if Item2 matched no case and
            // nothing was dispatched.
            return true;
        }

        public void FinishPreExecute(string symbolGroupID)
        {
            if (this.PreExecuteQueue.Count == 0)
            {
                return;
            }

            // A completion with a different ID is ignored, so an out-of-order finish cannot pop
            // another group's entry.
            if (this.PreExecuteQueue.Peek().Item1 != symbolGroupID)
            {
                return;
            }

            this.PreExecuteQueue.Dequeue();
        }

        public bool HasPreExecute()
        {
            return this.PreExecuteQueue.Count > 0;
        }

        /// <summary>
        /// 送出執行
        /// </summary>
        public void Execute()
        {
            // No strategy, or a strategy that is not Running, returns before any send, so no
            // response or limit timer is armed.
            if (this.Strategy == null)
            {
                BrideMex.Utilities.Logger.Logger.LogManager.Info("Send execute command fail, Strategy null");
                return;
            }

            if (Strategy.State != StrategyState.Running)
            {
                BrideMex.Utilities.Logger.Logger.LogManager.Info("Strategy has been stopped");
                return;
            }

            // Works on a clone so the frequency rewrite and position merge leave this.Strategy
            // untouched. Only IsPositionModified is reset on the original.
            XSTradeStrategy executeStrategy = this.Strategy.Clone();

            executeStrategy.ScriptSetting.Freq = JalriLia.Instance.XQAppWrapper.GetXQFrequencyID(executeStrategy.ScriptSetting.Freq, executeStrategy.ScriptSetting.UseAdjustFreq);

            //加入虛擬Bar
            bool addFakeBar = JalriLia.Instance.GetAddFakeBar();

            // delay time
            int reportWaitingTime = JalriLia.Instance.TradeReportWaitingTimeManager.DefaultTradeReportWaitingTime;
            // If no account info is found, the default report waiting time is kept.
            TradeAccountInfo info = JalriLia.Instance.XQTradeHelperWrapper.GetAccountInfo(executeStrategy.TradeParameter.Account.AccountID);
            if (info != null)
            {
                reportWaitingTime = JalriLia.Instance.TradeReportWaitingTimeManager.GetTradeReportWaitingTime(info.TSID);
            }

            #region 調整init position
            List<TradePosition> strategyPosition = new List<TradePosition>();

            // 若是broker模式的策略，需以已成交的進場紀錄補上目前持有的部位。
            if (executeStrategy.TradeParameter.EnableInitPosition &&
                           executeStrategy.TradeParameter.PositionSource == InitPositionSource.Broker &&
                           !executeStrategy.TradeParameter.IsPositionModified)
            {
                // On failure Execute returns without sending, and IsPositionModified on the
                // original is left unchanged.
                var gotAssetFlag = JalriLia.Instance.GetStrategyFilledEntryRecords(executeStrategy.ID, out strategyPosition);
                if (gotAssetFlag)
                {
                    List<TradePosition> newInitPosition = executeStrategy.TradeParameter.InitPosition;

                    BrideMex.Utilities.Logger.Logger.LogManager.Info("Execute GetStrategyFilledEntryRecords Symbols :" + string.Join(",", strategyPosition.Select(pos => pos.Symbol)));
                    BrideMex.Utilities.Logger.Logger.LogManager.Info("Execute strategyPosition Symbols :" + string.Join(",", newInitPosition.Select(pos => pos.Symbol)));

                    // Keeps positions not carried over from the last execution, then adds broker
                    // positions only for symbols not already present. Example: manual A=2, carried
                    // B=1, broker B=3 and C=0 give A=2, B=3, C=0.
                    List<TradePosition> modifyPositions = newInitPosition.Where(pos => !pos.FromLastExecution).ToList();
                    foreach (TradePosition pos in strategyPosition)
                    {
                        if (modifyPositions.FirstOrDefault(p => p.Symbol == pos.Symbol) == null)
                        {
                            modifyPositions.Add(pos);
                        }
                    }

                    newInitPosition = modifyPositions;

                    // Zero positions are dropped, so the example above ends as A=2 and B=3.
                    executeStrategy.TradeParameter.InitPosition = newInitPosition.Where(pos => pos.Position != 0).ToList();
                    foreach (TradePosition tradePosition in executeStrategy.TradeParameter.InitPosition)
                    {
                        if (tradePosition.Entry == null)
                        {
                            // DateTime.Today is midnight, so a missing Entry becomes the current
                            // date with time 00:00:00.000.
                            tradePosition.Entry = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                        }
                    }
                }
                else
                {
                    BrideMex.Utilities.Logger.Logger.LogManager.Info("Executer GetStrategyFilledEntryRecords Fail");
                    return;
                }
            }

            // Reset on the original strategy, not the clone, so the next Execute merges broker
            // positions again unless the user edits them first.
            this.Strategy.TradeParameter.IsPositionModified = false;



            #endregion

            // Resulting layout: Action, InstanceID, StartTime, then Data (the strategy JSON plus
            // UserInfo, Script.AddFakedBar and TradeSetting.Account.TradeReportWaiting), then
            // Extra.Logs.
            var json = new JObject();
            json.Add("Action", (int)this.ExecuteType);
            json.Add("InstanceID", this.InstanceNum);
            json.Add("StartTime", this.StartTime.ToString("o"));


            json.Add("Data", JObject.FromObject(executeStrategy.JsonObj()));
            // Reads Data back as a JObject so the following fields are added to it in place.
            JObject data = json.Value<JObject>("Data");
            data?.Add("UserInfo", JObject.FromObject(GetUserInfoHeader()));

            JObject inputData = data.Value<JObject>("Script");
            inputData?.Add("AddFakedBar", addFakeBar);

            // TradeReportWaiting is added only when both TradeSetting and its Account object
            // exist.
            JObject tradeSetting = data.Value<JObject>("TradeSetting")?.Value<JObject>("Account");
            if (tradeSetting != null)
            {
                tradeSetting.Add("TradeReportWaiting", reportWaitingTime);
            }
           
            
            //加入額外執行記錄(外部來源)
            if (this._extraRecord.Count > 0)
            {
                // Select is lazy, but JObject.FromObject enumerates it before Clear runs, so the
                // records are captured before the list is emptied.
                var triggerRecord = new
                {
                    Logs = this._extraRecord.Select(t =>
                    {
                        return new
                        {
                            ActionType = t.State,
                            TriggerTime = t.TriggerTime.ToString("o"),
                            SymbolID = t.SymbolID,
                            Data = t.Data
                        };
                    })
                };

                json.Add("Extra", JObject.FromObject(triggerRecord));

                this._extraRecord.Clear();
            }
            else
            {
                // Extra.Logs is always present and becomes an empty array when there are no
                // records.
                var triggerRecord = new
                {
                    Logs = new List<object>()
                };

                json.Add("Extra", JObject.FromObject(triggerRecord));
            }

            BrideMex.Utilities.Logger.Logger.LogManager.Info("Send execute command to DAQEngine", Strategy.ID);
            
            // Order: the command is sent with the response timeout, then the limit timer starts,
            // then Sending is set.
            this.SendCommand(json.ToString(), ResponseTimeOut);
            // An async void method runs synchronously up to its first await, so _limitCancelSource
            // is already replaced when this call returns.
            this.limitExecuteTime();
            this.Sending = true;
        }

        /// <summary>
        /// 傳送停止
        /// </summary>
        public void Stop()
        {
            // Cancels a pending limit timer so it cannot issue a second stop after this one.
            this._limitCancelSource?.Cancel();

            // Any StopType not listed below keeps the manual-stop reason.
            string reason = Resource.MannualStop;

            switch (this.StopType)
            {
                case StopBy.Mannual:
                    reason = Resource.MannualStop;
                    break;
                case StopBy.Scheduler:
                    reason = Resource.ScheduleStop;
                    break;
                case StopBy.Limit:
                    reason = Resource.LimitStop;
                    break;
                case StopBy.Phone:
                    reason = Resource.PhoneStop;
                    break;
            }

            var json = new
            {
                Type = XSATAction.Stop,
                InstanceID = this.InstanceNum,
                StrategyID = this.Strategy.ID,
                Reason = reason
            };

            // Sent with the response timeout, so OnTimeout fires if the timer is not cancelled in
            // time.
            this.SendCommand(JsonConvert.SerializeObject(json), ResponseTimeOut);
        }

        /// <summary>
        /// 登出
        /// </summary>
        public void Logout()
        {
            // Only cancels both timers; no message is sent to the engine.
            this.CancelTimeout();
            this.CancelLimitExecute();
        }

        public void CancelTimeout()
        {
            // Affects only the source of the most recent timed send.
            _ctSource?.Cancel();
        }

        private void CancelLimitExecute()
        {
            _limitCancelSource?.Cancel();
        }

        /// <summary>
        /// 刪除策略執行紀錄
        /// </summary>
        /// <param name="json"></param>
        public void DeleteStrategiesRecord(string json)
        {
            // The caller builds the whole JSON; it is sent unchanged with the response timeout.
            this.SendCommand(json, ResponseTimeOut);
        }

        /// <summary>
        /// 修改策略部位
        /// </summary>
        /// <param name="json"></param>
        public void ModifyPositionWhileExecuting(string json)
        {
            this.SendCommand(json, ResponseTimeOut);
        }

        private object GetUserInfoHeader()
        {
            // The APPID setting and current user ID become Data.UserInfo in the execute message.
            string appID = JalriLia.Instance.XQAppWrapper.GetSettingValue("System.APPID");
            string userID = JalriLia.Instance.XQAppWrapper.UserID;

            return new { AppID = appID, UserID = userID };
        }

        private async void limitExecuteTime()
        {
            // Created before the LimitTime check, so every Execute replaces the source whether or
            // not a limit is set.
            this._limitCancelSource = new CancellationTokenSource();

            if (this.LimitTime != -1)
            {
                try
                {
                    // The continuation is tied to the token. If it is cancelled before the delay
                    // ends, the continuation is cancelled and awaiting it throws
                    // TaskCanceledException, caught below. Otherwise StopType becomes Limit and
                    // Stop runs.
                    await Task.Delay(this.LimitTime).ContinueWith(x =>
                    {
                        this.StopType = StopBy.Limit;

                        this.Stop();

                        return;

                    }, _limitCancelSource.Token);
                }
                catch (TaskCanceledException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 送出指令
        /// </summary>
        /// <param name="json"></param>
        /// <param name="timeout"></param>
        private void SendCommand(string json, int timeout)
        {
            // Unless the engine is Connected or Executing, the command is dropped after an error
            // log and no timer is armed.
            if (_proxyClient.GetDAQEngineStatus() != DAQEngineStatus.Connected &&
                _proxyClient.GetDAQEngineStatus() != DAQEngineStatus.Executing)
            {
                BrideMex.Utilities.Logger.Logger.LogManager.Error("DAQEngine error when SendCommand");

                return;
            }

            BrideMex.Utilities.Logger.Logger.LogManager.Debug(json);

            // Only a timed send replaces the shared source, so an untimed log message does not
            // revive a timer whose command was already answered.
            if (timeout > 0)
            {
                _ctSource = new CancellationTokenSource();
            }

            _proxyClient.SendData(json);

            if (timeout <= 0)
            {
                return;
            }

            // The continuation is registered with the token of the source created for this send,
            // so cancelling it before expiry skips the callback. Otherwise it checks the current
            // _ctSource field and raises OnTimeout with the strategy ID, about three minutes later
            // with the default ResponseTimeOut.
            Task.Delay(timeout).ContinueWith(x =>
            {
                if (!_ctSource.IsCancellationRequested)
                {
                    OnTimeout?.Invoke(this, new StrategyExcuteEventArgs { StrategyID = Strategy.ID });
                }
            }, _ctSource.Token);
        }
    }
}
