/*
 * A list-row control that shows its check box while the mouse is over it or while it is checked.
 * Select and Unselect set the checked state, the check box visibility and a light grey or white
 * background together, so these three stay consistent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CyleRix.Components.SelecterItem
{
    /// <summary>
    /// XSSelecterItem.xaml 的互動邏輯
    /// </summary>
    public partial class XSSelecterItem : UserControl
    {
        /// <summary>
        /// Parsed once per instance. Select and Unselect wrap the colours in a new SolidColorBrush
        /// on every call.
        /// </summary>
        private readonly Color _selectedBackground = (Color)ColorConverter.ConvertFromString("#f2f2f2");
        private readonly Color _unSelectedBackground = (Color)ColorConverter.ConvertFromString("#ffffff");

        public XSSelecterItem()
        {
            this.InitializeComponent();
        }

        private void XSRowItemSelecter_MouseEnter(object sender, MouseEventArgs e)
        {
            // Does nothing if the check box is already shown or checked, so hovering never changes
            // a selected row.
            if (ItemChecker.Visibility == Visibility.Visible || ItemChecker.IsChecked == true)
            {
                return;
            }

            ItemChecker.Visibility = Visibility.Visible;
        }

        private void XSRowItemSelecter_MouseLeave(object sender, MouseEventArgs e)
        {
            // Opacity is reset to 1 before the early return, so it is restored even for checked
            // rows.
            this.Opacity = 1F;

            // A checked row keeps its check box visible after the mouse leaves. Only unchecked
            // rows hide it again.
            if (ItemChecker.Visibility == Visibility.Hidden || ItemChecker.IsChecked == true)
            {
                return;
            }

            ItemChecker.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Sets the checked state together with visibility and background, because the hover
        /// handlers read IsChecked to decide whether to hide the box.
        /// </summary>
        public void Select()
        {
            ItemChecker.IsChecked = true;
            ItemChecker.Visibility = Visibility.Visible;
            base.Background = new SolidColorBrush(this._selectedBackground);
        }

        public void Unselect()
        {
            ItemChecker.IsChecked = false;
            ItemChecker.Visibility = Visibility.Hidden;
            base.Background = new SolidColorBrush(this._unSelectedBackground);
        }
    }
}
