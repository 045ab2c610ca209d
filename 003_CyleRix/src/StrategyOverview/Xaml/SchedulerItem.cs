/*
 * Declares a WPF control whose only own dependency property, TextStyle, holds a Style with a null
 * default, so XAML can attach a text style to the control.
 */
using System.Windows;
using System.Windows.Controls;
using CyleRix.StrategySettingWizard;

namespace CyleRix.StrategyOverview.Xaml
{
    class SchedulerItem : Control
    {
        public Style TextStyle
        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }

        static Style TextStyleDefault = default;
        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register(nameof(TextStyle), typeof(Style), typeof(SchedulerItem), new PropertyMetadata(TextStyleDefault));


    }
}
