using System;
using System.Collections.Generic;
using System.Linq;

namespace BrideMex.Utilities.MVVM
{
    /// <summary>
    /// Builds sort rules for rows of T out of small pieces: a property comparison, a group of rows
    /// that sorts before the others, and a rule that finds everything equal.
    /// </summary>
    public class CompareComponentFactory<T>
    {
        /// <summary>
        /// Finds every pair equal.
        /// </summary>
        public Comparer<T> Zero { get; } = Comparer<T>.Create((l, r) => 0);

        public Comparer<T> Property<TProp>(Func<T, TProp> getter)
        {
            return Property(CompareMode.Ascending, getter);
        }

        /// <summary>
        /// Compares the property's values; Descending puts the larger value first.
        /// </summary>
        public Comparer<T> Property<TProp>(CompareMode mode, Func<T, TProp> getter)
        {
            var comparer = Comparer<TProp>.Default;
            return mode == CompareMode.Descending
                ? Comparer<T>.Create((l, r) => comparer.Compare(getter(r), getter(l)))
                : Comparer<T>.Create((l, r) => comparer.Compare(getter(l), getter(r)));
        }

        /// <summary>
        /// Rows for which condition holds come first and are ordered by inGroup; the other rows
        /// are ordered by rest.
        /// </summary>
        public Comparer<T> One(Func<T, bool> condition, IComparer<T> inGroup, IComparer<T> rest)
        {
            return ManyToOne(CompareMode.Descending, new[] { condition }, inGroup, rest);
        }

        /// <summary>
        /// Rows for which any of the conditions holds form one group, ordered by inGroup; the
        /// other rows are ordered by rest. Descending puts the group first, Ascending last.
        /// </summary>
        public Comparer<T> ManyToOne(CompareMode mode, IEnumerable<Func<T, bool>> conditions, IComparer<T> inGroup, IComparer<T> rest)
        {
            var conds = conditions.ToArray();
            Func<T, bool> isMember = i => conds.Any(c => c(i));
            int groupFirst = mode == CompareMode.Descending ? -1 : 1;
            return Comparer<T>.Create((l, r) =>
            {
                bool lIn = isMember(l);
                bool rIn = isMember(r);
                if (lIn && rIn)
                {
                    return inGroup.Compare(l, r);
                }
                if (!lIn && !rIn)
                {
                    return rest.Compare(l, r);
                }
                return lIn ? groupFirst : -groupFirst;
            });
        }
    }
}
