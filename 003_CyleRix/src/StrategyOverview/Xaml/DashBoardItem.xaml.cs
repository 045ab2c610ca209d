/*
 * Internal dashboard item contract; Number is text, and IsNoValue is a separate flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.StrategyOverview.Xaml
{
    internal interface IDashBoardItem
    {
        string Number { get; set; }
        string Unit { get; set; }
        Brush TextForeground { get; set; }
        bool IsNoValue { get; set; }
    }
}
