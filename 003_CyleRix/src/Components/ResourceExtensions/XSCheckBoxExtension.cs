using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.Components.ResourceExtensions
{
    public class XSCheckBoxExtension
    {
        /// <summary>
        /// This is the default box size for every check box that does not set BoxSize. It is
        /// declared before the registration so its value of 20.0 is already assigned when the
        /// metadata is built.
        /// </summary>
        static double BoxSize = 20.0;

        // Using a DependencyProperty as the backing store for BoxSize. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BoxSizeProperty =
            DependencyProperty.RegisterAttached("BoxSize", typeof(double), typeof(XSCheckBoxExtension), new PropertyMetadata(BoxSize));

        public static double GetBoxSize(DependencyObject obj)
        {
            return (double)obj.GetValue(BoxSizeProperty);
        }

        public static void SetBoxSize(DependencyObject obj, double value)
        {
            obj.SetValue(BoxSizeProperty, value);
        }

        // Using a DependencyProperty as the backing store for UncheckedHoverBrush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty UncheckedHoverBrushProperty =
            DependencyProperty.RegisterAttached("UncheckedHoverBrush", typeof(Brush), typeof(XSCheckBoxExtension), new PropertyMetadata(UncheckedHoverBrush));

        /// <summary>
        /// The unchecked hover brush defaults to null, so no hover brush applies unless one is set
        /// per control or by a style.
        /// </summary>
        static Brush UncheckedHoverBrush = null;

        public static Brush GetUncheckedHoverBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(UncheckedHoverBrushProperty);
        }

        public static void SetUncheckedHoverBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(UncheckedHoverBrushProperty, value);
        }

        // Using a DependencyProperty as the backing store for CheckHoverBrush. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CheckHoverBrushProperty =
            DependencyProperty.RegisterAttached("CheckHoverBrush", typeof(Brush), typeof(XSCheckBoxExtension), new PropertyMetadata(CheckHoverBrush));

        /// <summary>
        /// The checked hover brush also defaults to null. Check boxes without an explicit value get
        /// no checked hover brush.
        /// </summary>
        static Brush CheckHoverBrush = null;

        public static Brush GetCheckHoverBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(CheckHoverBrushProperty);
        }

        public static void SetCheckHoverBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(CheckHoverBrushProperty, value);
        }
    }
}
