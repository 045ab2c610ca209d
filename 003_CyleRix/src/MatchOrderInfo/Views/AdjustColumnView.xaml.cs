using System.Windows;
using System.Windows.Controls;
using CyleRix.MatchOrderInfo.ViewModels;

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
