using System;

namespace BrideMex.Common.Attributes
{
    /// <summary>
    /// Marks the property that the SQLite storage uses as the table's primary key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class StoragePrimaryKeyAttribute : Attribute
    {
    }
}
