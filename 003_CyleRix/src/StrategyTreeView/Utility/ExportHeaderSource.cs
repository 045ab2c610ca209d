/*
 * Holds four bindable values for an export header: a strategy tree source item, an export flag, an
 * icon and a child count. Each is a plain WPF dependency property registered without metadata, so
 * nothing in this class reacts to a change, and unset values read as the type defaults: null,
 * false and 0.
 */
using System.Windows;
using System.Windows.Media;
using BrideMex.Common.StrategyTreeView;

namespace CyleRix.StrategyTreeView.Utility
{
    public class ExportHeaderSource : DependencyObject
    {
        #region 【Source】

        public static readonly DependencyProperty StrategyDataProperty = DependencyProperty.Register(nameof(StrategyData), typeof(StrategyTreeItemSource), typeof(ExportHeaderSource));

        public StrategyTreeItemSource StrategyData
        {
            get => (StrategyTreeItemSource)GetValue(StrategyDataProperty);
            set => SetValue(StrategyDataProperty, value);
        }

        public static readonly DependencyProperty IsExportProperty = DependencyProperty.Register(nameof(IsExport), typeof(bool), typeof(ExportHeaderSource));

        public bool IsExport
        {
            get => (bool)GetValue(IsExportProperty);
            set => SetValue(IsExportProperty, value);
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(DrawingImage), typeof(ExportHeaderSource));

        public DrawingImage Icon
        {
            get => (DrawingImage)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// ChildCount is not computed here; whoever fills the header must set it, otherwise it
        /// reads 0.
        /// </summary>
        public static readonly DependencyProperty ChildCountProperty = DependencyProperty.Register(nameof(ChildCount), typeof(int), typeof(ExportHeaderSource));

        public int ChildCount
        {
            get => (int)GetValue(ChildCountProperty);
            set => SetValue(ChildCountProperty, value);
        }
        #endregion

    }
}
