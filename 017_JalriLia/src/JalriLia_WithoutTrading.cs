/*
 * Prepares and starts strategy runs for the JalriLia class and keeps its in-memory strategy list
 * in step with storage. A run starts in preCheckExcute, passes script, account and certificate
 * checks, then goes through execute, which turns the strategy's symbol group and its symbol-type
 * script arguments into symbol lists or queued pre-execute steps on the Executer. Filter-stock
 * steps finish later in result callbacks, which call NextPreExecute and, when nothing is left,
 * executeSuccess. Failures usually pair executeError with RemoveExecuter, and callers that get no
 * return value detect them by the executer's absence from _executerList. Other methods load
 * strategies from local storage or presets, merge downloaded strategies by ID, add symbols with
 * initial positions during a run, and retry the monitor handshake.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalriLia.DataTransferObject;
using JalriLia.ExecutionRecord;
using JalriLia.PushNotification;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.Script;
using BrideMex.Common.Trade;
using BrideMex.Interface.Manager;
using BrideMex.Utilities;
using BrideMex.Utilities.Logger;
using BrideMex.Utilities.Storage;
using JalriLia;
using JalriLia.Properties;
using static BrideMex.Utilities.Logger.Logger;

namespace JalriLia
{
	public partial class JalriLia : IJalriLia
	{ 
		/// <summary>
		/// Adds symbols to a running strategy and hands their initial positions to
		/// ModifyPositionWhileExecuting. Each tuple's Item1 is the symbol; the other fields pass
		/// through untouched. Empty input returns false before the strategy is changed.
		/// </summary>
		public bool AddSymbolAssignPosition(string strategyID, List<Tuple<string, int, double, bool, string>> InitPostionSource, bool bKeepSymbol = false)
		{
			XSTradeStrategy strategy = getStrategyRef(strategyID);
			if (strategy == null)
			{
				LogManager.Error("<AddSymbolAssignPosition> strategy == null");
				return false;
			}

			//add new symbol
			List<string> newSymbols = InitPostionSource.Select(s => s.Item1).ToList();

			if (newSymbols == null || newSymbols.Count <= 0)
				return false;

			string s1 = string.Join(",", newSymbols);

			// The new symbols are appended with a leading comma and no de-duplication, so a symbol
			// already in Symbols appears twice.
			strategy.Symbols += "," + s1;

			// The formatted list is used only for the log line that follows.
			XQSymbolGroupUtil.FormatStockNameListAT(out List<string> symbols, s1, true);

			DateTime date = DateTime.Now;
			string message = "新增商品: ";
			foreach (var symbol in symbols)
			{
                message += symbol;
                message += ",";
			}
			message = message.TrimEnd(',');
			LogManager.Info(strategy.Name + message);

			// Only a plain symbol-list strategy with bKeepSymbol set saves the symbols into its
			// group. Union puts the new symbols first and drops duplicates. For example, new
			// "2330,2317" and group "2317,1101" become "2330,2317,1101", and ModifyStrategy stores
			// the result.
			if (strategy.SymbolGroupType == SymbolGroupType.Symbols && bKeepSymbol)
			{
				string[] sy = strategy.SymbolGroupID.Split(',');
				IEnumerable<string> union = newSymbols.Union(sy);
				strategy.SymbolGroupID = string.Join(",", union);
				ModifyStrategy(strategy, true);
			}

			// Groups the position tuples by symbol, in the order each symbol first appears, and
			// keeps every tuple for a symbol. For example, source [A1, B1, A2] becomes [A1, A2,
			// B1].
			List<Tuple<string, int, double, bool, string>> initPosition = new List<Tuple<string, int, double, bool, string>>();
			foreach (var symbol in newSymbols.Distinct())
			{
				foreach (var position in InitPostionSource)
				{
					if (symbol == position.Item1)
					{
						initPosition.Add(position);
					}
				}
			}

			if (initPosition.Count == 0)
				return false;

			return ModifyPositionWhileExecuting(XSATAction.AddSymbolWitPositon, strategyID, initPosition, false, false);
		}

		/// <summary>
		/// Serializes both strategies to JSON trees and returns true when they differ in any
		/// serialized property, and false when they match.
		/// </summary>
		public bool CompareStrategyProperty(XSTradeStrategy strategy0, XSTradeStrategy strategy1)
		{
			JObject o0 = JObject.FromObject(strategy0);
			JObject o1 = JObject.FromObject(strategy1);

			return !JToken.DeepEquals(o0, o1); ;
		}

		public void SendTradeMSNMessage(string caption, string message)
		{
			XQAppWrapper.SendTradeMSNMessage(caption, message);
		}

		/// <summary>
		/// Returns null when no executer is registered for the ID.
		/// </summary>
		public Executer GetExecuter(string strategyID)
		{
			Executer executer = null;

			if (_executerList.TryGetValue(strategyID, out executer) == false)
			{
				return null;
			}
			else
			{
				return executer;
			}
		}

		/// <summary>
		/// Taken under _executerLock so removal does not interleave with other code holding that
		/// lock. Returns the removed executer, or null if none was registered.
		/// </summary>
		public Executer RemoveExecuter(string strategyID)
		{
			lock (_executerLock)
			{
				Executer executer;
				_executerList.TryRemove(strategyID, out executer);
				return executer;
			}
		}

		/// <summary>
		/// Fire-and-forget entry point for a run. The semaphore is taken before the background task
		/// starts and released on every exit path inside it, so it caps how many prechecks and
		/// executes run at once. The checks run in order: script, then account and login, then the
		/// CA signature, which is checked only for ExecuteBy.Trigger. The first failure ends the
		/// run without calling execute.
		/// </summary>
		private async void preCheckExcute(XSTradeStrategy strategy, Executer executer, ExecuteBy act)
        {
			await _semaphoreSlim.WaitAsync();
            Task.Run(() =>
            {
                XQScript script = strategy.ScriptSetting.Script;

                if (!preCheckScript(executer, script.GroupID, script.ScriptID))
                {
					_semaphoreSlim.Release();
					return;
                }

                if (!preCheckAccountAndWaitLogin(executer, act))
                {
					_semaphoreSlim.Release();
					return;
                }

                if (act == ExecuteBy.Trigger)
                {
                    if (!preCheckCASign(executer))
                    {
						_semaphoreSlim.Release();
						return;
                    }
                }

                execute(executer, act);
				_semaphoreSlim.Release();
			});
        }

        /// <summary>
        /// Builds the pre-execute queue for one executer from the strategy's symbol group, then
        /// from script arguments. Returns false only when the strategy is not in AT state or a
        /// group, symbol check, cloud result or file step ends the run; true does not mean the
        /// run succeeded, since filter-stock steps finish later in callbacks.
        /// </summary>
        private bool execute(Executer executer, ExecuteBy act)
        {
            XSTradeStrategy strategy = executer.Strategy;
            XQScript script = strategy.ScriptSetting.Script;
            script.Name = XQScriptManager.GetScriptName(script.GroupID, script.ScriptID);
            // The queue is cleared before the state check, so a strategy that is not in AT state
            // also loses any steps left from an earlier run.
            executer.PreExecuteQueue.Clear();

            if (executer.Strategy.State != StrategyState.AT)
                return false;

            string symbol = string.Empty;

            switch (strategy.SymbolGroupType)
            {
                case SymbolGroupType.Symbols:
                    symbol = strategy.SymbolGroupID;
                    if (preCheckSymbol(executer))
                    {
                        LogManager.Info("preCheckSymbol done");
                    }
                    else
                        return false;

                    break;

                case SymbolGroupType.CloudFilterStock:
                    {
                        // These helpers return nothing. On failure they call RemoveExecuter, so a
                        // missing executer afterwards is the failure signal.
                        PreExecuteCloudFilterStock(executer);
                        if (GetExecuter(strategy.ID) == null)
                            return false;
                    }
                    break;

                case SymbolGroupType.FilterStock:
                    {
                        // Filter-stock and portfolio groups are only queued here. Their symbols
                        // are resolved when NextPreExecute reaches them.
                        executer.AddPreExecute(strategy.SymbolGroupID, SymbolGroupType.FilterStock, true);
                    }
                    break;
                case SymbolGroupType.ATPortfolio:
                    {
                        executer.AddPreExecute(strategy.SymbolGroupID, SymbolGroupType.ATPortfolio, true);
                    }
                    break;
                case SymbolGroupType.StockFile:
                    {
                        PreExecuteFile(executer);
                        if (GetExecuter(strategy.ID) == null)
                            return false;
                    }
                    break;

                case SymbolGroupType.SecGroup_SEC:
                case SymbolGroupType.SecGroup_TPEX:
                case SymbolGroupType.Group:
                case SymbolGroupType.SecGroup_ETF:
                    {
                        // Expands the group into a comma-joined symbol list. The write to Symbols
                        // is taken under _strategyLock because other threads read the same
                        // strategy object.
                        if (!XQSymbolGroupUtil.GetSymbolIDsByGroupID(strategy.SymbolGroupID, out symbol, strategy.SymbolGroupType))
                        {
                            LogManager.Error("<preCheckSymbol> group not exist");

                            executeError(executer, Resource.Precheck_GroupNotExist);
                            RemoveExecuter(executer.Strategy.ID);

                            return false;
                        }

                        lock (_strategyLock)
                            strategy.Symbols = symbol;

                        if (preCheckSymbol(executer))
                        {
                            LogManager.Info("preCheckSymbol done");
                        }
                        else
                            return false;
                    }
                    break;

                // These group types need no symbol preparation and go straight to the
                // script-argument step.
                case SymbolGroupType.SharesOutstanding: break;

                case SymbolGroupType.TradeVolumn: break;

                case SymbolGroupType.Capital: break;

                default: break;
            }


            if (PreExecuteScriptArgSymbolGroup(executer))
            {
                LogManager.Info("PreExecuteScriptArgSymbolGroup done");
                // With nothing queued, the run succeeds immediately. NextPreExecute is still
                // called, and its result is ignored here.
                if (!executer.HasPreExecute())
                    executeSuccess(executer);

                executer.NextPreExecute();
            }

            return true;
        }

        /// <summary>
        /// Resolves every script argument of Symbol type without a DBL subtype.
        /// ScriptArgSymbolCount is reset so the symbol limit applies to the total across all such
        /// arguments in this run. The loop stops at the first argument that fails, and that result
        /// is returned.
        /// </summary>
        private bool PreExecuteScriptArgSymbolGroup(Executer executer)
        {
            var rst = true;
            List<XQScriptArg> args = executer.Strategy.ScriptSetting.Script.ScriptArgList.ArgList;

            executer.ScriptArgSymbolCount = 0;

            foreach (var arg in args)
            {
                if (arg.Type == ScriptArgType.Symbol
                    && arg.DBLSubType == ScriptArgSubType.None)
                {
                    switch (arg.SymbolGroupType)
                    {
                        case SymbolGroupType.Symbols:
                            rst = PreCheckScriptArgSymbol(executer, arg);
                            break;
                        case SymbolGroupType.SecGroup_SEC:
                        case SymbolGroupType.SecGroup_TPEX:
                        case SymbolGroupType.CloudFilterStock:
                        case SymbolGroupType.Group:
                        case SymbolGroupType.SecGroup_ETF:
                            rst = PreCheckScriptArgGroup(executer, arg);
                            break;
                        case SymbolGroupType.StockFile:
                            rst = PreCheckScriptArgFile(executer, arg);
                            break;
                        case SymbolGroupType.FilterStock:
                            {
                                // A filter-stock argument is queued with the argument attached, so
                                // a later filter-stock step can fill its Value. The flag differs
                                // from the strategy-group case in execute.
                                executer.AddPreExecute(arg.GroupID, SymbolGroupType.FilterStock, false, arg);
                            }
                            break;
                        default:
                            break;
                    }
                }


                if (!rst)
                {
                    break;
                }
            }

            return rst;
        }

        /// <summary>
        /// Final check shared by every script-argument source. An empty Value is treated as valid
        /// and contributes nothing to the count.
        /// </summary>
        private bool PreCheckScriptArgSymbol(Executer executer, XQScriptArg arg)
        {
            var strategy = executer.Strategy;
            var name = arg.Name;
            var symbols = arg.Value;

            _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", strategy.ID, ActionType.Info, arg.Name + " 檢查商品...");

            if (string.IsNullOrEmpty(symbols))
            {
                arg.Value = "";   //avoid to_string() fail by null string
                return true;
            }

            var symbolType = TradeAccountType.Normal;
            if (strategy.TradeParameter.Account.EnableRealDeal)
            {
                symbolType = strategy.TradeParameter.Account.AccountType;
            }

            string s1;
            XQSymbolGroupUtil.FilterInvalidateSymbols(symbols, out s1, TradeAccountType.Normal);
            s1 = removeDuplicateSymbol(symbols);

            // The count is cumulative across arguments. For example, with a limit of 100, a first
            // argument of 60 symbols passes and a second of 50 brings the total to 110, which
            // fails.
            string[] arr = s1.Split(',');
            executer.ScriptArgSymbolCount += arr.Length;

            int limit = XQAppWrapper.XSUIRuleGetXSSymbolGroupLimit();
            if (executer.ScriptArgSymbolCount > limit)
            {
                executeError(executer, Resource.OverScriptArgSymbolLimit);
                RemoveExecuter(executer.Strategy.ID);
                // Only Henly-started runs also show a popup. Every other run gets only the
                // execution error.
                if (executer.ExecuteType == ExecuteBy.Henly)
                {
                    ScriptArgLimitPopup.Invoke(strategy.ID, Resource.OverScriptArgSymbolLimit);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces the argument's Value with the group's expanded symbols before the count check,
        /// so whatever Value held before is discarded.
        /// </summary>
        private bool PreCheckScriptArgGroup(Executer executer, XQScriptArg arg)
        {
            XSTradeStrategy strategy = executer.Strategy;
            string symbol = string.Empty;

            if (!XQSymbolGroupUtil.GetSymbolIDsByGroupID(arg.GroupID, out symbol, arg.SymbolGroupType))
            {
                LogManager.Error("<PreCheckScriptArgGroup> group not exist");

                executeError(executer, Resource.Precheck_ScriptArgGroupNotExist);
                RemoveExecuter(executer.Strategy.ID);

                return false;

            }
            arg.Value = symbol;
            return PreCheckScriptArgSymbol(executer, arg);
        }

        /// <summary>
        /// For a file argument, GroupID holds the file path. A missing file ends the run before
        /// anything is read.
        /// </summary>
        private bool PreCheckScriptArgFile(Executer executer, XQScriptArg arg)
        {
            XSTradeStrategy strategy = executer.Strategy;
            string symbols = string.Empty;
            string fileName = arg.GroupID;

            if (!File.Exists(fileName))
            {
                executeError(executer, Resource.Precheck_ScriptArgFileNotFound);
                RemoveExecuter(executer.Strategy.ID);
                return false;
            }

            arg.Value = ReadSymbolsFromFile(fileName);
            _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", executer.Strategy.ID, ActionType.Info, "商品檔案讀取完成");
            if (!PreCheckScriptArgSymbol(executer, arg))
                return false;

            return true;
        }

        /// <summary>
        /// 盤中觸發選股
        /// </summary>
        /// <param name="executer"></param>
        /// <param name="arg"></param>
        public void PreCheckScriptArgFilterStock(Executer executer, XQScriptArg arg)
        {
            // A null strategy is only logged. The executer is not removed and no error is
            // recorded.
            XSTradeStrategy strategy = executer.Strategy;
            if (strategy == null)
            {
                LogManager.Error("PreCheckScriptArgFilterStock fail, strategy null");
                return;
            }

            LogManager.Info("PreCheckScriptArgFilterStock", executer.Strategy.ID);

            // The state is set to AT before subscribing, because the callback discards any result
            // that arrives while the strategy is in another state.
            SetStrategyState(strategy.ID, StrategyState.AT);
            string show = XQSymbolGroupUtil.GenGroupSymbolShowName(SymbolGroupType.FilterStock, arg.GroupID);
            _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", strategy.ID, ActionType.Info, Resource.ExecuteFilterStock + "-" + show);

            StringBuilder sb = new StringBuilder("PreCheckScriptArgFilterStock ");
            sb.AppendFormat("run filterstock {0}", arg.GroupID);
            LogManager.Info(sb.ToString());

            //參考選股結果
            int rst = XQSymbolGroupUtil.RefFilterStockResult(strategy.ID, arg.GroupID, (value, symbols, message) =>
            {
                XQSymbolGroupUtil?.UnRefFilterStockResult(strategy.ID, arg.GroupID);

                if (strategy.State == StrategyState.AT)
                {
                    sb.Clear();
                    sb.AppendFormat("PreExcuteFilterStock {0} finish", arg.GroupID);
                    LogManager.Info(sb.ToString());

                    if (!string.IsNullOrEmpty(message))
                    {
                        executeError(executer, Resource.FilterStock_ExecuteError + message);
                        RemoveExecuter(executer.Strategy.ID);
                        return;
                    }


                    arg.Value = symbols;
                    if (PreCheckScriptArgSymbol(executer, arg))
                    {
                        executer.FinishPreExecute(arg.GroupID);

                        if (!executer.NextPreExecute())
                        {
                            executeSuccess(executer);
                        }
                            
                    }
                }
            });

            // A non-zero code means the filter could not start. The codes -1 to -5 map to specific
            // messages prefixed for script arguments, and any other code falls back to the
            // parameter error. For example, -3 gives the symbol error and -9 gives the parameter
            // error.
            if (rst != 0)
            {
                Dictionary<int, string> dict = new Dictionary<int, string>
                {
                    {-1, Resource.ScriptArgPrefix + Resource.FilterStock_SystemError }, // 系統錯誤
                    {-2, Resource.ScriptArgPrefix + Resource.FilterStock_ScriptError }, // 選股腳本不存在
                    {-3, Resource.ScriptArgPrefix + Resource.FilterStock_SymbolError }, // 商品群組或自選股群組為空
                    {-4, Resource.ScriptArgPrefix + Resource.FilterStock_ConditionError }, // 未設定選股條件
                    {-5, Resource.ScriptArgPrefix + Resource.FilterStock_ParamError } // 不正確參數                    
                };

                string err = dict.ContainsKey(rst) ? dict[rst] : Resource.FilterStock_ParamError;

                executeError(executer, err);
                RemoveExecuter(executer.Strategy.ID);
                
            }
        }

        /// <summary>
        /// Merges downloaded strategies into _strategyList. An item whose JSON does not parse is
        /// logged and skipped. Each parsed strategy replaces the list entry whose ID equals the
        /// sync item's SID, or is appended if none matches. All parsed DTOs are then saved in one
        /// SaveRange call.
        /// </summary>
        private void parseDownloadStrategy(List<XSSyncData> datas)
        {
             var dtos = new List<XSTradeStrategyDTO>();
             foreach (var data in datas)
             {
                 if (!XSTradeStrategyDTOConverter.FromJson(data.Data, out XSTradeStrategyDTO dto, out string msg))
                 {
                     LogManager.Error("parseDownloadStrategy error: " + msg);
                     continue;
                 }

                dto.AccountID = XQTradeHelperWrapper.TransformAccountID(dto.AccountID);
                foreach(var x in dto.InitPosition)
                 {
                    // An initial position without an entry time gets today's date at midnight,
                    // formatted as "yyyy/MM/dd HH:mm:ss.fff".
                    if (string.IsNullOrEmpty(x.Entry))
                    {
                        x.Entry = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff"); 
                    }
                 }

                 var s = XSTradeStrategyDTOConverter.Convert(dto);
                 int idx = _strategyList.FindIndex(s1 => s1.ID == data.SID);
                 if (idx != -1)
                     _strategyList[idx] = s;
                 else
                     _strategyList.Add(s);

                dtos.Add(dto);
            }
            _persistStorage.SaveRange(dtos);
        }

        private bool LoadLoalStrategySqlite()
        {
            // Select is deferred, so this lambda runs only when Convert enumerates dtos. Each DTO
            // whose account ID changes under TransformAccountID is rewritten and saved back with a
            // fresh ModifyTime.
            var dtos = _persistStorage.Load().Select(dto =>
            {
                var acId = XQTradeHelperWrapper.TransformAccountID(dto.AccountID);
                //old version without acc type
                if (acId != dto.AccountID)
                {
                    dto.AccountID = acId;
                    dto.ModifyTime = DateTime.Now;
                    _persistStorage.Save(dto);
                }
                return dto;
            });

			

            // Loaded strategies are appended, not merged by ID. The method returns true whatever
            // was loaded.
            _strategyList.AddRange(XSTradeStrategyDTOConverter.Convert(dtos));
            return true;
        }        

        /// <summary>
        /// 重Monitor訊息, 逐一嘗試到成功為止
        /// </summary>
        /// <returns></returns>
        public CancellationToken tryResendInitializeState()
        {
            // The source is local and never cancelled here, so the returned token only lets
            // callers observe the background task's token.
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            LogManager.Info("tryResendInitializeState");
            // Where is lazy and is enumerated by both Count and the loop. Strategies in
            // ATMonitorReady state get their account name refreshed, for real-deal accounts only,
            // and their state pushed, all under _strategyLock.
            IEnumerable<XSTradeStrategy> lstrategy = _strategyList.Where(s => s.State == StrategyState.ATMonitorReady);
            if (lstrategy != null && lstrategy.Count() > 0)
            {
                lock (_strategyLock)
                {
                    foreach (var s in lstrategy)
                    {
                        if (s.TradeParameter.Account.EnableRealDeal)
                        {
                            TradeAccountInfo ac = XQTradeHelperWrapper.GetAccountInfo(s.TradeParameter.Account.AccountID);
                            if (ac != null)
                            {
                                s.TradeParameter.Account.AccountName = ac.AccountName;
                            }                            
                        }
                            ;
                        _pushNotificationManager.UpdateState(s);
                    }
                }
                XQAppWrapper.SendMonitorMsgToMobile("", 7);
            }

            // With no executers registered, the monitor is shut down instead of retried.
            if (_executerList.Count == 0)
            {
                ShutdownATMonitor();
                return token;
            }

            Task.Run(() =>
            {
                if (token.IsCancellationRequested)
                    return;

                int i = 0;
                bool value = false;
                // Makes up to 20 attempts and sleeps 3000 ms after any attempt that does not both
                // initialize and find monitoring active, so the loop runs for at most about a
                // minute. It stops after the first attempt on which initialization succeeds, even
                // if monitoring was not active; when it was active, the monitor is launched and a
                // state update is run immediately.
                while (!value && !token.IsCancellationRequested && i < 20)
                {
                    value = _pushNotificationManager.Monitor_SendInitialize();
                    if (value == true && _pushNotificationManager.Monitor_IsMonitoring())
                    {
                        _pushNotificationManager.Monitor_Launch();
                        updateStateTimer_Elapsed(this, null);
                    }
                    else
                    {
                        Thread.Sleep(3000);
                    }
                    i++;
                }
            }, token);

            return token;
        }

        /// <summary>
        /// 事件執行紀錄
        /// </summary>
        /// <param name="triggerTime"></param>
        /// <param name="symbolID"></param>
        /// <param name="strategyID"></param>
        /// <param name="state"></param>
        /// <param name="message"></param>
        public void AddCustomExecutionRecord(DateTime triggerTime, string symbolID, string strategyID, ActionType state, string message)
        {
            // Forwards to RecordManager, while the methods here write through the
            // _executionRecordManager field.
            RecordManager.AddCustomExecutionRecord(triggerTime, symbolID, strategyID, state, message);
        }

        /// <summary>
        /// Returns false if the preset path is empty or the file is missing. Otherwise the presets
        /// are appended to _strategyList as they are, unlike parseDownloadStrategy, which replaces
        /// entries by ID.
        /// </summary>
        private bool LoadPresetSqlite()
        {
            string path = GetPresetFilePath();
            if (string.IsNullOrEmpty(path))
				return false;

			if (File.Exists(path) == false)
				return false;

			var _dataStorage = new StrategyDataStorage<XSTradeStrategyDTO>(path);
			var dtos = _dataStorage.Load();

			_strategyList.AddRange(XSTradeStrategyDTOConverter.Convert(dtos));
			return true;
		}

		/// <summary>
		/// 取得Strategy物件參考
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		private XSTradeStrategy getStrategyRef(string id)
		{
			// Returns the first strategy with the ID, or null. The object is the one stored in the
			// list, so changes made through it are visible to every other caller.
			return _strategyList.Find(s => s.ID == id);
		}

		/// <summary>
		/// 取得新增商品
		/// </summary>
		/// <param name="oldSymbols"></param>
		/// <param name="newSymbols"></param>
		/// <returns></returns>
		private string ExtraSymbols(string oldSymbols, string newSymbols)
		{
			// Returns the entries of newSymbols that are not in oldSymbols, without duplicates
			// because Except yields distinct items. For example, old "A,B" and new "B,C,C" give
			// "C". The result is order-preserving but not trimmed.
			string symbols = string.Empty;

			List<string> oldSyml = oldSymbols.Split(',').ToList();
			List<string> newSyml = newSymbols.Split(',').ToList();

			return string.Join(",", newSyml.Except(oldSyml));
		}

		/// <summary>
		/// 單策略選股結果且只選一次
		/// </summary>
		/// <param name="executer"></param>
		private void PreExecuteCloudFilterStock(Executer executer)
		{
			XSTradeStrategy strategy = executer.Strategy;
			if (strategy == null)
			{
				LogManager.Error("PreExcuteCloudFilterStock fail, strategy null");
				return;
			}

			// Runs no filter. It uses a cloud result only if one already exists for the group.
			LogManager.Info("PreExcuteCloudFilterStock", executer.Strategy.ID);

			string symbol;
			StringBuilder sb = new StringBuilder("PreExcuteCloudFilterStock ");
			if (XQSymbolGroupUtil.GetSymbolIDsByGroupID(strategy.SymbolGroupID, out symbol, SymbolGroupType.CloudFilterStock))
			{
				sb.AppendFormat("{0} done, symbol already exist", strategy.ID);
				LogManager.Info(sb.ToString());
				strategy.Symbols = symbol;
				// The result of preCheckSymbol is not returned, so execute learns of a failure
				// here only if the check removed the executer.
				preCheckSymbol(executer);
            }
            else
			{
				executeError(executer, Resource.Precheck_GroupNotExist);
				RemoveExecuter(executer.Strategy.ID);
			}
		}

		/// <summary>
		///  盤中觸發選股跑這個
		/// </summary>
		/// <param name="executer"></param>
		public void PreExecuteFilterStock(Executer executer)
		{
			XSTradeStrategy strategy = executer.Strategy;
			if (strategy == null)
			{
				LogManager.Error("PreExcuteFilterStock fail, strategy null");
				return;
			}

			LogManager.Info("PreExcuteFilterStock", executer.Strategy.ID);

			// The state is set to AT before subscribing, because the callback discards results
			// that arrive while the strategy is in another state.
			SetStrategyState(strategy.ID, StrategyState.AT);
			string show = XQSymbolGroupUtil.GenGroupSymbolShowName(SymbolGroupType.FilterStock, strategy.SymbolGroupID);
			_executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", strategy.ID, ActionType.Info, Resource.ExecuteFilterStock + "-" + show);

			StringBuilder sb = new StringBuilder("PreExcuteFilterStock ");
			sb.AppendFormat("run filterstock {0}", strategy.SymbolGroupID);
			LogManager.Info(sb.ToString());

			//參考選股結果
			int rst = XQSymbolGroupUtil.RefFilterStockResult(strategy.ID, strategy.SymbolGroupID, (value, symbols, message) =>
			{
				XQSymbolGroupUtil?.UnRefFilterStockResult(strategy.ID, strategy.SymbolGroupID);

				if (strategy.State == StrategyState.AT)
				{
					sb.Clear();
					sb.AppendFormat("PreExcuteFilterStock {0} finish", strategy.SymbolGroupID);
					LogManager.Info(sb.ToString());

					//商品檔已取回
					_executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", strategy.ID, ActionType.Info, "選股結果已取回");

					// Symbols is overwritten with the result before the error message is checked,
					// so a failed filter still replaces the strategy's symbols. On success the
					// step is marked finished under the strategy's SymbolGroupID.
					strategy.Symbols = symbols;

					if (!string.IsNullOrEmpty(message))
					{
						executeError(executer, Resource.FilterStock_ExecuteError + message);
						RemoveExecuter(executer.Strategy.ID);
						return;
					}
					if (preCheckSymbol(executer))
					{
						executer.FinishPreExecute(executer.Strategy.SymbolGroupID);

						if (!executer.NextPreExecute())
						{
							executeSuccess(executer);
						}
					}                    
                }
			});

			// Same code-to-message mapping as the script-argument version, without the argument
			// prefix. Unknown codes fall back to the parameter error.
			if (rst != 0)
			{
				Dictionary<int, string> dict = new Dictionary<int, string>
				{
					{-1, Resource.FilterStock_SystemError},
					{-2, Resource.FilterStock_ScriptError},
					{-3, Resource.FilterStock_SymbolError},
					{-4, Resource.FilterStock_ConditionError},
					{-5, Resource.FilterStock_ParamError}
				};

				string err = dict.ContainsKey(rst) ? dict[rst] : Resource.FilterStock_ParamError;

				executeError(executer, err);
				RemoveExecuter(executer.Strategy.ID);
			}
		}

		public void PreExecuteTrade(Executer executer)
		{
			XSTradeStrategy strategy = executer.Strategy;
			if (strategy == null)
			{
				LogManager.Error("PreExcuteTrade fail, strategy null");
				return;
			}

			LogManager.Info("PreExcuteTrade", executer.Strategy.ID);

			SetStrategyState(strategy.ID, StrategyState.AT);

			LogManager.Info("PreExcuteTrade", "All trade account ready, start quering " + executer.Strategy.SymbolGroupID);
			_executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", strategy.ID, ActionType.Info, "交易帳號已登入, 取得庫存商品中...");

			// The holdings query runs on a background task whose result is not observed, so this
			// method returns before the symbols are known.
			Task.Factory.StartNew(() =>
			{
				return queryHoldingAndExcute(executer);
			});
		}

		private void PreExecuteFile(Executer executer)
		{
			// For a file group, SymbolGroupID holds the file path, and a missing file ends the
			// run.
			string fileName = executer.Strategy.SymbolGroupID;
			if (!File.Exists(fileName))
			{
				executeError(executer, Resource.Precheck_FileNotFound);
				RemoveExecuter(executer.Strategy.ID);
				return;
			}

			executer.Strategy.Symbols = ReadSymbolsFromFile(fileName);
			_executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", executer.Strategy.ID, ActionType.Info, "商品檔案讀取完成");
			if (!preCheckSymbol(executer))
				return;

			// The file is watched for changes only after the symbol check passes and when the
			// strategy has IsAutoExcuteNewSymbol set.
			if (executer.Strategy.IsAutoExcuteNewSymbol)
			{
				watchFileChange(executer.Strategy.SymbolGroupID);
			}
		}
	}
}
