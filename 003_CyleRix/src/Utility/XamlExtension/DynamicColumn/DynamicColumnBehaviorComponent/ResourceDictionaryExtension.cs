/*
 * Extension helpers that pull values of one reference type out of a WPF ResourceDictionary, plus a
 * private walker over a dictionary and its merged dictionaries.
 */
namespace CyleRix.Utility.XamlExtension.DynamicColumn.DynamicColumnBehaviorComponent
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public static class ResourceDictionaryExtension
    {
        /// <summary>
        /// Yields the given dictionary first, then recurses depth-first through each merged
        /// dictionary, in MergedDictionaries order.
        /// </summary>
        private static IEnumerable<ResourceDictionary> ExpandDictionary(ResourceDictionary dictionary)
        {
            yield return dictionary;

            var mergedDictionaries = dictionary.MergedDictionaries;

            foreach (var d in mergedDictionaries.SelectMany(ExpandDictionary))
            {
                yield return d;
            }
        }

        /// <summary>
        /// Walks dictionary.Values lazily, dropping null entries and any value that is not a T, so
        /// mixed resources yield only the matching ones.
        /// </summary>
        public static IEnumerable<T> RetrieveValues<T>(this ResourceDictionary dictionary) where T : class
        {
            foreach (var e in dictionary.Values)
            {
                if(e != null)
                {
                    var result = e as T;

                    if(result != null)
                    {
                        yield return result;
                    }
                }
            }
        }
    }
}
