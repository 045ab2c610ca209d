using System;
using System.Collections.Generic;
using System.Linq;

namespace BrideMex.Utilities.MVVM
{
    public static class ComparerUtility
    {
        /// <summary>
        /// Applies comparers in order, and the first non-zero result decides. An empty chain treats
        /// everything as equal.
        /// </summary>
        public static Comparer<T> ToComparer<T>(this IEnumerable<Func<T, T, int>> condChain)
        {
            // Snapshot so later changes to the source chain have no effect.
            var condChainArray = condChain.ToArray();
            return Comparer<T>.Create((l, r) =>
            {
                foreach (var comparer in condChainArray)
                {
                    var result = comparer(l, r);
                    if (result != 0)
                    {
                        return result;
                    }
                }

                return 0;
            });
        }

        /// <summary>
        ///     Makes a comparer from this one that reverses the comparison.
        /// </summary>
        /// <typeparam name="T">Type that the comparer works</typeparam>
        /// <param name="comparer">The comparer that is being modified on</param>
        /// <returns>A reversed comparer</returns>
        public static Comparer<T> Reverse<T>(this Comparer<T> comparer)
        {
            // Negation overflows if the inner comparer returns int.MinValue.
            return Comparer<T>.Create((l, r) => -comparer.Compare(l, r));
        }

        public static Func<T, T, int> Reverse<T>(this Func<T, T, int> compare)
        {
            return (l, r) => -compare(l, r);
        }

        public static int CompareWith<T, TComparable>(this T left, T right, Func<T, TComparable> propGetter)
            where TComparable : IComparable<TComparable>
        {
            var leftV = propGetter(left);
            var rightV = propGetter(right);
            // Compares left to right, which gives ascending order. For values 1 and 2 it returns
            // negative.
            return leftV.CompareTo(rightV);
        }
    }
}
