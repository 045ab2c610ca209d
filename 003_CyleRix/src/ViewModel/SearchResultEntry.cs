/*
 * Wraps one SearchResult as a clickable list item; its command passes the result to the selector
 * it was given, which in SearchBoxViewModel commits the result as the selection.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.ViewModel
{
    /// <summary>
    /// 含有可供點選的搜尋結果
    /// </summary>
    public class SearchResultEntry : ObservableObject
    {
        #region Properties 
        /// <summary>
        /// Read-only and set once in the constructor; the command always passes this value.
        /// </summary>
        public SearchResult Result { get; }
        #endregion
        
        #region Private Methods 
        /// <summary>
        /// 用來給SearchBoxUI進行連動控制
        /// </summary>
        Action<SearchResult> _selector;
        #endregion

        ///<summary>
        ///初始化
        ///</summary>
        public SearchResultEntry(SearchResult result, Action<SearchResult> selector)
        {
            Result = result;
            // The selector may be null, and a click then does nothing.
            _selector = selector;
        }

        #region Commands
        /// <summary>
        /// 選擇搜尋結果的Command
        /// </summary>
        public RelayCommand ClickedCommand
        {
            get
            {
                // The command is created once on first access and reused after that.
                return _clickedCommand ?? (_clickedCommand = new RelayCommand(() =>
                {
                    //若點選的功能真實存在
                    _selector?.Invoke(Result);
                }));
            }
        }
        RelayCommand _clickedCommand;
        #endregion
    }
}
