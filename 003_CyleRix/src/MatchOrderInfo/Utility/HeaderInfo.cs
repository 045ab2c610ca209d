/*
 * Holds the display settings of one grid column header as WPF dependency properties, so bindings
 * see each change without extra notification code. Each property is registered with null metadata,
 * so it starts at its type's default: null for the strings, false for the flags, and the zero
 * value of each enum. As a DependencyObject, it must be read and written on the thread that
 * created it.
 */
using System.Windows;
using BrideMex.Common.Enums;
using CyleRix.MatchOrderInfo.Enums;

namespace CyleRix.MatchOrderInfo.Utility
{
    public class HeaderInfo : DependencyObject
    {
        /// <summary>
        /// The name string passed to Register must stay equal to the wrapper property's name,
        /// because XAML and bindings look the property up by that name.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register(
            "DisplayName",
            typeof(string),
            typeof(HeaderInfo),
            null);

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }
        /// <summary>
        /// SortState and CanSort are stored independently; this class sets no link between a
        /// header's sort direction and whether it may be sorted.
        /// </summary>
        public static readonly DependencyProperty SortStateProperty = DependencyProperty.Register(
            "SortState",
            typeof(SortDirection),
            typeof(HeaderInfo),
            null);

        public SortDirection SortState
        {
            get { return (SortDirection)GetValue(SortStateProperty); }
            set { SetValue(SortStateProperty, value); }
        }

        /// <summary>
        /// ColumnType is typed by the record field enum, so each header carries which field of a
        /// record its column belongs to.
        /// </summary>
        public static readonly DependencyProperty ColumnTypeProperty = DependencyProperty.Register(
            "ColumnType",
            typeof(MatchOrderRecordFieldEnum),
            typeof(HeaderInfo),
            null);

        public MatchOrderRecordFieldEnum ColumnType
        {
            get { return (MatchOrderRecordFieldEnum)GetValue(ColumnTypeProperty); }
            set { SetValue(ColumnTypeProperty, value); }
        }

        public static readonly DependencyProperty ContentHorizontalAlignmentProperty = DependencyProperty.Register(
            "ContentHorizontalAlignment",
            typeof(HorizontalAlignment),
            typeof(HeaderInfo),
            null);

        public HorizontalAlignment ContentHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(ContentHorizontalAlignmentProperty); }
            set { SetValue(ContentHorizontalAlignmentProperty, value); }
        }

        public static readonly DependencyProperty CanSortProperty = DependencyProperty.Register(
            "CanSort",
            typeof(bool),
            typeof(HeaderInfo),
            null);

        public bool CanSort
        {
            get { return (bool)GetValue(CanSortProperty); }
            set { SetValue(CanSortProperty, value); }
        }

        public static readonly DependencyProperty IsAutoWidthProperty = DependencyProperty.Register(
            "IsAutoWidth",
            typeof(bool),
            typeof(HeaderInfo),
            null);

        public bool IsAutoWidth
        {
            get { return (bool)GetValue(IsAutoWidthProperty); }
            set { SetValue(IsAutoWidthProperty, value); }
        }

        /// <summary>
        /// This class does no measuring with SampleText or IsAutoWidth; it only stores them for
        /// bindings to read.
        /// </summary>
        public static readonly DependencyProperty SampleTextProperty = DependencyProperty.Register(
            "SampleText",
            typeof(string),
            typeof(HeaderInfo),
            null);

        public string SampleText
        {
            get { return (string)GetValue(SampleTextProperty); }
            set { SetValue(SampleTextProperty, value); }
        }
    }
}
