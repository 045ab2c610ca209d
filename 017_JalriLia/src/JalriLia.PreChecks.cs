using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex.Common;
using BrideMex.Common.Script;
using BrideMex.Common.Enums;
using BrideMex.Utilities.Logger;
using System.Threading.Tasks;
using BrideMex.Common.Trade;
using System.Collections.Concurrent;
using System.Threading;
using JalriLia.DataTransferObject;
using System.IO;
using System.Runtime.Serialization;
using BrideMex.Common.ExportImport;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Interface.Manager;
using BrideMex.Interface;
using BrideMex.Interface.Util;
using JalriLia.ExecutionRecord;
using System.Text;
using System.Net.NetworkInformation;
using BrideMex.Utilities.Storage;
using JalriLia.PushNotification;
using System.Timers;
using Newtonsoft.Json;

namespace JalriLia
{
    public partial class JalriLia : IJalriLia
    {
        #region unpackage import file
        /// <summary>
        /// Returns false only when the import file is missing. Deserialization and binder errors
        /// propagate. If a temp file is missing afterwards, that is only logged and the method
        /// still returns true.
        /// </summary>
        private bool UnpackageFiles(string filePath)
        {
            Logger.LogManager.Info("UnpackageFiles");
            if (!File.Exists(filePath))
            {
                Logger.LogManager.Error("Import file not exist");
                return false;
            }
            using (FileStream f = new FileStream(filePath, FileMode.Open))
            {
                var binary = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binary.Binder = new ImportPackageBinder();
                _ImportPackage = (ExportPackage)binary.Deserialize(f);
            }

            // Each path is assigned before its write. writeByteToFile writes nothing for null or
            // empty bytes, so a path can point to no file; the File.Exists checks below log that
            // case.
            _ImportPackage.DSTXPath = getTempFile("dstx");
            writeByteToFile(_ImportPackage.DSTXPath, _ImportPackage.DSTXByte);
            _ImportPackage.XSBPath = getTempFile("xsb");
            writeByteToFile(_ImportPackage.XSBPath, _ImportPackage.XSBByte);
            _ImportPackage.XATPath = getTempFile("xat");
            writeByteToFile(_ImportPackage.XATPath, _ImportPackage.XATByte);

            if (!File.Exists(_ImportPackage.XSBPath))
            {
                Logger.LogManager.Info("tmp XSB not exist");
            }
            if (!File.Exists(_ImportPackage.DSTXPath))
            {
                Logger.LogManager.Info("tmp DST not exist");
            }
            if (!File.Exists(_ImportPackage.XATPath))
            {
                Logger.LogManager.Info("tmp xat not exist");
            }
            return true;
        }

        /// <summary>
        /// Restricts the types an import package may contain
        /// </summary>
        private sealed class ImportPackageBinder : SerializationBinder
        {
            /// <summary>
            /// A name that does not resolve is rejected the same way as a disallowed type. The
            /// thrown exception ends the whole Deserialize call.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowedType(type))
                {
                    throw new SerializationException("Type not allowed in import file: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// The order matters. Arrays are judged by element type, recursively, so jagged arrays
            /// are covered. Delegates are refused before the assembly test, so a delegate declared
            /// beside ExportPackage is still rejected. Generic types need every argument allowed as
            /// well: Dictionary&lt;string, int&gt; passes, List&lt;Action&gt; fails. The namespace
            /// match is exact, so sub-namespaces are not included.
            /// </summary>
            private static bool IsAllowedType(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowedType(type.GetElementType());
                }
                if (typeof(Delegate).IsAssignableFrom(type))
                {
                    return false;
                }
                if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowedType))
                {
                    return false;
                }
                if (type.Assembly == typeof(ExportPackage).Assembly)
                {
                    return true;
                }
                if (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic")
                {
                    return true;
                }
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                       type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid);
            }
        }

