/*
 * Drives an autocomplete search box. Typed text goes into a subject, is throttled, and then runs
 * on the dispatcher against the assigned ISearchService. The results become clickable entries with
 * the first one highlighted, and arrow keys move the highlight. Enter or a click commits an entry
 * to SearchResult, and UndoCommand then puts the box text back to the committed result's name.
 * _inUiSearching tells a selection made from the list apart from a SearchResult set by code, which
 * updates the text without starting a search. SearchService must be assigned before the text
 * changes, because Initialize creates the subject.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Collections.Generic;
using CyleRix.StrategySettingWizard.Interface;
using BrideMex.Utilities.MVVM;

namespace CyleRix.ViewModel
{
    /// <summary>
    /// 可自動完成之搜尋欄
    /// </summary>
    public class SearchBoxViewModel : ValidatedViewModelBase
    {
        #region Properties
        /// <summary>
        /// Starts as an empty array rather than null so that SequenceEqual and Any in the members
        /// below always have a list to work on.
        /// </summary>
        IList<SearchResultEntry> _searchingSelections = Enumerable.Empty<SearchResultEntry>().ToArray();
        /// <summary>
        /// 搜尋結果
        /// </summary>
        public IList<SearchResultEntry> SearchingSelections
        {
            get
            {
                return _searchingSelections;
            }
            private set
            {
                // A result list equal to the current one changes nothing: there are no
                // notifications and the highlight is not reset.
                if (_searchingSelections.SequenceEqual(value) == false)
                {
                    _searchingSelections = value;
                    RaisePropertyChanged(() => this.HasSelections);

                    //但勾選使用中的Handler進行連動時，如果有勾選取消的工作勾選，則結果若為空時，會觸發沒有SelectingIndex 
                    //的PropertyChanged，因此才有以下修正方式
                    RaisePropertyChanged(nameof(this.SearchingSelections));

                    //發生新的搜尋時得點起來
                    if (SearchingSelections.Any())
                    {
                        //預設選取第一個
                        SelectingIndex = 0;

                        // Marks the list as open from typing, so the next SearchResult assignment
                        // takes the UI branch and closes the list.
                        _inUiSearching = true;              //這是當內容改變時
                    }
                    else
                    {
                        _inUiSearching = false;
                    }
                }
            }
        }
        /// <summary>
        /// 是否有搜尋結果
        /// </summary>
        public bool HasSelections
        {
            get
            {
                return SearchingSelections.Any();
            }
        }
        /// <summary>
        /// A value of -1 means no entry is highlighted; Enter then commits nothing.
        /// </summary>
        int _selectingIndex = -1;
        /// <summary>
        /// 搜尋結果挑選的位置
        /// </summary>
        public int SelectingIndex
        {
            get
            {
                return _selectingIndex;
            }
            set
            {
                Set(ref _selectingIndex, value);
            }
        }

        string _searchText = "";
        /// <summary>
        /// 搜尋文字
        /// </summary>
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                // Set returns true only when the text actually changes, so assigning the same text
                // does not start another search.
                if (Set(ref _searchText, value))
                {
                    _searchingSequence.OnNext(value);
                }
            }
        }
        /// <summary>
        /// Updates the text without pushing it into the search subject, so text set by code shows
        /// in the box but opens no result list.
        /// </summary>
        private void SearchTextWithoutNotify(string s)
        {
            _searchText = s;
            RaisePropertyChanged(() => this.SearchText);
        }

        /// <summary>
        /// Starts as SearchResult.Empty rather than null, so the Equals call in the setter always
        /// has an object to work on.
        /// </summary>
        SearchResult _searchResult = SearchResult.Empty;
        /// <summary>
        /// 所挑選的搜尋結果
        /// </summary>
        public SearchResult SearchResult
        {
            get
            {
                return _searchResult;
            }
            set
            {
                // Null and equal values are ignored.
                if (value != null && _searchResult.Equals(value) == false)
                {
                    //UI的操作設定
                    //  1.清明搜尋結果
                    //  2.設定搜尋結果
                    //  3.此時會因搜尋結果的更改，觸發SearchText的內容更動
                    if (_inUiSearching)
                    {
                        // The flag is cleared first, although ClearSelections below would also
                        // clear it when it empties a non-empty list.
                        _inUiSearching = false;

                        ClearSelections();
                        Set(ref _searchResult, value);
                    }
                    //後端的操作設定
                    //  1.設定搜尋結果
                    //  2.設定搜尋文字
                    else
                    {
                        // Set by code: the field and the text change, but no SearchResult change
                        // is raised and no search starts.
                        _searchResult = value;
                        SearchTextWithoutNotify(_searchResult.DisplayName);
                    }
                }
            }
        }
        void SearchResultWithoutNotify(SearchResult s)
        {
            _searchResult = s;
            RaisePropertyChanged(() => this.SearchResult);
        }

        ISearchService _service;
        /// <summary>
        /// 搜尋服務
        /// </summary>
        public ISearchService SearchService
        {
            get
            {
                return _service;
            }
            set
            {
                if (Set(ref _service, value))
                {
                    // Initialize runs only for a different service, and it creates a new search
                    // subject each time.
                    Initialize();
                }
            }
        }

        /// <summary>
        /// 用來表示Undo功能是否開啟
        /// 如果在說明View中開啟Undo 會讓搜尋的部份無法正常運作
        /// </summary>
        public bool IsUndoEnabled { get; set; } = true;
        
        /// <summary>
        /// 如果chart不存在於顯示選擇時，讓text box focus on text
        /// </summary>
        public bool ToFocusOnText
        {
            get
            {
                return _toFocusOnText;
            }
            set
            {
                // Works as a one-shot pulse: bindings see true and then false at once, and the
                // property always ends up false.
                _toFocusOnText = value;
                RaisePropertyChanged(nameof(ToFocusOnText));
                if (value == true)
                {
                    _toFocusOnText = false;
                    RaisePropertyChanged(nameof(ToFocusOnText));
                }
            }
        }
        bool _toFocusOnText = false;
        #endregion

        #region Private Methods
        bool _inUiSearching = false;
        Subject<string> _searchingSequence;

        private void ClearSelections()
        {
            SearchingSelections = new SearchResultEntry[0];
        }

        private void Initialize()
        {
            ClearSelections();
            // Written to the field directly, so no change is raised for the reset highlight.
            _selectingIndex = -1;

            HandleSearching();
        }

        private void Select(SearchResult result)
        {
            SearchResult = result;
        }

        private void SelectResult(int index)
        {
            // Indexes outside the list, including -1, are ignored.
            if (index >= 0 && SearchingSelections.Count() > index)
            {
                Select(SearchingSelections[index].Result);
            }
        }

        private void Search(string value)
        {
            IList<SearchResultEntry> selections = new SearchResultEntry[0];
            if (!string.IsNullOrWhiteSpace(value))
            {
                try
                {
                    // Each entry is given Select, so clicking it goes through the same
                    // SearchResult setter that Enter uses. A failing service leaves the list
                    // empty.
                    selections = _service.Search(value).Select(r => new SearchResultEntry(r, Select)).ToArray();
                }
                //例外處裡
                catch (Exception)
                {
                    //nothing
                }
            }
            // Empty or whitespace text runs no search and clears the list.
            SearchingSelections = selections;
        }
        
        private void HandleSearching()
        {
            _searchingSequence = new Subject<string>();
            // Throttle searches only the last text after a 50 ms pause; for example, typing "ab"
            // quickly searches "ab" once. ObserveOnDispatcher moves Search back to the UI thread
            // because it sets bound properties.
            _searchingSequence.Throttle(TimeSpan.FromMilliseconds(50))
                              .ObserveOnDispatcher().Subscribe(Search);
        }

        #endregion

        #region Commands
        /// <summary>
        /// 搜尋功能DoWork
        /// </summary>
        public RelayCommand<SearchBoxKey> SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new RelayCommand<SearchBoxKey>(key =>
                {
                    switch (key)
                    {
                        //在enter、上鍵 下鍵時，SelectingIndex在上、下遞減遞增
                        case SearchBoxKey.Enter:
                            // For example, with three entries and index 1, entry 1 is committed
                            // and Undo then puts the text back to its DisplayName. With -1,
                            // nothing is committed and the text goes back to the previous result.
                            if (SelectingIndex == -1) { SelectResult(-1); }
                            else { SelectResult(SelectingIndex); }
                            UndoCommand.Execute(null);
                            break;
                        case SearchBoxKey.Up:
                            // Clamped at 0, so pressing Up on the first entry keeps it
                            // highlighted.
                            SelectingIndex = Math.Max(0, SelectingIndex - 1);
                            break;
                        case SearchBoxKey.Down:
                            // With three entries, index 2 stays at 2. With an empty list, the
                            // count minus one gives -1.
                            SelectingIndex = Math.Min(SearchingSelections.Count() - 1, SelectingIndex + 1);
                            break;
                        case SearchBoxKey.LostFocus:
                            UndoCommand.Execute(null);
                            break;
                        default:
                            break;
                    }
                }));
            }
        }
        RelayCommand<SearchBoxKey> _searchCommand;

        /// <summary>
        /// 搜尋取消復原
        /// </summary>
        public RelayCommand UndoCommand
        {
            get
            {
                return _undoCommand ?? (_undoCommand = new RelayCommand(() =>
                {
                    //_searchText 先還原到初始
                    if (SearchText != SearchResult.DisplayName)
                    {
                        //在說明View中因為UndoCommand沒有處理會失敗，因此增加能中斷的選項
                        if (IsUndoEnabled)
                        {
                            ClearSelections();
                            SearchTextWithoutNotify(SearchResult.DisplayName);
                        }
                        else
                        {
                            // Setting the flag sends the next assignment through the UI branch, so
                            // the typed text is kept as a new result instead of being reverted.
                            _inUiSearching = true;
                            var newResult = SearchResult.Empty;
                            newResult.DisplayName = SearchText;
                            SearchResult = newResult;
                        }
                    }
                    //若有選到新的得還原回來
                    ToFocusOnText = true;
                }));
            }
        }
        RelayCommand _undoCommand;
        #endregion

        #region Public Methods
        /// <summary>
        /// 新增錯誤訊息
        /// </summary>
        /// <param name="e">錯誤訊息</param>
        public void AddError(string e)
        {
            // Errors are attached to SearchText, so validation shows on the text box binding.
            AddError(e, nameof(SearchText));
        }

        /// <summary>
        /// 移除錯誤訊息
        /// </summary>
        /// <param name="e">錯誤訊息</param>
        public void RemoveError(string e)
        {
            RemoveError(e, nameof(SearchText));
        }
        #endregion
    }
}
