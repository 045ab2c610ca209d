using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.ExportImport;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Common.Trade;
using BrideMex.Interface;
using BrideMex.Interface.Manager;
using BrideMex.Interface.Util;
using BrideMex.Utilities.Logger;
using BrideMex.Utilities.Storage;
using JalriLia.DataTransferObject;
using JalriLia.ExecutionRecord;
using JalriLia.ExportImport;
using System.Linq.Expressions;
using System.Windows.Media.Animation;

namespace JalriLia
{
    public partial class JalriLia : IJalriLia
    {
        public void ImportPreset(List<XSTradeStrategy> strategyList, string path)
        {
            StrategyDataStorage<XSTradeStrategyDTO> fileStorage = new StrategyDataStorage<XSTradeStrategyDTO>(path);
            lock (_strategyLock)
            {
                // Added to memory under the lock first, then written to the preset file given by
                // path, not the regular persistent storage.
                _strategyList.AddRange(strategyList);
            }
            fileStorage.SaveRange(XSTradeStrategyDTOConverter.Convert(strategyList));
        }

        public void DeleteStrategy(List<string> idList)
        {
            lock (_strategyLock)
            {
                // Records are deleted while the IDs still resolve to strategies, before the
                // strategies themselves are removed.
                DeleteStrategiesRecord(idList);//删除策略之前把无效策略的记录删掉
                foreach (var id in idList)
                {
                    // Only user strategies are removed; system (preset) strategies with the same
                    // ID remain. The related cleanup below still runs for every ID given.
                    _strategyList.RemoveAll(s => s.ID == id && s.Type == StrategyType.User);
                    _execRecord.RemoveAll(r => r.StrategyID == id);
                }
            }
            // Server, profit, storage and schedule cleanup run outside the lock so the strategy
            // lock is not held during I/O.
            deleteStrategyOnServer(idList);
            _profitManager.DeleteProfit(idList);
            _persistStorage.DeleteRange(idList);
            XSTradeScheduleManager.ScheduleManager.DeleteScheduleSetting(idList);
            StrategyListChange?.Invoke(idList, new StrategyListChangeEventArgs()
            {
                ChangeType = StrategyListChangeEnum.Remove,
                ParentId = string.Empty
            });
        }

        public bool RenameStrategy(string id, string newName)
        {
            // The returned reference is the live list object, so the rename is seen at once by
            // every holder.
            XSTradeStrategy strategy = getStrategyRef(id);
            if (strategy == null || strategy.Type != StrategyType.User)
                return false;
            // ModifyTime is written outside the lock; only the Name assignment is guarded.
            strategy.ModifyTime = DateTime.Now;
            lock (_strategyLock)
            {
                strategy.Name = newName;
            }
            List<XSTradeStrategy> saveStrategyList = new List<XSTradeStrategy>() { strategy };
            uploadStrategyToServer(saveStrategyList, false);
            _persistStorage.Save(XSTradeStrategyDTOConverter.Convert(strategy));
            StrategyPropertyChange?.Invoke(id, StrategyChangeEnum.Rename);
            XQAppWrapper.NotifyRenameToXQAlert(id, newName);
            return true;
        }

        public bool MoveStrategy(List<string> idList, string newPath)
        {
            return true;
        }

        public XSTradeStrategy GetClonedStrategy(string sourceID)
        {
            return getStrategyRef(sourceID)?.Clone();
        }

