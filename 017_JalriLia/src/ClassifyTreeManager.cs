/*
 * Keeps the strategy tree that the UI draws. One shared instance holds a flat list of root, folder
 * and strategy nodes that link to each other through parent ids. It also keeps separate lists of
 * running, favorite, push and schedule entries. Login rebuilds everything in a fixed order:
 * built-in roots, the preset file, the user data file, strategies with no node, and then the
 * derived lists, after which LayoutReload is raised. Public operations change the lists, save
 * through StrategyDataStorage, call XSCloudManager.XSColud.Backup after each successful save, and
 * raise events so the view stays in step. Strategy creation, deletion, renaming, favorites and
 * push go through JalriLia.Instance, and its change events come back into the handlers here, which
 * then update the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.ObjectModel;

using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Trade;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Common.Events;
using BrideMex.Utilities.Storage;
using BrideMex.Utilities.Logger;


namespace JalriLia
{
    /// <summary>
    /// 策略管理樹狀結構(根據真實清單系統)
    /// </summary>
    public class ClassifyTreeManager
    {
        /// <summary>
        /// The single shared instance, created on first use of the class. The constructor is
        /// private, so every caller works on the same lists. The constructor also subscribes to
        /// JalriLia.Instance and XSTradeScheduleManager.ScheduleManager, so both must be usable by
        /// the time this field is initialised.
        /// </summary>
        public static ClassifyTreeManager TreeViewManager = new ClassifyTreeManager();

        #region Private Member

        /// <summary>
        /// Flat list of every root, folder and strategy node. The hierarchy exists only as
        /// ParentItemId values that match another node's ItemId. Lookups by id, child searches and
        /// path building all search this list alone, never the derived lists.
        /// </summary>
        private List<StrategyTreeItemSource> _regularSource;
        /// <summary>
        /// Running entries are separate node objects parented to "RunningRoot". They are not in
        /// _regularSource, so id lookups and subtree walks never return them.
        /// </summary>
        private List<StrategyTreeItemSource> _runningSource;
        /// <summary>
        /// Favorite entries parented to "FavoriteRoot". Each one is a copy that shares its ItemId
        /// with the real strategy node in _regularSource.
        /// </summary>
        private List<StrategyTreeItemSource> _favoriteSource;
        /// <summary>
        /// Push entries parented to "PushRoot". Their SubType is derived from the strategy's push
        /// target when each entry is built.
        /// </summary>
        private List<StrategyTreeItemSource> _pushSource;
        private List<StrategyTreeItemSource> _pushMSNSource;
        /// <summary>
        /// Schedule entries parented to "ScheduleRoot". Each one carries the StartTime taken from
        /// the schedule settings.
        /// </summary>
        private List<StrategyTreeItemSource> _scheduleSource;

        /// <summary>
        /// Opened lazily by DBConnect and then reused. Logout sets it to null, so the next
        /// DBConnect reopens it from whatever UserDataPath is current at that time.
        /// </summary>
        private StrategyDataStorage<StrategyTreeItemSource> _persistStorage;

        #endregion

        #region Public Delegate and Event
        /// <summary>
        /// Every event starts with an empty handler, so raising one with no subscribers does
        /// nothing.
        /// </summary>
        public event AddTreeItemEventHandler AddTreeItem = delegate { };
        public event RemoveTreeItemEventHandler RemoveTreeItem = delegate { };
        public event RenameTreeItemEventHandler RenameTreeItem = delegate { };
        public event FavoriteStatusEventHandler FavoriteStatus = delegate { };
        public event ScheduleSettingChangeEventHandler ScheduleSettingChange = delegate { };
        public event MoveItemEventHandler MoveItem = delegate { };
        public event RunningStatusChangeEventHandler RunningStatusChange = delegate { };
        public event LayoutReloadEventHandler LayoutReload = delegate { };
        public event PushStatusEventHandler PushStatusChange = delegate { };
        public event LogoutEventHandler LogoutNotify = delegate { };

        #endregion

        #region Constructor & Init

        /// <summary>
        /// Only creates the lists and wires up the external events. The tree stays empty until
        /// Login calls ReloadSource.
        /// </summary>
        private ClassifyTreeManager()
        {
            //策略來源系統分類
            //1.Running (當前)
            //2.Schedule (排程)
            //3.User (使用者)
            //4.System (系統預設)
            //5.Favorite (常用)
            //6.Push (推播),
            _regularSource = new List<StrategyTreeItemSource>();
            _runningSource = new List<StrategyTreeItemSource>();
            _favoriteSource = new List<StrategyTreeItemSource>();
            _pushSource = new List<StrategyTreeItemSource>();
            _scheduleSource = new List<StrategyTreeItemSource>();

            // The subscriptions made here last across Login and Logout, because those only clear
            // the lists. Handlers that look up a node by id return early while the lists are still
            // empty.
            ReceiveXSTradeStrategyEvent();
            ReceiveXSTradeScheduleEvent();
        }
        /// <summary>
        /// Set to false at the start of ReloadSource and to true only after every loader has run.
        /// Logout does not change it.
        /// </summary>
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Login only rebuilds the tree. DBConnect reads JalriLia.Instance.UserConfig.UserDataPath
        /// on its first call, so the user configuration must already be set before this is called.
        /// </summary>
        public void Login()
        {
            ReloadSource();
        }
        /// <summary>
        /// Full rebuild, used by Login and by Instance_ImportFinish. The order matters. Roots come
        /// first so every later node has a parent id to point at. LostItemRollback must run after
        /// both the preset load and the database load, so that only strategies missing from both
        /// end up under UserRoot. The derived lists come last.
        /// </summary>
        private void ReloadSource()
        {
            this.IsInitialized = false;
            // Empties the lists in place instead of replacing them. Read-only wrappers handed out
            // earlier by GetExecutingMember and the similar getters therefore show the new
            // contents.
            ClearAll();

            DefaultItemLoad();
            PresetItemLoad();
            DatabaseItemLoad();
            // Creates nodes for strategy ids that the preset and database loads did not supply,
            // and saves those nodes.
            LostItemRollback();
            RunningLoad();
            FavoriteItemLoad();
            PushLoad();
            ScheduleLoad();

            this.IsInitialized = true;
            // Raised with null sender and null arguments. This is the signal for a full redraw, as
            // opposed to the per-item events.
            this.LayoutReload?.Invoke(null, null);
        }
        /// <summary>
        /// Leaves _persistStorage alone, so a reload reuses the storage object that is already
        /// open.
        /// </summary>
        private void ClearAll()
        {
            _regularSource?.Clear();
            _runningSource?.Clear();
            _favoriteSource?.Clear();
            _pushSource?.Clear();
            _scheduleSource?.Clear();
        }
        /// <summary>
        /// Dropping the cached storage makes the next Login open the data file of the user who logs
        /// in next, instead of reusing the previous one.
        /// </summary>
        public void Logout()
        {
            _regularSource.Clear();
            _runningSource.Clear();
            _favoriteSource.Clear();
            _pushSource.Clear();
            _scheduleSource?.Clear();
            _persistStorage = null;
            // Raised with a null sender after the lists are already empty.
            LogoutNotify?.Invoke(null, new EventArgs());
        }
        #endregion

        #region Public Method
        /// <summary>
        /// 取得完整 TreeView 資料結構
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<StrategyTreeItemSource> GetIntegralTree()
        {
            // Builds a new list on each call: regular nodes first, then favorite, push, schedule
            // and running entries. The same strategy id can appear more than once, in the regular
            // list and in each derived list. The result is a snapshot and does not change with
            // later edits.
            List<StrategyTreeItemSource> tree = _regularSource.Concat(_favoriteSource).Concat(_pushSource).Concat(_scheduleSource).Concat(_runningSource).ToList();
            return tree.AsReadOnly();
        }
        /// <summary>
        /// 透過列舉類別 TreeViewSystemType 尋找該子項的集合
        /// </summary>
        /// <param name="systemType">TreeView 項目系統型式</param>
        /// <returns></returns>
        public ReadOnlyCollection<StrategyTreeItemSource> GetTreeBySystemType(TreeViewSystemType systemType)
        {
            // Returns null, not an empty collection, when nothing has been loaded, so callers must
            // handle null.
            if (_regularSource == null || _regularSource.Count == 0) return null;
            // If no root of this type exists, root is null, FindTreeMember yields nothing, and an
            // empty collection is returned.
            StrategyTreeItemSource root = _regularSource.FindAll(w => w.SystemType == systemType && w.ItemType == TreeViewItemType.Root).FirstOrDefault();
            // The subtree comes back in post-order: every descendant comes before its parent, and
            // the root comes last.
            List<StrategyTreeItemSource> tree = FindTreeMember(root).ToList();
            return tree.AsReadOnly();
        }
        /// <summary>
        /// 取得正常的項目結構
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public IEnumerable<StrategyTreeItemSource> GetRealSource(IEnumerable<StrategyTreeItemSource> source)
        {
            // Maps each node to the node in _regularSource with the same id, for example turning a
            // favorite entry back into the real strategy node. Ids that are missing from the
            // regular list produce null elements, and the input order is kept.
            return source.Select(s => GetTreeItemSourceById(s.ItemId)).ToList();
        }
        /// <summary>
        /// 取得"執行中"子項目
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<StrategyTreeItemSource> GetExecutingMember()
        {
            // A live read-only wrapper over the list, so later additions and removals by the event
            // handlers show through it.
            return this._runningSource.AsReadOnly();
        }
        /// <summary>
        /// 取得"常用"子項目
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<StrategyTreeItemSource> GetFavoriteMember()
        {
            return this._favoriteSource.AsReadOnly();
        }
        /// <summary>
        /// 取得"排程"子項目
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<StrategyTreeItemSource> GetScheduleMember()
        {
            return this._scheduleSource.AsReadOnly();
        }
        /// <summary>
        /// 取得此項目的所有子項目
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public IEnumerable<StrategyTreeItemSource> GetMember(StrategyTreeItemSource parent)
        {
            // The result includes parent itself as the last element, after all of its descendants.
            return FindTreeMember(parent);
        }
        /// <summary>
        /// 遞迴找到所有子成員
        /// </summary>
        /// <param name="root">由哪一個項目出發</param>
        /// <returns></returns>
        private IEnumerable<StrategyTreeItemSource> FindTreeMember(StrategyTreeItemSource root)
        {
            // Lazy iterator, so _regularSource is searched only when the result is enumerated.
            // Recursion depth equals tree depth, and the walk relies on the parent links having no
            // cycle, which MoveTreeItem enforces.
            if (root == null) yield break;

            // Strategy nodes are treated as leaves; only roots and folders have their children
            // searched. Example: UserRoot holding folder A, which holds strategy S, yields S, then
            // A, then UserRoot.
            if (root.ItemType != TreeViewItemType.Item)
            {
                foreach (StrategyTreeItemSource node in _regularSource.Where(i => i.ParentItemId == root.ItemId))
                {
                    foreach (StrategyTreeItemSource child in FindTreeMember(node))
                        yield return child;
                }
            }
            // Yielding the root after its children gives the post-order that the callers above
            // depend on.
            yield return root;
        }
        /// <summary>
        /// 取得所有類型為真實策略的項目
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public IEnumerable<StrategyTreeItemSource> GetAllStrategy(IEnumerable<StrategyTreeItemSource> items)
        {
            // Returns null, not an empty sequence, when items is empty.
            if (!items.Any()) return null;
            // Expands each selected node to its subtree, flattens the result and keeps only
            // strategy nodes. Distinct drops a node reached twice, for example when a folder and a
            // strategy inside it are both selected.
            return items.Select(s => FindTreeMember(s))
                .SelectMany(list => list)
                .Where(w => w.ItemType == TreeViewItemType.Item).Distinct();
        }
        /// <summary>
        /// 依據 TreeViewSystemType 取得該System的根
        /// </summary>
        /// <param name="systemType">TreeViewSystemType 類型</param>
        /// <returns></returns>
        public StrategyTreeItemSource GetRootItemBySystemType(TreeViewSystemType systemType)
        {
            // Same lookup as GetTreeBySystemType. Returns null when no root of that type has been
            // loaded.
            return _regularSource.FindAll(w => w.SystemType == systemType && w.ItemType == TreeViewItemType.Root).FirstOrDefault();
        }
        /// <summary>
        /// 找尋項目
        /// </summary>
        /// <param name="id">項目的Id</param>
        /// <returns>若不存在則為Null</returns>
        public StrategyTreeItemSource GetTreeItemSourceById(string id)
        {
            // A null or empty id returns null without searching. Otherwise the first match in
            // _regularSource is returned; the derived lists are never searched.
            if (id == null || id == string.Empty) return null;
            return _regularSource.Find(w => w.ItemId == id);
        }
        /// <summary>
        /// 找尋項目集合
        /// </summary>
        /// <param name="ids">項目的Id集合</param>
        /// <returns></returns>
        public List<StrategyTreeItemSource> GetItemSourceById(List<string> ids)
        {
            // The result follows the order of _regularSource, not the order of ids. Ids with no
            // node are skipped.
            return _regularSource.FindAll(w => ids.Contains(w.ItemId));
        }
        /// <summary>
        /// 找到所有子項目
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private IEnumerable<StrategyTreeItemSource> FindChilds(StrategyTreeItemSource target)
        {
            // Direct children only, evaluated lazily. Each caller that enumerates it sees the list
            // as it is at that moment.
            return _regularSource.Where(w => w.ParentItemId == target.ItemId);
        }
        /// <summary>
        /// 找到該層路徑字串
        /// </summary>
        /// <param name="strategyId">策略Id</param>
        /// <returns></returns>
        public string GetTreeItemPath(string strategyId)
        {
            // Every failure case (empty id, unknown id, empty path) returns an empty string rather
            // than null.
            if (strategyId == null || strategyId == string.Empty) return string.Empty;

            StrategyTreeItemSource target = GetTreeItemSourceById(strategyId);
            if (target == null) return string.Empty;
            // The list starts at the item itself and ends at the root, so it has to be reversed
            // before joining.
            List<StrategyTreeItemSource> pathList = GetTreePathList(target);
            if (pathList == null || pathList.Count == 0) return string.Empty;

            StringBuilder sb = new StringBuilder();
            // Reversing puts the root first. Example: strategy S inside folder A under the user
            // root gives root name, then "A", then "S", joined as root\A\S.
            foreach (StrategyTreeItemSource item in pathList.AsEnumerable().Reverse())
            {
                sb.Append(item.ItemName);
                sb.Append("\\");
            }
            // Each name is followed by a backslash, so the final trailing one is trimmed off.
            return sb.ToString().TrimEnd('\\');
        }
        /// <summary>
        /// 找到該層路徑
        /// </summary>
        /// <param name="item">策略</param>
        /// <returns></returns>
        public List<StrategyTreeItemSource> GetTreePathList(StrategyTreeItemSource item)
        {
            // Convenience overload that starts the walk with an empty list.
            List<StrategyTreeItemSource> path = new List<StrategyTreeItemSource>();
            return GetTreePathList(item, path);
        }
        /// <summary>
        /// 找到該層路徑
        /// </summary>
        /// <param name="item">策略</param>
        /// <param name="result">結果集合傳入空集合即可</param>
        /// <returns></returns>
        public List<StrategyTreeItemSource> GetTreePathList(StrategyTreeItemSource item, List<StrategyTreeItemSource> result)
        {
            // The walk stops at a null node. If a parent id is not found, the path ends at the
            // last node found and has no root.
            if (item == null) return result;
            // A root node ends the recursion after adding itself; roots carry a null ParentItemId.
            if (item.IsRoot) result.Add(item);
            else if (!item.IsRoot)
            {
                result.Add(item);
                // Climbs one level through the parent id and appends into the same list, so the
                // item comes first and its ancestors follow in order.
                StrategyTreeItemSource parent = GetTreeItemSourceById(item.ParentItemId);
                GetTreePathList(parent, result);
            }
            return result;
        }
        /// <summary>
        /// 取得新資料夾的名稱
        /// </summary>
        /// <param name="parent">上層資料夾</param>
        /// <returns></returns>
        private string GetNewFolderName(StrategyTreeItemSource parent)
        {
            // Matches names that start with the new-folder prefix once or more and are followed
            // only by word characters.
            string codeRule = @"^(新資料夾)+[\w]*$";
            Regex regexCode = new Regex(codeRule);
            // Only folders directly under the same parent are considered, so folders in different
            // places may share a name.
            IEnumerable<string> exist = _regularSource.Where(w => w.ParentItemId == parent.ItemId && w.ItemType == TreeViewItemType.Folder && regexCode.IsMatch(w.ItemName)).Select(s => s.ItemName);
            // When there is no such folder, the bare prefix is used with no number.
            if (exist.Count() == 0) return "新資料夾";

            int existMax = 0;
            foreach (var item in exist)
            {
                // Removes every occurrence of the prefix and parses the rest. A bare prefix leaves
                // an empty string, which fails to parse and counts as 0. Non-numeric suffixes are
                // ignored the same way.
                string num = item.Replace("新資料夾", "");
                int index = 0;
                if (int.TryParse(num, out index))
                {
                    existMax = (index > existMax) ? index : existMax;
                }
            }
            // Example: with the bare prefix and the prefix plus 3 present, the maximum is 3 and
            // the new name is the prefix plus 4. With only the bare prefix present, the new name
            // is the prefix plus 1.
            return "新資料夾" + (existMax + 1).ToString();

        }
        /// <summary>
        /// 建立資料夾項目
        /// </summary>
        /// <param name="parent">欲插入的項目</param>
        /// <returns></returns>
        public StrategyTreeItemSource CreateFolderTreeItem(StrategyTreeItemSource parent)
        {
            // Returns null for a null parent.
            if (parent == null) return null;
            // The folder takes its parent's SystemType and gets a new GUID id, so it cannot
            // collide with the fixed root ids.
            StrategyTreeItemSource folderItem = new StrategyTreeItemSource()
            {
                IsRoot = false,
                SystemType = parent.SystemType,
                ItemType = TreeViewItemType.Folder,
                ItemId = Guid.NewGuid().ToString(),
                ParentItemId = parent.ItemId,
                ItemName = GetNewFolderName(parent),
                IsSystem = false,
            };
            // The node is added to the list before saving and stays there whatever DBSaveProcess
            // returns. No AddTreeItem event is raised; the caller receives the new node.
            _regularSource.Add(folderItem);
            DBSaveProcess(folderItem);
            return folderItem;
        }
        /// <summary>
        /// 建立策略
        /// </summary>
        /// <param name="parent">欲插入的項目</param>
        /// <param name="strategy">欲插入的策略</param>
        public void CreateStrategy(StrategyTreeItemSource parent, XSTradeStrategy strategy)
        {
            // The tree is not changed here. Nodes for new strategies are added in
            // OnStrategyListChange when an Add change arrives with the parent id.
            JalriLia.Instance.AddNewStrategy(parent.ItemId, strategy);
        }
        /// <summary>
        /// 移除項目
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public bool RemoveItem(List<string> items)
        {
            // A lazy query, evaluated separately by each ToList below against the list as it is at
            // that moment.
            IEnumerable<StrategyTreeItemSource> targets = _regularSource.Where(w => items.Contains(w.ItemId));

            // Strategies are deleted through JalriLia.Instance. Their nodes leave the tree through
            // OnStrategyListChange when a Remove change arrives.
            List<string> removeStrategy = targets.Where(w => w.ItemType == TreeViewItemType.Item).Select(s => s.ItemId).ToList();
            if (removeStrategy != null && removeStrategy.Count > 0) JalriLia.Instance.DeleteStrategy(removeStrategy);

            // Folders have no outside owner, so their ids go straight to RemoveProcess, which
            // deletes them from storage and then from the list.
            List<string> removeFolder = targets.Where(w => w.ItemType == TreeViewItemType.Folder).Select(s => s.ItemId).ToList();
            if (removeFolder != null && removeFolder.Count > 0) RemoveProcess(removeFolder);
            // Every path returns true.
            return true;
        }
        /// <summary>
        /// 重新命名項目
        /// </summary>
        /// <param name="itemId">項目Id</param>
        /// <param name="newName">新名稱</param>
        /// <returns></returns>
        public bool ReNameTreeItem(string itemId, string newName)
        {
            // Only regular nodes can be renamed; derived entries are never searched here.
            StrategyTreeItemSource target = _regularSource.Find(s => s.ItemId == itemId);
            if (target == null) return false;

            // Only the strategy is renamed here. The node's name is refreshed in the Name case of
            // OnStrategyPropertyChange.
            if (target.ItemType == TreeViewItemType.Item)
            {
                JalriLia.Instance.RenameStrategy(itemId, newName.Trim());
            }
            else if (target.ItemType == TreeViewItemType.Folder)
            {
                // The new name is set in memory before saving. If the save fails, the method
                // returns false and no event is raised, but the new name stays on the node.
                target.ItemName = newName.Trim();
                if(!DBSaveProcess(target)) return false;
                RenameTreeItem?.Invoke(target, new RenameTreeItemEventArgs() { Source = target });
            }
            // Root nodes are neither strategies nor folders, so for them nothing changes and the
            // result is still true.
            return true;
        }
        /// <summary>
        /// 移動項目
        /// </summary>
        /// <param name="targetId">目的地</param>
        /// <param name="moveItmes">移動項目集合</param>
        /// <returns></returns>
        public bool MoveTreeItem(string targetId, IEnumerable<string> moveItmes)
        {
            // A null collection is refused. An empty one goes on to save an empty batch.
            if (moveItmes == null) return false;
            StrategyTreeItemSource target = _regularSource.Find(s => s.ItemId == targetId);
            // Only the user root or folders inside the user tree can receive items. Strategies and
            // the other systems' roots are refused.
            if (target.SystemType != TreeViewSystemType.User || target.ItemType == TreeViewItemType.Item) return false;

            // The path from the target up to its root. If any moved id is on it, the move would
            // place a node under itself or under one of its own descendants, making a cycle in the
            // parent links. Example: dragging folder A onto its child folder B finds A on B's path
            // and refuses.
            List<string> path = GetTreePathList(target).Select(s => s.ItemId).ToList();
            int intersect = path.Intersect(moveItmes).Count();
            if (intersect != 0)
            {
                Logger.LogUI.Info("TreeView 上層內容不得拖曳至下層項目");
                return false;
            }

            List<StrategyTreeItemSource> moveItemSource = new List<StrategyTreeItemSource>();
            // Unknown ids are skipped. ParentItemId is rewritten in memory before anything is
            // saved.
            foreach (var item in moveItmes)
            {
                StrategyTreeItemSource move = _regularSource.Find(s => s.ItemId == item);
                if (move != null)
                {
                    move.ParentItemId = targetId;
                    moveItemSource.Add(move);
                }
            }

            // If the batch save fails, the method returns false with no event, and the parent ids
            // already changed in memory stay changed.
            if (!DBSaveProcess(moveItemSource)) return false;
            // The sender is the target id string. MoveList holds only the ids that were found.
            // Names are not checked here; MoveItemVerification and DragNameVerification do that.
            MoveItem?.Invoke(targetId, new MoveItemEventArgs() { MoveList = moveItemSource.Select(s => s.ItemId).ToList() });
            return true;
        }
        /// <summary>
        /// 複製項目(策略)
        /// </summary>
        /// <param name="parent">欲存放項目的目錄</param>
        /// <param name="newName">名稱</param>
        /// <param name="orgStrategy">原始項目Id</param>
        /// <param name="isCopyPositionInfo">是否複製現有部位</param>
        /// <returns></returns>
        public bool CopyProcess(string parent, string newName, string orgStrategy, bool isCopyPositionInfo)
        {
            // Works on a clone, so the source strategy is left untouched. The copy gets a new GUID
            // id and is forced to be a stopped, non-favorite user strategy.
            XSTradeStrategy cloneStrategy = JalriLia.Instance.GetClonedStrategy(orgStrategy);
            cloneStrategy.ID = Guid.NewGuid().ToString();
            cloneStrategy.Name = newName;
            cloneStrategy.Type = StrategyType.User;
            cloneStrategy.State = StrategyState.Stopped;
            cloneStrategy.IsFavorite = false;
            // When positions are not copied, each initial position keeps its record, but its Entry
            // is reset to today's date with a time of 00:00:00.000.
            if (!isCopyPositionInfo)
            {
                foreach (TradePosition position in cloneStrategy.TradeParameter.InitPosition)
                {
                    position.Entry = DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff");
                }
            }
            // The copy is registered under the parent id. Its tree node arrives later through the
            // list-change Add event.
            JalriLia.Instance.AddNewStrategy(parent, cloneStrategy);
            return true;
        }
        /// <summary>
        /// 收藏/取消收藏策略
        /// </summary>
        /// <param name="strategys">策略Id集合</param>
        /// <param name="isFavorite">是否收藏</param>
        /// <returns></returns>
        public bool FavoriteProcess(IEnumerable<string> strategys, bool isFavorite)
        {
            // Each id is forwarded on its own. The favorite list is updated in the Favorite case
            // of OnStrategyPropertyChange.
            foreach (var id in strategys)
            {
                JalriLia.Instance.SetStrategyFavorite(id, isFavorite);
            }
            return true;
        }
        /// <summary>
        /// 推播/停止推播策略至手機
        /// </summary>
        /// <param name="strategys">策略Id集合</param>
        /// <param name="isPush">判斷是否開啟推播</param>
        /// <returns></returns>
        public bool PushToPhoneProcess(IEnumerable<string> strategys, bool isPush)
        {
            // Each id is forwarded on its own. The push list is rebuilt per strategy in the
            // Push1/Push2 case of OnStrategyPropertyChange.
            foreach (var id in strategys)
            {
                JalriLia.Instance.SetStrategyPushState(id, isPush);
            }
            return true;
        }
        /// <summary>
        /// 執行/停止執行策略
        /// </summary>
        /// <param name="id">策略Id</param>
        /// <returns></returns>
        public bool ExecuteStrategyProcess(string id)
        {
            // Sent as a manual execution. _runningSource changes only when
            // OnExecuteStrategyStateChange receives the new state.
            JalriLia.Instance.Execute(id, ExecuteBy.Manual);
            return true;
        }
        /// <summary>
        /// 執行/停止執行策略
        /// </summary>
        /// <param name="exectues">策略Id集合</param>
        /// <returns></returns>
        public bool ExecuteStrategyProcess(List<string> exectues)
        {
            // A null list returns false. An empty list does nothing and returns true.
            if (exectues == null) return false;
            foreach (var item in exectues)
            {
                JalriLia.Instance.Execute(item, ExecuteBy.Manual);
            }
            return true;
        }
        /// <summary>
        /// 透過ID找尋策略名稱
        /// </summary>
        /// <param name="id">策略Id</param>
        /// <returns></returns>
        public string FindNameById(string id)
        {
            // Only regular nodes are searched. An unknown id gives an empty string.
            StrategyTreeItemSource target = _regularSource.Find(w => w.ItemId == id);
            if (target == null) return string.Empty;

            // For strategies the name is read from JalriLia.Instance, so it is current even before
            // the node's stored name has been refreshed.
            if (target.ItemType == TreeViewItemType.Item)
            {
                return JalriLia.Instance.GetStrategyName(target.ItemId);
            }

            // Folders and roots return the name stored on the node.
            return target.ItemName;
        }
        /// <summary>
        /// 匯入預設策略
        /// </summary>
        /// <param name="items">策略集合</param>
        /// <param name="path">位置</param>
        public void ImportPreset(List<StrategyTreeItemSource> items, string path)
        {
            // Writes to the storage file at the given path, not to the user data file that
            // DBConnect uses.
            StrategyDataStorage<StrategyTreeItemSource> persistStorage = new StrategyDataStorage<StrategyTreeItemSource>(path);
            // Removes the user root from the caller's own list, so the built-in root is never
            // written to the preset storage.
            items.RemoveAll(x => x.ItemId == "UserRoot");
            persistStorage.SaveRange(items);
            
            // Entries with the imported ids are dropped first, then the preset file's items are
            // loaded again; ids already present are not added twice.
            _regularSource.RemoveAll(x => items.Any(i => i.ItemId == x.ItemId));
            PresetItemLoad();
            // A full redraw, because preset nodes may have been replaced anywhere in the tree.
            LayoutReload?.Invoke(null, null);
        }
        #endregion

        #region Persistence

        /// <summary>
        /// 資料庫連線
        /// </summary>
        /// <returns></returns>
        private StrategyDataStorage<StrategyTreeItemSource> DBConnect()
        {
            // Once storage has opened, the same object is returned until Logout clears it.
            if (_persistStorage != null) return _persistStorage;
            string path = JalriLia.Instance.UserConfig.UserDataPath;
            // When the user data file is missing, null is returned and nothing is cached, so later
            // calls check again. Save and delete then return false, and the database load is
            // skipped.
            if (!File.Exists(path)) return null;
            _persistStorage = new StrategyDataStorage<StrategyTreeItemSource>(path);
            return _persistStorage;
        }
        /// <summary>
        /// 存檔
        /// </summary>
        /// <param name="source">項目來源</param>
        /// <returns></returns>
        private bool DBSaveProcess(StrategyTreeItemSource source)
        {
            // Backup runs only after a successful save.
            StrategyDataStorage<StrategyTreeItemSource> dataStorage = DBConnect();
            if (dataStorage == null) return false;
            bool save = dataStorage.Save(source);
            if (save) XSCloudManager.XSColud.Backup();
            return save;
        }
        /// <summary>
        /// 存檔
        /// </summary>
        /// <param name="sourceList">項目來源集合</param>
        /// <returns></returns>
        private bool DBSaveProcess(IEnumerable<StrategyTreeItemSource> sourceList)
        {
            // Saves the whole batch in one call and runs Backup once for it.
            StrategyDataStorage<StrategyTreeItemSource> dataStorage = DBConnect();
            if (dataStorage == null) return false;
            bool save = dataStorage.SaveRange(sourceList);
            if (save) XSCloudManager.XSColud.Backup();
            return save;
        }
        /// <summary>
        /// 刪除
        /// </summary>
        /// <param name="sourceList">項目來源Id集合</param>
        /// <returns></returns>
        private bool DBDeleteProcess(IEnumerable<string> sourceList)
        {
            StrategyDataStorage<StrategyTreeItemSource> dataStorage = DBConnect();
            if (dataStorage == null) return false;
            // Removes the ids from storage. The caller updates the list only when this returns
            // true.
            return dataStorage.DeleteRange(sourceList);
        }

        #endregion

        #region Loader

        /// <summary>
        /// 預設項目
        /// </summary>
        private void DefaultItemLoad()
        {
            // Six built-in roots with fixed ids. Other code uses these exact ids as ParentItemId
            // values. The running, push, favorite and schedule roots live in this list while their
            // entries live in the derived lists, so a subtree walk from one of them returns only
            // the root.
            _regularSource.Add(new StrategyTreeItemSource() { IsRoot = true, SystemType = TreeViewSystemType.Running, ItemType = TreeViewItemType.Root, ItemId = "RunningRoot", ParentItemId = null, ItemName = "執行中", IsSystem = true });
            _regularSource.Add(new StrategyTreeItemSource() { IsRoot = true, SystemType = TreeViewSystemType.Push, ItemType = TreeViewItemType.Root, ItemId = "PushRoot", ParentItemId = null, ItemName = "推播", IsSystem = true });
            _regularSource.Add(new StrategyTreeItemSource() { IsRoot = true, SystemType = TreeViewSystemType.Favorite, ItemType = TreeViewItemType.Root, ItemId = "FavoriteRoot", ParentItemId = null, ItemName = "常用", IsSystem = true });
            _regularSource.Add(new StrategyTreeItemSource() { IsRoot = true, SystemType = TreeViewSystemType.Schedule, ItemType = TreeViewItemType.Root, ItemId = "ScheduleRoot", ParentItemId = null, ItemName = "排程", IsSystem = true });
            _regularSource.Add(new StrategyTreeItemSource() { IsRoot = true, SystemType = TreeViewSystemType.User, ItemType = TreeViewItemType.Root, ItemId = "UserRoot", ParentItemId = null, ItemName = "我的自動交易", IsSystem = true });
            _regularSource.Add(new StrategyTreeItemSource() { IsRoot = true, SystemType = TreeViewSystemType.System, ItemType = TreeViewItemType.Root, ItemId = "SystemRoot", ParentItemId = null, ItemName = "系統範例", IsSystem = true });
        }
        /// <summary>
        /// 執行中項目
        /// </summary>
        private void RunningLoad()
        {
            // Builds one running entry per executing id, named by JalriLia.Instance at load time.
            var runningList = JalriLia.Instance.GetExecutingList(false);
            foreach (var item in runningList)
            {
                string name = JalriLia.Instance.GetStrategyName(item);
                StrategyTreeItemSource strategyItem = new StrategyTreeItemSource
                {
                    IsRoot = false,
                    SystemType = TreeViewSystemType.Running,
                    ItemType = TreeViewItemType.Item,
                    ItemId = item,
                    ParentItemId = "RunningRoot",
                    ItemName = name,
                    IsSystem = false,
                };
                _runningSource.Add(strategyItem);
            }
        }
        /// <summary>
        /// 資料庫項目
        /// </summary>
        private void DatabaseItemLoad()
        {
            // When there is no user data file, only presets and roots stay in the tree, and
            // LostItemRollback then cannot save its nodes.
            var dataStorage = DBConnect();
            if (dataStorage == null) return;
            var itemList = dataStorage.Load();
            foreach (var item in itemList)
            {
                // Each stored strategy node gets the current name from JalriLia.Instance. A node
                // whose name lookup comes back null or empty is not added.
                if (item.ItemType == TreeViewItemType.Item)
                {
                    string name = JalriLia.Instance.GetStrategyName(item.ItemId);
                    if (!string.IsNullOrEmpty(name))
                    {
                        item.ItemName = name;
                        _regularSource.Add(item);
                    }
                }
                else
                {
                    // Folders and other non-strategy nodes are added exactly as stored.
                    _regularSource.Add(item);
                }
            }
        }
        /// <summary>
        /// 遺漏項目
        /// </summary>
        private void LostItemRollback()
        {
            // Any strategy id without a node in _regularSource gets a new strategy node under
            // UserRoot.
            var strategyIdList = JalriLia.Instance.GetStrategyIDList();

            // Lazy filter. Count and ToList each evaluate it, and both run before the new nodes
            // are added, so they see the same set.
            var lostList = strategyIdList.Where(s => !_regularSource.Any(r => r.ItemId == s));
            if (lostList.Count() > 0)
            {
                Logger.LogManager.Warn("Find missing folder item, add to UserRoot");
                var temporaryKeepList = lostList
                    .Select(s => new StrategyTreeItemSource
                    {
                        SystemType = TreeViewSystemType.User,
                        IsRoot = false,
                        IsSystem = false,
                        ItemName = JalriLia.Instance.GetStrategyName(s),
                        ItemId = s,
                        ItemType = TreeViewItemType.Item,
                        ParentItemId = "UserRoot"
                    }).ToList();
                //暫放到USER_ROOT
                temporaryKeepList.ForEach(f => _regularSource.Add(f));
                // Saving these nodes lets the next load find them in the data file. They stay in
                // memory whether or not the save succeeds.
                DBSaveProcess(temporaryKeepList);
            }
        }
        /// <summary>
        /// 預設項目
        /// </summary>
        private void PresetItemLoad()
        {
            // The preset file sits under the path given by the "System.SystemPath" setting. When
            // that setting or the file is missing, nothing is loaded.
            string systemPath = JalriLia.Instance.XQAppWrapper.GetSettingValue("System.SystemPath");
            if (string.IsNullOrEmpty(systemPath)) return;
            string presetFilePath = Path.Combine(systemPath, "AutoTrade", "AutoTradePreset.sqlite");
            if (!File.Exists(presetFilePath)) return;
            var data = new BrideMex.Utilities.Storage.StrategyDataStorage<StrategyTreeItemSource>(presetFilePath).Load();
            foreach (var item in data)
            {
                // A strategy node's stored name is replaced whenever the lookup returns anything
                // other than an empty string.
                if (item.ItemType == TreeViewItemType.Item)
                {
                    string name = JalriLia.Instance.GetStrategyName(item.ItemId);
                    if (name != string.Empty) item.ItemName = name;
                }
            }
            // Only ids not already in the list are added. ImportPreset depends on this after it
            // has removed the imported ids.
            this._regularSource.AddRange(data.Where(d => !_regularSource.Any(r => r.ItemId == d.ItemId)).ToList());
        }
        /// <summary>
        /// 常用項目
        /// </summary>
        private void FavoriteItemLoad()
        {
            // Builds one favorite entry per id, named at load time and parented to the fixed
            // favorite root.
            var favoriteList = JalriLia.Instance.GetFavoriteList();
            foreach (var item in favoriteList)
            {
                string name = JalriLia.Instance.GetStrategyName(item);
                StrategyTreeItemSource favoriteItem = new StrategyTreeItemSource
                {
                    IsRoot = false,
                    SystemType = TreeViewSystemType.Favorite,
                    ItemType = TreeViewItemType.Item,
                    ItemId = item,
                    ParentItemId = "FavoriteRoot",
                    ItemName = name,
                    IsSystem = false,
                };
                _favoriteSource.Add(favoriteItem);
            }
        }
        /// <summary>
        /// 推播項目
        /// </summary>
        private void PushLoad()
        {
            var pushList = JalriLia.Instance.GetPushList();
            foreach (var item in pushList)
            {
                var pushTarget = JalriLia.Instance.GetStrategyPushTarget(item);
                // MSN is the default. Both maps to MSNAndApp, M1 to MSN and M2 to OnlyApp; any
                // other target keeps MSN. The Push1/Push2 handler uses the same mapping.
                TreeViewItemSubType pushType = TreeViewItemSubType.MSN;
                if (pushTarget == PushTarget.Both)
                    pushType = TreeViewItemSubType.MSNAndApp;
                else if (pushTarget == PushTarget.M1)
                    pushType = TreeViewItemSubType.MSN;
                else if (pushTarget == PushTarget.M2)
                    pushType = TreeViewItemSubType.OnlyApp;

                string name = JalriLia.Instance.GetStrategyName(item);
                StrategyTreeItemSource pushItem = new StrategyTreeItemSource
                {
                    IsRoot = false,
                    SystemType = TreeViewSystemType.Push,
                    ItemType = TreeViewItemType.Item,
                    SubType = pushType,
                    ItemId = item,
                    ParentItemId = "PushRoot",
                    ItemName = name,
                    IsSystem = false,
                };
                _pushSource.Add(pushItem);
            }
        }
        /// <summary>
        /// 排程項目
        /// </summary>
        private void ScheduleLoad()
        {
            // Only enabled schedule settings become entries, each with its StartTime copied over.
            var scheduleList = XSTradeScheduleManager.ScheduleManager.GetEnableScheduleStrategySetting();
            foreach (var item in scheduleList)
            {
                string name = JalriLia.Instance.GetStrategyName(item.StrategyID);
                StrategyTreeItemSource scheduleItem = new StrategyTreeItemSource
                {
                    IsRoot = false,
                    SystemType = TreeViewSystemType.Schedule,
                    ItemType = TreeViewItemType.Item,
                    ItemId = item.StrategyID,
                    ParentItemId = "ScheduleRoot",
                    ItemName = name,
                    IsSystem = false,
                    StartTime = item.StartTime
                };
                _scheduleSource.Add(scheduleItem);
            }
        }
        #endregion

        #region Notify Event
        /// <summary>
        /// 策略相關事件掛鉤
        /// </summary>
        private void ReceiveXSTradeStrategyEvent()
        {
            // List, property and state changes each feed one handler below. A finished import
            // triggers a full rebuild.
            JalriLia.Instance.StrategyListChange += OnStrategyListChange;
            JalriLia.Instance.StrategyPropertyChange += OnStrategyPropertyChange;
            JalriLia.Instance.StrategyStateChange += OnExecuteStrategyStateChange;
            JalriLia.Instance.ImportFinish += Instance_ImportFinish;
        }
        /// <summary>
        /// 排程相關事件掛鉤
        /// </summary>
        private void ReceiveXSTradeScheduleEvent()
        {
            // Schedule enable and time changes arrive through OnScheduleSettingChange.
            XSTradeScheduleManager.ScheduleManager.ScheduleSettingChange += OnScheduleSettingChange;
        }
        /// <summary>
        /// 策略增加/減少
        /// </summary>
        /// <param name="idList"></param>
        /// <param name="e"></param>
        private void OnStrategyListChange(List<string> idList, StrategyListChangeEventArgs e)
        {
            switch (e.ChangeType)
            {
                case StrategyListChangeEnum.Add:
                    // New strategies always become user-tree nodes under e.ParentId. Each node is
                    // saved first, and it is added to the list and announced only if the save
                    // succeeds, so without a user data file no node appears.
                    foreach (string item in idList)
                    {
                        StrategyTreeItemSource newItem = new StrategyTreeItemSource
                        {
                            IsRoot = false,
                            SystemType = TreeViewSystemType.User,
                            ItemType = TreeViewItemType.Item,
                            ItemId = item,
                            ParentItemId = e.ParentId,
                            ItemName = JalriLia.Instance.GetStrategyName(item),
                            IsSystem = false,
                        };
                        if (DBSaveProcess(newItem))
                        {
                            _regularSource.Add(newItem);
                            AddTreeItem?.Invoke(null, new AddTreeItemEventArgs() { Source = newItem, ParentId = e.ParentId });
                        }
                    }
                    break;
                case StrategyListChangeEnum.Remove:
                    // Shares RemoveProcess with folder removal, so strategies and folders leave
                    // storage and the list the same way.
                    RemoveProcess(idList);
                    break;
            }
        }
        /// <summary>
        /// 移除項目
        /// </summary>
        /// <param name="idList"></param>
        private void RemoveProcess(List<string> idList)
        {
            // The list is changed and the event raised only when the storage delete succeeds. Only
            // _regularSource is touched.
            if (DBDeleteProcess(idList))
            {
                _regularSource.RemoveAll(w => idList.Contains(w.ItemId));
                RemoveTreeItem?.Invoke(null, new RemoveTreeItemEventArgs() { Source = idList });
            }
        }
        /// <summary>
        /// 策略屬性改變
        /// </summary>
        /// <param name="id"></param>
        /// <param name="e"></param>
        private void OnStrategyPropertyChange(string id, StrategyChangeEnum e)
        {
            JalriLia jalriLia = JalriLia.Instance;
            // Changes for ids not in the regular list are ignored.
            var baseStrategy = _regularSource.Find(s => s.ItemId == id);
            if (baseStrategy == null) return;

            switch (e)
            {
                case StrategyChangeEnum.Favorite: //加入常用與取消常用
                    {
                        // The favorite flag is read again from JalriLia.Instance instead of being
                        // taken from the event, so the list follows the current state.
                        bool isFavorite = jalriLia.GetStrategyFavorite(id);
                        StrategyTreeItemSource existFavorite = _favoriteSource.Find(s => s.ItemId == id);

                        Action doAdd = () =>
                        {
                            // An existing entry blocks a second one, so repeated notifications do
                            // not create duplicates.
                            if (existFavorite != null || baseStrategy == null) return;
                            existFavorite = new StrategyTreeItemSource()
                            {
                                IsRoot = false,
                                SystemType = TreeViewSystemType.Favorite,
                                ItemType = TreeViewItemType.Item,
                                ItemId = id,
                                ParentItemId = "FavoriteRoot",
                                ItemName = baseStrategy.ItemName,
                                IsSystem = false
                            };
                            _favoriteSource.Add(existFavorite);
                            FavoriteStatus?.Invoke(existFavorite, new FavoriteStatusEventArgs() { Source = existFavorite, Status = isFavorite });
                        };
                        Action doRemove = () =>
                        {
                            // Removing an id with no favorite entry does nothing and raises no
                            // event.
                            if (existFavorite == null) return;
                            _favoriteSource.Remove(existFavorite);
                            FavoriteStatus?.Invoke(existFavorite, new FavoriteStatusEventArgs() { Source = existFavorite, Status = isFavorite });
                        };

                        if (isFavorite == true)
                            doAdd();
                        else
                            doRemove();
                        break;
                    }
                case StrategyChangeEnum.Name: //改名
                    {
                        // The name is set in memory first. RenameTreeItem is raised only when the
                        // save succeeds.
                        baseStrategy.ItemName = JalriLia.Instance.GetStrategyName(id);
                        if(!DBSaveProcess(baseStrategy)) break;
                        RenameTreeItem?.Invoke(baseStrategy, new RenameTreeItemEventArgs() { Source = baseStrategy });
                        break;
                    }
                case StrategyChangeEnum.Push1: //推播至MSN
                case StrategyChangeEnum.Push2: //推播至Phone
                    {
                        // Both push kinds are handled the same way. The push flag comes from a
                        // fresh clone of the strategy and the subtype from its push target.
                        bool isPush = jalriLia.GetClonedStrategy(id).IsPush;
                        TreeViewItemSubType pushType = TreeViewItemSubType.MSN;
                        PushTarget pushTarget = JalriLia.Instance.GetStrategyPushTarget(id);
                        if (pushTarget == PushTarget.Both)
                            pushType = TreeViewItemSubType.MSNAndApp;
                        else if (pushTarget == PushTarget.M1)
                            pushType = TreeViewItemSubType.MSN;
                        else if (pushTarget == PushTarget.M2)
                            pushType = TreeViewItemSubType.OnlyApp;
                        if (isPush)
                        {
                            var pushItem = _pushSource.Find(w => w.ItemId == id);
                            if (pushItem == null)
                            {
                                pushItem = new StrategyTreeItemSource
                                {
                                    IsRoot = false,             // 是否為Root
                                    SystemType = TreeViewSystemType.Push,    // TreeViewItem 所屬類型
                                    ItemType = TreeViewItemType.Item,       // ParentTreeViewItem 類型
                                    SubType = pushType,          // ParentTreeViewItem 類型
                                    ItemId = id,                // 自己的Id
                                    ParentItemId = "PushRoot",      // 告知要隸屬的上層項目
                                    ItemName = baseStrategy.ItemName,      // 名稱
                                    IsSystem = false
                                };
                                _pushSource.Add(pushItem);
                                PushStatusChange?.Invoke(pushItem, new PushStatusEventArgs() { Source = pushItem, Status = isPush });
                            }
                            else
                            {
                                // An existing entry is dropped with a false event and replaced by
                                // a new one raised with true. The view removes the old entry and
                                // draws the new one with the updated SubType.
                                _pushSource.Remove(pushItem);
                                PushStatusChange?.Invoke(pushItem, new PushStatusEventArgs() { Source = pushItem, Status = false });
                                pushItem = new StrategyTreeItemSource
                                {
                                    IsRoot = false,             // 是否為Root
                                    SystemType = TreeViewSystemType.Push,    // TreeViewItem 所屬類型
                                    ItemType = TreeViewItemType.Item,       // ParentTreeViewItem 類型
                                    SubType = pushType,          // ParentTreeViewItem 類型
                                    ItemId = id,                // 自己的Id
                                    ParentItemId = "PushRoot",      // 告知要隸屬的上層項目
                                    ItemName = baseStrategy.ItemName,      // 名稱
                                    IsSystem = false
                                };
                                _pushSource.Add(pushItem);
                                PushStatusChange?.Invoke(pushItem, new PushStatusEventArgs() { Source = pushItem, Status = isPush });
                            }
                        }
                        else
                        {
                            // When pushing is off, the entry is removed if present. Otherwise
                            // nothing happens and no event is raised.
                            var removePushItem = _pushSource.Find(w => w.ItemId == id);
                            if (removePushItem != null)
                            {
                                _pushSource.Remove(removePushItem);
                                PushStatusChange?.Invoke(removePushItem, new PushStatusEventArgs() { Source = removePushItem, Status = isPush });
                            }
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// 排程設定變更
        /// </summary>
        /// <param name="args"></param>
        private void OnScheduleSettingChange(ScheduleChangeEventArgs args)
        {
            // The schedule entry and the real strategy node are both looked up. Adding requires
            // the strategy to exist in the tree.
            StrategyTreeItemSource target = _scheduleSource.Find(s => s.ItemId == args.ID);
            StrategyTreeItemSource regularTarger = _regularSource.Find(s => s.ItemId == args.ID);

            if (args.fieldChanged == ScheduleFieldChanged.Enable) //排成開關變更
            {
                if (args.Enable)
                {
                    // Skipped when the entry already exists or the strategy has no regular node.
                    if (target != null || regularTarger == null) return;
                    string name = JalriLia.Instance.GetStrategyName(args.ID);
                    target = new StrategyTreeItemSource
                    {
                        IsRoot = false,
                        SystemType = TreeViewSystemType.Schedule,
                        ItemType = TreeViewItemType.Item,
                        ItemId = args.ID,
                        ParentItemId = "ScheduleRoot",
                        ItemName = name,
                        IsSystem = false,
                        StartTime = args.StartTime
                    };
                    _scheduleSource.Add(target);
                }
                else
                {
                    if (target == null) return;
                    _scheduleSource.Remove(target);
                }
                // Raised for both adding and removing, with the affected entry as sender.
                ScheduleSettingChange?.Invoke(target, args);
            }
            else if (args.fieldChanged == ScheduleFieldChanged.Time) //排成時間變更
            {
                if (target == null) return;
                // A time change updates the existing entry in place. Strategies that are not
                // scheduled are ignored. Field changes other than Enable and Time are ignored too.
                target.StartTime = args.StartTime;
                ScheduleSettingChange?.Invoke(target, args);
            }
        }
        /// <summary>
        /// 策略執行狀態改變
        /// </summary>
        /// <param name="id"></param>
        /// <param name="state"></param>
        private void OnExecuteStrategyStateChange(string id, StrategyState state)
        {
            // A null or empty id is ignored.
            if (string.IsNullOrEmpty(id)) return;
            var target = _runningSource.Where(s => s.ItemId == id).FirstOrDefault();
            switch (state)
            {
                // Stopped and Error remove the running entry if there is one.
                case StrategyState.Stopped:
                case StrategyState.Error:
                    if (target == null) break;
                    _runningSource.Remove(target);
                    RunningStatusChange?.Invoke(target, new RunningStatusChangeEventArgs() { Source = target, Status = state });
                    break;
                case StrategyState.None:
                // None, Running and Unknown add an entry if none exists and the strategy has a
                // regular node to take its name from. Any other state changes nothing.
                case StrategyState.Running:
                case StrategyState.Unknown:
                    if (target != null) break;
                    StrategyTreeItemSource baseItem = _regularSource.Where(s => s.ItemId == id).FirstOrDefault();
                    if (baseItem == null) break;
                    target = new StrategyTreeItemSource()
                    {
                        IsRoot = false,
                        SystemType = TreeViewSystemType.Running,
                        ItemType = TreeViewItemType.Item,
                        ItemId = id,
                        ParentItemId = "RunningRoot",
                        ItemName = baseItem.ItemName,
                        IsSystem = false
                    };
                    _runningSource.Add(target);
                    RunningStatusChange?.Invoke(target, new RunningStatusChangeEventArgs() { Source = target, Status = state });
                    break;
            }
        }
        //匯入方式為 Reload
        private void Instance_ImportFinish(object sender, ImportFinishEventArgs e)
        {
            // Imports are applied by rebuilding the whole tree, followed by a backup.
            ReloadSource();
            XSCloudManager.XSColud.Backup();
        }

        #endregion

        #region Verification

        /// <summary>
        /// 移除時檢查各項策略是否正在execute內
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public bool CanRemove(List<string> ids)
        {
            // Returns true when either list is null. Otherwise it returns false if any id is
            // executing. Example: executing {a, b} and ids {b, c} share b, so the result is false.
            List<string> executeIds = JalriLia.Instance.GetExecutingList(false);
            if (executeIds == null || ids == null) return true;
            return executeIds.Intersect(ids).Count() <= 0;
        }
        /// <summary>
        /// 檢查新創項目是否可使用名稱
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public VerificationMessage CreateNameVerification(string parentId, string newName)
        {
            // A missing parent and an empty name both give the same empty-name message.
            var item = GetTreeItemSourceById(parentId);
            if (item == null || newName == string.Empty) return new VerificationMessage() { IsPass = false, Message = "策略名稱不得為空白" };
            // Only strategy siblings are compared, so a folder with the same name does not block a
            // new strategy.
            return TreeItemNameVerification(FindChilds(item), newName, TreeViewItemType.Item);
        }
        /// <summary>
        /// 重新命名時檢查項目是否可使用名稱
        /// </summary>
        /// <param name="target"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public VerificationMessage ReNameVerification(StrategyTreeItemSource target, string newName)
        {
            // Returns a failure when the target's parent id is not a regular node.
            var parent = GetTreeItemSourceById(target.ParentItemId);
            if (parent == null) return new VerificationMessage() { IsPass = false, Message = "上層內容錯誤" };
            // The target is excluded, so keeping its current name passes.
            var childs = FindChilds(parent).Where(w => w.ItemId != target.ItemId);
            return TreeItemNameVerification(childs, newName, target.ItemType);
        }
        /// <summary>
        /// 重新命名時檢查項目是否可使用名稱
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public VerificationMessage ReNameVerification(string targetId, string newName)
        {
            // A null targetId passes this check, and the lookup below then returns the not-found
            // message.
            if (targetId == string.Empty) return new VerificationMessage() { IsPass = false, Message = "尚未選取任何項目" };
            if (newName == string.Empty) return new VerificationMessage() { IsPass = false, Message = "名稱不得為空白" };
            var target = GetTreeItemSourceById(targetId);
            if (target == null) return new VerificationMessage() { IsPass = false, Message = "該項目不存在" };
            return ReNameVerification(target, newName);
        }
        /// <summary>
        /// 移動項目時，項目是否重複
        /// </summary>
        /// <param name="newParentId"></param>
        /// <param name="moveItems"></param>
        /// <returns></returns>
        public VerificationMessage MoveItemVerification(string newParentId, IEnumerable<StrategyTreeItemSource> moveItems)
        {
            // Checks each item against the new parent's current children and returns the first
            // failure found.
            var newParent = GetTreeItemSourceById(newParentId);
            if (newParent == null) return new VerificationMessage() { IsPass = false, Message = "找不到移動目標" };
            foreach (var item in moveItems)
            {
                var target = GetTreeItemSourceById(item.ItemId);
                if (newParent == null || target == null) return new VerificationMessage() { IsPass = false, Message = "移動項目錯誤" };
                var inside = MoveItemVerification(newParent, target);
                if (!inside.IsPass) return inside;
            }
            return new VerificationMessage() { IsPass = true, Message = "Success" };
        }
        /// <summary>
        /// 移動項目時，項目是否重複
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="moveItem"></param>
        /// <returns></returns>
        public VerificationMessage MoveItemVerification(StrategyTreeItemSource parent, StrategyTreeItemSource moveItem)
        {
            // Uses the moved item's stored name and type against the parent's direct children.
            return TreeItemNameVerification(FindChilds(parent), moveItem.ItemName, moveItem.ItemType);
        }
        /// <summary>
        /// 檢查項目是否可使用名稱
        /// </summary>
        /// <param name="childs">項目所隸屬的所有目錄清單</param>
        /// <param name="newName">要檢查的名稱</param>
        /// <returns></returns>
        private VerificationMessage TreeItemNameVerification(IEnumerable<StrategyTreeItemSource> childs, string newName, TreeViewItemType type)
        {
            // Trims the name before checking. The 64 limit counts UTF-16 characters of the trimmed
            // name.
            string confirm = newName.Trim();
            if (string.IsNullOrEmpty(confirm)) return new VerificationMessage() { IsPass = false, Message = "策略名稱不得為空白" };
            if (confirm.Length > 64) return new VerificationMessage() { IsPass = false, Message = "策略名稱過長(最多64個字元)" };
            // Exact, case-sensitive comparison with siblings of the same type. Example: "  Alpha "
            // becomes "Alpha" and fails only if a sibling of that type is named exactly "Alpha".
            if (childs.Where(w => w.ItemType == type).Select(s => s.ItemName).Contains(confirm))
            {
                // A duplicate of a type that is neither folder nor strategy falls through and
                // passes.
                if (type == TreeViewItemType.Folder)
                    return new VerificationMessage() { IsPass = false, Message = "資料夾名稱重複" };
                else if (type == TreeViewItemType.Item)
                    return new VerificationMessage() { IsPass = false, Message = "策略名稱重複" };
            }
            return new VerificationMessage() { IsPass = true, Message = "Success" };
        }
        /// <summary>
        /// 拖曳項目時，各項目是否可使用名稱
        /// </summary>
        /// <param name="parent">上層目錄</param>
        /// <param name="childs">子項目集合</param>
        /// <returns></returns>
        public bool DragNameVerification(StrategyTreeItemSource parent, List<StrategyTreeItemSource> childs)
        {
            // Unlike MoveItemVerification, an empty child list is refused here. The loop stops at
            // the first name clash.
            if (parent == null || childs == null || childs.Count == 0) return false;
            foreach (var move in childs)
            {
                var item = MoveItemVerification(parent, move);
                if (!item.IsPass) return false;
            }
            return true;
        }

        #endregion
    }
}
