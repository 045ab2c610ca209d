/*
 * Stores scripts and script folders in SQLite files, one file per preset or per application and
 * user pair, chosen from each request's keys. Every public operation turns its argument into
 * dynamic requests through Normalize, groups them by the file they address, and for each group
 * calls CreateConnection, which first creates, completes or migrates that file and then hands back
 * a connection that is not yet open. Writes build one multi-statement command per group or batch,
 * with parameters suffixed by the request's index, run it in a transaction and commit only when
 * DryRun is off. Under ReadOnly the writing methods throw before any file is touched. Reads decode
 * encrypted and XML-held columns into FolderDoc, ScriptDoc or ScriptCompileInfo objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using System.Data.SQLite;
using System.Dynamic;

using BrideVo.Common.Script;
using BrideVo.Common.Data;
using BrideVo.Script;
using BrideVo.Common;
using BrideVo.Util;
using BrideVo.Xml;
using BrideVo.Script.Property.Extra;
using BrideVo.Script.Property.Plot;
using BrideVo.Script.Property.Arg;
using CalteTor.Schema;
using static CalteTor.StorageSqliteExtension;

namespace CalteTor
{
    /// <summary>
    /// Implements IStorage over System.Data.SQLite. No connection is kept between calls: each
    /// operation opens and disposes its own connection per file, so the properties below are the
    /// only state the methods share.
    /// </summary>
    public class StorageSqlite : IStorage
    {
        /// <summary>
        /// Prepares the file named by builder and returns a new connection to it that is not yet
        /// open; callers open and dispose it. Under ReadOnly the file must already exist and is not
        /// touched. Otherwise an existing file gets its missing script tables created and its
        /// schema migrated, and a missing file is created from the current Schema together with its
        /// version row.
        /// </summary>
        private SQLiteConnection CreateConnection(SQLiteConnectionStringBuilder builder)
        {
            // Existence is checked before any connection opens, because opening a read-write
            // SQLite connection on a missing path creates an empty file.
            var file_exists = System.IO.File.Exists(builder.DataSource);
            if(ReadOnly)
            {
                if (file_exists)
                    return new SQLiteConnection(builder.ConnectionString, true);
                else throw new System.IO.FileNotFoundException("唯讀模式下檔案必須已經存在。", builder.DataSource);
            }
            // An existing file is first completed with any missing script tables; only then is its
            // stored version read and compared with the current schema.
            if (file_exists)
            {
                using (var conn = new SQLiteConnection(builder.ConnectionString, true))
                {
                    conn.Open();
                    NormalizeDatabase(conn);
                    using (var trans = conn.BeginTransaction())
                    {
                        // GetDbVersion reads the version row; its value, turned into a string,
                        // selects the schema the file was written with.
                        var ver = GetDbVersion(conn, trans);
                        var schema = (ver.Version as object).ToString().SelectSchema();
                        // When the stored schema is the current one, nothing is written and the
                        // transaction is disposed unused.
                        if (schema != Schema)
                        {
                            // A v3 file is the older store's: its helper re-encodes the old
                            // encoding and then migrates the layout.
                            if (schema is SchemaVersion3)
                                XQScriptStore.StoreSqlite.CheckDbVersion(conn, null, null);
                            else
                                schema.MigrateTo(Schema, conn, trans);
                            // The vacuum runs only after the commit because SQLite refuses VACUUM
                            // inside an open transaction; it compacts the file after the migration
                            // has rewritten it.
                            trans.Commit();
                            using (var cmd_vacuum = new SQLiteCommand("vacuum;", conn))
                                cmd_vacuum.ExecuteNonQuery();
                        }
                    }
                }
            }
            else
            {
                // A missing file is built in memory first and then copied whole into the new file,
                // so the file on disk only appears once its tables and version row are complete.
                using (var conn_mem = new SQLiteConnection("data source=:memory:"))
                {
                    GlobalConfig.Logger.LogInfo("File not Exists: " + builder.DataSource + ".");
                    conn_mem.Open();
                    using (var trans_mem = conn_mem.BeginTransaction())
                    {
                        // The transaction is passed in, so FormatDatabase leaves the commit to
                        // this code; DryRun does not stop a missing file from being created here.
                        FormatDatabase(conn_mem, trans_mem);
                        trans_mem.Commit();
                    }
                    // The parent folder of the full database path is created when absent, since
                    // SQLite creates the file itself but not its directories.
                    if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(builder.DataSource))))
                    {
                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(builder.DataSource)));
                    }
                    using (var conn = new SQLiteConnection(builder.ConnectionString, true))
                    {
                        conn.Open();
                        // Copies the in-memory main database into the file's main database; a page
                        // count of -1 copies every page in one step.
                        conn_mem.BackupDatabase(conn, "main", "main", -1, null, 0);
                    }
                }
            }
            // A fresh connection is returned in every branch; the connections above only prepared
            // the file and are already disposed.
            return new SQLiteConnection(builder.ConnectionString, true);
        }

        /// <summary>
        /// Maps a request to the path of its SQLite file. Preset "P" gives SystemDir + BinDir +
        /// "P\P_Script.sqlite"; AppId "A" with UserId "U" gives WorkingDirectory + DataDir +
        /// "A/U/A_U_script.sqlite", using the platform's directory separator.
        /// </summary>
        protected virtual SQLiteConnectionStringBuilder CreateBuilder(dynamic q)
        {
            var args = (q as IDictionary<string, object>);
            // A Preset may not come with AppId or UserId; the exception message quotes the
            // non-empty values of those keys that are present.
            if (args.ContainsKey("Preset"))
            {
                if (args.ContainsKey("AppId") || args.ContainsKey("UserId"))
                {
                    var ex_msg = "不能同時具有 ";
                    var split_str = ", ";
                    var names = new string[] { (args.ContainsKey("Preset") ? q.Preset : null), (args.ContainsKey("AppId") ? q.AppId : null), (args.ContainsKey("UserId") ? q.UserId : null) }.Where(s => !string.IsNullOrEmpty(s));
                    throw new ArgumentException(ex_msg + string.Join(split_str, names.Select(s_ => ("\"" + s_ + "\""))));
                }
                var builder = new SQLiteConnectionStringBuilder();
                // The separator before the file name is a literal backslash here, whereas the
                // AppId and UserId path uses the platform separator.
                builder.DataSource = string.Format("{0}{1}{2}\\{3}_Script.sqlite", GlobalConfig.SystemDir, GlobalConfig.BinDir, q.Preset, q.Preset);
                return builder;
            }
            else if (args.ContainsKey("AppId") && args.ContainsKey("UserId"))
            {
                var builder = new SQLiteConnectionStringBuilder();
                builder.DataSource = string.Format("{0}{1}{2}{6}{3}{6}{4}_{5}_script.sqlite", WorkingDirectory, GlobalConfig.DataDir, q.AppId, q.UserId, q.AppId, q.UserId, System.IO.Path.DirectorySeparatorChar);
                return builder;
            }
            else throw new ArgumentException("StorageSqlite 無法建立適當的連線字串。");
        }

        /// <summary>
        /// Creates the table of each script type that an existing file lacks, using that type's
        /// definition from Schema, then vacuums. Enum.GetNames lists the ScriptType names in order
        /// of value and Skip(1) leaves out the first. The set difference compares names exactly,
        /// while the schema lookup ignores case. When no table is missing, nothing is written and
        /// the transaction is disposed unused.
        /// </summary>
        private void NormalizeDatabase(SQLiteConnection conn)
        {
            var do_vacuum = false;
            using (var trans = conn.BeginTransaction())
            {
                IEnumerable<string> nonexisted = null;
                using (var cmd_query = new SQLiteCommand("select name from sqlite_master where type='table'", conn, trans))
                {
                    var existed = cmd_query.ExecuteQuery().Select(i => i.name as string);
                    nonexisted = Enum.GetNames(typeof(BrideVo.Script.ScriptType)).Skip(1).Except(existed);
                }
                if (nonexisted.Any())
                {
                    // Only schema entries whose name matches a missing type are built, and their
                    // CREATE statements are joined into one command.
                    var table_defines = Schema.Where(t => nonexisted.Contains(t.Name, StringComparer.OrdinalIgnoreCase)).Select(t => StatementBuilder.BuildTable(t.Name, t));
                    using (var cmd_norm = new SQLiteCommand(string.Join(string.Empty, table_defines), conn, trans))
                    {
                        cmd_norm.ExecuteNonQuery();
                    }
                    do_vacuum = true;
                    trans.Commit();
                }
            }
            // The vacuum waits until the transaction is committed and disposed, as SQLite rejects
            // VACUUM inside a transaction.
            if (do_vacuum)
                using (var cmd_vacuum = new SQLiteCommand("vacuum;", conn))
                    cmd_vacuum.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates every table in Schema and inserts one Version row holding
        /// GlobalConfig.SqliteVersion. A supplied transaction belongs to the caller, who must
        /// commit it. With none supplied, this method begins one, commits it unless DryRun is set
        /// and disposes it in finally, which rolls back anything uncommitted, including after a
        /// failure.
        /// </summary>
        private void FormatDatabase(SQLiteConnection conn, SQLiteTransaction trans = null)
        {
            GlobalConfig.Logger.LogInfo("格式化本地資料庫.");
            bool has_begun = false;
            if (trans == null)
            {
                has_begun = true;
                trans = conn.BeginTransaction();
            }
            try
            {
                using (var cmd_table = new SQLiteCommand(StatementBuilder.Build(Schema), conn, trans))
                    cmd_table.ExecuteNonQuery();
                using (var cmd_version = new SQLiteCommand("insert into Version (version) values (@Version)", conn, trans))
                {
                    cmd_version.Parameters.AddWithValue("@Version", GlobalConfig.SqliteVersion);
                    // An insert that reports no affected row counts as a failure and aborts the
                    // format.
                    if (cmd_version.ExecuteNonQuery() <= 0)
                        throw new InvalidOperationException("\"" + cmd_version.CommandText + "\" 執行失敗於 \"" + conn.ConnectionString + "\"。");
                }
                if (has_begun)
                {
                    if(!DryRun) trans.Commit();
                }
            }
            finally
            {
                if (has_begun)
                {
                    trans.Dispose();
                }
            }
        }

        /// <summary>
        /// Gives the key that groups requests addressing the same file, so each file is prepared
        /// and opened once per call: {Preset:"P"} gives "P" and {AppId:"A", UserId:"U"} gives
        /// "A/U". As in CreateBuilder, Preset wins when present.
        /// </summary>
        protected virtual string QueryGroupKeySelector(dynamic s)
        {
            if ((s as IDictionary<string, object>).ContainsKey("Preset"))
                return string.Format("{0}", s.Preset);
            else return string.Format("{0}/{1}", s.AppId, s.UserId);
        }

        /// <summary>
        /// Returns an ExpandoObject whose Version member holds the Version column of the version
        /// table's first row. When the table has no row, Version is never set, and reading it from
        /// the result throws a binder exception.
        /// </summary>
        private dynamic GetDbVersion(SQLiteConnection conn, SQLiteTransaction trans)
        {
            dynamic ret = new ExpandoObject();
            using (var cmd_ver = new SQLiteCommand("select * from version", conn, trans))
            using (var reader = cmd_ver.ExecuteReader())
            {
                if (reader.Read())
                {
                    ret.Version = reader["Version"];
                }
            }
            return ret;
        }

        #region Implement Interface(IStorage)

        /// <summary>
        /// Schema that new files are formatted with and existing files are migrated to.
        /// FormatDatabase writes GlobalConfig.SqliteVersion into the version row whatever this is
        /// set to.
        /// </summary>
        public CalteTor.Schema.ISchema Schema { get; set; } = CalteTor.Schema.SchemaExtensions.SelectSchema(GlobalConfig.SqliteVersion);

        /// <summary>
        /// Root folder for AppId and UserId files; Preset files do not use it.
        /// </summary>
        public string WorkingDirectory { get; set; } = GlobalConfig.XSFolder; 

        /// <summary>
        /// Count handed to Split when inserting or updating scripts; each piece Split yields
        /// becomes one multi-statement command. With eight processors it is 16.
        /// </summary>
        public int IterationStep { get; set; } = Environment.ProcessorCount * 2;

        #endregion

        #region Implement Interface(IQueryScript)

        /// <summary>
        /// When set, the write methods run every statement but never commit, so disposing the
        /// transaction rolls the changes back. File creation and migration in CreateConnection are
        /// not affected.
        /// </summary>
        public bool DryRun { get; set; }

        /// <summary>
        /// When set, every write method throws InvalidOperationException directly rather than
        /// through its task, and CreateConnection requires the file to exist.
        /// </summary>
        public bool ReadOnly { get; set; }

        #endregion

        #region Implement Interface(IPersistScript)

        /// <summary>
        /// Prepares the file of the first normalized request and reports whether it was missing
        /// beforehand: true means CreateConnection has just created it, and false means it already
        /// existed and may have been completed or migrated. The task is already complete on return,
        /// and exceptions are thrown rather than stored in it.
        /// </summary>
        public Task<bool> Establish(object _q)
        {
            var q = Normalize(_q).First();
            var tcs = new TaskCompletionSource<bool>();
            var builder = CreateBuilder(q);
            // Existence is sampled before CreateConnection, which creates a missing file, so the
            // result tells whether this call created it.
            var file_exi = System.IO.File.Exists(builder.DataSource);
            // The connection is disposed without being opened; only the preparation done inside
            // CreateConnection matters here.
            using (CreateConnection(builder)) { }
            tcs.SetResult(!file_exi);
            return tcs.Task;
        }

        /// <summary>
        /// Drops every table listed in Schema and recreates them with a fresh version row in one
        /// transaction, discarding all scripts and folders in the first request's file. If one of
        /// the drops names a table that does not exist, the command fails before anything is
        /// committed.
        /// </summary>
        public Task RebuildDatabase(object _q)
        {
            if(ReadOnly) throw new InvalidOperationException("唯讀模式下無法重建資料庫。");
            var q = Normalize(_q).First();
            var tcs = new TaskCompletionSource<dynamic>();
            using (var conn = CreateConnection(CreateBuilder(q)))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    // The aggregate turns the schema into one string such as "drop table T1;drop
                    // table T2;".
                    using (var cmd_drop = new SQLiteCommand(Schema.Aggregate(new StringBuilder(), (a, c) => {
                        a.Append("drop table "+c.Name+";");
                        return a;
                    }, a => a.ToString()), conn, trans))
                    {
                        cmd_drop.ExecuteNonQuery();
                    }
                    // FormatDatabase receives this transaction, so table creation and the version
                    // insert commit or roll back together with the drops.
                    FormatDatabase(conn, trans);
                    if (!DryRun) trans.Commit();
                }
            }
            tcs.SetResult(null);
            return tcs.Task;
        }

        /// <summary>
        /// Drops and recreates the tables named by each request's Table key, file by file, losing
        /// their rows. Each file's group runs in its own transaction, so a failure in a later file
        /// leaves earlier files already rebuilt. Exceptions are thrown directly, not through the
        /// task.
        /// </summary>
        public Task RebuildScriptTable(object _q)
        {
            if (ReadOnly) throw new InvalidOperationException("唯讀模式下無法重建資料表。");
            var qs = Normalize(_q);
            var tcs = new TaskCompletionSource<dynamic>();
            foreach (var g in qs.GroupBy(QueryGroupKeySelector))
            {
                using (var conn = CreateConnection(CreateBuilder(g.First())))
                {
                    conn.Open();
                    using (var trans = conn.BeginTransaction())
                    {
                        // The drops are appended to one command, so requests for T1 and T2 give
                        // "drop table T1;drop table T2;", and a table named twice fails on its
                        // second drop.
                        using (var cmd_drop = g.Select(g_ => string.Format("drop table {0};", g_.Table)).Aggregate(new SQLiteCommand("", conn, trans), (a, c) => { a.CommandText += c; return a; }))
                            cmd_drop.ExecuteNonQuery();
                        using (var cmd_normal = new SQLiteCommand(string.Join(string.Empty, g.Select(g_ => 
                        {
                            var table_name = g_.Table as string;
                            // Schema is indexed by the same name, so each Table value must name a
                            // table the schema defines.
                            return StatementBuilder.BuildTable(table_name, Schema[table_name]);
                        })), conn, trans))
                            cmd_normal.ExecuteNonQuery();
                        if (!DryRun) trans.Commit();
                    }
                }
            }
            tcs.SetResult(null);
            return tcs.Task;
        }

        /// <summary>
        /// Inserts one Folder row per request. Each file's requests share one transaction and one
        /// multi-statement command. After the ReadOnly check, failures are stored in the returned
        /// task; a failing group rolls back, while groups already processed keep their commits.
        /// </summary>
        public Task InsertScriptFoldersAsync(object _q)
        {
            if(ReadOnly)
                throw new InvalidOperationException("唯讀模式下無法新增腳本資料夾。");
            var tcs = new TaskCompletionSource<dynamic>();
            try
            {
                foreach (var g in Normalize(_q).GroupBy(QueryGroupKeySelector))
                {
                    using (var conn = CreateConnection(CreateBuilder(g.First())))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            // The seed holds the SQL text, the list of parameter binders and the
                            // request's index. Each step returns a new Tuple, so every binder's
                            // captured a keeps its own index: request 0 binds @X_0 and request 1
                            // binds @X_1 for a column X without clashing.
                            using (var cmd_ins = g.Aggregate(Tuple.Create(new StringBuilder(), new List<Action<SQLiteCommand>>(), 0),
                                (a, c) =>
                                {
                                    var schema_name = "Folder";
                                    var cols = Schema[schema_name];
                                    var dict = c as IDictionary<string, object>;
                                    // The values are positional, in the order of the Folder
                                    // schema's columns, so that order has to match the table's.
                                    a.Item1.AppendLine("insert into " + schema_name + " values(" + string.Join(",",
                                        cols.Select(o => string.Format(@"@{0}_{1}", o.Name, a.Item3))) + ");");
                                    a.Item2.Add(cmd_ =>
                                    {
                                        // Only unencrypted columns are bound. A value under the
                                        // column's own name comes first; failing that, any alias
                                        // key present supplies it; with neither, the column binds
                                        // null.
                                        foreach (var o in cols.Where(o => !o.Encrypted))
                                            if (dict.ContainsKey(o.Name))
                                                cmd_.Parameters.AddWithValue(string.Format(@"@{0}_{1}", o.Name, a.Item3), dict[o.Name]);
                                            else if (o.Alias == null || o.Alias.All(i => !dict.ContainsKey(i)))
                                                cmd_.Parameters.AddWithValue(string.Format(@"@{0}_{1}", o.Name, a.Item3), null);
                                            else foreach (var i in o.Alias)
                                                    if (dict.ContainsKey(i))
                                                        cmd_.Parameters.AddWithValue(string.Format(@"@{0}_{1}", o.Name, a.Item3), dict[i]);
                                    });
                                    return Tuple.Create(a.Item1, a.Item2, a.Item3 + 1);
                                },
                                a =>
                                {
                                    // The command is created once every statement is appended, and
                                    // then each binder adds its parameters to it.
                                    var cmd = new SQLiteCommand(a.Item1.ToString(), conn, trans);
                                    foreach (var i in a.Item2)
                                        i(cmd);
                                    return cmd;
                                }))
                            {
                                // ExecuteNonQuery returns the rows changed by all statements
                                // together, so three requests must change at least three rows.
                                if (cmd_ins.ExecuteNonQuery() < g.Count())
                                    throw new InvalidOperationException("\"" + cmd_ins.CommandText + "\" 執行失敗於 \"" + conn.ConnectionString + "\"。");
                                if(!DryRun) trans.Commit();
                            }
                        }
                    }
                }
                tcs.SetResult(null);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Deletes Folder rows per request: with Folder and Type, that one folder of that type;
        /// with Type alone, every folder of that type. A request without Type faults the whole call
        /// through the task.
        /// </summary>
        public Task DeleteScriptFoldersAsync(object _q)
        {
            if (ReadOnly)
                throw new InvalidOperationException("唯讀模式下無法刪除腳本資料夾。");
            var tcs = new TaskCompletionSource<dynamic>();
            try
            {
                foreach (var g in Normalize(_q).GroupBy(QueryGroupKeySelector))
                {
                    using (var conn = CreateConnection(CreateBuilder(g.First())))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            using (var cmd_del = g.Aggregate(Tuple.Create(new StringBuilder(), new List<Action<SQLiteCommand>>(), 0),
                                (a, c) =>
                                {
                                    var dict = c as IDictionary<string, object>;
                                    if (dict.ContainsKey("Folder") && dict.ContainsKey("Type"))
                                    {
                                        // The same index fills both placeholders, so request 2
                                        // binds @Folder_2 and @Type_2.
                                        a.Item1.AppendLine(string.Format("delete from folder where folder=@Folder_{0} and scripttype=@Type_{1};", a.Item3, a.Item3));
                                        a.Item2.Add(cmd_ =>
                                        {
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Folder_{0}", a.Item3), c.Folder);
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Type_{0}", a.Item3), c.Type);
                                        });
                                    }
                                    else if (dict.ContainsKey("Type"))
                                    {
                                        a.Item1.AppendLine(string.Format("delete from folder where scripttype=@Type_{0};", a.Item3));
                                        a.Item2.Add(cmd_ =>
                                        {
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Type_{0}", a.Item3), c.Type);
                                        });
                                    }
                                    else throw new InvalidOperationException("於 {" + string.Join(", ", dict.Keys) + "} 找不到可用的鍵值。");
                                    return Tuple.Create(a.Item1, a.Item2, a.Item3 + 1);
                                },
                                a =>
                                {
                                    var cmd = new SQLiteCommand(a.Item1.ToString(), conn, trans);
                                    foreach (var i in a.Item2)
                                        i(cmd);
                                    return cmd;
                                }))
                            {
                                // Only the total over all statements is compared with the request
                                // count, and a Type-only delete may count several rows toward it.
                                if (cmd_del.ExecuteNonQuery() < g.Count())
                                    throw new InvalidOperationException("\"" + cmd_del.CommandText + "\" 執行失敗於 \"" + conn.ConnectionString + "\"。");
                                if (!DryRun) trans.Commit();
                            }
                        }
                    }
                }
                tcs.SetResult(null);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Reads folders without a transaction. Per request, Folder with Type selects one folder,
        /// Type alone selects all folders of that type, and no key selects every folder. Each
        /// statement yields its own result set and rows are appended in order, so overlapping
        /// requests return the same folder more than once.
        /// </summary>
        public Task<IEnumerable<FolderDoc>> QueryScriptFoldersAsync(object _q)
        {
            var tcs = new TaskCompletionSource<IEnumerable<FolderDoc>>();
            try
            {
                var qs = Normalize(_q);
                var ret = new List<FolderDoc>();
                foreach (var g in qs.GroupBy(QueryGroupKeySelector))
                {
                    using (var conn = CreateConnection(CreateBuilder(g.First())))
                    {
                        conn.Open();
                        // The same tuple pattern as the write methods builds one command, here
                        // without a transaction because it only reads.
                        using (var cmd_query = g.Aggregate(Tuple.Create(new StringBuilder(), new List<Action<SQLiteCommand>>(), 0),
                            (a, c) =>
                            {
                                var dict = c as IDictionary<string, object>;
                                // A request with Folder is also read for Type; if Type is absent,
                                // the dynamic access throws and the task faults.
                                if (dict.ContainsKey("Folder"))
                                {
                                    a.Item1.AppendLine(string.Format("select * from folder where folder=@Folder_{0} and scripttype=@Type_{1};", a.Item3, a.Item3));
                                    a.Item2.Add(cmd_ =>
                                    {
                                        cmd_.Parameters.AddWithValue(string.Format(@"@Folder_{0}", a.Item3), c.Folder);
                                        cmd_.Parameters.AddWithValue(string.Format(@"@Type_{0}", a.Item3), c.Type);
                                    });
                                }
                                else if (dict.ContainsKey("Type"))
                                {
                                    a.Item1.AppendLine(string.Format("select * from folder where scripttype=@Type_{0};", a.Item3));
                                    a.Item2.Add(cmd_ =>
                                    {
                                        cmd_.Parameters.AddWithValue(string.Format(@"@Type_{0}", a.Item3), c.Type);
                                    });
                                }
                                else
                                {
                                    a.Item1.AppendLine("select * from folder;");
                                    // A null binder stands for a statement with no parameters; the
                                    // ?.Invoke below skips it.
                                    a.Item2.Add(null);
                                }
                                return Tuple.Create(a.Item1, a.Item2, a.Item3 + 1);
                            },
                            a =>
                            {
                                var cmd = new SQLiteCommand(a.Item1.ToString(), conn);
                                foreach (var i in a.Item2)
                                    i?.Invoke(cmd);
                                return cmd;
                            }))
                        {
                            using (var reader = cmd_query.ExecuteReader())
                            {
                                // NextResult moves to the next statement's result set, so every
                                // request's rows are read before the reader closes.
                                do
                                {
                                    while (reader.Read())
                                    {
                                        // GetValues returns the row as a name/value collection of
                                        // strings, which is why ScriptType is parsed back with
                                        // int.Parse.
                                        var value = reader.GetValues();
                                        ret.Add(new FolderDoc() { Name = value["Folder"], ScriptType = (ScriptType)int.Parse(value["ScriptType"]) });
                                    }
                                } while (reader.NextResult());
                            }
                        }
                    }
                }
                // The list goes into the task only after every file has been read; an exception
                // part-way discards what was gathered.
                tcs.SetResult(ret);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Inserts scripts into the table named after each request's ScriptType. Every schema
        /// column gets a parameter. A key that is missing or null binds null. Encrypted columns store the
        /// encrypted text of the value's ToString.
        /// </summary>
        public Task InsertScriptsAsync(object _q)
        {
            if (ReadOnly) throw new InvalidOperationException("唯讀模式下無法新增腳本。");
            var tcs = new TaskCompletionSource<dynamic>();
            try
            {
                // Each file gets one transaction for all its batches, committed only after every
                // batch has run, so one failing batch rolls back the whole file.
                foreach (var g in Normalize(_q).GroupBy(QueryGroupKeySelector))
                {
                    using (var conn = CreateConnection(CreateBuilder(g.First())))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            // Each piece from Split becomes one command, and its parameter indexes
                            // start at 0 again because every Aggregate gets a fresh seed.
                            foreach(var g_ in g.Split(IterationStep))
                                using (var cmd_ins = g_.Aggregate(Tuple.Create(new StringBuilder(), new List<Action<SQLiteCommand>>(), 0),
                                    (a, c) =>
                                    {
                                        // The request's Type, cast to ScriptType, names both the
                                        // table and its schema entry, so requests of different
                                        // types in one batch write to different tables.
                                        var schema_name = ((ScriptType)c.Type).ToString();
                                        var cols = Schema[schema_name];
                                        var dict = c as IDictionary<string, object>;
                                        a.Item1.AppendLine("insert into " + schema_name + " values(" + string.Join(",",
                                            cols.Select(o => string.Format(@"@{0}_{1}", o.Name, a.Item3))) + ");");
                                        a.Item2.Add(cmd_ =>
                                        {
                                            foreach (var o in cols.Where(o => !o.Encrypted))
                                                cmd_.Parameters.AddWithValue(string.Format(@"@{0}_{1}", o.Name, a.Item3), dict.ContainsKey(o.Name) ? dict[o.Name] : null);
                                            foreach (var o in cols.Where(o => o.Encrypted))
                                                cmd_.Parameters.AddWithValue(string.Format(@"@{0}_{1}", o.Name, a.Item3), dict.ContainsKey(o.Name) && dict[o.Name] != null ? Utils.Encrypt(dict[o.Name].ToString()) : null);
                                        });
                                        return Tuple.Create(a.Item1, a.Item2, a.Item3 + 1);
                                    },
                                    a =>
                                    {
                                        var cmd = new SQLiteCommand(a.Item1.ToString(), conn, trans);
                                        foreach (var i in a.Item2)
                                            i(cmd);
                                        return cmd;
                                    }))
                                {
                                    // Checked per batch: a piece of 16 requests must change at
                                    // least 16 rows.
                                    if (cmd_ins.ExecuteNonQuery() < g_.Count())
                                        throw new InvalidOperationException("\"" + cmd_ins.CommandText + "\" 執行失敗於 \"" + conn.ConnectionString + "\"。");
                                }
                            if(!DryRun) trans.Commit();
                        }
                    }
                }
                tcs.SetResult(null);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Deletes scripts from the table of each request's Type. Id comes first; otherwise Name
        /// with Folder deletes that script in that folder, and Folder alone empties the folder. A
        /// request with none of these keys faults the task. Name matching here has no collate
        /// clause, unlike in QueryScriptsAsync.
        /// </summary>
        public Task DeleteScriptsAsync(object _q)
        {
            if (ReadOnly) throw new InvalidOperationException("唯讀模式下無法刪除腳本。");
            var tcs = new TaskCompletionSource<dynamic>();
            try
            {
                foreach (var g in Normalize(_q).GroupBy(QueryGroupKeySelector))
                {
                    using (var conn = CreateConnection(CreateBuilder(g.First())))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            using (var cmd_del = g.Aggregate(Tuple.Create(new StringBuilder(), new List<Action<SQLiteCommand>>(), 0),
                                (a, c) =>
                                {
                                    var table_name = ((ScriptType)c.Type).ToString();
                                    var dict = c as IDictionary<string, object>;

                                    // The order of these checks sets priority: when Id is present,
                                    // any Name or Folder keys on the same request are ignored.
                                    if (dict.ContainsKey("Id"))
                                    {
                                        a.Item1.AppendLine(string.Format("delete from {0} where id=@Id_{1};", table_name, a.Item3));
                                        a.Item2.Add(cmd_ =>
                                        {
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Id_{0}", a.Item3), c.Id);
                                        });
                                    }
                                    else if (dict.ContainsKey("Name") && dict.ContainsKey("Folder"))
                                    {
                                        a.Item1.AppendLine(string.Format("delete from {0} where name=@Name_{1} and folder=@Folder_{2};", table_name, a.Item3, a.Item3));
                                        a.Item2.Add(cmd_ =>
                                        {
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Name_{0}", a.Item3), c.Name);
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Folder_{0}", a.Item3), c.Folder);
                                        });
                                    }
                                    else if (dict.ContainsKey("Folder"))
                                    {
                                        a.Item1.AppendLine(string.Format("delete from {0} where folder=@Folder_{1};", table_name, a.Item3));
                                        a.Item2.Add(cmd_ =>
                                        {
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Folder_{0}", a.Item3), c.Folder);
                                        });
                                    }
                                    else throw new InvalidOperationException("於 {" + string.Join(", ", dict.Keys) + "} 找不到可用的鍵值。");

                                    return Tuple.Create(a.Item1, a.Item2, a.Item3 + 1);
                                },
                                a =>
                                {
                                    var cmd = new SQLiteCommand(a.Item1.ToString(), conn, trans);
                                    foreach (var i in a.Item2)
                                        i(cmd);
                                    return cmd;
                                }))
                            {
                                // A Folder-only delete may remove many rows, and all of them count
                                // toward the total.
                                if (cmd_del.ExecuteNonQuery() < g.Count())
                                    throw new InvalidOperationException("\"" + cmd_del.CommandText + "\" 執行失敗於 \"" + conn.ConnectionString + "\"。");
                                if (!DryRun) trans.Commit();
                            }
                        }
                    }
                }
                tcs.SetResult(null);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Reads compile status for scripts given by Id, grouped by file and then by Type, with one
        /// select per type that ORs the ids together. Each request must carry Id and Type. Extra
        /// and ParamList are decrypted and returned as text, not deserialized.
        /// </summary>
        public Task<IEnumerable<ScriptCompileInfo>> QueryScriptCompileInfosAsync(object _q)
        {
            var tcs = new TaskCompletionSource<IEnumerable<ScriptCompileInfo>>();
            try
            {
                var qs = Normalize(_q);
                var ret = new List<ScriptCompileInfo>();
                foreach (var g in qs.GroupBy(QueryGroupKeySelector))
                {
                    using (SQLiteConnection conn = CreateConnection(CreateBuilder(g.First())))
                    {
                        conn.Open();
                        // Requests of one file are split again by Type, because each type lives in
                        // its own table named after its ScriptType value.
                        foreach (var t in g.GroupBy(s => (ScriptType)s.Type))
                        {
                            var table_name = t.Key.ToString();
                            // Ids are formatted as strings before binding: ids 5 and 7 give
                            // "select * from T where id=@Id_0 or id=@Id_1" with "5" and "7" bound.
                            var ids = t.Select(s => string.Format("{0}", (object)s.Id)).ToList();
                            using (var cmd_query = new SQLiteCommand(string.Format("select * from {0} where {1}", table_name, string.Join(" or ", ids.Select((s, n) => string.Format("id=@Id_{0}", n)))), conn))
                            {
                                for (var i = 0; i < ids.Count; i++)
                                    cmd_query.Parameters.AddWithValue(string.Format("@Id_{0}", i), ids[i]);
                                using (var reader = cmd_query.ExecuteReader())
                                    do
                                    {
                                        while (reader.Read())
                                        {
                                            // Columns are read by name; each is-string pattern
                                            // passes a value to Decrypt only when ValueOrDefault
                                            // gave back a string, and yields null otherwise.
                                            var value = new SqliteDataConverter(reader);
                                            // ScriptType is taken from the group key, not from the
                                            // row.
                                            ret.Add(new ScriptCompileInfo
                                            {
                                                CompileMsg = value.ValueOrDefault<string>("CompileMsg"),
                                                CompileStatus = value.ValueOrDefault<int>("CompileStatus"),
                                                Extra = value.ValueOrDefault<string>("Extra") is string extra ? Utils.Decrypt(extra) : null,
                                                LastCompileOKTime = value.ValueOrDefault<DateTime>("LastCompileOKTime"),
                                                LastCompileTime = value.ValueOrDefault<DateTime>("LastCompileTime"),
                                                ParamList = value.ValueOrDefault<string>("ParamList") is string param_list ? Utils.Decrypt(param_list) : null,
                                                ScriptID = value.ValueOrDefault<string>("ID"),
                                                ScriptType = t.Key
                                            });
                                        }
                                    } while (reader.NextResult());
                            }
                        }
                    }
                }
                tcs.SetResult(ret);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Returns full ScriptDoc objects, grouped by file and then by Type, with one statement per
        /// request. Matching priority is Id, then Name with Folder, then Name, then Folder, then
        /// every row of the type. Rows are appended per statement, so overlapping requests repeat
        /// rows.
        /// </summary>
        public Task<IEnumerable<ScriptDoc>> QueryScriptsAsync(object _q)
        {
            var tcs = new TaskCompletionSource<IEnumerable<ScriptDoc>>();
            try
            {
                var qs = Normalize(_q);
                var ret = new List<ScriptDoc>();
                foreach (var g in qs.GroupBy(QueryGroupKeySelector))
                {
                    // AppID and UserID of the returned documents come from the group's first
                    // request; for a Preset file AppID is null and the preset name fills UserID.
                    var f_stat = g.First() as IDictionary<string, object>;
                    var appid = f_stat.ContainsKey("AppId") ? f_stat["AppId"] as string : null;
                    var userid = f_stat.ContainsKey("UserId") ? f_stat["UserId"] as string : f_stat["Preset"] as string;
                    using (SQLiteConnection conn = CreateConnection(CreateBuilder(g.First())))
                    {
                        conn.Open();
                        foreach (var t in g.GroupBy(s => (ScriptType)s.Type))
                        {
                            var table_name = t.Key.ToString();
                            // The same tuple pattern as elsewhere builds one read-only command per
                            // type, with one statement per request of that type.
                            using (var cmd_query = t.Aggregate(Tuple.Create(new StringBuilder(), new List<Action<SQLiteCommand>>(), 0),
                                (a, c) =>
                                {
                                    var dict = c as IDictionary<string, object>;
                                    
                                    if (dict.ContainsKey("Id"))
                                    {
                                        a.Item1.AppendLine(string.Format("select * from {0} where id=@Id_{1};", table_name, a.Item3));
                                        a.Item2.Add(cmd_ =>
                                        {
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Id_{0}", a.Item3), c.Id);
                                        });
                                    }
                                    else if (dict.ContainsKey("Name") && dict.ContainsKey("Folder"))
                                    {
                                        // collate nocase makes the name comparison ignore ASCII
                                        // case, while the folder comparison stays exact.
                                        a.Item1.AppendLine(string.Format("select * from {0} where name=@Name_{1} collate nocase and folder=@Folder_{2};", table_name, a.Item3, a.Item3));
                                        a.Item2.Add(cmd_ =>
                                        {
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Name_{0}", a.Item3), c.Name);
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Folder_{0}", a.Item3), c.Folder);
                                        });
                                    }
                                    else if (dict.ContainsKey("Name"))
                                    {
                                        a.Item1.AppendLine(string.Format("select * from {0} where name=@Name_{1} collate nocase;", table_name, a.Item3));
                                        a.Item2.Add(cmd_ =>
                                        {
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Name_{0}", a.Item3), c.Name);
                                        });
                                    }
                                    else if (dict.ContainsKey("Folder"))
                                    {
                                        a.Item1.AppendLine(string.Format("select * from {0} where folder=@Folder_{1};", table_name, a.Item3));
                                        a.Item2.Add(cmd_ =>
                                        {
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Folder_{0}", a.Item3), c.Folder);
                                        });
                                    }
                                    else
                                    {
                                        a.Item1.AppendLine("select * from " + table_name + ";");
                                        a.Item2.Add(null);
                                    }
                                    return Tuple.Create(a.Item1, a.Item2, a.Item3 + 1);
                                },
                                a =>
                                {
                                    // No transaction is attached; the reads run on the plain
                                    // connection.
                                    var cmd = new SQLiteCommand(a.Item1.ToString(), conn);
                                    foreach (var i in a.Item2)
                                        i?.Invoke(cmd);
                                    return cmd;
                                }))
                            {
                                // Each statement's result set is read in turn through NextResult.
                                using (var reader = cmd_query.ExecuteReader())
                                    do
                                    {
                                        while (reader.Read())
                                        {
                                            // Encrypted text columns are decrypted; Extra,
                                            // ParamList and PlotList are decrypted and then
                                            // deserialized from XML, and missing function lists
                                            // become empty sets.
                                            var value = new SqliteDataConverter(reader);
                                            ret.Add(new ScriptDoc
                                            {
                                                AppID = appid,
                                                CompileMsg = value.ValueOrDefault<string>("CompileMsg"),
                                                CompileStatus = value.ValueOrDefault<CompileStatus>("CompileStatus"),
                                                CPPCode = value.ValueOrDefault<string>("CPPCode"),
                                                CreateTime = value.ValueOrDefault<DateTime>("CreateTime"),
                                                Description = value.ValueOrDefault<string>("Description"),
                                                ExecType = value.ValueOrDefault<ELExecType>("ExecType"),
                                                Extra = XmlHelper.Deserialize<Extra>(value.ValueOrDefault<string>("Extra") is string extra ? Utils.Decrypt(extra) : null),
                                                HCode = value.ValueOrDefault<string>("HCode"),
                                                ID = value.ValueOrDefault<string>("ID"),
                                                Identify = value.ValueOrDefault<string>("Identify") is string identify ? Utils.Decrypt(identify) : null,
                                                LastCompileOKTime = value.ValueOrDefault<DateTime>("LastCompileOKTime"),
                                                LastCompileTime = value.ValueOrDefault<DateTime>("LastCompileTime"),
                                                Name = value.ValueOrDefault<string>("Name"),
                                                ParamList = XmlHelper.Deserialize<Arg>(value.ValueOrDefault<string>("ParamList") is string param_list ? Utils.Decrypt(param_list) : null),
                                                PlotList = XmlHelper.Deserialize<Plots>(value.ValueOrDefault<string>("PlotList") is string plot_list ? Utils.Decrypt(plot_list) : null),
                                                PresetFunctionList = value.ValueOrDefault<string>("PresetFunctionList")?.ToPresetFunctionList() ?? new HashSet<PresetFunction>(),
                                                RetType = value.ValueOrDefault<ELType>("RetType"),
                                                Scripttype = (int)t.Key,
                                                StatusMask = value.ValueOrDefault<string>("StatusMask") is string status_mask ? Utils.Decrypt(status_mask) : null,
                                                UpdateTime = value.ValueOrDefault<DateTime>("UpdateTime"),
                                                UserFunctionList = value.ValueOrDefault<string>("UserFunctionList")?.ToUserFunctionList() ?? new HashSet<string>(),
                                                UserID = userid,
                                                XS = value.ValueOrDefault<string>("XS") is string xs ? Utils.Decrypt(xs) : null,
                                                Folder = new FolderDoc() {Name = value.ValueOrDefault<string>("Folder"), ScriptType = t.Key }
                                            });
                                        }
                                    } while (reader.NextResult());
                            }
                        }
                    }
                }
                tcs.SetResult((IEnumerable<ScriptDoc>)ret);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Renames a folder of a given type; each request needs Folder, NewFolder and Type. Only
        /// the Folder table changes, so script rows keep the folder name they hold. A request
        /// missing Folder or NewFolder faults the task.
        /// </summary>
        public Task UpdateScriptFoldersAsync(object _q)
        {
            if (ReadOnly) throw new InvalidOperationException("唯讀模式下無法修改腳本資料夾。");
            var tcs = new TaskCompletionSource<dynamic>();
            try
            {
                foreach(var g in Normalize(_q).GroupBy(QueryGroupKeySelector))
                {
                    using(var conn = CreateConnection(CreateBuilder(g.First())))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            using (var cmd_ul = g.Aggregate(Tuple.Create(new StringBuilder(), new List<Action<SQLiteCommand>>(), 0),
                                (a, c) =>
                                {
                                    var dict = c as IDictionary<string, object>;
                                    if (dict.ContainsKey("NewFolder") && dict.ContainsKey("Folder"))
                                    {
                                        // One index fills all three placeholders, so request 1
                                        // binds @NewFolder_1, @Folder_1 and @Type_1.
                                        a.Item1.AppendLine(string.Format("update folder set folder=@NewFolder_{0} where folder=@Folder_{1} and scripttype=@Type_{2};", a.Item3, a.Item3, a.Item3));
                                        a.Item2.Add(cmd_ =>
                                        {
                                            cmd_.Parameters.AddWithValue(string.Format(@"@NewFolder_{0}", a.Item3), c.NewFolder);
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Folder_{0}", a.Item3), c.Folder);
                                            cmd_.Parameters.AddWithValue(string.Format(@"@Type_{0}", a.Item3), c.Type);
                                        });
                                    }
                                    else throw new InvalidOperationException("於 {" + string.Join(", ", dict.Keys) + "} 找不到可用的鍵值。");
                                    return Tuple.Create(a.Item1, a.Item2, a.Item3 + 1);
                                },
                                a =>
                                {
                                    var cmd = new SQLiteCommand(a.Item1.ToString(), conn, trans);
                                    foreach (var i in a.Item2)
                                        i?.Invoke(cmd);
                                    return cmd;
                                }))
                            {
                                // Renaming a folder that does not exist changes zero rows, which
                                // counts against the total.
                                if (cmd_ul.ExecuteNonQuery() < g.Count())
                                    throw new InvalidOperationException("\"" + cmd_ul.CommandText + "\" 執行失敗，於 \"" + conn.ConnectionString + "\"。");
                                if (!DryRun) trans.Commit();
                            }
                        }
                    }
                }
                tcs.SetResult(null);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Updates script rows by Id, batch by batch, setting only the columns whose names or
        /// aliases appear among the request's keys, compared without regard to case. Id and
        /// CreateTime are never set, and Id is used only in the WHERE clause. All batches of a file
        /// share one transaction, committed after the last.
        /// </summary>
        public Task UpdateScriptsAsync(object _q)
        {
            if (ReadOnly) throw new InvalidOperationException("唯讀模式下無法修改腳本。");
            var tcs = new TaskCompletionSource<dynamic>();
            try
            {
                foreach (var g in Normalize(_q).GroupBy(QueryGroupKeySelector))
                {
                    using (var conn = CreateConnection(CreateBuilder(g.First())))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            // Same batching as InsertScriptsAsync; parameter indexes restart at 0
                            // in every batch.
                            foreach (var g_ in g.Split(IterationStep))
                                using (var cmd_ins = g_.Aggregate(Tuple.Create(new StringBuilder(), new List<Action<SQLiteCommand>>(), 0),
                                 (a, c) =>
                                 {
                                     var table_name = ((ScriptType)c.Type).ToString();
                                     var cols = Schema[table_name];
                                     // Id and CreateTime are excluded from the SET list by exact,
                                     // case-sensitive name.
                                     var all_cols = cols.Where(o => !(o.Name.Equals("Id") || o.Name.Equals("CreateTime")));
                                     var dict = c as IDictionary<string, object>;
                                     // update_cols keeps the request entries that some column
                                     // claims through its Names; update_cols_ref keeps the columns
                                     // that claim at least one of them.
                                     var update_cols = dict.Where(k => cols.Any(o => o.Names.Contains(k.Key, StringComparer.OrdinalIgnoreCase)));
                                     var update_cols_ref = cols.Where(o => o.Names.Any(n => update_cols.Any(m => m.Key.Equals(n, StringComparison.OrdinalIgnoreCase))));
                                     
                                     // Request 0 with Id, Name and Description, all of them column
                                     // names, gives "update T set
                                     // Name=@Name_0,Description=@Description_0 where ID=@Id_0;". A
                                     // request with no updatable key leaves the SET list empty,
                                     // and its command fails.
                                     a.Item1.AppendLine(string.Format("update {0} set {1} where ID=@Id_{2};",
                                         table_name, string.Join(",", all_cols.Intersect(update_cols_ref).Select(k => string.Format(@"{0}=@{0}_{1}", k.Name, a.Item3))), a.Item3));
                                     // Every matched key, Id included, binds to the parameter
                                     // named after the first column that claims it, which is how
                                     // @Id_N gets its value.
                                     a.Item2.Add(cmd_ =>
                                     {
                                         var enc_cols = cols.Where(o => o.Encrypted);
                                         // Each value binds to the parameter of the column that
                                         // owns the key. Values for encrypted columns are stored
                                         // as the encrypted text of their ToString; a null
                                         // value binds null.
                                         foreach (var k in update_cols)
                                             cmd_.Parameters.AddWithValue(string.Format(@"@{0}_{1}",update_cols_ref.First(o => o.Names.Contains(k.Key, StringComparer.OrdinalIgnoreCase)).Name, a.Item3),
                                                 k.Value != null && enc_cols.Any(o => o.Names.Contains(k.Key, StringComparer.OrdinalIgnoreCase)) ? Utils.Encrypt(k.Value.ToString()) : k.Value);
                                     });
                                     return Tuple.Create(a.Item1, a.Item2, a.Item3 + 1);
                                 },
                                 a =>
                                 {
                                     var cmd = new SQLiteCommand(a.Item1.ToString(), conn, trans);
                                     foreach (var i in a.Item2)
                                         i?.Invoke(cmd);
                                     return cmd;
                                 }))
                                {
                                    // Checked per batch against the batch's request count; an Id
                                    // that matches no row adds zero.
                                    if (cmd_ins.ExecuteNonQuery() < g_.Count())
                                        throw new InvalidOperationException("\"" + cmd_ins.CommandText + "\" 執行失敗於 \"" + conn.ConnectionString + "\"。");
                                }
                            if (!DryRun) trans.Commit();
                        }
                    }
                }
                tcs.SetResult(null);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        #endregion
    }
}
