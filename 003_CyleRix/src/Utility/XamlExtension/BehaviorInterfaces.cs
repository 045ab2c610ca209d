using System.Collections.Generic;
using System.Windows;
using CyleRix.Utility.XamlExtension.DynamicColumn;

namespace CyleRix.Utility.XamlExtension
{
    /// <summary>
    /// Select-all behaviour of a check combo box: the items, the selected items and the header
    /// of the extra "select all" entry.
    /// </summary>
    public interface IComboCheckedSelectAllBehavior
    {
        object ItemList { get; set; }
        object SelectedItems { get; set; }
        object SelectAllHeader { get; set; }
    }

    /// <summary>
    /// Passes a header style to the grid view column headers under an element.
    /// </summary>
    public interface IGridViewColumnHeaderBubbleBehavior
    {
        Style HeaderStyle { get; set; }
    }
}

namespace CyleRix.Utility.XamlExtension.DynamicColumn
{
    /// <summary>
    /// Builds a list view's columns from column infos and cell templates.
    /// </summary>
    public interface IListViewColumnBindingBehavior
    {
        ResourceDictionary DataTemplateSource { get; set; }
        Style DecoratedPresenterStyle { get; set; }
        IList<IColumnInfo> ColumnInfos { get; set; }
    }
}
