/*
 * Carries the display data of a tree node header, an icon and a name, as dependency properties so
 * they can be bound; StrategyTreeViewItemFactory creates it and later replaces Icon in place.
 */
using System.Windows;
using System.Windows.Media;
using BrideMex.Common.StrategyTreeView;

namespace CyleRix.StrategyTreeView.Utility
{
    /// <summary>
    /// 节点通用数据
    /// </summary>
    public class StrategyTreeItemData : DependencyObject
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(StrategyTreeItemData));

        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }

        public static readonly DependencyProperty ItemNameProperty =
            DependencyProperty.Register(nameof(ItemName), typeof(string), typeof(StrategyTreeItemData));

        public string ItemName { get => (string)GetValue(ItemNameProperty); set => SetValue(ItemNameProperty, value); }
    }

}
