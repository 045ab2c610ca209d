using BrideVo.Script;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CalteTor.Schema
{
    /// <summary>
    /// BrideVo 資料庫結構 v3（表格定義）
    /// </summary>
    public partial class SchemaVersion3
    {
        #region Properties

        /// <summary>
        /// 取得全部的表格結構
        /// </summary>
        public IEnumerable<SchemaTable> Tables { get; } = BuildTables();

        #endregion Properties

        #region Indexers

        /// <summary>
        /// 取得指定表格的欄位結構
        /// </summary>
        /// <param name="table_name">表格名稱</param>
        /// <returns>欄位結構</returns>
        public IEnumerable<Column> this[String table_name]
        {
            // Single throws InvalidOperationException when no table, or more than one, has this
            // name; names are compared case-sensitively with ==.
            get { return this.Tables.Single(t => t.Name == table_name); }
        }

        #endregion Indexers

        #region Methods

        /// <summary>
        /// v3 的表格即 XQScriptStore 以 ScriptRow 建立的表格 (Function 到 ValueFunction 六種)：欄位名稱同其屬性，加密欄位為舊編碼 (SecString)。
        /// </summary>
        private static List<SchemaTable> BuildTables()
        {
            // Enum.GetNames lists names in ascending order of their values, so Skip(1) drops the
            // lowest-valued ScriptType and Take(6) keeps the next six. Adding or renumbering
            // members changes which tables appear. Every script table gets the same 22 columns,
            // with ID as the only primary key.
            List<SchemaTable> tables = Enum.GetNames(typeof(ScriptType)).Skip(1).Take(6).Select(k => new SchemaTable
            {
                Name = k,
                Columns = new Column[]
                {
                    new Column { Name = "ID", PrimaryKey = true },
                    new Column { Name = "Name" },
                    new Column { Name = "Folder" },
                    new Column { Name = "StatusMask", Encrypted = true },
                    new Column { Name = "CompileStatus", Type = typeof(Int32) },
                    new Column { Name = "CompileMsg" },
                    new Column { Name = "CreateTime", Type = typeof(DateTime) },
                    new Column { Name = "UpdateTime", Type = typeof(DateTime) },
                    new Column { Name = "LastCompileTime", Type = typeof(DateTime) },
                    new Column { Name = "LastCompileOKTime", Type = typeof(DateTime) },
                    new Column { Name = "XS", Encrypted = true },
                    new Column { Name = "ExecType", Type = typeof(Int32) },
                    new Column { Name = "RetType", Type = typeof(Int32) },
                    new Column { Name = "Description" },
                    new Column { Name = "CPPCode" },
                    new Column { Name = "HCode" },
                    new Column { Name = "ParamList", Encrypted = true },
                    new Column { Name = "PresetFunctionList" },
                    new Column { Name = "UserFunctionList" },
                    new Column { Name = "PlotList", Encrypted = true },
                    new Column { Name = "Extra", Encrypted = true },
                    new Column { Name = "Identify", Encrypted = true }
                }
            }).ToList();

            // Folder and Version are appended after the script tables, so the list holds eight
            // tables. Neither marks a primary key column.
            tables.Add(new SchemaTable
            {
                Name = "Folder",
                Columns = new Column[]
                {
                    new Column { Name = "Folder" },
                    new Column { Name = "ScriptType", Type = typeof(Int32) }
                }
            });

            tables.Add(new SchemaTable
            {
                Name = "Version",
                Columns = new Column[] { new Column { Name = "Version" } }
            });

            return tables;
        }

        #region IEnumerable

        /// <summary>
        /// 傳回走訪此物件的一次性總列舉值。
        /// </summary>
        /// <returns>枚舉值。</returns>
        public IEnumerator<SchemaTable> GetEnumerator()
        {
            // The property initializer builds Tables once per instance, so repeated enumeration
            // sees the same table objects.
            return this.Tables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Tables.GetEnumerator();
        }

        #endregion IEnumerable

        #endregion Methods
    }
}
