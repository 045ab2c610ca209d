using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Documents;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.Script;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Common.Trade;
using BrideMex.Interface;
using BrideMex.Interface.Manager;
using BrideMex.Interface.Util;
using BrideMex.Utilities.Logger;
using JalriLia.ExecutionRecord;
using JalriLia.PushNotification;
using JalriLia.Request;
using JalriLia.XSATFrame.Client;

namespace JalriLia
{
    public partial class JalriLia : IJalriLia
    {
        /// <summary>
        /// Starts one run of a strategy and returns true only when the run has been handed to
        /// preCheckExcute. Unknown IDs, busy states, a disconnected engine and failed connection or
        /// permission checks all return false.
        /// </summary>
        public bool Execute(string strategyID, ExecuteBy act)
        {
            string actionString = (act != ExecuteBy.Excute_MannulAction) ? "schedule" : "mannual";
            XSTradeStrategy strategy = getStrategyRef(strategyID);

            if (strategy == null)
            {
                Logger.LogManager.Info("Strategy " + strategyID + " not exist!");
                return false;
            }

            StringBuilder sb = new StringBuilder("Execute ");
            sb.AppendFormat("{0}({1}) by {2}", strategy.Name, strategyID, actionString);

            Logger.LogManager.Info(sb.ToString());

            // Only Ready, Suspending and Executed strategies can start. Preparing, Executing and
            // WaitStop return false, as does any state not listed.
            switch (strategy.State)
            {
                case StrategyState.StrategyState_Ready:
                case StrategyState.StrategyState_Suspending:
                case StrategyState.StrategyState_Excuted:
                    {
                        // If an executer is still registered for this ID, the run is refused even
                        // when the state reads Ready or Executed. This prevents two executers for
                        // one strategy.
                        if (_executerList.ContainsKey(strategyID))
                        {
                            sb.Clear();
                            sb.AppendFormat("StrategyID {0} is in _executerList", strategyID);

                            Logger.LogManager.Info(sb.ToString());
                            return false;
                        }

                        // A run is allowed only while the DAQ engine reports ForeverProcessing or
                        // DeleteProcessing. Any other status writes an error execution record and
                        // returns false before an instance number is used up.
                        if (!(XSTradeProxyClient.GetDAQEngineStatus() == DAQEngineStatus.ForeverProcessing ||
                                XSTradeProxyClient.GetDAQEngineStatus() == DAQEngineStatus.DeleteProcessing))
                        {
                            _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, String.Empty, strategyID, ActionType.Error,
                                "DAQEngine not connected");
                            Logger.LogManager.Error("DAQEngine check error, state = ", XSTradeProxyClient.GetDAQEngineStatus().ToString());
                            return false;
                        }

                        XSTradeStrategyExecRecord execRecord = new XSTradeStrategyExecRecord { StrategyID = strategyID, InstanceNum = Interlocked.Increment(ref _instanceID) - 1, ExecTime = DateTime.Now };

                        // The record keeps the counter's value from before its atomic increment, so
                        // each run gets the counter's current value and the next Execute sees one
                        // higher. For example, with _instanceID at 7 this run is instance 7 and
                        // the next is 8.
                        _execRecord.Add(execRecord);

                        lock (_strategyLock)
                        {
                            // The script arguments are synced and the last instance and time are
                            // stamped under _strategyLock, so that readers of _strategyList never
                            // see a strategy with new arguments but an old instance number.
                            SyncStrategyScript(strategy);
                            strategy.LastInstanceID = execRecord.InstanceNum;
                            strategy.LastExecuteTime = execRecord.ExecTime;
                        }

                        Executer executer = newExecuter(strategy, execRecord.InstanceNum, act, execRecord.ExecTime);

                        // The state moves to Preparing before the connection and permission
                        // checks. On either failure, executeError and RemoveExecuter run, so no
                        // executer is left behind for this ID and a later Execute is not refused
                        // by the _executerList check.
                        SetStrategyState(strategy.ID, StrategyState.StrategyState_Preparing);

                        string authMsg = String.Empty;

                        if(!preCheckRTConnect())
                        {
                            executeError(executer, Properties.Resource.NetworkError);
                            RemoveExecuter(executer.Strategy.ID);
                            return false;
                        }

                        if (!preCheckAuth(executer, out authMsg, act))
                        {
                            executeError(executer, authMsg);
                            RemoveExecuter(executer.Strategy.ID);
                            return false;
                        }

                        // Symbol states and profits from the previous run are cleared only after
                        // both checks pass. A refused start therefore keeps the last run's figures
                        // visible.
                        strategy.ExecSymbols.Clear();
                        StrategySymbolStateChange?.Invoke(strategy.ID, null);
                        _profitManager.ClearStrategyProfit(strategy.ID);

                        preCheckExcute(strategy, executer, act);
                        // The start time set above is overwritten here with the moment the run was
                        // actually handed off, after the checks.
                        strategy.LastExecuteTime = DateTime.Now;
                        return true;
                    }
                case StrategyState.StrategyState_Preparing:
                    sb.Clear();
                    sb.AppendFormat("Strategy {0} is StrategyState_Wait", strategy.Name);
                    return false;
                case StrategyState.StrategyState_Executing:
                    sb.Clear();
                    sb.AppendFormat("Strategy {0} is already excuting", strategy.Name);
                    return false;
                case StrategyState.StrategyState_WaitStop:
                    sb.Clear();
                    sb.AppendFormat("Strategy {0} is StrategyState_WaitStop", strategy.Name);
                    return false;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Takes a snapshot of the executing IDs first and then stops each one, so Stop can remove
        /// executers without changing the list being looped over.
        /// </summary>
        public void StopAll(bool deleteTrade, StopBy stopBy = StopBy.Stop_ManualAction)
        {
            var list = GetExecutingList(false);
            foreach (var strategyID in list)
            {
                Stop(strategyID, stopBy, deleteTrade);
            }
        }

        /// <summary>
        /// Stops a running or preparing strategy. Ready and Executed strategies are left alone. A
        /// Preparing strategy goes straight back to Ready, with no order cancel and no position
        /// bookkeeping. Any other state goes through WaitStop and the executer's own stop.
        /// </summary>
        public void Stop(string strategyID, BrideMex.Common.Enums.StopBy act, bool deleteTrade)
        {
            string opeartor = act == StopBy.Stop_ManualAction ? "mannual" : "schedule";
            StringBuilder sb = new StringBuilder("Stop ");
            sb.AppendFormat("{0} by {1}", strategyID, opeartor);
            Logger.LogManager.Info(sb.ToString());

            XSTradeStrategy strategy = getStrategyRef(strategyID);

            if (strategy == null) return;

            Logger.LogManager.Info("Current state: ", strategy.State.ToString());

            if (strategy.State == StrategyState.StrategyState_Excuted || strategy.State == StrategyState.StrategyState_Ready)
            {
                return;
            }

            Executer executer = null;
           
            lock (_executerLock)
            {
                // A strategy may be marked Executing or Preparing with no executer registered. In
                // that case a new executer is built on its last instance number, so the stop still
                // reaches that same instance. In any other state nothing is done.
                if (!_executerList.TryGetValue(strategy.ID, out executer) || executer == null)
                {
                    Logger.LogManager.Info("Not in executerList");
                    //mabe app is closed by cmd
                    if (strategy.State == StrategyState.StrategyState_Executing || strategy.State == StrategyState.StrategyState_Preparing)
                    {
                        Logger.LogManager.Info("strategy is excuting, but not in executerList");
                        executer = newExecuter(strategy, strategy.LastInstanceID, ExecuteBy.Excute_MannulAction, DateTime.Now);
                    }
                    else
                    {
                        return;
                    }
                }
            }

            // Stopping while Preparing returns to Ready rather than WaitStop, because no run
            // started and nothing has to finish.
            if (strategy.State == StrategyState.StrategyState_Preparing)
            {
                SetStrategyState(strategy.ID, StrategyState.StrategyState_Ready);
                _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, String.Empty, strategy.ID, ActionType.Stop, Properties.Resource.StopWhenPreparing);

                executer.Stop();
                RemoveExecuter(strategy.ID);
                return;
            }

            // WaitStop is set and every symbol is marked stopped before the executer is told to
            // stop, so the UI stops showing the symbols as running even if the executer finishes
            // later.
            SetStrategyState(strategy.ID, StrategyState.StrategyState_WaitStop);

            SetStrategyAllSymbolState(strategy.ID, SymbolExecStateEnum.SymbolExecState_Stopped, true);
            StrategySymbolStateChange?.Invoke(strategy.ID, null);

            // The account flags are read before executer.Stop, so the cancel below uses the
            // settings the run had.
            bool enableRealDeal = strategy.TradeParameter.Account.EnableRealDeal;
            string accountID = strategy.TradeParameter.Account.AccountID;
            executer.StopType = act;
            executer.DeleteTrade = deleteTrade;
            executer?.Stop();

            //執行修改倉位不需要檢查(也不需刪單)
            if (deleteTrade && enableRealDeal)
            {
                // Orders are cancelled only for real-deal accounts and only when the caller asked.
                // The empty symbol argument cancels across all symbols of the last instance.
                XQTradeHelperWrapper.CancelOrderBySymbol(accountID, strategy.ID, "", strategy.LastInstanceID.ToString());
            }

            if (strategy.TradeParameter.EnableInitPosition)
            {
                if (strategy.TradeParameter.PositionSource == InitPositionSource.RecordSource)
                {
                    // 確認在策略停止之後 既使成交回報比策略執行結束慢， 最後的InitPositionRecord 也會保留該成交紀錄 (HasExitSignal == false 時)
                    List<TradePosition> positions = null;
                    // InitPosition is replaced only when the request succeeds. On failure the
                    // previous positions stay, and positions is still null, so nothing is logged.
                    if (GetStrategyFilledEntryRecords(strategy.ID, out positions))
                    {
                        strategy.TradeParameter.InitPosition = positions;
                    }

                    if(positions != null)
                    {
                        Logger.LogManager.Info("Stop GetStrategyFilledEntryRecords Symbols :" + string.Join(",", positions.Select(pos => { return pos.Symbol; })));
                    }
                }

                // Inventory positions without an entry time get today's date at midnight, in the
                // same format as the converted fill times.
                foreach (var eachPos in strategy.TradeParameter.InventoryTradePosition)
                {
                    if (string.IsNullOrEmpty(eachPos.Entry))
                    {
                        eachPos.Entry = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                    }
                }
            }
        }

