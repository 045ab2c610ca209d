/*
 * Builds GridViewColumn objects for the order report grid from a ResourceDictionary of XAML
 * templates and styles. For each MatchOrderRecordFieldEnum value, GenColumnByEnum picks a header
 * template and a cell template. Data columns also get a GridViewColumnHeader whose Content is a
 * new HeaderInfo giving display name, sizing flag, sample text, alignment, sort capability and an
 * initial unsorted state. Sortable headers get a self-binding that copies HeaderInfo.SortState
 * into the GridExtension sort-direction attached property, which header templates can read. The
 * dictionary passed to the constructor has to contain every key that the chosen case looks up.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrideMex.Common.Enums;
using CyleRix.MatchOrderInfo.Components;
using CyleRix.MatchOrderInfo.Enums;
using CyleRix.Themes;

namespace CyleRix.MatchOrderInfo.Utility
{
    public class OrderReportColumnFactory
    {  
        /// <summary>
        /// Source for all templates and styles. The ResourceDictionary indexer returns null for a
        /// missing key, so a missing entry becomes a null template, while an entry of the wrong
        /// type throws InvalidCastException at the cast.
        /// </summary>
        private ResourceDictionary _xamlSource;

        public OrderReportColumnFactory(ResourceDictionary source)
        {
            if (source == null)
            {
                return;
            }
            _xamlSource = source;
        }

        public void CreatColumn(MatchOrderGridView view, string cloumns)
        {

        }

        /// <summary>
        /// RelativeSource Self makes the header its own binding source, so the path
        /// Content.SortState reads the HeaderInfo placed in its Content. Every caller sets
        /// header.Content before calling this, so the path resolves to that new HeaderInfo. The
        /// attached property follows later SortState changes only as far as HeaderInfo reports
        /// them.
        /// </summary>
        private void SetSortDirectionBinding(GridViewColumnHeader header)
        {
            Binding binding = new Binding("Content.SortState");
            binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);     
            BindingOperations.SetBinding(header, GridExtension.ColumnSortDirectionProperty, binding);
        }

        /// <summary>
        /// Returns a configured column for one field, or null for any field without a case, so
        /// callers have to check the result before adding it to a view.
        /// </summary>
        public GridViewColumn GenColumnByEnum(MatchOrderRecordFieldEnum key)
        {
            GridViewColumnHeader header = new GridViewColumnHeader();
            GridViewColumn column = new GridViewColumn();
            //統一清空template, 由code更改
            column.HeaderTemplate = null;
            // The prepared header is attached before the switch so that each data case only has to
            // fill header.Content; the two special cases below discard both this header and this
            // column.
            column.Header = header;
            switch (key)
            {
                // The checkbox and delete columns are rebuilt with no header object and depend on
                // HeaderTemplate and HeaderContainerStyle for their look. They get no HeaderInfo
                // and no sort binding, so nothing in them carries a sort state.
                case MatchOrderRecordFieldEnum.MultiCheckBox:
                    column = new GridViewColumn();
                    column.Header = null;
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MultiCheckHeaderTemplate"];
                    column.HeaderContainerStyle = (Style)_xamlSource["MultiCheckBoxStyle"];
                    column.CellTemplate = (DataTemplate)_xamlSource["MultiCheckBoxCellTemplate"];
                    break;
                case MatchOrderRecordFieldEnum.DeleteButton:
                    column = new GridViewColumn();
                    column.Header = null;
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MultiDeleteHeaderTemplate"];
                    column.HeaderContainerStyle = (Style)_xamlSource["CancelHeaderStyle"];
                    column.CellTemplate = (DataTemplate)_xamlSource["DeleteButtonCellTemplate"];
                    break;
                case MatchOrderRecordFieldEnum.OrderTime:
                    // The two time columns are the only data columns with IsAutoWidth false, and
                    // both use the same sample text; like every data column, they start with
                    // SortDirection.None.
                    header.Content = new HeaderInfo { DisplayName = "委託時間", IsAutoWidth = false, SampleText = "99/99W99:99:99", CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.OrderTime, ContentHorizontalAlignment = HorizontalAlignment.Center };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_Default"];
                    column.CellTemplate = (DataTemplate)_xamlSource["OrderTimeCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                case MatchOrderRecordFieldEnum.MatchTime:
                    header.Content = new HeaderInfo { DisplayName = "成交時間", IsAutoWidth = false, SampleText = "99/99W99:99:99", CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.MatchTime, ContentHorizontalAlignment = HorizontalAlignment.Center };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_Default"];
                    column.CellTemplate = (DataTemplate)_xamlSource["MatchTimeCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                case MatchOrderRecordFieldEnum.Symbol:
                    // Symbol is the only data column with left alignment and the LeftSort header
                    // template; every other data column uses the Default template with centered
                    // content.
                    header.Content = new HeaderInfo { DisplayName = "商品", IsAutoWidth = true, SampleText = "WWWWWWWWW", CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.Symbol, ContentHorizontalAlignment = HorizontalAlignment.Left };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_LeftSort"];
                    column.CellTemplate = (DataTemplate)_xamlSource["SymbolCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                case MatchOrderRecordFieldEnum.OrderType:
                    // OrderType is the one data column whose SampleText is empty.
                    header.Content = new HeaderInfo { DisplayName = "委託類別", IsAutoWidth = true, SampleText = string.Empty, CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.OrderType, ContentHorizontalAlignment = HorizontalAlignment.Center };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_Default"];
                    column.CellTemplate = (DataTemplate)_xamlSource["OrderTypeCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                case MatchOrderRecordFieldEnum.BuySell:
                    // From here on each case follows one pattern: a HeaderInfo with its own
                    // DisplayName and ColumnType, the Default header template, a cell template
                    // named after the field, then the sort binding. Adding a field means adding a
                    // case of this shape and putting its cell template key in the dictionary.
                    header.Content = new HeaderInfo { DisplayName = "買賣", IsAutoWidth = true, SampleText = "W", CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.BuySell, ContentHorizontalAlignment = HorizontalAlignment.Center };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_Default"];
                    column.CellTemplate = (DataTemplate)_xamlSource["BuySellCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                case MatchOrderRecordFieldEnum.OriginalOrder:
                    header.Content = new HeaderInfo { DisplayName = "原委託", IsAutoWidth = true, SampleText = "W", CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.OriginalOrder, ContentHorizontalAlignment = HorizontalAlignment.Center };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_Default"];
                    column.CellTemplate = (DataTemplate)_xamlSource["OriginalOrderCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                case MatchOrderRecordFieldEnum.Matched:
                    header.Content = new HeaderInfo { DisplayName = "已成交", IsAutoWidth = true, SampleText = "W", CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.Matched, ContentHorizontalAlignment = HorizontalAlignment.Center };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_Default"];
                    column.CellTemplate = (DataTemplate)_xamlSource["MatchedCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                case MatchOrderRecordFieldEnum.UnMatched:
                    header.Content = new HeaderInfo { DisplayName = "剩餘量", IsAutoWidth = true, SampleText = "W", CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.UnMatched, ContentHorizontalAlignment = HorizontalAlignment.Center };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_Default"];
                    column.CellTemplate = (DataTemplate)_xamlSource["UnMatchedCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                case MatchOrderRecordFieldEnum.State:
                    header.Content = new HeaderInfo { DisplayName = "委託狀態", SampleText = "W", IsAutoWidth = true, CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.State, ContentHorizontalAlignment = HorizontalAlignment.Center };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_Default"];
                    column.CellTemplate = (DataTemplate)_xamlSource["StateCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                case MatchOrderRecordFieldEnum.OrderPrice:
                    header.Content = new HeaderInfo { DisplayName = "委託價", IsAutoWidth = true, SampleText = "W", CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.OrderPrice, ContentHorizontalAlignment = HorizontalAlignment.Center };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_Default"];
                    column.CellTemplate = (DataTemplate)_xamlSource["OrderPriceCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                case MatchOrderRecordFieldEnum.MatchPrice:
                    header.Content = new HeaderInfo { DisplayName = "成交均價", IsAutoWidth = true, SampleText = "W", CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.MatchPrice, ContentHorizontalAlignment = HorizontalAlignment.Center };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_Default"];
                    column.CellTemplate = (DataTemplate)_xamlSource["MatchPriceCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                case MatchOrderRecordFieldEnum.OrderNo:
                    // ColumnType has to name this same field, because
                    // OrderReportFilter.Sort(HeaderInfo) sorts by the name of that enum member.
                    header.Content = new HeaderInfo { DisplayName = "委託書號", IsAutoWidth = true, SampleText = "W", CanSort = true, SortState = SortDirection.None, ColumnType = MatchOrderRecordFieldEnum.OrderNo, ContentHorizontalAlignment = HorizontalAlignment.Center };
                    column.HeaderTemplate = (DataTemplate)_xamlSource["MatchOrderHeaderTemplate_Default"];
                    column.CellTemplate = (DataTemplate)_xamlSource["OrderNoCellTemplate"];
                    SetSortDirectionBinding(header);
                    break;
                default:
                    // Unlisted fields end with a null column rather than a half-configured one.
                    column = null;
                    break;
            }

            return column;
        }
    }
}
