/*
 * Stores script documents in SQLite files kept per app and user or per group, with one table for
 * each script type. Each database call runs under one process-wide static lock. It opens a fresh
 * connection through StoreSqlite.GetSqliteDB, which may create or upgrade the file first. It then
 * maps the script type to its table and runs one SQLiteHelper call or a loop of them.
 * SqliteRowExtension converts in both directions: Encrypt flattens a ScriptDoc into a ScriptRow
 * with several columns encrypted or serialized, and Decrypt rebuilds the ScriptDoc and sets its
 * owner ids. The batch overloads return 0 for no items, hand a single item to the single-item
 * overload, and run larger batches on one connection inside a transaction.
 */
using BrideVo;
using BrideVo.Common;
using BrideVo.Common.Script;
using static BrideVo.Data.DbHelper;
using BrideVo.Script;
using BrideVo.Script.Property;
using BrideVo.Script.Property.Arg;
using BrideVo.Script.Property.Extra;
using BrideVo.Script.Property.Plot;
using BrideVo.Util;
using BrideVo.Xml;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

/// <summary>
/// Store Sqlite
/// </summary>
namespace XQScriptStore
{
   /// <summary>
   /// 逻辑脚本信息
   /// </summary>
   public class ScriptDocHelperSqlite : ScriptDocHelperBase
   {
      #region 实例变量

      /// <summary>
      /// Static, so every instance shares this one lock and it serializes access to every database
      /// file in the process, whatever the app, user or group. Calls on unrelated files still wait
      /// for each other.
      /// </summary>
      private static object m_lock = new object();

      #endregion

      /// <summary>
      /// Root passed to GetSqliteDB, which appends "Data" or "Bin" straight onto it without a
      /// separator, so the value needs a trailing directory separator. It is read on each call, so
      /// changing it only affects later calls.
      /// </summary>
      public string WorkingDirectory { get; set; } = GlobalConfig.XSFolder;

