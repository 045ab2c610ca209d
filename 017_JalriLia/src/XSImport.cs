/*
 * Merges an imported strategy tree into the tree already stored in the user's data file. The
 * imported tree holds folders and strategies as StrategyTreeItemSource rows, and strategies also
 * carry XSTradeStrategy payloads. The constructor loads the stored rows, then walks the imported
 * tree depth first from its strategy root. Each imported node is matched against stored rows by
 * ID, and by name, parent and type. Depending on the match, a node is saved as new, prefixed with
 * "(New) ", given a fresh GUID, merged into a stored folder, or used to update or move a stored
 * row. Strategy payloads go to JalriLia.Instance as they are handled, and the accepted tree rows
 * are written in one SaveRange call at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex.Common;
using BrideMex.Common.ExportImport;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Utilities;
using BrideMex.Utilities.Storage;

namespace JalriLia
{
    /// <summary>
    /// All work runs inside the constructor, so callers only read Result after constructing it.
    /// </summary>
    public class XSImport
    {
        /// <summary>
        /// Cached by DBConnect, so loading and the final SaveRange share one storage object.
        /// </summary>
        StrategyDataStorage<StrategyTreeItemSource> _persistStorage;
        /// <summary>
        /// Stored rows loaded at construction; matching reads this list, and the move case changes
        /// ParentItemId on its entries.
        /// </summary>
        List<StrategyTreeItemSource> _currentItems;
        /// <summary>
        /// The caller's list itself: the walk rewrites ItemId, ItemName and ParentItemId on these
        /// rows in place.
        /// </summary>
        List<StrategyTreeItemSource> _impItems;
        List<XSTradeStrategy> _xsTrades;
        /// <summary>
        /// Rows accepted by Save or Update, kept in walk order until SaveRange writes them
        /// together.
        /// </summary>
        List<StrategyTreeItemSource> _saveXSTradeTemp;

        /// <summary>
        /// One entry per strategy that was imported or updated; stays null when the constructor
        /// returns early.
        /// </summary>
        List<AutoTradeImportResult> _result;

        /// <summary>
        /// 匯入結果
        /// </summary>
        public List<AutoTradeImportResult> Result => _result;

        public XSImport(List<StrategyTreeItemSource> impItems, List<XSTradeStrategy> xsTrades)
        {
            // With either list null, nothing is loaded and Result stays null.
            if (impItems == null || xsTrades == null)
            {
                return;
            }

            _impItems = impItems;
            _xsTrades = xsTrades;
            _currentItems = LoadSqlTrade();

            // Null here means the data file does not exist (see DBConnect), so no import happens.
            if (_currentItems == null)
            {
                return;
            }

            _result = new List<AutoTradeImportResult>();
            _saveXSTradeTemp = new List<StrategyTreeItemSource>();

            Import();
        }
        /// <summary>
        /// 讀取資料庫配對
        /// </summary>
        /// <returns></returns>
        private List<StrategyTreeItemSource> LoadSqlTrade()
        {
            // Returns null when the user data file is missing, which makes the constructor stop.
            var DBOject = DBConnect();
            if (DBOject == null)
            {
                return null;
            }

            var strategies = DBOject.Load();

            var tempList = new List<StrategyTreeItemSource>();
            foreach (var stg in strategies)
            {
                // A stored strategy whose name the running instance does not return is dropped, so
                // it cannot be matched and an imported copy is treated as new; kept strategies
                // take the live name, so name comparisons use current names.
                if (stg.ItemType == TreeViewItemType.Strategy)
                {
                    var name = JalriLia.Instance.GetStrategyName(stg.ItemId);
                    if (!string.IsNullOrEmpty(name))
                    {
                        stg.ItemName = name;
                        tempList.Add(stg);
                    }
                }
                else
                {
                    tempList.Add(stg);
                }
            }

            return tempList;
        }

        /// <summary>
        /// 匯入
        /// </summary>
        private void Import()
        {
            // Only descendants of the imported root whose SystemType is Strategy are considered;
            // without such a root nothing is saved and Result stays empty.
            var parent = _impItems.Find(w => w.IsRoot && w.SystemType == TreeViewSystemType.Strategy);
            if (parent != null)
            {
                Import(parent);
            }

            if (_saveXSTradeTemp.Any())
            {
                SaveRange(_saveXSTradeTemp);
            }
        }

        /// <summary>
        /// 匯入
        /// </summary>
        /// <param name="parent"></param>
        private void Import(StrategyTreeItemSource parent)
        {
            // The query is lazy, so each step re-reads ParentItemId while earlier nodes are being
            // rewritten.
            var items = _impItems.Where(w => w.ParentItemId == parent.ItemId);
            foreach (var imp_target in items)
            {
                var FindById = _currentItems.Where(w => w.ItemId == imp_target.ItemId)
                                .FirstOrDefault();

                // The parent ID compared here may already point at a stored folder, because a
                // merged parent folder repoints its children first.
                var FindByNameAndSameNode = _currentItems.Find(w => w.ItemName == imp_target.ItemName && w.ParentItemId == imp_target.ParentItemId && w.ItemType == imp_target.ItemType);

                if (FindById == null)
                {
                    if (FindByNameAndSameNode == null)
                    {
                        //都沒有一樣的 新增含子項目
                        var xsTrade = _xsTrades.Find(f => f.ID == imp_target.ItemId);
                        Save(imp_target, xsTrade);
                    }
                    else
                    {
                        // A same-named folder under the same parent is merged: the imported folder
                        // takes over the stored folder's ID and is not written itself.
                        if (imp_target.ItemType == TreeViewItemType.Folder)
                        {
                            //修改群組ID
                            foreach (var item in _impItems.Where(w => w.ParentItemId == imp_target.ItemId))
                            {
                                // Children are repointed before the folder's ID changes, so the
                                // recursive walk at the end, which looks children up by the new
                                // ID, still finds them.
                                item.ParentItemId = FindByNameAndSameNode.ItemId;
                            }
                            imp_target.ItemId = FindByNameAndSameNode.ItemId;
                        }
                        else if (imp_target.ItemType == TreeViewItemType.Strategy)
                        {
                            var xsTrade = _xsTrades.Find(f => f.ID == imp_target.ItemId);
                            // Example: an imported "MA Cross" beside a stored "MA Cross" with
                            // another ID becomes "(New) MA Cross" and keeps its own ID, since no
                            // stored row has that ID.
                            imp_target.ItemName = "(New) " + imp_target.ItemName;
                            if (xsTrade != null)
                            {
                                xsTrade.Name = imp_target.ItemName;
                            }
                            Save(imp_target, xsTrade);
                        }
                    }
                }
                else
                {
                    var isSameName = FindById.ItemName == imp_target.ItemName;
                    var isSameParentID = FindById.ParentItemId == imp_target.ParentItemId;

                    // When both name and parent differ, none of the branches below runs; the node
                    // is not saved, though a folder's children are still walked.
                    if (isSameName && isSameParentID)
                    {
                        //存一樣，更新
                        if (imp_target.ItemType == TreeViewItemType.Strategy)
                        {
                            var sourceXSTrade = _xsTrades.Find(f => f.ID == imp_target.ItemId);
                            var xsTrade = _xsTrades.Find(f => f.ID == imp_target.ItemId);
                            Update(imp_target, xsTrade);
                        }
                    }
                    else if (!isSameName && isSameParentID)
                    {
                        // Renamed under the same parent with no name clash: the node is imported
                        // as a separate copy under a fresh GUID, so the stored row keeps its ID
                        // and name.
                        if (FindByNameAndSameNode == null)
                        {
                            if (imp_target.ItemType == TreeViewItemType.Folder)
                            {
                                //修改並存
                                var newId = Guid.NewGuid().ToString();
                                //修改群組ID
                                foreach (var item in _impItems.Where(w => w.ParentItemId == imp_target.ItemId))
                                {
                                    item.ParentItemId = newId;
                                }
                                imp_target.ItemId = newId;
                                Save(imp_target, null);
                            }
                            else if (imp_target.ItemType == TreeViewItemType.Strategy)
                            {
                                //修改並存
                                var xsTrade = _xsTrades.Find(f => f.ID == imp_target.ItemId);
                                imp_target.ItemId = Guid.NewGuid().ToString();
                                if (xsTrade != null)
                                {
                                    // The payload takes the same new ID so the tree row and the
                                    // strategy stay linked.
                                    xsTrade.ID = imp_target.ItemId;
                                }
                                Save(imp_target, xsTrade);
                            }
                        }
                        else
                        {
                            if (imp_target.ItemType == TreeViewItemType.Folder)
                            {
                                //修改群組ID
                                foreach (var item in _impItems.Where(w => w.ParentItemId == imp_target.ItemId))
                                {
                                    item.ParentItemId = FindByNameAndSameNode.ItemId;
                                }
                                imp_target.ItemId = FindByNameAndSameNode.ItemId;
                            }
                            else if (imp_target.ItemType == TreeViewItemType.Strategy)
                            {
                                var xsTrade = _xsTrades.Find(f => f.ID == imp_target.ItemId);
                                if (xsTrade != null)
                                {
                                    // The payload is retargeted to the stored row with the
                                    // imported name, and that stored row, not the imported one, is
                                    // updated, so its ID and name are kept.
                                    xsTrade.ID = FindByNameAndSameNode.ItemId;
                                }
                                Update(FindByNameAndSameNode, xsTrade);
                            }
                        }

                    }
                    else if (isSameName && !isSameParentID)
                    {
                        // Same name, moved to another folder, and no same-named node there: the
                        // stored row itself is moved by taking the imported parent.
                        if (FindByNameAndSameNode == null)
                        {
                            if (imp_target.ItemType == TreeViewItemType.Folder)
                            {
                                //在其他群組底下
                                FindById.ParentItemId = imp_target.ParentItemId;
                                Update(FindById, null);
                            }
                            else if (imp_target.ItemType == TreeViewItemType.Strategy)
                            {
                                var xsTrade = _xsTrades.Find(f => f.ID == imp_target.ItemId);
                                FindById.ParentItemId = imp_target.ParentItemId;
                                Update(FindById, xsTrade);
                            }
                        }
                        else
                        {
                            if (imp_target.ItemType == TreeViewItemType.Folder)
                            {
                                //修改群組ID
                                foreach (var item in _impItems.Where(w => w.ParentItemId == imp_target.ItemId))
                                {
                                    item.ParentItemId = FindByNameAndSameNode.ItemId;
                                }
                                imp_target.ItemId = FindByNameAndSameNode.ItemId;
                            }
                            else if (imp_target.ItemType == TreeViewItemType.Strategy)
                            {
                                var xsTrade = _xsTrades.Find(f => f.ID == imp_target.ItemId);
                                // Example: "A" moved into a folder that already has an "A" is
                                // saved as a new "(New) A" with a fresh GUID and leaves both
                                // stored rows untouched.
                                imp_target.ItemId = Guid.NewGuid().ToString();
                                imp_target.ItemName = "(New) " + imp_target.ItemName;
                                if (xsTrade != null)
                                {
                                    xsTrade.ID = imp_target.ItemId;
                                    xsTrade.Name = imp_target.ItemName;
                                }
                                Save(imp_target, xsTrade);
                            }
                        }
                    }
                }

                // Recursion runs after the node's ID may have been replaced, so it follows folders
                // into merged or renamed IDs; strategies and None rows are leaves.
                if (imp_target.ItemType != TreeViewItemType.Strategy && imp_target.ItemType != TreeViewItemType.None)
                {
                    Import(imp_target);
                }
            }

        }

        /// <summary>
        /// 存檔
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private bool Save(StrategyTreeItemSource target, XSTradeStrategy strategy)
        {
            if (target.ItemType == TreeViewItemType.Strategy)
            {
                // A strategy with no matching payload is skipped entirely: nothing is imported,
                // reported or buffered.
                if (strategy == null)
                {
                    return false;
                }

                var msg = "匯入成功";
                // The result entry uses the tree row's ID and name, which at this point include
                // any new GUID or "(New) " prefix.
                JalriLia.Instance.ImportStrategy(strategy);
                _result.Add(new AutoTradeImportResult()
                {
                    ID = target.ItemId,
                    Name = target.ItemName,
                    Result = msg,
                });
            }
            // Folders reach here with a null payload and are only buffered for SaveRange.
            _saveXSTradeTemp.Add(target);
            return true;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="target"></param>
        /// <param name="strategy"></param>
        /// <returns></returns>
        private bool Update(StrategyTreeItemSource target, XSTradeStrategy strategy)
        {
            if (target.ItemType == TreeViewItemType.Strategy)
            {
                if (strategy == null)
                {
                    return false;
                }

                var msg = "更新成功";
                // Same flow as Save, but the payload replaces an existing strategy and the result
                // is reported as an update.
                JalriLia.Instance.ModifyStrategy(strategy, false);
                _result.Add(new AutoTradeImportResult()
                {
                    ID = target.ItemId,
                    Name = target.ItemName,
                    Result = msg,
                });
            }

            // In the move case this is the stored row with its new parent, so the stored tree
            // records the move.
            _saveXSTradeTemp.Add(target);
            return true;
        }

        /// <summary>
        /// 存進資料庫
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private bool SaveToSQL(StrategyTreeItemSource source)
        {
            // Writes one row straight away, through the same cached storage that SaveRange uses.
            var DBOject = DBConnect();
            if (DBOject == null)
            {
                return false;
            }

            return DBOject.Save(source);
        }

        private bool SaveRange(List<StrategyTreeItemSource> source)
        {
            var DBOject = DBConnect();
            if (DBOject == null)
            {
                return false;
            }

            // Returns whatever the storage returns, or false when the data file is missing.
            return DBOject.SaveRange(source);
        }

        /// <summary>
        /// 資料庫連線
        /// </summary>
        /// <returns></returns>
        private StrategyDataStorage<StrategyTreeItemSource> DBConnect()
        {
            // Later calls reuse the first storage object instead of reopening the file.
            if (_persistStorage != null)
            {
                return _persistStorage;
            }

            var dbPath = JalriLia.Instance.UserConfig.UserDataPath;

            // A missing file is not cached, so every later call checks for it again.
            if (!System.IO.File.Exists(dbPath))
            {
                return null;
            }

            _persistStorage = new StrategyDataStorage<StrategyTreeItemSource>(dbPath);
            return _persistStorage;
        }
    }
}
