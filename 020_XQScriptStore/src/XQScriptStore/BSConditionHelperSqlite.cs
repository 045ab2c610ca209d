/*
 * Stores filter conditions and their categories in a SQLite file below the application's starting
 * directory, encrypting ParamList and Extra through CheckVersion before each insert. Open must be
 * called first, since every other method uses the connection it creates. BeginTransaction and
 * EndTransaction bracket work in a transaction that is always committed, and Close commits any
 * open transaction before it closes. All database methods except BeginTransaction take a lock
 * shared by every instance of the class.
 */
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Util;

using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.SqlClient;

namespace XQScriptStore
{
    public class BSConditionHelperSqlite : IFilterConditionHelper
    {
        #region Fields

        /// <summary>
        /// Static, so one lock serializes calls across all instances even though each instance
        /// holds its own connection.
        /// </summary>
        private static Object m_lock = new Object();
        private SQLiteConnection m_conn;
        private SQLiteTransaction m_trans;
        private CheckVersion m_version_checker;
        private IScriptDocHelper m_ScriptDocHelper = new ScriptDocHelperSqlite();

        private List<ScriptDocOperate> m_Scripts = new List<ScriptDocOperate>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// <see cref="BSConditionHelperSqlite" /> 實例建構子
        /// </summary>
        public BSConditionHelperSqlite()
        {
            // The file path is fixed at construction: System_Condition.sqlite in the XS\Bin\System
            // folder below GlobalConfig.StartingDirectory.
            this.DbFile = String.Format("{0}\\XS\\Bin\\System\\System_Condition.sqlite", GlobalConfig.StartingDirectory);
            this.m_version_checker = new CheckVersion();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// 開啟 SQLite 連線
        /// </summary>
        public override void Open()
        {
            lock (m_lock)
            {
                // Every call creates a new connection object and stores it in m_conn, replacing
                // any earlier one.
                this.m_conn = new SQLiteConnection("DATA SOURCE=" + DbFile);

                this.m_conn.Open();
            }
        }

        /// <summary>
        /// 關閉 SQLite 連線
        /// </summary>
        public override void Close()
        {
            lock (m_lock)
            {
                // Commits an open transaction first, so its pending writes are kept when the
                // connection closes.
                this.EndTransaction();

                this.m_conn.Close();
            }
        }

        /// <summary>
        /// 依指定類型及名稱取出篩選條件
        /// </summary>
        /// <param name="sCategory">類別</param>
        /// <param name="sBCTableName">資料表</param>
        /// <returns>傳回指定的篩選條件</returns>
        public override BSConditionCategory FindBSConditionCategory(String sCategory, String sBCTableName)
        {
            lock (m_lock)
            {
                // Passes the column name Category and the requested value as a pair to FindOne,
                // searching the table named by the caller.
                return this.m_conn.FindOne<BSConditionCategory>(sBCTableName, new Object[] { "Category", sCategory });
            }
        }

        /// <summary>
        /// 寫入 BS 條件
        /// </summary>
        /// <param name="bc">BSCondition</param>
        /// <param name="sFCTableName">目的資料表</param>
        public override void InsertBSCondition(BSCondition bc, String sFCTableName)
        {
            lock (m_lock)
            {
                // ToDB works on a copy, so the caller's bc keeps its plain ParamList and Extra
                // while the stored row gets the encrypted values.
                BSCondition db = this.m_version_checker.ToDB(bc);

                this.m_conn.Insert<BSCondition>(
                    sFCTableName,
                    db);
            }
        }

        /// <summary>
        /// 歸類 BS 條件
        /// </summary>
        /// <param name="bc">BSCondition</param>
        /// <param name="sBCTableName">目的資料表</param>
        public override void InsertBSConditionCategory(BSCondition bc, String sBCTableName)
        {
            lock (m_lock)
            {
                // The category row is built from the already encrypted copy, so it carries the
                // encrypted values as well.
                BSConditionCategory db = BSConditionCategory.Convert(this.m_version_checker.ToDB(bc));

                this.m_conn.Insert<BSConditionCategory>(
                    sBCTableName,
                    db);
            }
        }

        /// <summary>
        /// 清空指定的資料表
        /// </summary>
        /// <param name="sTableName">資料表</param>
        public override void TruncateTable(String sTableName)
        {
            lock (m_lock)
            {
                this.m_conn.Truncate(sTableName);
            }
        }

        /// <summary>
        /// 開啟資料庫交易
        /// </summary>
        public override void BeginTransaction()
        {
            // 若已有交易進行中，先結束前一個交易
            if (this.m_trans != null)
            {
                // The earlier transaction is committed, not discarded, before the new one starts.
                this.EndTransaction();
            }

            // Needs the connection created by Open; m_trans stays set until EndTransaction commits
            // it.
            this.m_trans = this.m_conn.BeginTransaction();
        }

        /// <summary>
        /// 關閉資料庫交易
        /// </summary>
        public override void EndTransaction()
        {
            // 檢查交易是否開始，若沒有就放棄此次呼叫
            if (this.m_trans == null)
            {
                return;
            }

            lock (m_lock)
            {
                // Ends the transaction by committing it; clearing m_trans afterwards lets
                // BeginTransaction and Close tell that no transaction is open.
                this.m_trans.Commit();

                // m_trans 現在不可以使用，所以要清空。
                this.m_trans = null;
            }
        }

        #endregion Methods

        #region Internal Classes

        /// <summary>
        /// 存取的腳本資料
        /// </summary>
        private class ScriptDocOperate : ScriptDoc
        {
            /// <summary>
            /// 操作
            /// </summary>
            public enum EOperate
            {
                Insert,
                
                Update
            }

            #region Fields

            /// <summary>
            /// 操作方式
            /// </summary>
            public EOperate Operate;

            #endregion Fields

            #region Constructors

            /// <summary>
            /// <see cref="ScriptDocOperate" /> 實例建構子
            /// </summary>
            /// <param name="op">操作方式</param>
            /// <param name="doc">腳本</param>
            public ScriptDocOperate(EOperate op, ScriptDoc doc) : base(doc)
            {
                this.Operate = op;
            }

            #endregion Constructors
        }

        #endregion Internal Classes
    }
}
