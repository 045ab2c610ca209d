using System;

namespace CyleRix.Utility.XamlExtension.DynamicColumn
{
    /// <summary>
    /// One column of a list view built at run time: its header object and type, and the row
    /// property and type its cells show.
    /// </summary>
    public interface IColumnInfo
    {
        object HeaderObject { get; }
        Type HeaderType { get; }
        string CellProperty { get; }
        Type CellType { get; }
        object Attributes { get; }
    }
}
