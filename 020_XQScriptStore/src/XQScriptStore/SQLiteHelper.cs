/*
 * Maps plain C# classes onto SQLite tables by reflection. Public instance members declared on the
 * type itself become columns, except those marked SqliteIgnore, and SQLiteType turns their CLR
 * types into column types. Find, Update and Delete take conditions as one flat list that
 * alternates column name and value; it is split by even and odd index into `name=?` clauses joined
 * with AND, plus a matching parameter array. Every statement runs through SQLiteDBHelper on the
 * caller's connection, and AlterColumnType chains CreateTable, a copy, a drop and a rename in that
 * order.
 */
using BrideVo.Attributes;
using SQLDBLib.DB;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;

namespace XQScriptStore
{
	/// <summary>
	/// SQLite資料庫操作幫助方法
	/// </summary>
	public static class SQLiteHelper
	{
		/// <summary>
		/// Only members declared on T itself count, so inherited public members are never columns
		/// and are never filled on read.
		/// </summary>
		const BindingFlags s_flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;

		/// <summary>
		/// Any generic type becomes TEXT, including Nullable&lt;int&gt;. Types not listed here,
		/// such as double or long, give an empty string, so the column is declared by name only.
		/// </summary>
		static string SQLiteType(Type type)
		{
			if(typeof(string) == type)
				return "TEXT";
			else if(type.IsGenericType)
				return "TEXT";
			else if(type.IsEnum)
				return "INTEGER";
			else if(typeof(int) == type)
				return "INTEGER";
			else if(typeof(bool) == type)
				return "BOOL";
			else if(typeof(DateTime) == type)
				return "DATETIME";
			else
				return string.Empty;
		}

		/// <summary>
		/// 創建資料表
		/// </summary>
		/// <param name="db">SQLiteConnection</param>
		/// <param name="sTable">table名稱</param>
		/// <param name="strKey">主鍵，以","做分隔</param>
		public static void CreateTable<T>(SQLiteConnection db, string sTable, string strKey) where T : class
		{
			if(null == db || string.Empty == sTable)
			  return;

			// Fields and properties both become column definitions, and SQLiteIgnoreCase adds
			// COLLATE NOCASE so that column compares without regard to case.
			IEnumerable<string> fields = typeof(T).GetFields(s_flags).Where(member => member.GetCustomAttributes(typeof(SqliteIgnoreAttribute),false).FirstOrDefault() == null)
			  .Select(member => string.Format(member.GetCustomAttributes(typeof(SQLiteIgnoreCaseAttribute),false).FirstOrDefault() == null ? "{0} {1}" : "{0} {1} COLLATE NOCASE", member.Name, SQLiteType(member.FieldType)));

			IEnumerable<string> props = typeof(T).GetProperties(s_flags).Where(member => member.GetCustomAttributes(typeof(SqliteIgnoreAttribute),false).FirstOrDefault() == null)
			  .Select(member => string.Format(member.GetCustomAttributes(typeof(SQLiteIgnoreCaseAttribute),false).FirstOrDefault() == null ? "{0} {1}" : "{0} {1} COLLATE NOCASE", member.Name, SQLiteType(member.PropertyType)));

		    string strPKey = string.Empty;
		    if(!string.IsNullOrEmpty(strKey))
		    {
		        // For example, strKey "Id,Name" gives ", PRIMARY KEY(Id,Name)", which is appended
		        // after the last column.
		        strPKey = string.Format(", PRIMARY KEY({0})", strKey);
		    }

			// Because of IF NOT EXISTS, a repeat call does nothing, so a changed class does not
			// alter an existing table; AlterAddColumn or AlterColumnType do that.
			string strCreate = string.Format("CREATE TABLE IF NOT EXISTS {0} ({1}{2})", sTable, string.Join(",", fields.Concat(props).ToArray()), strPKey);
			SQLiteDBHelper.ExecuteNonQuery(db, strCreate);
		}

