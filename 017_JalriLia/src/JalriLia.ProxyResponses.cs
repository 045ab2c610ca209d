using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.ExportImport;
using BrideMex.Common.Trade;
using BrideMex.Interface;
using BrideMex.Interface.Manager;
using BrideMex.Interface.Util;
using BrideMex.Utilities;
using BrideMex.Utilities.Logger;
using BrideMex.Utilities.Storage;
using static JalriLia.XSTradeSoundManager;
using JalriLia.DataTransferObject;
using JalriLia.ExportImport;
using JalriLia.Properties;

namespace JalriLia
{
    /// <summary>
    /// Class JalriLia
    /// </summary>
    public partial class JalriLia : IJalriLia
    {
        /// <summary>
        /// Adds the extra symbol.
        /// </summary>
        /// <param name="strategyID">The strategy identifier.</param>
        /// <param name="extraSymbols">The extra symbols.</param>
        /// <param name="IsAutoExecSymbolHasPosition">if set to <c>true</c> [is automatic execute symbol has position].</param>
        private void ModifyExecutingSymbol(string strategyID, string extraSymbols, bool IsAutoExecSymbolHasPosition = false)
        {
            //在執行條件中若有多商品模式時
            //因為定時執行後商品會新增至strategy.symbols,但ATS上的
            //Executer.Symbols並不會更新，若策略同時又在Realtime或Fixed
            //模式，選擇商品時看不到新增的股票。
            XSTradeStrategy strategy = getStrategyRef(strategyID);
            if (strategy == null)
                return;

            //考虑到实时output需求增加属性判断是否自动执行，
            if (!IsAutoExecSymbolHasPosition && !strategy.IsAutoExcuteNewSymbol)
            {
                // The method continues only when the caller forces it or the strategy opts in to
                // auto-executing new symbols.
                return;
            }

            // Symbols are validated against the account type only when real trading is enabled.
            var account = strategy.TradeParameter.Account.EnableRealDeal ? strategy.TradeParameter.Account.AccountType : TradeAccountType.None;
            string validExtraSymbols;
            XQSymbolGroupUtil.FilterInvalidateSymbols(extraSymbols, out validExtraSymbols, account);
            // If every extra is filtered out, nothing changes and nothing is logged.
            if (validExtraSymbols == String.Empty)
                return;

            Dictionary<string, string> extraTradeIDdict;
            XQSymbolGroupUtil.CheckTradeSymbolID(validExtraSymbols, out extraTradeIDdict);

            Dictionary<string, string> symbolTradeIDdict;
            XQSymbolGroupUtil.CheckTradeSymbolID(strategy.Symbols, out symbolTradeIDdict);

            var extras = validExtraSymbols.Split(',');

            HashSet<string> newSet = new HashSet<string>();
            HashSet<string> tradeIDSet = new HashSet<string>();

            //多商品交易策略, 當條件滿足需要新增其他股票時, 若此股票的TradeID已存在交易商品中, 則略過該筆商品

            foreach (var extra in extras)
            {
                // Extras with no trade ID entry are dropped.
                if (extraTradeIDdict.TryGetValue(extra, out string tmpTradeID))
                {
                    // An extra is skipped if its trade ID already belongs to a strategy symbol or
                    // was taken earlier in this batch, so the first symbol wins. For example, with
                    // extras "A,B" both mapping to trade ID T and T not yet traded, only A is
                    // added.
                    if (!symbolTradeIDdict.Any(x => x.Value == tmpTradeID) && !tradeIDSet.Any(x => x == tmpTradeID))
                    {
                        newSet.Add(extra);
                        tradeIDSet.Add(tmpTradeID);
                    }
                }
            }

            string validSymbols = string.Join(",", newSet);

            if (validSymbols == String.Empty)
                return;

            // The strategy list gets the new symbols even when no executer is running. A running
            // executer is updated below.
            strategy.Symbols += "," + validSymbols;
            XQSymbolGroupUtil.FormatStockNameListAT(out var formatList, validSymbols, true);
            string addSymbol = "新增商品: " + string.Join(",", formatList);
            Logger.LogManager.Info(strategy.Name + addSymbol);

            //店頭交易暫時不做和庫存連動
            bool hasInitPosition = strategy.TradeParameter.EnableInitPosition && strategy.TradeParameter.Account.EnableRealDeal;

            // Profit entries start from the initial position only when both that and real trading
            // are enabled.
            _profitManager?.NewSymbolProfits(strategyID, newSet.ToList(), hasInitPosition);

            // The executer lookup and AddSymbol happen under the same lock used for the other
            // executer changes in this class.
            lock (_strategyLock)
            {
                var executer = GetExecuter(strategyID);
                if (executer == null)
                    return;

                executer.AddSymbol(validSymbols);
            }
        }