        /// <summary>
        /// Asks the trading proxy, and waits for the answer, for the filled entries of a strategy.
        /// Returns true only on RequestStatus.OK. tradePositions is null on failure.
        /// </summary>
        public Boolean GetStrategyFilledEntryRecords(string strategyID, out List<TradePosition> tradePositions)
        {

            tradePositions = null;

            BlockingRequest request = new BlockingRequest(Instance.XSTradeProxyClient);
            RequestStatus result = request.Request(FrameBuilder.Create(strategyID).StrategyFilledEntryRecords());
            if(result == RequestStatus.OK)
            {
                tradePositions = global::JalriLia.XSATFrame.Server.FrameParser.Parse(request.ResponseData).GetTradePositions();
                foreach (var pos in tradePositions)
                {
                    // Entry times arrive as "MM/dd/yyyy HH:mm:ss" and are rewritten to the format
                    // used elsewhere. For example, "03/05/2024 09:01:02" becomes "2024/03/05
                    // 09:01:02.000". Values that do not match are kept as they are.
                    if (DateTime.TryParseExact(pos.Entry, "MM/dd/yyyy HH:mm:ss", null, DateTimeStyles.None, out DateTime entryTime))
                    {
                        pos.Entry = entryTime.ToString("yyyy/MM/dd HH:mm:ss.fff");
                    }
                }
            }
            else
            {
                Logger.LogManager.Error("GetStrategyFilledEntryRecords Fail");
            }

            return (result == RequestStatus.OK);
        }
        
