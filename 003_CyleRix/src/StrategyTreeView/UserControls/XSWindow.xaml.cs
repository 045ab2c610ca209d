/*
 * Bare window class whose constructor only loads its XAML-defined content.
 */
using System.Windows;




namespace CyleRix.StrategyTreeView.UserControls
{
    /// <summary>
    /// XSWindow.xaml 的互動邏輯
    /// </summary>
    public partial class XSWindow : Window
    {
        public XSWindow()
        {
            InitializeComponent();
        }
    }
}
