/*
 * Exposes the strategy name, account, run state, status text, execute command and two layout flags
 * as WPF dependency properties, so views can bind to them with change notification. The class
 * holds no logic of its own, and every property is read and written through GetValue and SetValue.
 * Because the class derives from DependencyObject, it must be used on the thread that created it.
 * No defaults are registered, so the strings and the command start as null, the two flags start as
 * false, and ExecuteState starts as the default value of StrategyState.
 */
using System.Windows;
using System.Windows.Input;
using BrideMex.Common;
using BrideMex.Common.Enums;

namespace CyleRix.ViewModel
{
    public class TradeInformationViewModel : DependencyObject
    {
        #region Dependency Propeties
        /// <summary>
        /// Registered with nameof, so renaming the property keeps the registration name in step.
        /// </summary>
        public static readonly DependencyProperty AccountNameProperty = DependencyProperty.Register(nameof(AccountName), typeof(string), typeof(TradeInformationViewModel));

        public string AccountName
        {
            get { return (string)GetValue(AccountNameProperty); }
            set { SetValue(AccountNameProperty, value); }
        }


        /// <summary>
        /// The value is held as the StrategyState enum itself; any text form for display goes in
        /// RunStatusDisplay.
        /// </summary>
        public static readonly DependencyProperty ExecuteStateProperty = DependencyProperty.Register(nameof(ExecuteState), typeof(StrategyState), typeof(TradeInformationViewModel));

        public StrategyState ExecuteState
        {
            get { return (StrategyState)GetValue(ExecuteStateProperty); }
            set { SetValue(ExecuteStateProperty, value); }
        }


        public static readonly DependencyProperty RunStatusDisplayProperty = DependencyProperty.Register(nameof(RunStatusDisplay), typeof(string), typeof(TradeInformationViewModel));

        public string RunStatusDisplay
        {
            get { return (string)GetValue(RunStatusDisplayProperty); }
            set { SetValue(RunStatusDisplayProperty, value); }
        }


        /// <summary>
        /// Any ICommand can be assigned here; the class never calls it itself.
        /// </summary>
        public static readonly DependencyProperty ExecuteCommandProperty = DependencyProperty.Register(nameof(ExecuteCommand), typeof(ICommand), typeof(TradeInformationViewModel));

        public ICommand ExecuteCommand
        {
            get { return (ICommand)GetValue(ExecuteCommandProperty); }
            set { SetValue(ExecuteCommandProperty, value); }
        }

        public static readonly DependencyProperty StrategyNameProperty = DependencyProperty.Register(nameof(StrategyName), typeof(string), typeof(TradeInformationViewModel));

        public string StrategyName
        {
            get { return (string)GetValue(StrategyNameProperty); }
            set { SetValue(StrategyNameProperty, value); }
        }

        /// <summary>
        /// A plain bool flag with no coercion or change callback, starting as false.
        /// </summary>
        public static readonly DependencyProperty IsSmallProperty = DependencyProperty.Register(nameof(IsSmall), typeof(bool), typeof(TradeInformationViewModel));

        public bool IsSmall
        {
            get { return (bool)GetValue(IsSmallProperty); }
            set { SetValue(IsSmallProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dropdown is showing
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(TradeInformationViewModel));

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        #endregion

    }
}
