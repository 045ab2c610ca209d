/*
 * Runs ad hoc SQL text on a connection. Init reads a timeout from config, and BuildCommand creates
 * one reusable SqlCommand of type Text bound to the connection. Each ExecuteReader or
 * ExecuteNonQuery call reattaches that command to the connection's current SqlConnection, replaces
 * its text and parameters with the caller's, runs it and reports an int status code instead of
 * throwing. The Transaction property lets the caller enlist the command in a transaction, such as
 * one from DJDBSQLConnecttion.CreateTransaction, and GenerateLogMessage adds the last statement
 * text to log entries. Init or BuildCommand must come first, because every other member uses the
 * command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Xml;

namespace ZentaVio.DB
{
    /// <summary>
    /// DJDBSQLCommandStatement
    /// </summary>
    public class DJDBSQLCommandStatement : DJDisposable
    {
        public static int EXECUTIMEOUT = 30;//DB 執行語法預設的 Timeout

        /// <summary>
        /// Caller text appended to every success and error log entry; null is treated as empty.
        /// </summary>
        private string m_logMessage = string.Empty;
        private SqlCommand m_command = null;//COMMAND
        private SqlTransaction m_transaction = null;//TRANSACTION
        /// <summary>
        /// Text of the latest statement passed to an Execute call, kept only for
        /// GenerateLogMessage; it stays empty until the first call.
        /// </summary>
        private string m_sqlStatment = string.Empty;
        /// <summary>
        /// Seconds from Init, applied once when the command is built; the Execute methods have no
        /// per-call override.
        /// </summary>
        private int m_timeout = 0;

        /// <summary>
        /// Count of successful builds and the ticks of the latest one, both reported by
        /// GetMonitorInfo.
        /// </summary>
        private int m_buildCount;
        private long m_buildTick;

        /// <summary>
        /// 1 after a successful build; 0 before, during a rebuild and after disposal.
        /// </summary>
        private int m_status = 0;

        #region Property
        /// <summary>
        /// LogMessage
        /// </summary>
        public string LogMessage
        {
            get { return m_logMessage; }
            set { m_logMessage = value; }
        }
        /// <summary>
        /// BuildTick
        /// </summary>
        public long BuildTick
        {
            get { return m_buildTick; }
        }

        /// <summary>
        /// Status
        /// </summary>
        public int Status
        {
            get { return m_status; }
        }

        /// <summary>
        /// Transaction
        /// </summary>
        public SqlTransaction Transaction
        {
            // Passes straight through to the current command, so it applies to every later Execute
            // call until it is changed. It must be set again after a rebuild, because BuildCommand
            // creates a new command.
            get
            {
                return m_command.Transaction;
            }
            set
            {
                m_command.Transaction = value;
            }
        }

        #endregion

        /// <summary>
        /// 建構 Command
        /// </summary>
        public int BuildCommand(DJDBSQLConnecttion connection)
        {
            return this.BuildCommand((IDJDBConnecttion)connection);
        }

        /// <summary>
        /// Disposes any previous command, then creates a Text command bound to the connection with
        /// the stored timeout. CommandText stays empty until an Execute call sets it, and no server
        /// round trip happens here. Returns 1, or 0 after logging an exception.
        /// </summary>
        public int BuildCommand(IDJDBConnecttion connection)
        {
            int result = 0;
            try
            {
                m_status = 0;

                if (m_command != null)
                {
                    this.DisposeManaged();
                }

                var dConnect = connection as DJDBSQLConnecttion;

                m_command = new SqlCommand();
                m_command.CommandTimeout = m_timeout;

                connection.SetConnection(m_command);
                m_command.CommandType = CommandType.Text;

                m_buildTick = DateTime.Now.Ticks;
                m_buildCount++;
                m_status = 1;
                result = 1;
            }
            catch (Exception eX)
            {
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommandStatement::BuildCommand() Error {0}", eX.Message);
                FenroDex.LogException(logMessage, eX);
            }
            return result;
        }

        public int Init(DJDBSQLConnecttion connection, XmlNode configNode)
        {
            return this.Init((IDJDBConnecttion)connection, configNode);
        }

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="configNode"></param>
        /// <returns></returns>
        public int Init(IDJDBConnecttion connection, XmlNode configNode)
        {
            int result = 0;
            try
            {
                // The default passed for a missing timeout is DJDBSQLCommand.EXECUTIMEOUT, and the
                // value read is stored as it is.
                m_timeout = FenroDex.GetDataValueInt(configNode, "timeout", DJDBSQLCommand.EXECUTIMEOUT.ToString());

                result = BuildCommand(connection);
            }
            catch (Exception eX)
            {
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommandStatement::Init() Error ({0})", eX.Message);
                FenroDex.LogException(logMessage, eX);
            }
            return result;
        }

        /// <summary>
        /// Cancels and disposes the command, leaving it null until the next BuildCommand.
        /// Exceptions are logged, not thrown.
        /// </summary>
        public override void DisposeManaged()
        {
            try
            {
                m_status = 0;

                if (m_command != null)
                {
                    m_command.Cancel();//取消執行中相關的連線動作
                    m_command.Dispose();
                    m_command = null;
                }
            }
            catch (Exception eX)
            {
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommandStatement::Dispose() Error {0}", eX.Message);
                FenroDex.LogException(logMessage, eX);
            }
        }

        /// <summary>
        /// Overload for a statement with no parameters; it passes a null list.
        /// </summary>
        public int ExecuteReader(IDJDBConnecttion connection, string sqlStatment, bool isLog, DJDBSQLReaderCallback callback)
        {
            return this.ExecuteReader(connection, null, sqlStatment, isLog, callback);
        }

        /// <summary>
        /// ExecuteReader
        /// </summary>
        public int ExecuteReader(IDJDBConnecttion connection, List<SqlParameter> sps, string sqlStatment, bool isLog, DJDBSQLReaderCallback callback)
        {
            // Uses the same result codes as DJDBSQLCommand.ExecuteReader: 1 on success, -100 for
            // SQL error 201, and otherwise the progress marker reached before the exception (0,
            // -1, -2 or -3).
            int result = 0;
            connection.PerformanceStart();

            SqlDataReader reader = null;
            try
            {
                connection.SetConnection(m_command);

                // The timer starts before the text and parameters are set. The logged cost
                // therefore includes that setup and the ExecuteReader call, but not row reading.
                long timeStamp1 = System.DateTime.Now.Ticks;

                this.m_sqlStatment = sqlStatment;
                m_command.CommandText = sqlStatment;
                // Clearing first keeps the previous call's parameters off this statement. The
                // list's SqlParameter objects are then added as they are.
                m_command.Parameters.Clear();
                if (sps != null)
                {
                    m_command.Parameters.AddRange(sps.ToArray());
                }

                reader = m_command.ExecuteReader();

                long timeStamp2 = System.DateTime.Now.Ticks;
                // Ticks divided by 10000 give milliseconds, e.g. 1,200,000 ticks become 120.
                long timeStampCost = (timeStamp2 - timeStamp1) / 10000;

                result = -1;
                // Rows of all result sets go to the same callback with no set index, so the call
                // itself does not show which set a row came from.
                while (true)
                {
                    while (reader.Read())
                    {
                        callback(reader);
                    }
                    if (!reader.NextResult())
                    {
                        break;
                    }
                }
                result = -2;

                reader.Close();
                result = -3;

                if (isLog)
                {
                    StringBuilder logMessage = new StringBuilder();
                    logMessage.AppendFormat("DJDBSQLCommandStatement::ExecuteReader() OK (Cost:{0}) \r\n", timeStampCost);
                    logMessage.Append((m_logMessage != null) ? m_logMessage : string.Empty);
                    this.GenerateLogMessage(logMessage);
                    FenroDex.Log(logMessage, 10);
                }
                result = 1;
            }
            catch (SqlException eXSQL)
            {
                // 201 gives the same -100 code the stored-procedure class uses; any other SQL
                // error keeps the progress marker.
                if (eXSQL.Number == 201)
                {
                    result = -100;//傳進來的參數不一樣，建構 SP 時，SP的參數可能被修改過。
                }
                // Cancel comes before Close so that an unread result stream is not drained during
                // Close.
                m_command.Cancel();
                if (reader != null) reader.Close();

                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommandStatement::ExecuteReader() Error({0}) \r\n", eXSQL.Number);
                logMessage.Append((m_logMessage != null) ? m_logMessage : string.Empty);
                this.GenerateLogMessage(logMessage);
                FenroDex.LogException(logMessage, eXSQL);
            }
            catch (Exception eX)
            {
                m_command.Cancel();
                if (reader != null) reader.Close();
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommandStatement::ExecuteReader() Error \r\n");
                logMessage.Append((m_logMessage != null) ? m_logMessage : string.Empty);
                this.GenerateLogMessage(logMessage);
                FenroDex.LogException(logMessage, eX);
            }

            connection.PerformanceStop();
            return result;
        }

        /// <summary>
        /// ExecuteNonQuery
        /// </summary>
        public int ExecuteNonQuery(IDJDBConnecttion connection, string sqlStatment, bool isLog)
        {
            return this.ExecuteNonQuery(connection, null, sqlStatment, isLog);
        }

        /// <summary>
        /// ExecuteNonQuery
        /// </summary>
        public int ExecuteNonQuery(IDJDBConnecttion connection, List<SqlParameter> sps, string sqlStatment, bool isLog)
        {
            // Returns 1 on success or 0 after logging any exception; the row count from
            // ExecuteNonQuery is not returned.
            int result = 0;
            connection.PerformanceStart();
            try
            {
                connection.SetConnection(m_command);

                // The statement is stored before execution, so an error log shows the statement
                // that failed.
                this.m_sqlStatment = sqlStatment;
                m_command.CommandText = sqlStatment;
                m_command.Parameters.Clear();
                if (sps != null)
                {
                    m_command.Parameters.AddRange(sps.ToArray());
                }

                m_command.ExecuteNonQuery();


                result = 1;
                if (isLog)
                {
                    StringBuilder logMessage = new StringBuilder();
                    logMessage.AppendFormat("DJDBSQLCommandStatement::ExecuteNonQuery() OK ({0})\r\n", result.ToString());
                    logMessage.Append((m_logMessage != null) ? m_logMessage : string.Empty);
                    this.GenerateLogMessage(logMessage);
                    FenroDex.Log(logMessage, 10);
                }
            }
            catch (Exception eX)
            {
                m_command.Cancel();
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommandStatement::ExecuteNonQuery() Error \r\n");
                logMessage.Append((m_logMessage != null) ? m_logMessage : string.Empty);
                this.GenerateLogMessage(logMessage);
                FenroDex.LogException(logMessage, eX);
            }

            connection.PerformanceStop();
            return result;
        }

        /// <summary>
        /// 產生LOG訊息
        /// </summary>
        public void GenerateLogMessage(System.Text.StringBuilder logMessage)
        {
            // Only the statement text is logged, wrapped in parentheses; parameter values are not
            // included.
            logMessage.AppendFormat(" ({0}) ", m_sqlStatment);
        }

        /// <summary>
        /// 取得監控資訊字串
        /// </summary>
        public int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // Tick 0 before any build renders as DateTime.MinValue. The type argument is ignored,
            // and 1 is always returned.
            DateTime desDatetime = new DateTime(m_buildTick);
            string buildTime = DJDateInfo.GetDateTimeInfo(desDatetime, 10, 1);
            mesg.AppendFormat(" buildTime='{0}' ", buildTime);
            mesg.AppendFormat(" buildCount='{0}' ", m_buildCount);
            return 1;
        }
    }
}
