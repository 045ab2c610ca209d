/*
 * Builds and runs SQL Server commands from table names, condition pairs, stored procedure names
 * and objects read by reflection, passing every value as a typed SqlParameter. Query, Update and
 * Delete take conditions as alternating column-name and value arguments joined by "and". Insert
 * and Update read an object's public declared instance fields and then its properties, skipping
 * members marked SqliteIgnore and null values. The Execute methods call a stored procedure as
 * "EXEC name @p0,@p1,..." with positional values. All paths number their markers from @p0 and get
 * each value's SQL type from ComposeStoreProcedureParam, and rows are mapped to objects by
 * DbHelper.ConvertData.
 */
using BrideVo.Attributes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using System.IO;

namespace BrideVo.Data
{
    /// <summary>
    /// NOTE:使用或修改SqlHelper時請留意檢查相關sql injection問題，資料庫加密功能亦與SqlHelper有關
    /// </summary>
    public class SqlHelper
    {
        /// <summary>
        /// Matches any single character above U+007F.
        /// </summary>
        static Regex regex = new Regex("[^\\u0000-\\u007F]");

        protected static string ComposeStoreProcedureCmd(string sSpjName, params object[] queries)
        {
            StringBuilder sb = new StringBuilder(string.Format("EXEC {0}", sSpjName));
            var idx = 0;
            if (queries.Length != 0)
            {
                sb.Append(" ");
            }
            foreach (var q in queries)
            {
                if (idx != 0)
                {
                    sb.Append(",");
                }
                sb.Append(string.Format("@p{0}", idx++));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Null becomes DBNull, and a DateTime is sent as VarChar text in yyyy-MM-dd HH:mm:ss.fff
        /// form, keeping milliseconds. An enum is sent as Int, and anything else is sent as its
        /// ToString text.
        /// </summary>
        private static SqlParameter ComposeStoreProcedureParam(string name, object q)
        {
            if (q == null)
                return new SqlParameter(name, DBNull.Value);
            if (q.GetType() == typeof(DateTime))
                return new SqlParameter(name, SqlDbType.VarChar) { Value = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", (DateTime)q) };
            if (q.GetType().IsEnum)
                return new SqlParameter(name, SqlDbType.Int) { Value = (int)Convert.ChangeType(q, q.GetType()) };
            //含有中文字元的為UNICODE，需要用NVarChar來表示
            var s = q.ToString();
            // "abc" becomes VarChar, while text with any non-ASCII character, such as "é", becomes
            // NVarChar.
            return new SqlParameter(name, regex.IsMatch(s) ? SqlDbType.NVarChar : SqlDbType.VarChar) { Value = s };
        }

        private static SqlCommand CreateStoreProcedureCmd(SqlConnection conn, string sSpjName, object[] queries)
        {
            SqlCommand cmd = new SqlCommand(ComposeStoreProcedureCmd(sSpjName, queries), conn);
            for (var idx = 0; idx < queries.Length; idx++)
                cmd.Parameters.Add(ComposeStoreProcedureParam(string.Format("@p{0}", idx), queries[idx]));
            return cmd;
        }


        /// <summary>
        /// 查詢單一資料
        /// </summary>
        public static T QueryOne<T>(SqlConnection conn, string sTable, params object[] querie) where T: new()
        {
            // Passes true as bGetOne and takes the first mapped row, or default(T) when the list
            // is empty.
            return Query<T>(true, conn, sTable, querie).FirstOrDefault();
        }
        /// <summary>
        /// 查詢一或多個資料
        /// </summary>
        public static List<T> Query<T>(bool bGetOne, SqlConnection conn, string sTable, params object[] queries) where T : new()
        {
            // Returns null without touching the database when there is no connection or the table
            // name is empty.
            if (conn == null || string.Empty == sTable)
                return default(List<T>);
            DbCommand cmd;
            // With no condition pairs, every row of the table is read.
            if (queries == null || queries.Length == 0)
                cmd = new SqlCommand(string.Format("SELECT * FROM {0}", sTable), conn);
            else
            {
                // queries is read as alternating pairs: even positions are column names pasted
                // into the SQL text, odd positions are values. For ("A",1,"B",2) the clause is
                // "A=@p0 and B=@p2" with values 1 and 2.
                cmd = new SqlCommand(string.Format("SELECT * FROM {0} WHERE {1}", sTable, string.Join(" and ",
                    Enumerable.Range(0, queries.Length).Where((int i) => ((i & 1) == 0)).Select((int i) => string.Format("{0}=@p{1}", queries[i], i)).ToArray()))
                , conn);
                // The odd-position values are added as parameters named after the marker of the
                // column before them; an odd-length array leaves the last column with no
                // value.
                cmd.Parameters.AddRange(Enumerable.Range(0, queries.Length).Where((int i) => ((i & 1) != 0)).Select((int i) => ComposeStoreProcedureParam(string.Format("@p{0}", i - 1), queries[i])).ToArray());
            }
            // The reader is closed only after ConvertData has mapped the rows, since mapping reads
            // from it.
            var dr = cmd.ExecuteReader();
            // Passes the same member flags that Insert and Update use: public instance members
            // declared on T itself.
            var res = DbHelper.ConvertData<T>(dr, bGetOne, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
            dr.Close();
            return res;
        }
        /// <summary>
        /// 新增資料
        /// </summary>
        public static int Insert<T>(SqlConnection conn, string sTable, T obj) where T: new()
        {
            // A null object inserts nothing and returns 0.
            if (obj == null)
                return 0;
            // DeclaredOnly leaves out members inherited from base classes.
            BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public;
            List<string> lsNames = new List<string>();
            List<object> lsData = new List<object>();
            // Fields marked SqliteIgnore are left out, and each remaining member's name becomes
            // its column name.
            foreach (var model in obj.GetType().GetFields(flags).Where((MemberInfo member) => (member.GetCustomAttributes(typeof(SqliteIgnoreAttribute), false)).FirstOrDefault() == null))
            {
                var val = (model as FieldInfo).GetValue(obj);
                // A null value is left out of the column list altogether, so the INSERT names no
                // such column.
                if (val == null)
                    continue;
                var fieldType = (model as FieldInfo).FieldType;
                // A generic-typed field, such as a List, is stored as its XML serialization text,
                // read back as UTF-8 text.
                if (fieldType.IsGenericType)
                {
                    XmlSerializer xs = new XmlSerializer(fieldType);
                    MemoryStream mtem = new MemoryStream();
                    xs.Serialize(mtem, val);
                    mtem.Position = 0;
                    val = new StreamReader(mtem, System.Text.Encoding.UTF8).ReadToEnd();
                }
                lsNames.Add(model.Name);
                lsData.Add(val);
            }
            
            // Properties follow the fields under the same rules but are not XML-serialized. A
            // generic-typed property value reaches ComposeStoreProcedureParam as it is and is sent
            // as its ToString text.
            foreach (var model in obj.GetType().GetProperties(flags).Where((MemberInfo member) => (member.GetCustomAttributes(typeof(SqliteIgnoreAttribute), false)).FirstOrDefault() == null))
            {
                var val = (model as PropertyInfo).GetValue(obj, null);
                if (val == null)
                    continue;
                lsNames.Add(model.Name);
                lsData.Add(val);
            }

            // Columns and @p markers share one order: fields A and B and a property C give "INSERT
            // INTO t (A,B,C) VALUES (@p0,@p1,@p2)".
            SqlCommand cmd= new SqlCommand(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", sTable, string.Join(",", lsNames.ToArray()), string.Join(",", Enumerable.Range(0, lsData.Count()).Select((int i) => string.Format("@p{0}", i)).ToArray())), conn);
            cmd.Parameters.AddRange(Enumerable.Range(0, lsData.Count).Select((int i) => ComposeStoreProcedureParam(string.Format("@p{0}", i), lsData[i])).ToArray());
            // Returns the number of rows the command affected.
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// 修改資料
        /// </summary>
        public static int Update<T>(SqlConnection conn, string sTable, T updateObject, params object[] queries) where T : new()
        {
            // Returns 0 without touching the database when there is no connection or the table
            // name is empty.
            if (conn == null || string.Empty == sTable)
                return 0;
            BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public;
            List<string> members = new List<string>();
            List<object> param = new List<object>();
            // SET items are built like Insert's columns. Each marker takes param.Count before its
            // value is added, so the numbering follows only the values actually kept.
            foreach (var model in updateObject.GetType().GetFields(flags).Where((MemberInfo member) => (member.GetCustomAttributes(typeof(SqliteIgnoreAttribute), false)).FirstOrDefault() == null))
            {
                var val = (model as FieldInfo).GetValue(updateObject);
                if (val == null)
                    continue;
                var fieldType = (model as FieldInfo).FieldType;
                if (fieldType.IsGenericType)
                {
                    XmlSerializer xs = new XmlSerializer(fieldType);
                    MemoryStream mtem = new MemoryStream();
                    xs.Serialize(mtem, val);
                    mtem.Position = 0;
                    val = new StreamReader(mtem, System.Text.Encoding.UTF8).ReadToEnd();
                }
                members.Add(string.Format("{0}=@p{1}", model.Name, param.Count));
                param.Add(val);
            }
            foreach (var model in updateObject.GetType().GetProperties(flags).Where((MemberInfo member) => (member.GetCustomAttributes(typeof(SqliteIgnoreAttribute), false)).FirstOrDefault() == null))
            {
                var val = (model as PropertyInfo).GetValue(updateObject, null);
                if (val == null)
                    continue;
                members.Add(string.Format("{0}=@p{1}", model.Name, param.Count));
                param.Add(val);
            }
            // SET values come first and WHERE values after them, matching the numbering of the @p
            // markers in the command text.
            var allParam = param.ToList();
            var strWhere = string.Empty;
            // WHERE markers continue after the SET markers. With two SET values and queries ("Id",
            // 5), the clause is "WHERE Id=@p2" and 5 is appended as the third parameter. With no
            // conditions, every row is updated.
            if (queries.Length!=0)
            {
                strWhere = string.Format("WHERE {0}", string.Join(" and ",
                    Enumerable.Range(0, queries.Length).Where((int i) => ((i & 1) == 0)).
                    Select((int i) => string.Format("{0}=@p{1}", queries[i], param.Count + i / 2)).ToArray())
                );
                allParam.AddRange(Enumerable.Range(0, queries.Length).Where((int i) => ((i & 1) != 0)).Select((int i) => queries[i]).ToArray());
            }
            SqlCommand cmd = new SqlCommand(string.Format("UPDATE {0} SET {1} {2}",sTable, string.Join(",", members.ToArray()), strWhere), conn);
            cmd.Parameters.AddRange(allParam.Select((object v, int i) => ComposeStoreProcedureParam(string.Format("@p{0}", i), v)).ToArray());
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// 刪除資料
        /// </summary>
        public static int Delete(SqlConnection db, string sTable, params object[] queries)
        {
            // Returns -1, not 0 as Update does, when there is no connection or the table name is
            // empty; otherwise it returns the affected row count.
            if (db == null || string.Empty == sTable)
                return -1;
            SqlCommand cmd;
            // With no conditions every row is deleted; the table itself stays.
            if (queries == null || queries.Length == 0)
                cmd = new SqlCommand(string.Format("DELETE FROM {0}", sTable), db);
            else
            {
                // Builds the clause the same way Query does, naming each marker after the even
                // index of its column.
                cmd = new SqlCommand(string.Format("DELETE FROM {0} WHERE {1}", sTable, string.Join(" and ",
                    Enumerable.Range(0, queries.Length).Where((int i) => ((i & 1) == 0)).Select((int i) => string.Format("{0}=@p{1}", queries[i], i)).ToArray()))
                , db);
                cmd.Parameters.AddRange(Enumerable.Range(0, queries.Length).Where((int i) => ((i & 1) != 0)).Select((int i) => ComposeStoreProcedureParam(string.Format("@p{0}", i - 1), queries[i])).ToArray());
            }
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 執行SQL無類別回傳
        /// </summary>
        public static int ExecuteNonQuery(SqlConnection conn, string sSpjName, params object[] queries)
        {
            // Values are passed positionally, so their order must match the procedure's parameter
            // order.
            SqlCommand cmd = CreateStoreProcedureCmd(conn, sSpjName, queries);
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Transaction執行SQL無類別回傳
        /// </summary>
        public static int ExecuteNonQueryTransaction(SqlConnection conn, SqlTransaction trans, string sSpjName, params object[] queries)
        {
            SqlCommand cmd = CreateStoreProcedureCmd(conn, sSpjName, queries);
            // SqlClient requires a command run on a connection with an open local transaction to
            // carry that transaction, or ExecuteNonQuery throws InvalidOperationException.
            cmd.Transaction = trans;
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// 執行SQL
        /// </summary>
        public static List<T> ExecuteQuery<T>(SqlConnection conn, string sSpjName, params object[] queries) where T : new()
        {
            SqlCommand cmd = CreateStoreProcedureCmd(conn, sSpjName, queries);
            // The using block closes the reader even if mapping throws.
            using (var dr = cmd.ExecuteReader())
            {
                return DbHelper.ConvertData<T>(dr, false, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
            }
        }
        /// <summary>
        /// 執行SQL
        /// </summary>
        public static T ExecuteQueryOne<T>(SqlConnection conn, string sSpjName, params object[] queries) where T : new()
        {
            // Works like ExecuteQuery but passes true as bGetOne, and yields default(T) when the
            // mapped list is empty.
            SqlCommand cmd = CreateStoreProcedureCmd(conn, sSpjName, queries);
            using (var dr = cmd.ExecuteReader())
                return DbHelper.ConvertData<T>(dr, true, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public).FirstOrDefault();
        }
    }
}
