using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.StrategySettingWizard.View.Component
{
    /// <summary>
    /// A button showing an icon (a geometry) before its text; used for the edit and refresh
    /// buttons of the custom position preview.
    /// </summary>
    public class IconTextButton : Button
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(Geometry), typeof(IconTextButton), new PropertyMetadata(null));

        public Geometry Icon
        {
            get { return (Geometry)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
