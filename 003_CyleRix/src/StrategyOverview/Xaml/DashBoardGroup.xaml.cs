/*
 * Internal contract for a dashboard group: settable header text and brush.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyleRix.StrategyOverview.Xaml
{
    internal interface IDashBoardGroup
    {
        string Header { get; set; }
        System.Windows.Media.Brush HeaderBrush { get; set; }
    }
}