        /// <summary>
        /// Returns false without touching the file when data is null or empty. Only IOException is
        /// caught; any other exception from WriteAllBytes reaches the caller.
        /// </summary>
        private bool writeByteToFile(string filePath, byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            try
            {
                File.WriteAllBytes(filePath, data);
            }
            catch (IOException e)
            {
                Logger.LogManager.Error(string.Format("Write {0} fail", Path.GetFileName(filePath)), e.Message);
                return false;
            }
            return true;
        }
        #endregion

        private StrategySymbolState CalculateSymbolState(XSTradeStrategy strategy)
        {
            if (strategy == null)
            {
                return null;
            }

            var newState = new StrategySymbolState();
            // ToArray fixes the symbols once. The grouping query is re-run for each count below
            // but always over the same array, so the counts agree. States are compared as int, and
            // null entries are not counted anywhere.
            var symbolStateCounts = strategy.ExecSymbols.Where(s => s != null)
                .ToArray().GroupBy(s => s.state)
                .Select(g => new { Key = g.Key, Count = g.Count() });

            // Example: [Error, Executing, Executing, Stoped, null] gives Total 4, Error 1,
            // Executing 2, Stop 1, Preparing 0.
            newState.TotalCount = symbolStateCounts.Sum(s => s.Count);
            var errorState = symbolStateCounts.FirstOrDefault(g => (int)g.Key == (int)SymbolExecStateEnum.Error);
            newState.ErrorCount = errorState == null ? 0 : errorState.Count;
            var preparingState = symbolStateCounts.FirstOrDefault(g => (int)g.Key == (int)SymbolExecStateEnum.Preparing);
            newState.PreparingCount = preparingState == null ? 0 : preparingState.Count;
            var executingState = symbolStateCounts.FirstOrDefault(g => (int)g.Key == (int)SymbolExecStateEnum.Executing);
            newState.ExecutingCount = executingState == null ? 0 : executingState.Count;
            newState.StopCount = symbolStateCounts.Where(g => (int)g.Key == (int)SymbolExecStateEnum.Stoped || (int)g.Key == (int)SymbolExecStateEnum.ReserveStoped)
                .Sum(s => s.Count);
            return newState;
        }

        private Executer newExecuter(XSTradeStrategy strategy, long num, ExecuteBy act, DateTime execTime)
        {
            // Monitoring starts only for the first executer and only when it is not already
            // running, in the order initialize, timer, launch.
            if (_executerList.Count == 0 && !_pushNotificationManager.Monitor_IsMonitoring())
            {
                Logger.LogManager.Info("First Strategy execute, start monitor");
                _pushNotificationManager.Monitor_SendInitialize();
                _stateUpdateTimer.Start();
                _pushNotificationManager.Monitor_Launch();
            }

            var newExe = new Executer(XSTradeProxyClient)
            {
                InstanceNum = num,
                ExecuteType = act,
                Strategy = strategy,
                StartTime = execTime,
            };

            if (XQAppWrapper.GetAutoTradeAuth() == BrideMex.Common.Enums.AutoTradeAuth.AUTHORIZED)
            {
                newExe.LimitTime = -1;
            }
            else
            {
                // 60 minutes gives 3,600,000 ms. The authorized case uses -1 instead.
                newExe.LimitTime = (int)TimeSpan.FromMinutes(1 * 60).TotalMilliseconds;
            }
            // If the strategy ID is already registered, TryAdd keeps the existing entry. The
            // executer returned here is then not stored.
            _executerList.TryAdd(strategy.ID, newExe);

            return newExe;
        }

        private void logoutExecuters()
        {
            lock (_executerLock)
            {
                if (_executerList == null || _executerList.Count == 0)
                {
                    return;
                }

                // Null entries are skipped. The list is cleared under the same lock, so no
                // executer is added while this loop runs.
                foreach (var exec in _executerList)
                {
                    exec.Value?.Logout();
                }
                _executerList.Clear();
            }
        }

        #region pre-check component

