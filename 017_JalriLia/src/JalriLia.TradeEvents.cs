/*
 * Moves auto-trade strategies from pre-execution into execution and reacts to account, fill, file
 * and symbol-group events while they run. queryHoldingAndExcute fills a pre-executing strategy's
 * symbol list from account holdings. When the executer reports no further pre-execute step,
 * executeSuccess builds the script instance, per-symbol states and profit entries, writes a usage
 * record and starts the executer; executeError instead records the failure and sets the strategy
 * to Error. Fill records pass through UpdateInitPosition, UpdateExecutingStrategySymbol and
 * SyncExecutingStrategySymbol, which filter strategies by account, position source and order type.
 * Holding and group changes hand newly returned symbols to ModifyExecutingSymbol, with shared
 * collections guarded by _strategyLock and _executerLock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.Script;
using BrideMex.Common.Trade;
using BrideMex.Common.XSTradeProfit;
using BrideMex.Interface.Manager;
using BrideMex.Interface.Util;
using JalriLia.ExecutionRecord;
using JalriLia.PushNotification;

namespace JalriLia
{
    /// <summary>
    /// 單例 自動交易策略管理中心
    /// </summary>
    public partial class JalriLia : BrideMex.Interface.Manager.IJalriLia
    {
        /// <summary>
        /// Refreshes holdings for the strategy's account and returns false only on a null executer
        /// or strategy, or on a failed query; it returns true even when the strategy is not
        /// pre-executing and nothing else happens.
        /// </summary>
        bool queryHoldingAndExcute(Executer executer)
        {
            if (executer == null || executer.Strategy == null)
                return false;
            TradeAccountSetting accountSetting = executer.Strategy.TradeParameter.Account;
            var task = XQTradeHelperWrapper.RefreshHoldingPosition(accountSetting.AccountID, accountSetting.TradeType);
            // Wait blocks the calling thread until the refresh completes; if the task faults,
            // Task.Wait throws an AggregateException rather than returning a result.
            task.Wait();
            HoldingPositionResult result = task.Result;
            // The error is recorded before the executer is removed, because executeError reads
            // executer.Strategy to build its record and change the state.
            if (!result.Status)
            {
                executeError(executer, Properties.Resource.HoldingQuery_Fail);
                RemoveExecuter(executer.Strategy.ID);
                return false;
            }
            // Only a strategy still in Preexecute adopts the holdings as its symbol list; in any
            // other state the query result is ignored.
            if (executer.Strategy.State == StrategyState.Preexecute)
            {
                // The whole symbol list is replaced by the holding symbols joined with commas,
                // e.g. holdings 2330 and 2317 give "2330,2317". An empty holding list gives an
                // empty string.
                executer.Strategy.Symbols = string.Join(",", result.Positions.Select(s => { return s.Symbol; }));
                _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, string.Empty, executer.Strategy.ID, ActionType.Miscellaneous_Log, "庫存商品已取回");
                // When preCheckSymbol rejects the symbols, the method stops here and still returns
                // true.
                if (preCheckSymbol(executer))
                {
                    TradeAccountInfo tAccInfo = XQTradeHelperWrapper.GetAccountInfo(executer.Strategy.TradeParameter.Account.AccountID);
                    // The account's TSID is copied onto the strategy's account setting, or set to
                    // empty when no account info is found.
                    executer.Strategy.TradeParameter.Account.TSID = tAccInfo != null ? tAccInfo.TSID : string.Empty;

                    // Marks the pre-execute step keyed by SymbolGroupID as done; when
                    // NextPreExecute reports no further step, execution starts immediately through
                    // executeSuccess.
                    executer.FinishPreExecute(executer.Strategy.SymbolGroupID);
                    if (!executer.NextPreExecute())
                    {
                        executeSuccess(executer);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Keeps one watcher per file path, raising OnFileChanged only on LastWrite changes.
        /// Returns false when the file does not exist, and true whether the path was newly watched
        /// or already watched.
        /// </summary>
        bool watchFileChange(string filePath)
        {
            if (!File.Exists(filePath))
                return false;
            if (!_fileWatchers.ContainsKey(filePath))
            {
                FileSystemWatcher fileWatcher = new FileSystemWatcher();
                // The watcher observes the file's directory, and the filter narrows it to this
                // single file name.
                fileWatcher.Path = Path.GetDirectoryName(filePath);
                fileWatcher.Filter = Path.GetFileName(filePath);
                fileWatcher.NotifyFilter = NotifyFilters.LastWrite;
                fileWatcher.Changed += OnFileChanged;
                // Events are raised only after this flag is set, so the handler is attached before
                // any change can be reported.
                fileWatcher.EnableRaisingEvents = true;
                lock (_strategyLock)
                {
                    // Dictionary.Add throws on a key that already exists, so a given path can hold
                    // only one watcher.
                    _fileWatchers.Add(filePath, fileWatcher);
                }
            }
            return true;
        }
        /// <summary>
        /// Returns false when the file is missing or not watched. The watcher is disposed only when
        /// at most one executer uses this path as its SymbolGroupID, so strategies sharing a file
        /// keep the watcher alive; the caller's own executer counts toward that one while it is
        /// still in _executerList.
        /// </summary>
        bool unWatchFileChange(string filePath)
        {
            if (!File.Exists(filePath) || !_fileWatchers.ContainsKey(filePath))
                return false;

            if (_executerList.Where(x => { return x.Value.Strategy.SymbolGroupID == filePath; }).Count() <= 1)
            {
                lock (_strategyLock)
                {
                    FileSystemWatcher fileWatcher;
                    if (_fileWatchers.TryGetValue(filePath, out fileWatcher))
                    {
                        // Events are disabled before Dispose so that no further change callback is
                        // raised while the watcher is torn down.
                        fileWatcher.EnableRaisingEvents = false;
                        fileWatcher.Dispose();
                    }
                    _fileWatchers.Remove(filePath);
                }
            }
            return true;
        }
        /// <summary>
        /// Runs under _executerLock and acts only on a strategy still in Preexecute; any other
        /// state returns without doing anything.
        /// </summary>
        void executeSuccess(Executer executer)
        {
            lock (_executerLock)
            {
                if (executer.Strategy == null || executer.Strategy.State != StrategyState.Preexecute)
                    return;
                _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, string.Empty, executer.Strategy.ID, ActionType.Miscellaneous_Log, Properties.Resource.PreCheckDone);
                executer.AddCustomExecuteRecord(genATStartUIRecord(executer));
                XQScript script = executer.Strategy.ScriptSetting.Script;
                int instanceID;
                // The script instance is created first, and its ID is stored on the executer
                // before symbol states and profit entries are set up.
                XQScriptManager.AddScriptInstance(ScriptType.AutoTradeScript, script.GroupID, script.ScriptID, script.Name, string.Empty, executer.Strategy.ScriptSetting.Freq, out instanceID, executer.Strategy.Name);
                executer.ScritpInstanceID = instanceID;
                // A null or empty Symbols value gives zero symbols here; Split on an empty string
                // would instead give one empty entry.
                string[] symbols = string.IsNullOrEmpty(executer.Strategy.Symbols) ? (new string[0]) : executer.Strategy.Symbols.Split(',');
                // ExecSymbols is rebuilt from scratch, so every symbol starts in the Waitting
                // state. The change event is raised with a null second argument once the list is
                // reset.
                executer.Strategy.ExecSymbols.Clear();
                foreach (string symbol in symbols)
                {
                    executer.Strategy.ExecSymbols.Add(new SymbolExecState { SymbolID = symbol, state = SymbolExecStateEnum.Waitting });
                }
                StrategySymbolStateChange?.Invoke(executer.Strategy.ID, null);
                #region add account fee
                var accSetting = executer.Strategy.TradeParameter.Account;
                // The fee type stays NoFee unless real dealing is enabled; then a commission
                // broker gives Security, a futures broker gives Future, and any other account type
                // keeps NoFee.
                var feeType = FeeType.NoFee;
                if (accSetting.EnableRealDeal)
                {
                    if (accSetting.AccountType == TradeAccountType.CommissionBroker)
                    {
                        feeType = FeeType.Security;
                    }
                    else if (accSetting.AccountType == TradeAccountType.FuturesBroker)
                    {
                        feeType = FeeType.Future;
                    }
                }
                #endregion
                TradeAccountInfo tAccInfo = XQTradeHelperWrapper.GetAccountInfo(executer.Strategy.TradeParameter.Account.AccountID);
                // The auth field is "Y" only when auto-trade is reported as Authorized, and "N"
                // otherwise.
                string auth = XQAppWrapper.GetAutoTradeAuth() == AutoTradeAuth.Authorized ? "Y" : "N";
                string broker = string.Empty;
                // The broker field is "TSID-type", with type S for a commission broker, F for a
                // futures broker and N otherwise; for example, TSID "ABC" on a futures account
                // gives "ABC-F". It stays empty when real dealing is off or no account info is
                // found.
                if (executer.Strategy.TradeParameter.Account.EnableRealDeal && tAccInfo != null)
                {
                    string type = "N";
                    if (tAccInfo.AccountType == TradeAccountType.CommissionBroker)
                        type = "S";
                    else if (tAccInfo.AccountType == TradeAccountType.FuturesBroker)
                        type = "F";

                    broker = tAccInfo.TSID + "-" + type;
                    // For this TSID, compared without regard to case, the BID is appended as a
                    // third part, e.g. "ABC-S-123".
                    if (string.Equals(tAccInfo.TSID, "SYSCAMPUS", StringComparison.OrdinalIgnoreCase))
                    {
                        //證券商代號
                        broker = broker + "-" + tAccInfo.BID;
                    }
                }
                string schedule = executer.ExecuteType == ExecuteBy.Schedule ? "Y" : "N";
                // symcount carries the full number of execution symbols, while symbols lists only
                // the first 50, joined with commas.
                var recordWriteUrls = new List<Tuple<string, string>>
                {
                    Tuple.Create("auth", auth),
                    Tuple.Create("atid", executer.Strategy.ID),
                    Tuple.Create("guid", executer.Strategy.ScriptSetting.Script.ScriptID),
                    Tuple.Create("freq", executer.Strategy.ScriptSetting.Freq.ToString()),
                    Tuple.Create("symcount", executer.Strategy.ExecSymbols.Count().ToString()),
                    Tuple.Create("symbols", string.Join(",", executer.Strategy.ExecSymbols.Take(50).Select(s => { return s.SymbolID; }))),
                    Tuple.Create("broker", broker),
                    Tuple.Create("schedule", schedule),
                };
                var actType = string.Empty;
                // Normal strategies are logged as "run/user"; every other strategy type is logged
                // as "run/system".
                actType = executer.Strategy.Type == StrategyType.Normal ? "run/user" : "run/system";
                XQAppWrapper.WriteATUserActionLog(actType, recordWriteUrls);
                // Any earlier profit for this strategy ID is cleared before a new entry is created
                // with the chosen fee type and the account's trade fee.
                _profitManager?.ClearStrategyProfit(executer.Strategy.ID);
                _profitManager?.NewStrategyProfit(executer.Strategy.ID, feeType, executer.Strategy.TradeParameter.Account.TradeFee);
                #region 	將 Position 清空, 重取Firm持倉作為初始區間
                // Initial positions are loaded into the symbol profits only when the strategy
                // enables them and real dealing is on.
                bool isEnableInitPosistion = executer.Strategy.TradeParameter.EnableInitPosition && executer.Strategy.TradeParameter.Account.EnableRealDeal;
                _profitManager.NewSymbolProfits(executer.Strategy.ID, symbols.ToList(), isEnableInitPosistion);
                #endregion
                // Execution starts only after the script instance, symbol states and profit
                // entries exist.
                executer.Execute();
                {
                    //自動區間比對交易紀錄
                    XSTradeSetting tradeParam = executer.Strategy.TradeParameter;
                    if (tradeParam.Account.EnableRealDeal)
                    {
                        // Because && binds tighter than ||, each position source is paired with
                        // its own auto-execute flag: Script with IsAutoExecSymbolHasPosition, and
                        // AccountHolding with IsAutoExecSymbolHasPosition_AccountHolding. When the
                        // matching flag is set, the executer's ExtraSymbols are added through
                        // ModifyExecutingSymbol with the flag argument true.
                        if (tradeParam.PositionSource == InitPositionSource.Script && tradeParam.IsAutoExecSymbolHasPosition ||
                            tradeParam.PositionSource == InitPositionSource.AccountHolding && tradeParam.IsAutoExecSymbolHasPosition_AccountHolding)
                        {
                            //有沒有要加入的商品
                            if (executer.ExtraSymbols != string.Empty)
                            {
                                ModifyExecutingSymbol(executer.Strategy.ID, executer.ExtraSymbols, true);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Under _executerLock, a stopped strategy only logs a warning. Otherwise the failure
        /// message is stored and recorded, the executer runs with that record, a mobile push is
        /// sent with the ID and name, and the state is set to Error last.
        /// </summary>
        void executeError(Executer executer, string message)
        {
            lock (_executerLock)
            {
                if (executer.Strategy.State == StrategyState.Stopped)
                {
                    BrideMex.Utilities.Logger.Logger.LogManager.Warn($"{executer.Strategy.Name} has been stopped");
                    return;
                }
                TriggerRecord record = genATStartFailedRecord(executer, message);
                executer.Strategy.LastErrorMsg = message;
                executer.AddCustomExecuteRecord(record);
                executer.Execute();
                string name = executer.Strategy.Name;
                string sid = executer.Strategy.ID;
                ScheduleExecuteErrorPushToMobile.Instance.Push(sid, name);
                SetStrategyState(executer.Strategy.ID, StrategyState.Error);
            }
        }
        /// <summary>
        /// 讀取檔案裡面的symbolids
        /// </summary>
        /// <param name="path">檔案路徑</param>
        /// <returns></returns>
        public string ReadSymbolsFromFile(string path)
        {
            // Every exception, including a missing file, yields an empty string. On success, the
            // lines are joined with commas, upper-cased and stripped of all whitespace; for
            // example, lines "2330 " and "tsla" give "2330,TSLA".
            string result = "";
            List<string> symbolids = new List<string>();
            try
            {
                // FileShare.ReadWrite lets the file be read while another process still has it
                // open for writing.
                using (FileStream ft = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(ft))
                    {
                        while (!sr.EndOfStream)
                        {
                            // Blank lines are kept as empty entries, so lines "a", "", "b" give
                            // "A,,B".
                            symbolids.Add(sr.ReadLine());
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
                return result.ToUpper();
            }
            catch (IOException)
            {
                return result.ToUpper();
            }
            catch (Exception)
            {
                return result.ToUpper();
            }
            // Whitespace is removed after joining, so spaces inside a line are dropped as well; a
            // line "23 30" becomes "2330".
            result = string.Join(",", symbolids).ToUpper();
            return Regex.Replace(result, @"\s", "");
        }

        /// <summary>
        /// Every strategy on the changed account receives whatever ExtraSymbols returns for its
        /// current Symbols and the incoming symbols. A non-empty result is appended directly to the
        /// Symbols string under _strategyLock and then passed to ModifyExecutingSymbol.
        /// </summary>
        void OnAccountHoldingChange(string accID, string symbols)
        {
            //1.自動區間
            //2.循序交易
            //3.同步執行
            //找到使用該帳戶的策略
            foreach (var strategy in _strategyList.Where(x => { return x.TradeParameter.Account.AccountID == accID; }))
            {
                string extraSymbols = ExtraSymbols(strategy.Symbols, symbols);
                if (extraSymbols.Length > 0)
                {
                    lock (_strategyLock)
                    {
                        strategy.Symbols += extraSymbols;
                    }
                    ModifyExecutingSymbol(strategy.ID, extraSymbols);
                }
            }
        }
        /// <summary>
        /// 透過成交server或是push來的成交紀錄來開啟區間
        /// </summary>
        /// <param name="strategyID"></param>
        /// <param name="tradeRecord"></param>
        void OnMatchOrderRecord(string strategyID, MatchOrderRecord tradeRecord)
        {
            // Fills without a strategy ID are dropped here and never reach MatchOrderRecordArrive
            // subscribers.
            if (!string.IsNullOrEmpty(strategyID))
                MatchOrderRecordArrive?.Invoke(strategyID, tradeRecord);
        }
        #region TradeMsg
        /// <summary>
        /// The message is changed in place: it is stamped with local time, status 0 is forwarded
        /// unchanged, status 2 is rewritten to 1 and forwarded, and any other status is not
        /// forwarded.
        /// </summary>
        void OnTradeMessage(TradeMessage tradeMessage)
        {
            tradeMessage.Time = DateTime.Now;
            switch (tradeMessage.Status)
            {
                case 0:
                    {
                        tradeMessage.Status = 0;
                        PushNotificationManager.ProcessTradeMessage(tradeMessage);
                        break;
                    }
                case 2:
                    {
                        tradeMessage.Status = 1;
                        PushNotificationManager.ProcessTradeMessage(tradeMessage);
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion
        void XQTradeHelperWrapper_AccountLogin(TradeAccountInfo accInfo, bool login)
        {
            // Only a login refreshes the push account list; a logout event is ignored.
            if(login)
                _pushNotificationManager.UpdateAccountList();
        }
        /// <summary>
        /// 即時成交找區間看有沒有match 初始持倉會新生成區間
        /// </summary>
        /// <param name="strategyID"></param>
        /// <param name="tradeRecord"></param>
        void UpdateInitPosition(string strategyID, MatchOrderRecord tradeRecord)
        {
            #region 取得更新持倉
            // Only fully filled records are used, meaning nothing remains unmatched and the
            // matched quantity is positive.
            if (tradeRecord.UnMatched != 0) return;
            if (tradeRecord.Matched <= 0) return;
            // The work is done on a cloned strategy, and only for strategies whose initial
            // positions come from account holdings.
            XSTradeStrategy strategy = GetClonedStrategy(strategyID);

            if (strategy == null) return;

            if (strategy.TradeParameter.PositionSource != InitPositionSource.AccountHolding)
            {
                return;
            }

            int signedMatched = tradeRecord.Matched;
            //Make sell become negative
            if (tradeRecord.BuySell == TradeBuySellType.SELL)
            {
                // Sells are made negative so the quantity can be added to the position directly,
                // e.g. a sell of 3 becomes -3.
                signedMatched = -1 * signedMatched;
            }
            int resultPosition;
            double resultPrice;
            string createPositionTime;

            // The clone's initial position for the fill symbol is updated and then saved through
            // ModifyStrategy inside CalcSymbolPriceAndPosition.
            CalcSymbolPriceAndPosition(strategy, tradeRecord.Symbol, signedMatched, tradeRecord.MatchPrice, out resultPosition, out resultPrice, out createPositionTime);
            #endregion
        }
        /// <summary>
        /// 透過成交紀錄更新正在執行的策略
        /// </summary>
        /// <param name="id"></param>
        /// <param name="tradeRecord"></param>
        void UpdateExecutingStrategySymbol(string id, MatchOrderRecord tradeRecord)
        {
            #region 取得匹配成交紀錄的策略
            // Applies the same full-fill rule as UpdateInitPosition before any strategy is
            // examined.
            if (tradeRecord.UnMatched != 0) return;
            if (tradeRecord.Matched <= 0) return;

            List<string> strategyIDResults = new List<string>();

            // Candidates are executing strategies other than id that share the fill's account,
            // enable initial positions from account holdings and auto-execute on position change,
            // and whose order type passes checkOpenPositionAndBuySell.
            GetExecutingList().Select(s => { return GetClonedStrategy(s); })
                .Where(s => s.ID != id)
                .Where(s => s.TradeParameter.Account.AccountID == tradeRecord.Account)
                .Where(s => s.TradeParameter.EnableInitPosition)
                .Where(s => s.TradeParameter.PositionSource == InitPositionSource.AccountHolding)
                .Where(s => s.TradeParameter.IsAutoExecuteWhilePositionChange)
                .Where(s => checkOpenPositionAndBuySell(tradeRecord, s.TradeParameter.Account))
                .ToList()
                .ForEach((s) =>
                {
                    string[] execSymbols = s.ExecSymbols.Select(symExec => { return symExec.SymbolID; }).ToArray();
                    // A strategy already executing the fill symbol is skipped. Otherwise the
                    // execution list plus the new symbol, e.g. "2330,2317" plus 2454 giving
                    // "2330,2317,2454", must pass CheckSameSymbols. A strategy with no execution
                    // symbols skips this test.
                    if (execSymbols.Count() > 0)
                    {
                        //自動區間模式 不相同的成交會受到影響
                        if (execSymbols.Contains(tradeRecord.Symbol))
                        {
                            return;
                        }
                        else
                        {
                            string result = string.Join(",", execSymbols);
                            result = result + "," + tradeRecord.Symbol;
                            if (!CheckSameSymbols(result))
                            {
                                return;
                            }
                        }
                    }
                    string[] initPosition = s.TradeParameter.InitPosition.Select(position => { return position.Symbol; }).ToArray();
                    //沒有持倉
                    if (initPosition.Length == 0)
                    {
                        strategyIDResults.Add(s.ID);
                        return;
                    }
                    else
                    {
                        if (initPosition.Length != 0 && !initPosition.Contains(tradeRecord.Symbol))
                        {
                            string result = string.Join(",", initPosition);
                            result = result + "," + tradeRecord.Symbol;
                            if (CheckSameSymbols(result))
                            {
                                strategyIDResults.Add(s.ID);
                            }
                        }
                    }
                    return;
                });
            #endregion

            int signedMatched = tradeRecord.Matched;
            //Make sell become negative
            if (strategyIDResults.Count() > 0 && tradeRecord.BuySell == TradeBuySellType.SELL)
            {
                signedMatched = -1 * signedMatched;
            }
            DateTime todayDate = DateTime.Today;
            // The entry time is today's midnight, so its time part always reads 00:00:00.000.
            string createPositionTime = todayDate.ToString("yyyy/MM/dd HH:mm:ss.fff");
            foreach (var autoSplitStrategyID in strategyIDResults)
            {
                List<Tuple<string, int, double, bool, string>> symbolAssignPositions = new List<Tuple<string, int, double, bool, string>>();
                // Each selected strategy receives one assignment of symbol, signed quantity and
                // fill price, with a false flag and the midnight entry time, passed with true as
                // the last argument.
                var symAssignPosition = new Tuple<string, int, double, bool, string>(tradeRecord.Symbol, signedMatched, tradeRecord.MatchPrice, false, createPositionTime);
                symbolAssignPositions.Add(symAssignPosition);
                AddSymbolAssignPosition(autoSplitStrategyID, symbolAssignPositions, true);
            }
        }
        /// <summary>
        /// 透過成交紀錄更新正在執行的策略
        /// </summary>
        /// <param name="strategyID"></param>
        /// <param name="tradeRecord"></param>
        void SyncExecutingStrategySymbol(string strategyID, MatchOrderRecord tradeRecord)
        {
            #region 取得匹配成交紀錄的策略
            // Uses the same full-fill rule as the other fill handlers.
            if (tradeRecord.UnMatched != 0) return;
            if (tradeRecord.Matched <= 0) return;

            // Filters like UpdateExecutingStrategySymbol, with two differences: the sync flag
            // replaces the execute flag, and checkTradeTypeAndBuySell replaces the open-position
            // check. The fill's own strategy is not excluded.
            var filterStrategyList = GetExecutingList().Select(s => { return GetClonedStrategy(s); })
                .Where(s => s.TradeParameter.Account.AccountID == tradeRecord.Account)
                .Where(s => s.TradeParameter.EnableInitPosition)
                .Where(s => s.TradeParameter.PositionSource == InitPositionSource.AccountHolding)
                .Where(s => s.TradeParameter.IsAutoSyncWhilePositionChange)
                .Where(s => checkTradeTypeAndBuySell(tradeRecord, s.TradeParameter.Account)).ToList();

            List<XSTradeStrategy> strategyResults = new List<XSTradeStrategy>();

            filterStrategyList.ForEach((s) =>
            {
                string[] execSymbols = s.ExecSymbols.Select(symExec => { return symExec.SymbolID; }).ToArray();

                // Strategies with no execution symbols are never collected. Those already holding
                // the fill symbol are collected, as are those whose list plus the new symbol fails
                // CheckSameSymbols, which is the opposite test from UpdateExecutingStrategySymbol.
                if (execSymbols.Count() > 0)
                {
                    if (execSymbols.Contains(tradeRecord.Symbol))
                    {
                        strategyResults.Add(s);
                    }
                    else
                    {
                        string result = string.Join(",", execSymbols);
                        result = result + "," + tradeRecord.Symbol;
                        if (!CheckSameSymbols(result))
                        {
                            strategyResults.Add(s);
                        }
                    }
                }
                return;
            });
            bool isContain = false;
            foreach (var s in strategyResults)
            {
                // The scan returns at the first collected strategy that has an execution symbol
                // whose trade symbol ID equals the fill symbol.
                foreach (string execSymbol in s.ExecSymbols.Select(symExec => { return symExec.SymbolID; }))
                {
                    if (GetTradeSymbolID(execSymbol) == tradeRecord.Symbol)
                    {
                        isContain = true;
                        break;
                    }
                }
                //已經同步不需要繼續找strategy
                if (isContain)
                {
                    return;
                }
            }

            #endregion
        }
        /// <summary>
        /// With no initial position for the symbol, a new one is added at the fill price and signed
        /// quantity with today's midnight entry time. Otherwise the position is netted and its cost
        /// averaged. The changed strategy is then saved with ModifyStrategy.
        /// </summary>
        void CalcSymbolPriceAndPosition(XSTradeStrategy strategy, string tradeID, int signedMatched, double matchPrice, out int resultPosition, out double resultPrice, out string createPositionTime)
        {
            resultPrice = matchPrice;
            resultPosition = signedMatched;
            createPositionTime = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
            var position = strategy.TradeParameter.InitPosition.FirstOrDefault(p => p.Symbol == tradeID);
            if (position == null)
            {
                TradePosition newPosition = new TradePosition { Symbol = tradeID, Price = Convert.ToDecimal(resultPrice), Position = resultPosition, Entry = createPositionTime, FromLastExecution = false };
                strategy.TradeParameter.InitPosition.Add(newPosition);
            }
            else
            {
                decimal amount = position.Price * position.Position;
                double nowPrice = (matchPrice * signedMatched);
                resultPosition = position.Position + signedMatched;
                // Weighted average cost: 100 at 50 plus a buy of 100 at 60 gives (5000+6000)/200 =
                // 55. Selling all 200 leaves position 0 and price 0, which avoids dividing by
                // zero.
                resultPrice = resultPosition != 0 ? (decimal.ToDouble(amount) + nowPrice) / (double)resultPosition : 0;
                // An existing position keeps its original entry time, however the quantity
                // changes.
                createPositionTime = position.Entry;
                position.Position = resultPosition;
                position.Price = Convert.ToDecimal(resultPrice);
                position.Entry = createPositionTime;
            }
            ModifyStrategy(strategy, false);
        }

        /// <summary>
        /// 有無開平倉的BuySell
        /// </summary>
        /// <param name="tradeRecord">交易紀錄</param>
        /// <param name="tradeAccountSetting">交易設定帳戶</param>
        /// <returns></returns>
        bool checkOpenPositionAndBuySell(MatchOrderRecord tradeRecord, TradeAccountSetting tradeAccountSetting)
        {
            // Only BUY or SELL fills qualify. Cash commission accounts need LimitPriceDay or
            // MarketDay, and margin accounts need either Borrow order type; other trade types
            // fail. Futures accounts need one of the two NoOpenCloseNumber offsets, and any other
            // account type fails.
            bool containOrderType = false;
            if (tradeRecord.BuySell != TradeBuySellType.BUY &&
                tradeRecord.BuySell != TradeBuySellType.SELL)
            {
                return containOrderType;
            }
            if (tradeAccountSetting.AccountType == TradeAccountType.CommissionBroker)
            {
                //只有融資融券期貨才有平倉號碼
                if (tradeAccountSetting.TradeType == TradingType.Cash)
                {
                    //同步執行只有整張買賣才自動區間分倉
                    if (tradeRecord.OrderType == TradeOrderType.LimitPriceDay || tradeRecord.OrderType == TradeOrderType.MarketDay)
                    {
                        containOrderType = true;
                    }
                }
                else if (tradeAccountSetting.TradeType == TradingType.Margin)
                {
                    if (tradeRecord.OrderType == TradeOrderType.Borrow_Reference_Price || tradeRecord.OrderType == TradeOrderType.Borrow_Ladder_Price)
                    {
                        containOrderType = true;
                    }
                }
            }
            else if (tradeAccountSetting.AccountType == TradeAccountType.FuturesBroker)
            {
                //0 沒開平倉 3 軋沖 2 開倉
                if (tradeRecord.Offset == TradeOffset.NoOpenCloseNumber_Clear ||
                    tradeRecord.Offset == TradeOffset.NoOpenCloseNumber)
                {

                    containOrderType = true;
                }
            }
            return containOrderType;
        }
        /// <summary>
        /// 有無開平倉的BuySell
        /// </summary>
        /// <param name="tradeRecord">交易紀錄</param>
        /// <param name="tradeAccountSetting">交易設定帳戶</param>
        /// <returns></returns>
        bool checkTradeTypeAndBuySell(MatchOrderRecord tradeRecord, TradeAccountSetting tradeAccountSetting)
        {
            // Applies the same BUY/SELL and commission-broker rules as
            // checkOpenPositionAndBuySell, but a futures account passes with any offset. The
            // separate if gives the same result, because an account has only one type.
            bool containOrderType = false;
            if (tradeRecord.BuySell != TradeBuySellType.BUY &&
                tradeRecord.BuySell != TradeBuySellType.SELL)
            {
                return containOrderType;
            }
            if (tradeAccountSetting.AccountType == TradeAccountType.CommissionBroker)
            {
                //只有融資融券期貨才有平倉號碼
                if (tradeAccountSetting.TradeType == TradingType.Cash)
                {
                    if (tradeRecord.OrderType == TradeOrderType.LimitPriceDay || tradeRecord.OrderType == TradeOrderType.MarketDay)
                    {
                        containOrderType = true;
                    }
                }
                else if (tradeAccountSetting.TradeType == TradingType.Margin)
                {
                    if (tradeRecord.OrderType == TradeOrderType.Borrow_Reference_Price || tradeRecord.OrderType == TradeOrderType.Borrow_Ladder_Price)
                    {
                        containOrderType = true;
                    }
                }
            }
            if (tradeAccountSetting.AccountType == TradeAccountType.FuturesBroker)
            {
                containOrderType = true;
            }
            return containOrderType;
        }
        #region handle execute symbol Group
        /// <summary>
        /// 取得商品群組內容 並對內容異動處理
        /// </summary>
        void OnSymbolGroupContentChange(SymbolGroupType type)
        {
            HandleExecutingSymbol(type);
        }
        /// <summary>
        /// Only strategies of the changed group type are checked. When the group's symbols can be
        /// read and ExtraSymbols returns anything, that result goes to ModifyExecutingSymbol;
        /// unlike OnAccountHoldingChange, the strategy's Symbols string is not appended here.
        /// </summary>
        void HandleExecutingSymbol(SymbolGroupType symbolGroupType)
        {
            foreach (XSTradeStrategy strategy in _strategyList.Where(s => { return s.SymbolGroupType == symbolGroupType; }))
            {
                string symbols;
                if (XQSymbolGroupUtil.GetSymbolIDsByGroupID(strategy.SymbolGroupID, out symbols, strategy.SymbolGroupType))
                {
                    string extraSymbols = ExtraSymbols(strategy.Symbols, symbols);
                    if (extraSymbols.Length > 0)
                    {
                        ModifyExecutingSymbol(strategy.ID, extraSymbols);
                    }
                }
            }
        }
        #endregion
    }
}
