/*
 * Builds a typed lookup from a WPF ResourceDictionary once, at construction, keeping only entries
 * whose key is a Tkey and whose value is a TValue. Later reads use that snapshot, not the resource
 * dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CyleRix.StrategyTreeView.Utility
{
    public class ResourceMapper<Tkey, TValue>
    {
        /// <summary>
        /// Key : 资源访问Key
        /// Value : 资源
        /// </summary>
        protected Dictionary<Tkey, TValue> _dictionary;

        /// <summary>
        /// 初始化时候读取字典
        /// </summary>
        public ResourceMapper(ResourceDictionary resourceDictionary)
        {
            _dictionary = Convert(resourceDictionary).ToDictionary(i => i.Key, i => i.Value);
        }

        /// <summary>
        /// 字典转换
        /// </summary>
        /// <param name="resourceDictionary"></param>
        /// <returns></returns>
        private IEnumerable<KeyValuePair<Tkey, TValue>> Convert(ResourceDictionary resourceDictionary)
        {
            // Runs lazily and is consumed once, by ToDictionary in the constructor; entries of
            // other types, including null values, are skipped silently.
            var enumerator = resourceDictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!(enumerator.Current is DictionaryEntry current))
                {
                    continue;
                }
                if (!(current.Key is Tkey) || !(current.Value is TValue))
                {
                    continue;
                }
                Tkey key = (Tkey)current.Key;
                TValue value = (TValue)current.Value;
                yield return new KeyValuePair<Tkey, TValue>(key, value);
            }
        }

        /// <summary>
        /// 获取指定KEY 的 资源
        /// </summary>
        public TValue Get(Tkey key)
        {
            // A key that is missing from the snapshot throws KeyNotFoundException.
            return _dictionary[key];
        }

        /// <summary>
        /// 获取映射字典
        /// </summary>
        /// <returns></returns>
        public Dictionary<Tkey, TValue> ToDictionary()
        {
            // Returns a new dictionary holding the same entries, so callers can add or remove keys
            // without changing the mapper.
            return new Dictionary<Tkey, TValue>(_dictionary);
        }
    }
}
