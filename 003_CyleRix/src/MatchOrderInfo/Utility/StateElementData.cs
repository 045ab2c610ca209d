/*
 * Holds the display name, state-filter value and checked flag of one state filter option as
 * dependency properties, so XAML can bind to them and update them. Registration passes no
 * metadata, so the defaults are null, the enum's default value and false.
 */
using System.Windows;
using CyleRix.MatchOrderInfo.Enums;

namespace CyleRix.MatchOrderInfo.Utility
{
    public class StateElementData : DependencyObject
    {
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName", typeof(string), typeof(StateElementData), null);

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public static readonly DependencyProperty StateTypeProperty =
            DependencyProperty.Register("StateType", typeof(StateFilterEnum), typeof(StateElementData), null);

        public StateFilterEnum StateType
        {
            get { return (StateFilterEnum)GetValue(StateTypeProperty); }
            set { SetValue(StateTypeProperty, value); }
        }

        public static readonly DependencyProperty IsCheckProperty =
            DependencyProperty.Register("IsCheck", typeof(bool), typeof(StateElementData), null);

        public bool IsCheck
        {
            get { return (bool)GetValue(IsCheckProperty); }
            set { SetValue(IsCheckProperty, value); }
        }
    }   
}
