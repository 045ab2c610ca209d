/*
 * Bindable description of one font-size choice, holding its display name, size, family, level and
 * selection flag as WPF dependency properties so a bound view updates when any of them is set. No
 * property is registered with metadata, so an unset value reads as its type's default: null
 * strings, 0.0 size, false selection and the enum's zero value.
 */
using System.Windows;

namespace BrideMex.Common
{
    using  BrideMex.Common.Enums;
    public class FontSliderInfo : DependencyObject
    {
        /// <summary>
        /// Each registered name must match its CLR wrapper's name, because XAML bindings find the
        /// property by that string. Bindings call GetValue and SetValue directly, so logic added to
        /// a wrapper's setter would not run when a binding writes the value.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register(
            "DisplayName",
            typeof(string),
            typeof(FontSliderInfo));
        public string DisplayName
        {
            get => (string)GetValue(DisplayNameProperty);
            set => SetValue(DisplayNameProperty, value);
        }
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register(
            "FontSize",
            typeof(double),
            typeof(FontSliderInfo));
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
          "IsSelected",
          typeof(bool),
          typeof(FontSliderInfo));
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register(
          "FontFamily",
          typeof(string),
          typeof(FontSliderInfo));
        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public static readonly DependencyProperty FontSizeTypeProperty = DependencyProperty.Register(
           "FontSizeType",
           typeof(FontSizeLevel),
           typeof(FontSliderInfo));

        public FontSizeLevel FontSizeType
        {
            get => (FontSizeLevel)GetValue(FontSizeTypeProperty);
            set => SetValue(FontSizeTypeProperty, value);
        }
    }
}
