/*
 * Hosts a scrollable list of parts with a jump list. Clicking a point, or calling JumpToIndex,
 * scrolls uxViewer to it, while user scrolling drives JumpManager's offset search to highlight the
 * item in view. Offsets stay relative to uxJumpBaseLine and are shifted by its top margin when
 * converted to or from the viewer's scroll offset. The selection is cleared whenever the vertical
 * scroll bar is not shown. Dispose tears down the JumpManager created in SetParameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using BrideMex.Utilities.Performance;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategySettingWizard.View.PartView
{
    /// <summary>
    /// PartViewFrame.xaml
    /// </summary>
    public partial class PartViewFrame : UserControl, IDisposable
    {
        /// <summary>
        /// Remembers the last seen scroll bar visibility, so that only a change from visible to
        /// hidden clears the selection.
        /// </summary>
        enum ScrollBarState
        {
            Visible,
            Hidden,
        }

        private RelayCommand<JumpPoint> _jumpCommand;
        private double _topOffset => uxJumpBaseLine.Margin.Top;
        private ScrollBarState _scrollBarState;
        /// <summary>
        /// JumpCommand sets this so that the scroll change caused by its own scroll is skipped
        /// once, instead of replacing the clicked selection.
        /// </summary>
        private JumpPoint _clickedPoint;
        private bool IsScrollBarVisible => uxViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible;
        
        private void HandleScrollBarState()
        {
            if(IsScrollBarVisible)
            {
                if(_scrollBarState != ScrollBarState.Visible)
                {
                    _scrollBarState = ScrollBarState.Visible;
                }
            }
            else
            {
                if(_scrollBarState == ScrollBarState.Visible)
                {
                    JumpManager.LostFocus();
                    _scrollBarState = ScrollBarState.Hidden;
                }
            }
        }

        private void InitializeScrollBarState()
        {
            RoutedEventHandler handler = null;
            // This Loaded handler runs once: it removes itself first, then records the initial
            // scroll bar state. When no scroll bar is shown, it clears the selection.
            handler = (o, e) =>
            {
                Loaded -= handler;

                if(IsScrollBarVisible)
                {
                    _scrollBarState = ScrollBarState.Visible;
                }
                else
                {
                    JumpManager.LostFocus();
                    _scrollBarState = ScrollBarState.Hidden;
                }

            };
            Loaded += handler;
        }

        private void uxViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            HandleScrollBarState();
        }

        /// <summary>
        /// 子Viewスクロール状態からソート対象が見えている位置を判断し、選択対象を絞り込む
        /// </summary>
        private void UpdateTitleSelection(object sender, ScrollChangedEventArgs e)
        {
            if(!IsScrollBarVisible)
            {
                return;
            }
            // Horizontal-only scrolling is ignored as well. A pending _clickedPoint is cleared
            // only by the next change that has vertical movement.
            if(e.VerticalChange == 0)
            {
                return;
            }

            if(_clickedPoint == null)
            {
                var currentOffset = e.VerticalOffset;
                JumpManager?.UpdateTitleSelection(currentOffset - _topOffset);
            }
            else
            {
                _clickedPoint = null;
            }
        }

        private void SetParameters(IEnumerable<JumpPoint> jumpables, string title)
        {
            JumpManager = new JumpManager(jumpables, uxJumpBaseLine);

            Disposable.Create(() =>
            {
                JumpManager.Dispose();
                JumpManager = null;
            }).DisposeBy(_disposer);
            Title = title;
        }

        public ObservableCollection<Control> Controls { get; private set; }
        public JumpManager JumpManager { get; private set; }
        public RelayCommand<JumpPoint> JumpCommand
        {
            get
            {
                return _jumpCommand = _jumpCommand ?? new RelayCommand<JumpPoint>(p =>
                {
                    _clickedPoint = p;
                    // Take an item 200 below the baseline with a top margin of 40: it scrolls to
                    // 237. Read back, 237 - 40 gives 197, which falls in the previous item's
                    // range, so the click sets the selection itself through UpdateTitleClicked.
                    var offset = Utility.GetVerticalOffset(p.Control, this.JumpManager.TopBaseLineControl) - 3;
                    uxViewer.ScrollToVerticalOffset(offset + _topOffset);
                    this.JumpManager?.UpdateTitleClicked(_clickedPoint);
                }, false);
            }
        }
        public string Title { get; private set; }
        public bool IsEdittable { get; }

        private CompositeDisposable _disposer = new CompositeDisposable();
        public void Dispose()
        {
            _disposer.Dispose();
        }

        public void JumpToIndex(int index)
        {
            // index counts through all groups' items in order. With groups of 1 and 3 items,
            // values 0 to 3 are accepted and 2 is the second group's second item. Out-of-range
            // values do nothing.
            var groupItemsCount = JumpManager.Groups.Aggregate(0, (p, c) => p + c.Items.Count);
            if(index < 0 || index >= groupItemsCount)
            {
                return;
            }

            var jumpPoint =
                JumpManager.Groups.Select(i => i.Items)
                .SelectMany(i => i)
                .ElementAt(index);
            JumpCommand.Execute(jumpPoint);
            // After scrolling, the point's focus action runs if it has one.
            jumpPoint.FocusOnFirstControl?.Invoke();
        }

        private void ClearControls()
        {
            Controls.Clear();
            Controls = null;
        }

        private void ClearDataContext()
        {
            DataContext = null;
        }
    }
}