		/// <summary>
		/// 尋找一筆資料
		/// 沒查到就傳 null
		/// </summary>
		/// <param name="db">SQLiteConnection</param>
		/// <param name="sTable">table名稱</param>
		/// <param name="queries">參考 Find 函數</param>
		/// <returns>沒查到就傳 null</returns>
		public static T FindOne<T>(this SQLiteConnection db, string sTable, params object[] queries) where T : new()
		{
			// 必須為一般類型或實值類型或列舉型別，因為要 new 因此不允許使用介面形態
			return find<T>(true, db, sTable, queries).FirstOrDefault();
		}

		/// <summary>
		/// 查詢資料
		/// </summary>
		/// <param name="db">SQLiteConnection</param>
		/// <param name="sTable">Table名稱</param>
		/// <param name="queries">搜尋條件</param>
		/// <returns>依搜尋條件回傳結果，沒搜尋到則回傳長度為0的結果，失敗回傳 null</returns>
		public static List<T> Find<T>(SQLiteConnection db, string sTable, params object[] queries) where T : new()
		{
			// 必須為一般類型或實值類型或列舉型別，因為要 new 因此不允許使用介面形態
			return find<T>(false, db, sTable, queries);
		}

		/// <summary>
		/// Shared by FindOne and Find. With bGetOne the loop stops after the first row, so FindOne
		/// reads no further rows. It returns null for a missing db or table and an empty list when
		/// nothing matches.
		/// </summary>
		static List<T> find<T>(bool bGetOne, SQLiteConnection db, string sTable, params object[] queries) where T : new()
		{
			if(null == db || string.IsNullOrEmpty(sTable))
				return null;

			string strSelect = null;
			object[] objParams = null;

			if(null == queries || 0 == queries.Length)
			{
				strSelect = string.Format("SELECT * FROM {0}", sTable);
			}
			else
			{
				// Even positions in queries are column names and odd positions are values, so
				// ("Name","a","Type",1) gives WHERE Name=? and Type=? COLLATE NOCASE with
				// parameters {"a",1}. COLLATE binds only to the last comparison, so earlier
				// conditions use their columns' own collation.
				strSelect = string.Format("SELECT * FROM {0} WHERE {1} COLLATE NOCASE", sTable, string.Join(" and ", (from i in Enumerable.Range(0, queries.Length) where 0 == (i & 1) select string.Format("{0}=?", queries[i])).ToArray()));
				objParams = (from i in Enumerable.Range(0, queries.Length) where 0 != (i & 1) select queries[i]).ToArray();
			}

			using(var reader = SQLiteDBHelper.ExecuteReader(db, strSelect, objParams))
			{
				var vRet = new List<T>();
				while(reader.Read())
				{
					var element = new T();

					// Only properties are read back, not fields, and each one is looked up by name
					// in the result row, so the table needs a column for every such property.
					foreach(PropertyInfo prop in typeof(T).GetProperties(s_flags)
					.Where(prop => prop.GetCustomAttributes(typeof(SqliteIgnoreAttribute),false).FirstOrDefault() == null))
					{
						object obj = reader[prop.Name];
						// A NULL column is skipped, so the property keeps whatever the
						// parameterless constructor set.
						if(!DBNull.Value.Equals(obj))
						{
							// DateTime is parsed from text, and enums get the parsed integer.
							// Other value types go through Convert.ChangeType, with nullable ones
							// using their underlying type. Strings use ToString, and anything else
							// is assigned as read.
							if(typeof(DateTime) == prop.PropertyType)
								prop.SetValue(element, DateTime.Parse(obj.ToString()), null);
							else if(prop.PropertyType.IsEnum)
								prop.SetValue(element, int.Parse(obj.ToString()), null);
							else if(prop.PropertyType.IsValueType)
								prop.SetValue(element, Convert.ChangeType(obj, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType), null);
							else if(typeof(string) == prop.PropertyType)
								prop.SetValue(element, obj.ToString());
							else
								prop.SetValue(element, reader[prop.Name], null);
						}
					}

					vRet.Add(element);

					if(bGetOne)
						break;
				}

				return vRet;
			}
		}

