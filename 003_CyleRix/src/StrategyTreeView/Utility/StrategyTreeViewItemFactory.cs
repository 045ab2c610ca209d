/*
 * Creates StrategyTreeViewItem nodes from StrategyTreeItemSource records and chooses their icons.
 * Generate builds the node with a StrategyTreeItemData header. CreateHeaderData picks a per-system
 * setter by SystemType, and that setter picks an icon key by ItemType from a resource dictionary
 * loaded when the class is first used. ResetIcon later recomputes the icon of an existing node,
 * reading StrategyCount, which StrategyTreeViewTool keeps current, to switch ParentItem icons
 * between an empty key and a non-empty key. Every lookup casts with as, so an entry that is not a
 * DrawingImage gives a null icon.
 */
using BrideMex.Common.StrategyTreeView;
using CyleRix.StrategyTreeView.Components;
using System.Windows;
using System.Windows.Media;

namespace CyleRix.StrategyTreeView.Utility
{
    public static class StrategyTreeViewItemFactory
    {
        //ICON源（在ui进程端init）
        private static ResourceDictionary _icon = new ResourceDictionary
        {
            Source = new System.Uri("/CyleRix;component/Resource/TreeNode.xaml", System.UriKind.RelativeOrAbsolute)
        };


        /// <summary>
        /// 创建树形节点
        /// </summary>
        public static StrategyTreeViewItem Generate(StrategyTreeItemSource source)
        {
            // source must not be null, because the StrategyCount initializer reads
            // source.ItemType. OriginalSource is kept so ResetIcon and StrategyTreeViewTool can
            // read ItemType and SystemType later. A leaf starts counted as one strategy and every
            // other item type as zero, and RefreshTreeViewItemCount later sums these upward.
            StrategyTreeViewItem newItem = new StrategyTreeViewItem
            {
                Header = CreateHeaderData(source),
                OriginalSource = source,
                StrategyCount = source.ItemType == TreeViewItemType.LeafItem ? 1 : 0
            };

            return newItem;
        }

        /// <summary>
        /// 创建节点内容
        /// </summary>
        private static StrategyTreeItemData CreateHeaderData(
            StrategyTreeItemSource source)
        {
            // 如果 source为空 则返回null
            if (source == null)
            {
                // A null header makes ResetIcon and KeyWordCompare skip the node, and makes
                // RefreshTreeViewItemCount set its count to 0.
                return null;
            }

            // 建立树形节点通用数据
            StrategyTreeItemData result = new StrategyTreeItemData
            {
                ItemName = source.ItemName,
                Icon = null
            };

            // 根据节点类型判断
            switch (source.SystemType)
            {
                // Each setter mutates result in place and only assigns Icon; ItemName has already
                // been copied.
                case TreeViewSystemType.ExecuteSystem:
                    SetTreeItemDataByRunning(source, result);
                    break;
                case TreeViewSystemType.ScheduleSystem:
                    SetTreeItemDataBySchedule(source, result);
                    break;
                case TreeViewSystemType.UserManage:
                    SetTreeItemDataByUser(source, result);
                    break;
                case TreeViewSystemType.SystemManage:
                    SetTreeItemDataBySystem(source, result);
                    break;
                case TreeViewSystemType.FavoriteSystem:
                    SetTreeItemDataByFavorite(source, result);
                    break;
                case TreeViewSystemType.PushSystem:
                    SetTreeItemDataByPushPhone(source, result);
                    break;
                case TreeViewSystemType.StockAccount:
                    SetTreeItemDataByStockAccount(source, result);
                    break;
                case TreeViewSystemType.FututeAccount:
                    SetTreeItemDataByFututeAccount(source, result);
                    break;
                // Unknown, and any SystemType value not listed, keeps the null Icon set above.
                case TreeViewSystemType.Unknown:
                    break;
            }

            // result is returned even when the setter assigned no icon.
            return result;
        }

