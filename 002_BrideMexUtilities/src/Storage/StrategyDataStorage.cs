/*
 * Persists objects of T as rows of one SQLite table in a file, using Dapper over
 * System.Data.SQLite and statement text from a SqliteStringBuilder<T>. Construction prepares the
 * table: it registers list type handlers, creates the table if it is absent and adds columns for
 * any new properties. Each public operation then opens its own connection, runs one statement or
 * transaction and closes it, so no connection is held between calls. Failures are caught, logged
 * with the type name and reported as an empty result or false rather than thrown.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System;
using BrideMex.Utilities.Logger;
using System.Linq;
using BrideMex.Common.Attributes;
using System.Reflection;
using BrideMex.Utilities.Storage.TypeHandler;
using System.Data.Common;
using System.Diagnostics;

namespace BrideMex.Utilities.Storage
{
	public class StrategyDataStorage<T> where T : class
	{
		private SqliteStringBuilder<T> _sqlCmd;

		private const string _logTtile = "SQLITE_STORE";

		public StrategyDataStorage(string storagePath)
			: this(storagePath, typeof(T).Name)
		{ }

		private string _connString = "";
		private readonly string _objType = typeof(T).Name;
		private Logger.Logger _log = Logger.Logger.LogManager;

		public StrategyDataStorage(string storagePath, string tableName)
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();

			Init(storagePath, tableName);

			sw.Stop();
			_log.Info(_logTtile, $"{_objType} db init time: {sw.ElapsedMilliseconds} ms");
		}

		public IEnumerable<T> Load()
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();

			IEnumerable<T> items = new T[] { };
			try
			{
				using (IDbConnection conn = new SQLiteConnection(_connString))
				{
					conn.Open();
					// Dapper's Query buffers rows by default, so the result is complete before the
					// connection is disposed. On error, the empty sequence set above is returned.
					items = conn.Query<T>(_sqlCmd.SelectAll());
				}
			}
			catch (Exception ex)
			{
				HandleException(_logTtile, ex);
			}

			_log.Info(_logTtile, $"{_objType} loaded: {items.Count()} items, {sw.ElapsedMilliseconds} ms");
			return items;
		}

		public IEnumerable<T> Load(IEnumerable<string> keys)
		{
			IEnumerable<T> items = new T[] { };
			// Without a primary key there is no column to match keys against, so an empty result
			// is returned without touching the database.
			if (!_sqlCmd.HasPrimaryKey())
			{
				_log.Info(_logTtile, $"object:{_objType} does not have a primary key");
				return items;
			}

			try
			{
				var queryParams = new DynamicParameters();
				queryParams.Add(_sqlCmd.PrimaryKeyName, keys);
				using (IDbConnection conn = new SQLiteConnection(_connString))
				{
					conn.Open();
					items = conn.Query<T>(_sqlCmd.SelectWhereIn(), queryParams);
				}
			}
			catch (Exception ex)
			{
				HandleException(_logTtile, ex);
			}

			return items;
		}

		public bool Save(T item)
		{
			try
			{
				using (IDbConnection conn = new SQLiteConnection(_connString))
				{
					conn.Open();
					conn.Execute(_sqlCmd.InsertOrReplaceInto(), item);
				}
				return true;
			}
			catch (Exception ex)
			{
				HandleException(_logTtile, ex);
				return false;
			}
		}

		public bool SaveRange(IEnumerable<T> items)
		{
			if (items.Count() <= 0)
				return true;

			try
			{
				using (IDbConnection conn = new SQLiteConnection(_connString))
				{
					conn.Open();
					// All rows go in one transaction: either every insert-or-replace is committed
					// together, or an exception before Commit leaves none of them applied.
					using (IDbTransaction transaction = conn.BeginTransaction())
					{
						foreach (var item in items)
							conn.Execute(_sqlCmd.InsertOrReplaceInto(), item);

						transaction.Commit();
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				HandleException(_logTtile, ex);
				return false;
			}
		}

		/// <summary>
		/// Updates any table in this file by name, independent of T. Columns pair with datas, and
		/// conditionColumns with conditionDatas, by position, and a count mismatch returns false
		/// before any SQL is built. For columns [Value] and conditions [Key] the text is UPDATE "t"
		/// set "Value" = :p0 where "Key" = :c0, with identifiers quoted and values bound as
		/// parameters.
		/// </summary>
		public bool Update(string tableName, IEnumerable<string> columns, IEnumerable<string> datas, IEnumerable<string> conditionColumns, IEnumerable<string> conditionDatas)
		{
			if (columns.Count() != datas.Count()) return false;
			if (conditionColumns.Count() != conditionDatas.Count()) return false;

			try
			{
				using (IDbConnection conn = new SQLiteConnection(_connString))
				{
					conn.Open();
					using (var cmd = new SQLiteCommand(conn as SQLiteConnection))
					{
						var sqlParams = new List<SQLiteParameter>();
						var sql = $"UPDATE {QuoteIdentifier(tableName)} set ";
						var _columns = columns.ToArray();
						var _datas = datas.ToArray();
						var _conditionColumns = conditionColumns.ToArray();
						var _conditionDatas = conditionDatas.ToArray();

						for (var i = 0; i < columns.Count(); i++)
						{
							var col = _columns[i];
							var data = _datas[i];
							var colParam = "p" + i;
							if (i > 0) sql += ", ";
							sql += $"{QuoteIdentifier(col)} = :{colParam} ";
							sqlParams.Add(new SQLiteParameter(colParam, data));
						}
						sql += "where ";

						for (var i = 0; i < _conditionColumns.Length; i++)
						{
							var conCol = _conditionColumns[i];
							var conData = _conditionDatas[i];
							var conParam = "c" + i;
							if (i > 0) sql += "and ";
							sql += $"{QuoteIdentifier(conCol)} = :{conParam} ";
							sqlParams.Add(new SQLiteParameter(conParam, conData));
						}

						foreach (var p in sqlParams)
						{
							cmd.Parameters.Add(p);
						}

						cmd.CommandText = sql;
						cmd.ExecuteNonQuery();
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				HandleException(_logTtile, ex);
				return false;
			}
		}

		private static string QuoteIdentifier(string name)
		{
			// Wraps a name in double quotes and doubles any embedded quote, so a"b becomes "a""b";
			// null becomes an empty quoted name.
			return "\"" + (name ?? "").Replace("\"", "\"\"") + "\"";
		}

		public bool DeleteRange(IEnumerable<string> keys)
		{
			if (!_sqlCmd.HasPrimaryKey())
			{
				_log.Info(_logTtile, $"object:{_objType} does not have a primary key");
				return false;
			}

			bool r = true;
			var restKeys = keys;
			// Keys are sent in batches of 500 per DELETE, each on its own connection, so 1,200
			// keys run as 500, 500 and 200. A failing batch is logged and the remaining batches
			// still run; the result is false if any batch failed.
			while (restKeys.Count() > 0)
			{
				var currentKeys = restKeys.Take(500);
				restKeys = restKeys.Skip(500);

				try
				{
					var queryParams = new DynamicParameters();
					queryParams.Add(_sqlCmd.PrimaryKeyName, currentKeys);
					using (IDbConnection conn = new SQLiteConnection(_connString))
					{
						conn.Open();
						conn.Execute(_sqlCmd.DeleteWhereIn(), queryParams);
					}
				}
				catch (Exception ex)
				{
					HandleException(_logTtile, ex);
					r = false;
				}
			}
			return r;
		}


		public bool DeleteAll()
		{
			try
			{
				using (IDbConnection conn = new SQLiteConnection(_connString))
				{
					conn.Open();
					conn.Execute(_sqlCmd.DeleteAll());
				}
				return true;
			}
			catch (Exception ex)
			{
				HandleException(_logTtile, ex);
				return false;
			}
		}

		private void Init(string fileFullPath, string tableName)
		{
			// The builder and the connection string must be set before InitDataTable runs, because
			// the table steps use both.
			_sqlCmd = new SqliteStringBuilder<T>(tableName);
			_connString = BuildConnectString(fileFullPath);
			HandleListProperties();
			InitDataTable();
		}

		private string FindPrimaryKeyByAttr()
		{
			var properties = typeof(T).GetProperties().Where(p => p.GetCustomAttributes(false).Any(a => a is StoragePrimaryKeyAttribute));

			if (properties.Count() <= 0)
			{
				_log.Info(_logTtile, "init without primary key: " + _objType);
				return "";
			}
			return properties.First().Name;
		}

		private string BuildConnectString(string filePath)
		{
			var connStringBuilder = new SQLiteConnectionStringBuilder
			{
				DataSource = filePath,
				SyncMode = SynchronizationModes.Off
			};
			return connStringBuilder.ToString();
		}

		private void HandleListProperties()
		{
			var properties = typeof(T).GetProperties();
			foreach (var property in properties)
			{
				var type = property.PropertyType;
				// For each List<X>-typed property, a ListHandler<X> is registered with Dapper's
				// SqlMapper. SqlMapper holds handlers process-wide, so the registration affects
				// every mapping of that list type.
				if (type.IsGenericType && type.GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>)))
				{
					var handler = Activator.CreateInstance(typeof(ListHandler<>).MakeGenericType(type.GetGenericArguments()));
					SqlMapper.AddTypeHandler(property.PropertyType, handler as SqlMapper.ITypeHandler);
				}
			}
		}

		private bool InitDataTable()
		{
			// Errors here are logged and reported through the return value, not thrown, so
			// construction completes even if the table could not be prepared.
			if (!CreateTable())
			{
				_log.Error(_logTtile, $"{_objType} init failed while creating sqlite table");
				return false;
			}

			if (!AdjustSqliteFields())
			{
				_log.Error(_logTtile, $"{_objType} init failed while adjust sqlite fields");
				return false;
			}

			return true;
		}

		private bool CreateTable()
		{
			try
			{
				using (var conn = new SQLiteConnection(_connString))
				{
					conn.Open();
					conn.Execute(_sqlCmd.CreateTable());
				}
				return true;
			}
			catch (Exception ex)
			{
				HandleException(_logTtile, ex);
				return false;
			}
		}

		private bool AdjustSqliteFields()
		{
			try
			{
				using (var conn = new SQLiteConnection(_connString))
				{
					conn.Open();
					var oldColNames = conn.Query(_sqlCmd.PragmaTableInfo()).Select(r => r.name as string);

					var alterSqls = _sqlCmd.AlterTableAdd(oldColNames);
					foreach (var sql in alterSqls)
					{
						_log.Info(_logTtile, $"new sqlite field added: " + sql);
						conn.Execute(sql);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				HandleException("adjust sqlite fields", ex);
				return false;
			}
		}

		private void HandleException(string msg, Exception e)
		{
			// Clears all System.Data.SQLite connection pools, then logs the message with the type
			// name, followed by the exception itself.
			SQLiteConnection.ClearAllPools();
			_log.Error(_logTtile, $"{msg}: {_objType}");
			_log.Error(e);
		}
	}
}