		/// <summary>
		/// 插入一筆資料
		/// </summary>
		/// <param name="db">SQLiteConnection</param>
		/// <param name="sTable">Table名稱</param>
		/// <returns>回傳執行後影響row數</returns>
		public static int Insert<T>(this SQLiteConnection db, string sTable, T script) where T : class
		{
			if(null == script)
				return 0;

			List<string> vName = new List<string>();
			List<object> vValues = new List<object>();

			// This uses the runtime type of script, not T, so a derived object contributes only
			// the properties its own class declares.
			foreach(PropertyInfo prop in script.GetType().GetProperties(s_flags).Where(member => member.GetCustomAttributes(typeof(SqliteIgnoreAttribute),false).FirstOrDefault() == null))
			{
				object propval = prop.GetValue(script, null);
				// Null properties are left out of the column list, so those columns get their
				// defaults; {Name="a", Memo=null} gives INSERT INTO t (Name) VALUES (?).
				if(null != propval)
				{
					vName.Add(prop.Name);
					vValues.Add(propval);
				}
			}

			string strInsert = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", sTable,
			  string.Join(",", vName.ToArray()), string.Join(",", Enumerable.Repeat("?", vValues.Count).ToArray()));
			return SQLiteDBHelper.ExecuteNonQuery(db, strInsert, vValues.ToArray());
		}

		/// <summary>
		/// 更新資料
		/// </summary>
		/// <param name="db">SQLiteConnection</param>
		/// <param name="sTable">Table名稱</param>
		/// <param name="updateObject">要更新的資料(null為不更新)</param>
		/// <param name="queries">搜尋條件</param>
		/// <returns>回傳執行後影響row數</returns>
		public static int Update<T>(SQLiteConnection db, string sTable, T updateObject, params object[] queries) where T : class
		{
			if(null == db || string.Empty == sTable)
				return 0;

			List<string> vNames = new List<string>();
			List<object> vValues = new List<object>();

			foreach(PropertyInfo prop in typeof(T).GetProperties(s_flags).Where(member => member.GetCustomAttributes(typeof(SqliteIgnoreAttribute),false).FirstOrDefault() == null))
			{
				object obj = prop.GetValue(updateObject, null);
				// Only non-null properties go into SET, so a null property leaves the stored value
				// unchanged; value-type properties are never null and are always written.
				if(null != obj)
				{
					vNames.Add(string.Format("{0}=?", prop.Name));
					vValues.Add(obj);
				}
			}

			var vCommands = vValues.ToList();

			string strCondition = string.Empty;
			// With no conditions there is no WHERE clause, and every row is updated.
			if(queries.Length > 0)
			{
				strCondition = string.Format("WHERE {0}", string.Join(" and ", (from i in Enumerable.Range(0, queries.Length) where 0 == (i & 1) select string.Format("{0}=?", queries[i])).ToArray()));
			}

			// SET values come first and condition values follow, matching the order of the ?
			// placeholders in the statement.
			vCommands.AddRange((from i in Enumerable.Range(0, queries.Length) where 0 != (i & 1) select queries[i]).ToArray());

			string strUpdate = string.Format("UPDATE {0} SET {1} {2}", sTable,
				string.Join(",", vNames.ToArray()), strCondition);
			return SQLiteDBHelper.ExecuteNonQuery(db, strUpdate, vCommands.ToArray());
		}

		/// <summary>
		/// 刪除資料或資料表
		/// </summary>
		/// <param name="db">SQLiteConnection</param>
		/// <param name="sTable">Table名稱</param>
		/// <param name="queries">搜尋條件，若為空白則刪除Table中所有資料</param>
		/// <returns>回傳執行後影響row數，失敗則回-1</returns>
		public static int Delete(SQLiteConnection db, string sTable, params object[] queries)
		{
			if(null == db || string.Empty == sTable)
				return -1;

			// No queries deletes every row; the table and its schema stay.
			if(null == queries || 0 == queries.Length)
			{
				return SQLiteDBHelper.ExecuteNonQuery(db, string.Format("DELETE FROM {0}", sTable));
			}

			// This uses the same even/odd pairing as find but without COLLATE NOCASE, so matching
			// follows each column's own collation.
			string strDrop = string.Format("DELETE FROM {0} WHERE {1}", sTable, string.Join(" and ", (from i in Enumerable.Range(0, queries.Length) where 0 == (i & 1) select string.Format("{0}=?", queries[i])).ToArray()));
			return SQLiteDBHelper.ExecuteNonQuery(db, strDrop, (from i in Enumerable.Range(0, queries.Length) where 0 != (i & 1) select queries[i]).ToArray());
		}