        /// <summary>
        /// Stops some symbols of a running strategy. Returns false if the strategy is unknown or
        /// not running. With deleteTrade false, no orders are cancelled.
        /// </summary>
        public bool StopStrategySymbol(string strategyID, string symbolIDs, bool deleteTrade)
        {
            XSTradeStrategy strategy = getStrategyRef(strategyID);
            if (strategy == null)
            {
                return false;
            }

            StringBuilder sb = new StringBuilder("Stop Strategy Symbol: ");
            sb.AppendFormat("{0} of {1}, delete trade = {2}", symbolIDs, strategy.Name, deleteTrade ? "true" : "false");
            Logger.LogManager.Info(sb.ToString());

            Executer executer;
            if (!_executerList.TryGetValue(strategy.ID, out executer))
            {
                return false;
            }

            executer?.StopSymbol(symbolIDs, deleteTrade);
            
            //執行修改倉位不需要檢查(也不需刪單)
            if (!deleteTrade)
            {
                return true;
            }

            string accountID = strategy.TradeParameter.Account.AccountID;
            Dictionary<string, string> originalKeySymbols;
            // The symbol list is mapped to trade symbols first, and orders are cancelled per
            // mapped symbol under the last instance number.
            XQSymbolGroupUtil.CheckTradeSymbolID(symbolIDs, out originalKeySymbols);

            foreach (var symbol in originalKeySymbols.Values)
            {
                XQTradeHelperWrapper.CancelOrderBySymbol(accountID, strategyID, symbol, strategy.LastInstanceID.ToString());
            }

            return true;
        }

