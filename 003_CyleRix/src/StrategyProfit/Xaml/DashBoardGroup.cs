/*
 * An ItemsControl that adds two dependency properties, header text and a header brush, so styles,
 * templates and bindings can give a group its title and colour.
 */
using System.Windows.Controls;
using System.Windows.Media;



namespace CyleRix.StrategyProfit.Xaml
{
    class DashBoardGroup : ItemsControl, IDashBoardGroup
    {
        /// <summary>
        /// The default header is an empty string, not null, so a template binding to it shows no
        /// text when Header is never set.
        /// </summary>
        private static string HeaderDefaultValue = "";
        public static readonly System.Windows.DependencyProperty HeaderProperty =
            System.Windows.DependencyProperty.Register("Header",
                typeof(string),
                typeof(DashBoardGroup),
                new System.Windows.PropertyMetadata(HeaderDefaultValue));
        /// <summary>
        /// The CLR wrapper only forwards to GetValue and SetValue. XAML bindings go through the
        /// dependency property directly, so code added here would not run on binding.
        /// </summary>
        public string Header
        {
            get
            {
                return (string)GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        /// <summary>
        /// HeaderBrush defaults to null, so no header brush is applied until one is set.
        /// </summary>
        private static Brush HeaderBrushDefaultValue = null;
        public static readonly System.Windows.DependencyProperty HeaderBrushProperty =
            System.Windows.DependencyProperty.Register("HeaderBrush",
                typeof(Brush),
                typeof(DashBoardGroup),
                new System.Windows.PropertyMetadata(HeaderBrushDefaultValue));
        public Brush HeaderBrush
        {
            get
            {
                return (Brush)GetValue(HeaderBrushProperty);
            }
            set
            {
                SetValue(HeaderBrushProperty, value);
            }
        }

    }
}
