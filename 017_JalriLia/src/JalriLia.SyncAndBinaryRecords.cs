using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BrideMex.Common;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.Script;
using BrideMex.Common.Trade;
using BrideMex.Interface;
using BrideMex.Interface.Manager;
using BrideMex.Utilities;
using BrideMex.Utilities.Storage;

namespace JalriLia
{
    public partial class JalriLia : IJalriLia
    {
        private TriggerRecord genATStartUIRecord(Executer executer)
        {
            return new TriggerRecord
            {
                StrategyID = executer.Strategy.ID,
                TriggerTime = DateTime.Now,
                State = ActionType.Start,
                Data = JObject.FromObject(new
                {
                    source = "手動",
                    info = ""
                })
            };
        }
        private TriggerRecord genATStartFailedRecord(Executer executer, string cause)
        {
            return new TriggerRecord
            {
                StrategyID = executer.Strategy.ID,
                TriggerTime = DateTime.Now,
                State = ActionType.Failed,
                Data = JObject.FromObject(new
                {
                    instanceNum = executer.InstanceNum,
                    strategyId = executer.Strategy.ID,
                    strategyName = executer.Strategy.Name,
                    cause
                })
            };
        }

        /// <summary>
        /// Acts only while the strategy is Starting or Stopping. A timeout in any other state is
        /// ignored. Cleanup order: record the error, drop the script instance, remove the executer,
        /// mark every symbol DaqTimeOut, notify, then unlock the strategy as Editable.
        /// </summary>
        private void OnExcuterTimeOut(object sender, StrategyExcuteEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            StrategyState excState = GetStrategyState(args.StrategyID);
            if (excState == StrategyState.Starting || excState == StrategyState.Stopping)
            {
                _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", args.StrategyID, ActionType.Error, "DAQEngine timeout...");
                BrideMex.Utilities.Logger.Logger.LogManager.Error("ExcuterTimeOut");
                Executer exc = GetExecuter(args.StrategyID);
                if (exc != null)
                {
                    // -1 means no script instance was created, so there is nothing to remove.
                    if (exc.ScritpInstanceID != -1)
                    {
                        XQScriptManager.RemoveScriptInstance(exc.ScritpInstanceID);
                    }
                    RemoveExecuter(exc.Strategy.ID);
                }
                SetStrategyAllSymbolState(args.StrategyID, SymbolExecStateEnum.DaqTimeOut, false);
                StrategySymbolStateChange?.Invoke(args.StrategyID, null);
                SetStrategyState(args.StrategyID, StrategyState.Editable);
            }
        }

        #region script and symbol groups
        private void onScriptChange(ScriptChangeCode code, string scriptId, string name)
        {
            // This is a lazy query. It is enumerated again at the save below, so strategies
            // changed in between are picked up there too.
            var modified = _strategyList.Where(s => s.ScriptSetting.Script.ScriptID == scriptId);
            foreach (var strategy in modified)
            {
                lock (_strategyLock)
                {
                    //ynsync(modified: "scriptargslist")
                    XQScriptArgList argList = strategy.ScriptSetting.Script.ScriptArgList;
                    // The arg list is passed by ref and may be replaced, so the result is written
                    // back to the strategy.
                    XQScriptManager.SyncScriptArgList("", scriptId, ScriptType.AutoTrade, ref argList);
                    strategy.ScriptSetting.Script.ScriptArgList = argList;
                    //Totalbar(modified: scriptitemproperty)
                    var scriptItem = XQScriptManager.GetScriptItemProperty(strategy.ScriptSetting.Script.GroupID, strategy.ScriptSetting.Script.ScriptID, ScriptType.AutoTrade);
                    if (scriptItem != null)
                    {
                        // A null Totalbar leaves the strategy's current value unchanged.
                        if (scriptItem.Totalbar != null)
                            strategy.ScriptSetting.Totalbar = scriptItem.Totalbar.Value;
                    }
                }
                StrategyPropertyChange?.Invoke(strategy.ID, StrategyChangeEnum.ExcuteAmountChange);
            }

            var modifiedstrategyies = new List<XSTradeStrategy>(modified);
            _persistStorage.SaveRange(DataTransferObject.XSTradeStrategyDTOConverter.Convert(modified));
        }

