using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using BrideVo.Common;
using BrideVo.Common.Data;
using BrideVo.Common.Script;
using BrideVo.Script;
using BrideVo.Script.Property.Arg;
using BrideVo.Script.Property.Extra;
using BrideVo.Script.Property.Plot;
using BrideVo.Xml;
using CalteTor;
using static CalteTor.StorageSqliteExtension;

namespace XQScriptStore
{
    /// <summary>
    /// The users' scripts on the SQL Server the compile form (033) reads all users from (setting
    /// SqlDB): one table per script type, as in the SQLite store, each row keyed by AppId, UserId
    /// and Id. Requests are the SQLite store's (AppId, UserId, Type, Id, Name; Status for the compile
    /// status); DryRun leaves the server unchanged.
    /// </summary>
    public class StorageMSSql : IStorage
    {
        /// <summary>
        /// Only insert, update and delete honour this. QueryScriptsAsync still connects and reads.
        /// </summary>
        public bool DryRun { get; set; }

        /// <summary>
        /// This is read from AppSettings when the instance is created. Setting it afterwards
        /// replaces that value for later calls.
        /// </summary>
        public string ConnectionString { get; set; } = GlobalConfig.Configuration.AppSettings("SqlDB");

        /// <summary>
        /// These are the optional columns written by insert and update, in this order. Request keys
        /// outside this list are ignored. A request must use PresetFuncList and UserFuncList, the
        /// same names read back by queries.
        /// </summary>
        private static readonly string[] Columns =
        {
            "Name", "Folder", "StatusMask", "CompileStatus", "CompileMsg", "CreateTime", "UpdateTime", "LastCompileTime",
            "LastCompileOKTime", "XS", "ExecType", "RetType", "Description", "ParamList", "PresetFuncList",
            "UserFuncList", "PlotList", "Extra", "Identify",
        };

        /// <summary>
        /// A request with Type searches that one table. Without it, every ScriptType except None is
        /// queried in turn.
        /// </summary>
        private static IEnumerable<ScriptType> Types(IDictionary<string, object> q)
        {
            return q.ContainsKey("Type") ? new[] { (ScriptType)Convert.ToInt32(q["Type"]) }
                : Enum.GetValues(typeof(ScriptType)).Cast<ScriptType>().Where(t => t != ScriptType.None);
        }

        /// <summary>
        /// A NULL column yields default(T): null for string, 0 for int, DateTime.MinValue for
        /// DateTime. A NULL CompileStatus therefore reads back as (CompileStatus)0.
        /// </summary>
        private static T Field<T>(SqlDataReader reader, string name)
        {
            object value = reader[name];
            return value is DBNull ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }

        public async Task<IEnumerable<ScriptDoc>> QueryScriptsAsync(object _q)
        {
            var ret = new List<ScriptDoc>();
            using (var conn = new SqlConnection(ConnectionString))
            {
                await conn.OpenAsync();
                // There is one command per request and per type, all on one open connection. All
                // rows land in a single list, which is empty when nothing matches. AppId and
                // UserId must be present in every request.
                foreach (IDictionary<string, object> q in Normalize(_q))
                    foreach (ScriptType type in Types(q))
                        using (var cmd = new SqlCommand($"select * from [{type}] where AppId=@AppId and UserId=@UserId", conn))
                        {
                            // Only the enum-derived table name goes into the SQL text; request
                            // values are bound as parameters.
                            cmd.Parameters.AddWithValue("@AppId", q["AppId"]);
                            cmd.Parameters.AddWithValue("@UserId", q["UserId"]);
                            // Id, Name and Status each add an optional and-filter. A request with
                            // none of them returns every row of that user in the table.
                            if (q.ContainsKey("Id"))
                            {
                                cmd.CommandText += " and Id=@Id";
                                cmd.Parameters.AddWithValue("@Id", q["Id"]);
                            }
                            if (q.ContainsKey("Name"))
                            {
                                cmd.CommandText += " and Name=@Name";
                                cmd.Parameters.AddWithValue("@Name", q["Name"]);
                            }
                            if (q.ContainsKey("Status"))
                            {
                                cmd.CommandText += " and CompileStatus=@Status";
                                cmd.Parameters.AddWithValue("@Status", q["Status"]);
                            }
                            // The script type comes from the table being read, not from a column,
                            // and also fills the folder's ScriptType. A NULL PresetFuncList or
                            // UserFuncList becomes an empty set.
                            using (var reader = await cmd.ExecuteReaderAsync())
                                while (await reader.ReadAsync())
                                    ret.Add(new ScriptDoc
                                    {
                                        AppID = Field<string>(reader, "AppId"),
                                        UserID = Field<string>(reader, "UserId"),
                                        ID = Field<string>(reader, "Id"),
                                        Scripttype = (int)type,
                                        Name = Field<string>(reader, "Name"),
                                        Folder = new FolderDoc { Name = Field<string>(reader, "Folder"), ScriptType = type },
                                        StatusMask = Field<string>(reader, "StatusMask"),
                                        CompileStatus = (CompileStatus)Field<int>(reader, "CompileStatus"),
                                        CompileMsg = Field<string>(reader, "CompileMsg"),
                                        CreateTime = Field<DateTime>(reader, "CreateTime"),
                                        UpdateTime = Field<DateTime>(reader, "UpdateTime"),
                                        LastCompileTime = Field<DateTime>(reader, "LastCompileTime"),
                                        LastCompileOKTime = Field<DateTime>(reader, "LastCompileOKTime"),
                                        XS = Field<string>(reader, "XS"),
                                        ExecType = (ELExecType)Field<int>(reader, "ExecType"),
                                        RetType = (ELType)Field<int>(reader, "RetType"),
                                        Description = Field<string>(reader, "Description"),
                                        ParamList = XmlHelper.Deserialize<Arg>(Field<string>(reader, "ParamList")),
                                        PresetFunctionList = Field<string>(reader, "PresetFuncList")?.ToPresetFunctionList() ?? new HashSet<PresetFunction>(),
                                        UserFunctionList = Field<string>(reader, "UserFuncList")?.ToUserFunctionList() ?? new HashSet<string>(),
                                        PlotList = XmlHelper.Deserialize<Plots>(Field<string>(reader, "PlotList")),
                                        Extra = XmlHelper.Deserialize<Extra>(Field<string>(reader, "Extra")),
                                        Identify = Field<string>(reader, "Identify"),
                                    });
                        }
            }
            return ret;
        }