        public void ModifyStrategy(XSTradeStrategy newStrategy, bool isSave = true)
        {
            if (newStrategy == null || newStrategy.Type != StrategyType.User)
            {
                return;
            }
            newStrategy.SymbolName = XQSymbolGroupUtil.GenGroupSymbolShowName(newStrategy.SymbolGroupType, newStrategy.SymbolGroupID);
            // The caller's object is not stored. A clone with a fresh ModifyTime replaces the list
            // entry, so later edits by the caller do not leak in.
            XSTradeStrategy newStrategyClone = newStrategy.Clone();
            newStrategyClone.ModifyTime = DateTime.Now;
            // Account name, TSID and UID are refreshed from the account ID. If the account is
            // unknown, the values the caller supplied are kept.
            if (!string.IsNullOrEmpty(newStrategyClone.TradeParameter.Account.AccountID))
            {
                TradeAccountInfo tradeInfo = XQTradeHelperWrapper.GetAccountInfo(newStrategyClone.TradeParameter.Account.AccountID);
                if (tradeInfo != null)
                {
                    newStrategyClone.TradeParameter.Account.AccountName = tradeInfo.AccountName;
                    newStrategyClone.TradeParameter.Account.TSID = tradeInfo.TSID;
                    newStrategyClone.TradeParameter.Account.UID = tradeInfo.UID;
                }
            }
            // A strategy ID that is not in the list is still saved and announced below but is
            // never added to the in-memory list.
            int index = _strategyList.FindIndex(s => s.ID == newStrategyClone.ID);
            bool cleanExecRecord = false;
            bool nameChange = false;
            bool clearSymbolsExecStateRecord = false;
            if (index != -1)
            {
                nameChange = _strategyList[index].Name != newStrategyClone.Name;
                string oldTradeAccount = _strategyList[index].TradeParameter.Account.AccountID;
                bool oldIsRealTrade = _strategyList[index].TradeParameter.Account.EnableRealDeal;
                string newTradeAccount = newStrategyClone.TradeParameter.Account.AccountID;
                bool newIsRealTrade = newStrategyClone.TradeParameter.Account.EnableRealDeal;
                // Symbol execution state is cleared when real trading is switched on or off, or
                // when the account changes while real trading stays on. A change of account under
                // simulated trading alone keeps it.
                clearSymbolsExecStateRecord = ((oldIsRealTrade != newIsRealTrade) || (newIsRealTrade && (oldTradeAccount != newTradeAccount)));
                // Read before the slot is replaced so the old and new settings can be compared.
                cleanExecRecord = strategyChangeClear(_strategyList[index], newStrategyClone);
                _strategyList[index] = newStrategyClone;
            }
            List<XSTradeStrategy> saveStrategyList = new List<XSTradeStrategy>() { newStrategyClone };
            if (isSave)
            {
                uploadStrategyToServer(saveStrategyList, false);
                _persistStorage.Save(XSTradeStrategyDTOConverter.Convert(newStrategyClone));
            }
            if (nameChange)
            {
                // These two raises use Invoke without a null check, so they throw if no handler is
                // attached.
                StrategyPropertyChange.Invoke(newStrategyClone.ID, StrategyChangeEnum.Rename);
            }
            if (clearSymbolsExecStateRecord)
            {
                StrategyPropertyChange.Invoke(newStrategyClone.ID, StrategyChangeEnum.ClearSymbolsExecState);
            }
            // The reset runs after the save, so the cleared ExecSymbols and LastInstanceID = -1
            // live only in memory until the next save.
            if (cleanExecRecord)   // 参数或交易设定有变更，重置策略执行状态
            {
                newStrategyClone.ExecSymbols.Clear();
                StrategySymbolStateChange?.Invoke(newStrategy.ID, null);
                _profitManager.ClearStrategyProfit(newStrategy.ID);
                newStrategyClone.LastInstanceID = -1;
                StrategyPropertyChange?.Invoke(newStrategyClone.ID, StrategyChangeEnum.CycleClean);
            }
            StrategyPropertyChange?.Invoke(newStrategyClone.ID, StrategyChangeEnum.StateChange);
        }

        public XSTradeStrategy GetNewStrategy()
        {
            return new XSTradeStrategy
            {
                ID = Guid.NewGuid().ToString(),
                TradeParameter = {
                 Account= {
                      StopOnNetworkError = this.XQAppWrapper.GetXQSysParam("ContinueAutoTrade") == "0" //是否在网络错误时停止自动交易
                 }
                }
            };
        }

