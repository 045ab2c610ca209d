/*
 * Rx and LINQ helpers for a WPF MVVM layer. They turn INotifyPropertyChanged events,
 * dependency-property changes and Loaded/Unloaded events into observables, and offer operators
 * that gate, pair or filter streams. Several helpers pass a connection or subscription to
 * DisposeBy together with a caller-supplied CompositeDisposable, so its lifetime follows that
 * container. The remaining methods are sequence utilities: repetition, enumeration with an index,
 * enum cycling, reflective property flattening and combinations with repetition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using BrideMex.Utilities.Performance;

namespace BrideMex.Utilities.MVVM
{
    /// <summary>
    ///  Rx 輔助工具
    /// </summary>
    public static class RxUtilityExtensions
    {
        /// <summary>
        /// Adapts a delegate to IEqualityComparer so Rx operators that take a comparer can use it.
        /// GetHashCode ignores CompareFunction and uses obj's own hash, so the two agree only when
        /// values the delegate treats as equal also hash alike.
        /// </summary>
        public class CustomComparer<T> : IEqualityComparer<T>
        {
            public Func<T, T, bool> CompareFunction { get; set; }

            bool IEqualityComparer<T>.Equals(T x, T y)
            {
                return CompareFunction(x, y);
            }

            int IEqualityComparer<T>.GetHashCode(T obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Reads a value only if the sequence emits during Subscribe itself, as Observable.Return
        /// or a BehaviorSubject does. A sequence that emits later leaves valueAssigned false when
        /// it is checked below, and the method throws.
        /// </summary>
        public static T Initial<T>(
            this IObservable<T> sequence)
        {
            var valueAssigned = false;
            var result = default(T);

            IDisposable disposable = Observable.Take(sequence, 1)
                .Subscribe(val =>
                {
                    valueAssigned = true;
                    result = val;
                });

            if (valueAssigned)
            {
                return result;
            }

            throw new InvalidOperationException("此序列無法立即取得初始值");
        }

        /// <summary>
        /// Lets DistinctUntilChanged take a plain equality delegate by wrapping it in
        /// CustomComparer.
        /// </summary>
        public static IObservable<T> DistinctUntilChanged<T>(
            this IObservable<T> sequence,
            Func<T, T, bool> equalFunction)
        {
            return Observable.DistinctUntilChanged(sequence, new CustomComparer<T>
            {
                CompareFunction = equalFunction
            });
        }

        /// <summary>
        /// firstElementGetter runs once per subscription, at subscribe time, not when this method
        /// is called. Its value is merged rather than concatenated, so it is not guaranteed to come
        /// before values that sequence emits during subscription.
        /// </summary>
        public static IObservable<T> StartWith<T>(this IObservable<T> sequence, Func<T> firstElementGetter)
        {
            return Observable.Merge(
                sequence,
                Observable.Return(true).Select(_ => firstElementGetter())
            );
        }

        /// <summary>
        /// Each subscriber gets its own cold first element through Take(1). Everything after the
        /// first element is shared through one published connection, which starts at once. Values
        /// that arrive after the first one but before someone subscribes are not replayed.
        /// </summary>
        public static IObservable<T> PublishExceptInitial<T>(
            this IObservable<T> sequence,
            CompositeDisposable disposer)
        {
            var initial = sequence.Take(1);

            // Connecting subscribes to sequence right away, apart from the per-subscriber
            // subscriptions made for initial, and the connection ends when disposer is disposed.
            var hot = sequence.Skip(1)
                .Publish();
            hot
                .Connect()
                .DisposeBy(disposer);

            return Observable.Merge(hot, initial);
        }

        /// <summary>
        /// Connects immediately and returns the same connectable so calls can be chained. The
        /// connection's lifetime is handed to disposer.
        /// </summary>
        public static IConnectableObservable<T> Connect<T>(this IConnectableObservable<T> hot, CompositeDisposable disposer)
        {
            hot.Connect().DisposeBy(disposer);
            return hot;
        }

        /// <summary>
        /// Concat guarantees the current value is read and emitted first, then one re-read for each
        /// matching PropertyChanged event.
        /// </summary>
        public static IObservable<T> ObservePropertyWithInitial<TThis, T>(
            this TThis obj,
            Func<TThis, T> propertyGetter,
            string propertyName)
            where TThis : INotifyPropertyChanged
        {
            var startup = Observable.Return(true).Select(_ => propertyGetter(obj));
            var inner = obj.ObserveProperty(propertyGetter, propertyName);

            return Observable.Concat(startup, inner);
        }
        /// <summary>
        /// Emits obj at subscription, then again each time propertyName is raised.
        /// </summary>
        public static IObservable<TThis> ObservePropertyWithInitial<TThis>(
           this TThis obj,
           string propertyName)
           where TThis : INotifyPropertyChanged
        {
            var inner = obj.ObserveProperty<TThis>(propertyName);

            return Observable.Concat(Observable.Return(obj), inner);
        }
        /// <summary>
        /// The value comes from calling propertyGetter on obj when the event fires, not from the
        /// event args. Property names must match exactly, so an event raised with a null or empty
        /// name is filtered out.
        /// </summary>
        public static IObservable<T> ObserveProperty<TThis, T>(
            this TThis obj,
            Func<TThis, T> propertyGetter,
            string propertyName)
            where TThis : INotifyPropertyChanged
        {
            var filter = from e in obj.ObserveProperty<TThis>()
                         where e.PropertyName == propertyName
                         select propertyGetter(obj);

            return filter;
        }

        /// <summary>
        /// The name set is built once, when this method is called. Each matching event emits obj
        /// itself, not the property value.
        /// </summary>
        public static IObservable<TThis> ObserveMutipleProperty<TThis>(
            this TThis obj,
            IEnumerable<string> propertyNames)
            where TThis : INotifyPropertyChanged
        {
            var nameSet = new HashSet<string>(propertyNames);
            var filter = from e in obj.ObserveProperty()
                         where nameSet.Contains(e.PropertyName)
                         select obj;

            return filter;
        }

        public static IObservable<TThis> ObserveProperty<TThis>(
            this TThis obj,
            string propertyName)
            where TThis : INotifyPropertyChanged
        {
            var filter = from e in obj.ObserveProperty<TThis>()
                         where e.PropertyName == propertyName
                         select obj;

            return filter;
        }

        /// <summary>
        /// Binds to the event by the name "PropertyChanged" through reflection. Each subscription
        /// adds a handler and disposing it removes that handler.
        /// </summary>
        public static IObservable<PropertyChangedEventArgs> ObserveProperty<TThis>(
            this TThis obj)
            where TThis : INotifyPropertyChanged
        {
            var filter = from i in Observable.FromEventPattern<PropertyChangedEventArgs>(obj, "PropertyChanged")
                         select i.EventArgs;

            return filter;
        }

        /// <summary>
        /// Emits true once on subscribe and once per value change, as a change signal only. The
        /// value-changed handler is attached per subscription and detached when that subscription
        /// is disposed.
        /// </summary>
        public static IObservable<bool> ToObservable(this DependencyObject obj, DependencyProperty property)
        {
            var descriptor = DependencyPropertyDescriptor.FromProperty(property, obj.GetType());
            return Observable.FromEventPattern(
                    h =>
                    {
                        var name = property.Name;
                        descriptor.AddValueChanged(obj, h);
                    },
                    h => { descriptor.RemoveValueChanged(obj, h); })
                .Select(_ => true)
                .StartWith(true);
        }

        public static IObservable<TValue> ToObservable<TValue>(
            this DependencyObject obj,
            DependencyProperty property)
        {
            // Reuses the change signal above and reads the current value through the descriptor on
            // each tick. A value that is not a TValue, including null, becomes default(TValue).
            var observable = obj.ToObservable(property);
            var descriptor = DependencyPropertyDescriptor.FromProperty(property, obj.GetType());
            return observable
                .Select(
                    _ =>
                    {
                        var propertyValue = descriptor.GetValue(obj);
                        if (propertyValue is TValue convertedValue)
                        {
                            return convertedValue;
                        }

                        return default(TValue);
                    });
        }

        /// <summary>
        /// Wraps a typed action as a PropertyChangedCallback. If d is not a TObject or NewValue is
        /// not a TProperty, the call is silently ignored. Because "is" fails on null, setting a
        /// reference-type property to null never reaches the action.
        /// </summary>
        public static PropertyChangedCallback ToCallBack<TObject, TProperty>(
            this Action<TObject, TProperty> action)
            where TObject : DependencyObject
        {
            return (d, e) =>
            {
                if (d is TObject && e.NewValue is TProperty)
                {
                    var obj = d as TObject;
                    var value = (TProperty) e.NewValue;

                    action(obj, value);
                }
            };
        }

        public static IObservable<bool> LoadedUnloadedSequence(
            this FrameworkElement obj)
        {
            // Reports the current IsLoaded state at subscription, then true on each Loaded and
            // false on each Unloaded.
            var mock = Observable.Return(1)
                .Select(_ => obj.IsLoaded);
            var loaded =
                Observable.FromEventPattern(obj, "Loaded")
                    .Select(_ => true);
            var unloaded =
                Observable.FromEventPattern(obj, "Unloaded")
                    .Select(_ => false);

            return Observable.Merge(mock, loaded, unloaded);
        }

        /// <summary>
        /// Keeps the second item of each pair whose flag is true, so (true,a),(false,b),(true,c)
        /// yields a,c. The four overloads differ only in the pair type and in enumerable versus
        /// observable.
        /// </summary>
        public static IEnumerable<T> Filter<T>(
            this IEnumerable<Tuple<bool, T>> flagAndValueSequence)
        {
            return flagAndValueSequence
                .Where(i => i.Item1)
                .Select(i => i.Item2);
        }

        public static IEnumerable<T> Filter<T>(
            this IEnumerable<(bool Item1, T Item2)> flagAndValueSequence)
        {
            return flagAndValueSequence
                .Where(i => i.Item1)
                .Select(i => i.Item2);
        }

        public static IObservable<T> Filter<T>(
            this IObservable<Tuple<bool, T>> flagAndValueSequence)
        {
            return flagAndValueSequence
                .Where(i => i.Item1)
                .Select(i => i.Item2);
        }
        public static IObservable<T> Filter<T>(
            this IObservable<(bool Item1, T Item2)> flagAndValueSequence)
        {
            return flagAndValueSequence
                .Where(i => i.Item1)
                .Select(i => i.Item2);
        }

        /// <summary>
        /// Passes result through only while the mask is true. Each switch to true subscribes to
        /// result again, so a cold result restarts. When the mask is false, result.IgnoreElements()
        /// is subscribed instead, dropping values but still passing on completion and errors.
        /// DistinctUntilChanged keeps a repeated true from causing a resubscription. Mask
        /// true,true,false,true gives three inner subscriptions: result, ignored, result.
        /// </summary>
        public static IObservable<TResult> MaskSelect<TResult>(
            this IObservable<bool> mask,
            IObservable<TResult> result)
        {
            return mask.DistinctUntilChanged()
                .Select(pass => pass ? result : result.IgnoreElements())
                .Switch();
        }

        /// <summary>
        /// Same as MaskSelect with the arguments reversed, for fluent use on the data stream.
        /// </summary>
        public static IObservable<TResult> Masked<TResult>(
            this IObservable<TResult> result,
            IObservable<bool> mask)
        {
            return mask.MaskSelect(result);
        }

        /// <summary>
        /// The seed makes the first pair hold default(TSource) as its previous value. For ints
        /// 1,2,3 the output is (0,1),(1,2),(2,3).
        /// </summary>
        public static IObservable<Tuple<TSource, TSource>> PairWithPrevious<TSource>(
            this IObservable<TSource> source)
        {
            var result = source.Scan(Tuple.Create(default(TSource), default(TSource)),
                (acc, current) => Tuple.Create(acc.Item2, current));

            return result;
        }

        /// <summary>
        /// Forwards every notification from hot to each subscriber, passing it through the trace
        /// delegate first. Disposing the returned subscription disposes the inner one. id is shared
        /// by all subscriptions to the returned observable.
        /// </summary>
        public static IObservable<TSource> Trace<TSource>(this IConnectableObservable<TSource> hot, string name)
        {
            var id = 0;
            return Observable.Create<TSource>(observer =>
            {
                ++id;
                Action<string, object> trace = (m, v) =>
                {
                };
                trace("Subscribe", "");
                var disposable = hot.Subscribe(v =>
                    {
                        trace("OnNext", v);
                        observer.OnNext(v);
                    }, e =>
                    {
                        trace("OnError", "");
                        observer.OnError(e);
                    }, () =>
                    {
                        trace("OnCompleted", "");
                        observer.OnCompleted();
                    })
                    ;
                return () =>
                {
                    trace("Dispose", "");
                    disposable.Dispose();
                };
            });
        }

        /// <summary>
        /// Converts any exception from getter into a false result, with value set to default(T).
        /// </summary>
        private static bool Safe<T>(Func<T> getter, out T value)
        {
            try
            {
                value = getter();
                return true;
            }
            catch (Exception)
            {
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Flattens an object into name/value pairs. A property whose declared type comes from the
        /// same assembly as the object's runtime type is expanded recursively, and any other
        /// property becomes a leaf. Leaf names carry no parent path, and a null nested value
        /// contributes nothing.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, object>> TraverseProperty(this object o)
        {
            if (o == null)
            {
                yield break;
            }

            var type = o.GetType();
            foreach (var prop in type.GetProperties())
            {
                var name = prop.Name;
                if (!Safe(() => prop.GetValue(o), out var value))
                {
                    // The first getter that throws, such as an indexer, ends the scan of this
                    // object's remaining properties, not just that one.
                    break;
                }

                if (prop.PropertyType.Assembly == type.Assembly)
                {
                    foreach (var i in TraverseProperty(value))
                    {
                        yield return i;
                    }
                }
                else
                {
                    yield return new KeyValuePair<string, object>(name, value);
                }
            }
        }

        /// <summary>
        /// Steps to the next value in Enum.GetValues order, which is sorted by underlying value,
        /// and wraps around: with A,B,C, C has index 2 and (2+1)%3 gives 0, so A. A value not
        /// defined in the enum has IndexOf -1 and maps to the first value.
        /// </summary>
        public static T NextEnum<T>(this T src) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException($"Argument {typeof(T).FullName} is not an Enum");
            }

            var Arr = (T[]) Enum.GetValues(src.GetType());
            var j = (Array.IndexOf(Arr, src) + 1) % Arr.Length;
            return Arr.Length == j ? Arr[0] : Arr[j];
        }

        /// <summary>
        ///     映射到布林值
        /// </summary>
        public static IObservable<bool> ToBool<T>(this IObservable<T> obs)
        {
            return obs.Select(_ => true);
        }

        /// <summary>
        /// One shared counter sequence, created on first use. Each enumeration of it starts again
        /// at 0.
        /// </summary>
        private static readonly Lazy<IEnumerable<long>> _infinite =
            new Lazy<IEnumerable<long>>(() => CreateInfinite());

        private static IEnumerable<long> CreateInfinite()
        {
            for (long i = 0;; i++)
            {
                yield return i;
            }
        }

        /// <summary>
        /// Repeats part endlessly, enumerating it afresh on every round. If part is empty,
        /// enumerating the result never yields and never ends.
        /// </summary>
        public static IEnumerable<T> Infinite<T>(this IEnumerable<T> part)
        {
            return _infinite.Value.Select(_ => part).SelectMany(i => i);
        }

        /// <summary>
        /// Each tick pulls the next generated value. The output completes when the generator runs
        /// out or ticks completes. A new enumerator is created for every subscription.
        /// </summary>
        public static IObservable<TOut> ZipEnumerable<T, TOut>(this IObservable<T> ticks,
            IEnumerable<TOut> valueGenerator)
        {
            return Observable.Create<TOut>(obs =>
            {
                var enumerator = valueGenerator.GetEnumerator();
                return ticks.Subscribe(_ =>
                    {
                        if (enumerator.MoveNext())
                        {
                            obs.OnNext(enumerator.Current);
                        }
                        else
                        {
                            obs.OnCompleted();
                        }
                    },
                    () => { obs.OnCompleted(); });
            });
        }

        public static void Foreach<T>(this IEnumerable<T> ienumerable, Action<T> action)
        {
            foreach (var element in ienumerable)
            {
                action(element);
            }
        }

        /// <summary>
        /// The index is zero-based and comes from Select's position counter.
        /// </summary>
        public static void Foreach<T>(this IEnumerable<T> ienumerable, Action<T, int> indexedAction)
        {
            var indexEnumerable = ienumerable.Select((v, i) => Tuple.Create(v, i));

            foreach (var element in indexEnumerable)
            {
                var (v, i) = element;
                indexedAction(v, i);
            }
        }

        /// <summary>
        /// Produces an observable that never emits. Disposing a subscription to it disposes the
        /// given disposable.
        /// </summary>
        private static IObservable<bool> DisposableToSequence(IDisposable disposable)
        {
            return Observable.Create<bool>(_ => disposable);
        }

        /// <summary>
        /// On each new item the previous resource is disposed before Lazy.Value creates the next,
        /// so at most one resource from this sequence is alive at a time. Disposing the returned
        /// container ends the subscription first and then disposes the last resource, in the order
        /// they were added.
        /// </summary>
        public static IDisposable SubscribeWithDisposePrevious<T>(
            this IObservable<Lazy<T>> disposableSequence)
            where T : IDisposable
        {
            var disposer = new CompositeDisposable();

            IDisposable previousDisposer = Disposable.Empty;
            disposableSequence
                .Subscribe(d =>
                {
                    previousDisposer.Dispose();

                    previousDisposer = d.Value;
                })
                .DisposeBy(disposer);


            Disposable.Create(() => { previousDisposer.Dispose(); })
                .DisposeBy(disposer);


            return disposer;
        }

        /// <summary>
        /// disposeSelect is deferred in a Lazy, so it runs only after the previous resource has
        /// been disposed.
        /// </summary>
        public static IDisposable SubscribeWithDisposePrevious<T>(
            this IObservable<T> valueSequence,
            Func<T, IDisposable> disposeSelect)
        {
            return SubscribeWithDisposePrevious(valueSequence.Select(v => new Lazy<IDisposable>(() =>
            {
                return disposeSelect(v);
            })));
        }

        /// <summary>
        /// Builds every sequence of the given length over list, with repetition, giving
        /// Count^length results. For {a,b} with length 2 the results are aa, ab, ba, bb. Recursion
        /// stops only at length 1.
        /// </summary>
        private static IEnumerable<IEnumerable<T>> GetPermutationsWithRept<T>(IEnumerable<T> list, int length)
        {
            if (length == 1) return list.Select(t => new[] {t});
            return GetPermutationsWithRept(list, length - 1)
                .SelectMany(t => list,
                    (t1, t2) => t1.Concat(new[] {t2}));
        }

        /// <summary>
        /// Uses the input's own count as the sequence length, so 3 items give 27 lists. An empty
        /// input gives a single empty list.
        /// </summary>
        public static IEnumerable<IList<T>> AllCombinations<T>(this IList<T> input)
        {
            if (input.Count == 0) return new IList<T>[] { new T[0] };
            return GetPermutationsWithRept(input, input.Count).Select(i => i.ToArray());
        }

        /// <summary>
        /// Returns the same instance, only statically typed as IList&lt;T&gt;.
        /// </summary>
        public static IList<T> ToIList<T>(this IList<T> i)
        {
            return i;
        }

        public delegate bool CurrentToPreviousComparer<T>(T previous, T current);

        public static string Join<T>(this IEnumerable<T> stringList, string separator)
        {
            return string.Join(separator, stringList);
        }

        /// <summary>
        /// Drops an element when equal(last passed element, new element) returns true. Comparison
        /// is against the last element let through, not the immediately preceding one.
        /// </summary>
        public static IObservable<T> WhereWithPrevious<T>(this IObservable<T> sequence,
            CurrentToPreviousComparer<T> equal)
        {
            return sequence.DistinctUntilChanged(new CustomComparer<T>
            {
                CompareFunction = (l, r) => equal(l, r)
            });
        }
    }
}
