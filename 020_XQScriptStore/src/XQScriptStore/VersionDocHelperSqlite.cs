/*
 * Keeps the version record of a SQLite database chosen by application ID, user ID and group under
 * WorkingDirectory. Each call opens one connection through StoreSqlite.GetSqliteDB and disposes it
 * when its using block ends. Reads and updates give no key column, so the version table is handled
 * as a single record.
 */
using System.Data.SQLite;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptStore
{
    public class VersionDocHelperSqlite : VersionDocHelperBase
    {
        public string WorkingDirectory
        {
            get;
            set;
        } = GlobalConfig.XSFolder;

        public override VersionDoc FindVersionDoc(string sAppID, string sUserID, string sGroup)
        {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
                // No match column is passed, so FindOne reads the table without a filter before
                // the row is converted to a VersionDoc.
                return SqliteRowExtension.ToVersion(
                    SQLiteHelper.FindOne<VersionRow>(conn, StoreSqlite.TABLE_VERSION)
                );
            }
        }

        public override void InsertVersion(string sAppID, string sUserID, string sGroup, VersionDoc version)
        {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
                SQLiteHelper.Insert<VersionRow>(conn, StoreSqlite.TABLE_VERSION, new VersionRow(version));
            }
        }

        public override void UpdateVersion(string sAppID, string sUserID, string sGroup, VersionDoc version)
        {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
                // Unlike the folder update, no key column is passed here; the row is built from
                // version through the VersionRow constructor.
                SQLiteHelper.Update<VersionRow>(conn, StoreSqlite.TABLE_VERSION, new VersionRow(version));
            }
        }
    };
}
