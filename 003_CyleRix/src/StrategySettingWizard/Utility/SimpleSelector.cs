/*
 * Selection item types and a view model that holds a list of choices with a selected index.
 * Setting Index raises change notices for SelectedValue and pushes the new value to a sequence.
 * Setting SelectedValue finds the first element matching by comparer. ReplaceError sets or clears
 * one validation message on both properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

using BrideMex.Utilities.MVVM;

namespace CyleRix.StrategySettingWizard.Utility
{
    public class ValueItem<T> : ISelectionItem
    {
        public string DisplayName { set; get; }

        public T Value { set; get; }
    }

    public class UtilityItem<T> : ISelectionItem
    {
        public string DisplayName { set; get; }

        /// <summary>
        /// Returns the value items to use instead.
        /// </summary>
        public delegate IEnumerable<ValueItem<T>> ChangeValueHandler();

        public ChangeValueHandler ChangeValueItems { set; get; }
    }

    /// <summary>
    /// Simpler selector for common binding
    /// 使關聯元件能正確起動/禁用
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SimpleSelectionManager<T> : ValidatedViewModelBase
    {
        private int _index = -1;

        private IList<T> _selections;

        private IComparer<T> _comparer;

        public int Index
        {
            get { return _index; }
            set
            {
                // An index at or beyond the count is ignored. Negative values are stored and read
                // back as no selection.
                if (Selections.Count() <= value)
                {
                    return;
                }

                if (Set(ref _index, value))
                {
                    RaisePropertyChanged(() => SelectedValue);
                    _selectedValueChangedSequence.OnNext(SelectedValue);
                }
            }
        }

        public T SelectedValue
        {
            get
            {
                if (Index >= 0)
                {
                    return _selections[Index];
                }
                return default(T);
            }
            set
            {
                // Counts the leading non-matches. For [a, b, c], value b gives 1 and value z gives
                // 3, which becomes -1. With duplicates the first match wins.
                int findIndex = Selections.
                        Select(i => _comparer.Compare(i, value) == 0).
                        TakeWhile(cond => !cond).
                        Count();

                Index = findIndex >= Selections.Count() ? -1 : findIndex;
            }
        }

        public IEnumerable<T> Selections
        {
            get { return _selections; }
            set
            {
                // Writing _index directly bypasses the Index setter, so no SelectedValue notice or
                // sequence emission follows.
                _index = -1;
                // The input is copied into an array, so later changes to the caller's collection
                // are not seen.
                _selections = value.ToArray();
                RaisePropertyChanged(
                    nameof(Selections)); // 目前用來通知ComboBox重新刷新SelectedItem
            }
        }


        Subject<T> _selectedValueChangedSequence = new Subject<T>();
        public IObservable<T> SelectedValueSequence {
            get
            {
                // Prefixes the change stream with the current SelectedValue, so subscribers also
                // receive the present selection.
                return _selectedValueChangedSequence.
                    StartWith(() => SelectedValue);
            }
        }

        public SimpleSelectionManager(IComparer<T> comparer = null)
        {
            // With no comparer, Comparer<T>.Default decides equality in the SelectedValue setter.
            _comparer = comparer ?? Comparer<T>.Default;
        }

        public void ReplaceError(string error)
        {
            bool isEmpty = string.IsNullOrEmpty(error);
            string[] propertyNames = new[] { "Index", "SelectedValue" };

            // A null or empty error clears both properties; any other text is added to both.
            if (isEmpty)
            {
                foreach (string propertyName in propertyNames)
                {
                    RemoveErrors(propertyName);
                }
            }
            else
            {
                foreach (string propertyName in propertyNames)
                {
                    AddError(error, propertyName);
                }
            }

            // Raising Index makes bound controls re-query its errors.
            RaisePropertyChanged(() => Index);
        }
    }
}
