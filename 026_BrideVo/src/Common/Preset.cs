/*
 * Loads the preset list of reference stock IDs from an XML resource embedded in the assembly and
 * keeps only those with a compiled script database on disk. Items stay in the order they were
 * created, which is the order of the XML groups, because each PresetItem takes a rising number
 * when it is built and a comparer sorts on that number. Lookups by ID ignore case and scan the set
 * one item at a time; GetUserLevel uses them to sort an ID into none, preset or user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using BrideVo.Util;

namespace BrideVo.Common
{
    public sealed class Preset
    {
        /// <summary>
        /// Sorted by PresetItem.Index, so enumeration follows creation order rather than ID or
        /// name.
        /// </summary>
        public ISet<PresetItem> Items { get; private set; } = new SortedSet<PresetItem>(new PresetItemComparer());

        public Preset(GlobalConfig config)
        {
            var stream = default(Stream);
            var filePath = GlobalConfig.XSFolder + config.UserDataDir + @"Preset.xml";

            // The list always comes from the embedded default resource; the using block disposes
            // the stream once parsing ends.
            stream = BrideVo.Util.Utils.GetManifestResourceStream(@"BrideVo.Resources.Default.Preset.xml");

            using (stream)
            {
                var xa = XDocument.Load(stream);
                // Each Group element needs an ID attribute. Groups sharing an ID, ignoring case,
                // merge into one item named from the first of them; blank IDs are dropped, and so
                // is any item whose Existed check fails.
                var items = xa.Root
                    .Elements("Group")
                    .GroupBy((group) => group.Attribute("ID").Value, StringComparer.OrdinalIgnoreCase)
                    .Where((g) => !String.IsNullOrWhiteSpace(g.Key))
                    .Select((g) => new PresetItem { Id = g.Key, Name = g.First().Attribute("Name").Value })
                    .Where((i) => i.Existed);

                foreach (var item in items)
                    Items.Add(item);
            }
        }

        public PresetItem this[string id]
        {
            // Linear, case-insensitive search; returns null when no item matches, which the three
            // helpers below turn into null or false.
            get { return Items.FirstOrDefault((i) => i.Id.Equals(id, StringComparison.OrdinalIgnoreCase)); }
        }

        public string ParseToID(string id) { return this[id]?.Id; }

        public string ParseToName(string id) { return this[id]?.Name; }

        public bool IsPreset(string id) { return this[id] != null; }

        /// <summary>
        /// Blank or whitespace IDs give None, IDs found in the list give Preset, and any other ID
        /// gives User.
        /// </summary>
        public GlobalConfig.USERLEVEL GetUserLevel(string id)
        {
            if (String.IsNullOrWhiteSpace(id)) return GlobalConfig.USERLEVEL.None;

            if (IsPreset(id)) return GlobalConfig.USERLEVEL.Preset;

            return GlobalConfig.USERLEVEL.User;
        }

        /// <summary>
        /// 規範參考股票代號
        /// </summary>
        public class PresetItem : IEquatable<PresetItem>
        {
            /// <summary>
            /// Shared across all PresetItem instances in the process, so Index values keep rising
            /// across every Preset ever loaded.
            /// </summary>
            private static int CurrentIndex;

            /// <summary>
            /// 參考股票代號
            /// </summary>
            public string Id { get; set; }

            /// <summary>
            /// 參考股票名稱
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// 是否已有編譯檔
            /// </summary>
            public bool Existed
            {
                get
                {
                    // Checks for "<Id>_Script.sqlite" inside a folder named after Id, under the
                    // working, system and bin directories; the file is looked up on every read.
                    return File.Exists(GlobalConfig.workingDirectory + GlobalConfig.SystemDir + GlobalConfig.BinDir + Id + "\\" + Id + "_Script.sqlite");
                }
            }

            /// <summary>
            /// 檢查傳進的 PresetItem 是否與自身相等
            /// </summary>
            /// <param name="other">待檢查的 PresetItem</param>
            /// <returns>與自身相等</returns>
            public bool Equals(PresetItem other)
            {
                // IDs compare without regard to case, so "abc" and "ABC" are the same item; other
                // must not be null.
                return Id.Equals(other.Id, StringComparison.OrdinalIgnoreCase);
            }

            public override bool Equals(object obj)
            {
                return obj is PresetItem ? Equals(obj as PresetItem) : base.Equals(obj);
            }

            public override int GetHashCode()
            {
                // Lower-cases before hashing so the hash agrees with the case-insensitive Equals.
                return Id.ToLowerInvariant().GetHashCode();
            }

            public override string ToString()
            {
                return $"{Id}, {Name}";
            }

            /// <summary>
            /// Set once when the item is built; Interlocked makes each value unique even when items
            /// are created on several threads.
            /// </summary>
            public int Index { get; } = Interlocked.Increment(ref CurrentIndex);
        }

        /// <summary>
        /// 可依 Index 進行排序的 Comparer
        /// </summary>
        private class PresetItemComparer : IComparer<PresetItem>
        {
            public int Compare(PresetItem x, PresetItem y)
            {
                // Orders by creation number. SortedSet treats a 0 result as a duplicate, but each
                // Index is unique, so two distinct items never collide here.
                if (x.Index < y.Index)
                    return -1;
                else if (x.Index > y.Index)
                    return 1;
                else
                    return 0;
            }
        }
    }
}