        //這邊是當選擇的類股有修改的時候要去修改策略上的總SYMBOL數
        private void onSymbolGroupChange()
        {
            var modified = _strategyList.Where(s => s.SymbolGroupType == SymbolGroupType.SYMBOLGROUP);
            foreach (var strategy in modified)
            {
                StrategyPropertyChange?.Invoke(strategy.ID, StrategyChangeEnum.ExcuteAmountChange);
            }
        }

        private void onFilterStockChangeEvent(FILTERSTOCK_CHANGE_ACTION act, string id)
        {
            if (act == FILTERSTOCK_CHANGE_ACTION.CHANGE_DETAIL || act == FILTERSTOCK_CHANGE_ACTION.CHANGE_TABLENAME)
            {
                var modified = _strategyList.Where(s => s.FilterStockSetting.Source == id);
                foreach (var strategy in modified)
                {
                    StrategyPropertyChange?.Invoke(strategy.ID, StrategyChangeEnum.ExcuteAmountChange);
                }
            }
        }
        #endregion

        #region Sync
        /// <summary>
        /// Returns 0 on success or when only the download fails, since a message box is shown then.
        /// A non-zero CheckSyncList result is returned as-is. Order: upload changed, insert
        /// missing, download newer, then delete. The delete step is skipped if the download fails.
        /// </summary>
        private int SyncDataFromServer()
        {
            BrideMex.Utilities.Logger.Logger.LogManager.Info("Check autoTrade server data");
            var sw = new System.Diagnostics.Stopwatch();
            // Only XSAT strategies take part in sync. Other types are never uploaded or deleted
            // here.
            var local = new SyncCheckResult()
            {
                Local = _strategyList.Where(s => s.Type == StrategyType.XSAT).Select(u => new SyncListUnit(){ SID = u.ID, UpdateTime = u.ModifyTime }).ToList(),
                Insert = new List<SyncListUnit>(),
                Delete = new List<SyncListUnit>(),
                Download = new List<SyncListUnit>(),
                Upload = new List<SyncListUnit>()
            };
            sw.Start();
            var Err = XSSyncHelper.CheckSyncList(XQAppWrapper, XSSyncHeaderEnum.AutoTrade, ref local);
            sw.Stop();
            BrideMex.Utilities.Logger.Logger.LogManager.Info($"SyncDataFromServer - CheckSyncList cost time: {sw.ElapsedMilliseconds}");
            if (Err != 0)
            {
                return Err;
            }
            //process upload
            var toUploadData = _strategyList.Where(s => local.Upload.Any(u => u.SID == s.ID)).Select(s =>
            {
                return new XSSyncData()
                {
                    SID = s.ID,
                    UpdateTime = s.ModifyTime,
                    Data = JsonConvert.SerializeObject(DataTransferObject.XSTradeStrategyDTOConverter.Convert(s))
                };
            });
            var toInsertStrategies = _strategyList.Where(s => local.Insert.Any(u => u.SID == s.ID));
            List<XSSyncData> toDownload = local.Download.Select(d => new XSSyncData
            {
                SID = d.SID
            }).ToList();
            

            //1. upload
            sw.Restart();
            // The upload result is not checked, so a failure here does not stop the insert or
            // download steps.
            XSSyncHelper.Upload(XQAppWrapper, XSSyncHeaderEnum.AutoTrade, toUploadData.ToList(), out var t);
            sw.Stop();
            BrideMex.Utilities.Logger.Logger.LogManager.Info($"SyncDataFromServer - Upload cost time: {sw.ElapsedMilliseconds}");

            //2. insert
            sw.Restart();
            //重新insert server沒有但本機端有的strategy
            BatchUpload(toInsertStrategies.ToList(), true);
            sw.Stop();
            BrideMex.Utilities.Logger.Logger.LogManager.Info($"SyncDataFromServer - Insert cost time: {sw.ElapsedMilliseconds}");

            //3. download
            sw.Restart();
            //process download
            int ret = XSSyncHelper.Download(XQAppWrapper, XSSyncHeaderEnum.AutoTrade, ref toDownload);
            if (ret != 0)
            {
                System.Windows.MessageBox.Show("自動交易策略下載失敗");
                return 0;
            }
            sw.Stop();
            BrideMex.Utilities.Logger.Logger.LogManager.Info($"SyncDataFromServer - Download cost time: {sw.ElapsedMilliseconds}");

            //只需要做parse to list
            sw.Restart();
            //save to local
            parseDownloadStrategy(toDownload);
            sw.Stop();
            BrideMex.Utilities.Logger.Logger.LogManager.Info($"SyncDataFromServer - parseDownloadStrategy cost time: {sw.ElapsedMilliseconds}");
            if(local.Delete.Count > 0)
            {
                var deleteList = local.Delete.Select(r => r.SID).ToList();
                // Removes only XSAT strategies in memory. The delete list also goes to persistent
                // storage.
                _strategyList.RemoveAll(s => s.Type == StrategyType.XSAT && local.Delete.Any(d => s.ID == d.SID));
                _persistStorage.DeleteRange(deleteList);
            }
            
            BrideMex.Utilities.Logger.Logger.LogManager.Info("AutoTrade server data checking done");
            return 0;
        }
        
