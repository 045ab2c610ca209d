/*
 * Chooses which prebuilt context menu the strategy tree shows for the current selection and
 * exposes it through the TreeItemMenu dependency property. Refresh clears the menu, refreshes the
 * shared data context and then branches on selection size. A single item is matched by its
 * SystemType and then its ItemType. Several items are matched by the system type of the first one.
 * File items under Running, Favorite, PushPhone and Schedule are sent to the user or system menu
 * by looking their ids up in the trees from ClassifyTreeManager. The width set by FontSizeChange
 * takes effect on the next Refresh.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrideMex.Common;
using BrideMex.Common.StrategyTreeView;
using CyleRix.StrategyTreeView.Components;
using JalriLia;

namespace CyleRix.StrategyTreeView.Utility
{
    public class TreeItemMenuManager : DependencyObject
    {
        /// <summary>
        /// Command executers handed to every menu through the shared data context.
        /// </summary>
        private ITreeViewCommandExecuters _executes;
        private TreeViewCanExecutes _canExecutes;
        /// <summary>
        /// Prebuilt menus keyed by menu type; every lookup below uses the indexer, so each
        /// referenced menu type must be present.
        /// </summary>
        private IReadOnlyDictionary<ContextMenuTypes, ContextMenu> _xaml;
        /// <summary>
        /// One data context instance, created once and reused by every menu this manager hands out.
        /// </summary>
        private TreeItemMenuDataContext _menuDataContext;
        /// <summary>
        /// Property wrapper around the JalriLia singleton instance.
        /// </summary>
        private JalriLia.JalriLia XSTradeStrategy => JalriLia.JalriLia.Instance;

        /// <summary>
        /// A dependency property, so views can bind to the chosen menu and see it change when
        /// Refresh assigns a new one or null.
        /// </summary>
        public static readonly DependencyProperty TreeItemMenuProperty =
            DependencyProperty.Register("TreeItemMenu", 
                                        typeof(ContextMenu), 
                                        typeof(TreeItemMenuManager), 
                                        new PropertyMetadata(default(ContextMenu)));

        public ContextMenu TreeItemMenu
        {
            get { return (ContextMenu)GetValue(TreeItemMenuProperty); }
            set { SetValue(TreeItemMenuProperty, value); }
        }

        /// <summary>
        /// NaN leaves the menu width automatic until FontSizeChange gives a concrete value.
        /// </summary>
        private double _menuWidth = double.NaN;

        /// <summary>
        /// If either argument is null the constructor returns early, leaving all four fields unset.
        /// </summary>
        public TreeItemMenuManager(IReadOnlyDictionary<ContextMenuTypes, ContextMenu> xaml, ITreeViewCommandExecuters executes)
        {
            if (xaml == null || executes == null)
            {
                return;
            }

            _xaml = xaml;
            _executes = executes;

            _canExecutes = new TreeViewCanExecutes();
            _menuDataContext = new TreeItemMenuDataContext(_executes, _canExecutes);
        }


        /// <summary>
        /// Works out the menu for a right-click; target is the clicked item and selectedItems is
        /// the whole selection that decides single or multi handling.
        /// </summary>
        public void Refresh(StrategyTreeViewItem target, IList<StrategyTreeViewItem> selectedItems = null)
        {
            // Cleared first so that an empty selection, or a case that finds no menu, leaves no
            // menu from the previous call behind.
            TreeItemMenu = null;

            if (selectedItems == null || !selectedItems.Any())
            {
                return;
            }

            // The data context is refreshed before a menu is picked, so whichever menu is chosen
            // sees the new target and selection.
            _menuDataContext.Refresh(target, selectedItems);

            // With one item selected only target is examined, not the list entry.
            if (selectedItems.Count == 1)
            {
                SingleItemMenuSwitch(target);
            }
            else
            {
                MultiItemMenuSwitch(selectedItems);
            }

            if (TreeItemMenu == null)
            {
                return;
            }

            // The same data context object is assigned every time, and setting an equal value
            // raises no change. Clearing it first makes the menu's bindings read the refreshed
            // context again.
            TreeItemMenu.DataContext = null;
            TreeItemMenu.DataContext = _menuDataContext;
            // Width is reapplied on each Refresh, so a font change reaches the menu the next time
            // it opens.
            TreeItemMenu.Width = _menuWidth;
        }

        /// <summary>
        /// A null font resets the width to automatic; otherwise the width is ten times the font
        /// size, so size 12 gives a menu 120 units wide.
        /// </summary>
        public void FontSizeChange(XSFontInfo fontInfo)
        {
            if (fontInfo == null)
            {
                _menuWidth = double.NaN;
                return;
            }

            _menuWidth = fontInfo.FontSize * 10;
        }

        /// <summary>
        /// Sends one item to a per-system lookup; a system type without a case gets no menu.
        /// </summary>
        private void SingleItemMenuSwitch(StrategyTreeViewItem target)
        {
            var source = target.OriginalSource;

            switch (source.SystemType)
            {
                case TreeViewSystemType.Running:
                    FindMenuByRunning(source);

                    XSTradeStrategy.GetStrategyType(source.ItemId);

                    break;
                case TreeViewSystemType.Favorite:
                    FindMenuByFavorite(source);
                    break;
                case TreeViewSystemType.MyStrategy:
                    FindMenuByUser(source);
                    break;
                case TreeViewSystemType.Syetem:
                    FindMenuBySystem(source);
                    break;
                case TreeViewSystemType.PushPhone:
                    FindMenuByPushPhone(source);
                    break;
                case TreeViewSystemType.Schedule:
                    FindMenuBySchedule(source);
                    break;
                default:
                    TreeItemMenu = null;
                    break;
            }
        }


        /// <summary>
        /// Running items: the title row gets the executing root menu, files get the user or system
        /// file menu depending on which tree lists their id, and roots and folders get none.
        /// </summary>
        private void FindMenuByRunning(StrategyTreeItemSource source)
        {
            switch (source.ItemType)
            {
                case TreeViewItemType.Root:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.Title:
                    TreeItemMenu = _xaml[ContextMenuTypes.ExecutingRootMenu];
                    break;

                case TreeViewItemType.Folder:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.File:
                    // User is checked before system, so an id found in both trees gets the user
                    // file menu; an id found in neither gets no menu.
                    if (SystemTypeCheck(TreeViewSystemType.MyStrategy, source.ItemId))
                    {
                        TreeItemMenu = _xaml[ContextMenuTypes.UserFileMenu];
                    }
                    else if (SystemTypeCheck(TreeViewSystemType.Syetem, source.ItemId))
                    {
                        TreeItemMenu = _xaml[ContextMenuTypes.SystemFileMenu];
                    }
                    else
                    {
                        TreeItemMenu = null;
                    }
                    break;
                default:
                    TreeItemMenu = null;
                    break;
            }
        }

        /// <summary>
        /// Same pattern as Running, with the favorite root menu on the title row.
        /// </summary>
        private void FindMenuByFavorite(StrategyTreeItemSource source)
        {
            switch (source.ItemType)
            {
                case TreeViewItemType.Root:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.Title:
                    TreeItemMenu = _xaml[ContextMenuTypes.FavoriteRootMenu];
                    break;

                case TreeViewItemType.Folder:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.File:
                    if (SystemTypeCheck(TreeViewSystemType.MyStrategy, source.ItemId))
                    {
                        TreeItemMenu = _xaml[ContextMenuTypes.UserFileMenu];
                    }
                    else if (SystemTypeCheck(TreeViewSystemType.Syetem, source.ItemId))
                    {
                        TreeItemMenu = _xaml[ContextMenuTypes.SystemFileMenu];
                    }
                    else
                    {
                        TreeItemMenu = null;
                    }
                    break;
                default:
                    TreeItemMenu = null;
                    break;
            }
        }

        /// <summary>
        /// Same pattern as Running, with the push-phone root menu on the title row.
        /// </summary>
        private void FindMenuByPushPhone(StrategyTreeItemSource source)
        {
            switch (source.ItemType)
            {
                case TreeViewItemType.Root:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.Title:
                    TreeItemMenu = _xaml[ContextMenuTypes.PushPhoneRootMenu];
                    break;

                case TreeViewItemType.Folder:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.File:
                    if (SystemTypeCheck(TreeViewSystemType.MyStrategy, source.ItemId))
                    {
                        TreeItemMenu = _xaml[ContextMenuTypes.UserFileMenu];
                    }
                    else if (SystemTypeCheck(TreeViewSystemType.Syetem, source.ItemId))
                    {
                        TreeItemMenu = _xaml[ContextMenuTypes.SystemFileMenu];
                    }
                    else
                    {
                        TreeItemMenu = null;
                    }
                    break;
                default:
                    TreeItemMenu = null;
                    break;
            }
        }

        /// <summary>
        /// Schedule offers no root or title menu; only files get one, chosen by the same
        /// user-then-system id lookup.
        /// </summary>
        private void FindMenuBySchedule(StrategyTreeItemSource source)
        {
            switch (source.ItemType)
            {
                case TreeViewItemType.Root:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.Title:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.Folder:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.File:
                    if (SystemTypeCheck(TreeViewSystemType.MyStrategy, source.ItemId))
                    {
                        TreeItemMenu = _xaml[ContextMenuTypes.UserFileMenu];
                    }
                    else if (SystemTypeCheck(TreeViewSystemType.Syetem, source.ItemId))
                    {
                        TreeItemMenu = _xaml[ContextMenuTypes.SystemFileMenu];
                    }
                    else
                    {
                        TreeItemMenu = null;
                    }
                    break;
                default:
                    TreeItemMenu = null;
                    break;
            }
        }

        /// <summary>
        /// Items in the user's own tree need no id lookup: title, folder and file each map straight
        /// to a user menu.
        /// </summary>
        private void FindMenuByUser(StrategyTreeItemSource source)
        {
            switch (source.ItemType)
            {
                case TreeViewItemType.Root:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.Title:
                    TreeItemMenu = _xaml[ContextMenuTypes.UserRootMenu];
                    break;

                case TreeViewItemType.Folder:
                    TreeItemMenu = _xaml[ContextMenuTypes.UserFolderMenu];
                    break;

                case TreeViewItemType.File:
                    TreeItemMenu = _xaml[ContextMenuTypes.UserFileMenu];
                    break;
                default:
                    TreeItemMenu = null;
                    break;
            }
        }

        /// <summary>
        /// Only files in the system tree get a menu.
        /// </summary>
        private void FindMenuBySystem(StrategyTreeItemSource source)
        {
            switch (source.ItemType)
            {
                case TreeViewItemType.Root:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.Title:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.Folder:
                    TreeItemMenu = null;
                    break;

                case TreeViewItemType.File:
                    TreeItemMenu = _xaml[ContextMenuTypes.SystemFileMenu];
                    break;
                default:
                    TreeItemMenu = null;
                    break;
            }
        }

        /// <summary>
        /// Several selected items are handled by the system type of the first one only; the others
        /// are not checked against it.
        /// </summary>
        private void MultiItemMenuSwitch(IList<StrategyTreeViewItem> selectedItems)
        {
            if (selectedItems  == null || !selectedItems.Any())
            {
                return;
            }

            // The view items are unwrapped to their sources so the lookups below can read
            // SystemType, ItemType and ItemId.
            var list = selectedItems.Select(w => w.OriginalSource).ToList();

            switch (list.Select(w => w.SystemType).FirstOrDefault())
            {
                case TreeViewSystemType.Running:
                    FindMultiMenuByRunning(list);
                    break;
                case TreeViewSystemType.Favorite:
                    FindMultiMenuByFavorite(list);
                    break;
                case TreeViewSystemType.MyStrategy:
                    FindMultiMenuByUser(list);
                    break;
                case TreeViewSystemType.Syetem:
                    FindMultiMenuBySystem(list);
                    break;
                // PushPhone and PushPhoneReverseFile selections share the system rules, so they
                // get a menu only when no folder is selected.
                case TreeViewSystemType.PushPhone:
                    FindMultiMenuBySystem(list);
                    break;
                case TreeViewSystemType.PushPhoneReverseFile:
                    FindMultiMenuBySystem(list);
                    break;
                case TreeViewSystemType.Schedule:
                    FindMultiMenuBySchedule(list);
                    break;
                default:
                    TreeItemMenu = null;
                    break;
            }
        }

        /// <summary>
        /// A selection counts as system when any one id is in the system tree. Ids a and b against
        /// a system tree holding b and c gives the system multi-file menu, even though a is not a
        /// system id.
        /// </summary>
        private void FindMultiMenuByRunning(IList<StrategyTreeItemSource> source)
        {
            if (!source.Any())
            {
                TreeItemMenu = null;
                return;
            }

            if (SystemTypeCheck(TreeViewSystemType.Syetem, source.Select(s => s.ItemId).ToList()))
            {
                TreeItemMenu = _xaml[ContextMenuTypes.SystemMultiFileMenu];
            }
            else
            {
                TreeItemMenu = _xaml[ContextMenuTypes.UserMultiFileMenu];
            }
        }

        /// <summary>
        /// Same any-id rule as Running.
        /// </summary>
        private void FindMultiMenuByFavorite(IList<StrategyTreeItemSource> source)
        {
            if (!source.Any())
            {
                TreeItemMenu = null;
                return;
            }

            if (SystemTypeCheck(TreeViewSystemType.Syetem, source.Select(s => s.ItemId).ToList()))
            {
                TreeItemMenu = _xaml[ContextMenuTypes.SystemMultiFileMenu];
            }
            else
            {
                TreeItemMenu = _xaml[ContextMenuTypes.UserMultiFileMenu];
            }
        }

        /// <summary>
        /// Picks by what is selected: files only, folders only, or a mix of folders and files.
        /// ItemTypes other than folder and file are not treated apart.
        /// </summary>
        private void FindMultiMenuByUser(IList<StrategyTreeItemSource> source)
        {
            // No folders at all gives the multi-file menu; this also covers a selection with no
            // files either.
            if (!source.Any(w => w.ItemType == TreeViewItemType.Folder))
            {
                TreeItemMenu = _xaml[ContextMenuTypes.UserMultiFileMenu];
                return;
            }

            if (!source.Any(w => w.ItemType == TreeViewItemType.File))
            {
                TreeItemMenu = _xaml[ContextMenuTypes.MulitFolderMenu];
                return;
            }

            TreeItemMenu = _xaml[ContextMenuTypes.MultiFolderAndFildMenu];
        }

        /// <summary>
        /// Only a files-only selection gets a menu; any folder in the selection, with or without
        /// files, gives none.
        /// </summary>
        private void FindMultiMenuBySystem(IList<StrategyTreeItemSource> source)
        {
            if (!source.Any(w => w.ItemType == TreeViewItemType.Folder))
            {
                TreeItemMenu = _xaml[ContextMenuTypes.SystemMultiFileMenu];
                return;
            }

            if (!source.Any(w => w.ItemType == TreeViewItemType.File))
            {
                TreeItemMenu = null;
                return;
            }

            TreeItemMenu = null;
        }

        /// <summary>
        /// Same any-id rule as Running, applied to schedule selections.
        /// </summary>
        private void FindMultiMenuBySchedule(IList<StrategyTreeItemSource> source)
        {
            if (!source.Any())
            {
                TreeItemMenu = null;
                return;
            }

            if (SystemTypeCheck(TreeViewSystemType.Syetem, source.Select(s => s.ItemId).ToList()))
            {
                TreeItemMenu = _xaml[ContextMenuTypes.SystemMultiFileMenu];
            }
            else
            {
                TreeItemMenu = _xaml[ContextMenuTypes.UserMultiFileMenu];
            }
        }

        /// <summary>
        /// True when the tree for the given system type holds an item whose ItemId equals id; a
        /// missing or empty tree gives false.
        /// </summary>
        public bool SystemTypeCheck(TreeViewSystemType system, string id)
        {
            // The tree is fetched again on each call, so the answer follows the current contents
            // of that tree.
            var list = ClassifyTreeManager.TreeViewManager.GetTreeBySystemType(system);

            if (list == null || !list.Any())
            {
                return false;
            }

            if (list.Where(w => w.ItemId == id).Any())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when at least one of ids appears in the given system's tree, not only when all do;
        /// a missing or empty tree gives false.
        /// </summary>
        public bool SystemTypeCheck(TreeViewSystemType system, IEnumerable<string> ids)
        {
            var list = ClassifyTreeManager.TreeViewManager.GetTreeBySystemType(system);
            if (list == null || !list.Any())
            {
                return false;
            }

            // Intersect matches with the default string equality, so ids must match exactly,
            // including case.
            return list.Select(s=> s.ItemId).ToList().Intersect(ids).Any();
        }
    }
}
