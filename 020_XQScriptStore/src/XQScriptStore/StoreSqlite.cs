/*
 * Opens the SQLite file that holds one owner's scripts, creating its directory, tables and version
 * row on first use and upgrading an older file before returning the connection. GetSqliteDB builds
 * the path from the working directory and either the app and user ids or a group name. It opens
 * the file, calls createDatabase for a new file, then always runs CheckDbVersion. CheckDbVersion
 * re-encodes every script row into the current encryption and runs the schema migration in one
 * transaction. The caller owns the open connection and must dispose it.
 */
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Util;
using SQLDBLib.DB;
using System;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.XPath;

namespace XQScriptStore
{
	/// <summary>
	/// Sqlite搜尋程式
	/// </summary>
	public class StoreSqlite
	{
		/// <summary>
		/// Table names. The first six each hold ScriptRow rows for one script type, Folder holds
		/// FolderRow rows, and Version holds the VersionRow that CheckDbVersion reads with FindOne.
		/// </summary>
		internal static string TABLE_FUNCTION = "Function";
		internal static string TABLE_INDICATOR = "Indicator";
		internal static string TABLE_SENSOR = "Sensor";
		internal static string TABLE_FILTER = "Filter";
		internal static string TABLE_RANK = "Rank";
		internal static string TABLE_VALUEFUNCTION = "ValueFunction";
		internal static string TABLE_FOLDER = "Folder";
		internal static string TABLE_VERSION = "Version";

		/// <summary>
		/// 取得Sqlite資料庫
		/// </summary>
		/// <returns>SQLiteConnection</returns>
		public static SQLiteConnection GetSqliteDB(string appid, string userid, string group_name,string working_directory)
		{
			string path = null;
			// Example: working directory "W/", appid "A" and userid "U" give
			// W/Data/A/U/A_U_script.sqlite. With group "G" the ids are ignored and the path is
			// W/Bin/G/G_script.sqlite. Empty ids only throw when no group is given.
			if(string.IsNullOrEmpty(group_name))
			{
				if(string.IsNullOrEmpty(appid))
					throw new ArgumentNullException("appid");
				if(string.IsNullOrEmpty(userid))
					throw new ArgumentNullException("userid");

				// App : 運作目錄\Data\ {appid} \{userid}\{appid}_{userid}_script.sqlite
				path = working_directory + "Data" + Path.DirectorySeparatorChar + appid + Path.DirectorySeparatorChar + userid + Path.DirectorySeparatorChar + appid + "_" + userid + "_script.sqlite";
			}
			else
			{
				// Group : 運作目錄\Bin\{userid}\{groupname}_script.sqlite
				appid = string.Empty;
				userid = group_name;
				path = working_directory + "Bin" + Path.DirectorySeparatorChar + userid + Path.DirectorySeparatorChar + userid + "_script.sqlite";
			}

			bool bCreate = true;

			bool exist = File.Exists(path);
			if(exist)
			{
				bCreate = false;
				File.SetAttributes(path, FileAttributes.Normal); // read-only避免出錯
			}
			else // 檔案不存在 → 檢查資料庫所在目錄是否存在
			{
				// 假設是第一次使用則 Data 目錄並沒有被建立
				string dir = Path.GetDirectoryName(Path.GetFullPath(path));
				if(false == Directory.Exists(dir))
					Directory.CreateDirectory(dir);
			}

			SQLiteConnection conn = new SQLiteConnection("DATA SOURCE=" + path, true);
			conn.Open();

			// 重新建立資料庫
			if(bCreate)
				createDatabase(conn);
			// This runs on every open, including right after createDatabase, which writes version
			// "3". When the configured version is not "3", a new file therefore also goes through
			// the upgrade from 3. Its tables are empty at that point, so only the schema migration
			// changes anything.
			CheckDbVersion(conn, appid, userid);

			return conn;
		}