        /// <summary>
        /// Gets the extra export item.
        /// </summary>
        /// <param name="strategyIDs">The strategy i ds.</param>
        /// <returns>ExportItem.</returns>
        private ExportItem GetExtraExportItem(List<string> strategyIDs)
        {
            // Each strategy contributes its script plus its filter or symbol-list group. Missing
            // strategies are skipped.
            ExportItem exportItem = new ExportItem();
            foreach (var strategyID in strategyIDs)
            {
                var strategy = getStrategyRef(strategyID);
                if (strategy == null)
                    continue;

                exportItem.ExportScripts.Add(strategy.ScriptSetting.Script.ScriptID);
                if (strategy.SymbolGroupType == SymbolGroupType.Filter)
                {
                    exportItem.ExportFilterStocks.Add(strategy.SymbolGroupID);
                }
                else if (strategy.SymbolGroupType == SymbolGroupType.SymbolList)
                {
                    exportItem.ExportSymbolLists.Add(strategy.SymbolGroupID);
                }
            }
            return exportItem;
        }

        /// <summary>
        /// Sets all symbol state.
        /// </summary>
        /// <param name="strategyID">The strategy identifier.</param>
        /// <param name="state">The state.</param>
        /// <param name="keepError">if set to <c>true</c> [keep error].</param>
        private void SetStrategyAllSymbolState(string strategyID, SymbolExecStateEnum state, bool keepError = false)
        {
            var strategy = getStrategyRef(strategyID);
            if (strategy == null)
                return;

            // With keepError, symbols already in Error keep it. The profit manager gets the same
            // flag so both stay aligned.
            lock (_strategyLock)
            {
                foreach (var symbolState in strategy.ExecSymbols)
                {
                    if (keepError && symbolState.state == SymbolExecStateEnum.Error)
                        continue;
                    symbolState.state = state;
                }
            }
            _profitManager?.SetAllSymbolExexState(strategyID, state, keepError);
        }

        /// <summary>
        /// Notifies the engine status.
        /// </summary>
        /// <param name="status">The status.</param>
        private void XSTradeProxyStatusNotify(DAQEngineStatus status)
        {
            //程式當機
            if (status == DAQEngineStatus.Unexpected)
            {
                Logger.LogManager.Error($"DAQEngine state: ", status.ToString());
                // On an unexpected engine state, every executing strategy is stopped, its script
                // instance removed and its executer dropped.
                var list = GetExecutingList(true);
                foreach (var strategyID in list)
                {
                    _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", strategyID, ActionType.SystemError, "DAQEngine error");
                    Stop(strategyID, StopBy.SERVER, true);
                    var executer = this.GetExecuter(strategyID);
                    if (executer != null)
                    {
                        // The message is set while the executer is still reachable, because
                        // RemoveExecuter drops it from GetExecuter lookups.
                        executer.Strategy.LastErrorMsg = "DAQEngine error";
                        // A value of -1 means no script instance is attached.
                        if (executer.ScritpInstanceID != -1)
                            XQScriptManager.RemoveScriptInstance(executer.ScritpInstanceID);
                        RemoveExecuter(executer.Strategy.ID);
                    }
                    // Error is set after Stop and executer removal, so the strategy ends in Error.
                    SetStrategyState(strategyID, StrategyState.Error);
                    SetStrategyAllSymbolState(strategyID, SymbolExecStateEnum.Error);
                    // A null symbol reports a change for the whole strategy rather than for one
                    // symbol.
                    StrategySymbolStateChange?.Invoke(strategyID, null);
                }

                // This runs once, after all strategies are torn down.
                XQStockkeyWrapper.OnDAQEngineConnectError();
            }
            else if (status == DAQEngineStatus.Initialized)
            {
                tryResendInitializeState();
            }
            Logger.LogManager.Info($"DAQEngine state: ", status.ToString());
        }

