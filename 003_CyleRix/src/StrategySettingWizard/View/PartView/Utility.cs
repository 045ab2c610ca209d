/*
 * Measures how far below origin a control's top-left corner sits, as a vertical distance in
 * origin's coordinates.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyleRix.StrategySettingWizard.View.PartView
{
    class Utility
    {
        public static double GetVerticalOffset(Control target, Control origin)
        {
            return target.TranslatePoint(new Point(), origin).Y;
        }
    }
}
