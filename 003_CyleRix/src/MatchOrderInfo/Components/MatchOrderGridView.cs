/*
 * A GridView for the match-order report. It builds its columns from a fixed list of field numbers
 * through a column factory. Sortable headers are wired to a click handler that tracks one current
 * sort column and its direction, and each click raises SortChange with that header's info so the
 * listener can reorder the data.
 */
using System.Windows;
using System.Windows.Controls;
using BrideMex.Utilities.MVVM;
using CyleRix.MatchOrderInfo.Enums;
using CyleRix.MatchOrderInfo.Utility;
using CyleRix.MatchOrderInfo.Utility.Events;

namespace CyleRix.MatchOrderInfo.Components
{
    /// <summary>
    ///     定单报表性能
    /// </summary>
    public class MatchOrderGridView : GridView
    {
        #region Event definitions

        /// <summary>
        /// Starts with an empty delegate, so raising the event works even with no subscribers.
        /// </summary>
        public event SortChangeEventHandler SortChange = delegate { };

        #endregion

        #region Public interface

        public MatchOrderGridView()
        {
        }

        #endregion

        /// <summary>
        /// The header that currently holds the sort; only one column is sorted at a time.
        /// </summary>
        private HeaderInfo _currentSort;

        #region Utility methods

        public void BuildColumn(OrderReportColumnFactory factory)
        {
            DefaultColumns(factory);
        }


        /// <summary>
        ///     默认为报表创建列。
        /// </summary>
        private void DefaultColumns(OrderReportColumnFactory factory)
        {
            // Existing columns are removed first, so calling BuildColumn again rebuilds rather
            // than duplicates.
            Columns.Clear();

            // Each number is cast to MatchOrderRecordFieldEnum, and the order in this string fixes
            // the column order. int.Parse throws on any non-numeric entry.
            string orderReportField = "1,2,3,4,5,16,7,8,9,10,11,12,13";

            foreach (string fieldStr in orderReportField.Split(','))
            {
                var reportField =
                    (MatchOrderRecordFieldEnum) System.Enum.ToObject(typeof(MatchOrderRecordFieldEnum),
                        int.Parse(fieldStr));
                GridViewColumn newColumn = factory.GenColumnByEnum(reportField);

                // The factory may return null for a field, and that field is then skipped.
                if (newColumn != null)
                {
                    var columnHeader = newColumn.Header as GridViewColumnHeader;
                    if (columnHeader != null)
                    {
                        var info = columnHeader.Content as HeaderInfo;
                        // Only headers whose content is a HeaderInfo marked CanSort get the click
                        // handler.
                        if (info != null && info.CanSort)
                        {
                            columnHeader.Click += Header_Click;
                        }
                    }

                    AddChild(newColumn);
                }
            }
        }

        private void Header_Click(object sender, RoutedEventArgs e)
        {
            var header = sender as GridViewColumnHeader;
            if (header == null)
            {
                return;
            }

            // 获取当前排序项目
            var info = header.Content as HeaderInfo;
            if (info == null)
            {
                return;
            }

            // 如果没有排序项目，默认为当前排序项目
            if (_currentSort == null)
            {
                _currentSort = info;
            }

            // 重新设置排序方向
            if (!info.Equals(_currentSort))
            {
                _currentSort.SortState = BrideMex.Common.Enums.SortDirection.NoSort;
                _currentSort = info;
                _currentSort.SortState = BrideMex.Common.Enums.SortDirection.Ascending;
            }
            else
            {
                _currentSort.SortState = _currentSort.SortState.NextEnum();
            }

            _currentSort = info;
            PushSortChange(sender, _currentSort);
        }

        private void UserColumns(string columns)
        {
        }

        public void ClearAll()
        {
        }

        private void PushSortChange(object sender, HeaderInfo args)
        {
            SortChange?.Invoke(this, new SortChangeEventArgs
                                     {
                                         Info = args
                                     });
        }

        #endregion
    }
}
