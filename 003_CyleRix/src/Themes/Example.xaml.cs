using System.Windows;
using System.Windows.Media;
using CyleRix.ViewConfig;

namespace CyleRix.Themes
{
    public class ExampleExtension
    {
        private static Brush CustomProperty = null;
        /// <summary>
        /// The attached property is registered as "SpecialColor" to match its accessors
        /// GetSpecialColor and SetSpecialColor, and its default is the null static field.
        /// </summary>
        public static readonly DependencyProperty SpecialColorProperty = 
            DependencyProperty.RegisterAttached("SpecialColor", typeof(Brush), 
                typeof(ExampleExtension), new PropertyMetadata(CustomProperty));
        
        public static Brush GetSpecialColor(DependencyObject obj)
        {
            return (Brush)obj.GetValue(SpecialColorProperty);
        }

        public static void SetSpecialColor(DependencyObject obj, Brush value)
        {
            obj.SetValue(SpecialColorProperty, value);
        }
    }
}
