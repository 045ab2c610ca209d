/*
 * Collects connectable observables and connects them all in one call, the most recently added
 * first, returning one disposable whose disposal ends every connection it made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using BrideMex.Utilities.Performance;

namespace BrideMex.Utilities.MVVM
{
    public class CompositeConnector
    {
        private List<Func<IDisposable>> _list = new List<Func<IDisposable>>();

        public IDisposable Connect()
        {
            var result = new CompositeDisposable();

            // LINQ Reverse walks a copy, so _list keeps its order, and each Connect call connects
            // every entry again.
            foreach (var item in _list.Select(i => i).Reverse())
            {
                item.Invoke().DisposeBy(result);
            }

            return result;
        }

        public void Add<T>(IConnectableObservable<T> connectable)
        {
            _list.Add(() => connectable.Connect());
        }
    }
}
