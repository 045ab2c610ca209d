/*
 * Internal dashboard item contract; Number and Unit are text, and IsNoValue is separate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.StrategyProfit.Xaml
{
    internal interface IDashBoardItem
    {
        string Number { get; set; }
        string Unit { get; set; }
        Brush TextForeground { get; set; }
        bool IsNoValue { get; set; }
    }
}