        private bool preCheckCASign(Executer executer)
        {
            string strCode;
            string accountId = executer.Strategy.TradeParameter.Account.AccountID;
            int flags = 0;

            // Checked only when the account ID is set, real deal is on and the account is logged
            // in; otherwise it passes. On failure the executer is reported and removed.
            if (!string.IsNullOrEmpty(accountId) && executer.Strategy.TradeParameter.Account.EnableRealDeal)
            {
                if (XQTradeHelperWrapper.IsTradeAccountsLogin(accountId))
                {
                    if (!XQTradeHelperWrapper.CASignTestOnUITrhead(accountId, flags, out strCode))
                    {
                        string reason = executer.Strategy.TradeParameter.Account.AccountName + " CA verify faild!";
                        Logger.LogManager.Info("preCheckCASign : " + strCode);
                        executeError(executer, reason);
                        RemoveExecuter(executer.Strategy.ID);
                        return false;
                    }
                }
            }
            return true;

        }

        /// <summary>
        /// The checks run in a fixed order and the first failure decides the message. Popups and
        /// warnings appear only for user-started runs. Unlike the other pre-checks, this one does
        /// not call RemoveExecuter.
        /// </summary>
        private bool preCheckAuth(Executer executer, out string message, ExecuteBy act = ExecuteBy.AUTO)
        {
            message = string.Empty;
            var authority = XQAppWrapper.GetAutoTradeAuth();
            var id = executer.Strategy.ID;
            if (authority == AutoTradeAuth.PROBATION)
            {
                // Under probation, more than five registered executers fails.
                if (_executerList.Count > 5)
                {
                    if (act == ExecuteBy.USER)
                    {
                        TrialWarning?.Invoke(id, Properties.Resource.Trial_Message_ExecCountLimit
                            , TrialWarningMessageStyle.EXECCOUNT);
                    }

                    message = Properties.Resource.Trial_Message_ExecCountLimit;
                    return false;
                }
            }

            if (!PreCheckFreqLimit(executer, authority))
            {
                if (act == ExecuteBy.USER)
                {
                    TrialPopup?.Invoke(id, Properties.Resource.Trial_Message_Freq, 3);
                }

                message = Properties.Resource.Trial_Message_Freq;
                return false;
            }

            if (!PreCheckGroupLimit(executer, authority))
            {
                if (act == ExecuteBy.USER)
                {
                    TrialPopup?.Invoke(id, Properties.Resource.Trial_Message_Group, 3);
                }

                message = Properties.Resource.Trial_Message_Group;
                return false;
            }

            if (!PreCheckFilterGroupLimit(executer, authority))
            {
                if (act == ExecuteBy.USER)
                {
                    TrialWarning?.Invoke(id, Properties.Resource.Trial_Message_FilterLimit
                        , TrialWarningMessageStyle.FILTERLIMIT);
                }

                message = Properties.Resource.Trial_Message_FilterLimit;
                return false;
            }

            if (authority == AutoTradeAuth.PROBATION)
            {
                var symbols = executer.Strategy.Symbols;
                var splitSymbols = symbols.Split(',');

                // Split counts empty segments, so "A,B,,C,D,E" counts as 6 and fails.
                if (splitSymbols.Count() > 5)
                {
                    if (act == ExecuteBy.USER)
                    {
                        TrialPopup?.Invoke(id, Properties.Resource.AuthExecuteSymbolsCountLimit, 3);
                    }

                    message = Properties.Resource.AuthExecuteSymbolsCountLimit;
                    return false;
                }
            }

            if (authority == AutoTradeAuth.PROBATION)
            {
                var scriptDefs = executer.Strategy.ScriptSetting.Script.ScriptArgList.ArgList;
                foreach (var arg in scriptDefs)
                {
                    // Under probation, any Enumeration argument with the Group subtype fails the
                    // check.
                    if (arg.Type == ScriptArgType.Enumeration &&
                        arg.DBLSubType == ScriptArgSubType.Group)
                    {
                        if (act == ExecuteBy.USER)
                        {
                            TrialPopup?.Invoke(id, Properties.Resource.AuthScriptGroup, 3);
                        }
                        message = Properties.Resource.AuthScriptGroup;
                        return false;
                    }
                }
            }
            return true;
        }