        /// <summary>
        /// Notifies the binary data.
        /// </summary>
        /// <param name="data">The data.</param>
        private void XSTradeProxyBinaryDataNotify(byte[] data)
        {
            try
            {
                Stopwatch notifyTimer = new Stopwatch();
                notifyTimer.Start();

                int currentSerial = parseBinary(data);

                // The serial must be exactly one more than the last accepted one. On a gap or a
                // repeat only a log line is written and the stored serial is not advanced, so it
                // moves only on consecutive events: with last 10, an incoming 12 is logged and
                // last stays 10, and a later 11 is accepted.
                if (currentSerial != _lastEventSerialID + 1)
                {
                    Logger.LogManager.Error("ISSUE #6807", $"EventSerialID order is incorrect, last:{_lastEventSerialID}, current:{currentSerial}");
                }
                else
                {
                    _lastEventSerialID = currentSerial;
                }

                notifyTimer.Stop();

                // The timing covers parsing and the serial check only. Anything over 50 ms is
                // logged as a warning.
                if (notifyTimer.ElapsedMilliseconds > 50)
                {
                    Logger.LogManager.Warn("NOTIFY_ELAPSE", $"longer time to process notify, {notifyTimer.ElapsedMilliseconds} ms");
                }
                // The notifying thread pauses about a millisecond after every notify.
                Thread.Sleep(1);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. The serial is unchanged when parsing
                // fails.
                Logger.LogManager.Error("Parse binary error:" + (ex.InnerException ?? ex).ToString());
            }
        }

        /// <summary>
        /// Notifies the data.
        /// </summary>
        /// <param name="notifyType">The notify type.</param>
        /// <param name="data">The data.</param>
        private void XSTradeProxyDataNotify(XSTradeProxyNotifyType notifyType, string data)
        {
            Stopwatch notifyTimer = new Stopwatch();
            notifyTimer.Start();

            // Only ATService notifies are handled. Other types return without timing or logging.
            if (notifyType != XSTradeProxyNotifyType.ATServiceNotify)
                return;

            JToken parsedData = null;
            try
            {
                parsedData = JToken.Parse(data);
            }
            catch (JsonReaderException ex)
            {
                Logger.LogManager.Error("Parse ATService Json notify error" + ex.Message);
                return;
            }
            catch (Exception ex)
            {
                Logger.LogManager.Error("Unknow ATService Json notify error" + ex.Message);
                return;
            }

            // Only an array is processed. A single parsed object is dropped without a log line.
            if (parsedData.Type == JTokenType.Array)
            {
                JArray jsonArray = parsedData as JArray;

                foreach (var paresdToken in jsonArray)
                {
                    // Each entry has its own try block, so one bad entry does not stop the rest.
                    try
                    {
                        processResponseData(paresdToken.Value<JObject>());
                    }
                    catch (Exception ex)
                    {
                        Logger.LogManager.Error(ex.ToString());
                    }
                }
                try
                {
                    // The whole array is recorded, including entries whose processing failed. A
                    // failure here is logged separately.
                    _executionRecordManager?.AddXSServerExecutionRecord(jsonArray);
                }
                catch (Exception ex)
                {
                    Logger.LogManager.Error(ex.ToString());
                }
            }
            notifyTimer.Stop();
            if (notifyTimer.ElapsedMilliseconds > 50)
            {
                Logger.LogManager.Warn("NOTIFY_ELAPSE", $"longer time to process notify, {notifyTimer.ElapsedMilliseconds} ms");
            }
        }