      /// <summary>
      /// Looks a script up by its Name column in the table for nScriptType and returns it decoded,
      /// or null when no row matches. An unsupported type throws after the connection is opened but
      /// before any query runs.
      /// </summary>
      public override ScriptDoc FindScriptDocByName(string sAppID, string sUserID, string sGroup, string sScriptName, int nScriptType)
      {
         lock (m_lock)
         {
            // GetSqliteDB may create the file, build its tables and run the version upgrade before
            // it returns. The first call for a new owner therefore does all of that here, inside
            // the lock.
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::FindScriptDocByName didn't find sqlitedb");
               }
               ScriptRow row = null;
               // The int is cast to ScriptType without a range check. Any value not listed below,
               // including an enum member that has no table, falls to default and throws.
               switch ((ScriptType)nScriptType)
               {
                  case ScriptType.Indicator:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_INDICATOR, "Name", sScriptName);
                     break;
                  case ScriptType.Function:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_FUNCTION, "Name", sScriptName);
                     break;
                  case ScriptType.Sensor:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_SENSOR, "Name", sScriptName);
                     break;
                  case ScriptType.Filter:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_FILTER, "Name", sScriptName);
                     break;
                  case ScriptType.Rank:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_RANK, "Name", sScriptName);
                     break;
                  case ScriptType.ValueFunction:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_VALUEFUNCTION, "Name", sScriptName);
                     break;
                  default:
                     throw new Exception("Not support script type.");
               }
               if (row == null)
               {
                  return null;
               }
               // The owner ids come from the caller rather than the row, because ScriptRow stores
               // no owner. When a group is given, Decrypt rewrites them the same way GetSqliteDB
               // chooses the group file.
               return row.Decrypt(sAppID, sUserID, sGroup, nScriptType);
            }
         }
      }

      /// <summary>
      /// Same flow as FindScriptDocByName, but it matches the ID column, which is the key column
      /// each script table is created with.
      /// </summary>
      public override ScriptDoc FindScriptDocByGUID(string sAppID, string sUserID, string sGroup, string sGUID, int nScriptType)
      {
         lock (m_lock)
         {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::FindScriptDocByGUID didn't find sqlitedb");
               }
               ScriptRow row = null;
               switch ((ScriptType)nScriptType)
               {
                  case ScriptType.Indicator:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_INDICATOR, "ID", sGUID);
                     break;
                  case ScriptType.Function:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_FUNCTION, "ID", sGUID);
                     break;
                  case ScriptType.Sensor:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_SENSOR, "ID", sGUID);
                     break;
                  case ScriptType.Filter:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_FILTER, "ID", sGUID);
                     break;
                  case ScriptType.Rank:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_RANK, "ID", sGUID);
                     break;
                  case ScriptType.ValueFunction:
                     row = SQLiteHelper.FindOne<ScriptRow>(conn, StoreSqlite.TABLE_VALUEFUNCTION, "ID", sGUID);
                     break;
                  default:
                     throw new Exception("Not support script type.");
               }
               if (row == null)
               {
                  return null;
               }
               return row.Decrypt(sAppID, sUserID, sGroup, nScriptType);
            }
         }
      }

      /// <summary>
      /// Reads every row of the type's table into a ScriptTable, then returns the rows sorted by
      /// Name and decoded. An empty table yields an empty sequence.
      /// </summary>
      public override IEnumerable<ScriptDoc> FindAllScriptDoc(string sAppID, string sUserID, string sGroup, int nScriptType)
      {
         lock (m_lock)
         {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::FindAllScriptDoc didn't find sqlitedb");
               }
               ScriptTable rows = new ScriptTable();
               switch ((ScriptType)nScriptType)
               {
                  case ScriptType.Indicator:
                     rows.AddRange(SQLiteHelper.Find<ScriptRow>(conn, StoreSqlite.TABLE_INDICATOR));
                     break;
                  case ScriptType.Function:
                     rows.AddRange(SQLiteHelper.Find<ScriptRow>(conn, StoreSqlite.TABLE_FUNCTION));
                     break;
                  case ScriptType.Sensor:
                     rows.AddRange(SQLiteHelper.Find<ScriptRow>(conn, StoreSqlite.TABLE_SENSOR));
                     break;
                  case ScriptType.Filter:
                     rows.AddRange(SQLiteHelper.Find<ScriptRow>(conn, StoreSqlite.TABLE_FILTER));
                     break;
                  case ScriptType.Rank:
                     rows.AddRange(SQLiteHelper.Find<ScriptRow>(conn, StoreSqlite.TABLE_RANK));
                     break;
                  case ScriptType.ValueFunction:
                     rows.AddRange(SQLiteHelper.Find<ScriptRow>(conn, StoreSqlite.TABLE_VALUEFUNCTION));
                     break;
                  default:
                     throw new Exception("Not support script type.");
               }
               // The OrderBy and Select query is lazy. The rows are already in memory, but sorting
               // and decryption only run when the caller enumerates the result, after the
               // connection is disposed and the lock is released, and they run again on every
               // enumeration.
               return rows.OrderBy(x => x.Name).Select(x => x.Decrypt(sAppID, sUserID, sGroup, nScriptType));
            }
         }
      }

      /// <summary>
      /// Encrypts the document, then inserts the row into the table chosen by the document's own
      /// Scripttype and returns what SQLiteHelper.Insert returns. A null script comes out of
      /// Encrypt as null but fails when Scripttype is read.
      /// </summary>
      public override int InsertScript(string sAppID, string sUserID, string sGroup, ScriptDoc script)
      {
         lock (m_lock)
         {
            // Encoding happens before the connection opens, so a document that cannot be encoded
            // fails without touching the file.
            ScriptRow row = script.Encrypt();
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::FindAllScriptDoc didn't find sqlitedb");
               }
               switch ((ScriptType)script.Scripttype)
               {
                  case ScriptType.Function:
                     return SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_FUNCTION, row);
                  case ScriptType.Indicator:
                     return SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_INDICATOR, row);
                  case ScriptType.Sensor:
                     return SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_SENSOR, row);
                  case ScriptType.Filter:
                     return SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_FILTER, row);
                  case ScriptType.Rank:
                     return SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_RANK, row);
                  case ScriptType.ValueFunction:
                     return SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_VALUEFUNCTION, row);
                  default:
                     throw new Exception("Not support script type.");
               }
            }
         }
      }

      /// <summary>
      /// scripts is enumerated by Any, by Count and again by the loop, so a lazily built sequence
      /// runs up to three times. The one-item case goes to the single overload before the lock is
      /// taken.
      /// </summary>
      public override int InsertScript(string sAppID, string sUserID, string sGroup, IEnumerable<ScriptDoc> scripts)
      {
         if (!scripts.Any())
            return 0;
         if (scripts.Count() == 1)
            return InsertScript(sAppID, sUserID, sGroup, scripts.First());
         lock (m_lock)
         {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::FindAllScriptDoc didn't find sqlitedb");
               }
               // All inserts of the batch share one transaction on this connection.
               using (var transaction = conn.BeginTransaction())
               {
                  int ret = 0;
                  try
                  {
                     foreach (var script in scripts)
                     {
                        // Each document is routed by its own Scripttype, so one batch may mix
                        // types across tables. The total adds up each Insert result.
                        switch ((ScriptType)script.Scripttype)
                        {
                           case ScriptType.Function:
                              ret += SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_FUNCTION, script.Encrypt());
                              break;
                           case ScriptType.Indicator:
                              ret += SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_INDICATOR, script.Encrypt());
                              break;
                           case ScriptType.Sensor:
                              ret += SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_SENSOR, script.Encrypt());
                              break;
                           case ScriptType.Filter:
                              ret += SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_FILTER, script.Encrypt());
                              break;
                           case ScriptType.Rank:
                              ret += SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_RANK, script.Encrypt());
                              break;
                           case ScriptType.ValueFunction:
                              ret += SQLiteHelper.Insert<ScriptRow>(conn, StoreSqlite.TABLE_VALUEFUNCTION, script.Encrypt());
                              break;
                           default:
                              throw new Exception("Not support script type.");
                        }
                     }
                     return ret;
                  }
                  catch
                  {
                     throw;
                  }
                  finally
                  {
                     transaction.Commit();
                  }
               }

            }
         }
      }

      /// <summary>
      /// Overwrites the row whose ID equals the document's ID in the table for its Scripttype. The
      /// key comes from row.ID, which Encrypt copies from script.ID. A document with no matching
      /// row is not inserted; the result is whatever SQLiteHelper.Update reports.
      /// </summary>
      public override int UpdateScript(string sAppID, string sUserID, string sGroup, ScriptDoc script)
      {
         lock (m_lock)
         {
            ScriptRow row = script.Encrypt();
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::UpdateScript didn't find SQLite DB");
               }
               switch ((ScriptType)script.Scripttype)
               {
                  case ScriptType.Function:
                     return SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_FUNCTION, row, "ID", row.ID);
                  case ScriptType.Indicator:
                     return SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_INDICATOR, row, "ID", row.ID);
                  case ScriptType.Sensor:
                     return SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_SENSOR, row, "ID", row.ID);
                  case ScriptType.Filter:
                     return SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_FILTER, row, "ID", row.ID);
                  case ScriptType.Rank:
                     return SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_RANK, row, "ID", row.ID);
                  case ScriptType.ValueFunction:
                     return SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_VALUEFUNCTION, row, "ID", row.ID);
                  default:
                     throw new Exception("Not support script type.");
               }
            }
         }
      }

      /// <summary>
      /// Same dispatch as the batch insert, but each row is updated by script.ID, which equals the
      /// ID of the encrypted row. Empty input returns 0, and a single item goes to the single
      /// overload.
      /// </summary>
      public override int UpdateScript(string sAppID, string sUserID, string sGroup, IEnumerable<ScriptDoc> scripts)
      {
         if (!scripts.Any())
            return 0;
         if (scripts.Count() == 1)
            return UpdateScript(sAppID, sUserID, sGroup, scripts.First());
         lock (m_lock)
         {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::UpdateScript didn't find SQLite DB");
               }
               using (var transaction = conn.BeginTransaction())
               {
                  int nret = 0;
                  // Commit is reached only after the whole loop. An unsupported type or a failing
                  // update leaves the using block uncommitted, and disposing the transaction rolls
                  // back the earlier updates of the batch.
                  foreach (var script in scripts)
                  {
                     switch ((ScriptType)script.Scripttype)
                     {
                        case ScriptType.Function:
                           nret += SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_FUNCTION, (script).Encrypt(), "ID", script.ID);
                           break;
                        case ScriptType.Indicator:
                           nret += SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_INDICATOR, (script).Encrypt(), "ID", script.ID);
                           break;
                        case ScriptType.Sensor:
                           nret += SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_SENSOR, (script).Encrypt(), "ID", script.ID);
                           break;
                        case ScriptType.Filter:
                           nret += SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_FILTER, (script).Encrypt(), "ID", script.ID);
                           break;
                        case ScriptType.Rank:
                           nret += SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_RANK, (script).Encrypt(), "ID", script.ID);
                           break;
                        case ScriptType.ValueFunction:
                           nret += SQLiteHelper.Update<ScriptRow>(conn, StoreSqlite.TABLE_VALUEFUNCTION, (script).Encrypt(), "ID", script.ID);
                           break;
                        default:
                           throw new Exception("Not support script type.");
                     }
                  }
                  transaction.Commit();
                  return nret;
               }
            }
         }
      }

      /// <summary>
      /// Deletes by ID from the table for nScriptType and returns what Delete reports. Folder rows
      /// are left untouched.
      /// </summary>
      public override int RemoveScriptByGUID(string sAppID, string sUserID, string sGroup, string sGUID, int nScriptType)
      {
         lock (m_lock)
         {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::RemoveScript didn't find sqlitedb");
               }
               switch ((ScriptType)nScriptType)
               {
                  case ScriptType.Function:
                     return SQLiteHelper.Delete(conn, StoreSqlite.TABLE_FUNCTION, "ID", sGUID);
                  case ScriptType.Indicator:
                     return SQLiteHelper.Delete(conn, StoreSqlite.TABLE_INDICATOR, "ID", sGUID);
                  case ScriptType.Sensor:
                     return SQLiteHelper.Delete(conn, StoreSqlite.TABLE_SENSOR, "ID", sGUID);
                  case ScriptType.Filter:
                     return SQLiteHelper.Delete(conn, StoreSqlite.TABLE_FILTER, "ID", sGUID);
                  case ScriptType.Rank:
                     return SQLiteHelper.Delete(conn, StoreSqlite.TABLE_RANK, "ID", sGUID);
                  case ScriptType.ValueFunction:
                     return SQLiteHelper.Delete(conn, StoreSqlite.TABLE_VALUEFUNCTION, "ID", sGUID);
                  default:
                     throw new Exception("Not support script type.");
               }
            }
         }
      }
      /// <summary>
      /// sGUIDs must not be null. An empty list returns 0, and a single id goes to the single
      /// overload.
      /// </summary>
      public override int RemoveScriptByGUID(string sAppID, string sUserID, string sGroup, List<string> sGUIDs, int nScriptType)
      {
         if (sGUIDs.Count <= 0)
            return 0;
         if (sGUIDs.Count == 1)
            return RemoveScriptByGUID(sAppID, sUserID, sGroup, sGUIDs[0], nScriptType);
         lock (m_lock)
         {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::RemoveScript didn't find sqlitedb");
               }
               using (var transaction = conn.BeginTransaction())
               {
                  int ret = 0;
                  // The type is the same for the whole list but is switched on inside the loop. An
                  // unsupported type therefore throws on the first id before anything is deleted.
                  // Any exception skips Commit, so the deletes of the batch roll back.
                  foreach (var guid in sGUIDs)
                  {
                     switch ((ScriptType)nScriptType)
                     {
                        case ScriptType.Function:
                           ret += SQLiteHelper.Delete(conn, StoreSqlite.TABLE_FUNCTION, "ID", guid);
                           break;
                        case ScriptType.Indicator:
                           ret += SQLiteHelper.Delete(conn, StoreSqlite.TABLE_INDICATOR, "ID", guid);
                           break;
                        case ScriptType.Sensor:
                           ret += SQLiteHelper.Delete(conn, StoreSqlite.TABLE_SENSOR, "ID", guid);
                           break;
                        case ScriptType.Filter:
                           ret += SQLiteHelper.Delete(conn, StoreSqlite.TABLE_FILTER, "ID", guid);
                           break;
                        case ScriptType.Rank:
                           ret += SQLiteHelper.Delete(conn, StoreSqlite.TABLE_RANK, "ID", guid);
                           break;
                        case ScriptType.ValueFunction:
                           ret += SQLiteHelper.Delete(conn, StoreSqlite.TABLE_VALUEFUNCTION, "ID", guid);
                           break;
                        default:
                           throw new Exception("Not support script type.");
                     }
                     }
                  transaction.Commit();
                  return ret;
               }
            }
         }
      }

      /// <summary>
      /// Remove ALL
      /// </summary>
      public override int RemoveAllScript(string sAppID, string sUserID, string sGroup)
      {
         lock (m_lock)
         {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::RemoveAllScript didn't find sqlitedb");
               }
               // C# evaluates these operands left to right, so Folder is emptied first, then the
               // six script tables, and the result is the sum of the seven delete results. The
               // Version table is kept, so the file is neither rebuilt nor re-migrated on the next
               // open. There is no transaction here, so a failure partway leaves the earlier
               // tables already emptied.
               return SQLiteHelper.Delete(conn, StoreSqlite.TABLE_FOLDER)
                  + SQLiteHelper.Delete(conn, StoreSqlite.TABLE_FUNCTION)
                  + SQLiteHelper.Delete(conn, StoreSqlite.TABLE_INDICATOR)
                  + SQLiteHelper.Delete(conn, StoreSqlite.TABLE_SENSOR)
                  + SQLiteHelper.Delete(conn, StoreSqlite.TABLE_FILTER)
                  + SQLiteHelper.Delete(conn, StoreSqlite.TABLE_RANK)
                  + SQLiteHelper.Delete(conn, StoreSqlite.TABLE_VALUEFUNCTION);
            }
         }
      }
      /// <summary>
      /// 移除表
      /// </summary>
      /// <param name="sUserID"></param>
      public override void TruncateTable(string sAppID, string sUserID, string sGroup, ScriptType type)
      {
         lock (m_lock)
         {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::TruncateTable didn't find sqlitedb");
               }
               // Only the table for the given type is emptied; Folder and the other script tables
               // stay. This method takes the enum directly, so no int cast is involved.
               switch (type)
               {
                  case ScriptType.Function:
                     SQLiteHelper.Truncate(conn, StoreSqlite.TABLE_FUNCTION);
                     break;
                  case ScriptType.Indicator:
                     SQLiteHelper.Truncate(conn, StoreSqlite.TABLE_INDICATOR);
                     break;
                  case ScriptType.Sensor:
                     SQLiteHelper.Truncate(conn, StoreSqlite.TABLE_SENSOR);
                     break;
                  case ScriptType.Filter:
                     SQLiteHelper.Truncate(conn, StoreSqlite.TABLE_FILTER);
                     break;
                  case ScriptType.Rank:
                     SQLiteHelper.Truncate(conn, StoreSqlite.TABLE_RANK);
                     break;
                  case ScriptType.ValueFunction:
                     SQLiteHelper.Truncate(conn, StoreSqlite.TABLE_VALUEFUNCTION);
                     break;
                  default:
                     throw new Exception("Not support script type.");
               };
            }
         }
      }

      /// <summary>
      /// 在已有表基础上增加列
      /// 该方法为了兼容新版本执行，执行时不需要区分脚本类型
      /// </summary>
      /// <param name="sColumn">新列名称</param>
      /// <param name="type">新列类型</param>
      public override void AlterAddColumn(string sAppID, string sUserID, string sGroup, string sColumn, Type type)
      {
         lock (m_lock)
         {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID,sUserID,sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::AlterAddColumn didn't find sqlitedb");
               }
               // The column goes to each of the six script tables in turn, never to Folder or
               // Version. There is no transaction, so an error on one table leaves the tables
               // before it already altered.
               SQLiteHelper.AlterAddColumn(conn, StoreSqlite.TABLE_FUNCTION, sColumn, type);
               SQLiteHelper.AlterAddColumn(conn, StoreSqlite.TABLE_INDICATOR, sColumn, type);
               SQLiteHelper.AlterAddColumn(conn, StoreSqlite.TABLE_SENSOR, sColumn, type);
               SQLiteHelper.AlterAddColumn(conn, StoreSqlite.TABLE_FILTER, sColumn, type);
               SQLiteHelper.AlterAddColumn(conn, StoreSqlite.TABLE_RANK, sColumn, type);
               SQLiteHelper.AlterAddColumn(conn, StoreSqlite.TABLE_VALUEFUNCTION, sColumn, type);
            }
         }
      }

      /// <summary>
      /// 转换列类型
      /// </summary>
      public override void AlterColumnType(string sAppID, string sUserID, string sGroup)
      {
         lock (m_lock)
         {
            using (SQLiteConnection conn = StoreSqlite.GetSqliteDB(sAppID, sUserID, sGroup, WorkingDirectory))
            {
               if (conn == null)
               {
                  throw new Exception("ScriptDocHelperSqlite::RemoveAllScript didn't find sqlitedb");
               }
               // Applies to all six script tables the same per-table conversion that
               // CheckDbVersion runs when it upgrades a version 1 or 2 file, with ScriptRow as the
               // row type.
               SQLiteHelper.AlterColumnType<ScriptRow>(conn, StoreSqlite.TABLE_FUNCTION);
               SQLiteHelper.AlterColumnType<ScriptRow>(conn, StoreSqlite.TABLE_INDICATOR);
               SQLiteHelper.AlterColumnType<ScriptRow>(conn, StoreSqlite.TABLE_SENSOR);
               SQLiteHelper.AlterColumnType<ScriptRow>(conn, StoreSqlite.TABLE_FILTER);
               SQLiteHelper.AlterColumnType<ScriptRow>(conn, StoreSqlite.TABLE_RANK);
               SQLiteHelper.AlterColumnType<ScriptRow>(conn, StoreSqlite.TABLE_VALUEFUNCTION);
            }
         }
      }

   }

   /// <summary>
   /// Converts between document objects and the flat row classes stored in SQLite. The ScriptRow
   /// pair must stay symmetric: each column that Encrypt encodes has to be decoded the same way by
   /// Decrypt.
   /// </summary>
   internal static class SqliteRowExtension
   {
      /// <summary>
      /// A null script gives null.
      /// </summary>
      public static ScriptRow Encrypt(this ScriptDoc script)
      {
         if (script == null)
            return null;
         // StatusMask, XS, Identify and the ToString text of Extra, ParamList and PlotList go
         // through Utils.Encrypt. The two function lists are serialized without encryption, and
         // enums are stored as ints. Extra, ParamList, PlotList and Folder are dereferenced
         // directly, while a null Identify stays null. Decrypt later feeds the decrypted ToString
         // text to XmlHelper.Deserialize, so that text must stay parseable by it.
         ScriptRow row = new ScriptRow
         {
            CompileMsg = script.CompileMsg,
            CompileStatus = (int)script.CompileStatus,
            CPPCode = string.Empty, /* 网站不使用c++代码，故不存储 */
            CreateTime = script.CreateTime,
            Description = script.Description,
            ExecType = (int)script.ExecType,
            Extra = script.Extra.ToString().Encrypt(),
            Folder = script.Folder.FullPath,
            HCode = string.Empty, /* 网站不使用c++代码，故不存储 */
            ID = script.ID,
            Identify = script.Identify?.Encrypt(),
            LastCompileOKTime = script.LastCompileOKTime,
            LastCompileTime = script.LastCompileTime,
            Name = script.Name,
            ParamList = script.ParamList.ToString().Encrypt(),
            PlotList = script.PlotList.ToString().Encrypt(),
            PresetFunctionList = script.PresetFunctionList.Serialize(),
            RetType = (int)script.RetType,
            StatusMask = script.StatusMask.Encrypt(),
            UpdateTime = script.UpdateTime,
            UserFunctionList = script.UserFunctionList.Serialize(),
            XS = script.XS.Encrypt()
         };
         return row;
      }

      /// <summary>
      /// Rebuilds a ScriptDoc from a row plus the owner ids and script type passed in, since the
      /// row holds none of them. A null row gives null. Identify is decoded after the initializer,
      /// and a null column stays null.
      /// </summary>
      public static ScriptDoc Decrypt(this ScriptRow row, string appid, string userid, string groupid, int script_type)
      {
         if (row == null)
            return null;
         // Mirrors the group branch of GetSqliteDB. For example, appid "A", userid "U" and group
         // "G" give the document AppID "" and UserID "G". Without a group the ids pass through
         // unchanged.
         if (!String.IsNullOrEmpty(groupid))
         {
            appid = string.Empty;
            userid = groupid;
         }

         // Folder = { ... } is a nested initializer: it sets Name and ScriptType on the Folder
         // object that ScriptDoc already holds instead of creating a new one. The stored FullPath
         // text goes into Name.
         ScriptDoc doc = new ScriptDoc
         {
            AppID = appid,
            UserID = userid,
            Scripttype = script_type,
            ID = row.ID,
            Name = row.Name,
            Folder = { Name = row.Folder, ScriptType = (ScriptType)script_type },
            StatusMask = row.StatusMask.Decrypt(),
            CompileStatus = (CompileStatus)row.CompileStatus,
            CompileMsg = row.CompileMsg,
            CreateTime = row.CreateTime,
            UpdateTime = row.UpdateTime,
            LastCompileTime = row.LastCompileTime,
            LastCompileOKTime = row.LastCompileOKTime,
            XS = row.XS.Decrypt(),
            ExecType = (ELExecType)row.ExecType,
            RetType = (ELType)row.RetType,
            Description = row.Description,
            CPPCode = row.CPPCode,
            HCode = row.HCode,
            ParamList = XmlHelper.Deserialize<Arg>(row.ParamList.Decrypt()),
            PresetFunctionList = row.PresetFunctionList.ToPresetFunctionList(),
            UserFunctionList = row.UserFunctionList.ToUserFunctionList(),
            PlotList = XmlHelper.Deserialize<Plots>(row.PlotList.Decrypt()),
            Extra = XmlHelper.Deserialize<Extra>(row.Extra.Decrypt())
         };
         doc.Identify = row.Identify?.Decrypt();
         return doc;
      }

      /// <summary>
      /// A stored column's text in the Utils.Encrypt form.
      /// </summary>
      public static string Encrypt(this string text)
      {
         return Utils.Encrypt(text);
      }

      /// <summary>
      /// The text of a column stored in the Utils.Encrypt form.
      /// </summary>
      public static string Decrypt(this string cypher)
      {
         return Utils.Decrypt(cypher);
      }

      /// <summary>
      /// A null row gives null; only Version is copied.
      /// </summary>
      public static VersionDoc ToVersion(this VersionRow row)
      {
         if (row == null)
            return null;
         return new VersionDoc
         {
            Version = row.Version
         };
      }

      /// <summary>
      /// A null row gives null. The row's Folder text becomes Name, and its int ScriptType is cast
      /// to the enum without a check.
      /// </summary>
      public static FolderDoc ToFolderDoc(this FolderRow row)
      {
         if (row == null)
            return null;
         return new FolderDoc
         {
            Name = row.Folder,
            ScriptType = (ScriptType)row.ScriptType
         };
      }
   }

   /// <summary>
   /// 脚本
   /// </summary>
   class ScriptRow
   {
      /// <summary>
      /// The single row shape shared by all six script tables. The "ID" and "Name" column names
      /// used by the lookups and updates match these properties.
      /// </summary>
      public string ID { get; set; }
      public string Name { get; set; }
      public string Folder { get; set; }
      /// <summary>
      /// Once written through Encrypt or migrated by CheckDbVersion, StatusMask, XS, ParamList,
      /// PlotList, Extra and Identify hold Utils.Encrypt text.
      /// </summary>
      public string StatusMask { get; set; }
      public int CompileStatus { get; set; }
      public string CompileMsg { get; set; }
      public DateTime CreateTime { get; set; }
      public DateTime UpdateTime { get; set; }
      public DateTime LastCompileTime { get; set; }
      public DateTime LastCompileOKTime { get; set; }
      public string XS { get; set; }
      public int ExecType { get; set; }
      public int RetType { get; set; }
      public string Description { get; set; }
      /// <summary>
      /// Encrypt always writes CPPCode and HCode as empty strings, and Decrypt copies back whatever
      /// is stored.
      /// </summary>
      public string CPPCode { get; set; }
      public string HCode { get; set; }
      public string ParamList { get; set; }
      public string PresetFunctionList { get; set; }
      public string UserFunctionList { get; set; }
      public string PlotList { get; set; }
      public string Extra { get; set; }
      public string Identify { get; set; }

      /// <summary>
      /// The initializer in Encrypt overwrites all four times, so these defaults only hold for rows
      /// created some other way.
      /// </summary>
      public ScriptRow()
      {
         CreateTime = BrideVo.Data.DbHelper.SQLite.Now;
         UpdateTime = CreateTime;
         LastCompileOKTime = BrideVo.Data.DbHelper.SQLite.DateTimeDefault;
         LastCompileTime = BrideVo.Data.DbHelper.SQLite.DateTimeDefault;
      }
   }
}
