/*
 * A search result type, plus an adapter that turns a search delegate into an ISearchService by
 * forwarding each interface call to that delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyleRix.StrategySettingWizard.Interface
{
    public class SearchResult
    {
        public object Value { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Each access builds a new instance, so callers must test IsEmpty rather than compare
        /// references; this is the only place IsEmpty is set.
        /// </summary>
        public static SearchResult Empty { get { return new SearchResult { IsEmpty = true }; } }
        public bool IsEmpty { get; private set; }

        public override string ToString()
        {
            // A null Value yields "" instead of null.
            return Value?.ToString()??"";
        }
    }

    public static class SearchServiceExtension
    {
        public static ISearchService ToSearchService(this Func<string, IEnumerable<SearchResult>> searcher)
        {
            return new SearchService() { Search = searcher };
        }

        private class SearchService : ISearchService
        {
            public Func<string, IEnumerable<SearchResult>> Search { get; set; }
            /// <summary>
            /// Explicit implementation keeps the interface method apart from the same-named
            /// delegate property it invokes.
            /// </summary>
            IEnumerable<SearchResult> ISearchService.Search(string searchText)
            {
                return Search(searchText);
            }
        }
    }
}
