/*
 * Holds an int-to-int-set map and a string-keyed set of such maps; both start empty.
 */
using System.Collections.Generic;

namespace BrideVo.Common
{
    public class DispatchAnalysisField
    {
        public Dictionary<int, HashSet<int>> freq_field { get; set; } = new Dictionary<int, HashSet<int>>();

        public Dictionary<string, Dictionary<int, HashSet<int>>> symbol_freq_field { get; set; } = new Dictionary<string, Dictionary<int, HashSet<int>>>();
    }
}
