/*
 * Keeps a ListBox's inner ScrollViewer in step with a log list that grows at the top or bottom in
 * batches. The ScrollViewer's Tag holds a ScrollAction that serves as shared state between this
 * behavior and the bound view model. The behavior hands the ScrollViewer to the view model through
 * SetScrollViewerCommand, and the view model can then write Tag values to ask for scrolls. On
 * Loaded it finds the ScrollViewer and hooks ScrollChanged and a Tag-change watcher. User scrolls
 * that reach the top or bottom raise AtTopCommand or AtEndCommand, and a change in extent height
 * moves the offset according to the current Tag.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using XQSensorExecLog.Common.Enums;
using XQSensorExecLogUI.Common;

namespace XQSensorExecLogUI.Behavior
{
    /// <summary>
    /// Works only when the ListBox template contains a ScrollViewer; if none is found, no scroll
    /// handling is wired.
    /// </summary>
    public class XQMessageBehavior : Behavior<ListBox>
    {
        #region Dependency Property
        /// <summary>
        /// These three parameter properties are registered with default metadata, so each defaults
        /// to null.
        /// </summary>
        public static readonly DependencyProperty TopCommandParameterProperty =
            DependencyProperty.Register("TopCommandParameter", typeof(Object), typeof(XQMessageBehavior));
        public static readonly DependencyProperty EndCommandParameterProperty =
            DependencyProperty.Register("EndCommandParameter", typeof(Object), typeof(XQMessageBehavior));
        public static readonly DependencyProperty SetScrollViewerCommandParameterProperty =
            DependencyProperty.Register("SetScrollViewerCommandParameter", typeof(Object), typeof(XQMessageBehavior));

        /// <summary>
        /// Each command defaults to null and is invoked with the null-conditional operator, so
        /// leaving one unbound just skips that notification; AtTopCommand and AtEndCommand are
        /// executed with a null parameter.
        /// </summary>
        public static readonly DependencyProperty AtTopCommandProperty =
            DependencyProperty.Register("AtTopCommand", typeof(ICommand), typeof(XQMessageBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty AtEndCommandProperty =
            DependencyProperty.Register("AtEndCommand", typeof(ICommand), typeof(XQMessageBehavior), new PropertyMetadata(null));
        /// <summary>
        /// The command receives the ScrollViewer itself, so the bound side can set its Tag and
        /// trigger the scrolls handled in GetScrollViewer.
        /// </summary>
        public static readonly DependencyProperty SetScrollViewerCommandProperty =
            DependencyProperty.Register("SetScrollViewerCommand", typeof(ICommand), typeof(XQMessageBehavior), new PropertyMetadata(null));
        #endregion
        #region Constructor
        #endregion
        #region Property
        public Object TopCommandParameter
        {
            get
            {
                return GetValue(TopCommandParameterProperty);
            }
            set
            {
                SetValue(TopCommandParameterProperty, value);
            }
        }

        public Object EndCommandParameter
        {
            get
            {
                return GetValue(EndCommandParameterProperty);
            }
            set
            {
                SetValue(EndCommandParameterProperty, value);
            }
        }

        public Object SetScrollViewerCommandParameter
        {
            get
            {
                return GetValue(SetScrollViewerCommandParameterProperty);
            }
            set
            {
                SetValue(SetScrollViewerCommandParameterProperty, value);
            }
        }

        public ICommand AtTopCommand
        {
            get
            {
                return (ICommand)GetValue(AtTopCommandProperty);
            }
            set
            {
                SetValue(AtTopCommandProperty, value);
            }
        }

        public ICommand AtEndCommand
        {
            get
            {
                return (ICommand)GetValue(AtEndCommandProperty);
            }
            set
            {
                SetValue(AtEndCommandProperty, value);
            }
        }

        public ICommand SetScrollViewerCommand
        {
            get
            {
                return (ICommand)GetValue(SetScrollViewerCommandProperty);
            }
            set
            {
                SetValue(SetScrollViewerCommandProperty, value);
            }
        }
        #endregion
        #region private member
        /// <summary>
        /// While true, the next extent-height change snaps to the end and AtEndCommand is held
        /// back; it starts true so the first load ends at the bottom.
        /// </summary>
        private bool _forceUpdate = true;
        #endregion
        #region Field
        /// <summary>
        /// Stays null until Loaded finds a ScrollViewer.
        /// </summary>
        public ScrollViewer _scrollViewer;
        #endregion
        #region Private Member
        /// <summary>
        /// Holds the Tag value seen at the previous Tag change; a later ScrolledToEnd re-arms
        /// _forceUpdate only if this was Update.
        /// </summary>
        ScrollAction _lastAction;
        /// <summary>
        /// Kept because RemoveValueChanged needs the same delegate instance that was added.
        /// </summary>
        private EventHandler _tagChangedHandler;
        #endregion
        #region Method
        protected override void OnAttached()
        {
            base.OnAttached();
            // The ScrollViewer is looked up on Loaded, because the template's visual children may
            // not exist yet at attach time.
            AssociatedObject.Loaded += GetScrollViewer;
            ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged += OnListBox_CollectionChanged;

        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= GetScrollViewer;
            ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged -= OnListBox_CollectionChanged;
            // Runs after the ListBox events are unhooked, so no handler on the ScrollViewer
            // outlives the behavior.
            DetachScrollViewer();
        }

        private void DetachScrollViewer()
        {
            // When Loaded has not run, there is nothing to unhook; _scrollViewer itself is not
            // cleared here.
            if (_scrollViewer == null)
            {
                return;
            }
            _scrollViewer.ScrollChanged -= ScrollChanged;
            if (_tagChangedHandler != null)
            {
                DependencyPropertyDescriptor.FromProperty(ScrollViewer.TagProperty, typeof(ScrollViewer)).RemoveValueChanged(_scrollViewer, _tagChangedHandler);
                // Nulled so a second call skips RemoveValueChanged.
                _tagChangedHandler = null;
            }
        }

        private void OnListBox_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Acts only when the list becomes empty; it resets the Tag so the next batch of rows
            // snaps to the bottom.
            if (AssociatedObject.Items.Count == 0)
            {
                if (_scrollViewer != null)
                { 
                    _scrollViewer.Tag = ScrollAction.NeedsToRect;
                    _scrollViewer.ScrollToEnd();
                }
            }
        }
        private void GetScrollViewer(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so the old hooks are removed before the ScrollViewer
            // is looked up again.
            DetachScrollViewer();
            _scrollViewer = this.GetDescendantByType(AssociatedObject, typeof(ScrollViewer)) as ScrollViewer;
            if (_scrollViewer == null)
            {
                return;
            }
            // Set before the watcher is added, so this write does not run the Tag switch; the
            // first extent change then takes the NeedsToRect route to the end.
            _scrollViewer.Tag = ScrollAction.NeedsToRect;
            _scrollViewer.ScrollChanged += ScrollChanged;
            SetScrollViewerCommand?.Execute(_scrollViewer);
            
            // The watcher also fires for Tag writes made by ScrollChanged itself, so those writes
            // run this switch synchronously.
            var d = DependencyPropertyDescriptor.FromProperty(ScrollViewer.TagProperty, typeof(ScrollViewer));
            _tagChangedHandler = (o, args) =>
            {
                // Assumes Tag always holds a ScrollAction; a null or other value would throw on
                // unboxing.
                switch ((ScrollAction)_scrollViewer.Tag)
                {
                    case ScrollAction.ScrolledToEnd:
                        {
                            if (_lastAction == ScrollAction.Update)
                            {
                                _forceUpdate = true;
                            }
                            break;
                        }
                    case ScrollAction.NeedsToRect:
                        {
                            _forceUpdate = true;
                            break;
                        }
                    // ScrollToHome and ScrollToEnd are requests written from outside; the
                    // resulting ScrollChanged sees the same Tag and moves it on.
                    case ScrollAction.ScrollToHome:
                        {
                            _scrollViewer.ScrollToHome();
                            break;
                        }
                    case ScrollAction.ScrollToEnd:
                        {
                            _scrollViewer.ScrollToEnd();
                            break;
                        }
                   default:
                        break;
                }
                _lastAction = (ScrollAction)_scrollViewer.Tag;
            };
            d.AddValueChanged(_scrollViewer, _tagChangedHandler);
        }
        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Extent change means rows were added or removed; vertical change alone means the user
            // or code scrolled.
            bool isExtentHeightChanged = (e.ExtentHeightChange != 0);
            bool isVerticalChanged = (e.VerticalChange != 0);
            bool isZeroOffset = _scrollViewer.VerticalOffset == 0;
            // Exact double comparison, so an offset a fraction short of ScrollableHeight counts as
            // not at the end.
            bool isEndOffset = _scrollViewer.VerticalOffset == _scrollViewer.ScrollableHeight;
            // 最初に先頭に移動した時
            if ((ScrollAction)_scrollViewer.Tag == ScrollAction.ScrollToHome)
            {
                // The Tag becomes Stop so that the following extent change is ignored by the Stop
                // route, and the scroll is issued again if the offset has not reached 0.
                _forceUpdate = false;
                _scrollViewer.Tag = ScrollAction.Stop;
                if (!isZeroOffset)
                {
                    _scrollViewer.ScrollToHome();
                }
                return;
            }
            // 最初に末尾に移動した時
            if ((ScrollAction)_scrollViewer.Tag == ScrollAction.ScrollToEnd)
            {
                // This Tag write runs the watcher; the scroll is repeated if the offset is not yet
                // at the end.
                _scrollViewer.Tag = ScrollAction.ScrolledToEnd;
                _forceUpdate = true;
                if (!isEndOffset)
                {
                    _scrollViewer.ScrollToEnd();
                }
                return;
            }
            // コレクション数変わらず
            if (!isExtentHeightChanged && isVerticalChanged)
            {
                // 上限
                if (isZeroOffset && (ScrollAction)_scrollViewer.Tag != ScrollAction.NeedsToRect)
                {
                    // NeedsToRect is excluded so the initial layout at offset 0 does not count as
                    // reaching the top. ReachTop matches no route in the extent-change chain, so
                    // rows added next are not repositioned unless the Tag changes in between.
                    _scrollViewer.Tag = ScrollAction.ReachTop;
                    _forceUpdate = false;
                    AtTopCommand?.Execute(null);
                    return;
                }
                // 下限
                if (isEndOffset)
                {
                    // AtEndCommand fires once per Update state, and not while auto-follow
                    // (_forceUpdate) is on.
                    if ((ScrollAction)_scrollViewer.Tag != ScrollAction.Update && !_forceUpdate)
                    {
                        _scrollViewer.Tag = ScrollAction.Update;
                        AtEndCommand?.Execute(null);
                        return;
                    }
                    return;
                }
                // それ以外は最下部で止める
                else
                {
                    // This also turns auto-follow off, so new rows no longer snap the view to the
                    // bottom.
                    _scrollViewer.Tag = ScrollAction.ReachTop;
                    _forceUpdate = false;
                    return;
                }
            }
            // コレクション数が変わった
            else if (isExtentHeightChanged)
            {
                //　フィルタ変更等で再生成された時はlast=NtRは再生成ルートへ飛ばさない
                if (_forceUpdate || (ScrollAction)_scrollViewer.Tag == ScrollAction.NeedsToRect)
                {
                    _scrollViewer.Tag = ScrollAction.ScrolledToEnd;
                    _scrollViewer.ScrollToEnd();
                    return;
                }
                //　直前の動きが上部にスクロールならスクロール位置を下げる(動作中)
                else if ((ScrollAction)_scrollViewer.Tag == ScrollAction.ReachEnd)
                {
                    if (isEndOffset)
                    {
                        // Example: ScrollableHeight 500 and VerticalChange 120 give offset 380; a
                        // result of 0 or less goes to the top instead.
                        double offset = (_scrollViewer.ScrollableHeight - e.VerticalChange);
                        if (offset <= 0)
                        {
                            _scrollViewer.ScrollToHome();
                            return;
                        }
                        _scrollViewer.ScrollToVerticalOffset(offset);
                        return;
                    }
                }
                //　直前の動きが下部にスクロールならスクロール位置を上げる
                else if ((ScrollAction)_scrollViewer.Tag == ScrollAction.ScrollDown)
                {
                    if (isZeroOffset)
                    {
                        if (e.ExtentHeightChange <= 0)
                        {
                            return;
                        }
                        // Moves down by the added extent; for example, an ExtentHeightChange of
                        // 300 gives offset 300, and a shrink or zero change is left alone.
                        _scrollViewer.ScrollToVerticalOffset(e.ExtentHeightChange);
                        return;
                    }
                }
                // 新規生成ルート
                // 動作中
                // 直前の挙動が末尾にスクロール(正常挙動)
                // 動作直後
                else if ((ScrollAction)_scrollViewer.Tag == ScrollAction.Stop)
                {
                    return;
                }
                // 直前の挙動が終端付近でスクロール(自動発動で繰り返し呼ぶ factory→view)
                else if ((ScrollAction)_scrollViewer.Tag == ScrollAction.NearEnd)
                {
                    _scrollViewer.Tag = ScrollAction.ReachEnd;
                    // Example with FetchCount 2000 and TrimCount 3000: an ExtentHeightChange of
                    // -1000 gives after = 0 and offset = ScrollableHeight - 2000.
                    double after = CommonParameter.FetchCount - CommonParameter.TrimCount - e.ExtentHeightChange;
                    double offset = _scrollViewer.ScrollableHeight - (CommonParameter.FetchCount - after);
                    _scrollViewer.ScrollToVerticalOffset(offset);
                    return;
                }
                // 直前の挙動がスクロールでない
                else if ((ScrollAction)_scrollViewer.Tag == ScrollAction.NoScroll)
                {
                    // The target simplifies to TrimCount + ExtentHeightChange; for example, -1000
                    // gives 2000. The Tag is left unchanged on this route.
                    double after = CommonParameter.FetchCount - CommonParameter.TrimCount - e.ExtentHeightChange;
                    _scrollViewer.ScrollToVerticalOffset(CommonParameter.FetchCount - after);
                }
            }
        }
        #endregion
        #region Support
        /// <summary>
        /// Depth-first search that returns the element itself or the first descendant in pre-order
        /// whose runtime type equals the given type exactly, so subclasses do not match; returns
        /// null if none is found.
        /// </summary>
        public Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }
            if (element.GetType() == type)
            {
                return element;
            }
            Visual foundElement = null;
            // The template is applied so templated children exist before they are counted.
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                // A child that is not a Visual becomes null and is skipped by the null check at
                // the top of the recursive call.
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = this.GetDescendantByType(visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }

            return foundElement;
        }
        #endregion
    }
}
