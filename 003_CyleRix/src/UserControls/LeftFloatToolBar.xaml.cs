/*
 * Toggles a side panel from a floating toolbar. A button whose CommandParameter is "0" shows or
 * hides ShownControl and the GridSplitter beside it, and collapses or restores the panel's grid
 * column.
 */
using System.Windows;
using System.Windows.Controls;
using CyleRix.Extensions;

namespace CyleRix.UserControls
{
    /// <summary>
    /// LeftFloatToolBar.xaml 的互動邏輯
    /// </summary>
    public partial class LeftFloatToolBar : UserControl
    {
        public FrameworkElement ShownControl { get; set; }
        /// <summary>
        /// Width of column 0 saved at the moment of collapsing. It stays 0 until this handler has
        /// collapsed the panel once.
        /// </summary>
        private double _columnLength;

        public LeftFloatToolBar()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (ShownControl == null || btn == null)
                return;

            if (btn.CommandParameter.ToString() == "0")
            {
                // The code expects the Grid from FindParent to have a GridSplitter at Children[1]
                // and the panel in column 0. Other layouts make these casts or indexes fail.
                Grid grid = ShownControl.FindParent<Grid>() as Grid;
                GridSplitter gsp = grid.Children[1] as GridSplitter;
                ShownControl.Visibility = ShownControl.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                gsp.Visibility = ShownControl.Visibility;

                if (ShownControl.Visibility == Visibility.Collapsed)
                {
                    // ActualWidth is saved before the width is set to 0, so the next toggle can
                    // restore the size the user last had.
                    _columnLength = grid.ColumnDefinitions[0].ActualWidth;
                    grid.ColumnDefinitions[0].Width = new GridLength(0);
                }
                else
                {
                    grid.ColumnDefinitions[0].Width = new GridLength(_columnLength);
                }

            }
        }
    }
}
