/*
 * Holds the state a strategy copy view binds to: a target source, the item being changed, a new
 * name, a position-info flag with its visibility, and confirm and cancel commands. Every value is
 * a WPF dependency property, so bindings see each change. The class has no logic of its own, so
 * whoever creates it must fill in the commands and sources before the view uses them.
 */
using System.Windows;
using GalaSoft.MvvmLight.Command;
using BrideMex.Common.StrategyTreeView;
using CyleRix.StrategyTreeView.Utility;

namespace CyleRix.StrategyTreeView.ViewModel
{
    public class StrategyCopyViewModel : DependencyObject
    {
        /// <summary>
        /// Bindings read and write through GetValue and SetValue on the registered property, not
        /// through this wrapper, so logic added to the getter or setter would not run on binding
        /// updates.
        /// </summary>
        public ExportHeaderSource TargetSource
        {
            get { return (ExportHeaderSource)GetValue(TargetSourceProperty); }
            set { SetValue(TargetSourceProperty, value); }
        }

        /// <summary>
        /// The registered name must match the wrapper's name for XAML bindings to resolve. The
        /// default is null until the owner assigns a source.
        /// </summary>
        public static readonly DependencyProperty TargetSourceProperty =
            DependencyProperty.Register("TargetSource", typeof(ExportHeaderSource), typeof(StrategyCopyViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Stays null unless the creator sets it; nothing here builds the command.
        /// </summary>
        public RelayCommand ConfirmCmd
        {
            get { return (RelayCommand)GetValue(ConfirmCmdProperty); }
            set { SetValue(ConfirmCmdProperty, value); }
        }

        public static readonly DependencyProperty ConfirmCmdProperty =
            DependencyProperty.Register("ConfirmCmd", typeof(RelayCommand), typeof(StrategyCopyViewModel), new PropertyMetadata(null));

        public RelayCommand CancelCmd
        {
            get { return (RelayCommand)GetValue(CancelCmdProperty); }
            set { SetValue(CancelCmdProperty, value); }
        }

        public static readonly DependencyProperty CancelCmdProperty =
            DependencyProperty.Register("CancelCmd", typeof(RelayCommand), typeof(StrategyCopyViewModel), new PropertyMetadata(null));

        public string NewStrategyName
        {
            get { return (string)GetValue(NewStrategyNameProperty); }
            set { SetValue(NewStrategyNameProperty, value); }
        }

        public static readonly DependencyProperty NewStrategyNameProperty =
            DependencyProperty.Register("NewStrategyName", typeof(string), typeof(StrategyCopyViewModel), new PropertyMetadata(null));

        public StrategyTreeItemSource ModifySource
        {
            get { return (StrategyTreeItemSource)GetValue(ModifySourceProperty); }
            set { SetValue(ModifySourceProperty, value); }
        }

        public static readonly DependencyProperty ModifySourceProperty =
            DependencyProperty.Register("ModifySource", typeof(StrategyTreeItemSource), typeof(StrategyCopyViewModel), new PropertyMetadata(null));

        public bool IsCopyPositionInfo
        {
            get { return (bool)GetValue(IsCopyPositionInfoProperty); }
            set { SetValue(IsCopyPositionInfoProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so it starts as false, the default of bool.
        /// </summary>
        public static readonly DependencyProperty IsCopyPositionInfoProperty =
            DependencyProperty.Register("IsCopyPositionInfo", typeof(bool), typeof(StrategyCopyViewModel));

        public Visibility IsCopyPositionInfoShow
        {
            get { return (Visibility)GetValue(IsCopyPositionInfoShowProperty); }
            set { SetValue(IsCopyPositionInfoShowProperty, value); }
        }

        /// <summary>
        /// Without metadata it starts as Visibility.Visible, the enum's zero value, so the option
        /// shows unless the owner hides it.
        /// </summary>
        public static readonly DependencyProperty IsCopyPositionInfoShowProperty =
            DependencyProperty.Register("IsCopyPositionInfoShow", typeof(Visibility), typeof(StrategyCopyViewModel));
    }
}
