/*
 * Maps tree item types and system types to DrawingImage icons, looked up by key in one static
 * resource dictionary. That dictionary is loaded from the TreeNode.xaml resource when the class is
 * first used, and both type-based lookups go through GetIconByName.
 */
using System;
using System.Windows;
using System.Windows.Media;
using BrideMex.Common.StrategyTreeView;

namespace CyleRix.StrategyTreeView.Utility
{
    public class IconManage
    {
        //ICON源（在ui进程端init）
        private static ResourceDictionary _icon = new ResourceDictionary
        {
            Source = new Uri("/CyleRix;component/Resource/TreeNode.xaml", UriKind.RelativeOrAbsolute)
        };

        /// <summary>
        /// The as-cast yields null when the entry is not a DrawingImage, so callers must expect a
        /// null icon.
        /// </summary>
        public static DrawingImage GetIconByName(string imgName) => _icon[imgName] as DrawingImage;

        /// <summary>
        /// Only FolderItem and LeafItem get an icon; any other item type, such as RootItem or
        /// ParentItem, returns null.
        /// </summary>
        public static DrawingImage GetIconByItemType(TreeViewItemType type)
        {
            DrawingImage result = null;
            switch (type)
            {
                case TreeViewItemType.FolderItem:
                    result = GetIconByName("tree_folder_blue_gray");
                    break;
                case TreeViewItemType.LeafItem:
                    result = GetIconByName("img_checkbox");
                    break;
                default:
                    result = null;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Four system types have icons, and UserManage shares the folder key used for FolderItem
        /// above; every other system type returns null.
        /// </summary>
        public static DrawingImage GetIconBySystemType(TreeViewSystemType type)
        {
            DrawingImage result = null;
            switch (type)
            {
                case TreeViewSystemType.ExecuteSystem:
                    result = GetIconByName("tree_start_gray_empty");
                    break;
                case TreeViewSystemType.ScheduleSystem:
                    result = GetIconByName("Icon_16_schedule_offDrawingImage");
                    break;
                case TreeViewSystemType.UserManage:
                    result = GetIconByName("tree_folder_blue_gray");
                    break;
                case TreeViewSystemType.FavoriteSystem:
                    result = GetIconByName("tree_favor_gray_empty");
                    break;
                default:
                    result = null;
                    break;
            }
            return result;
        }

    }
}