        /// <summary>Runs one statement per request (the request's columns among the script's).</summary>
        private async Task ExecuteAsync(object _q, Func<IDictionary<string, object>, IEnumerable<string>, string> statement)
        {
            // This returns before opening a connection, so a dry run writes nothing and never
            // contacts the server.
            if (DryRun)
                return;
            using (var conn = new SqlConnection(ConnectionString))
            {
                await conn.OpenAsync();
                foreach (IDictionary<string, object> q in Normalize(_q))
                {
                    // Filtering Columns keeps its order, so the insert's column list and value
                    // list line up. Example: a request with Name and XS yields cols [Name, XS].
                    var cols = Columns.Where(q.ContainsKey).ToList();
                    using (var cmd = new SqlCommand(statement(q, cols), conn))
                    {
                        // AppId, UserId and Id must be in every request, deletes included, or the
                        // indexer throws before anything is sent.
                        cmd.Parameters.AddWithValue("@AppId", q["AppId"]);
                        cmd.Parameters.AddWithValue("@UserId", q["UserId"]);
                        cmd.Parameters.AddWithValue("@Id", q["Id"]);
                        foreach (string col in cols)
                            cmd.Parameters.AddWithValue("@" + col, q[col] ?? DBNull.Value);
                        // Each request runs as its own statement with no transaction. When one
                        // fails, the requests before it stay applied.
                        await cmd.ExecuteNonQueryAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Writes need a Type in every request. Unlike queries, there is no fallback to all types.
        /// </summary>
        private static string Table(IDictionary<string, object> q) => ((ScriptType)Convert.ToInt32(q["Type"])).ToString();

        public Task InsertScriptsAsync(object q)
        {
            // Example: a request with Name and XS gives "insert into [type name] (AppId, UserId,
            // Id, Name, XS) values (@AppId, @UserId, @Id, @Name, @XS)".
            return ExecuteAsync(q, (r, cols) => $"insert into [{Table(r)}] (AppId, UserId, Id{string.Concat(cols.Select(c => ", " + c))}) values (@AppId, @UserId, @Id{string.Concat(cols.Select(c => ", @" + c))})");
        }

        public Task UpdateScriptsAsync(object q)
        {
            // A request must carry at least one of Columns. With none, the set list is empty and
            // the server rejects the statement.
            return ExecuteAsync(q, (r, cols) => $"update [{Table(r)}] set {string.Join(", ", cols.Select(c => c + "=@" + c))} where AppId=@AppId and UserId=@UserId and Id=@Id");
        }

        public Task DeleteScriptsAsync(object q)
        {
            // Deletes match on the key only; any column values in the request are bound but not
            // referenced.
            return ExecuteAsync(q, (r, cols) => $"delete from [{Table(r)}] where AppId=@AppId and UserId=@UserId and Id=@Id");
        }

        /// <summary>
        /// These bodies are not async, so the exception is thrown when the method is called, not
        /// when its task is awaited.
        /// </summary>
        public Task<IEnumerable<ScriptCompileInfo>> QueryScriptCompileInfosAsync(object q) => throw new NotSupportedException();

        public Task<IEnumerable<FolderDoc>> QueryScriptFoldersAsync(object q) => throw new NotSupportedException();

        public Task InsertScriptFoldersAsync(object q) => throw new NotSupportedException();

        public Task UpdateScriptFoldersAsync(object q) => throw new NotSupportedException();

        public Task DeleteScriptFoldersAsync(object q) => throw new NotSupportedException();
    }
}
