/*
 * Describes one table column for the schema definitions and renders it as the column clause of a
 * SQLite create table statement. Two columns are equal, and hash alike, when their names match
 * ignoring case. This lets LINQ set operations such as Intersect pair columns of different schema
 * versions by name alone; aliases take no part in that match.
 */
using BrideVo.Script;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

using JDEncryptUtilWrap;

namespace CalteTor.Schema
{
    /// <summary>
    /// 定義資料表的欄位
    /// </summary>
    public class Column : IEquatable<Column>
    {
        #region Properties

        /// <summary>
        /// 取得或設定欄位名稱
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 取得或設定欄位型別
        /// </summary>
        public Type Type { get; set; } = typeof(String);

        /// <summary>
        /// 取得或設定欄位是否允許資料為 null
        /// </summary>
        public Boolean Nullable { get; set; } = true;

        /// <summary>
        /// 取得或設定欄位是否不區分大小寫
        /// </summary>
        public Boolean NoCase { get; set; } = false;

        /// <summary>
        /// 取得或設定欄位是否需要被加密
        /// </summary>
        public Boolean Encrypted { get; set; } = false;

        /// <summary>
        /// 取得或設定欄位是否是主鍵
        /// </summary>
        public Boolean PrimaryKey { get; set; } = false;

        /// <summary>
        /// 取得或設定欄位是否禁止資料重複
        /// </summary>
        public Boolean Unique { get; set; } = false;

        /// <summary>
        /// 取得或設定欄位的定義常式
        /// </summary>
        public String Options { get; set; } = null;

        /// <summary>
        /// 取得或設定欄位的別名
        /// </summary>
        public IEnumerable<String> Alias { get; set; } = null;

        /// <summary>
        /// 取得欄位可以使用的名稱（以數列表示）
        /// </summary>
        public IEnumerable<String> Names
        {
            get
            {
                // Yields Name first, then each alias in order; PresetFunctionList with alias
                // PresetFuncList gives those two names, and a null Alias gives just the one name.
                return (this.Alias != null) ? Enumerable.Repeat(this.Name, 1).Concat(this.Alias) : Enumerable.Repeat(this.Name, 1);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// 傳回一個值，該值指示目前物件是否等於同一類型的另一個物件。
        /// </summary>
        /// <param name="other">要與此物件進行比較的物件。</param>
        /// <returns>如果目前物件等於 other 參數則為 true，否則為 false。</returns>
        public Boolean Equals(Column other)
        {
            // Names are compared with ordinal case-insensitive rules, so Folder and folder count
            // as the same column whatever their types or flags.
            return other.Name.Equals(this.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 判斷指定的物件是否等於目前的物件。
        /// </summary>
        /// <param name="obj">指定的物件。</param>
        /// <returns>判斷結果。</returns>
        public override Boolean Equals(Object obj)
        {
            // Null or a non-Column object gives false; otherwise the typed Equals decides, with
            // the roles swapped, which gives the same result because the name comparison is
            // symmetric.
            return (obj as Column)?.Equals(this) ?? false;
        }

        /// <summary>
        /// 當成為 Hashtable 等集合的索引鍵時，提供適當的雜湊函式。
        /// </summary>
        /// <returns>雜湊碼。</returns>
        public override Int32 GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals, so equal columns get equal
            // hashes, as Intersect and dictionaries require.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.Name);
        }

        /// <summary>
        /// 傳回代表這個實例的 System.String 實值。
        /// </summary>
        /// <returns>代表此實例的字串。</returns>
        public override String ToString()
        {
            String type;

            // Only String, Int32 and DateTime map to text, integer and datetime; any other Type,
            // such as Boolean, makes this call throw ArgumentException.
            if (this.Type == typeof(String))
            {
                type = "text";
            }
            else if (this.Type == typeof(Int32))
            {
                type = "integer";
            }
            else if (this.Type == typeof(DateTime))
            {
                type = "datetime";
            }
            else
            {
                throw new ArgumentException(String.Format("'{0}' 指定了無法使用的型別 `{1}`。", this.Name, this.Type));
            }

            // Constraints follow in a fixed order, each with a leading space. PrimaryKey,
            // Encrypted, Options and Alias are not written here; StatementBuilder adds the primary
            // key clause itself.
            StringBuilder builder = new StringBuilder();

            if (this.Nullable == false)
            {
                builder.Append(" not null");
            }

            if (this.Unique == true)
            {
                builder.Append(" unique");
            }

            if (this.NoCase == true)
            {
                builder.Append(" collate nocase");
            }

            // Example: the Id column of the script tables renders as `Id` text not null unique
            // collate nocase, and CompileStatus as `CompileStatus` integer.
            return String.Format("`{0}` {1}{2}", this.Name, type, builder);
        }

        #endregion Methods
    }
}
