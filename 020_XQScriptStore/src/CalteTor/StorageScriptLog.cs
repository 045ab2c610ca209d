/*
 * Keeps script logs in one SQLite file per app, user and day under the configured log directory.
 * CreateBuilder builds that file's path from the query's AppId and UserId after checking each with
 * IsPathSegment. QueryGroupKeySelector builds an AppId/UserId key from the same pair.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using BrideVo.Common;
using BrideVo.Script;
using CalteTor;
using CalteTor.Schema;

namespace CalteTor
{
    public class StorageScriptLog : StorageSqlite
    {
        public StorageScriptLog()
        {
            DryRun = false;
            ReadOnly = false;
            Schema = SchemaExtensions.SelectSchema("log");
        }

        protected override string QueryGroupKeySelector(dynamic s)
        {
            return string.Format("{0}/{1}", s.AppId, s.UserId);
        }

        protected override SQLiteConnectionStringBuilder CreateBuilder(dynamic q)
        {
            var _q = q as IDictionary<string, object>;
            // The local-date stamp starts a new folder and file each day.
            var now = DateTime.Now.ToString("yyyyMMdd");
            // The query must expose both keys as a dictionary, and LogDir is joined without a
            // separator, so it must end with one.
            if(_q != null && _q.ContainsKey("AppId") && _q.ContainsKey("UserId") && GlobalConfig.LogDir != null
                && IsPathSegment(_q["AppId"]) && IsPathSegment(_q["UserId"]))
                return new SQLiteConnectionStringBuilder()
                {
                    DataSource = $"{GlobalConfig.LogDir}{q.AppId}\\{q.UserId}\\{now}\\{q.AppId}_{q.UserId}_{now}_scriptlog.sqlite"
                };

            throw new ArgumentException("StorageScriptLog 無法建立適當的連線字串。");
        }

        private static bool IsPathSegment(object value)
        {
            var s = Convert.ToString(value);
            // Rejecting dot segments and invalid filename characters, which include path
            // separators, keeps each value to one folder level.
            return s != "." && s != ".." && s.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
