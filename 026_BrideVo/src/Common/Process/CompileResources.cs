/*
 * Collects the file paths for a compile, keeping insertion order and dropping paths that differ
 * only in letter case. The filtered views are lazy LINQ queries over the same list. They therefore
 * include paths added after a view was taken, and they are re-evaluated on each enumeration.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrideVo.Common.Process
{
    public class CompileResources : IEnumerable<string>
    {
        public IEnumerable<string> SourceFiles
        {
            get
            {
                // Matches on the last four characters. A path shorter than four characters does not
                // match.
                return m_resources.Where(f => f.EndsWith(".cpp", System.StringComparison.OrdinalIgnoreCase));
            }
        }
        public IEnumerable<string> HeaderFiles
        {
            get
            {
                // A path with fewer than two characters does not match.
                return m_resources.Where(f => f.EndsWith(".h", System.StringComparison.OrdinalIgnoreCase));
            }
        }
        public IEnumerable<string> DllFiles
        {
            get
            {
                // Matching is case-insensitive, so both A.DLL and a.dll are returned.
                return m_resources.Where(f => f.EndsWith(".dll", System.StringComparison.OrdinalIgnoreCase));
            }
        }

        private List<string> m_resources = new List<string>();


        /// <summary>
        /// The duplicate check is a linear case-insensitive scan, so adding n paths costs O(n²)
        /// comparisons. For example, C:\A.cpp added after c:\a.cpp is ignored.
        /// </summary>
        public void Add(string item)
        {
            if (m_resources.Contains(item, System.StringComparer.OrdinalIgnoreCase))
            {
                return;
            }

            m_resources.Add(item);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return m_resources.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_resources.GetEnumerator();
        }
    }
}
