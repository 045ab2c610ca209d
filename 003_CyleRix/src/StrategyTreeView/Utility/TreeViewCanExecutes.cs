/*
 * Works out whether each tree-view command is enabled for the current selection. Refresh caches
 * the selected items and their source objects, and every selection-based Can method reads that
 * cache, so Refresh must run before the checks. The checks compare the selection against the
 * executing, favorite and push id lists from the JalriLia singleton, and against lookups on
 * ClassifyTreeManager.TreeViewManager. A null or empty selection makes every selection-based check
 * return false. CanOpen, CanBackTest, CanSchedule, CanAddOrRemoveStar and CanFontSizeChange return
 * true unconditionally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalriLia;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Utilities.Logger;
using System.Collections.ObjectModel;
using BrideMex.Common;
using CyleRix.StrategyTreeView.Components;

namespace CyleRix.StrategyTreeView.Utility
{
    public class TreeViewCanExecutes
    {
        /// <summary>
        /// 选中项
        /// </summary>
        private IList<StrategyTreeViewItem> _selectedItems;

        /// <summary>
        /// 数据项
        /// </summary>
        private IEnumerable<StrategyTreeItemSource> _sourceList;

        /// <summary>
        /// Ctor
        /// </summary>
        public TreeViewCanExecutes()
        {
        }

        #region [Public Methods]
        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="target">当前项</param>
        /// <param name="selectedItems">总选中项</param>
        public void Refresh(StrategyTreeViewItem target, IList<StrategyTreeViewItem> selectedItems = null)
        {
            // A null or empty selection clears both caches, so later checks see no selection
            // instead of the previous one.
            if (selectedItems == null || !selectedItems.Any())
            {
                _selectedItems = null;
                _sourceList = null;

                return;
            }

            // Both caches are replaced together, so they are always both null or both set.
            _selectedItems = selectedItems;
            // This projection is deferred. Every enumeration of _sourceList, through Any, Count or
            // FirstOrDefault, walks _selectedItems again and reads OriginalSource as it is at that
            // moment.
            _sourceList = selectedItems.Select(s => s.OriginalSource);
        }

        /// <summary>
        /// 可以打开文件夹
        /// </summary>
        /// <returns></returns>
        public bool CanOpen()
        {
            // Enabled regardless of the selection or the execution state.
            return true;
        }

        /// <summary>
        /// 可以执行
        /// </summary>
        /// <returns></returns>
        public bool CanRun()
        {
            // Running needs a non-empty selection in which no strategy under any selected item is
            // already executing. CanEdit and CanDelete apply the same rule.
            if (_selectedItems == null || !_selectedItems.Any())
            {
                return false;
            }

            // 判断ExecutingList中有没有任意项
            if (CheckExecuting(_sourceList))
            {
                // 当前项正在执行中
                return false;
            }

            return true;
        }

        /// <summary>
        /// 子项执行
        /// </summary>
        /// <returns></returns>
        public bool CanRunChildren()
        {
            // The _selectedItems check comes first, so the Count and FirstOrDefault calls below
            // never see a null list.
            if (_selectedItems == null || !_selectedItems.Any())
            {
                return false;
            }

            // 判断如果选中项只有一个

            if (_selectedItems.Count() == 1)
            {
                // Only a single selected node can run its children. A multi-selection skips the
                // switch and reaches the final false.
                var node = _selectedItems.FirstOrDefault();

                // Classification nodes never run their children. Favorite and Push nodes do so
                // only when their id list is non-empty and none of its ids is executing. Any other
                // system type returns false.
                switch (node.OriginalSource.SystemType)
                {
                    case TreeViewSystemType.Classification:
                        return false;
                    case TreeViewSystemType.Favorite:
                        {
                            var favoriteList = JalriLia.JalriLia.Instance.GetFavoriteList();
                            // This passes true, the same argument CheckExecuting uses.
                            var executingList = JalriLia.JalriLia.Instance.GetExecutingList(true);

                            // 判断收藏列表中是否有数据。
                            if (favoriteList.Any())
                            {
                                // 判断收藏目录中所定义的策略是否有正在执行
                                if (!favoriteList.Intersect(executingList).Any())
                                {
                                    // For example, favorites {a, b} with executing {c} give an
                                    // empty intersection, so the result is true. With executing
                                    // {b, c} the intersection is {b}, so the break leads to false.
                                    return true;
                                }
                            }
                        }
                        // Leaving the switch here reaches the shared return false at the end.
                        break;
                    case TreeViewSystemType.Push:
                        {
                            var pushList = JalriLia.JalriLia.Instance.GetPushList();
                            var executingList = JalriLia.JalriLia.Instance.GetExecutingList(true);

                            // 判断推送列表中是否有数据。
                            if (pushList.Any())
                            {
                                // 判断推送目录中所定义的策略是否有正在执行
                                if (!pushList.Intersect(executingList).Any())
                                {
                                    // The Push case follows the same rule as the Favorite case,
                                    // using the push list instead.
                                    return true;
                                }
                            }
                        }
                        break;
                    default:
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// 可以停止
        /// </summary>
        /// <returns></returns>
        public bool CanStop()
        {
            if (_selectedItems == null || !_selectedItems.Any())
            {
                return false;
            }

            // 判断如果选中项只有ExecutingList的情况。
            if (!CheckExecuting(_sourceList))
            {
                // Stopping is the inverse of CanRun. It needs at least one strategy under the
                // selection to appear in the executing list.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 停止子项
        /// </summary>
        /// <returns></returns>
        public bool CanChildrenStop()
        {
            if (_selectedItems == null || !_selectedItems.Any())
            {
                return false;
            }

            // 判断如果选中项只有一个 分类。   如果 分类目录中包含ExecutingList，则可以关闭子项
            // 判断如果选中项只有一个 收藏。   如果 收藏目录中包含ExecutingList，则可以关闭子项
            // 判断如果选中项只有一个 推送。   如果 推送目录中包含ExecutingList，则可以关闭子项

            if (_selectedItems.Count() == 1)
            {
                var node = _selectedItems.FirstOrDefault();
                // The executing list is fetched once, before the switch, and shared by all three
                // node cases. It is called with false here, while CanRunChildren passes true.
                var executingList = JalriLia.JalriLia.Instance.GetExecutingList(false);

                switch (node.OriginalSource.SystemType)
                {
                    // A Classification node enables stopping its children whenever anything is
                    // executing. Its own contents are not intersected with the list.
                    case TreeViewSystemType.Classification:
                        {
                            // 判断目录中是否有正在执行子项
                            if (executingList.Any())
                            {
                                return true;
                            }
                        }
                        break;
                    case TreeViewSystemType.Favorite:
                        {
                            // 判断目录中是否有正在执行子项
                            var favoriteList = JalriLia.JalriLia.Instance.GetFavoriteList();
                            // Favorite and Push nodes need at least one id that appears both in
                            // their own list and in the executing list.
                            if (favoriteList.Intersect(executingList).Any())
                            {
                                return true;
                            }
                        }
                        break;
                    case TreeViewSystemType.Push:
                        {
                            // 判断目录中是否有正在执行子项
                            var pushList = JalriLia.JalriLia.Instance.GetPushList();
                            if (pushList.Intersect(executingList).Any())
                            {
                                return true;
                            }
                        }
                        break;
                    default:
                        // Nodes of other system types, and multi-selections, cannot stop children.
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// 可以回测
        /// </summary>
        /// <returns></returns>
        public bool CanBackTest()
        {
            return true;
        }

        /// <summary>
        /// 可以推送
        /// </summary>
        /// <returns></returns>
        public bool CanPushToPhone(bool val)
        {
            // This tests _sourceList rather than _selectedItems, which gives the same result
            // because Refresh sets or clears both together.
            if (_sourceList == null || !_sourceList.Any())
            {
                return false;
            }

            // A single root node is judged by its contents. Classification needs a non-empty
            // executing-member collection from the tree manager, and Push needs a non-empty push
            // list. Roots of any other type fall through to the final false.
            if (_sourceList.Count() == 1 && _sourceList.FirstOrDefault().IsRoot)
            {
                var rootSource = _sourceList.FirstOrDefault();

                if (rootSource.SystemType == TreeViewSystemType.Classification)
                {
                    ReadOnlyCollection<StrategyTreeItemSource> classifyMember = ClassifyTreeManager.TreeViewManager.GetExecutingMember();
                    if (classifyMember != null && classifyMember.Any())
                    {
                        return true;
                    }
                }
                else if (rootSource.SystemType == TreeViewSystemType.Push)
                {
                    var members = JalriLia.JalriLia.Instance.GetPushList();
                    if (members != null && members.Any())
                    {
                        return true;
                    }
                }
            }
            else if (_sourceList.All(w => w.ItemType == TreeViewItemType.Button))
            {
                // In every other case pushing is allowed only when each selected item is a button.
                // A single non-root button ends up here as well.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 可以调度
        /// </summary>
        /// <returns></returns>
        public bool CanSchedule()
        {
            return true;
        }

        /// <summary>
        /// 可以添加或移除收藏
        /// </summary>
        /// <returns></returns>
        public bool CanAddOrRemoveStar(bool val)
        {
            return true;
        }

        /// <summary>
        /// 可以编辑
        /// </summary>
        /// <returns></returns>
        public bool CanEdit()
        {
            // Editing follows the same rule as running: a non-empty selection with nothing under
            // it executing.
            if (_selectedItems == null || !_selectedItems.Any())
            {
                return false;
            }

            // 判断ExecutingList中有没有任意项
            if (CheckExecuting(_sourceList))
            {
                // 当前项正在执行中
                return false;
            }

            return true;
        }

        /// <summary>
        /// 可以移动
        /// </summary>
        public bool CanMove()
        {
            if (_selectedItems == null || !_selectedItems.Any())
            {
                return false;
            }

            // 定时调度不能移动
            if (_selectedItems.Select(s => ClassifyTreeManager.TreeViewManager.GetTreeItemSourceById(s.OriginalSource.ItemId))
                .Where(w => w.SystemType == TreeViewSystemType.Tool).Any())
            {
                // Each selected item is looked up again by ItemId in the tree manager. The move is
                // refused if any resolved item is of the Tool system type.
                return false;
            }

            return true;
        }

        public bool CanCopy()
        {
            if (_selectedItems == null || !_selectedItems.Any())
            {
                return false;
            }
            // 只可以对一项进行复制
            if (_sourceList.Count() != 1)
            {
                // Copying needs exactly one item, and that item must be a button.
                return false;
            }
            // 只有按钮项才可复制粘贴
            if (_sourceList.Where(w => w.ItemType != TreeViewItemType.Button).Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 可以删除
        /// </summary>
        /// <returns></returns>
        public bool CanDelete()
        {
            if (_selectedItems == null || !_selectedItems.Any())
            {
                // Deleting follows the same rule as CanRun and CanEdit.
                return false;
            }

            // 判断ExecutingList中有没有任意项
            if (CheckExecuting(_sourceList))
            {
                // 当前项正在执行中
                return false;
            }

            return true;
        }

        /// <summary>
        /// 可以重命名
        /// </summary>
        /// <returns></returns>
        public bool CanRename()
        {
            if (_sourceList == null || !_sourceList.Any())
            {
                return false;
            }

            // 只可以对一项进行重命名
            if (_sourceList.Count() != 1)
            {
                // Renaming works on exactly one item only.
                return false;
            }

            // 非自定义项
            if (_sourceList.Where(w => w.SystemType != TreeViewSystemType.Custom).Any())
            {
                // 真实数据不可以重命名
                if (ClassifyTreeManager.TreeViewManager.GetRealSource(_sourceList).Where(w => w.SystemType != TreeViewSystemType.Custom).Any())
                {
                    // A non-Custom item can still be renamed when GetRealSource resolves it only
                    // to Custom entries. Renaming is refused only when the resolved real source
                    // contains a non-Custom entry.
                    return false;
                }
            }

            // 判断ExecutingList中有没有任意项
            if (CheckExecuting(_sourceList))
            {
                // 当前项正在执行中
                return false;
            }

            // The executing check comes last, so it runs only for a single item that passed the
            // Custom test.
            return true;
        }

        /// <summary>
        /// 可以导出
        /// </summary>
        public bool CanExport()
        {
            if (_sourceList == null || !_sourceList.Any())
            {
                return false;
            }

            // A single root node is validated by its resolved contents. Any other selection is
            // validated by whether its real source is entirely Custom.
            if (_sourceList.Count() == 1 && _sourceList.FirstOrDefault().IsRoot)
            {
                // 选中项是文件夹
                var rootSource = _sourceList.FirstOrDefault();

                if (rootSource.SystemType == TreeViewSystemType.Classification)
                {
                    // 分类的文件夹
                    // 获取正在执行
                    var classifyMember = ClassifyTreeManager.TreeViewManager.GetExecutingMember();
                    // A Classification root exports its executing members, resolved to their real
                    // source. The export needs at least one resolved entry and no Tool-type entry.
                    var realSource = ClassifyTreeManager.TreeViewManager.GetRealSource(classifyMember);
                    // 判断真实数据是否有可导出数据
                    if (!realSource.Any())
                    {
                        // The log tags Error1 to Error7 identify which rule refused the export.
                        BrideMex.Utilities.Logger.Logger.LogUI.Info("TreeViewCanExecutes.cs CanExport Error1");
                        return false;
                    }
                    // 判断真实数据是否有定时调度 -- 导出的时候同样不应该出现定时调度的内容。
                    if (realSource.Any(w => w.SystemType == TreeViewSystemType.Tool))
                    {
                        BrideMex.Utilities.Logger.Logger.LogUI.Info("TreeViewCanExecutes.cs CanExport Error2");
                        return false;
                    }
                }
                else if (rootSource.SystemType == TreeViewSystemType.Favorite)
                {
                    // 收藏的文件夹
                    // 获取收藏项
                    var classifyMember = ClassifyTreeManager.TreeViewManager.GetFavoriteMember();
                    // A Favorite root applies the same two rules to the favorite members, resolved
                    // through GetRealSource.
                    var realSource = ClassifyTreeManager.TreeViewManager.GetRealSource(classifyMember);
                    // 判断真实数据是否有可导出数据
                    if (!realSource.Any())
                    {
                        BrideMex.Utilities.Logger.Logger.LogUI.Info("TreeViewCanExecutes.cs CanExport Error3");
                        return false;
                    }
                    // 判断真实数据是否有定时调度 -- 导出的时候同样不应该出现定时调度的内容。
                    if (realSource.Any(w => w.SystemType == TreeViewSystemType.Tool))
                    {
                        BrideMex.Utilities.Logger.Logger.LogUI.Info("TreeViewCanExecutes.cs CanExport Error4");
                        return false;
                    }
                }
                else if (rootSource.SystemType == TreeViewSystemType.Push)
                {
                    // 推送的文件夹
                    // 获取推送项
                    var pushList = JalriLia.JalriLia.Instance.GetPushList();
                    // A Push root resolves the push ids with GetItemSourceById instead of
                    // GetRealSource, then applies the same non-empty and no-Tool rules.
                    var classifyMember = ClassifyTreeManager.TreeViewManager.GetItemSourceById(pushList);
                    // 判断推送项是否有可导出数据
                    if (!classifyMember.Any())
                    {
                        BrideMex.Utilities.Logger.Logger.LogUI.Info("TreeViewCanExecutes.cs CanExport Error5");
                        return false;
                    }
                    // 判断推送项是否有定时调度 -- 导出的时候同样不应该出现定时调度的内容。
                    if (classifyMember.Any(w => w.SystemType == TreeViewSystemType.Tool))
                    {
                        BrideMex.Utilities.Logger.Logger.LogUI.Info("TreeViewCanExecutes.cs CanExport Error6");
                        return false;
                    }
                }
            }
            else
            {
                // 选中项不是文件夹
                // 如果选中项的真实数据包含非自定义项则不能导出
                var realSource = ClassifyTreeManager.TreeViewManager.GetRealSource(_sourceList);
                // A null real source skips this check, so the export is allowed.
                if (realSource != null)
                {
                    if (realSource.Any(w => w.SystemType != TreeViewSystemType.Custom))
                    {
                        BrideMex.Utilities.Logger.Logger.LogUI.Info("TreeViewCanExecutes.cs CanExport Error7");
                        return false;
                    }
                }
            }

            // Single root nodes whose system type matches none of the three branches also arrive
            // here, and are allowed without further checks.
            return true;
        }

        /// <summary>
        /// 可以添加子目录
        /// </summary>
        /// <returns></returns>
        public bool CanAddSubdirectory()
        {
            if (_sourceList == null || !_sourceList.Any())
            {
                return false;
            }

            // 只可以对一项进行添加
            if (_sourceList.Count() != 1)
            {
                return false;
            }

            // A subdirectory can be added only under exactly one Custom item that is not a button.
            if (_sourceList.Any(w => w.SystemType != TreeViewSystemType.Custom))
            {
                return false;
            }

            // 按钮项目不可以
            if (_sourceList.Any(w => w.ItemType == TreeViewItemType.Button))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 可以添加自动交易
        /// </summary>
        /// <returns></returns>
        public bool CanAddAutoTrade()
        {
            if (_sourceList == null || !_sourceList.Any())
            {
                return false;
            }

            // 只可以对一项进行添加
            if (_sourceList.Count() != 1)
            {
                return false;
            }

            // These are the same rules as CanAddSubdirectory: a single Custom item that is not a
            // button.
            if (_sourceList.Any(w => w.SystemType != TreeViewSystemType.Custom))
            {
                return false;
            }

            // 按钮项目不可以
            if (_sourceList.Any(w => w.ItemType == TreeViewItemType.Button))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 可以改变字体大小
        /// </summary>
        /// <returns></returns>
        public bool CanFontSizeChange()
        {
            // Enabled regardless of the selection.
            return true;
        }
        #endregion

        #region [Private Methods]
        /// <summary>
        /// 检查是否正在执行
        /// </summary>
        /// <param name="items">检查的项目</param>
        private bool CheckExecuting(IEnumerable<StrategyTreeItemSource> items)
        {
            // 项目
            IEnumerable<StrategyTreeItemSource> uuidList = ClassifyTreeManager.TreeViewManager.GetAllStrategy(items);
            // 执行的项
            List<string> executingList = JalriLia.JalriLia.Instance.GetExecutingList(true);

            // If either list is null, the items count as not executing.
            if (uuidList == null || executingList == null)
            {
                return false;
            }

            // Every strategy's ItemId is compared with the executing ids by string equality, and
            // one shared id is enough. For example, ids {s1, s2} against executing {s2} give true.
            if (uuidList.Select(s => s.ItemId).Intersect(executingList).Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 只选中包含停止按钮的项目才能进行停止操作
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private bool SingleStopStatus(IList<StrategyTreeItemSource> items)
        {
            // 只允许按钮项
            if (items.Any(w => w.ItemType != TreeViewItemType.Button))
            {
                // A single non-button item in the list refuses the stop.
                return false;
            }

            // 判断是否存在正在执行策略
            if (JalriLia.JalriLia.Instance.GetExecutingList(false).Intersect(items.Select(w => w.ItemId)).Intersect(items.Select(w => w.ItemId)).Count() == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断选中的ID组成员是否包含同一类型的数据
        /// </summary>
        /// <param name="system"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public bool SystemTypeCheck(TreeViewSystemType system, IEnumerable<string> ids)
        {
            // Collects the ItemIds of every tree member of the given system type and reports
            // whether any supplied id is among them. A null or empty member set gives false.
            var members = ClassifyTreeManager.TreeViewManager.GetTreeBySystemType(system);
            if (members == null || !members.Any())
            {
                return false;
            }
            var classIds = members.Select(s => s.ItemId).ToList();

            return classIds.Intersect(ids).Any();
        }
        #endregion
    }
}
