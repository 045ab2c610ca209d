/*
 * A TextBox with a dropdown popup that shows one of three XSSearchListBox lists: suggestions drawn
 * from SearchList, checkbox conditions, and recently used search texts. The popup is created in
 * the Loaded handler, and update calls made before then are parked in Action fields and replayed
 * there. Typing filters SearchList by substring into the suggestion list. Up and Down move that
 * list's selection and set _isKeyUp, so the resulting Text changes do not rebuild the list. Enter
 * either confirms the highlighted suggestion, or records the text as a recent strategy and raises
 * OnKeyEnter with the keyword and the selected conditions and strategies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace CyleRix.Components.SearchTextBox
{
    [TemplatePart(Name = "PART_SearchIconBorder", Type = typeof(Border))]
    [TemplatePart(Name = "PART_SpecifySearchType", Type = typeof(Border))]
    [TemplatePart(Name = "PART_StrategyItem", Type = typeof(Border))]
    [TemplatePart(Name = "PART_History", Type = typeof(Border))]
    public class XSSearchTextBox: TextBox
    {
        /// <summary>
        /// Registered without metadata, so the value defaults to false until the text changes; its
        /// setter is private, so only OnTextChanged and HandlePopup change it.
        /// </summary>
        public static DependencyProperty HasTextProperty = DependencyProperty.Register("HasText", typeof(bool),
            typeof(XSSearchTextBox));

        public static readonly DependencyProperty WatermarkProperty =
           DependencyProperty.Register("Watermark", typeof(string), typeof(XSSearchTextBox), new PropertyMetadata(""));

        #region Property
        /// <summary>
        /// Source for suggestions: typing filters it by substring, and an empty box shows all of
        /// it. Changes appear only after UpdateSearchListBox or the next text change.
        /// </summary>
        public List<string> SearchList { get; set; } = new List<string>();
        /// <summary>
        /// Items shown as checkboxes in the condition list; they are loaded by
        /// UpdateConditionCheckBox and are all selected by default.
        /// </summary>
        public List<string> ConditionList { get; set; } = new List<string>();
        /// <summary>
        /// Recent search texts. Each Enter that is not confirming a keyboard pick appends the
        /// current text, and UpdateStrategy trims the list back toward ten entries.
        /// </summary>
        public List<string> StrategyList { get; set; } = new List<string>();
        #endregion

        #region Control

        /// <summary>
        /// Created in the Loaded handler rather than here; it holds one list box at a time as its
        /// Child.
        /// </summary>
        private Popup _popup;

        private XSSearchListBox _searchListBox;
        private XSSearchListBox _conditionListBox;
        private XSSearchListBox _strategyListBox;

        private Border _searchIconBorder;
        private Border _conditionIconBorder;
        private Border _strategyIconBorder;
        private Border _historyIconBorder;
        private Border _clearIconBorder;
        #endregion

        #region Data
        /// <summary>
        /// Update requests made before Loaded are parked in these fields and replayed once from the
        /// Loaded handler; a later request of the same kind overwrites the earlier one.
        /// </summary>
        private Action _updateSearchListBox;
        private Action _updateConditionListBox;
        private Action _updateStrategyListBox;

        private bool _isInitialized;
        /// <summary>
        /// Set by each public UpdateSearchListBox call and kept until the next one, so a deferred
        /// or later update also clears the list whenever the last caller asked for it.
        /// </summary>
        private bool _isCleanSearch;
        /// <summary>
        /// True while Up or Down is moving the selection. It stops text changes from rebuilding the
        /// suggestion list, so copying the selected item into Text does not wipe out the list being
        /// navigated. Return or any other key clears it.
        /// </summary>
        private bool _isKeyUp;

        /// <summary>
        /// Caps the height of the suggestion and strategy lists; the condition list has no cap.
        /// </summary>
        private readonly int _maxHeight = 150;
        #endregion

        /// <summary>
        /// 偷裝小聰明，這樣只需要定義Default Style就好
        /// </summary>
        public XSSearchTextBox()
        {
            DefaultStyleKey = typeof(XSSearchTextBox);

            Initialize();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        private bool Initialize()
        {
            _isInitialized = false;
            _isCleanSearch = false;

            Loaded += XSSearchTextBox_Loaded;

            //CheckBox用的ListBox
            _conditionListBox = new XSSearchListBox(XSSearchListBoxItemStyles.CheckBoxStyle);

            //一般用的ListBox
            _searchListBox = new XSSearchListBox(XSSearchListBoxItemStyles.NormalStyle)
            {
                MaxHeight = _maxHeight
            };
            // Only the suggestion list reacts to clicks; the condition and strategy lists are read
            // later through their SelectedItems when the search is raised.
            _searchListBox.SelectionChanged += ListBoxSelectionChanged;
            _searchListBox.PreviewMouseLeftButtonUp += ListBox_PreviewMouseLeftButtonUp;

            //保留最近的策略
            _strategyListBox = new XSSearchListBox(XSSearchListBoxItemStyles.CheckBoxStyle)
            {
                MaxHeight = _maxHeight
            };
            return true;
        }

        /// <summary>
        /// 照顧文字有或是沒有的部分
        /// </summary>
        public bool HasText
        {
            get { return (bool)GetValue(HasTextProperty); }
            private set { SetValue(HasTextProperty, value); }
        }

        /// <summary>
        /// 顯示的字串
        /// </summary>
        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public Border HistoryButton
        {
            get { return _historyIconBorder; }
        }

        /// <summary>
        /// 延伸的列表寬度需要同步Textbox
        /// </summary>
        private void SetWidth()
        {
            // Synced on every ShowPopup, so the dropdown follows any resize of the box.
            _popup.Width = ActualWidth;
            _searchListBox.Width = ActualWidth;
            _conditionListBox.Width = ActualWidth;
            _strategyListBox.Width = ActualWidth;
        }

        /// <summary>
        /// 顯示popup裡面的內容
        /// </summary>
        /// <param name="item"></param>
        private void ShowPopup(UIElement item)
        {
            if (_popup != null && item != null)
            {
                Console.WriteLine("Show Popup");
                // With Relative placement against this box, a rectangle starting at y =
                // ActualHeight puts the dropdown flush under the box; for example, a box 30 high
                // opens its list 30 units below its top edge.
                _popup.PlacementRectangle = new Rect(0, ActualHeight, ActualWidth, ActualHeight);

                //調整延伸列表的寬度
                SetWidth();

                // This sets the child and StaysOpen and opens the popup. OnLostFocus later
                // clears StaysOpen so the popup can close on an outside click.
                _popup.StaysOpen = true;
                // Assigning a new Child swaps out whichever list was showing, so only one of the
                // three lists is visible at a time.
                _popup.Child = item;
                _popup.ClipToBounds = false;
                _popup.IsOpen = true;
            }
        }

        /// <summary>
        /// 隱藏popup
        /// </summary>
        private void HidePopup()
        {
            if (_popup != null)
            {
                _popup.IsOpen = false;
            }
        }

        /// <summary>
        /// 更新條件CheckBox
        /// </summary>
        public void UpdateConditionCheckBox()
        {
            // Before Loaded only the request is stored, and the Loaded handler replays it.
            if (!_isInitialized)
            {
                _updateConditionListBox = UpdateConditionListBox;
                return;
            }

            UpdateConditionListBox();
        }

        /// <summary>
        /// 更新條件CheckBox
        /// </summary>
        private void UpdateConditionListBox()
        {
            // Queued at Background priority, so the refresh runs after pending input and layout
            // work. When ConditionList is empty, the old items stay as they are.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ConditionList.Any())
                {
                    _conditionListBox.Items.Clear();
                    foreach (var item in ConditionList)
                    {
                        _conditionListBox.Items.Add(item);
                    }
                    // Every condition starts ticked, so a search made without changes passes all
                    // conditions.
                    _conditionListBox.SelectAll();
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// 更新ListBox的內容
        /// </summary>
        /// <param name="isCleanListBox"></param>
        public void UpdateSearchListBox(bool isCleanListBox = false)
        {
            _isCleanSearch = isCleanListBox;
            if (!_isInitialized)
            {
                // The method group binds to the parameterless private overload, because a delegate
                // conversion ignores the optional parameter of the public one.
                _updateSearchListBox = UpdateSearchListBox;
                return;
            }

            UpdateSearchListBox();
        }

        /// <summary>
        /// 更新指定的ListBox
        /// </summary>
        private void UpdateSearchListBox()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // An empty SearchList leaves the list untouched, even when a clear was requested.
                if (SearchList.Any())
                {
                    if (_isCleanSearch)
                    {
                        _searchListBox.Items.Clear();
                    }

                    //用使用者打的文字比對各個來源的資料
                    if (HasText && !_isKeyUp)
                    {
                        _searchListBox.Items.Clear();
                        var targetList = new List<string>();

                        //一個一個去看要加入什麼內容到清單裡面
                        for (int i = 0; i < SearchList.Count; i++)
                        {
                            if (SearchList[i].Contains(Text))
                            {
                                targetList.Add(SearchList[i]);
                            }
                        }

                        for (int i = 0; i < targetList.Count; i++)
                        {
                            _searchListBox.Items.Add(targetList[i]);
                        }
                    }
                    else
                    {
                        //代表這個文字並不存在Search list中
                        var targetList = _searchListBox.Items.OfType<string>();

                        //用來比對是否有其它的來源資料可以補上
                        var items = SearchList.Except(targetList).ToList();

                        // Otherwise only entries not already listed are appended, and Except also
                        // drops repeats; with items [a, b] and SearchList [b, c, c], the list
                        // becomes a, b, c.
                        for (int i = 0; i < items.Count(); i++)
                        {
                            _searchListBox.Items.Add(items[i]);
                        }
                    }
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// 更新指定的策略
        /// </summary>
        public void UpdateStrategyListBox()
        {
            if (!_isInitialized)
            {
                _updateStrategyListBox = UpdateStrategy;
                return;
            }

            UpdateStrategy();
        }

        /// <summary>
        /// 更新策略CheckBox
        /// </summary>
        private void UpdateStrategy()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Removes only the oldest entry per call, so a list of 11 drops to 10, while one
                // that grew by several since the last call stays above 10.
                if (StrategyList != null && StrategyList.Count > 10)
                {
                    StrategyList.RemoveAt(0);
                }

                //重塑內容
                _strategyListBox.Items.Clear();

                if (StrategyList.Any())
                {
                    foreach (var item in StrategyList)
                    {
                        _strategyListBox.Items.Add(item);
                    }
                }

                // Every recent strategy starts selected, so all of them are passed with the next
                // search unless unticked.
                _strategyListBox.SelectAll();
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// 按下Enter后送出全部搜集到的資訊
        /// </summary>
        public event EventHandler<XSSearchTextBoxArgs> OnKeyEnter;

        private void ListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HidePopup();
        }

        /// <summary>
        /// 當選擇的項目發生變化時，去取得選到的值，帶回給TextBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Wired only to the suggestion list, so the sender is that list box.
            var item = sender as XSSearchListBox;
            if (item.SelectedItems.Count > 0)
            {
                // Setting Text runs OnTextChanged; outside keyboard navigation this rebuilds the
                // list from the matches of the picked text. The Count check ignores changes that
                // leave nothing selected, such as the one raised by clearing the items.
                Text = item.SelectedItems[0].ToString();

                Focus();
                // Returns focus to the box with the caret after the last character, so typing can
                // continue.
                SelectionStart = Text.Length;
            }
        }

        /// <summary>
        /// 這會是第二種方式，詳細參考
        /// https://stackoverflow.com/a/1737851
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XSSearchTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed so that a later reload does not create a second popup or replay the
            // parked updates again.
            Loaded -= XSSearchTextBox_Loaded;
            _popup = new Popup
            {
                PopupAnimation = PopupAnimation.Fade,
                Placement = PlacementMode.Relative,
                PlacementTarget = this
            };
            // Hides the popup when the mouse leaves it, unless the mouse has moved back onto the
            // box.
            _popup.MouseLeave += Popup_MouseLeave;

            //部分元件會提早初始化(ex: UpdateSearchListBox)，這時不會真的更新到ItemSource，所以需要在此觸發更新的動作
            _updateSearchListBox?.Invoke();
            _updateConditionListBox?.Invoke();
            _updateStrategyListBox?.Invoke();

            // Set last, after the replayed updates above have been queued; from now on the public
            // update calls run immediately.
            _isInitialized = true;
        }

        private void Popup_MouseLeave(object sender, MouseEventArgs e)
        {
            // Paired with OnMouseLeave: moving between the box and its dropdown keeps the popup
            // open, and leaving both closes it.
            if (!IsMouseOver)
            {
                HidePopup();
            }
        }

        /// <summary>
        /// 當Template被正確的Run過後，才可以對各個元件有更深入的操作
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The named parts are looked up after the template is applied. The search and clear
            // icons get click handlers, while the condition, strategy and history borders are only
            // stored, the history one being exposed through HistoryButton.
            _searchIconBorder = this.GetTemplateChild("PART_SearchIconBorder") as Border;
            _searchIconBorder.PreviewMouseLeftButtonDown += SearchIconBorder_PreviewMouseLeftButtonDown;

            _conditionIconBorder = this.GetTemplateChild("PART_SpecifySearchType") as Border;

            _strategyIconBorder = this.GetTemplateChild("PART_StrategyItem") as Border;

            _historyIconBorder = this.GetTemplateChild("PART_History") as Border;

            _clearIconBorder = this.GetTemplateChild("PART_ClearIconBorder") as Border;
            _clearIconBorder.PreviewMouseLeftButtonDown += ClearIconBorder_PreviewMouseLeftButtonDown;

        }

        private void ClearIconBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // TextBox.Clear empties the text, which runs OnTextChanged: the full SearchList is
            // listed and the search icon returns.
            Clear();
        }

        private void SearchIconBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Raises the search with the current text without adding it to StrategyList, unlike
            // Enter.
            RaiseKeyEnter();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            OnTextChanged();

            // Text can change before OnApplyTemplate has found the icons; the popup and list are
            // still updated above.
            if (_clearIconBorder == null || _searchIconBorder == null)
            {
                return;
            }

            // Empty text shows the search icon; any text swaps it for the clear icon.
            if (Text.Length == 0)
            {
                _clearIconBorder.Visibility = Visibility.Collapsed;
                _searchIconBorder.Visibility = Visibility.Visible;
            }
            else
            {
                _searchIconBorder.Visibility = Visibility.Collapsed;
                _clearIconBorder.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 當文字有改變的時候
        /// </summary>
        private void OnTextChanged()
        {
            //決定顯示什麼彈出視窗
            HasText = Text.Length != 0;

            //呈現搜集到的文字
            ShowPopup(_searchListBox);

            //代表這個文字並不存在Search list中
            if (HasText && !_isKeyUp)
            {
                // This filtering is also called on key-up for ordinary keys, so one keystroke can
                // filter twice with the same result. For example, SearchList [apple, grape, Apex]
                // with Text "ap" gives apple and grape, while Apex fails the case-sensitive match.
                _searchListBox.Items.Clear();

                var targetList = new List<string>();

                //一個一個去看要加入什麼內容到清單裡面
                for (int i = 0; i < SearchList.Count; i++)
                {
                    if (SearchList[i].Contains(Text))
                    {
                        targetList.Add(SearchList[i]);
                    }
                }

                if (targetList.Any())
                {
                    for (int i = 0; i < targetList.Count; i++)
                    {
                        _searchListBox.Items.Add(targetList[i]);
                    }
                }
            }
            else if(!_isKeyUp)
            {
                // Empty text outside keyboard navigation lists all of SearchList; while
                // navigating, neither branch runs and the list is left as it is.
                _searchListBox.Items.Clear();
                for (int i = 0; i < SearchList.Count; i++)
                {
                    _searchListBox.Items.Add(SearchList[i]);
                }
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            // ShowPopup turns StaysOpen back on the next time it displays a list.
            _popup.StaysOpen = false;
        }

        /// <summary>
        /// 當滑鼠點擊的事件發生時
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // A click on an icon image is routed by the image's file name; for example, a source
            // ending in Condition.png yields "Condition" and opens the condition list. Any other
            // click shows the suggestions.
            if (e.OriginalSource is Image)
            {
                var iconName = Path.GetFileNameWithoutExtension((e.OriginalSource as Image).Source.ToString());

                //依據圖片的名稱決定要顯示何種View
                HandlePopup(iconName);
                return;
            }
            ShowPopup(_searchListBox);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Keeps the dropdown open while the mouse moves from the box onto it.
            if (!_popup.IsMouseOver)
            {
                HidePopup();
            }
        }

        /// <summary>
        /// 目前都採用PreviewKeyUp來做的原因
        /// 在實際App來看的話，List網上搜尋部分算是滿快的，薄薄的View效果也會讓使用更友善
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                HidePopup();
                return;
            }

            if (e.Key == Key.Up)
            {
                // Acts only when a list box is showing and its ExtendedStyle is 0; otherwise Up
                // does nothing.
                if (_popup.Child is XSSearchListBox)
                {
                    var listbox = _popup.Child as XSSearchListBox;

                    //只有單選才需要換姿勢操作
                    if (listbox.ExtendedStyle != 0)
                    {
                        return;
                    }

                    // With nothing selected, SelectedIndex is -1, so Up gives -2 and returns; at
                    // index 0 it also stops.
                    var next = listbox.SelectedIndex - 1;

                    //到頭了
                    if (next < 0)
                    {
                        return;
                    }

                    // Set before the selection moves, so the Text update from
                    // ListBoxSelectionChanged does not refilter the list under the cursor.
                    _isKeyUp = true;

                    listbox.SelectedIndex = next;
                    listbox.ScrollIntoView(listbox.Items[next]);
                }
            }
            else if (e.Key == Key.Return)
            {
                // Enter after arrow navigation confirms the highlighted entry instead of
                // searching.
                if (_isKeyUp)
                {
                    _isKeyUp = false;

                    //代表選擇完項目了
                    var listbox = _popup.Child as XSSearchListBox;

                    // Text is copied only when the suggestion list has a selection.
                    if (_searchListBox.SelectedItems.Count > 0)
                    {
                        Text = listbox.SelectedItems[0].ToString();
                        HidePopup();
                    }
                }
                else
                {
                    //用來當作最近使用的策略
                    StrategyList.Add(Text);
                    // UpdateStrategy is queued at Background priority, so RaiseKeyEnter below runs
                    // first and its Strategys hold the selection from before this text was added;
                    // the same text may be added repeatedly.
                    UpdateStrategy();

                    RaiseKeyEnter();
                }
            }
            else if (e.Key == Key.Down)
            {
                if (_popup.Child is XSSearchListBox)
                {
                    var listbox = _popup.Child as XSSearchListBox;

                    //只有單選才需要換姿勢操作
                    if (listbox.ExtendedStyle != 0)
                    {
                        return;
                    }

                    // Down from -1 selects index 0; past the last item it stops.
                    var next = listbox.SelectedIndex + 1;

                    //到頭了
                    if (next >= listbox.Items.Count)
                    {
                        return;
                    }

                    _isKeyUp = true;

                    listbox.SelectedIndex = next;
                    listbox.ScrollIntoView(listbox.Items[next]);
                }
            }
            else
            {
                // Any other key ends navigation and refilters for the current text.
                _isKeyUp = false;

                OnTextChanged();
                base.OnPreviewKeyUp(e);
            }
        }

        /// <summary>
        /// 送出去
        /// </summary>
        private void RaiseKeyEnter()
        {
            var args = GetSearchTextBoxArgs();
            // Subscribers get the keyword plus the selected conditions and strategies; with no
            // subscribers, nothing happens.
            OnKeyEnter?.Invoke(this, args);
        }

        /// <summary>
        /// 取得使用者選定的內容
        /// </summary>
        /// <returns></returns>
        private XSSearchTextBoxArgs GetSearchTextBoxArgs()
        {
            var arg = new XSSearchTextBoxArgs
            {
                Keyword = Text
            };

            // OfType skips non-string items, and the results keep the order of SelectedItems.
            foreach (var item in _conditionListBox.SelectedItems.OfType<string>())
            {
                arg.Conditions.Add(item);
            }

            foreach (var item in _strategyListBox.SelectedItems.OfType<string>())
            {
                arg.Strategys.Add(item);
            }

            return arg;
        }

        /// <summary>
        /// 決定顯示哪個Popup
        /// </summary>
        /// <param name="iconName"></param>
        private void HandlePopup(string iconName)
        {
            // "Clear" empties the text, "Condition" and "Strategy" open their list boxes, and
            // "Search" or any unknown name does nothing.
            switch (iconName)
            {
                case "Clear":
                    Text = string.Empty;
                    HasText = false;
                    break;

                case "Condition":
                    ShowPopup(_conditionListBox);
                    break;

                case "Strategy":
                    ShowPopup(_strategyListBox);
                    break;

                case "Search":
                    break;
            }
        }
    }

    /// <summary>
    /// 搜尋時所需要的資料
    /// </summary>
    public class XSSearchTextBoxArgs : RoutedEventArgs
    {
        /// <summary>
        /// Delivered through the plain OnKeyEnter event rather than routed.
        /// </summary>
        public string Keyword { get; set; }
        /// <summary>
        /// Both lists are created here, so GetSearchTextBoxArgs can add to them directly.
        /// </summary>
        public List<string> Conditions { get; set; } = new List<string>();
        public List<string> Strategys { get; set; } = new List<string>();
    }
}