        private bool preCheckScript(Executer executer, string group, string scriptID)
        {
            lock (_executerLock)
            {
                if (executer == null || executer.Strategy == null)
                {
                    return false;
                }

                // Only EXECUTING continues. Other states return false without recording an error
                // or removing the executer.
                switch (executer.Strategy.State)
                {
                    case StrategyState.EXECUTING:
                        break;
                    case StrategyState.STOPPED:
                    case StrategyState.ERROR:
                    default:
                        return false;
                }
            }
            _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", executer.Strategy.ID, ActionType.CommonMessage, "檢查腳本...");



            if (scriptID == string.Empty)
            {
                Logger.LogManager.Info("<preCheckScript> Script not exisit");
                executeError(executer, Properties.Resource.Precheck_ScriptNotExist);
                RemoveExecuter(executer.Strategy.ID);
                return false;
            }

            if (XQScriptManager.IsScriptDirty(group, scriptID))
            {
                Logger.LogManager.Info("<preCheckScript> Script dirty");
                executeError(executer, Properties.Resource.Precheck_ScriptNotCompile);
                RemoveExecuter(executer.Strategy.ID);
                return false;
            }

            // Only an empty group goes through the PY_STRATEGY preparation; a null group skips it.
            // Any non-zero result is a failure, reported with the returned reason.
            if (group != null && group == "")
            {
                string reason;
                var checkResult = XQScriptManager.CheckAndPrepareScriptRunning(scriptID, ScriptType.PY_STRATEGY, out reason);
                if (checkResult != 0)
                {
                    Logger.LogManager.Info("<preCheckScript>", reason);
                    executeError(executer, reason);
                    RemoveExecuter(executer.Strategy.ID);
                    return false;
                }
            }

            return true;
        }

        private bool preCheckAccountAndWaitLogin(Executer executer, ExecuteBy act)
        {
            XSTradeStrategy strategy = null;
            lock (_executerLock)
            {
                strategy = executer.Strategy;
                if (executer == null || strategy == null)
                {
                    return false;
                }

                // Only EXECUTING continues, as in preCheckScript.
                switch (strategy.State)
                {
                    case StrategyState.EXECUTING:
                        break;
                    case StrategyState.STOPPED:
                    case StrategyState.ERROR:
                    default:
                        return false;
                }
                _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "",
                    strategy.ID, ActionType.CommonMessage, Properties.Resource.PrecheckAccount);
            }

            if (strategy.TradeParameter.Account.EnableRealDeal)
            {
                if (string.IsNullOrEmpty(executer.Strategy.TradeParameter.Account.AccountID))
                {
                    executeError(executer, Properties.Resource.AccountNone);
                    RemoveExecuter(executer.Strategy.ID);
                    return false;
                }

                if (!WaitTradeLogin(strategy.TradeParameter.Account, strategy.ID, act))
                {
                    executeError(executer, Properties.Resource.Account_Not_Login);
                    RemoveExecuter(executer.Strategy.ID);
                    return false;
                }

                // Account info is refreshed before the TSID checks, so they see the TSID reported
                // after login.
                var tempAuthrity = XQAppWrapper.GetAutoTradeAuth();
                UpdateAndSaveAccountInfo(strategy);
                if (tempAuthrity == AutoTradeAuth.AUTHORIZED || tempAuthrity == AutoTradeAuth.PROBATION)
                {
                    if (!XQTradeHelperWrapper.IsSupportAutoTrade(executer.Strategy.TradeParameter.Account.TSID))
                    {
                        executeError(executer, Properties.Resource.Acc_NotSupport);
                        RemoveExecuter(executer.Strategy.ID);
                        return false;
                    }

                }

                // Probation needs both auto-trade support above and probation support here.
                if (tempAuthrity == AutoTradeAuth.PROBATION &&
                    !XQTradeHelperWrapper.IsSupportProbation(executer.Strategy.TradeParameter.Account.TSID))
                {
                    executeError(executer, Properties.Resource.Trail_Message_Account);
                    RemoveExecuter(executer.Strategy.ID);
                    if (act == ExecuteBy.USER)
                    {
                        TrialPopup?.Invoke(executer.Strategy.ID, Properties.Resource.Trail_Message_Account, 3);
                    }
                    return false;
                }
            }

