/*
 * Provides ascending and descending IComparer implementations built on IComparable.CompareTo, with
 * shared instances exposed through DJComparer.
 */
using System;
using System.Collections.Generic;

namespace ZentaVio
{
    public class DJComparer<T> where T : IComparable
    {
        public static DJCompare<T> Ascend       = DJSingleton<DJCompare<T>>.Instance();
        public static DJICompare<T> Descend     = DJSingleton<DJICompare<T>>.Instance();  
    }
    /// <summary>
    ///  升序
    /// </summary>
    public class DJCompare<T> : System.Collections.Generic.IComparer<T> where T : IComparable
    {
        public int Compare(T x, T y)
        {
            return x.CompareTo(y);
        }
    }

    /// <summary>
    ///  降序
    /// </summary>
    public class DJICompare<T> : System.Collections.Generic.IComparer<T> where T : IComparable
    {
        public int Compare(T x,T y)
        {
            // Swapping the operands reverses the order: comparing 1 with 2 gives a positive value,
            // so 2 sorts first.
            return y.CompareTo(x);
        }
    }
}
