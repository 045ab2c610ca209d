/*
 * Defines an attached double property, ExpandIconWidth, that any DependencyObject can carry. It
 * defaults to 16.0 and is read and written through the static Get and Set accessors.
 */
using System.Windows;

using BrideMex.Common.StrategyTreeView;

namespace CyleRix.StrategyTreeView.Utility
{
    public static class TreeViewXamlExtensions
    {
        #region ExpandIconWidth

        /// <summary>
        /// This field must stay above ExpandIconWidthProperty. Static initializers run in textual
        /// order, so declaring it first makes it hold 16.0 when it is passed as the default.
        /// </summary>
        private static double ExpandIconWidth = 16.0;

        /// <summary>
        /// ExpandIconWidth
        /// </summary>
        public static readonly DependencyProperty ExpandIconWidthProperty =
            DependencyProperty.RegisterAttached("ExpandIconWidth", typeof(double), typeof(TreeViewXamlExtensions), new FrameworkPropertyMetadata(ExpandIconWidth));

        public static double GetExpandIconWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(ExpandIconWidthProperty);
        }

        public static void SetExpandIconWidth(DependencyObject obj, double value)
        {
            obj.SetValue(ExpandIconWidthProperty, value);
        }

        #endregion
    }
}
