/*
 * Keeps journal records in a SQLite table named RECORD through the inherited Storage object.
 * CreateSchema builds the table and its date-led indexes, and SetRecord inserts one row per call
 * with a generated key. GetRecords reads the rows for one date, with optional kind and state
 * filters, and PurgeRecord deletes rows older than a given offset. Each write is followed by
 * SetCheckCommit, and Idle and PurgeRecord call IdleCheckCommit. SQL is built as text, so string
 * values go through Quote before they are embedded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using ZentaVio.DB;

namespace ZentaVio
{
    /// <summary>
    /// Holds one journal row as read or written. GetRecords fills Key from the table, but SetRecord
    /// ignores it and generates a key with GetKey.
    /// </summary>
    public class DJLogStorageRecord
    {
        public string Key;
        public int    Date;
        public string Kind;
        public string Type;
        public string State;
        public string Value;
        public string Message;
        public string Time;
    }

    public class DJJournalStorageDB : DJDBSQLiteStorage
    {
        /// <summary>
        /// Upper bound of the per-instance counter appended to keys; the counter starts at 0 and
        /// wraps back to 0 when it reaches this value.
        /// </summary>
        private int m_maxCount = 1000;
        private int m_count;

        #region interface
        public void Clean()
        {
            TruncateTable("RECORD");
        }

        public void Idle()
        {
            IdleCheckCommit();
        }

        public override void CreateSchema()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("CREATE TABLE RECORD(");
            sb.Append("KEY        TEXT RIMARY KEY,");
            sb.Append("DATE               INTEGER,");
            sb.Append("KIND                  TEXT,");
            sb.Append("TYPE                  TEXT,");
            sb.Append("STATE                 TEXT,");
            sb.Append("VALUE                 TEXT,");
            sb.Append("MESSAGE               TEXT,");
            sb.Append("TIME                  TEXT,");
            // SetRecord always writes an empty string to MEMO, and GetRecords does not read it
            // back.
            sb.Append("MEMO                  TEXT ");
            sb.Append(")");
            Storage.ExecuteNonQuery(sb.ToString());

            sb.Remove(0, sb.Length);
            // Every index leads with DATE, matching GetRecords, which always filters on DATE and
            // may add KIND and STATE.
            sb.Append("CREATE INDEX RECORD_DATE_INDEX ON RECORD(DATE)");
            Storage.ExecuteNonQuery(sb.ToString());

            sb.Remove(0, sb.Length);
            sb.Append("CREATE INDEX RECORD_DATE_KIND_INDEX ON RECORD(DATE,KIND)");
            Storage.ExecuteNonQuery(sb.ToString());

            sb.Remove(0, sb.Length);
            sb.Append("CREATE INDEX RECORD_DATE_STATE_INDEX ON RECORD(DATE,STATE)");
            Storage.ExecuteNonQuery(sb.ToString());

            sb.Remove(0, sb.Length);
            sb.Append("CREATE INDEX RECORD_DATE_KIND_STATE_INDEX ON RECORD(DATE,KIND,STATE)");
            Storage.ExecuteNonQuery(sb.ToString());

            // The builder still holds the last index statement here, so that statement is what the
            // log line shows.
            string token = sb.ToString();
            sb.Remove(0, sb.Length);
            sb.AppendFormat("DJJournalStorageDB::CreateSchema OK:({0})", token);
            FenroDex.Log(sb, 10);

        }

        public void PurgeRecord(int delta)
        {
            // The current date is turned into the same integer form stored in DATE, and delta is
            // subtracted from that integer directly.
            int date = DJDateInfo.GetDate( FenroDex.GetCurrentDate(0) );
            date -= delta;

            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM RECORD WHERE ");
            // The strict less-than keeps rows whose DATE equals the cut-off value.
            sb.AppendFormat("DATE<{0} ", date);
            int count = Storage.ExecuteNonQuery(sb.ToString());

            // The idle commit step runs right away rather than waiting for Idle, and only then is
            // ReleaseSpace called.
            SetCheckCommit();
            IdleCheckCommit();
            ReleaseSpace(null);
        }

        public void SetRecord(DJLogStorageRecord newRecord)
        {
            DJLogStorageRecord log = newRecord;
            StringBuilder values = new StringBuilder();
            StringBuilder command = new StringBuilder();
            command.Append("INSERT INTO RECORD(");
            values.Append("(");
            command.Append("KEY               ,");
            // Column names and values are appended in the same order to two builders, which are
            // joined after the column list is closed.
            values.AppendFormat("'{0}',", GetKey());
            command.Append("DATE              ,");
            // DATE is written unquoted, as a number.
            values.AppendFormat(" {0} ,", log.Date.ToString() );
            command.Append("KIND              ,");
            values.AppendFormat("'{0}',", Quote(log.Kind));
            command.Append("TYPE              ,");
            values.AppendFormat("'{0}',", Quote(log.Type));
            command.Append("STATE             ,");
            values.AppendFormat("'{0}',", Quote(log.State));
            command.Append("VALUE             ,");
            values.AppendFormat("'{0}',", Quote(log.Value));
            command.Append("MESSAGE           ,");
            // Single quotes in Message become double quotes instead of being doubled, so the
            // stored text differs from the input; Message must not be null, because Replace is
            // called on it directly.
            values.AppendFormat("'{0}',", log.Message.Replace("'", "\"")); // "'" is special
            command.Append("TIME              ,");
            // A null field comes back from Quote as null, which string.Format writes as nothing,
            // so an empty string is stored.
            values.AppendFormat("'{0}',", Quote(log.Time));
            command.Append("MEMO               ");
            values.AppendFormat("'{0}' ", string.Empty);
            command.Append(") VALUES ");
            values.Append(")");
            command.Append(values.ToString());

            Storage.ExecuteNonQuery(command.ToString());

            SetCheckCommit();
        }

        public List<DJLogStorageRecord> GetRecords(int date, string kind, string state)
        {
            List<DJLogStorageRecord> rtnValue = new List<DJLogStorageRecord>();

            #region sql
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT * FROM RECORD WHERE ");
            sb.AppendFormat("DATE={0} ", date);
            // A null or empty kind or state drops that filter, so GetRecords(d, null, null)
            // returns every row for date d.
            if (!string.IsNullOrEmpty(kind))
            {
                sb.AppendFormat("AND KIND='{0}' ", Quote(kind));
            }
            if (!string.IsNullOrEmpty(state))
            {
                sb.AppendFormat("AND STATE='{0}' ", Quote(state));
            }
            // TIME is a TEXT column, so the rows are ordered by string comparison.
            sb.AppendFormat("ORDER BY TIME DESC ");
            #endregion

            // The callback runs once per row and appends to the list in reader order.
            Storage.ExecuteReader(sb.ToString(), delegate(IDataReader reader)
            {
                DJLogStorageRecord record = new DJLogStorageRecord();

                #region records
                record.Key = reader["KEY"].ToString();
                record.Date = Convert.ToInt32(reader["DATE"]);
                record.Kind = reader["KIND"].ToString();
                record.Type = reader["TYPE"].ToString();
                record.State = reader["STATE"].ToString();
                record.Value = reader["VALUE"].ToString();
                record.Message = reader["MESSAGE"].ToString();
                record.Time = reader["TIME"].ToString();
                #endregion

                rtnValue.Add(record);
            });

            return rtnValue;
        }
        private string GetKey()
        {
            string rtnValue = DateTime.Now.Ticks.ToString();

            long tick = DateTime.Now.Ticks;
            // The key is the tick count followed by a 3-digit counter; ticks 638400000000000000
            // and count 7 give "638400000000000000007", so inserts in the same tick still differ
            // while fewer than m_maxCount of them share it.
            string key = tick.ToString() + m_count.ToString().PadLeft(3, '0');
            m_count += 1;
            if (m_count >= m_maxCount) m_count = 0;
            rtnValue = key;

            return rtnValue;
        }

        private static string Quote(string value)
        {
            // Doubling single quotes lets the value sit inside a SQL string literal; null stays
            // null.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

    }
}
