using System;
using System.Collections.Generic;

namespace CyleRix.Utility.XamlExtension.ComboCheckedSelectAll
{
    /// <summary>
    /// An entry of a multi-select list; one entry may stand for "select all".
    /// </summary>
    public interface IItem
    {
        bool IsSelectAll { get; }
        object Value { get; }
    }

    /// <summary>
    /// The list a select-all strategy works on: its items, the selected items and a way to
    /// change the selection.
    /// </summary>
    public interface ISelectAllContainer<T>
    {
        IObservable<IList<T>> ItemListSequence { get; }
        IObservable<IList<T>> SelectedItemsSequence { get; }
        void ChangeItems(IList<T> items);
    }

    public interface ISelectAllStrategy<T>
    {
        IDisposable Handle(ISelectAllContainer<T> container);
    }
}
