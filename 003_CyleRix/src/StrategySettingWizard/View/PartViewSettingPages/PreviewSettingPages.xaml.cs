/*
 * Code-behind for a preview user control; the constructor only loads its XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace CyleRix.StrategySettingWizard.View.PartViewSettingPages
{
    /// <summary>
    /// PreviewSettingPages.xaml 的互動邏輯
    /// </summary>
    public partial class PreviewSettingPages : UserControl
    {
        public PreviewSettingPages()
        {
            InitializeComponent();
        }
    }
}
