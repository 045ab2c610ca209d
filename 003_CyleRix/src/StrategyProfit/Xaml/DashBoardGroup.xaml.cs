/*
 * Internal dashboard group contract with settable header text and brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.StrategyProfit.Xaml
{
    internal interface IDashBoardGroup
    {
        string Header { get; set; }

        Brush HeaderBrush { get; set; }
    }
}
