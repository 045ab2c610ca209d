/*
 * Code-behind for a tooltip user control; it only loads its XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyleRix.Components.ToolTip
{
    /// <summary>
    /// XSToolTip.xaml 的互動邏輯
    /// </summary>
    public partial class XSToolTip : UserControl
    {
        public XSToolTip()
        {
            InitializeComponent();
        }
    }
}