		/// <summary>
		/// A missing version row is inserted as the current version with no conversion. A matching
		/// version returns early, and nothing has been written at that point. Any exception before
		/// Commit rolls back the whole conversion.
		/// </summary>
		internal static void CheckDbVersion(SQLiteConnection db, string appid, string userid)
		{
			using(var trans = db.BeginTransaction())
			{
				VersionRow verRow = SQLiteHelper.FindOne<VersionRow>(db, TABLE_VERSION);

				if(null == verRow)
				{
					verRow = new VersionRow();
					verRow.Version = GlobalConfig.SqliteVersion;
					SQLiteHelper.Insert(db, TABLE_VERSION, verRow);
				}
				else if(verRow.Version == GlobalConfig.SqliteVersion)
				{
					return;
				}
				else
				{
					// Versions 1 and 2 first get the Identify column and their column types
					// converted. Version 3 skips that step, and any other stored version throws.
					if(verRow.Version == "1" || verRow.Version == "2")
					{
						SQLiteHelper.AlterAddColumn(db, TABLE_FUNCTION, "Identify", typeof(string));
						SQLiteHelper.AlterAddColumn(db, TABLE_INDICATOR, "Identify", typeof(string));
						SQLiteHelper.AlterAddColumn(db, TABLE_SENSOR, "Identify", typeof(string));
						SQLiteHelper.AlterAddColumn(db, TABLE_FILTER, "Identify", typeof(string));
						SQLiteHelper.AlterAddColumn(db, TABLE_RANK, "Identify", typeof(string));
						SQLiteHelper.AlterAddColumn(db, TABLE_VALUEFUNCTION, "Identify", typeof(string));
						SQLiteHelper.AlterColumnType<ScriptRow>(db, TABLE_FUNCTION);
						SQLiteHelper.AlterColumnType<ScriptRow>(db, TABLE_INDICATOR);
						SQLiteHelper.AlterColumnType<ScriptRow>(db, TABLE_SENSOR);
						SQLiteHelper.AlterColumnType<ScriptRow>(db, TABLE_FILTER);
						SQLiteHelper.AlterColumnType<ScriptRow>(db, TABLE_RANK);
						SQLiteHelper.AlterColumnType<ScriptRow>(db, TABLE_VALUEFUNCTION);
					}
					else if(verRow.Version != "3")
						throw new Exception("Fail in version transfer.");

					foreach(string tableName in new string[] { TABLE_FUNCTION, TABLE_INDICATOR, TABLE_SENSOR, TABLE_FILTER, TABLE_RANK, TABLE_VALUEFUNCTION })
					{
						int updated_count = 0;
						var list = SQLiteHelper.Find<ScriptRow>(db, tableName);
						foreach(var s in list)
						{
							// Per-version re-encoding. Version 1 values go to Utils.Encrypt as
							// they are. Version 2 does the same, except that XS is first decoded
							// with SchemaVersion3. Version 3 decodes every column with
							// SchemaVersion3 before re-encrypting.
							if(verRow.Version == "1")
							{
								s.StatusMask = Utils.Encrypt(s.StatusMask);
								s.XS = Utils.Encrypt(s.XS);
								s.ParamList = Utils.Encrypt(s.ParamList);
								s.PlotList = Utils.Encrypt(s.PlotList);
								s.Extra = Utils.Encrypt(s.Extra);
								s.Identify = Utils.Encrypt(s.Identify);
							}
							else if(verRow.Version == "2")
							{
								s.StatusMask = Utils.Encrypt(s.StatusMask);
								s.ParamList = Utils.Encrypt(s.ParamList);
								s.PlotList = Utils.Encrypt(s.PlotList);
								s.Extra = Utils.Encrypt(s.Extra);
								s.Identify = Utils.Encrypt(s.Identify);
								s.XS = Utils.Encrypt(CalteTor.Schema.SchemaVersion3.Decrypt(s.XS));
							}
							else if(verRow.Version == "3") // 進行加密編碼
							{
								s.StatusMask = Utils.Encrypt(CalteTor.Schema.SchemaVersion3.Decrypt(s.StatusMask));
								s.ParamList = Utils.Encrypt(CalteTor.Schema.SchemaVersion3.Decrypt(s.ParamList));
								s.PlotList = Utils.Encrypt(CalteTor.Schema.SchemaVersion3.Decrypt(s.PlotList));
								s.Extra = Utils.Encrypt(CalteTor.Schema.SchemaVersion3.Decrypt(s.Extra));
								s.Identify = Utils.Encrypt(CalteTor.Schema.SchemaVersion3.Decrypt(s.Identify));
								s.XS = Utils.Encrypt(CalteTor.Schema.SchemaVersion3.Decrypt(s.XS));
							}

							updated_count += SQLiteHelper.Update(db, tableName, s, "ID", s.ID);
						}

						// Every row read must report an update. For example, 10 rows with 9
						// updated throws, and because Commit is never reached, every table rolls
						// back.
						if(updated_count != list.Count())
							throw new InvalidDataException(string.Format("轉換腳本時發生錯誤。共 {0} 個腳本，轉換成功 {1} 個。", list.Count, updated_count));
					}

					// The tables are now v3's with the current encoding: the schema migration
					// brings them to the current layout and stamps its version.
					CalteTor.Schema.SchemaExtensions.MigrateTo(CalteTor.Schema.SchemaExtensions.SelectSchema("3"), CalteTor.Schema.SchemaExtensions.SelectSchema(GlobalConfig.SqliteVersion), db, trans);
				}

				trans.Commit();
			}
		}

		/// <summary>
		/// Creates the eight tables in one transaction, then inserts the version row "3" on its own
		/// after that commit.
		/// </summary>
		private static void createDatabase(SQLiteConnection conn)
		{
			using(var trans = conn.BeginTransaction())
			{
				SQLiteHelper.CreateTable<ScriptRow>(conn, TABLE_FUNCTION, "ID");
				SQLiteHelper.CreateTable<ScriptRow>(conn, TABLE_INDICATOR, "ID");
				SQLiteHelper.CreateTable<ScriptRow>(conn, TABLE_SENSOR, "ID");
				SQLiteHelper.CreateTable<ScriptRow>(conn, TABLE_FILTER, "ID");
				SQLiteHelper.CreateTable<ScriptRow>(conn, TABLE_RANK, "ID");
				SQLiteHelper.CreateTable<ScriptRow>(conn, TABLE_VALUEFUNCTION, "ID");
				SQLiteHelper.CreateTable<FolderRow>(conn, TABLE_FOLDER, "");
				SQLiteHelper.CreateTable<VersionRow>(conn, TABLE_VERSION, "");

				trans.Commit();
			}

			VersionRow verRow = new VersionRow();
			verRow.Version = "3";
			SQLiteHelper.Insert(conn, TABLE_VERSION, verRow);
		}
	}
}