        public bool ExportStrategyByIDs(List<string> ids, string filePath, out string errMsg)
        {
            errMsg = "";
            // Returns false when there are no IDs or the path is empty; a null list or path would
            // throw instead.
            if (ids.Count == 0 || filePath.Length == 0)  //导出的策略为空或者导出的文件路径为空
            {
                errMsg = "id count or filePath error";
                return false;
            }
            List<StrategyTreeItemSource> exportStrategyTreeItems = ClassifyTreeManager.TreeViewManager.GetItemSourceById(ids);  //找到要导出的节点
            if (exportStrategyTreeItems.Count == 0)   //没有要导出的节点
            {
                errMsg = "exportStrategyTreeItems.Count == 0";
                return false;
            }
            List<StrategyTreeItemSource> exportTreeItems = new List<StrategyTreeItemSource>();
            foreach (StrategyTreeItemSource item in exportStrategyTreeItems)  //轮询传入的要导出的节点
            {
                // Every ancestor folder of each chosen item is included so the tree can be rebuilt
                // on import; duplicates are skipped because items can share parents.
                foreach (StrategyTreeItemSource parent in ClassifyTreeManager.TreeViewManager.GetTreePathList(item))  //轮询出要导出的节点所在的树的路径
                {
                    if (!exportTreeItems.Contains(parent))  
                    {
                        exportTreeItems.Add(parent);
                    }
                }
            }
            XSTradeStrategyExportSetting exportSetting = new XSTradeStrategyExportSetting();
            exportSetting.FilePath = filePath;  //导出文件路径
            exportSetting.ExportKey = "";
            exportSetting.RefDependencyFunction = true;
            exportSetting.CannotViewCode = false;
            exportSetting.OldStylePath = false;
            exportSetting.IncludeScript = true;   //包括导出脚本
            exportSetting.IncludeFilterStock = true;   //包括导出选股
            // The result of Export is returned; errMsg carries the message on failure.
            return this.Export(exportTreeItems, exportSetting, IntPtr.Zero, out errMsg);
        }

