/*
 * Provides an Rx extension that turns a sequence of items-source values into a sequence of their
 * current contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Xceed.Wpf.Toolkit;
using BrideMex.Utilities.MVVM;
using CyleRix.Utility.XamlExtension.ComboCheckedSelectAll;

namespace CyleRix.Utility.XamlExtension
{
    internal static class SelectAllExtension
    {
        /// <summary>
        /// Turns each items-source value into a sequence of its current contents. An observable
        /// collection emits again on each CollectionChanged. Any value that is not an
        /// IList, null included, becomes one empty list.
        /// </summary>
        public static IObservable<IList<object>> FromItemsSource(this IObservable<object> itemsSourceSequence)
        {
            // Switch follows only the newest value, so changes to a previous collection stop being
            // reported once a new one arrives.
            return itemsSourceSequence.Select(raw =>
            {
                if (raw is IList list)
                {
                    if (raw is INotifyCollectionChanged obserableList)
                    {
                        // Return emits the current contents at once; the event sequence adds one
                        // emission for each later change.
                        return Observable.Merge(
                            Observable.FromEventPattern(obserableList, "CollectionChanged").Select(_ => true),
                            Observable.Return(true))
                            .Select(_ => raw as IList<object> ?? list.Cast<object>().ToList());
                    }
                    else
                    {
                        var sourceList = raw as IList<object> ?? list.Cast<object>().ToList();
                        return Observable.Return(sourceList);
                    }
                }
                else
                {
                    return Observable.Return(new object[] { });
                }
            })
            .Switch();
        }
    }
}
