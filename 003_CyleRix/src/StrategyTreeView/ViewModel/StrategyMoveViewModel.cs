/*
 * Holds the state a move view binds to: a target source, the item being changed, the sequence of
 * items to move, and confirm and cancel commands. All of them are WPF dependency properties that
 * default to null. There is no logic here, so the creator must assign them before they are used.
 */
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using BrideMex.Common.StrategyTreeView;
using CyleRix.StrategyTreeView.Utility;

namespace CyleRix.StrategyTreeView.ViewModel
{
    public class StrategyMoveViewModel : DependencyObject
    {
        /// <summary>
        /// Follows the same registration pattern as the copy view model's TargetSource. It is a
        /// separate property owned by this type, so the two never share values.
        /// </summary>
        public ExportHeaderSource TargetSource
        {
            get { return (ExportHeaderSource)GetValue(TargetSourceProperty); }
            set { SetValue(TargetSourceProperty, value); }
        }

        public static readonly DependencyProperty TargetSourceProperty =
            DependencyProperty.Register("TargetSource", typeof(ExportHeaderSource), typeof(StrategyMoveViewModel), new PropertyMetadata(null));

        public RelayCommand ConfirmCmd
        {
            get { return (RelayCommand)GetValue(ConfirmCmdProperty); }
            set { SetValue(ConfirmCmdProperty, value); }
        }

        public static readonly DependencyProperty ConfirmCmdProperty =
            DependencyProperty.Register("ConfirmCmd", typeof(RelayCommand), typeof(StrategyMoveViewModel), new PropertyMetadata(null));

        public RelayCommand CancelCmd
        {
            get { return (RelayCommand)GetValue(CancelCmdProperty); }
            set { SetValue(CancelCmdProperty, value); }
        }

        public static readonly DependencyProperty CancelCmdProperty =
            DependencyProperty.Register("CancelCmd", typeof(RelayCommand), typeof(StrategyMoveViewModel), new PropertyMetadata(null));

        public StrategyTreeItemSource ModifySource
        {
            get { return (StrategyTreeItemSource)GetValue(ModifySourceProperty); }
            set { SetValue(ModifySourceProperty, value); }
        }

        public static readonly DependencyProperty ModifySourceProperty =
            DependencyProperty.Register("ModifySource", typeof(StrategyTreeItemSource), typeof(StrategyMoveViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Assigning a new sequence raises a change notification. Setting the same reference again
        /// raises nothing. Changes to items inside the same sequence reach bound lists only if the
        /// sequence itself reports collection changes.
        /// </summary>
        public IEnumerable<StrategyTreeItemSource> MoveList
        {
            get { return (IEnumerable<StrategyTreeItemSource>)GetValue(MoveListProperty); }
            set { SetValue(MoveListProperty, value); }
        }

        public static readonly DependencyProperty MoveListProperty =
            DependencyProperty.Register("MoveList", typeof(IEnumerable<StrategyTreeItemSource>), typeof(StrategyMoveViewModel), new PropertyMetadata(null));
    }
}