        public bool Export(IEnumerable<StrategyTreeItemSource> exportItems, XSTradeStrategyExportSetting exportSetting,
         IntPtr parent, out string errMsg)
        {
            errMsg = "";
            // A bare file name gives an empty folder, and Directory.Exists then returns false, so
            // CreateDirectory throws and is caught here.
            string exportFolder = Path.GetDirectoryName(exportSetting.FilePath);  //提取导出文件夹名
            try
            {
                if (!Directory.Exists(exportFolder)) //判断导出文件夹是否存在
                {
                    Directory.CreateDirectory(exportFolder);
                }
            }
            catch (Exception exc)
            {
                Logger.LogManager.Error("Create export file fail ", exc.Message);
                errMsg = exc.Message;
                return false;
            }
            string exportFilterStockFile = string.Empty;
            string exportSymbolsListFile = string.Empty;
            string exportStrategyFile = string.Empty;
            string exportScriptFile = string.Empty;
            // Deferred query: getStrategyRef runs again on every enumeration, and each ItemId must
            // resolve to a strategy or the ID lookups and symbol rewrite below throw.
            IEnumerable<XSTradeStrategy> exportStrategies = exportItems.Where(s => s.ItemType == TreeViewItemType.Strategy).Select(s => getStrategyRef(s.ItemId));//exportStrategies代表策略
            // Also deferred; each Contains test in the export lock re-runs the lookup chain above,
            // so exportIDs reflects the strategy list at the time of that check.
            IEnumerable<string> exportIDs = exportStrategies.Select(s => s.ID);
            foreach (XSTradeStrategy s in exportStrategies)   //轮询被导出的策略
            {
                // For a user symbol group, Symbols is overwritten on the shared live strategy
                // object with the group's current symbol IDs so the exported strategy carries its
                // members.
                if (s.SymbolGroupType == SymbolGroupType.User) //判断策略的股池类型
                {
                    string symbolID;  //那么需要获取该股池下的所有股票
                    XQSymbolGroupUtil.GetSymbolIDsByGroupID(s.SymbolGroupID, out symbolID, SymbolGroupType.User);
                    s.Symbols = symbolID;
                }
            }
            ExportItem exportItem = this.GetExtraExportItem(exportIDs.ToList());  //扫描其中的脚本、选股以及股池
            // Each flag gates whether its part is added to the package; a part that was skipped or
            // failed is left out instead of aborting the export.
            bool hasXSB = false, hasDSTX = false, exportStrategyResult = false, exportDoneSymbolListResult = false;
            byte[] xsbBytes = null;
            if (exportSetting.IncludeScript && exportItem.ExportScripts.Count > 0)   //包括脚本且扫描到的脚本数量大于零
            {
                hasXSB = true;
                List<Tuple<ScriptType, string>> list = exportItem.ExportScripts.Select(s => new Tuple<ScriptType, string>(ScriptType.Favorites, s)).ToList();
                xsbBytes = XQScriptManager.ExportScriptBytes(list,
                exportSetting.RefDependencyFunction, exportSetting.ExportKey, !exportSetting.CannotViewCode);
            }
            if (exportSetting.IncludeFilterStock && exportItem.ExportFilterStocks.Count > 0)  //包括选股且扫描到的选股数量大于零
            {
                hasDSTX = this.exportDSTX(exportItem.ExportFilterStocks, exportSetting, out exportFilterStockFile);
            }
            if (exportItem.ExportSymbolLists.Count > 0)  //扫描到的股池数量大于0
            {
                exportSymbolsListFile = getTempFile("DSL");
                exportDoneSymbolListResult = XQSymbolGroupUtil.ExportSymbolList(exportSymbolsListFile, exportItem.ExportSymbolLists);   //导出股池得到的路径
            }
            // The strategy file is always produced, even when no other part is exported.
            exportStrategyFile = getTempFile("xat");
            // Clones are exported under the lock so serialisation never sees a strategy being
            // changed or removed at the same time.
            lock(_strategyLock)
            {
                //开始生成导出文件
                exportStrategyResult = global::JalriLia.ExportImport.ExportImportHelper.Export(
                _strategyList.Where(s => exportIDs.Contains(s.ID)).Select(s => s.Clone()).ToList(), exportItems.ToList(),
                exportStrategyFile);
            }
            ExportPackage package = new ExportPackage();
            if (hasDSTX)
            {
                package.DSTXByte = File.ReadAllBytes(exportFilterStockFile);
            }
            if (hasXSB)
            {
                package.XSBByte = xsbBytes;
            }
            if (exportStrategyResult)
            {
                package.XATByte = File.ReadAllBytes(exportStrategyFile);
            }
            if (exportDoneSymbolListResult)
            {
                package.DSLByte = File.ReadAllBytes(exportSymbolsListFile);
            }
            bool result = true;
            try
            {
                PackageFiles(exportSetting.FilePath, package);
            }
            catch (Exception exc)
            {
                Logger.LogManager.Error("Package export files fail ", exc.Message);
                result = false;
                errMsg = exc.Message;
            }
            // exportScriptFile stays empty here because the script part is carried as bytes;
            // File.Exists returns false for an empty path, so this check is harmless.
            if (File.Exists(exportScriptFile))
            {
                File.Delete(exportScriptFile);
            }
            // Temporary files are removed whether or not packaging succeeded.
            if (File.Exists(exportFilterStockFile))
            {
                File.Delete(exportFilterStockFile);
            }
            if (File.Exists(exportStrategyFile))
            {
                File.Delete(exportStrategyFile);
            }
            if (File.Exists(exportSymbolsListFile))
            {
                File.Delete(exportSymbolsListFile);
            }
            return result;
        }

