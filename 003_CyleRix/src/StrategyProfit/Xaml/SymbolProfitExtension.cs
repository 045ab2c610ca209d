/*
 * Declares an attached boolean, NotFill, with a default of false. It inherits down the element
 * tree, so setting it on a container gives every descendant the same value unless a descendant
 * sets its own.
 */
using System.Windows;

namespace CyleRix.StrategyProfit.Xaml
{
    public static class SymbolProfitExtension
    {
        private static bool NotFill = false;
        public static readonly DependencyProperty NotFillProperty =
            DependencyProperty.RegisterAttached("NotFill", typeof(bool), typeof(SymbolProfitExtension),
                new FrameworkPropertyMetadata(NotFill) { Inherits = true });
        public static bool GetNotFill(DependencyObject obj)
        {
            return (bool)obj.GetValue(NotFillProperty);
        }
        public static void SetNotFill(DependencyObject obj, bool value)
        {
            obj.SetValue(NotFillProperty, value);
        }
    }
}
