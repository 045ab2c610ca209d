/*
 * Defines each known layout of the script database as a set of SchemaTable objects, generates
 * SQLite create table statements from them, and migrates an existing database from one layout to
 * another. SelectSchema finds a layout by its version name in the shared Schemas list. MigrateTo
 * then rebuilds every table the two layouts share: it creates the target table under a temporary
 * name, copies the columns both versions have, drops the old table, renames the new one and writes
 * the target version name into the version table. Tables and columns are matched by name, ignoring
 * case, through the Equals and GetHashCode overrides of SchemaTable and Column. SchemaVersion4
 * through SchemaVersion6Point1 build their tables once in their constructors and keep a Lookup
 * dictionary, keyed by exact table name, that serves the indexer.
 */
using BrideVo.Script;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.InteropServices;

using JDEncryptUtilWrap;

namespace CalteTor.Schema
{
    /// <summary>
    /// 資料結構延伸
    /// </summary>
    public static class SchemaExtensions
    {
        #region Properties

        /// <summary>
        /// 取得所有可用的資料架構
        /// </summary>
        public static IEnumerable<ISchema> Schemas { get; } = new ISchema[]
        {
            new SchemaVersion3(),
            new SchemaVersion4(),
            new SchemaVersion5(),
            new SchemaVersion6(),
            new SchemaVersion6Point1(),
            new SchemaLog()
        };

        #endregion Properties

        #region Methods

        /// <summary>
        /// 依名稱取得資料結構
        /// </summary>
        /// <param name="name">名稱</param>
        /// <returns>結構</returns>
        public static ISchema SelectSchema(this String name)
        {
            // A null name is reported with its own exception, separate from an unknown name.
            if (name == null)
            {
                throw new ArgumentNullException("版本名稱參數 'name' 不能為空。");
            }

            // Matches the version name exactly and case-sensitively, so "6.1" selects
            // SchemaVersion6Point1 while " 6" selects nothing. SingleOrDefault returns null when
            // nothing matches and throws InvalidOperationException if two entries of Schemas share
            // a name.
            var schema = Schemas.SingleOrDefault(s => s.Name.Equals(name));

            if (schema == null)
            {
                throw new ArgumentException("找不到名為 '" + name + "' 的資料架構。");
            }

            // The result is the shared instance held in Schemas, not a new object, so every caller
            // asking for the same name gets the same schema.
            return schema;
        }