        public ImportXQScriptManagerResult ImportCheck(string sFilePath, out string sPassword, out string sScritpt)
        {
            ImportXQScriptManagerResult emResult = ImportXQScriptManagerResult.UNKNOWREASON;
            sPassword = sScritpt = "";
            if (!File.Exists(sFilePath))
            {
                Logger.LogManager.Error("Import file not exist");
                return emResult;
            }
            // Temporary files from the previous package are removed before it is replaced, because
            // only the current package's paths are tracked.
            DeletePackageTemp();
            _ImportPackage = null;
            if (!UnpackageFiles(sFilePath) || _ImportPackage == null)
            {
                Logger.LogManager.Info("UnpackageFiles fail");
                return emResult;
            }
            if (_ImportPackage.XSBByte != null)
            {
                XQScriptEncryptSetting encryptSetting = new XQScriptEncryptSetting();
                // Only a package containing scripts gets a real check result; otherwise the result
                // stays UNKNOWREASON even after a successful unpack.
                emResult = (ImportXQScriptManagerResult)XQScriptManager.ImportCheck(_ImportPackage.XSBPath, encryptSetting, ref sScritpt);
                sPassword = encryptSetting.EncryptKey;
            }
            return emResult;
        }

        public void DeletePackageTemp()
        {
            if (_ImportPackage == null)
            {
                return;
            }
            // The DSL part is not deleted here, so its temporary file is left in place.
            if (_ImportPackage.XSBPath.Length > 0 && File.Exists(_ImportPackage.XSBPath))
            {
                File.Delete(_ImportPackage.XSBPath);
            }
            if (_ImportPackage.DSTXPath.Length > 0 && File.Exists(_ImportPackage.DSTXPath))
            {
                File.Delete(_ImportPackage.DSTXPath);
            }
            if (_ImportPackage.XATPath.Length > 0 && File.Exists(_ImportPackage.XATPath))
            {
                File.Delete(_ImportPackage.XATPath);
            }
        }

