/*
 * Attached properties RowsCount and ColumnsCount. Setting either on a Grid replaces its row or
 * column definitions with that many default definitions. Both default to 1, and WPF runs the
 * change callbacks only when the effective value changes. Assigning 1 when no other value was set
 * therefore leaves the grid's own definitions untouched.
 */
using System.Windows;
using System.Windows.Controls;
namespace CyleRix.StrategySettingWizard.Utility
{
    public class GridHelper
    {
        /// <summary>
        /// Registered with a default of 1 and a callback that rebuilds the rows.
        /// </summary>
        public static readonly DependencyProperty RowsCountProperty =
            DependencyProperty.RegisterAttached("RowsCount", typeof(int), typeof(GridHelper),
                new PropertyMetadata(1, RowsCountPropertyChangedCallback));   //附加属性

        public static void SetRowsCount(UIElement element, int value)
        {
            element.SetValue(RowsCountProperty, value);
        }

        public static int GetRowsCount(UIElement element)
        {
            return (int)element.GetValue(RowsCountProperty);
        }

        public static void RowsCountPropertyChangedCallback(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Called when ‘RowsCountProperty’ property changed.
            int rows = System.Convert.ToInt32(e.NewValue);
            // Elements other than Grid are ignored. A count of zero or less leaves the existing
            // rows in place.
            if (sender is Grid && rows > 0)
            {
                var grid = sender as Grid;
                // Existing rows, including any sizes set in XAML, are discarded; new
                // RowDefinitions take the default star height, so the rows share space equally.
                grid.RowDefinitions.Clear();
                for (int i = 0; i < rows; ++i)
                {
                    RowDefinition row = new RowDefinition();
                    grid.RowDefinitions.Add(row);
                }
            }
        }

        /// <summary>
        /// Registered with a default of 1 and a callback that rebuilds the columns.
        /// </summary>
        public static readonly DependencyProperty ColumnsCountProperty =
            DependencyProperty.RegisterAttached("ColumnsCount", typeof(int), typeof(GridHelper),
                new PropertyMetadata(1, ClumnsCountPropertyChangedCallback));   //附加属性

        public static void SetColumnsCount(UIElement element, int value)
        {
            element.SetValue(ColumnsCountProperty, value);
        }

        public static int GetColumnsCount(UIElement element)
        {
            return (int)element.GetValue(ColumnsCountProperty);
        }

        public static void ClumnsCountPropertyChangedCallback(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Called when ‘ColumnsCountProperty’ property changed.
            int cols = System.Convert.ToInt32(e.NewValue);
            // Unlike rows there is no positive check here: zero or a negative count clears all
            // columns and adds none.
            if (sender is Grid)
            {
                var grid = sender as Grid;
                grid.ColumnDefinitions.Clear();
                for (int i = 0; i < cols; ++i)
                {
                    var col = new ColumnDefinition();
                    grid.ColumnDefinitions.Add(col);
                }
            }
        }
    }
}
