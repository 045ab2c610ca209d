/*
 * Reads and writes script folder records in a SQLite database chosen by application ID, user ID
 * and group under WorkingDirectory. Each method opens its own connection through
 * StoreSqlite.GetSqliteDB, runs one statement and disposes the connection when its using block
 * ends, so calls share no state except the directory. A folder is keyed by its name together with
 * its script type. Rows become FolderDoc through SqliteRowExtension, and FolderDoc becomes a row
 * through the FolderRow constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptStore
{
    public class FolderDocHelperSqlite : FolderDocHelperBase
    {
        /// <summary>
        /// Defaults to GlobalConfig.XSFolder. Every call reads this property when it opens the
        /// database, so changing it redirects the calls that follow.
        /// </summary>
        public string WorkingDirectory
        {
            get;
            set;
        } = GlobalConfig.XSFolder;

        public override IEnumerable<FolderDoc> FindAllFolderDoc(string sAppID, string sUserID, string sGroup)
        {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
                return SQLiteHelper.Find<FolderRow>(conn, StoreSqlite.TABLE_FOLDER)
                    .Select(
                        x => SqliteRowExtension.ToFolderDoc(x)
                    );
            }
        }

        public override FolderDoc FindFolderDoc(string sAppID, string sUserID, string sGroup, string sName, ScriptType type)
        {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
                return SqliteRowExtension.ToFolderDoc(
                    SQLiteHelper.FindOne<FolderRow>(conn, StoreSqlite.TABLE_FOLDER, "Folder", sName, "ScriptType", (int)type)
                );
            }
        }

        public override int InsertFolder(string sAppID, string sUserID, string sGroup, FolderDoc folder)
        {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
                return SQLiteHelper.Insert<FolderRow>(conn, StoreSqlite.TABLE_FOLDER, new FolderRow(folder));
            }
        }

        public override int UpdateFolder(string sAppID, string sUserID, string sGroup, FolderDoc newFolderDoc, FolderDoc oldFolderDoc)
        {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
                // The row is matched on the old folder's name and type and overwritten with the
                // new folder's values, so a rename or a type change is a single update.
                return SQLiteHelper.Update<FolderRow>(conn, StoreSqlite.TABLE_FOLDER, new FolderRow(newFolderDoc), "Folder", oldFolderDoc.Name, "ScriptType", oldFolderDoc.ScriptType);
            }
        }

        public override int RemoveFolder(string sAppID, string sUserID, string sGroup, FolderDoc folder)
        {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
                // Matching on both name and type means a folder of the same name but another
                // script type stays in place.
                return SQLiteHelper.Delete(conn, StoreSqlite.TABLE_FOLDER, "Folder", folder.Name, "ScriptType", folder.ScriptType);
            }
        }

        public override int RemoveFolderByType(string sAppID, string sUserID, string sGroup, ScriptType nScriptType)
        {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
                // Deletes every folder of the given script type, whatever its name.
                return SQLiteHelper.Delete(conn, StoreSqlite.TABLE_FOLDER, "ScriptType", (int)nScriptType);
            }
        }
    };
}
