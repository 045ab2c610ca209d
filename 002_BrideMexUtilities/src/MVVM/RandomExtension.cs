/*
 * Random helpers: pick a list element by random index, or build a closure that returns a random
 * member of an enum type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrideMex.Utilities.MVVM
{
    public static class RandomExtension
    {
        public static T RandomPick<T>(this Random r, IList<T> array) {
            var i = r.Next(array.Count);
            return array[i];
        }

        public static Func<T> RandomEnumGenerator<T>(this Random r) where T:struct, IConvertible {
            // Enum values are read once here; each call of the returned closure picks from that
            // array.
            var enumArray = ((IEnumerable<T>)Enum.GetValues(typeof(T))).ToArray();
            return () => r.RandomPick(enumArray);
        }
    }
}