        /// <summary>
        /// 运行系统通用创建树形节点
        /// </summary>
        private static void SetTreeItemDataByRunning(StrategyTreeItemSource source, StrategyTreeItemData result)
        {
            // Example: an ExecuteSystem LeafItem gets tree_start_orange_full. RootItem gets no
            // icon here or in any other setter that switches on ItemType. An ItemType that is not
            // listed leaves Icon null.
            switch (source.ItemType)
            {
                case TreeViewItemType.RootItem:
                    result.Icon = null;
                    break;
                case TreeViewItemType.ParentItem:
                    // The same key is the one GetExecuteNoteIcon gives a parent with StrategyCount
                    // 0, so a new parent already shows that state.
                    result.Icon = _icon["tree_start_gray_empty"] as DrawingImage;
                    break;
                case TreeViewItemType.FolderItem:
                    result.Icon = _icon["tree_folder_blue_gray"] as DrawingImage;
                    break;
                case TreeViewItemType.LeafItem:
                    result.Icon = _icon["tree_start_orange_full"] as DrawingImage;
                    break;
            }
        }

        /// <summary>
        /// 定时系统通用创建树形节点
        /// </summary>
        private static void SetTreeItemDataBySchedule(StrategyTreeItemSource source, StrategyTreeItemData result)
        {
            // ParentItem starts on the off key, which matches what GetScheduleNoteIcon gives at
            // count 0. FolderItem gets the on key at creation, and a LeafItem gets none.
            switch (source.ItemType)
            {
                case TreeViewItemType.RootItem:
                    result.Icon = null;
                    break;
                case TreeViewItemType.ParentItem:
                    result.Icon = _icon["Icon_16_schedule_offDrawingImage"] as DrawingImage;
                    break;
                case TreeViewItemType.FolderItem:
                    result.Icon = _icon["Icon_16_schedule_onDrawingImage"] as DrawingImage;
                    break;
                case TreeViewItemType.LeafItem:
                    result.Icon = null;
                    break;
            }
        }

        /// <summary>
        /// 自我管理系统通用创建树形节点
        /// </summary>
        private static void SetTreeItemDataByUser(StrategyTreeItemSource source, StrategyTreeItemData result)
        {
            // Same mapping as SetTreeItemDataBySystem: parent and folder share the folder key, and
            // leaves use auto_trading.
            switch (source.ItemType)
            {
                case TreeViewItemType.RootItem:
                    result.Icon = null;
                    break;
                case TreeViewItemType.ParentItem:
                    result.Icon = _icon["tree_folder_blue_gray"] as DrawingImage;
                    break;
                case TreeViewItemType.FolderItem:
                    result.Icon = _icon["tree_folder_blue_gray"] as DrawingImage;
                    break;
                case TreeViewItemType.LeafItem:
                    result.Icon = _icon["auto_trading"] as DrawingImage;
                    break;
            }
        }

        /// <summary>
        /// 系统方案通用创建树形节点
        /// </summary>
        private static void SetTreeItemDataBySystem(StrategyTreeItemSource source, StrategyTreeItemData result)
        {
            switch (source.ItemType)
            {
                case TreeViewItemType.RootItem:
                    result.Icon = null;
                    break;
                case TreeViewItemType.ParentItem:
                    result.Icon = _icon["tree_folder_blue_gray"] as DrawingImage;
                    break;
                case TreeViewItemType.FolderItem:
                    result.Icon = _icon["tree_folder_blue_gray"] as DrawingImage;
                    break;
                case TreeViewItemType.LeafItem:
                    result.Icon = _icon["auto_trading"] as DrawingImage;
                    break;
            }
        }