        /// <summary>
        /// Only running executers whose SymbolGroupID equals the changed file path are updated. The
        /// file is read once and shared across them.
        /// </summary>
        private void OnFileChanged(object source, FileSystemEventArgs e)
        {
            string log = "File " + e.FullPath + " Changed";
            BrideMex.Utilities.Logger.Logger.LogManager.Info(log);
            //1. find strategy which uses the file

            var modified = _executerList.Where(x =>
                x.Value.Strategy.State == StrategyState.Running
                && x.Value.Strategy.SymbolGroupID == e.FullPath);

            string contents = ReadSymbolsFromFile(e.FullPath);
            log = "Symbols in file: " + contents;
            BrideMex.Utilities.Logger.Logger.LogManager.Info(log);

            //2. remove symbols from executer using old version and execute new symbols
            foreach (var exec in modified)
            {
                string symbols = ExtraSymbols(exec.Value.Strategy.Symbols, contents);
                ModifyExecutingSymbol(exec.Value.Strategy.ID, symbols, false);
            }
        }

        /// <summary>
        /// Sends in chunks of at most 200. For example, 450 strategies go as 200, 200 and 50. An
        /// empty list still makes one call with no items. Returns -1 if cloud sync is off or any
        /// chunk fails, and later chunks are still attempted.
        /// </summary>
        private int BatchUpload(List<XSTradeStrategy> strategy, bool insert = false)
        {
            int maxStrategies = 200;
            int ret = 0;
            if (!_cloudSync)
            {
                return -1;
            }
            int remained = strategy.Count;
            int index = 0;
            while (remained > maxStrategies)
            {
                var toUp = strategy.Skip(index).Take(maxStrategies);
                index += maxStrategies;
                remained -= maxStrategies;
                if(uploadStrategyToServer(toUp.ToList(), insert) != 0)
                {
                    ret = -1;
                }
            }
            var leftOver = strategy.Skip(index).Take(remained);
            if (uploadStrategyToServer(leftOver.ToList(), insert) != 0)
            {
                ret = -1;
            }
            return ret;
        }

        private int uploadStrategyToServer(List<XSTradeStrategy> strategy, bool insert = false)
        {
            if (!_cloudSync)
            {
                return -1;
            }
            var toUploadData = strategy.Select(s =>
            {
                return new XSSyncData()
                {
                    SID = s.ID,
                    UpdateTime = s.ModifyTime,
                    Data = JsonConvert.SerializeObject(DataTransferObject.XSTradeStrategyDTOConverter.Convert(s))
                };
            }).ToList();
            return XSSyncHelper.Upload(XQAppWrapper, XSSyncHeaderEnum.AutoTrade, toUploadData, out _, insert);
        }

        private int deleteStrategyOnServer(List<string> deleteList)
        {
            if (!_cloudSync)
            {
                return -1;
            }
            return XSSyncHelper.Delete(XQAppWrapper, XSSyncHeaderEnum.AutoTrade, deleteList);
        }
        
        #endregion


