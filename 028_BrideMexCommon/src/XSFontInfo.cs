/*
 * Bindable bundle of layout values for one font-size level: font size, tree icon size, item margin
 * and line height. Each is a dependency property, so a view can resize itself by binding to the
 * instance. No default metadata is registered, so unset doubles read 0.0, the margin reads a zero
 * Thickness and the level reads the enum's zero value.
 */
using System.Windows;

namespace BrideMex.Common
{
    using BrideMex.Common.Enums;
    public class XSFontInfo : DependencyObject
    {
        public static readonly DependencyProperty FontSizeTypeProperty = 
            DependencyProperty.Register("FontSizeType",typeof(FontSizeLevel),typeof(XSFontInfo));

        public FontSizeLevel FontSizeType
        {
            get => (FontSizeLevel)GetValue(FontSizeTypeProperty);
            set => SetValue(FontSizeTypeProperty, value);
        }

        public static readonly DependencyProperty FontSizeProperty =
           DependencyProperty.Register("FontSize", typeof(double), typeof(XSFontInfo));

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public static readonly DependencyProperty TreeIconSizeProperty =
           DependencyProperty.Register("TreeIconSize", typeof(double), typeof(XSFontInfo));

        public double TreeIconSize
        {
            get => (double)GetValue(TreeIconSizeProperty);
            set => SetValue(TreeIconSizeProperty, value);
        }

        /// <summary>
        /// Thickness is a struct, so changing one side means assigning a whole new Thickness.
        /// Editing a copy that was read out does not reach the property.
        /// </summary>
        public static readonly DependencyProperty ItemMarginProperty =
           DependencyProperty.Register("ItemMargin", typeof(Thickness), typeof(XSFontInfo));

        public Thickness  ItemMargin
        {
            get => (Thickness)GetValue(ItemMarginProperty);
            set => SetValue(ItemMarginProperty, value);
        }

        public static readonly DependencyProperty LineHeightProperty =
          DependencyProperty.Register("LineHeight", typeof(double), typeof(XSFontInfo));

        public double LineHeight
        {
            get => (double)GetValue(LineHeightProperty);
            set => SetValue(LineHeightProperty, value);
        }
    }
}