        public bool Import(string sScripts, string sPassword)
        {
            bool importPresetStrategy = this.XQAppWrapper.GetSettingValue("DAINI.XSPresetEdit") == "1";//是否是预设模式
            List<AutoTradeImportResult> autoTradeResult = new List<AutoTradeImportResult>();
            List<XQFilterStockImportResult> filterResult = new List<XQFilterStockImportResult>();
            string exportScripts = string.Empty;
            if (_ImportPackage.DSTXByte != null)
            {
                // Importing stock filters can report scripts they depend on; those are added to
                // the caller's list with ";" so they are imported with the script package.
                this.XQSymbolGroupUtil.ImportStrategyWithScript(_ImportPackage.DSTXPath, ref filterResult, ref exportScripts);
            }
            if (!string.IsNullOrEmpty(exportScripts))
            {
                if (!string.IsNullOrEmpty(sScripts))
                {
                    sScripts += ";";
                }
                sScripts += exportScripts;
            }
            if (_ImportPackage.XSBByte != null && !string.IsNullOrEmpty(sScripts))
            {
                var xsXQScriptEncrypt = new XQScriptEncryptSetting();
                xsXQScriptEncrypt.EncryptKey = sPassword;
                var importResult = this.XQScriptManager.ImportScript(_ImportPackage.XSBPath, xsXQScriptEncrypt, sScripts);

                // On a script import failure the method returns without calling DeletePackageTemp,
                // so the unpacked files stay available for a retry.
                if (importResult != 0)
                {
                    return false;
                }
            }
            if (_ImportPackage.XATByte != null)//如果导出文件里面有.xat文件
            {
                List<XSTradeStrategy> importStrategies;
                List<StrategyTreeItemSource> orderTreeViewList;
                global::JalriLia.ExportImport.ExportImportHelper.Import(out importStrategies, out orderTreeViewList,
                _ImportPackage.XATPath);
                //导入使用的股池
                foreach (var item in importStrategies)
                {
                    if (item.SymbolGroupType == SymbolGroupType.User)  //如果是自定义股池
                    {
                        this.XQSymbolGroupUtil.AddSymbolList(item.SymbolGroupID, item.SymbolName, item.Symbols);
                    }
                }
                if (importPresetStrategy)   //如果是预设策略
                {
                    string filePath = this.GetPresetFilePath();   //取得预设策略文件路径
                    if (string.IsNullOrEmpty(filePath))
                    {
                        return false;
                    }
                    // Presets get new IDs so they cannot collide with user strategies that have
                    // the same source ID; the mapping rewrites the tree items to match.
                    Dictionary<string, string> idMapping = new Dictionary<string, string>();
                    foreach (var item in importStrategies) //importStrategies是策略的列表
                    {
                        string newID = Guid.NewGuid().ToString();
                        idMapping.Add(item.ID, newID);   //把原来的id映射到新的id
                        item.ID = newID;
                        item.Type = StrategyType.System;
                        // Presets are always saved as simulated trades with no account, whatever
                        // the package held.
                        item.TradeParameter.Account.EnableRealDeal = false;
                        item.TradeParameter.Account.AccountID = string.Empty;
                        item.ScriptSetting.Script.GroupID = "system";
                    }
                    foreach (var item in orderTreeViewList)//遍历导入的树视图中的各个项目
                    {
                        item.SystemType = TreeViewSystemType.System;     //重新赋值
                        // Only direct children of the user root are moved under the system root;
                        // deeper items keep their imported parents, and those parents were already
                        // moved with the tree.
                        if (item.ParentItemId == "UserRoot")  //如果父节点是自定义根节点
                        {
                            item.ParentItemId = "SystemRoot";   
                        }
                        if (idMapping.ContainsKey(item.ItemId))  //如果原来的id映射
                        {
                            item.ItemId = idMapping[item.ItemId];
                        }
                    }
                    //策略的信息
                    ImportPreset(importStrategies, filePath);   //保存导入的预设策略
                    //策略的树视图
                    ClassifyTreeManager.TreeViewManager.ImportPreset(orderTreeViewList, filePath);
                    // The preset path also returns without DeletePackageTemp.
                    return true;
                }
                autoTradeResult = new XSImport(orderTreeViewList, importStrategies).Result;  //导入冲突的监测
                if (autoTradeResult == null)
                {
                    return false;
                }
                // Only strategies that XSImport reported and that are already in the live list get
                // a default Entry date.
                if (_strategyList.Count > 0 && autoTradeResult.Count > 0)
                {
                    var regexStratgeys = _strategyList.Where(s => autoTradeResult.Any(a => a.ID == s.ID)).ToList();
                    foreach (var strategy in regexStratgeys)
                    {
                        foreach (var position in strategy.TradeParameter.InitPosition)
                        {
                            if (string.IsNullOrEmpty(position.Entry))
                            {
                                // A strategy that has never run gets midnight today. Otherwise it
                                // gets midnight of its last run date; for example, a last run at
                                // 2:30 PM on one day gives that day at 00:00:00.000.
                                if (strategy.LastExecuteTime == DateTime.MinValue)
                                {
                                    position.Entry = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                                }
                                else
                                {
                                    // Formatting and then parsing with the invariant culture
                                    // removes the time of day.
                                    var effectDate = DateTime.ParseExact(strategy.LastExecuteTime.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture);
                                    position.Entry = effectDate.ToString("yyyy/MM/dd HH:mm:ss.fff");
                                }
                            }
                        }
                        foreach (var position in strategy.TradeParameter.InventoryTradePosition)
                        {
                            if (string.IsNullOrEmpty(position.Entry))
                            {
                                if (strategy.LastExecuteTime == DateTime.MinValue)
                                {
                                    position.Entry = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                                }
                                else
                                {
                                    var effectDate = DateTime.ParseExact(strategy.LastExecuteTime.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture);
                                    position.Entry = effectDate.ToString("yyyy/MM/dd HH:mm:ss.fff");
                                }
                            }
                        }
                    }
                    BatchUpload(regexStratgeys, true);
                    _persistStorage.SaveRange(XSTradeStrategyDTOConverter.Convert(regexStratgeys));
                }
                // ImportFinish is raised only when the package contained at least one strategy.
                if (importStrategies.Select(s => s.ID).Count() > 0)
                {
                    ImportFinish?.Invoke(this, new ImportFinishEventArgs()
                    {
                        AutoTradeList = autoTradeResult,
                        FilterStockList = filterResult, ImportScripts = sScripts
                    });//通知导入完成
                }
            }
            DeletePackageTemp();
            return true;
        }