            // Runs for simulated accounts too; prepareInitPosition returns true when real deal or
            // init position is off.
            if (!prepareInitPosition(executer))
            {
                return false;
            }

            return true;
        }

        // 內部使用, 不應呼叫於UI Thread上
        private bool WaitTradeLogin(TradeAccountSetting accountSetting, string strategyID, ExecuteBy act)
        {
            TradeAccountSetting temp_accountSetting = accountSetting;
            string temp_strategyID = strategyID;
            bool waitResult = false;
            var waiter = new AutoResetEvent(false);
            AccountLoginEvent accountLoginEvenHandler = (TradeAccountInfo accInfo, bool login) =>
            {
                // Logout notifications are ignored. The account must match on AccountID, TSID and
                // UID.
                if (temp_accountSetting.AccountID == accInfo?.AccountID &&
                   temp_accountSetting.TSID == accInfo.TSID &&
                   temp_accountSetting.UID == accInfo.UID &&
                   login)
                {
                    waitResult = true;
                    waiter.Set();
                }
            };

            BrideMex.Common.Events.StrategyStateChangeEvent stateChangeEventHandler = (id, newState) =>
            {
                if (temp_strategyID == id && newState == StrategyState.STOPPED)
                {
                    // A stop of this strategy releases the wait with a failed result.
                    waitResult = false;
                    waiter.Set();
                }
            };

            try
            {
                // Handlers are attached before the status check. AutoResetEvent keeps a Set that
                // comes before WaitOne, so a login that happens between the check and the wait is
                // not lost.
                XQTradeHelperWrapper.AccountLogin += accountLoginEvenHandler;
                StrategyStateChange += stateChangeEventHandler;

                TradeAccountLoginStatus result = XQTradeHelperWrapper.CheckAccountLoginStatus(temp_accountSetting.AccountID, temp_accountSetting.UID, temp_accountSetting.TSID);
                Logger.LogManager.Info("WaitTradeLogin", $"status={result}");
                switch (result)
                {
                    case TradeAccountLoginStatus.ON_PROCC_LOGIN:
                    case TradeAccountLoginStatus.ON_OPEN_NODE:
                        // These two statuses count as logged in without waiting.
                        return true;
                    case TradeAccountLoginStatus.ON_LOGIN:
                    case TradeAccountLoginStatus.ON_REJECT:
                        if (act == ExecuteBy.AUTO)
                        {
                            return false;
                        }
                        else
                        {
                            string waitLoginMessage = string.Format(Properties.Resource.Account_Wait_Login, temp_accountSetting.AccountName);
                            _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", temp_strategyID, ActionType.CommonMessage, waitLoginMessage);
                            // No timeout. This returns only on a matching login or a stop of this
                            // strategy.
                            waiter.WaitOne();
                            return waitResult;
                        }
                    case TradeAccountLoginStatus.OFF:
                    default:
                        return false;
                }
            }
            finally
            {
                XQTradeHelperWrapper.AccountLogin -= accountLoginEvenHandler;
                StrategyStateChange -= stateChangeEventHandler;
            }
        }

        /// <summary>
        /// for account info queried later than login complete event
        /// 1. account id and ts id reutrned by SKCom is incompatible in XQBridge
        /// 2. new version: query folders in "trdAccounts" to re-construct trade accounts data in xq.dll
        /// </summary>
        private void UpdateAndSaveAccountInfo(BrideMex.Common.XSTradeStrategy strategy)
        {
            TradeAccountInfo result = XQTradeHelperWrapper.GetAccountInfo(strategy.TradeParameter.Account.AccountID);
            if (result == null)
            {
                Logger.LogManager.Warn("JalriLia", "SaveTradeAccountInfo - get null account: " + strategy.TradeParameter.Account.AccountID);
                return;
            }

            lock (_strategyLock)
            {
                // The strategy is saved only when TSID or UID changed. If the account info is
                // null, the strategy is left as it was.
                if (result.TSID != strategy.TradeParameter.Account.TSID || result.UID != strategy.TradeParameter.Account.UID)
                {
                    strategy.TradeParameter.Account.TSID = result.TSID;
                    strategy.TradeParameter.Account.UID = result.UID;
                    _persistStorage.Save(XSTradeStrategyDTOConverter.Convert(strategy));
                }
            }
        }

        /// <summary>
        /// Check strategy symbols, remove invalid symbols
        /// </summary>
        private bool preCheckSymbol(Executer executer)
        {
            var strategy = executer.Strategy;
            _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", strategy.ID, ActionType.CommonMessage, "檢查執行商品...");
            bool enableRealDeal = strategy.TradeParameter.Account.EnableRealDeal;
            // Type 0 is used for simulated accounts.
            TradeAccountType type = enableRealDeal ? strategy.TradeParameter.Account.AccountType : 0;

            var allSymbols = AutoExecSymbolHasPosition(executer);

            string invalid;
            XQSymbolGroupUtil.FilterInvalidateSymbols(allSymbols, out invalid, type);
            invalid = removeDuplicateSymbol(invalid);

            string valid;
            // Strategy.Symbols is replaced with its own filtered, de-duplicated list. The checks
            // below use the list built from allSymbols, which may also hold extra position
            // symbols.
            XQSymbolGroupUtil.FilterInvalidateSymbols(executer.Strategy.Symbols, out valid, type);
            valid = removeDuplicateSymbol(valid);

            // UI對XQ組交易商品會有Localization對應, 需正確更新
            lock (_strategyLock)
            {
                executer.Strategy.Symbols = valid;
            }

            if (invalid == string.Empty)
            {
                // These group types always fail on an empty list, even where
                // IsNoSymbolExecutionSupported would allow it.
                if ((int)strategy.SymbolGroupType == 999 ||
                     strategy.SymbolGroupType == SymbolGroupType.FilteredStocks)
                {
                    Logger.LogManager.Error("<preCheckSymbol> Empty symbol");
                    executeError(executer, Properties.Resource.Precheck_FilterStockNoSymbol);
                    RemoveExecuter(executer.Strategy.ID);
                    return false;
                }
            }

            if (invalid == string.Empty && !IsNoSymbolExecutionSupported(strategy))
            {
                Logger.LogManager.Error("<preCheckSymbol> Empty symbol");
                executeError(executer, Properties.Resource.Precheck_NoSymbol);
                RemoveExecuter(executer.Strategy.ID);
                return false;
            }

            // Duplicate trade IDs matter only for real deals.
            if (enableRealDeal)
            {
                if (!CheckSameSymbols(invalid))
                {
                    executeError(executer, Properties.Resource.Precheck_DuplicateSymbol);
                    RemoveExecuter(executer.Strategy.ID);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds held symbols (non-zero position) that are missing from the pool. This happens only
        /// with real deal and init position on, and with the auto-exec flag that belongs to the
        /// position source. ExtraSymbols is set only on that path. Example: if Symbols is "A,B"
        /// with pool values A and B, and C is held with 10, the result is "A,B,C" and ExtraSymbols
        /// is "C".
        /// </summary>
        private string AutoExecSymbolHasPosition(Executer executer)
        {
            var strategy = executer.Strategy;

            var allSymbols = string.Copy(strategy.Symbols);
            var concatSymbols = string.Empty;

            // Find symbol appear in holding, but not in symbol pool.
            // If not find, return original strategy symbol pool.
            if (strategy == null ||
             !strategy.TradeParameter.EnableInitPosition ||
             !strategy.TradeParameter.Account.EnableRealDeal)
            {
                return allSymbols;
            }

            // 快照 : 對商品組進行成分股匯入動作
            if (strategy.TradeParameter.PositionSource == InitPositionSource.Snapshot &&
                !strategy.TradeParameter.IsAutoExecSymbolHasPosition)
            {
                return allSymbols;
            }

            // 帳戶庫存 : 對商品組進行成分股匯入動作
            if (strategy.TradeParameter.PositionSource == InitPositionSource.Default &&
                !strategy.TradeParameter.IsAutoExecSymbolHasPosition_AccountHolding)
            {
                return allSymbols;
            }

            Dictionary<string, string> allPool;
            XQSymbolGroupUtil.CheckTradeSymbolID(strategy.Symbols, out allPool);
            var symbolSet = allPool.Select(o => o.Value).ToHashSet();

            List<string> symbsHasHold = strategy.TradeParameter.InitPosition
                .Where(p => p.Position != 0).Select(p => p.Symbol).ToList();

            foreach (var s in symbsHasHold)
            {
                if (symbolSet != null)
                {
                    if (symbolSet.Contains(s))
                    {
                        continue;
                    }

                    allSymbols += $",{s}";
                }

                concatSymbols = concatSymbols == string.Empty ? concatSymbols += s : concatSymbols += "," + s;

            }
            executer.ExtraSymbols = concatSymbols;
            return allSymbols;
        }

        /// <summary>
        /// Decides whether an empty symbol list may still run. HoldingSymbols needs real deal, init
        /// position from the account and auto-execution on position change.
        /// </summary>
        private static bool IsNoSymbolExecutionSupported(XSTradeStrategy strategy)
        {
            switch (strategy.SymbolGroupType)
            {
                case SymbolGroupType.HoldingSymbols:
                    return strategy.TradeParameter.Account.EnableRealDeal &&
                           strategy.TradeParameter.EnableInitPosition &&
                           strategy.TradeParameter.PositionSource == InitPositionSource.Default &&
                           strategy.TradeParameter.IsAutoExecuteWhilePositionChange;

                case SymbolGroupType.GroupStocks:
                case SymbolGroupType.ConstituentStocks:
                    return strategy.IsAutoExcuteNewSymbol;

                default:
                    return false;
            }
        }

        private bool preCheckRTConnect()
        {
            var xqStatus = XQAppWrapper.GetXQSystemStatus();
            Logger.LogManager.Info("XQSystemStatus", xqStatus.ToString());

            // Any other system status counts as not connected.
            return (xqStatus == XQSystemStatus.SERVER_CONNECTED ||
                     xqStatus == XQSystemStatus.EDU_SERVER_CONNECTED ||
                     xqStatus == XQSystemStatus.DDE_CONNECTED ||
                     xqStatus == XQSystemStatus.ANALYZING);
        }

        private bool prepareInitPosition(Executer executer)
        {
            if (executer == null)
            {
                return false;
            }

            if (!executer.Strategy.TradeParameter.EnableInitPosition ||
                !executer.Strategy.TradeParameter.Account.EnableRealDeal)
            {
                return true;
            }

            Logger.LogManager.Info("Refresh initPosition before executing");
            Task<HoldingPositionResult> task = XQTradeHelperWrapper.RefreshHoldingPosition(executer.Strategy.TradeParameter.Account.AccountID, executer.Strategy.TradeParameter.Account.TradeType);
            // Blocks the calling thread until the refresh completes. A faulted task throws
            // AggregateException here.
            task.Wait();
            var result = task.Result;
            if (!result.Status)
            {
                executeError(executer, Properties.Resource.InitPosition_QueryFail);
                RemoveExecuter(executer.Strategy.ID);
                return false;
            }

            _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", executer.Strategy.ID,
                ActionType.CommonMessage, Properties.Resource.Query_Initposition);

            lock (_strategyLock)
            {
                // Default replaces positions with the queried ones. Snapshot only drops zero
                // positions. Any other source is left as it is.
                switch ((InitPositionSource)executer.Strategy.TradeParameter.PositionSource)
                {
                    case InitPositionSource.Default:
                        executer.Strategy.TradeParameter.InitPosition = result.Positions;

                        // fix DAQ response without entry time
                        foreach (var o in executer.Strategy.TradeParameter.InitPosition)
                        {
                            foreach (var i in executer.Strategy.TradeParameter.InventoryTradePosition)
                            {
                                // Every match is applied, so the last inventory entry with the
                                // same symbol wins.
                                if (o.Symbol == i.Symbol)
                                {
                                    o.Entry = i.Entry;
                                }
                            }

                            // sync strategy to daq14 still lacking entry
                            if (string.IsNullOrEmpty(o.Entry))
                            {
                                // Today at midnight. "/" in the format becomes the current
                                // culture's date separator.
                                o.Entry = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                            }
                        }
                        break;
                    case InitPositionSource.Snapshot:
                        executer.Strategy.TradeParameter.InitPosition.RemoveAll(p => p.Position == 0);
                        break;
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Remove duplicate symbols of two input symbols strings
        /// </summary>
        public string RemoveDuplicateSymbol(string symbols1, string symbols2)
        {
            if (string.IsNullOrEmpty(symbols1))
            { return symbols2; }
            if (string.IsNullOrEmpty(symbols2))
            { return symbols1; }

            return removeDuplicateSymbol(symbols1 + "," + symbols2);
        }

        private string removeDuplicateSymbol(string symbols)
        {
            if (symbols == null || symbols == string.Empty)
            {
                return string.Empty;
            }
            // Distinct keeps the first occurrence and its order, and compares exactly: "A,,B,,A"
            // gives "A,,B", and " A" and "A" both stay.
            var symb = symbols.Split(',').Distinct().ToList();
            if (symb.Count > 0)
            {
                return string.Join(",", symb);
            }
            return string.Empty;
        }

        /// <summary>
        /// Check if symbols has duplicate items after convert to trade symbol
        /// </summary>
        public bool CheckSameSymbols(string symbols)
        {
            Dictionary<string, string> allTradableSymbols;
            XQSymbolGroupUtil.CheckTradeSymbolID(symbols, out allTradableSymbols);
            // Symbols with no trade ID are ignored. The result is false when two inputs map to the
            // same trade ID.
            List<string> checkTradableIds = allTradableSymbols.Where(itme => !string.IsNullOrEmpty(itme.Value))
                .Select(item => item.Value).ToList();
            return checkTradableIds.Count() == checkTradableIds.Distinct().Count();
        }

        /// <summary>
        /// Returns true when group type, group ID, symbol string, script ID or account ID differ.
        /// Symbols are compared as whole strings, so reordering the same symbols counts as a
        /// change.
        /// </summary>
        private bool strategyChangeClear(XSTradeStrategy oldStrategy, XSTradeStrategy newStrategy)
        {
            if (oldStrategy.SymbolGroupType != newStrategy.SymbolGroupType)
            {
                return true;
            }

            if (oldStrategy.SymbolGroupID != newStrategy.SymbolGroupID)
            {
                return true;
            }

            if (oldStrategy.Symbols != newStrategy.Symbols)
            {
                return true;
            }

            if (oldStrategy.ScriptSetting.Script.ScriptID != newStrategy.ScriptSetting.Script.ScriptID)
            {
                return true;
            }

            if (oldStrategy.TradeParameter.Account.AccountID != newStrategy.TradeParameter.Account.AccountID)
            {
                return true;
            }

            return false;
        }
    }
}