		/// <summary>
		/// 將資料表中的資料清空，但資料表的Schema還存在
		/// </summary>
		/// <param name="db">SQLiteConnection</param>
		/// <param name="sTable">要清空的 Table 名稱</param>
		public static void Truncate(this SQLiteConnection db, string sTable)
		{
			if(null == db || string.Empty == sTable)
				return;
			
			// This has the same effect as Delete with no conditions, but the row count is
			// discarded.
			string strDelete = string.Format("DELETE FROM {0}", sTable);
			SQLiteDBHelper.ExecuteNonQuery(db, strDelete);
		}

		/// <summary>
		/// 新增Table中的一個Column，此Column的內容會被設為 null
		/// </summary>
		/// <param name="db">SQLiteConnection</param>
		/// <param name="sTable">要新增的 Table 名稱</param>
		/// <param name="sColumn">要新增的 Column 名稱</param>
		/// <param name="type">要新增的 Column 類型</param>
		public static void AlterAddColumn(SQLiteConnection db, string sTable, string sColumn, Type type)
		{
			if(null == db || string.Empty == sTable)
				return;

			// The new column gets SQLiteType's mapping and no default, so existing rows hold NULL
			// in it.
			string strAlter = string.Format("ALTER TABLE {0} ADD COLUMN {1} {2}", sTable, sColumn, SQLiteType(type));
			SQLiteDBHelper.ExecuteNonQuery(db, strAlter);
		}

		/// <summary>
		/// 改變Table中Column的類型
		/// </summary>
		/// <param name="db">SQLiteConnection</param>
		/// <param name="sTable">要改變類型的 Table 名稱</param>
		public static void AlterColumnType<T>(SQLiteConnection db, string sTable) where T : class
		{
			// Rebuilds the table so its columns take T's current types, because SQLite's ALTER
			// TABLE cannot change a column type in place.
			if(null == db || string.Empty == sTable)
				return;

			IEnumerable<string> fields = typeof(T).GetFields(s_flags).Where(member => member.GetCustomAttributes(typeof(SqliteIgnoreAttribute),false).FirstOrDefault() == null)
			  .Select(member => string.Format(member.GetCustomAttributes(typeof(SQLiteIgnoreCaseAttribute),false).FirstOrDefault() == null ? "{0}" : "{0} COLLATE NOCASE", member.Name));

			IEnumerable<string> props = typeof(T).GetProperties(s_flags).Where(member => member.GetCustomAttributes(typeof(SqliteIgnoreAttribute),false).FirstOrDefault() == null)
			  .Select(member => string.Format(member.GetCustomAttributes(typeof(SQLiteIgnoreCaseAttribute),false).FirstOrDefault() == null ? "{0}" : "{0} COLLATE NOCASE", member.Name));

			// The member order matches CreateTable's, so the copied columns line up with temp_
			// table columns; every member of T must already exist in the old table.
			string strCols = string.Join(",", fields.Concat(props).ToArray());

			// An empty key means the rebuilt table has no primary key, even if the original had
			// one.
			CreateTable<T>(db, "temp_"+sTable, "");

			// INSERT without a column list relies on the SELECT list being in the same order as
			// the temp_ table's columns.
			string strInsert = string.Format("INSERT INTO temp_{0} SELECT {1} FROM {0}", sTable, strCols);
			SQLiteDBHelper.ExecuteNonQuery(db, strInsert);

			// The drop must come before the rename so that the original name is free.
			string strDrop = string.Format("DROP TABLE {0}", sTable);
			SQLiteDBHelper.ExecuteNonQuery(db, strDrop);

			string strAlter = string.Format("ALTER TABLE temp_{0} RENAME TO {0}", sTable);
			SQLiteDBHelper.ExecuteNonQuery(db, strAlter);
		}

	}
}
