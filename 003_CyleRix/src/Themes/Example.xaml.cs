using System.Windows;
using System.Windows.Media;
using CyleRix.ViewConfig;

namespace CyleRix.Themes
{
    public class ExampleExtension
    {
        private static System.Drawing.Brush CustomProperty = null;
        /// <summary>
        /// The attached property is registered as "SpecialColor" to match its accessors
        /// GetSpecialColor and SetSpecialColor, and its default is the null static field.
        /// </summary>
        public static readonly DependencyProperty SpecialColorProperty = 
            DependencyProperty.RegisterAttached("SpecialColor", typeof(System.Drawing.Brush), 
                typeof(ExampleExtension), new PropertyMetadata(CustomProperty));
        
        public static System.Drawing.Brush GetSpecialColor(DependencyObject obj)
        {
            return (System.Drawing.Brush)obj.GetValue(SpecialColorProperty);
        }

        public static void SetSpecialColor(DependencyObject obj, System.Drawing.Brush value)
        {
            obj.SetValue(SpecialColorProperty, value);
        }
    }
}
