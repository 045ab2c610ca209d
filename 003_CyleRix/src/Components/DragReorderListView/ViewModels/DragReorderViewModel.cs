/*
 * Wraps a DragReorderListViewModel in an outer view model and exposes it through a settable
 * property assigned in the constructor; it adds no state or behavior of its own.
 */
using GalaSoft.MvvmLight;
using System.Reactive;
using System.Reactive.Linq;
using BrideMex.Utilities.MVVM;
using CyleRix.Components.DragReorderListView.Commands;

namespace CyleRix.Components.DragReorderListView.ViewModels
{
    public class DragReorderViewModel : ViewModelBase
    {
        public DragReorderListViewModel DragReorderListViewModel { get; set; }

        public DragReorderViewModel(DragReorderListViewModel dragReorderListViewModel)
        {
            DragReorderListViewModel = dragReorderListViewModel;
        }
    }
}
