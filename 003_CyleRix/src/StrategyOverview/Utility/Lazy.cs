/*
 * Small LINQ helpers used by the overview filter and the column service. AnyValueArgs pairs
 * whether a sequence had any elements with a value computed from that sequence. AnyAndValue builds
 * one from plain items; AnyAndLazyValue builds one from Lazy items, reading each Value only as the
 * operator enumerates. Lazy.Create lets the compiler infer the type for a System.Lazy, and Through
 * runs an action on a value and returns it, for inline setup inside expressions.
 */
using System;
using System.Linq;

namespace CyleRix.StrategyOverview.Utility
{
    class AnyValueArgs<T>
    {
        public bool HasAny { get; set; }
        public T Value { get; set; }
    }

    static class Lazy
    {
        public static Lazy<T> Create<T>(Func<T> getter)
            => new Lazy<T>(getter);
    }

    static class LazyExtension
    {
        public static TOut LazyTo<T, TOut>(this System.Collections.Generic.IEnumerable<Lazy<T>> lazyList, Func<System.Collections.Generic.IEnumerable<T>, TOut> listOperator)
        {
            var list = lazyList.Select(i => i.Value);
            return listOperator(list);
        }

        public static AnyValueArgs<TOut> AnyAndValue<T, TOut>(this System.Collections.Generic.IEnumerable<T> list, Func<System.Collections.Generic.IEnumerable<T>, TOut> selectOperator)
            => new AnyValueArgs<TOut>
            {
                HasAny = list.Any(),
                Value = selectOperator(list),
            };

        public static AnyValueArgs<TOut> AnyAndLazyValue<T, TOut>(this System.Collections.Generic.IEnumerable<Lazy<T>> list, Func<System.Collections.Generic.IEnumerable<T>, TOut> selectOperator)
            => new AnyValueArgs<TOut>
            {
                HasAny = list.Any(),
                Value = selectOperator(list.Select(i => i.Value)),
            };

        public static T Through<T>(this T v, Action<T> action)
        {
            action(v);
            return v;
        }
    }
}
