/*
 * Declares a non-inheriting attached boolean, UseLineBreak, with a default of false and the static
 * get and set accessors that XAML needs.
 */
using System.Windows;

namespace CyleRix.StrategyProfit.Xaml
{
    internal static class SortableTitleExtension
    {
        private static bool UseLineBreak = false;
        public static readonly DependencyProperty UseLineBreakProperty =
            DependencyProperty.RegisterAttached("UseLineBreak", typeof(bool), typeof(SortableTitleExtension),
                // Update column header but not inherits to data cell.
                new PropertyMetadata(UseLineBreak));

        /// <summary>
        /// GetValue is called directly on obj, so a null obj throws NullReferenceException.
        /// </summary>
        public static bool GetUseLineBreak(DependencyObject obj)
        {
            return (bool)obj.GetValue(UseLineBreakProperty);
        }
        public static void SetUseLineBreak(DependencyObject obj, bool value)
        {
            obj.SetValue(UseLineBreakProperty, value);
        }
    }
}