        /// <summary>
        /// Reads one engine result from a single cursor. The order is fixed: header, optional
        /// action record, optional trigger info, optional symbol statement, optional strategy
        /// statement. Each read advances position, so a skipped or misread section shifts every
        /// later read.
        /// </summary>
        private int parseBinary(byte[] data)
        {
            int position = 0;
            // Cleared only by the position-reset branch, where ModifyPositionWhileExecuting
            // handles that reset. The execution record is then not written at the end.
            bool compatibleOld = true;
            ATResultData info = ATResultParser.Deserialize<ATResultData>(data, ref position);

            ActionType actionType = (ActionType)info.ActionType;
            // Stays a bare object when the action has no registered record type or its parse
            // throws. The record-specific handling below is then skipped, for example for
            // Filled, XSError, PlaySound or SymbolResetPosition.
            object recordData = new object();
            if (ATResultParser.RecordDataTypes.ContainsKey(actionType))
            {
                var type = ATResultParser.RecordDataTypes[actionType];
                try
                {
                    recordData = ATResultParser.Deserialize(data, ref position, type);
                }
                catch (Exception ex)
                {
                    BrideMex.Utilities.Logger.Logger.LogManager.Error($"Record parse error, action :{actionType}");
                    BrideMex.Utilities.Logger.Logger.LogManager.Error(ex.ToString());
                }
            }

            switch (actionType)
            {
                case ActionType.Stop:
                case ActionType.Failed:
                case ActionType.Error:
                case ActionType.Completed:
                case ActionType.Start:
                    processStrategyState(info.StrategyID, info.ActionType);
                    StrategySymbolStateChange?.Invoke(info.StrategyID, null);
                    break;
                case ActionType.XSError:
                    processStrategySymbolState(info.StrategyID, info.SymbolID, info.ActionType);
                    //檢查fillLimit樣式
                    if (recordData is SymbolError)
                        CheckFieldLimit(info.StrategyID, (SymbolError)recordData);
                    break;

                case ActionType.Placed:
                case ActionType.Cancel:
                case ActionType.Modify:
                case ActionType.Rejected:
                case ActionType.StrategySort:
                case ActionType.PartialFilled:
                    processStrategySymbolState(info.StrategyID, info.SymbolID, info.ActionType);
                    break;
                case ActionType.Filled:
                    if (!(recordData is SOFilled))
                        break;
                    SOFilled soFilled = (SOFilled)recordData;
                    // Only section 3 of a fill plays the strategy fill sound. Other sections still
                    // flow through to statements and records.
                    if (soFilled.Section == 3)
                    {
                        playStrategyFilledSound(soFilled, info.StrategyID);
                    }
                    break;
                case ActionType.PlaySound:
                    if (!(recordData is PlaySound))
                        break;
                    PlaySound ds = (PlaySound)recordData;
                    playXSFilledSound(ds.Sound, info.StrategyID);
                    break;
                case ActionType.SymbolReset: //如果是異常斷線也需清除stack->已經在 XSTradeAccountPositionManager.OnConnectLost中做初始化
                    ProfitManager.ClearSectionDetails(info.StrategyID, info.SymbolID);
                    break;
                case ActionType.SymbolResetPosition:
                    // With Sync set, the position manager handles the reset and the local
                    // init-position lookup is skipped.
                    if (!(recordData is GetSymbolResetPosition))
                        break;
                    if (((GetSymbolResetPosition)recordData).Sync)
                    {
                        _tradeAccountPositionManager.OnSymbolResetPositionReceived(info.StrategyID, info.SymbolID);
                        break;
                    }
                    // Init positions are keyed by trade symbol ID, so the engine symbol ID is
                    // mapped before matching. If no init position matches, nothing is reset and
                    // the record is still written.
                    TradePosition initPosition = GetStrategyInitPosition(info.StrategyID).FirstOrDefault(pos => pos.Symbol == GetTradeSymbolID(info.SymbolID));
                    if (initPosition == null)
                    {
                        break;
                    }
                    var resetPositions = new List<Tuple<string, int, double, bool, string>>
                    {
                        new Tuple<string, int, double, bool, string>(info.SymbolID, initPosition.Position, (double)initPosition.Price, false, initPosition.Entry)
                    };
                    ModifyPositionWhileExecuting(XSATAction.ResetPosition, info.StrategyID, resetPositions, false, true);
                    compatibleOld = false;
                    break;
                default:
                    break;
            }
            TriggerInfo? triggerInfo = null;
            if (info.HasTriggerInfo)
            {
                //record parameter
                try
                {
                    triggerInfo = ATResultParser.Deserialize<TriggerInfo>(data, ref position);
                }
                catch (Exception ex)
                {
                    BrideMex.Utilities.Logger.Logger.LogManager.Error($"TriggerInfo parse error, action :{actionType}");
                    BrideMex.Utilities.Logger.Logger.LogManager.Error(ex.ToString());
                }
            }

            // Any fill with IsInitPos other than 0 or 2 is treated as a reset when the strategy
            // statement is applied.
            bool isReset = false;
            if (actionType == ActionType.Filled && recordData is SOFilled)
            {
                SOFilled soFilled = (SOFilled)recordData;
                // A value of 2 returns before the symbol and strategy statements are read. Their
                // bytes stay unread and only the execution record is stored. The serial ID is
                // still returned so the caller can acknowledge the event.
                if (soFilled.IsInitPos == 2)
                {
                    //不處理初始倉位，直接回傳
                    _executionRecordManager?.AddXSServerExecutionRecordData(info, recordData, triggerInfo);
                    return info.EventSerialID;
                }
                else if (soFilled.IsInitPos != 0)
                {
                    isReset = true;
                }
            }

            //symbol profit data (need to update even has  no profit data)
            SymbolStatementData? symbolStatement = null;
            // Runs whenever the flag is set, even if the statement holds no profit, so positions
            // stay current. A parse failure is logged and position is left wherever the throw
            // happened. A later strategy statement may then read from a wrong offset.
            if (info.HasSymbolStatementData)
            {
                try
                {
                    symbolStatement = ATResultParser.Deserialize<SymbolStatementData>(data, ref position);
                    UpdateInitPosition(info.StrategyID, info.SymbolID, symbolStatement);
                    _profitManager?.UpdateStrategyPositions(info.StrategyID, info.SymbolID, symbolStatement);
                }
                catch (Exception ex)
                {
                    BrideMex.Utilities.Logger.Logger.LogManager.Error($"SymbolStatementData parse error, action :{actionType}");
                    BrideMex.Utilities.Logger.Logger.LogManager.Error(ex.ToString());
                }
            }

            //strategy profit data
            if (info.HasStrategyStatement)
            {
                processStrategyStatementData(actionType, data, ref position, isReset);
            }

            if (compatibleOld)
            {
                _executionRecordManager?.AddXSServerExecutionRecordData(info, recordData, triggerInfo);
            }

            return info.EventSerialID;
        }

