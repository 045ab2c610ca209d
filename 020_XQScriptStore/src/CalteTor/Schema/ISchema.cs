using System.Collections;
using System.Collections.Generic;

namespace CalteTor.Schema
{
    /// <summary>
    /// Sqlite的Store結構介面
    /// </summary>
    public interface ISchema : IEnumerable<SchemaTable>
    {
        /// <summary>
        /// 結構順序，依序從 1 開始
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 透過Table名稱得到結構資料
        /// </summary>
        /// <param name="table_name">Table名稱</param>
        /// <returns>table_name對應的結構</returns>
        IEnumerable<Column> this[string table_name] { get; }
    }
}
