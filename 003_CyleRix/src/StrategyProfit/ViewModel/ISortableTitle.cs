/*
 * Describes a sortable column title with a settable Direction and a command to change it; the
 * generic form adds forward and reverse Comparer<T> for items of type T.
 */
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using BrideMex.Common.Enums;

namespace CyleRix.StrategyProfit.ViewModel
{
    public interface ISortableTitle
    {
        RelayCommand ChangeSortDirectionCommand { get; }
        SortDirection Direction { get; set; }
        string HeaderName { get; }
        bool IsVisible { get; set; }
        string PropertyName { get; }
    }

    public interface ISortableTitle<T> : ISortableTitle
    {
        Comparer<T> Comparer { get; }
        Comparer<T> ReverseComparer { get; }
    }
}
