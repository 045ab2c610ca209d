/*
 * Lists the splitter orientations, with None fixed at 0 as the default.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyleRix.Components.Splitter
{
    public enum XQSplitterDirection
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2
    }
}
