/*
 * Implements IDJDBHelp over one SQLite connection and one reused DbCommand, so every statement
 * runs through the same command object with its text and parameters replaced on each call. Init
 * builds the connection string from DJDBSQLiteConfig, fills unset values from the class constants
 * and opens the connection at once. Errors in Init, in transactions and in execution are logged
 * and become a 0 result or are dropped rather than rethrown, so callers must check return values.
 * A failed ExecuteNonQuery rolls back the open transaction, discarding every uncommitted statement
 * before it.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Xml;

#endregion

namespace ZentaVio.DB
{
    public class DJDBSQLiteStatmentHelp : DJDisposable, IDJDBHelp
    {
        public const string TEMPSTORE_DEFAULT = "DEFAULT";
        public const string TEMPSTORE_FILE = "FILE";
        public const string TEMPSTORE_MEMORY = "MEMORY";

        public const string SYNCHRONOUS_OFF = "OFF";
        public const string SYNCHRONOUS_NORMAL = "NORMAL";
        public const string SYNCHRONOUS_FULL = "FULL";

        /// <summary>
        /// Fallbacks for Page Size (8192) and Cache Size (102400) when the config leaves them
        /// unset.
        /// </summary>
        public const int PAGESIZE = 8 * 1024;
        public const int CATCHSIZE = 100 * 1024;

        /// <summary>
        /// Fallback Temp Store and Synchronous values written into the connection string.
        /// </summary>
        public const string TEMPSTORE = TEMPSTORE_MEMORY;
        public const string SYNCHRONOUS = SYNCHRONOUS_OFF;

        private System.Data.SQLite.SQLiteConnection m_connection;
        private System.Data.Common.DbCommand m_command = null;

        /// <summary>
        /// Set by BeginTransaction and cleared by Commit, by Rollback, or by the rollback that a
        /// failed ExecuteNonQuery triggers.
        /// </summary>
        private System.Data.Common.DbTransaction m_transaction = null;

        private DJDBSQLiteConfig m_config = null;

        public DJDBSQLiteConfig Config
        {
            get { return m_config; }
            set { m_config = value; }
        }

        /// <summary>
        /// Reads each setting from configNode with string.Empty as the fallback, and leaves
        /// defaulting to Init(DJDBSQLiteConfig).
        /// </summary>
        public int Init(XmlNode configNode)
        {
            int RetValue = 0;
            DJDBSQLiteConfig config = new DJDBSQLiteConfig();

            config.DataSource = FenroDex.GetDataValue(configNode, "dataSource", string.Empty);
            config.PageSize = FenroDex.GetDataValue(configNode, "pageSize", string.Empty);
            config.CacheSize = FenroDex.GetDataValue(configNode, "cacheSize", string.Empty);
            config.TempStore = FenroDex.GetDataValue(configNode, "tempStore", string.Empty);
            config.Synchronous = FenroDex.GetDataValue(configNode, "synchronous", string.Empty);

            RetValue = Init(config);

            return RetValue;
        }

        /// <summary>
        /// Returns 1 once the connection is open and the command is created, and 0 on any
        /// exception, which is logged together with the data source.
        /// </summary>
        public int Init(DJDBSQLiteConfig config)
        {
            int RetValue = 0;
            try
            {
                // Open the connection
                m_config = config;
                StringBuilder connString = new StringBuilder();
                connString.AppendFormat("Data Source={0};", config.DataSource);
                // The second argument of FenroDex.GetDataValue supplies the class constant as the
                // fallback, so a config without pageSize produces "Page Size=8192;".
                connString.AppendFormat("Page Size={0};", FenroDex.GetDataValue(config.PageSize, PAGESIZE.ToString()));
                connString.AppendFormat("Cache Size={0};", FenroDex.GetDataValue(config.CacheSize, CATCHSIZE.ToString()));
                connString.AppendFormat("Temp Store={0};", FenroDex.GetDataValue(config.TempStore, TEMPSTORE.ToString()));
                connString.AppendFormat("Synchronous={0};", FenroDex.GetDataValue(config.Synchronous, SYNCHRONOUS.ToString()));
                m_connection = new System.Data.SQLite.SQLiteConnection(connString.ToString());
                m_connection.Open();

                // This one command serves every statement for the life of the object, so two calls
                // running at once would overwrite each other's CommandText and parameters.
                m_command = m_connection.CreateCommand();
                m_command.Connection = m_connection;
                
                RetValue = 1;
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJDBSQLiteStatmentHelp::Init() Error ({0}) ({1})", config.DataSource, ex.Message);
                FenroDex.LogException(msg, ex, 10, null);
            }
            return RetValue;
            
        }

        /// <summary>
        /// Releases the transaction first, then cancels and disposes the command, then closes and
        /// disposes the connection. An exception in any step is logged and ends the sequence there,
        /// but base.DisposeManaged still runs.
        /// </summary>
        public override void DisposeManaged()
        {
            try
            {
                if (m_transaction != null)
                {
                    m_transaction.Dispose();
                }
                if (m_command != null)
                {
                    m_command.Cancel();
                    m_command.Dispose();
                }
                if (m_connection != null)
                {
                    m_connection.Close();
                    m_connection.Dispose();
                }
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJDBSQLiteStatmentHelp::Dispose() Error {0}", ex.Message);
                FenroDex.LogException(msg, ex, 10, null);
            }

            base.DisposeManaged();
        }

        /// <summary>
        /// A failure is logged and swallowed; m_transaction keeps its previous value, so later
        /// statements run without a new transaction.
        /// </summary>
        public void BeginTransaction()
        {
            try
            {
                m_transaction = m_connection.BeginTransaction();
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJDBSQLiteStatmentHelp::BeginTransaction() Error {0}", ex.Message);
                FenroDex.LogException(msg, ex, 10, null);
            }

        }

        /// <summary>
        /// Does nothing when no transaction is open. After a failed commit the reference is dropped
        /// anyway, and no exception reaches the caller.
        /// </summary>
        public void CommitTransaction()
        {
            try
            {
                if (m_transaction != null)
                {
                    m_transaction.Commit();
                    m_transaction = null;
                }
            }
            catch (Exception ex)
            {
                m_transaction = null;
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJDBSQLiteStatmentHelp::CommitTransaction() Error {0}", ex.Message);
                FenroDex.LogException(msg, ex, 10, null);
            }
        }

        /// <summary>
        /// Drops the reference whether or not the rollback succeeds, and never throws.
        /// </summary>
        public void RollbackTransaction()
        {
            try
            {
                if (m_transaction != null)
                {
                    m_transaction.Rollback();
                    m_transaction = null;
                }
            }
            catch (Exception ex)
            {
                m_transaction = null;
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJDBSQLiteStatmentHelp::RollbackTransaction() Error {0}", ex.Message);
                FenroDex.LogException(msg, ex, 10, null);
            }
        }

        public int ExecuteReader(string sqlStatment, DJDBSQLReaderCallback callback)
        {
            return ExecuteReader(sqlStatment, null, callback);
        }
        /// <summary>
        /// Clears the parameters left by the previous call before adding sps. callback runs once
        /// per row while the reader is open, and an exception from it lands in the catch, which
        /// cancels the command and closes the reader. Returns 1 on success and 0 on failure.
        /// </summary>
        public int ExecuteReader(string sqlStatment, List<SqlParameter> sps, DJDBSQLReaderCallback callback)
        {
            int RetValue = 0;
            System.Data.IDataReader reader = null;
            try
            {
                m_command.CommandText = sqlStatment;

                m_command.Parameters.Clear();
                if (sps != null)
                {
                    m_command.Parameters.AddRange(sps.ToArray());
                }

                reader = m_command.ExecuteReader();

                while (reader.Read())
                {
                    callback(reader);
                }
                reader.Close();

                RetValue = 1;
            }
            catch (Exception ex)
            {
                m_command.Cancel();
                if (reader != null)
                    reader.Close();

                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJDBSQLiteStatmentHelp::ExecuteReader() Error ({0})\r\n{1}", sqlStatment, ex.Message);
                FenroDex.LogException(msg, ex, 10, null);
            }

            return RetValue;
        }

        public int ExecuteNonQuery(string sqlStatment)
        {
            return ExecuteNonQuery(sqlStatment, null);
        }
        /// <summary>
        /// Returns the affected-row count, or 0 on failure, which cannot be told apart from a
        /// statement that matched no rows.
        /// </summary>
        public int ExecuteNonQuery(string sqlStatment, List<System.Data.SqlClient.SqlParameter> sps)
        {
            int RetValue = 0;
            try
            {
                m_command.CommandText = sqlStatment;

                m_command.Parameters.Clear();
                if (sps != null)
                {
                    m_command.Parameters.AddRange(sps.ToArray());
                }
                RetValue = m_command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Rolls back the whole open transaction, so every statement since the last
                // BeginTransaction is lost. Later statements run outside a transaction until
                // BeginTransaction is called again.
                RollbackTransaction();
                m_command.Cancel();

                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJDBSQLiteStatmentHelp::ExecuteNonQuery() Error ({0})\r\n{1}", sqlStatment, ex.Message);
                FenroDex.LogException(msg, ex, 10, null);
            }
            return RetValue;
        }

        /// <summary>
        /// Empties the table with DELETE, then runs VACUUM to return the freed pages. SQLite will
        /// not run VACUUM inside a transaction, which is why DJDBStorage commits before calling
        /// this and begins a new transaction after.
        /// </summary>
        public void TruncateTable(string tableName)
        {
            string sqlStatment = "DELETE FROM " + tableName;
            ExecuteNonQuery(sqlStatment);

            sqlStatment = "VACUUM";
            ExecuteNonQuery(sqlStatment);
        }

        public void ReleaseSpace(string tableName)
        {
            // tableName is ignored, because VACUUM rebuilds the whole database file.
            string sqlStatment = "VACUUM";
            ExecuteNonQuery(sqlStatment);
        }
 
    }
}
