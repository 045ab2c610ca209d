using System;
using System.Reactive.Disposables;

namespace CyleRix.Utility
{
    /// <summary>
    /// A value with its selected and filtered state and their change sequences.
    /// </summary>
    public interface ISelectableItem<T>
    {
        bool IsSelected { get; set; }
        IObservable<bool> IsSelectedNotifySequence { get; }
        bool IsFiltered { get; }
        IObservable<bool> IsFilteredNotifySequence { get; }
        T Value { get; }
        CompositeDisposable Disposer { get; }
    }
}
