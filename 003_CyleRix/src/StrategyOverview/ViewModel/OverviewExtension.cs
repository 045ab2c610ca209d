/*
 * Compares two reference values, returning 0 (treated as equal) when either one is null.
 */
using System;

namespace CyleRix.StrategyOverview.ViewModel
{
    static class OverviewExtension
    {
        public static int SafeCompare<T>(this T l, T r)
            where T : class, IComparable
            => l == null || r == null
                ? 0
                : l.CompareTo(r);
    }
}
