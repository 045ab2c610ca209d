/*
 * Declares a HoverBrush attached property that styles and templates can set and read on any
 * element through GetHoverBrush and SetHoverBrush. Its default value is null, because the metadata
 * takes the static HoverBrush field, which is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrideMex.Common;
using JalriLia;

namespace CyleRix.Components.ResourceExtensions
{
    class XSButtonExtension
    {
        // Using a DependencyProperty as the backing store for HoverBrush. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HoverBrushProperty =
            DependencyProperty.RegisterAttached("HoverBrush", typeof(Brush), typeof(XSButtonExtension), new PropertyMetadata(HoverBrush));

        static Brush HoverBrush = null;

        public static Brush GetHoverBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(HoverBrushProperty);
        }

        public static void SetHoverBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(HoverBrushProperty, value);
        }
    }
}
