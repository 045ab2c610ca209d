/*
 * Produces SQLite statement text for storing objects of T, with one column per public property and
 * a table named after T unless another name is given. The constructor settles the primary key, the
 * column map and the table name once, and every builder method reads these, so the strings stay
 * consistent across calls. Placeholders use the @PropertyName form, so Dapper can bind an object
 * of T, or a key list under the primary key's name, to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using BrideMex.Common.Attributes;

namespace BrideMex.Utilities.Storage
{
    public class SqliteStringBuilder<T> where T : class
    {
        public string TableName { get; private set; }

        public string PrimaryKeyName { get; private set; } = "";

        /// <summary>
        /// Maps column name to SQLite type and is filled once in the constructor. Every public
        /// property gets an entry, because types that match no rule fall back to TEXT.
        /// </summary>
        private Dictionary<string, string> _dbColumns = new Dictionary<string, string>();

        private string _scriptInsertOrReplace = "";
        private string _scriptSelectAll = "";

        public SqliteStringBuilder(string tableName = "")
        {
            FindPrimaryKeyByAttr();
            ParseDbColumns(typeof(T).GetProperties());
            SetTableName(tableName);
        }

        public string CreateTable()
        {
            // For example, SettingPair stored as BrideMexSettings gives CREATE TABLE IF NOT EXISTS
            // BrideMexSettings (SettingKey TEXT, SettingValue TEXT, PRIMARY KEY (SettingKey));
            // with no key, the PRIMARY KEY clause is left out.
            if (string.IsNullOrEmpty(PrimaryKeyName))
                return $"CREATE TABLE IF NOT EXISTS {TableName} ({BuildColumnSchema()});";
            return $"CREATE TABLE IF NOT EXISTS {TableName} ({BuildColumnSchema()}, PRIMARY KEY ({PrimaryKeyName}));";
        }

        public string CreateIndex()
        {
            return $"CREATE INDEX idx_{TableName}_{PrimaryKeyName} ON {TableName} ({PrimaryKeyName})";
        }

        public string PragmaTableInfo()
        {
            return $"PRAGMA table_info ({TableName});";
        }

        /// <summary>
        /// Returns an ADD statement for each mapped column whose name is not among the table's
        /// existing columns, so a table created from an older T gains columns for new properties.
        /// Columns that T no longer has are left in place.
        /// </summary>
        public List<string> AlterTableAdd(IEnumerable<string> oldColNames)
        {
            var alterSqls = new List<string>();
            foreach (var col in _dbColumns)
            {
                if (!oldColNames.Contains(col.Key))
                    alterSqls.Add($"ALTER TABLE {TableName} ADD {col.Key} {col.Value};");
            }
            return alterSqls;
        }

        public string InsertOrReplaceInto()
        {
            // Built on first use and then cached, which holds because the table name and columns
            // are only set in the constructor.
            if (_scriptInsertOrReplace == "")
                _scriptInsertOrReplace = $"INSERT OR REPLACE INTO {TableName} ({ListColumnNameString()}) VALUES ({ListColumnBindingString()});";

            return _scriptInsertOrReplace;
        }

        public string SelectWhereIn()
        {
            // Dapper expands an enumerable bound to @Key into a parenthesised list, so this text
            // expects the key collection as a parameter named after the primary key.
            return $@"SELECT * FROM {TableName} WHERE {PrimaryKeyName} IN @{PrimaryKeyName};";
        }

        public string SelectAll()
        {
            if (_scriptSelectAll == "")
                _scriptSelectAll = $@"SELECT * FROM {TableName};";

            return _scriptSelectAll;
        }

        public string DeleteWhereIn()
        {
            return $@"DELETE FROM {TableName} WHERE {PrimaryKeyName} IN @{PrimaryKeyName};";
        }

        public string DeleteAll()
        {
            return $@"DELETE FROM {TableName};";
        }

        private void ParseDbColumns(PropertyInfo[] properties)
        {
            string colSqliteType = "";
            foreach (var property in properties)
            {
                colSqliteType = ParseSqliteType(property);
                if (!string.IsNullOrEmpty(colSqliteType))
                    _dbColumns.Add(property.Name, colSqliteType);
            }
        }

        private void FindPrimaryKeyByAttr()
        {
            // Only the first property carrying StoragePrimaryKeyAttribute becomes the key. With
            // none, PrimaryKeyName stays empty and HasPrimaryKey returns false.
            var properties = typeof(T).GetProperties().Where(p => p.GetCustomAttributes(false).Any(a => a is StoragePrimaryKeyAttribute));

            if (properties.Count() <= 0)
                PrimaryKeyName = "";
            else
                PrimaryKeyName = properties.First().Name;
        }

        private void SetTableName(string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
                TableName = typeof(T).Name;
            else
                TableName = tableName;
        }

        public bool HasPrimaryKey()
        {
            return (!string.IsNullOrEmpty(PrimaryKeyName));
        }

        private string BuildColumnSchema()
        {
            if (_dbColumns.Count == 0)
                return "";

            var sb = new StringBuilder("");
            foreach (var item in _dbColumns)
            {
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(item.Key).Append(" ").Append(item.Value);
            }
            return sb.ToString();
        }

        private string ListColumnNameString()
        {
            if (_dbColumns.Count == 0)
                return "";

            var sb = new StringBuilder("");
            foreach (var name in _dbColumns.Keys)
            {
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(name);
            }
            return sb.ToString();
        }

        private string ListColumnBindingString()
        {
            if (_dbColumns.Count == 0)
                return "";

            var sb = new StringBuilder("");
            foreach (var name in _dbColumns.Keys)
            {
                if (sb.Length > 0) sb.Append(", ");
                sb.Append("@").Append(name);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Checks run in the order INTEGER, REAL, TEXT. bool, int, long and enums map to INTEGER;
        /// float, double and decimal map to REAL; string, DateTime and every other type, including
        /// nullable and short types, map to TEXT.
        /// </summary>
        private string ParseSqliteType(PropertyInfo p)
        {
            if (IntegerCompatible(p.PropertyType))
                return "INTEGER";
            else if (RealCompatible(p.PropertyType))
                return "REAL";
            else if (TextCompatible(p.PropertyType))
                return "TEXT";
            else
                return CheckCustomType(p.PropertyType);
        }

        private string CheckCustomType(Type t)
        {
            return "TEXT";
        }

        private bool IntegerCompatible(Type t)
        {
            return (t == typeof(bool) || t == typeof(int) || t.IsEnum || t == typeof(Int64));
        }

        private bool RealCompatible(Type t)
        {
            return (t == typeof(float) || t == typeof(double) || t == typeof(decimal));
        }

        private bool TextCompatible(Type t)
        {
            return (t == typeof(string) || t == typeof(DateTime));
        }
    }
}
