/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyleRix.MatchOrderInfo.Views
{
    /// <summary>
    /// AdjustColumnView.xaml 的互動邏輯
    /// </summary>
    public partial class AdjustColumnView : UserControl
    {
        public AdjustColumnView()
        {
            InitializeComponent();
        }

    }
}
