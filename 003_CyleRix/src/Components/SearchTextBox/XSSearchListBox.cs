using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CyleRix.Components.SearchTextBox
{
    /// <summary>
    /// The drop-down list of the search text box. Its item style picks how entries show: plain,
    /// trimmed text, or with a check box (then several can be selected).
    /// </summary>
    public class XSSearchListBox : ListBox
    {
        public XSSearchListBox(XSSearchListBoxItemStyles style)
        {
            ExtendedStyle = style;
            SelectionMode = style == XSSearchListBoxItemStyles.CheckBoxStyle ? SelectionMode.Multiple : SelectionMode.Single;
            ItemTemplate = CreateTemplate(style);
        }

        /// <summary>
        /// The item style; NormalStyle (0) is the single-select list the arrow keys move through.
        /// </summary>
        public XSSearchListBoxItemStyles ExtendedStyle { get; }

        private static DataTemplate CreateTemplate(XSSearchListBoxItemStyles style)
        {
            FrameworkElementFactory factory;
            if (style == XSSearchListBoxItemStyles.CheckBoxStyle)
            {
                factory = new FrameworkElementFactory(typeof(CheckBox));
                factory.SetBinding(ContentControl.ContentProperty, new Binding());
                factory.SetBinding(ToggleButtonIsChecked, new Binding(nameof(ListBoxItem.IsSelected))
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListBoxItem), 1),
                    Mode = BindingMode.TwoWay
                });
            }
            else
            {
                factory = new FrameworkElementFactory(typeof(TextBlock));
                factory.SetBinding(TextBlock.TextProperty, new Binding());
                if (style == XSSearchListBoxItemStyles.TextTrimmingStyle)
                {
                    factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
                }
            }
            return new DataTemplate { VisualTree = factory };
        }

        private static DependencyProperty ToggleButtonIsChecked
        {
            get { return System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty; }
        }
    }
}
