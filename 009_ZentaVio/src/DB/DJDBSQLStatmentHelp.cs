/*
 * Wraps a DJDBSQLConnecttion and a DJDBSQLCommandStatement behind IDJDBHelp, so callers can run
 * SQL text with optional SqlParameter lists, inside or outside a transaction. Init either builds a
 * private connection from configuration or adopts one passed in, and m_kind records which, so
 * disposal and monitoring touch only a connection this object owns. Every Execute overload funnels
 * into one four-argument method that returns 0 until both connection and command exist.
 * BeginTransaction hands the new transaction to the command, so statements run between Begin and
 * Commit or Rollback take part in it.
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
    public class DJDBSQLStatmentHelp : DJDisposable, IDJDBHelp
    {
        /// <summary>
        ///     請小於.Net默認的30秒
        /// </summary>
        public static int EXECUTIMEOUT = 30;

        #region Property

        private DJDBSQLConnecttion m_connection;
        private DJDBSQLCommandStatement m_command;
        
        /// <summary>
        /// Non-null only between BeginTransaction and a Commit or Rollback; while it is set, the
        /// command holds the same reference.
        /// </summary>
        private System.Data.SqlClient.SqlTransaction m_transaction = null;

        /// <summary>
        /// 0 when Init(XmlNode) built the connection here, 1 when Init(connection, configNode)
        /// received one from the caller; the connection is disposed and reported only when this is
        /// 0.
        /// </summary>
        private int m_kind=0;

        /// <summary>
        /// Forwards to the command, so reading or setting it before Init throws
        /// NullReferenceException.
        /// </summary>
        public string LogMessage
        {
            get { return m_command.LogMessage; }
            set { m_command.LogMessage = value; }
        }
        #endregion

        #region Function

        /// <summary>
        /// Rebuilds existing objects without creating new ones, so before Init it does nothing. The
        /// connection is rebuilt first, so the command is then rebuilt against the refreshed
        /// connection.
        /// </summary>
        public void Build(bool buildConnect, bool buildCommand)
        {
            if (buildConnect)
            {
                if (m_connection != null)
                {
                    m_connection.BuildConnection();
                }
            }
            if (buildCommand)
            {
                if (m_command != null)
                {
                    m_command.BuildCommand(m_connection);
                }
            }
        }

        /// <summary>
        /// Returns the result of the last step that ran. A connection result of 0 or less is
        /// returned as is and no command is built; otherwise the command's result is returned. A
        /// repeated call rebuilds the existing objects instead of rereading configNode, and resets
        /// m_kind to 0 even when the connection came from the other overload.
        /// </summary>
        public int Init(XmlNode configNode)
        {
            int kTempValue = 0;

            m_kind = 0;

            if (m_connection != null)
            {
                kTempValue = m_connection.BuildConnection();
            }
            else
            {
                m_connection = new DJDBSQLConnecttion();
                kTempValue= m_connection.Init(configNode);
            }

            if (kTempValue > 0)
            {
                if (m_command != null)
                {
                    kTempValue = m_command.BuildCommand(m_connection);
                }
                else
                {
                    m_command = new DJDBSQLCommandStatement();
                    kTempValue = m_command.Init(m_connection, configNode);
                }
            }

            return kTempValue;
        }

        /// <summary>
        /// The caller's connection is stored without being built, and the caller keeps ownership of
        /// it; returns the command's build or init result.
        /// </summary>
        public int Init(DJDBSQLConnecttion connection, XmlNode configNode)
        {
            int kTempValue = 0;

            m_kind = 1;

            m_connection = connection;

            if (m_command != null)
            {
                kTempValue = m_command.BuildCommand(m_connection);
            }
            else
            {
                m_command = new DJDBSQLCommandStatement();
                kTempValue = m_command.Init(m_connection, configNode);
            }

            return kTempValue;
        }

        /// <summary>
        /// Disposes the command first, then the transaction, and the connection only when m_kind is
        /// 0.
        /// </summary>
        public override void DisposeManaged()
        {
            if (m_command != null)
            {
                m_command.DisposeManaged();
            }

            if (m_transaction != null)
            {
                m_transaction.Dispose();
            }

            if (m_connection != null && m_kind == 0)
            {
                m_connection.DisposeManaged();
            }           
        }

        /// <summary>
        /// A failure is logged and rethrown, and m_transaction keeps its previous value.
        /// </summary>
        public void BeginTransaction()
        {
            try
            {
                m_transaction = m_connection.CreateTransaction();
                m_command.Transaction = m_transaction;
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJDBSQLStatmentHelp::BeginTransaction() Error {0}", ex.Message);
                FenroDex.LogException(msg, ex, 10, null);
                throw;
            }

        }

        /// <summary>
        /// Does nothing when no transaction is open. After a failed commit both references are
        /// cleared before the exception is rethrown, so a later Rollback finds nothing to roll
        /// back.
        /// </summary>
        public void CommitTransaction()
        {
            try
            {
                if (m_transaction != null)
                {
                    m_transaction.Commit();
                    m_transaction = null;
                    m_command.Transaction = null;
                }
            }
            catch (Exception ex)
            {
                m_transaction = null;
                m_command.Transaction = null;
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJDBSQLStatmentHelp::CommitTransaction() Error {0}", ex.Message);
                FenroDex.LogException(msg, ex, 10, null);
                throw;
            }
        }

        /// <summary>
        /// Unlike Commit, a failure here is logged but not rethrown, so the caller continues as if
        /// the rollback had succeeded.
        /// </summary>
        public void RollbackTransaction()
        {
            try
            {
                if (m_transaction != null)
                {
                    m_transaction.Rollback();
                    m_transaction = null;
                    m_command.Transaction = null;
                }
            }
            catch (Exception ex)
            {
                m_transaction = null;
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("DJDBSQLStatmentHelp::RollbackTransaction() Error {0}", ex.Message);
                FenroDex.LogException(msg, ex, 10, null);
            }
        }


 

        public int ExecuteReader(string sqlStatment, DJDBSQLReaderCallback callback)
        {
            return ExecuteReader(sqlStatment,false, callback);
        }

        public int ExecuteReader(string sqlStatment, List<SqlParameter> sps, DJDBSQLReaderCallback callback)
        {
            return ExecuteReader(sqlStatment, sps, false, callback);
        }

        public int ExecuteReader(string sqlStatment,bool isLog, DJDBSQLReaderCallback callback)
        {
            return ExecuteReader(sqlStatment, null, isLog, callback);
        }

        /// <summary>
        /// Returns the command's own result, or 0 when Init has not created both the command and
        /// the connection; callback is passed through unchanged.
        /// </summary>
        public int ExecuteReader(string sqlStatment, List<SqlParameter> sps,bool isLog, DJDBSQLReaderCallback callback)
        {
            int RetValue = 0;
            if (m_command != null && m_connection != null)
            {
                RetValue = m_command.ExecuteReader(m_connection, sps, sqlStatment, isLog, callback);
            }
            return RetValue;
        }

        public int ExecuteNonQuery(string sqlStatment)
        {
            return ExecuteNonQuery(sqlStatment, false);
        }

        public int ExecuteNonQuery(string sqlStatment, List<SqlParameter> sps)
        {
            return ExecuteNonQuery(sqlStatment, sps,false);
        }

        public int ExecuteNonQuery(string sqlStatment, bool isLog)
        {
            return ExecuteNonQuery(sqlStatment, null, isLog);
        }
        /// <summary>
        /// Same guard as ExecuteReader: 0 means either that no command and connection exist yet or
        /// that the command itself returned 0.
        /// </summary>
        public int ExecuteNonQuery(string sqlStatment, List<System.Data.SqlClient.SqlParameter> sps, bool isLog)
        {
            int RetValue = 0;
            if (m_command != null && m_connection != null)
            {
                RetValue = m_command.ExecuteNonQuery(m_connection, sps, sqlStatment, isLog);
            }
            return RetValue;
        }


        public void GenerateLogMessage(StringBuilder logMessage)
        {
            if (m_command != null)
            {
                m_command.GenerateLogMessage(logMessage);
            }
        }


        /// <summary>
        /// False before Init; otherwise the connection's own answer.
        /// </summary>
        public bool ConnectIsOpen()
        {
            bool RetValue=false;
            if (m_connection != null)
            {
                RetValue = m_connection.ConnectIsOpen();
            }
            return RetValue;
        }

        /// <summary>
        /// Appends a kind attribute, then the connection details only for an owned connection, then
        /// the command details; returns 1 in every case.
        /// </summary>
        public int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(" kind='{0}' ", m_kind.ToString());

            if (m_connection != null && m_kind == 0)
            {
                m_connection.GetMonitorInfo(mesg, type);
            }
            if (m_command != null)
            {
                m_command.GetMonitorInfo(mesg, type);
            }
            return 1;
        }

        #endregion


        /// <summary>
        /// Runs TRUNCATE TABLE on the named table through ExecuteNonQuery without logging, and
        /// discards the result.
        /// </summary>
        public void TruncateTable(string tableName)
        {
            string sqlStatment = "TRUNCATE TABLE " + tableName;
            ExecuteNonQuery(sqlStatment);
        }

        /// <summary>
        /// Does nothing here, but DJDBStorage.ReleaseSpace still commits around this call and, when
        /// DirtyCount is above 0, begins a new transaction.
        /// </summary>
        public void ReleaseSpace(string tableName)
        {
        }
    }
}