        /// <summary>
        /// Prechecks the freq limit.
        /// </summary>
        /// <param name="executer">The executer.</param>
        /// <param name="auth">The auth.</param>
        /// <returns>System.Boolean.</returns>
        private bool PreCheckFreqLimit(Executer executer, AutoTradeAuth auth)
        {
            try
            {
                var strategy = executer.Strategy;
                // With auto-trade disabled, only Freq 8 without adjusted frequency passes. Any
                // other auth passes, and an exception is logged and also passes.
                if (auth == AutoTradeAuth.Disabled)
                {
                    if (strategy.ScriptSetting.Freq != 8 ||
                        strategy.ScriptSetting.UseAdjustFreq)
                        return false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogManager.Error(ex.ToString());
            }
            return true;
        }

        /// <summary>
        /// Prechecks the group limit.
        /// </summary>
        /// <param name="executer">The executer.</param>
        /// <param name="auth">The auth.</param>
        /// <returns>System.Boolean.</returns>
        private bool PreCheckGroupLimit(Executer executer, AutoTradeAuth auth)
        {
            try
            {
                var strategy = executer.Strategy;
                // With auto-trade disabled, only strategies without a symbol group pass.
                if (auth == AutoTradeAuth.Disabled &&
                    strategy.SymbolGroupType != SymbolGroupType.None)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogManager.Error(ex.ToString());
            }
            return true;
        }

        /// <summary>
        /// Prechecks the filter group limit.
        /// </summary>
        /// <param name="executer">The executer.</param>
        /// <param name="auth">The auth.</param>
        /// <returns>System.Boolean.</returns>
        private bool PreCheckFilterGroupLimit(Executer executer, AutoTradeAuth auth)
        {
            try
            {
                var strategy = executer.Strategy;

                // Only filter groups consult the UI rule check. A result of 2 blocks and any other
                // value passes.
                if (strategy.SymbolGroupType == SymbolGroupType.Filter)
                {
                    var uiRuleResult = XQAppWrapper.XSUIRuleCheckCondition("");
                    if (uiRuleResult == 2)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogManager.Error(ex.ToString());
            }
            return true;
        }

        /// <summary>
        /// Checks the field limit.
        /// </summary>
        /// <param name="strategyID">The strategy identifier.</param>
        /// <param name="obj">The notify object.</param>
        /// <returns>System.Boolean.</returns>
        private bool CheckFieldLimit(string strategyID, JObject obj)
        {
            try
            {
                // This applies only with auto-trade disabled and Data.ErrCode equal to 1403. A
                // missing Data or ErrCode returns true.
                if (XQAppWrapper.GetAutoTradeAuth() == AutoTradeAuth.Disabled &&
                    obj.TryGetValue("Data", out var dataToken) &&
                    dataToken.Value<JObject>().TryGetValue("ErrCode", out var errToken) &&
                    errToken.Value<int>() == 1403
                    )
                {
                    var executer = GetExecuter(strategyID);
                    // LastErrorMsg works as a once-flag: the popup is shown only while the message
                    // differs. The method returns false either way.
                    if (executer != null && executer.Strategy.LastErrorMsg != Resource.Trial_Message_Script)
                    {
                        TrialPopup?.Invoke(strategyID, Resource.Trial_Message_Script, 3);
                        executer.Strategy.LastErrorMsg = Resource.Trial_Message_Script;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogManager.Error(ex.ToString());
            }
            return true;
        }

        /// <summary>
        /// Processes the response data.
        /// </summary>
        /// <param name="jobj">The jobj.</param>
        /// <returns>System.Boolean.</returns>
        private bool processResponseData(JObject jobj)
        {
            if (jobj == null)
                return false;

            // StrategyID, SymbolID, ActionType and TriggerTime must all be present, otherwise
            // nothing is processed and false is returned. TriggerTime is only checked for presence
            // here.
            if (!jobj.TryGetValue("StrategyID", out JToken token))
                return false;

            string strategyID = token.Value<string>();
            if (!jobj.TryGetValue("SymbolID", out token))
                return false;

            string symbolID = token.Value<string>();
            if (!jobj.TryGetValue("ActionType", out token))
                return false;

            int actionType = token.Value<int>();
            if (!jobj.TryGetValue("TriggerTime", out token))
                return false;

            // Unlisted action types do nothing but still return true.
            switch ((ActionType)actionType)
            {
                case ActionType.StrategyStop:
                case ActionType.StrategyError:
                case ActionType.StrategyStart:
                case ActionType.StrategyWarning:
                case ActionType.StrategyWarning2:
                    processStrategyState(strategyID, actionType);
                    StrategySymbolStateChange?.Invoke(strategyID, null);
                    break;
                case ActionType.StrategyError2:
                    processStrategySymbolState(strategyID, symbolID, actionType);
                    // The symbol is marked Error before the field-limit check, and the check's
                    // result is not used here.
                    CheckFieldLimit(strategyID, jobj);
                    break;

                case ActionType.OrderFilled:
                case ActionType.OrderPartFilled:
                case ActionType.OrderStopLosed:
                case ActionType.StrategyIntFinish:
                    processStrategySymbolState(strategyID, symbolID, actionType);
                    break;
                case ActionType.OrderRejection:
                case ActionType.OrderCanceled:
                case ActionType.OrderModified:
                case ActionType.OrderRequest:
                    processStrategyStatement(jobj, strategyID, symbolID);
                    if (jobj.TryGetValue("SymbolStatement", out token))
                    {
                        UpdateInitPosition(strategyID, symbolID, token.Value<JObject>());
                    }
                    break;
                case ActionType.OrderAccepted:
                    processStrategyStatement(jobj, strategyID, symbolID);
                    if (jobj.TryGetValue("SymbolStatement", out token))
                    {
                        UpdateInitPosition(strategyID, symbolID, token.Value<JObject>());
                    }
                    // The sound is queued only on OrderAccepted, after the statement and position
                    // are updated.
                    playFilledSound(jobj, strategyID);
                    break;
                case ActionType.ActionTakeProfit:
                case ActionType.ActionStopLost:
                case ActionType.ActionModifyEntryPrice:
                    processStrategyStatement(jobj, strategyID, symbolID);
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Processes the strategy statement.
        /// </summary>
        /// <param name="jobj">The jobj.</param>
        /// <param name="strategyID">The strategy identifier.</param>
        /// <param name="symbolID">The symbol identifier.</param>
        private void processStrategyStatement(JObject jobj, string strategyID, string symbolID)
        {
            if (jobj.TryGetValue("StrategyStatement", out JToken token))
            {
                var strategy = getStrategyRef(strategyID);
                if (strategy == null)
                    return;

                // The statement is forwarded only for a symbol already in ExecSymbols. Unlike the
                // symbol-state path, nothing is added here.
                var symol = strategy.ExecSymbols.FirstOrDefault(s => s.SymbolID == symbolID);
                if (symol == null)
                    return;

                _profitManager?.OnDataNotify(strategyID, token.Value<JObject>());
            }
        }

        /// <summary>
        /// Plays the filled sound.
        /// </summary>
        /// <param name="jobj">The jobj.</param>
        /// <param name="strategyID">The strategy identifier.</param>
        private void playFilledSound(JObject jobj, string strategyID)
        {
            var strategy = getStrategyRef(strategyID);
            if (strategy == null)
                return;

            if (jobj.TryGetValue("Data", out JToken dataToken))
            {
                // A Section present with a value other than 3 suppresses the sound. A missing
                // Section lets it play.
                if (dataToken.Value<JObject>().TryGetValue("Section", out JToken sectionToken) &&
                    sectionToken.Value<int>() != 3)
                    return;

                if (dataToken.Value<JObject>().TryGetValue("BS", out JToken bsToken))
                {
                    TradeSoundSetting soundSetting = strategy.TradeParameter.SoundSetting;
                    // BS 0 selects the buy sound. Any other value selects the sell sound.
                    if (bsToken.Value<int>() == 0)
                    {
                        if (soundSetting.IsSetBuySound)
                        {
                            // A failure to queue the sound is written as a StrategyInfo record
                            // naming only the file, not its full path.
                            if (!SoundManager.AddToPlayList(soundSetting.BuySoundPath, strategyID, "buy"))
                            {
                                string failMessage = string.Format(Resource.SoundNotExist, Resource.Bid, Path.GetFileName(soundSetting.BuySoundPath));
                                _executionRecordManager.AddCustomExecutionRecord(System.DateTime.Now, "", strategyID, ActionType.StrategyInfo, failMessage);
                            }
                        }
                    }
                    else
                    {
                        if (soundSetting.IsSetSellSound)
                        {
                            if (!SoundManager.AddToPlayList(soundSetting.SellSoundPath, strategyID, "sell"))
                            {
                                string failMessage = string.Format(Resource.SoundNotExist, Resource.Ask, Path.GetFileName(soundSetting.SellSoundPath));
                                _executionRecordManager.AddCustomExecutionRecord(System.DateTime.Now, "", strategyID, ActionType.StrategyInfo, failMessage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the initial position.
        /// </summary>
        /// <param name="strategyID">The strategy identifier.</param>
        /// <param name="symbolID">The symbol identifier.</param>
        /// <param name="symbolStmt">The symbol statement.</param>
        private void UpdateInitPosition(string strategyID, string symbolID, JObject symbolStmt)
        {
            JToken positionToken = null;
            JToken avgPriceToken = null;
            Dictionary<string, string> symbolTradeIDPair = null;

            XSTradeStrategy strategy = getStrategyRef(strategyID);
            // Positions reported by the server are applied only when the source is not Real.
            if (strategy == null || strategy.TradeParameter.PositionSource == InitPositionSource.Real)
                return;

            if (!symbolStmt.TryGetValue("Position", out positionToken))
                return;

            if (!symbolStmt.TryGetValue("AveragePrice", out avgPriceToken))
                return;

            // get trade symbol id
            if (XQSymbolGroupUtil.CheckTradeSymbolID(symbolID, out symbolTradeIDPair) < 0)
                return;

            // A negative result or no trade ID for this symbol leaves the positions untouched.
            if (symbolTradeIDPair == null || !symbolTradeIDPair.ContainsKey(symbolID))
                return;

            // Zero positions are dropped before this update, so a zero written by this call stays
            // in the list until the next call. Entries A=0 and B=5 with an update of C=0 leave B=5
            // and C=0.
            RemovePositionZero(strategy);

            // update position
            UpdateInitPosition(
                strategy,
                symbolTradeIDPair[symbolID],
                positionToken.Value<int>(),
                Convert.ToDecimal(avgPriceToken.Value<double>()));

            // Listeners are told first, then the whole strategy is persisted on every update.
            StrategyPropertyChange?.Invoke(strategyID, StrategyChangeEnum.modifyInitPosition);
            _persistStorage.Save(XSTradeStrategyDTOConverter.Convert(strategy));
        }

        private void RemovePositionZero(XSTradeStrategy strategy)
        {
            // This replaces the list with a new instance rather than editing it in place.
            List<TradePosition> newPosition = strategy.TradeParameter.InitPosition.Where(p => p.Position != 0).ToList();
            strategy.TradeParameter.InitPosition = newPosition;
        }

        /// <summary>
        /// Updates the initial position.
        /// </summary>
        /// <param name="strategy">The strategy.</param>
        /// <param name="tradeID">The trade identifier.</param>
        /// <param name="newPosition">The new position.</param>
        /// <param name="newAvgPrice">The new average price.</param>
        private void UpdateInitPosition(XSTradeStrategy strategy, string tradeID, int newPosition, decimal newAvgPrice)
        {
            lock (_strategyLock)
            {
                // Entries are matched by trade ID, not symbol ID. The first match is overwritten
                // and a miss appends a new entry.
                TradePosition target = strategy.TradeParameter.InitPosition.Find(p => p.Symbol == tradeID);
                if (target != null)
                {
                    target.Position = newPosition;
                    target.Price = newAvgPrice;
                }
                else
                {
                    strategy.TradeParameter.InitPosition.Add(new TradePosition()
                    {
                        Symbol = tradeID,
                        Position = newPosition,
                        Price = newAvgPrice
                    });
                }
            }
        }

        /// <summary>
        /// Processes the strategy state.
        /// </summary>
        /// <param name="strategyID">The strategy identifier.</param>
        /// <param name="actionType">Type of the action.</param>
        private void processStrategyState(string strategyID, int actionType)
        {
            // The executer is fetched once before the switch. Every branch tolerates null.
            var executer = GetExecuter(strategyID);
            switch ((ActionType)actionType)
            {
                case ActionType.StrategyError:
                    SetStrategyState(strategyID, StrategyState.Error);
                    SetStrategyAllSymbolState(strategyID, SymbolExecStateEnum.Error);
                    // Script removal, timeout cancel and executer removal happen together under
                    // the strategy lock.
                    lock (_strategyLock)
                    {
                        if (executer != null)
                        {
                            if (executer.ExecuteType == ExecuteBy.Schedule)
                            {
                                ScheduleExecuteErrorPushToMobile.Instance.Push(executer.Strategy.ID, executer.Strategy.Name);
                            }
                            if (executer.ScritpInstanceID != -1)
                                XQScriptManager.RemoveScriptInstance(executer.ScritpInstanceID);
                            executer.CancelTimeout();
                            RemoveExecuter(executer.Strategy.ID);
                        }
                    }
                    break;
                case ActionType.StrategyStop:
                    SetStrategyState(strategyID, StrategyState.Waiting);
                    // The true flag keeps symbols already in Error. All other symbols become
                    // Finished.
                    SetStrategyAllSymbolState(strategyID, SymbolExecStateEnum.Finished, true);

                    if (executer != null)
                    {
                        // The upload happens only for real trading with an initial position taken
                        // from the execute input, and it runs before the executer is removed.
                        if ((executer.Strategy != null)
                            && (executer.Strategy.TradeParameter.Account.EnableRealDeal)
                            && (executer.Strategy.TradeParameter.EnableInitPosition)
                            && (executer.Strategy.TradeParameter.PositionSource == InitPositionSource.ExecuteInputPosition))
                        { uploadStrategyToServer(new List<XSTradeStrategy>() { executer.Strategy }, false); }

                        if (executer.ScritpInstanceID != -1)
                            XQScriptManager.RemoveScriptInstance(executer.ScritpInstanceID);
                        executer.CancelTimeout();
                        RemoveExecuter(executer.Strategy.ID);
                    }

                    break;
                case ActionType.Start:
                case ActionType.StrategyStart:
                    SetStrategyState(strategyID, StrategyState.StrategyState_Executing);
                    break;
                case ActionType.StrategyWarning:
                case ActionType.StrategyWarning2:
                    {
                        lock (_strategyLock)
                        {
                            if (executer != null)
                            {
                                // A warning cancels the timeout but keeps the executer.
                                executer.CancelTimeout();
                            }
                        }
                        SetStrategyState(strategyID, StrategyState.Warning);
                    }
                    break;
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Processes the strategy symbol state.
        /// </summary>
        /// <param name="strategyID">The strategy identifier.</param>
        /// <param name="symbolID">The symbol identifier.</param>
        /// <param name="actionType">Type of the action.</param>
        private void processStrategySymbolState(string strategyID, string symbolID, int actionType)
        {
            var strategy = getStrategyRef(strategyID);
            if (strategy == null)
                return;

            // A Waiting strategy ignores all symbol-level updates, including errors.
            if (strategy.State == StrategyState.Waiting)
                return;

            // An unknown symbol is added as Waiting before the action is checked. Fill events
            // therefore still register the symbol even though they return below without any
            // notification.
            var symbol = strategy.ExecSymbols.FirstOrDefault(s => s.SymbolID == symbolID);
            if (symbol == null)
            {
                symbol = new SymbolExecState()
                {
                    SymbolID = symbolID,
                    state = SymbolExecStateEnum.Waiting
                };
                strategy.ExecSymbols.Add(symbol);
            }

            switch ((ActionType)actionType)
            {
                case ActionType.StrategyError2:
                    //3174與server討論結果增加讓股票有機會進來
                    symbol.state = SymbolExecStateEnum.Error;
                    break;

                case ActionType.StrategyIntFinish:
                    symbol.state = SymbolExecStateEnum.Finished;
                    break;

                case ActionType.OrderStopLosed:
                    // If the strategy is Stopped, the state stays as it is, but the profit manager
                    // and listeners are still notified below.
                    if (strategy.State != StrategyState.Stopped)
                    {
                        //3032
                        symbol.state = SymbolExecStateEnum.Waiting;
                    }
                    break;

                case ActionType.OrderPartFilled:
                    return;

                case ActionType.OrderFilled:
                    return;

                default:
                    return;
            }

            // The profit manager is updated before listeners are notified.
            _profitManager?.SetSymbolExexState(strategyID, symbolID, symbol.state);
            StrategySymbolStateChange?.Invoke(strategyID, symbol);
        }

        /// <summary>
        /// Gets the temporary file.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns>System.String.</returns>
        private string getTempFile(string extension)
        {
            // Only a random path in the temp folder is returned, with its extension replaced. No
            // file is created here.
            return Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), extension);
        }

        /// <summary>
        /// Exports the XSB.
        /// </summary>
        /// <param name="exportScripts">The export scripts.</param>
        /// <param name="exportSetting">The export setting.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="tmpXSB">The temporary XSB.</param>
        /// <returns>System.Boolean.</returns>
        private bool exportXSB(List<string> exportScripts, XSTradeStrategyExportSetting exportSetting, IntPtr parent, out string tmpXSB)
        {
            tmpXSB = getTempFile("xsb");

            XQScriptManager.ExportItems(exportSetting.RefDependencyFunction, string.Join(";", exportScripts), exportSetting.ExportKey, tmpXSB, exportSetting.CannotViewCode, parent, exportSetting.OldStylePath);
            // Success is judged only by the temp file existing. tmpXSB is set even on failure.
            if (!File.Exists(tmpXSB))
            {
                Logger.LogManager.Error("Export tmp XSB fail");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exports the dstx.
        /// </summary>
        /// <param name="exportFilterStocks">The export filter stocks.</param>
        /// <param name="exportSetting">The export setting.</param>
        /// <param name="tmpDSTX">The temporary dstx.</param>
        /// <returns>System.Boolean.</returns>
        private bool exportDSTX(List<string> exportFilterStocks, XSTradeStrategyExportSetting exportSetting, out string tmpDSTX)
        {
            tmpDSTX = getTempFile("dstx");

            // A fresh setting points FilePath at the temp file, so the caller's setting is not
            // modified.
            XSTradeStrategyExportSetting setting = new XSTradeStrategyExportSetting();
            setting.FilePath = tmpDSTX;
            setting.CannotViewCode = exportSetting.CannotViewCode;
            setting.OldStylePath = exportSetting.OldStylePath;
            setting.ExportKey = exportSetting.ExportKey;
            setting.RefDependencyFunction = exportSetting.RefDependencyFunction;

            XQSymbolGroupUtil.ExportStrategyWithScript(exportFilterStocks, setting);
            if (!File.Exists(tmpDSTX))
            {
                Logger.LogManager.Error("tmp DSTX not exist");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Packages the files.
        /// </summary>
        /// <param name="outPath">The out path.</param>
        /// <param name="package">The package.</param>
        /// <returns>System.Boolean.</returns>
        private bool PackageFiles(string outPath, ExportPackage package)
        {
            Logger.LogManager.Info("PackageFiles");
            // FileMode.Create overwrites an existing file. Exceptions propagate, so true is the
            // only value returned.
            using (System.IO.FileStream writer = new System.IO.FileStream(outPath, System.IO.FileMode.Create))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(writer, package);
                writer.Flush();
                writer.Close();
                writer.Dispose();
            }
            return true;
        }
    }
}