        public void ShutdownATMonitor()
        {
            Logger.LogManager.Info("ShutdownATMonitor");
            _pushNotificationManager.Monitor_Shutdown();
        }
        
        /// <summary>
        /// Handles a JSON command from the phone monitor. Text that is not JSON, or a command
        /// without "Action", is logged and ignored. Unlisted action numbers do nothing.
        /// </summary>
        public void ProcessATMonitorCmd(string jsonCmd)
        {
            Logger.LogManager.Info("RT command: ", jsonCmd);
            JObject command = null;
            try
            {
                command = JObject.Parse(jsonCmd);
            }
            catch (Exception e)
            {
                Logger.LogManager.Error("RT command error: ", jsonCmd);
                Logger.LogManager.Error(e.ToString());
                return;
            }

            JToken val;

            if (!command.TryGetValue("Action", out val))
            {
                Logger.LogManager.Error("Unknow RT command: ", jsonCmd);
                return;
            }

            // The Action value is read as an int and cast to the enum, so a number outside the
            // enum reaches the default branch.
            ATMointorAction action = (ATMointorAction)((val)).Value<int>();

            switch (action)
            {
                case ATMointorAction.Handle:
                    _pushNotificationManager.ProcessAccountListCmd(command);
                    break;
                case ATMointorAction.Stop:
                    ProcessStopCmd(command);
                    break;
                case ATMointorAction.StopAll:
                    ProcessStopAllCmd(command);
                    break;
                case ATMointorAction.StopSymbol:
                    ProcessStopSymbolCmd(command);
                    break;
                case ATMointorAction.StrategyDetail:
                    _pushNotificationManager.ProcessStrategyDetailCmd(command);
                    break;
                case ATMointorAction.HistoryRecord:
                    _pushNotificationManager.ProcessRecordHistoryCmd(command);
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// With an "ID" present but empty, this command stops every strategy, like StopAll.
        /// "DelOrder" equal to 1 asks for order cancels, and any other value turns them off. When
        /// it is missing, the default is to cancel.
        /// </summary>
        private void ProcessStopCmd(JObject cmd)
        {
            JToken val;
            if (!cmd.TryGetValue("ID", out val))
            {
                Logger.LogManager.Error("Unknow RT command: ", cmd.ToString(Formatting.None));
                return;
            }

            string strategyID = (string)val;
            bool del = true;

            if (cmd.TryGetValue("DelOrder", out val))
            {
                del = ((int)val == 1) ? true : false;

            }

            if (!string.IsNullOrEmpty(strategyID))
            {

                string strategyName = GetStrategyName(strategyID);
                string msg = Properties.Resource.StopByMobile + strategyName;
                // The phone message is sent only when the strategy exists and is actually running.
                // Stop is still called either way, and it returns early for idle or unknown IDs.
                XSTradeStrategy strategy = GetClonedStrategy(strategyID);

                if (strategy != null &&
                    strategy.State != StrategyState.StrategyState_Ready &&
                                            strategy.State != StrategyState.StrategyState_Excuted)
                {
                    XQAppWrapper.SendTradeMSNMessage(msg, strategyName);
                }


                Stop(strategyID, StopBy.Stop_PushNotificationAction, del);
            }
            else
            {

                XQAppWrapper.SendTradeMSNMessage(Properties.Resource.PhoneStop, Properties.Resource.AllATStopByMobile);
                StopAll(del, StopBy.Stop_PushNotificationAction);
            }

        }

        /// <summary>
        /// "DelOrder" follows the same rule as in ProcessStopCmd: cancels by default, and only 1
        /// keeps them.
        /// </summary>
        private void ProcessStopAllCmd(JObject cmd)
        {
            JToken val;

            bool del = true;

            if (cmd.TryGetValue("DelOrder", out val))
            {
                del = ((int)val == 1) ? true : false;

            }

            XQAppWrapper.SendTradeMSNMessage(Properties.Resource.PhoneStop, Properties.Resource.AllATStopByMobile);
            StopAll(del, StopBy.Stop_PushNotificationAction);
        }

       
        /// <summary>
        /// Both "ID" and "Symbol" are required. Missing either one logs the command and does
        /// nothing.
        /// </summary>
        private void ProcessStopSymbolCmd(JObject cmd)
        {
            JToken val;
            if (!cmd.TryGetValue("ID", out val))
            {
                Logger.LogManager.Error("Unknow RT command: ", cmd.ToString(Formatting.None));
                return;
            }

            string strategyID = (string)val;

            if (!cmd.TryGetValue("Symbol", out val))
            {
                Logger.LogManager.Error("Unknow RT command: ", cmd.ToString(Formatting.None));
                return;
            }

            string symbolID = (string)val;

            bool del = true;

            if (cmd.TryGetValue("DelOrder", out val))
            {
                del = ((int)val == 1) ? true : false;
            }

            StopStrategySymbol(strategyID, symbolID, del);
        }

        #region JDS
        
        /// <summary>
        /// Only status 100 triggers resending the initialize state. Other values are ignored.
        /// </summary>
        public void JDSSystemStatusNotify(int state)
        {
            if (state == 100)
            {
                tryResendInitializeState();
            }
        }
        #endregion

        public StrategySymbolState GetStrategySymbolState(string strategyID)
        {          
            return CalculateSymbolState(getStrategyRef(strategyID));
        }

        /// <summary>
        /// The script's argument list is synced in place through the ref parameter, and the result
        /// is written back to the strategy. Returns false for a null strategy.
        /// </summary>
        public Boolean SyncStrategyScript(XSTradeStrategy strategy)
        {
            if (strategy == null)
            {
                return false;
            }

            XQScript script = strategy.ScriptSetting.Script;
            XQScriptArgList syncArgList = script.ScriptArgList;
            var result = XQScriptManager.SyncScriptArgList(script.GroupID, script.ScriptID, ScriptType.Type_TradeScript, ref syncArgList);

            strategy.ScriptSetting.Script.ScriptArgList = syncArgList;

            return result;
        }

        /// <summary>
        /// Runs the three position limits in a chain and collects every error. Returns true only
        /// when none of the checks reported an error.
        /// </summary>
        public bool PositionSecurityCheck(string strategyID, List<TradePosition> positions, out List<SecurityCheckError> errors)
        {
            SecurityChecker checker = new SecurityChecker(getStrategyRef(strategyID));

            errors = checker.CheckMaxPositionPerSymbol(positions)
                            .CheckMaxStrategyPosition(positions)
                            .CheckMaxSymbols(positions)
                            .Results;

            return errors.Count == 0;
        }

        public bool GetAddFakeBar()
        {
            return _AddFakeBar;
        }


        /// <summary>
        /// Each dictionary maps strategy ID to (name, tree path). If an ID repeats, the first entry
        /// wins.
        /// </summary>
        public void GetStrategyDicts(out Dictionary<string, Tuple<string, string>> systemStrategyDict, out Dictionary<string, Tuple<string, string>> userStrategyDict)
        {
            var systemStrategies = ClassifyTreeManager.TreeViewManager.GetTreeBySystemType(TreeViewSystemType.SystemInit);
            systemStrategyDict = new Dictionary<string, Tuple<string, string>>();
            if (systemStrategies != null)
            {
                foreach (var systemStrategy in systemStrategies)
                {
                    //Tuple<string, string> 第一個存的是名字，第二個存的是Path
                    if (systemStrategy.ItemType == TreeViewItemType.Strategy)
                    {
                        var strategyID = systemStrategy.ItemId;
                        var strategyName = systemStrategy.ItemName;
                        var strategyPath = ClassifyTreeManager.TreeViewManager.GetTreeItemPath(strategyID);

                        if (!systemStrategyDict.ContainsKey(strategyID))
                        {
                            systemStrategyDict[strategyID] = new Tuple<string, string>(strategyName, strategyPath);
                        }
                    }
                }
            }

            var userStrategies = ClassifyTreeManager.TreeViewManager.GetTreeBySystemType(TreeViewSystemType.SystemEnd);
            userStrategyDict = new Dictionary<string, Tuple<string, string>>();
            if (userStrategies != null)
            {
                foreach (var userStrategy in userStrategies)
                {
                    if (userStrategy.ItemType == TreeViewItemType.Strategy)
                    {
                        var strategyID = userStrategy.ItemId;
                        var strategyName = userStrategy.ItemName;
                        var strategyPath = ClassifyTreeManager.TreeViewManager.GetTreeItemPath(strategyID);

                        if (!userStrategyDict.ContainsKey(strategyID))
                        {
                            userStrategyDict[strategyID] = new Tuple<string, string>(strategyName, strategyPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The result is filled in the order of ListStrategyID. IDs with no matching strategy are
        /// left out. An ID listed twice makes Dictionary.Add throw.
        /// </summary>
        public void GetStrategyChineseName(out Dictionary<string, String> resultDict, List<string> ListStrategyID)
        {
            resultDict = new Dictionary<string, String>();
            lock (_strategyLock)
            {
                //按照 top list 前端的排序提供ChineseName
                foreach (var each in ListStrategyID)
                {
                    foreach (var strategy in _strategyList)
                    {
                        if (each.Equals(strategy.ID))
                        {
                            resultDict.Add(strategy.ID, strategy.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the symbol does not map to a trade symbol.
        /// </summary>
        public string GetTradeSymbolID(string symbolID)
        {
            string tradeSymbolID = "";

            Dictionary<string, string> keySymbols;
            XQSymbolGroupUtil.CheckTradeSymbolID(symbolID, out keySymbols);
            if (keySymbols.ContainsKey(symbolID))
            {
                tradeSymbolID = keySymbols[symbolID];
            }

            return tradeSymbolID;
        }

        public string GetTradeSymbolIDs(string symbols)
        {
            Dictionary<string, string> keySymbols;
            XQSymbolGroupUtil.CheckTradeSymbolID(symbols, out keySymbols);
            // Symbols that do not map to a trade symbol are dropped from the comma-joined result.
            var tradeSymbols = keySymbols.Where(itme => !string.IsNullOrEmpty(itme.Value)).Select(item => item.Value).ToList();
            return string.Join(",", tradeSymbols);
        }
        
        public int FilterInvalidateSymbols(string symbols, out string validSymbols, TradeAccountType tradeType)
        {
            return XQSymbolGroupUtil.FilterInvalidateSymbols(symbols, out validSymbols, tradeType);
        }

        #region private method

        #region timer callback
        
        /// <summary>
        /// Pushes state only while the phone monitor is active. Ready and Suspending strategies are
        /// skipped. The account name is refreshed from the trade helper first, so a renamed or
        /// recovered account shows correctly.
        /// </summary>
        void updateStateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // 更新推播
            if (!_pushNotificationManager.Monitor_IsMonitoring())
            {
                return;
            }

            lock (_strategyLock)
            {
                foreach (var strategy in _strategyList)
                {
                    if (strategy.State == StrategyState.StrategyState_Suspending || strategy.State == StrategyState.StrategyState_Ready)
                    {
                        continue;
                    }

                    if (strategy.TradeParameter.Account.EnableRealDeal)
                    {
                        //20200717-修复账号故障，和恢复账号,app未刷新的bug
                        var updatedInfo = XQTradeHelperWrapper.GetAccountInfo(strategy.TradeParameter.Account.AccountID);
                        if (updatedInfo != null)
                        {
                            strategy.TradeParameter.Account.AccountName = updatedInfo.AccountName;
                        }
                    }

                    _pushNotificationManager.UpdateState(strategy);
                }
            }
        }

        private void _parseTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

        }

        #endregion


        #region request

        /// <summary>
        /// A single executer, built from the first ID, sends the delete for the whole list and is
        /// removed right after. An empty list or an unknown first ID only logs.
        /// </summary>
        private void DeleteStrategiesRecord(List<string> idList)
        {
            JObject cmd = new JObject();
            cmd.Add("Action", (int)FrameAction.DeleteStrategyRecord);
            cmd.Add("AppID", "");
            cmd.Add("UserID", "");
            cmd.Add("Operator", "");
            cmd.Add("Strategies", string.Join(",", idList));

            lock (_executerLock)
            {
                //直接送刪除指令 不用看狀態
                string firtID = idList.FirstOrDefault();
                if (firtID != null)
                {
                    XSTradeStrategy strategyClone = GetClonedStrategy(firtID);
                    if (strategyClone != null)
                    {
                        Executer runner = newExecuter(strategyClone, strategyClone.LastInstanceID, ExecuteBy.Excute_MannulAction, DateTime.Now);
                        if (runner == null)
                        {
                            Logger.LogManager.Error("DeleteStrategiesRecord Executer");
                            return;
                        }

                        runner.DeleteStrategiesRecord(JsonConvert.SerializeObject(cmd));
                        RemoveExecuter(strategyClone.ID);
                    }
                    else
                    {
                        Logger.LogManager.Error("DeleteStrategiesRecord strategy");
                    }
                }
                else
                {
                    Logger.LogManager.Error("DeleteStrategiesRecord strategyID");
                }
            }

        }

        /// <summary>
        /// 動態依庫存管理
        /// 已停止策略不可調用此function
        /// 修改倉位只可在策略執行中
        /// </summary>
        public Boolean ModifyPositionWhileExecuting(XSATAction action, string strategyID, List<Tuple<string, int, double, bool, string>> InitPostionSource, bool isSync = false, bool NewInventory = false)
        {
            lock (_strategyLock)
            {
                Executer executer = GetExecuter(strategyID);
                if (executer == null)
                {
                    Logger.LogManager.Error($"<ModifyPositionWhileExecuting> action : {action.ToString()}, strategyID : {strategyID}");
                    Logger.LogManager.Error("<ModifyPositionWhileExecuting> executer == null");
                    return false;
                }

                List<string> symbols = new List<string>();
                JArray arraySymbols = new JArray();
                JArray arrayInitPosition = new JArray();

                foreach (var eachPosition in InitPostionSource)
                {
                    symbols.Add(eachPosition.Item1);
                    arraySymbols.Add(eachPosition.Item1);

                    JObject objectPosition = new JObject();
                    // The command holds the trade symbol, while profits stay keyed by the original
                    // symbol in symbolStrings.
                    string tradeSymbol = GetTradeSymbolID(eachPosition.Item1);
                    objectPosition.Add("Symbol", tradeSymbol);
                    objectPosition.Add("Position", eachPosition.Item2);
                    objectPosition.Add("Price", eachPosition.Item3);
                    objectPosition.Add("FromLastExecution", eachPosition.Item4);

                    // The entry time is added only when the fifth item parses as a date. Otherwise
                    // the position goes out without an "Entry".
                    if (DateTime.TryParse(eachPosition.Item5, out DateTime entryTime))
                    {
                        objectPosition.Add("Entry", XSTradeSetting.TimeConvert(entryTime));
                    }

                    arrayInitPosition.Add(objectPosition);
                }

                //ModifyPositionWhileExecuting
                JObject cmd = new JObject();
                cmd.Add("Action", (int)action);
                cmd.Add("InstanceID", executer.InstanceNum);
                cmd.Add("StrategyID", executer.Strategy.ID);
                cmd.Add("Syms", arraySymbols);
                cmd.Add("InitPositions", arrayInitPosition);
                cmd.Add("Sync", isSync);
                cmd.Add("NewInventory", NewInventory);

                // 透過修改倉位時利潤歸零或記錄新倉位建立時間
                bool EnableInitPosition = executer.Strategy.TradeParameter.EnableInitPosition &&
                                                executer.Strategy.TradeParameter.Account.EnableRealDeal;
                var symbolStrings = InitPostionSource.Select(pos =>  pos.Item1 ).ToList();
                switch (action)
                {
                    case XSATAction.Replace:
                        _profitManager?.NewSymbolProfits(strategyID, symbolStrings, EnableInitPosition);
                        break;
                    // Reset leaves profits untouched when NewInventory is set. Replace starts new
                    // symbol profits, and Drop always resets them.
                    case XSATAction.Reset:
                        if (!NewInventory)
                            _profitManager?.ResetSymbolProfits(strategyID, symbolStrings, EnableInitPosition);
                        break;
                    case XSATAction.Drop:
                        _profitManager?.ResetSymbolProfits(strategyID, symbolStrings, EnableInitPosition);
                        break;
                }

                Logger.LogManager.Info($"<ModifyPositionWhileExecuting> ToSend action : {action.ToString()}, strategyID : {strategyID}");
                executer?.ModifyPositionWhileExecuting(JsonConvert.SerializeObject(cmd));
            }

            return true;
        }
        #endregion

        #endregion
    }

}