        /// <summary>
        /// 收藏系统通用创建树形节点
        /// </summary>
        private static void SetTreeItemDataByFavorite(StrategyTreeItemSource source, StrategyTreeItemData result)
        {
            // Only ParentItem gets an icon at creation, and it is the key GetFavoriteNoteIcon uses
            // at count 0; a favorite folder or leaf stays without one.
            switch (source.ItemType)
            {
                case TreeViewItemType.RootItem:
                    result.Icon = null;
                    break;
                case TreeViewItemType.ParentItem:
                    result.Icon = _icon["tree_favor_gray_empty"] as DrawingImage;
                    break;
                case TreeViewItemType.FolderItem:
                    result.Icon = null;
                    break;
                case TreeViewItemType.LeafItem:
                    result.Icon = null;
                    break;
            }
        }

        /// <summary>
        /// 推送系统通用创建树形节点
        /// </summary>
        private static void SetTreeItemDataByPushPhone(StrategyTreeItemSource source, StrategyTreeItemData result)
        {
            switch (source.ItemType)
            {
                case TreeViewItemType.RootItem:
                    result.Icon = null;
                    break;
                case TreeViewItemType.ParentItem:
                    // Creation uses tree_bell_green_empty, the key ResetIcon gives only to a
                    // parent with a non-zero StrategyCount. A parent that is still empty switches
                    // to tree_bell_gray_empty on its first ResetIcon.
                    result.Icon = _icon["tree_bell_green_empty"] as DrawingImage;
                    break;
                case TreeViewItemType.FolderItem:
                    result.Icon = null;
                    break;
                case TreeViewItemType.LeafItem:
                    // A push leaf's icon depends on SubType: PushPhone, PushMSN and PushWhole each
                    // have their own key, and any other subtype gets no icon.
                    if (source.SubType == TreeViewItemSubType.PushPhone)
                    {
                        result.Icon = _icon["ICON_16_PushPhone_On"] as DrawingImage;
                    }
                    else if (source.SubType == TreeViewItemSubType.PushMSN)
                    {
                        result.Icon = _icon["ICON_16_PushMSN_On"] as DrawingImage;
                    }
                    else if (source.SubType == TreeViewItemSubType.PushWhole)
                    {
                        result.Icon = _icon["ICON_16_PushPhoneMSN_On"] as DrawingImage;
                    }
                    else
                    {
                        result.Icon = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// 股票账户创建树形节点
        /// </summary>
        private static void SetTreeItemDataByStockAccount(StrategyTreeItemSource source, StrategyTreeItemData result)
        {
            // Every item of a stock account gets the same icon whatever its ItemType, including
            // RootItem.
            result.Icon = _icon["img_mobile"] as DrawingImage;
        }

        /// <summary>
        /// 期货账户创建树形节点
        /// </summary>
        private static void SetTreeItemDataByFututeAccount(StrategyTreeItemSource source, StrategyTreeItemData result)
        {
            // Same rule and key as stock accounts.
            result.Icon = _icon["img_mobile"] as DrawingImage;
        }

        /// <summary>
        /// 刷新当前节点图片
        /// </summary>
        public static void ResetIcon(StrategyTreeViewItem treeNote)
        {
            //必要的检查
            if (treeNote == null)
            {
                return;
            }
            // Only nodes whose header came from CreateHeaderData are refreshed.
            // treeNote.OriginalSource is read without a check, so it must be set, as Generate
            // does.
            if (!(treeNote.Header is StrategyTreeItemData data))
            {
                return;
            }
            //刷新节点图片
            switch (treeNote.OriginalSource.SystemType)
            {
                case TreeViewSystemType.ExecuteSystem:
                    data.Icon = GetExecuteNoteIcon(treeNote);
                    break;
                case TreeViewSystemType.FavoriteSystem:
                    data.Icon = GetFavoriteNoteIcon(treeNote);
                    break;
                case TreeViewSystemType.ScheduleSystem:
                    data.Icon = GetScheduleNoteIcon(treeNote);
                    break;
                case TreeViewSystemType.PushSystem:
                    data.Icon = GetPhoneNoteIcon(treeNote);
                    break;
                // These systems keep the icon chosen at creation; nothing in their mapping depends
                // on StrategyCount.
                case TreeViewSystemType.UserManage:
                case TreeViewSystemType.SystemManage:
                case TreeViewSystemType.StockAccount:
                case TreeViewSystemType.FututeAccount:
                case TreeViewSystemType.Unknown:
                    break;
            }
        }

        /// <summary>
        /// 刷新当前 收藏 节点图像
        /// </summary>
        private static ImageSource GetFavoriteNoteIcon(StrategyTreeViewItem treeNote)
        {
            // ParentItem example: a StrategyCount of 0 gives tree_favor_gray_empty, and 2 after
            // counting gives tree_favor_green_empty. Every other item type gets null.
            switch (treeNote.OriginalSource.ItemType)
            {
                case TreeViewItemType.RootItem:
                    return null;
                case TreeViewItemType.ParentItem:
                    return treeNote.StrategyCount == 0 ? _icon["tree_favor_gray_empty"] as DrawingImage : _icon["tree_favor_green_empty"] as DrawingImage;
                case TreeViewItemType.FolderItem:
                    return null;
                case TreeViewItemType.LeafItem:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 刷新当前 执行 节点图像
        /// </summary>
        private static ImageSource GetExecuteNoteIcon(StrategyTreeViewItem treeNote)
        {
            // A FolderItem gets null here, so a refresh replaces the folder icon set by
            // SetTreeItemDataByRunning. A LeafItem keeps tree_start_orange_full whatever its
            // count.
            switch (treeNote.OriginalSource.ItemType)
            {
                case TreeViewItemType.RootItem:
                    return null;
                case TreeViewItemType.ParentItem:
                    // Example: a parent whose leaves KeyWordCompare filtered down to 0 shows
                    // tree_start_gray_empty; with 1 or more it shows tree_start_orange_empty.
                    return treeNote.StrategyCount == 0 ? _icon["tree_start_gray_empty"] as DrawingImage : _icon["tree_start_orange_empty"] as DrawingImage;
                case TreeViewItemType.FolderItem:
                    return null;
                case TreeViewItemType.LeafItem:
                    return _icon["tree_start_orange_full"] as DrawingImage;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 刷新当前 定时 节点图像
        /// </summary>
        private static ImageSource GetScheduleNoteIcon(StrategyTreeViewItem treeNote)
        {
            // A schedule FolderItem also gets null here, replacing the on icon it received at
            // creation; only ParentItem switches between the off and on keys by StrategyCount.
            switch (treeNote.OriginalSource.ItemType)
            {
                case TreeViewItemType.RootItem:
                    return null;
                case TreeViewItemType.ParentItem:
                    return treeNote.StrategyCount == 0 ? _icon["Icon_16_schedule_offDrawingImage"] as DrawingImage : _icon["Icon_16_schedule_onDrawingImage"] as DrawingImage;
                case TreeViewItemType.FolderItem:
                    return null;
                case TreeViewItemType.LeafItem:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 刷新当前 推送 节点图像
        /// </summary>
        private static ImageSource GetPhoneNoteIcon(StrategyTreeViewItem treeNote)
        {
            // Only ParentItem keeps an icon: the gray bell at StrategyCount 0, the green bell
            // otherwise. Leaves return null, so a refresh replaces the SubType icon a push leaf
            // got at creation.
            switch (treeNote.OriginalSource.ItemType)
            {
                case TreeViewItemType.RootItem:
                    return null;
                case TreeViewItemType.ParentItem:
                    return treeNote.StrategyCount == 0 ? _icon["tree_bell_gray_empty"] as DrawingImage : _icon["tree_bell_green_empty"] as DrawingImage;
                case TreeViewItemType.FolderItem:
                    return null;
                case TreeViewItemType.LeafItem:
                    return null;
                default:
                    return null;
            }
        }
    }
}