        public List<ExecutionRecordItem> GetErrorRecordForATTest(string id)
        {
            return _executionRecordManager.GetErrorRecordForATTest(id);
        }

        public List<MatchOrderRecord> GetStrategyMatchOrderRecord(string strategyID)
        {
            List<MatchOrderRecord> records = new List<MatchOrderRecord>();
            XSTradeStrategy strategy = getStrategyRef(strategyID);
            // A negative LastInstanceID means the strategy has no instance, either because it
            // never ran or because it was reset in ModifyStrategy, so there are no orders to
            // query.
            if (strategy == null || strategy.LastInstanceID < 0)
            {
                return records;
            }
            records = XQTradeHelperWrapper.GetOrderRecords(strategy.TradeParameter.Account.AccountID, strategyID, strategy.LastInstanceID.ToString(), false);
            return records;
        }

        public List<MatchOrderRecord> GetStrategyUnCompletedMatchOrderRecord(string strategyID)
        {
            List<MatchOrderRecord> records = new List<MatchOrderRecord>();
            XSTradeStrategy strategy = getStrategyRef(strategyID);
            if (strategy == null || strategy.LastInstanceID < 0)
            {
                return records;
            }
            records = XQTradeHelperWrapper.GetOrderRecords(strategy.TradeParameter.Account.AccountID, strategyID, strategy.LastInstanceID.ToString(), true);
            return records;
        }

        public bool CancelTradeOrder(string strategyID, List<string> orderNo)
        {
            XSTradeStrategy strategy = getStrategyRef(strategyID);
            if (strategy == null)
            {
                return false;
            }
            // Unlike the queries above, this does not check LastInstanceID; -1 is passed through
            // as "-1".
            return XQTradeHelperWrapper.CancelOrder(strategy.TradeParameter.Account.AccountID, orderNo, strategy.LastInstanceID.ToString());
        }

        public void ExecuteFromTradeAccount(string AccountID, ExecuteBy act)
        {
            // The ID list is copied first so that Execute can change _strategyList while the loop
            // runs.
            foreach (var strategyID in _strategyList.Where(s => s.TradeParameter.Account.AccountID == AccountID).Select(s => s.ID).ToList())
                this.Execute(strategyID, act);
        }

        public void StopFromTradeAccount(string AccountID, StopBy act, bool deleteTrade)
        {
            foreach (var strategyID in _strategyList.Where(s => s.TradeParameter.Account.AccountID == AccountID).Select(s => s.ID).ToList())
                this.Stop(strategyID, act, deleteTrade);
        }

        public bool StartRegressionTest(string strategyID, IntPtr hwndParent)
        {
            // A clone is used so the script name set below does not change the live strategy.
            var strategy = this.GetClonedStrategy(strategyID);
            if (strategy == null)
            {
                return false;
            }
            var scriptName = XQScriptManager.GetScriptName(strategy.ScriptSetting.Script.GroupID, strategy.ScriptSetting.Script.ScriptID);
            strategy.ScriptSetting.Script.Name = scriptName;

            return XQAppWrapper.AutoTradeRegressionTesting(JObject.FromObject(strategy.JsonObj()).ToString(Formatting.None), hwndParent);
        }
    }
}
