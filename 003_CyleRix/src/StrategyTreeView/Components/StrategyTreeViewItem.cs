/*
 * Tree item for the strategy tree that picks the drag cursor from the allowed drop effects and
 * exposes dependency properties for edit visibility, strategy count, multi-selection, drag target,
 * find mode, search mode and selection change. Templates and triggers can bind to these. The
 * constructor hides the edit part, and OriginalSource links the item back to its source object.
 */
using System.Windows;
using System.Windows.Controls;
using BrideMex.Common.StrategyTreeView;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace CyleRix.StrategyTreeView.Components
{
    public class StrategyTreeViewItem : TreeViewItem
    {
        public StrategyTreeViewItem()
        {
            // The edit part starts collapsed and is shown only when IsEdit is set to Visible.
            IsEdit = Visibility.Collapsed;
            this.RequestBringIntoView += StrategyTreeViewItem_RequestBringIntoView;
        }

        /// <summary>
        /// 控制托拽时光标效果的准确性
        /// </summary>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);
            // The checks run in order Scroll, Copy, Move, so combined flags take the first match:
            // Copy|Move shows the cross cursor, Move alone keeps the system's default drag
            // cursors, and no matching effect shows the No cursor.
            if (e.Effects.HasFlag(DragDropEffects.Scroll))
                Mouse.SetCursor(Cursors.Arrow);
            else if (e.Effects.HasFlag(DragDropEffects.Copy))
                Mouse.SetCursor(Cursors.Cross);
            else if (e.Effects.HasFlag(DragDropEffects.Move))
                e.UseDefaultCursors = true;
            else
                Mouse.SetCursor(Cursors.No);
            // GiveFeedback bubbles, so marking it handled stops enclosing tree items from running
            // this override again.
            e.Handled = true;
        }

        /// <summary>
        /// A plain CLR property rather than a dependency property, so it cannot be bound or styled
        /// and raises no change notification.
        /// </summary>
        public StrategyTreeItemSource OriginalSource { get; set; }

        /// <summary>
        /// Each registration below pairs with a CLR wrapper that only calls GetValue or SetValue;
        /// WPF bindings and styles bypass those wrappers, so any logic on change has to go in
        /// property metadata callbacks, not in the setters.
        /// </summary>
        public static readonly DependencyProperty IsEditProperty
            = DependencyProperty.Register("IsEdit", typeof(Visibility), typeof(StrategyTreeViewItem), new PropertyMetadata(null));

        public static readonly DependencyProperty StrategyCountProperty
            = DependencyProperty.Register("StrategyCount", typeof(int), typeof(StrategyTreeViewItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsMultiSelectedProperty
            = DependencyProperty.Register("IsMultiSelected", typeof(bool), typeof(StrategyTreeViewItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsDragTargetProperty
            = DependencyProperty.Register("IsDragTarget", typeof(bool), typeof(StrategyTreeViewItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsFindModeProperty
            = DependencyProperty.Register("IsFindMode", typeof(bool), typeof(StrategyTreeViewItem), new PropertyMetadata(null));

        public static readonly DependencyProperty HasSelectedItemChangedProperty
            = DependencyProperty.Register("HasSelectedItemChanged", typeof(bool), typeof(StrategyTreeViewItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSearchModeProperty
            = DependencyProperty.Register("IsSearchMode", typeof(bool), typeof(StrategyTreeViewItem), new PropertyMetadata(null));

        /// <summary>
        /// Visibility is used here instead of bool, so a template can bind it directly to an
        /// element's Visibility without a converter.
        /// </summary>
        public Visibility IsEdit
        {
            get { return (Visibility)GetValue(IsEditProperty); }
            set { SetValue(IsEditProperty, value); }
        }

        public int StrategyCount
        {
            get { return (int)GetValue(StrategyCountProperty); }
            set { SetValue(StrategyCountProperty, value); }
        }
        public bool IsMultiSelected
        {
            get { return (bool)GetValue(IsMultiSelectedProperty); }
            set { SetValue(IsMultiSelectedProperty, value); }
        }
        public bool IsDragTarget
        {
            get { return (bool)GetValue(IsDragTargetProperty); }
            set { SetValue(IsDragTargetProperty, value); }
        }
        public bool IsFindMode
        {
            get { return (bool)GetValue(IsFindModeProperty); }
            set { SetValue(IsFindModeProperty, value); }
        }
        public bool HasSelectedItemChanged
        {
            get { return (bool)GetValue(HasSelectedItemChangedProperty); }
            set { SetValue(HasSelectedItemChangedProperty, value); }
        }
        public bool IsSearchMode
        {
            get { return (bool)GetValue(IsSearchModeProperty); }
            set { SetValue(IsSearchModeProperty, value); }
        }

        private void StrategyTreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
        }
    }
}