        private void processStrategyStatementData(ActionType act, byte[] data, ref int position, bool isReset)
        {
            StrategyStatement strategyStatement = ATResultParser.Deserialize<StrategyStatement>(data, ref position);
            List<Tuple<SymbolProfitData, List<DealDetailData>>> symbolRecords = new List<Tuple<SymbolProfitData, List<DealDetailData>>>();
            // Each symbol profit block is followed right away by its DealCount deal details. Both
            // must be read in this order for the next symbol to line up.
            for (int i = 0; i < strategyStatement.SymbolProfitCount; i++)
            {
                var symbolProfit = ATResultParser.Deserialize<SymbolProfitData>(data, ref position);
                // Positions are replaced from the strategy statement only on a strategy reset.
                // Other actions update them through the symbol statement.
                if (act == ActionType.StrategyReset)
                {
                    _profitManager?.UpdateStrategyPositions(strategyStatement.StrategyID, symbolProfit);
                }
                try
                {
                    var dealDetail = ATResultParser.DeserializeArray<DealDetailData>(data, symbolProfit.DealCount, ref position);
                    // A null deal array is kept as null rather than an empty list. If the deal
                    // parse throws, that symbol is left out of symbolRecords.
                    symbolRecords.Add(new Tuple<SymbolProfitData, List<DealDetailData>>(symbolProfit, dealDetail == null ? null : dealDetail.ToList()));
                }
                catch (Exception ex)
                {
                    BrideMex.Utilities.Logger.Logger.LogManager.Error($"DealDetailData parse error");
                    BrideMex.Utilities.Logger.Logger.LogManager.Error(ex.ToString());
                }
            }

            _profitManager?.ProcessStrategyStatementData(strategyStatement.StrategyID, strategyStatement, symbolRecords, isReset);
        }
    }
}
