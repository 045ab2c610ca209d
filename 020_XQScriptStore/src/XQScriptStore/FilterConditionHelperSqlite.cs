/*
 * Stores filter and rank conditions in one SQLite file under the starting directory, in four sets
 * of tables named TW, HK, CN and US, through a single connection that Open creates and Close
 * shuts. Every database call holds one static lock, so all instances of the class run their calls
 * one at a time. Filter conditions pass through a version checker on the way in (ToDB) and on the
 * way out (FromDB). Each filter or rank write also keeps a separate index table in step with the
 * condition. FormatIndex rebuilds a rank table and its index inside one transaction and rolls back
 * if anything throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;

namespace XQScriptStore
{
    public class FilterConditionHelperSqlite : BrideVo.Common.IFilterConditionHelper
    {
        public FilterConditionHelperSqlite()
        {
            // The constructor only builds the file path and the version checker; no connection
            // exists until Open is called, and every other method uses m_conn.
            DbFile = string.Format(@"{0}\XS\Bin\System\System_Condition.sqlite", BrideVo.Common.GlobalConfig.StartingDirectory);

            m_version_checker = new CheckVersion();
        }

        public override void Open()
        {
            lock (m_lock)
            {
                // Each call stores a new connection in m_conn, and Close later closes whichever
                // connection m_conn holds at that time.
                m_conn = new SQLiteConnection("DATA SOURCE=" + DbFile);

                m_conn.Open();
            }
        }

        public override void Close()
        {
            lock (m_lock)
            {
                // Any pending transaction is committed before the connection closes, so work begun
                // with BeginTransaction is kept rather than dropped.
                EndTransaction();

                m_conn.Close();
            }
        }

        public override BrideVo.Common.FilterCondition FindFilterConditionByGUID(string sGUID, string sFCTableName)
        {
            lock (m_lock)
            {
                // The row is matched on its ID column and then converted from its stored form by
                // FromDB; fc is checked for null before anything is attached to it.
                BrideVo.Common.FilterCondition fc = m_version_checker.FromDB(
                   SQLiteHelper.FindOne<BrideVo.Common.FilterCondition>(m_conn, sFCTableName, "ID", sGUID)
                );

                if (fc != null)
                {
                    // The script text is not kept in the condition table. It is fetched from the
                    // script store by the condition's ID, under group "system" with the Filter
                    // script type, and set on the condition.
                    fc.SetScript(m_ScriptDocHelper.FindScriptDocByGUID("", "", "system", fc.ID, (int)BrideVo.Script.ScriptType.Filter));
                }

                return fc;
            }
        }

        public override List<BrideVo.Common.FilterCondition> FindAllFilterCondition_TW()
        {
            lock (m_lock)
            {
                // The list readers only apply FromDB and do not attach scripts, unlike
                // FindFilterConditionByGUID.
                return m_version_checker.FromDB(
                     SQLiteHelper.Find<BrideVo.Common.FilterCondition>(m_conn, BrideVo.Common.FilterCondition.TableName_TW)
                );
            }
        }

        public override List<BrideVo.Common.FilterCondition> FindAllFilterCondition_HK()
        {
            lock (m_lock)
            {
                return m_version_checker.FromDB(
                    SQLiteHelper.Find<BrideVo.Common.FilterCondition>(m_conn, BrideVo.Common.FilterCondition.TableName_HK)
                );
            }
        }

        public override List<BrideVo.Common.FilterCondition> FindAllFilterCondition_CN()
        {
            lock (m_lock)
            {
                return m_version_checker.FromDB(
                    SQLiteHelper.Find<BrideVo.Common.FilterCondition>(m_conn, BrideVo.Common.FilterCondition.TableName_CN)
                );
            }
        }

        public override List<BrideVo.Common.FilterCondition> FindAllFilterCondition_US()
        {
            lock (m_lock)
            {
                return m_version_checker.FromDB(
                    SQLiteHelper.Find<BrideVo.Common.FilterCondition>(m_conn, BrideVo.Common.FilterCondition.TableName_US)
                );
            }
        }

        public override BrideVo.Common.RankCondition FindRankConditionByGUID(string sGUID, string sTableName)
        {
            lock (m_lock)
            {
                // Rank conditions get no version conversion, so rows come back as they were read.
                return SQLiteHelper.FindOne<BrideVo.Common.RankCondition>(m_conn, sTableName, "ID", sGUID);
            }
        }

        public override IEnumerable<BrideVo.Common.RankCondition> FindAllRankCondition_TW()
        {
            lock (m_lock)
            {
                return SQLiteHelper.Find<BrideVo.Common.RankCondition>(m_conn, BrideVo.Common.RankCondition.TableName_TW);
            }
        }

        public override IEnumerable<BrideVo.Common.RankCondition> FindAllRankCondition_HK()
        {
            lock (m_lock)
            {
                return SQLiteHelper.Find<BrideVo.Common.RankCondition>(m_conn, BrideVo.Common.RankCondition.TableName_HK);
            }
        }

        public override IEnumerable<BrideVo.Common.RankCondition> FindAllRankCondition_CN()
        {
            lock (m_lock)
            {
                return SQLiteHelper.Find<BrideVo.Common.RankCondition>(m_conn, BrideVo.Common.RankCondition.TableName_CN);
            }
        }

        public override IEnumerable<BrideVo.Common.RankCondition> FindAllRankCondition_US()
        {
            lock (m_lock)
            {
                return SQLiteHelper.Find<BrideVo.Common.RankCondition>(m_conn, BrideVo.Common.RankCondition.TableName_US);
            }
        }

        public override void InsertFilterCondition(BrideVo.Common.FilterCondition fc, string sFCTableName, string sIndexTableName)
        {
            lock (m_lock)
            {
                // The conversion runs first, so both the stored row and its index rows are derived
                // from the stored form, not from the caller's object.
                BrideVo.Common.FilterCondition normal_fc = m_version_checker.ToDB(fc);

                SQLiteHelper.Insert<BrideVo.Common.FilterCondition>(m_conn, sFCTableName, normal_fc);

                // Convert splits one condition into index rows, and each row goes into the index
                // table the caller names.
                List<BrideVo.Common.FilterConditionIndex> indexList = BrideVo.Common.FilterConditionIndex.Convert(normal_fc);

                foreach (BrideVo.Common.FilterConditionIndex r in indexList)
                {
                    SQLiteHelper.Insert<BrideVo.Common.FilterConditionIndex>(m_conn, sIndexTableName, r);
                }
            }
        }

        public override void InsertRankCondition(BrideVo.Common.RankCondition rc, string sRCTableName, string sIndexTableName)
        {
            lock (m_lock)
            {
                SQLiteHelper.Insert<BrideVo.Common.RankCondition>(m_conn, sRCTableName, rc);

                List<BrideVo.Common.RankConditionIndex> indexList = BrideVo.Common.RankConditionIndex.Convert(rc);

                // When Convert yields nothing, only the condition row is written.
                if (indexList.Count > 0)
                {
                    foreach (BrideVo.Common.RankConditionIndex r in indexList)
                    {
                        SQLiteHelper.Insert<BrideVo.Common.RankConditionIndex>(m_conn, sIndexTableName, r);
                    }
                }
            }
        }

        public override void UpdateFilterCondition(BrideVo.Common.FilterCondition fc, string sFCTableName, string sIdxTableName)
        {
            lock (m_lock)
            {
                BrideVo.Common.FilterCondition normal_fc = m_version_checker.ToDB(fc);

                SQLiteHelper.Update<BrideVo.Common.FilterCondition>(m_conn, sFCTableName, normal_fc, "ID", normal_fc.ID);

                // 更新索引
                List<BrideVo.Common.FilterConditionIndex> indexList = BrideVo.Common.FilterConditionIndex.Convert(normal_fc);

                // The index is synced by difference. Old rows for this ID that Convert no longer
                // produces are deleted by ID, Field and Freq, and new rows not already stored are
                // inserted. For example, old {A,B} and new {B,C} delete A, insert C and leave B
                // alone. Contains relies on FilterConditionIndex equality.
                List<BrideVo.Common.FilterConditionIndex> oldIndexList = SQLiteHelper.Find<BrideVo.Common.FilterConditionIndex>(m_conn, sIdxTableName, "ID", normal_fc.ID);

                foreach (BrideVo.Common.FilterConditionIndex r in oldIndexList)
                {
                    if (!indexList.Contains(r))
                    {
                        SQLiteHelper.Delete(m_conn, sIdxTableName, "ID", r.ID, "Field", r.Field, "Freq", r.Freq);
                    }
                }

                foreach (BrideVo.Common.FilterConditionIndex r in indexList)
                {
                    if (!oldIndexList.Contains(r))
                    {
                        SQLiteHelper.Insert<BrideVo.Common.FilterConditionIndex>(m_conn, sIdxTableName, r);
                    }
                }
            }
        }

        public override void RemoveFilterConditionByGUID(string sGUID, string sFCTableName, string sIdxTableName)
        {
            lock (m_lock)
            {
                // The condition row and its index rows share the same ID, so one delete by ID in
                // each table removes them together.
                SQLiteHelper.Delete(m_conn, sFCTableName, "ID", sGUID);
                SQLiteHelper.Delete(m_conn, sIdxTableName, "ID", sGUID);
            }
        }

        public override void RemoveAllFilterCondition()
        {
            lock (m_lock)
            {
                // Only the four filter tables and their four index tables are emptied; the rank
                // tables are left as they are.
                SQLiteHelper.Delete(m_conn, BrideVo.Common.FilterCondition.TableName_TW);
                SQLiteHelper.Delete(m_conn, BrideVo.Common.FilterCondition.TableName_HK);
                SQLiteHelper.Delete(m_conn, BrideVo.Common.FilterCondition.TableName_CN);
                SQLiteHelper.Delete(m_conn, BrideVo.Common.FilterCondition.TableName_US);

                SQLiteHelper.Delete(m_conn, BrideVo.Common.FilterConditionIndex.TableName_TW);
                SQLiteHelper.Delete(m_conn, BrideVo.Common.FilterConditionIndex.TableName_HK);
                SQLiteHelper.Delete(m_conn, BrideVo.Common.FilterConditionIndex.TableName_CN);
                SQLiteHelper.Delete(m_conn, BrideVo.Common.FilterConditionIndex.TableName_US);
            }
        }

        public void FormatIndex(IEnumerable<BrideVo.Common.RankCondition> rcs, string RCTableName, string IdxTableName)
        {
            lock (m_lock)
            {
                // BeginTransaction commits any transaction already open, so the truncates and
                // inserts below run in a transaction of their own.
                BeginTransaction();

                try
                {
                    SQLiteHelper.Truncate(m_conn, RCTableName);
                    SQLiteHelper.Truncate(m_conn, IdxTableName);

                    foreach (BrideVo.Common.RankCondition r in rcs)
                    {
                        // Rank conditions with no FreqField are left out of the rebuilt tables.
                        if (!string.IsNullOrEmpty(r.FreqField))
                        {
                            InsertRankCondition(r, RCTableName, IdxTableName);
                        }
                    }

                    EndTransaction();
                }
                catch
                {
                    // The transaction is rolled back and cleared, so a later BeginTransaction does
                    // not try to commit it, and the original exception is then rethrown.
                    if (m_trans != null)
                    {
                        m_trans.Rollback();
                        m_trans = null;
                    }
                    throw;
                }
            }
        }

        public override void TruncateTable(string sTableName)
        {
            lock (m_lock)
            {
                SQLiteHelper.Truncate(m_conn, sTableName);
            }
        }

         #region Private Members
        private SQLiteConnection m_conn = null;
        private CheckVersion m_version_checker = null;
        private SQLiteTransaction m_trans = null;

        /// <summary>
        /// Because the field is static, calls on separate instances also wait for each other.
        /// </summary>
        private static object m_lock = new object();
        #endregion

        /// <summary>
        /// This helper is used only to attach the script when one filter condition is read by GUID.
        /// </summary>
        private BrideVo.Script.IScriptDocHelper m_ScriptDocHelper = new ScriptDocHelperSqlite();

        public override void BeginTransaction()
        {
            // Transactions are not nested: an open one is committed before a new one begins.
            if (m_trans != null)
            {
                EndTransaction();
            }

            m_trans = m_conn.BeginTransaction();
        }

        public override void EndTransaction()
        {
            // With no open transaction this does nothing, so Close works whether or not
            // BeginTransaction was called.
            if (m_trans == null)
            {
                return;
            }

            lock (m_lock)
            {
                // m_trans is cleared after the commit, so the next BeginTransaction or
                // EndTransaction sees no open transaction.
                m_trans.Commit();

                m_trans = null;
            }
        }

        private List<ScriptDocOperate> m_Scripts = new List<ScriptDocOperate>();

        /// <summary>
        /// Wraps a script document, built through the base constructor from doc, together with a
        /// tag saying whether it is an insert or an update.
        /// </summary>
        private class ScriptDocOperate : BrideVo.Script.ScriptDoc
        {
            public EOperate Operate;

            public ScriptDocOperate(EOperate op, BrideVo.Script.ScriptDoc doc)
                : base(doc)
            {
                this.Operate = op;
            }

            public enum EOperate
            {
                Insert,
                Update,
            };
        }
    };
}
