/*
 * Internal dashboard group contract: settable header text and header brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.StrategyProfit.View
{
    internal interface IDashBoardGroup
    {
        string Header { get; set; }

        Brush HeaderBrush { get; set; }
    }
}