        /// <summary>
        /// 遷移資料結構差異
        /// </summary>
        /// <param name="from">來源結構</param>
        /// <param name="to">目的結構</param>
        /// <param name="conn">SQLite 連線</param>
        /// <param name="trans">SQLite 異動</param>
        public static void MigrateTo(this ISchema from, ISchema to, SQLiteConnection conn, SQLiteTransaction trans)
        {
            // Intersect keeps the tables of from whose names also occur in to, ignoring case, in
            // from's order. Tables found only in to are not created here, and tables found only in
            // from are left untouched. Every command below runs on conn inside trans, so all of
            // them belong to the caller's transaction.
            foreach (var src_table in from.Intersect(to))
            {
                // Looks up the target version's definition of the same table; the source
                // definition only supplies its name and its column set for the copy.
                var dest_table = to.Single(t => t.Equals(src_table));
                // The temporary name is the target name plus a .migrated suffix, for example
                // Folder.migrated; the dot is accepted because every statement quotes the name in
                // backticks.
                var dest_table_temp = String.Concat(dest_table.Name, ".migrated");

                // Removes any table already using the temporary name, so the following create
                // statement does not fail on an existing table.
                using (SQLiteCommand pre_build = new SQLiteCommand("drop table if exists `" + dest_table_temp + "`;", conn, trans))
                {
                    pre_build.ExecuteNonQuery();
                }

                // dest_table is passed as the column list because SchemaTable enumerates its
                // columns. The new table therefore gets the target version's types and
                // constraints.
                using (SQLiteCommand build = new SQLiteCommand(StatementBuilder.BuildTable(dest_table_temp, dest_table), conn, trans))
                {
                    build.ExecuteNonQuery();
                }

                // These are the columns present in both versions by name, ignoring case, taken
                // from the target in target order. From 5 to 6, a script table copies the 20
                // columns v5 has, while CPPCode, HCode and DueDate start out null. From 4 to 6,
                // v4's CppCode also fills CPPCode because the match ignores case. From 4 to 5,
                // CppCode and HCode are not copied. Aliases play no part in this match.
                IEnumerable<Column> columns = dest_table.Intersect(src_table);

                // A single insert-select copies every row. It lists the same column names in the
                // same order on both sides, so each value lands in the column of the same name
                // even where the two versions order their columns differently.
                using (SQLiteCommand copy_data = new SQLiteCommand("insert into `" + dest_table_temp + "`(" + String.Join(",", columns.Select(c => c.Name)) + ") select " + String.Join(",", columns.Select(c => c.Name)) + " from `" + src_table.Name + "`;", conn, trans))
                {
                    copy_data.ExecuteNonQuery();
                }

                // Both statements run in one command: the old table is dropped, then the rebuilt
                // copy takes over the name from the target definition.
                using (SQLiteCommand drop_and_alter = new SQLiteCommand("drop table `" + src_table.Name + "`;alter table `" + dest_table_temp + "` rename to `" + dest_table.Name + "`;", conn, trans))
                {
                    drop_and_alter.ExecuteNonQuery();
                }

                // Records the target version name. This runs after each rebuilt table, so the
                // value is to.Name once the loop ends. Because the Version table is rebuilt in the
                // same loop, going from 4 to 5 turns its integer column into text before this
                // write.
                using (SQLiteCommand update_schema_version = new SQLiteCommand("update `version` set version=@version;", conn, trans))
                {
                    update_schema_version.Parameters.AddWithValue("@version", to.Name);
                    update_schema_version.ExecuteNonQuery();
                }
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// 資料表結構
    /// </summary>
    public class SchemaTable : IEnumerable<Column>, IEquatable<SchemaTable>
    {
        #region Properties

        /// <summary>
        /// 取得或設定表格名稱
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// 取得或設定表格欄位
        /// </summary>
        public IEnumerable<Column> Columns { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// 傳回一個值，該值指示目前物件是否等於同一類型的另一個物件。
        /// </summary>
        /// <param name="other">要與此物件進行比較的物件。</param>
        /// <returns>如果目前物件等於 other 參數則為 true，否則為 false。</returns>
        public Boolean Equals(SchemaTable other)
        {
            // Tables compare by name ignoring case, regardless of their columns. This lets
            // MigrateTo pair a table across versions whose column sets differ.
            return other.Name.Equals(this.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 判斷指定的物件是否等於目前的物件。
        /// </summary>
        /// <param name="obj">指定的物件。</param>
        /// <returns>判斷結果。</returns>
        public override Boolean Equals(Object obj)
        {
            // Null or a non-SchemaTable object gives false; otherwise the typed Equals decides.
            return (obj as SchemaTable)?.Equals(this) ?? false;
        }

        /// <summary>
        /// 當成為 Hashtable 等集合的索引鍵時，提供適當的雜湊函式。
        /// </summary>
        /// <returns>雜湊碼。</returns>
        public override Int32 GetHashCode()
        {
            // Lower-casing the name before hashing gives names that differ only in case the same
            // hash, in line with the case-insensitive Equals.
            return this.Name.ToLower().GetHashCode();
        }

        /// <summary>
        /// 傳回代表這個實例的 System.String 實值。
        /// </summary>
        /// <returns>代表此實例的字串。</returns>
        public override String ToString()
        {
            // A table without a name prints as an empty string instead of null.
            return this.Name ?? "";
        }

        #region IEnumerable

        /// <summary>傳回走訪此物件的一次性總列舉值。</summary>
        /// <returns>enumerator</returns>
        public IEnumerator<Column> GetEnumerator()
        {
            // Enumerating a table enumerates its Columns, so a SchemaTable can be passed wherever
            // an IEnumerable<Column> is expected, as MigrateTo and StatementBuilder do.
            return this.Columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Columns.GetEnumerator();
        }

        #endregion IEnumerable

        #endregion Methods
    }

    /// <summary>
    /// 語法建構器
    /// </summary>
    public static class StatementBuilder
    {
        #region Methods

        /// <summary>
        /// 依指定結構建構建表語句
        /// </summary>
        /// <typeparam name="T">結構類型</typeparam>
        /// <param name="schema">結構</param>
        /// <returns>語句</returns>
        public static String Build<T>(T schema) where T : ISchema
        {
            // Builds one create table statement per table of the schema, in the schema's table
            // order, and joins them with nothing between; each statement ends with its own
            // semicolon.
            return String.Join(String.Empty, schema.Select(t => {
                // A table may mark at most one primary key column: with two, SingleOrDefault
                // throws InvalidOperationException, and with none no primary key clause is added.
                var pk = t.SingleOrDefault(c => c.PrimaryKey);

                // Example: the Version table of SchemaVersion4 gives create table `Version`
                // (`Version` integer); while a script table ends its column list with ,primary
                // key(`Id`)).
                return "create table `" + t.Name + "` (" + String.Join(",", t.Select(c => c.ToString())) + ((pk == null) ? String.Empty : ",primary key(`" + pk.Name + "`)") + ");";
            }));
        }

        /// <summary>
        /// 建構建表語句
        /// </summary>
        /// <param name="table_name">表格名稱</param>
        /// <param name="columns">欄位</param>
        /// <returns>語句</returns>
        public static String BuildTable(String table_name, IEnumerable<Column> columns)
        {
            // Follows the same rules as Build but for one column set under a name chosen by the
            // caller, which lets MigrateTo create a table under a temporary name with the target
            // table's columns.
            var pk = columns.SingleOrDefault(c => c.PrimaryKey);

            return "create table `" + table_name + "` (" + String.Join(",", columns.Select(c => c.ToString())) + ((pk == null) ? String.Empty : ",primary key(`" + pk.Name + "`)") + ");";
        }

        #endregion Methods
    }

    /// <summary>
    /// BrideVo 資料庫結構 v3
    /// </summary>
    public partial class SchemaVersion3 : ISchema
    {
        #region Properties

        /// <summary>
        /// 取得結構名稱
        /// </summary>
        public String Name { get; } = "3";

        #endregion Properties

        #region Constructors

        /// <summary>
        /// <see cref="SchemaVersion3" /> 實例建構子
        /// </summary>
        internal SchemaVersion3()
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// 解密 SecString 的值
        /// </summary>
        /// <param name="cypher">SecString</param>
        /// <returns>解密結果</returns>
        public static String Decrypt(String cypher)
        {
            // An empty column (a v3 script without Identify) stays empty.
            if (cypher == null)
            {
                return null;
            }

            // DecryptMessage fills ptr through the ref argument with a native buffer that holds
            // the plain text.
            IntPtr ptr = IntPtr.Zero;

            try
            {
                // A false return becomes InvalidOperationException, and the finally block below
                // still runs.
                if (JDEncryptUtil.DecryptMessage(cypher, ref ptr) == false)
                {
                    throw new InvalidOperationException("解密失敗。");
                }

                // PtrToStringAnsi copies the ANSI text up to its terminating null into a managed
                // string, so the result stays valid after the buffer is freed.
                return Marshal.PtrToStringAnsi(ptr);
            }
            finally
            {
                // Runs on success, on the failure throw and on any exception, so each call hands
                // ptr to FreeBuffer exactly once.
                JDEncryptUtil.FreeBuffer(ptr);
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// BrideVo 資料庫結構 v4
    /// </summary>
    public class SchemaVersion4 : ISchema
    {
        #region Properties

        /// <summary>
        /// 取得結構名稱
        /// </summary>
        public String Name { get; } = "4";

        /// <summary>
        /// 取得或設定表格名稱與表格結構的對照表
        /// </summary>
        protected Dictionary<String, SchemaTable> Lookup { get; set; }

        /// <summary>
        /// 取得全部的表格結構
        /// </summary>
        public IEnumerable<SchemaTable> Tables { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// <see cref="SchemaVersion4" /> 實例建構子
        /// </summary>
        internal SchemaVersion4()
        {
            // Creates one table per ScriptType name, skipping the first name Enum.GetNames
            // returns. Each lambda call creates its own Column objects, so no Column instance is
            // shared between tables. Id is the only primary key column, which meets
            // StatementBuilder's limit of one.
            List<SchemaTable> tables = Enum.GetNames(typeof(ScriptType)).Skip(1).Select(k => new SchemaTable
            {
                Name = k,
                Columns = new List<Column>
                {
                    new Column { Name = "Id", Type = typeof(String), NoCase = true, Nullable = false, PrimaryKey = true, Unique = true },
                    new Column { Name = "Name", Type = typeof(String), NoCase = true, Nullable = false },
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
                    new Column { Name = "ParamList", Encrypted = true },
                    new Column { Name = "PlotList", Encrypted = true },
                    new Column { Name = "Description" },
                    new Column { Name = "Extra", Encrypted = true },
                    new Column { Name = "Identify", Encrypted = true },
                    new Column { Name = "CppCode" },
                    new Column { Name = "HCode" },
                    new Column { Name = "PresetFunctionList", Alias = new String[] { "PresetFuncList" } },
                    new Column { Name = "UserFunctionList", Alias = new String[] { "UserFuncList" } }
                }
            }).ToList();

            // Folder has no primary key column, so StatementBuilder writes no primary key clause
            // for it. Its ScriptType column also lists Type as an alias.
            tables.Add(new SchemaTable
            {
                Name = "Folder",
                Columns = new Column[]
                {
                    new Column { Name = "Folder" },
                    new Column { Name = "ScriptType", Type = typeof(Int32), Alias = new String[] { "Type" } }
                }
            });

            // Only in this version is the Version column typed Int32, rendering as integer; the
            // later versions leave the String default and render text.
            tables.Add(new SchemaTable
            {
                Name = "Version",
                Columns = new Column[] { new Column { Name = "Version", Type = typeof(Int32) } }
            });

            // ToDictionary keys tables by their exact name with the default case-sensitive
            // comparer and throws ArgumentException if two tables share a name.
            this.Lookup = tables.ToDictionary(k => k.Name, k => k);
            // Tables keeps the list order, script tables first, then Folder and Version; Build and
            // MigrateTo process tables in this order.
            this.Tables = tables;
        }

        #endregion Constructors

        #region Indexers

        /// <summary>
        /// 取得指定表格的欄位結構
        /// </summary>
        /// <param name="table_name">表格名稱</param>
        /// <returns>欄位結構</returns>
        public IEnumerable<Column> this[String table_name]
        {
            // Returns the SchemaTable itself, seen as its columns. An unknown or differently cased
            // name throws KeyNotFoundException, unlike table equality, which ignores case.
            get { return this.Lookup[table_name]; }
        }

        #endregion Indexers

        #region Methods

        #region IEnumerable

        /// <summary>
        /// 傳回走訪此物件的一次性總列舉值。
        /// </summary>
        /// <returns>枚舉值。</returns>
        public IEnumerator<SchemaTable> GetEnumerator()
        {
            // Enumerating the schema yields its tables, which is what lets Intersect in MigrateTo
            // and Select in StatementBuilder work on whole schemas.
            return this.Tables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Tables.GetEnumerator();
        }

        #endregion IEnumerable

        #endregion Methods
    }

    /// <summary>
    /// BrideVo 資料庫結構 v5
    /// </summary>
    public class SchemaVersion5 : ISchema
    {
        #region Properties

        /// <summary>
        /// 取得結構名稱
        /// </summary>
        public String Name { get; } = "5";

        /// <summary>
        /// 取得或設定表格名稱與表格結構的對照表
        /// </summary>
        protected Dictionary<String, SchemaTable> Lookup { get; set; }

        /// <summary>
        /// 取得全部的表格結構
        /// </summary>
        public IEnumerable<SchemaTable> Tables { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// <see cref="SchemaVersion5" /> 實例建構子
        /// </summary>
        internal SchemaVersion5()
        {
            // Has the same script columns as SchemaVersion4 except CppCode and HCode, so a
            // migration from 4 to 5 does not carry those two columns over.
            List<SchemaTable> tables = Enum.GetNames(typeof(ScriptType)).Skip(1).Select(k => new SchemaTable
            {
                Name = k,
                Columns = new Column[]
                {
                    new Column { Name = "Id", Type = typeof(String), NoCase = true, Nullable = false, PrimaryKey = true, Unique = true },
                    new Column { Name = "Name", Type = typeof(String), NoCase = true, Nullable = false },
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
                    new Column { Name = "ParamList", Encrypted = true },
                    new Column { Name = "PlotList", Encrypted = true },
                    new Column { Name = "Description" },
                    new Column { Name = "Extra", Encrypted = true },
                    new Column { Name = "Identify", Encrypted = true },
                    new Column { Name = "PresetFunctionList", Alias = new String[] { "PresetFuncList" } },
                    new Column { Name = "UserFunctionList", Alias = new String[] { "UserFuncList" } }
                }
            }).ToList();

            tables.Add(new SchemaTable
            {
                Name = "Folder",
                Columns = new Column[]
                {
                    new Column { Name = "Folder" },
                    new Column { Name = "ScriptType", Type = typeof(Int32), Alias = new String[] { "Type" } }
                }
            });

            // Version sets no Type here, so it takes the String default and renders as text.
            tables.Add(new SchemaTable
            {
                Name = "Version",
                Columns = new Column[] { new Column { Name = "Version" } }
            });

            // Same case-sensitive name map as in SchemaVersion4, serving the indexer below.
            this.Lookup = tables.ToDictionary(k => k.Name, k => k);
            this.Tables = tables;
        }

        #endregion Constructors

        #region Indexers

        /// <summary>
        /// 取得指定表格的欄位結構
        /// </summary>
        /// <param name="table_name">表格名稱</param>
        /// <returns>欄位結構</returns>
        public IEnumerable<Column> this[String table_name]
        {
            get { return this.Lookup[table_name]; }
        }

        #endregion Indexers

        #region Methods

        #region IEnumerable

        /// <summary>
        /// 傳回走訪此物件的一次性總列舉值。
        /// </summary>
        /// <returns>枚舉值。</returns>
        public IEnumerator<SchemaTable> GetEnumerator()
        {
            return this.Tables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Tables.GetEnumerator();
        }

        #endregion IEnumerable

        #endregion Methods
    }

    /// <summary>
    /// BrideVo 資料庫結構 v6
    /// </summary>
    public class SchemaVersion6 : ISchema
    {
        #region Properties

        /// <summary>
        /// 取得結構名稱
        /// </summary>
        public String Name { get; } = "6";

        /// <summary>
        /// 取得或設定表格名稱與表格結構的對照表
        /// </summary>
        protected Dictionary<String, SchemaTable> Lookup { get; set; }

        /// <summary>
        /// 取得全部的表格結構
        /// </summary>
        public IEnumerable<SchemaTable> Tables { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// <see cref="SchemaVersion6" /> 實例建構子
        /// </summary>
        internal SchemaVersion6()
        {
            // Compared with SchemaVersion5, adds encrypted CPPCode, HCode and DueDate and moves
            // Description, ParamList and the function lists earlier. The copy in MigrateTo names
            // its columns, so the new order does not misplace data.
            List<SchemaTable> tables = Enum.GetNames(typeof(ScriptType)).Skip(1).Select(k => new SchemaTable
            {
                Name = k,
                Columns = new Column[]
                {
                    new Column { Name = "Id", Type = typeof(String), NoCase = true, Nullable = false, PrimaryKey = true, Unique = true },
                    new Column { Name = "Name", Type = typeof(String), NoCase = true, Nullable = false },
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
                    new Column { Name = "CPPCode", Encrypted = true },
                    new Column { Name = "HCode", Encrypted = true },
                    new Column { Name = "ParamList", Encrypted = true },
                    new Column { Name = "PresetFunctionList", Alias = new String[] { "PresetFuncList" } },
                    new Column { Name = "UserFunctionList", Alias = new String[] { "UserFuncList" } },
                    new Column { Name = "PlotList", Encrypted = true },
                    new Column { Name = "Extra", Encrypted = true },
                    new Column { Name = "Identify", Encrypted = true },
                    new Column { Name = "DueDate", Encrypted = true }
                }
            }).ToList();

            // Folder gains ParentPath, which stays null in rows migrated from earlier versions.
            tables.Add(new SchemaTable
            {
                Name = "Folder",
                Columns = new Column[]
                {
                    new Column { Name = "Folder" },
                    new Column { Name = "ScriptType", Type = typeof(Int32), Alias = new String[] { "Type" } },
                    new Column { Name = "ParentPath" }
                }
            });

            tables.Add(new SchemaTable
            {
                Name = "Version",
                Columns = new Column[] { new Column { Name = "Version" } }
            });

            this.Lookup = tables.ToDictionary(k => k.Name, k => k);
            this.Tables = tables;
        }

        #endregion Constructors

        #region Indexers

        /// <summary>
        /// 取得指定表格的欄位結構
        /// </summary>
        /// <param name="table_name">表格名稱</param>
        /// <returns>欄位結構</returns>
        public IEnumerable<Column> this[String table_name]
        {
            get { return this.Lookup[table_name]; }
        }

        #endregion Indexers

        #region Methods

        #region IEnumerable

        /// <summary>
        /// 傳回走訪此物件的一次性總列舉值。
        /// </summary>
        /// <returns>枚舉值。</returns>
        public IEnumerator<SchemaTable> GetEnumerator()
        {
            return this.Tables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Tables.GetEnumerator();
        }

        #endregion IEnumerable

        #endregion Methods
    }

    /// <summary>
    /// BrideVo 資料庫結構 v6.1
    /// </summary>
    public class SchemaVersion6Point1 : ISchema
    {
        #region Properties

        /// <summary>
        /// 取得結構名稱
        /// </summary>
        public String Name { get; } = "6.1";

        /// <summary>
        /// 取得或設定表格名稱與表格結構的對照表
        /// </summary>
        protected Dictionary<String, SchemaTable> Lookup { get; set; }

        /// <summary>
        /// 取得全部的表格結構
        /// </summary>
        public IEnumerable<SchemaTable> Tables { get; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// <see cref="SchemaVersion6Point1" /> 實例建構子
        /// </summary>
        internal SchemaVersion6Point1()
        {
            // Defines the same tables and columns as SchemaVersion6 and differs only in Name. A
            // migration from 6 to 6.1 therefore rebuilds every table, copies all columns and
            // records 6.1 as the version.
            List<SchemaTable> tables = Enum.GetNames(typeof(ScriptType)).Skip(1).Select(k => new SchemaTable
            {
                Name = k,
                Columns = new Column[]
                {
                    new Column { Name = "Id", Type = typeof(String), NoCase = true, Nullable = false, PrimaryKey = true, Unique = true },
                    new Column { Name = "Name", Type = typeof(String), NoCase = true, Nullable = false },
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
                    new Column { Name = "CPPCode", Encrypted = true },
                    new Column { Name = "HCode", Encrypted = true },
                    new Column { Name = "ParamList", Encrypted = true },
                    new Column { Name = "PresetFunctionList", Alias = new String[] { "PresetFuncList" } },
                    new Column { Name = "UserFunctionList", Alias = new String[] { "UserFuncList" } },
                    new Column { Name = "PlotList", Encrypted = true },
                    new Column { Name = "Extra", Encrypted = true },
                    new Column { Name = "Identify", Encrypted = true },
                    new Column { Name = "DueDate", Encrypted = true }
                }
            }).ToList();

            tables.Add(new SchemaTable
            {
                Name = "Folder",
                Columns = new Column[]
                {
                    new Column { Name = "Folder" },
                    new Column { Name = "ScriptType", Type = typeof(Int32), Alias = new String[] { "Type" } },
                    new Column { Name = "ParentPath" }
                }
            });

            tables.Add(new SchemaTable
            {
                Name = "Version",
                Columns = new Column[] { new Column { Name = "Version" } }
            });

            this.Lookup = tables.ToDictionary(k => k.Name, k => k);
            this.Tables = tables;
        }

        #endregion Constructors

        #region Indexers

        /// <summary>
        /// 取得指定表格的欄位結構
        /// </summary>
        /// <param name="table_name">表格名稱</param>
        /// <returns>欄位結構</returns>
        public IEnumerable<Column> this[String table_name]
        {
            get { return this.Lookup[table_name]; }
        }

        #endregion Indexers

        #region Methods

        #region IEnumerable

        /// <summary>
        /// 傳回走訪此物件的一次性總列舉值。
        /// </summary>
        /// <returns>枚舉值。</returns>
        public IEnumerator<SchemaTable> GetEnumerator()
        {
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
