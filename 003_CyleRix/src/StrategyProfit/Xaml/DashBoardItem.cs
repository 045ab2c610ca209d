/*
 * A lookless Control with four dependency properties for one dashboard figure: number text, unit
 * text, a no-value flag and a text brush. It has no logic of its own; its template decides how
 * these show.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.StrategyProfit.Xaml
{
    class DashBoardItem : Control, IDashBoardItem
    {
       
        /// <summary>
        /// Number is a string, not a numeric type, so the item shows the text exactly as supplied,
        /// with any formatting already applied. It defaults to null.
        /// </summary>
        private static string NumberDefaultValue = null;
        public static readonly System.Windows.DependencyProperty NumberProperty =
            System.Windows.DependencyProperty.Register("Number",
                typeof(string),
                typeof(DashBoardItem),
                new System.Windows.PropertyMetadata(NumberDefaultValue));
        /// <summary>
        /// Like the other wrappers here, it only forwards to GetValue and SetValue. Bindings and
        /// styles bypass it, so logic placed in it would not run for them.
        /// </summary>
        public string Number
        {
            get
            {
                return (string)GetValue(NumberProperty);
            }
            set
            {
                SetValue(NumberProperty, value);
            }
        }

        /// <summary>
        /// Unit is also free text with a null default, so the template decides how the unit is
        /// placed or hidden.
        /// </summary>
        private static string UnitDefaultValue = null;
        public static readonly System.Windows.DependencyProperty UnitProperty =
            System.Windows.DependencyProperty.Register("Unit",
                typeof(string),
                typeof(DashBoardItem),
                new System.Windows.PropertyMetadata(UnitDefaultValue));
        public string Unit
        {
            get
            {
                return (string)GetValue(UnitProperty);
            }
            set
            {
                SetValue(UnitProperty, value);
            }
        }

        /// <summary>
        /// The no-value flag defaults to false, so an item counts as having a value unless
        /// IsNoValue is set.
        /// </summary>
        private static bool IsNoValueDefaultValue = false;
        public static readonly System.Windows.DependencyProperty IsNoValueProperty =
            System.Windows.DependencyProperty.Register("IsNoValue",
                typeof(bool),
                typeof(DashBoardItem),
                new System.Windows.PropertyMetadata(IsNoValueDefaultValue));
        public bool IsNoValue
        {
            get
            {
                return (bool)GetValue(IsNoValueProperty);
            }
            set
            {
                SetValue(IsNoValueProperty, value);
            }
        }

        /// <summary>
        /// TextForeground is separate from Control.Foreground and defaults to null. A template
        /// using it has no text brush until one is set or bound.
        /// </summary>
        private static Brush TextForegroundDefaultValue = null;
        public static readonly System.Windows.DependencyProperty TextForegroundProperty =
            System.Windows.DependencyProperty.Register("TextForeground",
                typeof(Brush),
                typeof(DashBoardItem),
                new System.Windows.PropertyMetadata(TextForegroundDefaultValue));
        public Brush TextForeground
        {
            get
            {
                return (Brush)GetValue(TextForegroundProperty);
            }
            set
            {
                SetValue(TextForegroundProperty, value);
            }
        }
    }
}
