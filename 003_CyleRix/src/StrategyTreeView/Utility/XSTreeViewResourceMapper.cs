/*
 * Extends ResourceMapper with two lookups over its inherited _dictionary. One reads a single entry
 * by key. The other builds a copy holding the entries whose keys are values of the enum type Tkey.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BrideMex.Common.StrategyTreeView;

namespace CyleRix.StrategyTreeView.Utility
{
    public class XSTreeViewResourceMapper<Tkey, TValue> : ResourceMapper<Tkey, TValue>
    {
        public XSTreeViewResourceMapper(ResourceDictionary resourceDictionary) : base(resourceDictionary)
        {
        }

        public TValue GetContextMenuTemplate(Tkey key)
        {
            // This reads through the _dictionary indexer directly, with no TryGetValue guard.
            return _dictionary[key];
        }

        public IReadOnlyDictionary<Tkey, TValue> GetContextMenuTemplate()
        {
            Dictionary<Tkey, TValue> dict = new Dictionary<Tkey, TValue>();
            // GetEnumValues throws unless Tkey is an enum type. Enum values that have no entry in
            // _dictionary are skipped, so the result holds only mapped keys.
            foreach (Tkey key in typeof(Tkey).GetEnumValues().Cast<Tkey>().ToList())
            {
                TValue value;

                if (_dictionary.TryGetValue(key, out value))
                {
                    dict.Add(key, value);
                }
            }

            return dict;
        }
    }
}
