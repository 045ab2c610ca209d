/*
 * Splits an ordered list of jump points into groups of clickable items and heading titles, then
 * tracks which single item is selected. PointsToGroup builds Groups, used for selection, and
 * UiParts, the display sequence, once in the constructor. A selection comes either from a scroll
 * offset, through CurrentIndexAt measuring each item's vertical position against
 * TopBaseLineControl, or from a clicked point. Both paths go through the SelectedPoint setter,
 * which writes the result into each group's Index. Dispose empties the groups and drops every
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Controls;
using BrideMex.Utilities.Performance;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategySettingWizard.View.PartView
{
    public class JumpManager : IDisposable
    {
        private class SelectedPointInfo
        {
            public bool IsOutOfRange { get; set; }
            public int GroupIndex { get; set; }
            public int ItemIndex { get; set; }
        }

        private class SearchPointInfo : SelectedPointInfo
        {
            public double Offset { get; set; }
        }

        public Control TopBaseLineControl { get; private set; }
        public IList<JumpPointGroup> Groups { get; private set; }
        public IList<IJumpItem> UiParts { get; private set; }

        private SelectedPointInfo _selectedPoint;
        /// <summary>
        /// Assigning an equal selection (same group, item and range flag, or null again) does
        /// nothing. Otherwise every group's Index is reset to -1 and only the chosen group gets the
        /// item index. At most one group shows a selection, and a null or out-of-range value shows
        /// none.
        /// </summary>
        private SelectedPointInfo SelectedPoint
        {
            get { return _selectedPoint; }
            set
            {
                if (value?.GroupIndex == _selectedPoint?.GroupIndex &&
                    value?.ItemIndex == _selectedPoint?.ItemIndex &&
                    value?.IsOutOfRange == _selectedPoint?.IsOutOfRange)
                    return;
                _selectedPoint = value;
                foreach (var group in Groups)
                    group.Index = -1;
                if (value != null && !value.IsOutOfRange)
                    Groups[_selectedPoint.GroupIndex].Index = _selectedPoint.ItemIndex;
            }
        }

        /// <summary>
        /// Finds the item whose range [its offset, next offset) contains currentOffset; an offset
        /// at or past the last item chooses the last item. Negative offsets count as out of range.
        /// </summary>
        private void CurrentIndexAt(out SelectedPointInfo resultInfo, double currentOffset)
        {
            // This query is built lazily, so offsets are measured against the current layout each
            // time it is enumerated. Its order runs through groups and then items, so groups [A]
            // and [B, C] give A, B, C.
            var points =
                Groups.Select((g, gIndex) =>
                    g.Items.Select((item, iIndex) =>
                        new SearchPointInfo { GroupIndex = gIndex, ItemIndex = iIndex, Offset = Utility.GetVerticalOffset(item.Control, TopBaseLineControl) })
                ).SelectMany(i => i);

            if (currentOffset < 0)
            {
                resultInfo = new SelectedPointInfo { IsOutOfRange = true };
                return;
            }

            // For example, offsets 0, 120 and 300 with currentOffset 150 return the item at 120,
            // because 120 <= 150 < 300.
            var previous = points.First();
            foreach (var next in points.Skip(1))
            {
                if (previous.Offset <= currentOffset && currentOffset < next.Offset)
                {
                    resultInfo = previous;
                    return;
                }

                previous = next;
            }

            // This is reached when no range matched. If the last offset is still above
            // currentOffset, as when the first item already starts below it, nothing is selected.
            resultInfo = previous.Offset <= currentOffset ? previous : new SelectedPointInfo { IsOutOfRange = true };
        }

        /// <summary>
        /// Makes one pass, collecting consecutive clickable points into a pending group. A
        /// non-clickable point closes the pending group and adds the group plus its own title to
        /// UiParts, or adds only its title when nothing is pending. For example, A, title T, B, C
        /// gives UiParts group[A], T, group[B, C] and two Groups.
        /// </summary>
        private static void PointsToGroup(IEnumerable<JumpPoint> points, out IList<JumpPointGroup> outGroups, out IList<IJumpItem> outUiParts)
        {
            List<JumpPointGroup> resultGroups = new List<JumpPointGroup>();
            List<IJumpItem> uiParts = new List<IJumpItem>();

            List<JumpPoint> readyToRegisterItems = null;
            // This sentinel is appended after the input so a trailing run of clickable points
            // still closes into a group. Its empty title always becomes the last UiParts entry,
            // which the Take below removes.
            JumpPoint ignoreParam = JumpPoint.CreateNonClickable("");

            foreach (var p in points.Concat(new[] { ignoreParam }))
            {
                if (p.Clickable && readyToRegisterItems != null)
                {
                    readyToRegisterItems.Add(p);
                }
                else if (p.Clickable && readyToRegisterItems == null)
                {
                    readyToRegisterItems = new List<JumpPoint>();
                    readyToRegisterItems.Add(p);
                }
                else if (!p.Clickable && readyToRegisterItems != null)
                {
                    JumpPointGroup group = new JumpPointGroup { Items = readyToRegisterItems };
                    JumpPointTitle titleData = new JumpPointTitle { Title = p.DisplayName };
                    readyToRegisterItems = null;
                    resultGroups.Add(group);
                    uiParts.Add(group);
                    uiParts.Add(titleData);
                }
                else
                {
                    JumpPointTitle titleData = new JumpPointTitle { Title = p.DisplayName };
                    uiParts.Add(titleData);
                }
            }

            outUiParts = uiParts.Take(uiParts.Count - 1).ToArray();
            outGroups = resultGroups;
        }

        /// <param name="topBaseLine">This is not to get the position based on the scroll viewer, this is the item relative position of the original UI part.</param>
        public JumpManager(IEnumerable<JumpPoint> jumpPoints, Control topBaseLine = null)
        {
            PointsToGroup(jumpPoints, out var groups, out var parts);
            Groups = groups;
            UiParts = parts;
            // Without a baseline, offsets are measured from the first item of the first group, so
            // that item sits at offset 0.
            TopBaseLineControl = topBaseLine ?? Groups.First().Items.First().Control;

            // _disposer already exists here because field initializers run before the constructor
            // body. This cleanup disposes each group and clears the references when Dispose is
            // called.
            Disposable.Create(() =>
            {
                foreach (var g in Groups)
                {
                    g.Dispose();
                }
                Groups = null;
                UiParts = null;
                TopBaseLineControl = null;
            }).DisposeBy(_disposer);
        }

        public void UpdateTitleSelection(double offset)
        {
            CurrentIndexAt(out var result, offset);
            SelectedPoint = result;
        }

        public void UpdateTitleClicked(JumpPoint point)
        {
            var groupIndexs = Groups.Select((v, i) => i);
            foreach (int gIndex in groupIndexs)
            {
                var group = Groups[gIndex];
                var itemIndexs = group.Items.Select((v, i) => i);
                foreach (var iIndex in itemIndexs)
                {
                    // A point found in no group leaves the selection unchanged. If the point
                    // appears more than once, the last match wins.
                    if (group.Items[iIndex] == point)
                    {
                        SelectedPoint = new SelectedPointInfo() { GroupIndex = gIndex, ItemIndex = iIndex };
                    }
                }
            }
        }

        public void LostFocus()
        {
            SelectedPoint = null;
        }

        private CompositeDisposable _disposer = new CompositeDisposable();
        public void Dispose()
        {
            _disposer.Dispose();
        }
    }
}
