/*
 * Wraps one SQL Server stored procedure call. Init stores the procedure name and timeout and calls
 * BuildCommand, which creates a SqlCommand, asks the server for the procedure's parameter list
 * through DeriveParameters and keeps the return-value parameter aside. Each ExecuteReader or
 * ExecuteNonQuery call reattaches the command to the connection's current SqlConnection, fills
 * every derived parameter from a Hashtable keyed by parameter name, runs it and reports an int
 * status code instead of throwing. Afterwards, GetCommandReturnValue and the output getters read
 * values left on the same parameter objects, and GenerateLogMessage renders the call as an EXECUTE
 * statement for the log. Init or BuildCommand must run before any other method, since they all use
 * m_command.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using System.Xml;

namespace ZentaVio.DB
{
    /// <summary>
    /// DJDBSQLCommand
    /// </summary>
    public class DJDBSQLCommand : DJDisposable, IDJDBCommandExt
    {
        /// <summary>
        /// Default command timeout in seconds. Init uses it when the config gives a negative value,
        /// and the statement and connection classes read it as well.
        /// </summary>
        public static int EXECUTIMEOUT = 30;//DB 執行語法預設的 Timeout

        /// <summary>
        /// Caller-supplied text appended to every success and error log entry after the first line;
        /// null is treated as empty.
        /// </summary>
        private string m_logMessage = string.Empty;
        private SqlCommand m_command = null;//COMMAND
        /// <summary>
        /// Points into m_command.Parameters, so after an execution its Value holds the procedure's
        /// return code, which GetCommandReturnValue reads.
        /// </summary>
        private SqlParameter m_commandReturnParameter = null;

        private string m_spName = string.Empty;//SPNAME
        /// <summary>
        /// Seconds, set by Init. It is used as the command timeout at build time and whenever an
        /// Execute call passes -1.
        /// </summary>
        private int m_timeout = 0;

        /// <summary>
        /// Number of successful builds on this instance, and the DateTime ticks of the latest one;
        /// GetMonitorInfo reports both.
        /// </summary>
        private int m_buildCount;
        private long m_buildTick;

        /// <summary>
        /// 1 after a successful build; 0 before that, during a rebuild and after disposal.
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
        #endregion

        /// <summary>
        /// 建構 Command
        /// </summary>
        public int BuildCommand(DJDBSQLConnecttion connection)
        {
            return this.BuildCommand((IDJDBConnecttion)connection);
        }

        /// <summary>
        /// Rebuilds from scratch: it disposes any previous command, creates a new one bound to the
        /// connection and derives the parameter list. It returns 1 on success and 0 on any
        /// exception, which is logged rather than thrown.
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
                m_command.CommandType = CommandType.StoredProcedure;
                m_command.CommandText = m_spName;

                connection.PerformanceStart();
                // DeriveParameters queries the server for the procedure's parameters, so this is a
                // database round trip. It is wrapped in the connection's performance measure and
                // needs the connection to be open already.
                SqlCommandBuilder.DeriveParameters(m_command);
                connection.PerformanceStop();

                SqlParameterCollection parameters = m_command.Parameters;
                // Only the first ReturnValue parameter is kept aside. Every parameter, that one
                // included, stays in the collection and is filled by BindParameters.
                foreach (SqlParameter parameter in parameters)
                {
                    if (parameter.Direction == ParameterDirection.ReturnValue)
                    {
                        m_commandReturnParameter = parameter;//特別把RETURN VALUE獨立出來
                        break;
                    }
                }

                // The build time and count are recorded only on success; a failed build leaves the
                // previous tick and count untouched.
                m_buildTick = DateTime.Now.Ticks;
                m_buildCount++;
                m_status = 1;
                result = 1;
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommand::BuildCommand() OK ({0})(spName:{1})(pCount:{2})", m_buildCount, m_spName, parameters.Count);
                FenroDex.Log(logMessage, 10, "db");
            }
            catch (Exception eX)
            {
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommand::BuildCommand() Error {0}", eX.Message);
                FenroDex.LogException(logMessage, eX);
            }
            return result;
        }

        public int Init(DJDBSQLConnecttion connection, XmlNode configNode, string spName)
        {
            return this.Init((IDJDBConnecttion)connection, configNode, spName);
        }

        public int Init(IDJDBConnecttion connection, XmlNode configNode, string spName)
        {
            // The timeout attribute is read with EXECUTIMEOUT passed as the default value, and the
            // result goes through the same negative check as the timeout overload.
            int timeout = FenroDex.GetDataValueInt(configNode, "timeout", EXECUTIMEOUT.ToString());
            return this.Init(connection, timeout, spName);
        }

        /// <summary>
        /// Init
        /// </summary>
        public int Init(IDJDBConnecttion connection, int timeout, string spName)
        {
            int result = 0;
            try
            {
                // A negative timeout falls back to the default, e.g. -5 becomes EXECUTIMEOUT (30
                // unless changed). 0 is kept and, for SqlCommand, means no time limit.
                m_timeout = (timeout < 0) ? EXECUTIMEOUT : timeout;
                m_spName = spName;

                result = BuildCommand(connection);
            }
            catch (Exception eX)
            {
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommand::Init() Error ({0})({1})", spName, eX.Message);
                FenroDex.LogException(logMessage, eX);
            }
            return result;
        }

        /// <summary>
        /// Cancels and disposes the command and sets it to null, so a later BuildCommand starts
        /// fresh. Exceptions are logged, not thrown.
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
                logMessage.AppendFormat("DJDBSQLCommand::Dispose() Error {0}", eX.Message);
                FenroDex.LogException(logMessage, eX);
            }
        }

        public int ExecuteReader(DJDBSQLConnecttion connection, Hashtable itemMap, bool isLog, DJDBSQLStoredProcedureHelpReaderCallback callback)
        {
            // Adapts the SqlDataReader-typed callback to the DbDataReader-based overload by
            // casting the reader back to SqlDataReader.
            return this.ExecuteReader((IDJDBConnecttion)connection, itemMap, isLog, (int setID, DbDataReader reader) => callback(setID, reader as SqlDataReader));
        }

        public int ExecuteReader(IDJDBConnecttion connection, Hashtable itemMap, bool isLog, DJDBStoredProcedureHelpReaderCallback callback)
        {
            // -1 tells the full overload to use the timeout stored by Init.
            return this.ExecuteReader(connection, itemMap, isLog, -1, callback);
        }

        /// <summary>
        /// ExecuteReader
        /// </summary>
        public int ExecuteReader(IDJDBConnecttion connection, Hashtable itemMap, bool isLog, int timeout, DJDBStoredProcedureHelpReaderCallback callback)
        {
            // Result codes: 1 on success, -100 when the parameter lists disagree, and otherwise
            // the last progress marker reached before an exception. The markers are 0 before
            // execution, -1 while reading rows, -2 while closing the reader and -3 while logging.
            // For example, a timeout thrown by ExecuteReader leaves 0, while a callback that
            // throws on the third row leaves -1.
            int result = 0;
            connection.PerformanceStart();

            SqlDataReader reader = null;
            try
            {
                // Result-set index passed to the callback: rows of the first set get 0, the second
                // 1, and so on. An empty set still advances it.
                int setID = 0;

                // Reattaching on every call picks up the connection's current SqlConnection, so a
                // rebuilt connection is used without rebuilding this command.
                connection.SetConnection(m_command);

                // Only this one mismatch is caught before execution. Keys in a non-empty list are
                // not compared, and keys that are absent become DBNull in BindParameters.
                if (m_command.Parameters.Count == 0 && itemMap.Count > 0)
                {
                    StringBuilder logMessage = new StringBuilder();
                    logMessage.AppendFormat("DJDBSQLCommand::ExecuteReader() Error ({0})(spName:{1})(pCount:{2})(qCount:{3})", m_buildCount, m_spName, m_command.Parameters.Count, itemMap.Count);
                    FenroDex.Log(logMessage, 10, "db");

                    result = -100;//傳進來的參數不一樣，建構 SP 時，SP的參數可能被修改過。
                    return result;
                }

                BindParameters(itemMap);

                // -1 selects the stored timeout; any other value, including 0, is applied as
                // given.
                timeout = (timeout == -1) ? m_timeout : timeout;
                m_command.CommandTimeout = timeout;

                // Only the ExecuteReader call itself is timed; row reading in the callbacks is not
                // included.
                long timeStamp1 = System.DateTime.Now.Ticks;
                reader = m_command.ExecuteReader();
                long timeStamp2 = System.DateTime.Now.Ticks;
                // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds, e.g.
                // 2,500,000 ticks become 250.
                long timeStampCost = (timeStamp2 - timeStamp1) / 10000;

                result = -1;
                // Drains every result set in order. NextResult returns false after the last one,
                // which ends the loop.
                while (true)
                {
                    while (reader.Read())
                    {
                        callback(setID, reader);
                    }
                    setID++;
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
                    logMessage.AppendFormat("DJDBSQLCommand::ExecuteReader() OK (Cost:{0}) \r\n", timeStampCost);
                    logMessage.Append((m_logMessage != null) ? m_logMessage : string.Empty);
                    this.GenerateLogMessage(logMessage);
                    FenroDex.Log(logMessage, 10);
                }
                result = 1;
            }
            catch (SqlException eXSQL)
            {
                // Error number 201 maps to the same -100 code as the pre-execution check; any
                // other SQL error keeps the progress marker.
                if (eXSQL.Number == 201)
                {
                    result = -100;//傳進來的參數不一樣，建構 SP 時，SP的參數可能被修改過。
                }
                // Cancel comes before Close so that an unread result stream is not drained during
                // Close.
                m_command.Cancel();
                if (reader != null) reader.Close();

                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommand::ExecuteReader() Error({0}) \r\n", eXSQL.Number);
                logMessage.Append((m_logMessage != null) ? m_logMessage : string.Empty);
                this.GenerateLogMessage(logMessage);
                FenroDex.LogException(logMessage, eXSQL);
            }
            catch (Exception eX)
            {
                m_command.Cancel();
                if (reader != null) reader.Close();
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommand::ExecuteReader() Error \r\n");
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
        public int ExecuteNonQuery(DJDBSQLConnecttion connection, Hashtable itemMap, bool isLog)
        {
            return this.ExecuteNonQuery((IDJDBConnecttion)connection, itemMap, isLog);
        }

        public int ExecuteNonQuery(IDJDBConnecttion connection, Hashtable itemMap, bool isLog)
        {
            return this.ExecuteNonQuery(connection, itemMap, isLog, -1);
        }

        /// <summary>
        /// ExecuteNonQuery
        /// </summary>
        public int ExecuteNonQuery(IDJDBConnecttion connection, Hashtable itemMap, bool isLog, int timeout)
        {
            // Returns 1 on success and 0 on any exception, which is logged with the rendered call.
            // Unlike ExecuteReader it has no parameter-count check, and the affected-row count
            // from the server is not returned.
            int result = 0;
            connection.PerformanceStart();
            try
            {
                connection.SetConnection(m_command);

                // Values are bound before every run, so output parameters read afterwards reflect
                // this call only.
                BindParameters(itemMap);

                timeout = (timeout == -1 ? m_timeout : timeout);
                m_command.CommandTimeout = timeout;

                m_command.ExecuteNonQuery();
                result = 1;
                if (isLog)
                {
                    StringBuilder logMessage = new StringBuilder();
                    logMessage.AppendFormat("DJDBSQLCommand::ExecuteNonQuery() OK ({0})\r\n", result.ToString());
                    logMessage.Append((m_logMessage != null) ? m_logMessage : string.Empty);
                    this.GenerateLogMessage(logMessage);
                    FenroDex.Log(logMessage, 10);
                }
            }
            catch (Exception eX)
            {
                m_command.Cancel();
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLCommand::ExecuteNonQuery() Error \r\n");
                logMessage.Append((m_logMessage != null) ? m_logMessage : string.Empty);
                this.GenerateLogMessage(logMessage);
                FenroDex.LogException(logMessage, eX);
            }

            connection.PerformanceStop();
            return result;
        }

        /// <summary>
        /// GetCommandReturnValue
        /// </summary>
        public int GetCommandReturnValue()
        {
            // Stays -1 only when no return-value parameter was derived. Otherwise TryParse
            // overwrites it, giving 0 when the text does not parse: DBNull renders as an empty
            // string and yields 0, while a stored 5 yields 5.
            int result = -1;
            if (m_commandReturnParameter != null)
            {
                Int32.TryParse(m_commandReturnParameter.Value.ToString(), out result);
            }
            return result;
        }

        /// <summary>
        /// GetCommandOutputValue
        /// </summary>
        public object GetCommandOutputValue(string name)
        {
            object result = null;

            // Looks up the parameter by its derived name and returns null when no parameter has
            // that name.
            if (m_command.Parameters.Contains(name))
            {
                result = m_command.Parameters[name].Value;
            }
            return result;
        }

        /// <summary>
        /// GetCommandOutputValueString
        /// </summary>
        public string GetCommandOutputValueString(string name)
        {
            // Uses the same lookup as GetCommandOutputValue but returns the value as text, and an
            // empty string when the name is unknown.
            string result = string.Empty;

            if (m_command.Parameters.Contains(name))
            {
                result = m_command.Parameters[name].Value.ToString();
            }
            return result;
        }

        /// <summary>
        /// BindParameters
        /// </summary>
        private void BindParameters(Hashtable itemMap)
        {
            // Assigns every derived parameter, including output and return-value ones, from the
            // Hashtable entry keyed by its exact ParameterName. A missing key or a null value
            // becomes DBNull.Value, and keys with no matching parameter are ignored.
            SqlParameterCollection parameters = m_command.Parameters;
            foreach (SqlParameter parameter in parameters)
            {
                object value = itemMap[parameter.ParameterName];
                parameter.Value = (value != null) ? value : DBNull.Value;
            }
        }

        /// <summary>
        /// 產生LOG訊息
        /// </summary>
        public void GenerateLogMessage(System.Text.StringBuilder logMessage)
        {
            SqlParameterCollection parameters = m_command.Parameters;

            StringBuilder logParameter = new StringBuilder();
            // Starts the text as EXECUTE followed by the procedure name; each parameter is then
            // appended as " name = value ,".
            logParameter.AppendFormat("EXECUTE {0} ", m_command.CommandText);

            foreach (SqlParameter parameter in parameters)
            {
                ParameterDirection pDirection = parameter.Direction;
                DbType pType = parameter.DbType;

                if (pDirection == ParameterDirection.Input)
                {
                    //理論上Input值不應該為NULL，因為SP裡面IsNull funstion預設都被填值了，不會有NULL的狀況，但保險起見還是做NULL的檢查。
                    var isNull = parameter.Value as System.Data.SqlTypes.INullable;
                    if (isNull == null || isNull.IsNull)
                    {
                        logParameter.AppendFormat(" {0} = NULL ,", parameter.ParameterName);
                        continue;
                    }

                    // Numeric DbTypes are written bare, date types are reformatted through
                    // DJDateInfo and all other types are quoted, e.g. " @id = 5 , @name = 'abc'
                    // ,".
                    switch (pType)
                    {
                        case DbType.DateTime:
                        case DbType.DateTime2:
                            {
                                string timeInfo = parameter.Value.ToString();
                                logParameter.AppendFormat(" {0} = '{1}' ,", parameter.ParameterName, DJDateInfo.GetDateInfoExt(timeInfo) + " " + DJDateInfo.GetTimeInfoExt(timeInfo));
                                break;
                            }
                        case DbType.Byte:
                        case DbType.Decimal:
                        case DbType.Double:
                        case DbType.Int16:
                        case DbType.Int32:
                        case DbType.Int64:
                        case DbType.SByte:
                        case DbType.Single:
                        case DbType.UInt16:
                        case DbType.UInt32:
                        case DbType.UInt64:
                        case DbType.VarNumeric:
                            logParameter.AppendFormat(" {0} = {1} ,", parameter.ParameterName, parameter.Value.ToString());
                            break;
                        default:
                            logParameter.AppendFormat(" {0} = '{1}' ,", parameter.ParameterName, parameter.Value.ToString());
                            break;
                    }
                }
                else if (pDirection == ParameterDirection.Output || pDirection == ParameterDirection.InputOutput)
                {
                    // Output and input-output parameters are shown as name = name_p OUTPUT, with
                    // name_p built from the parameter name. Return-value parameters match neither
                    // branch and are left out.
                    logParameter.AppendFormat(" {0} = {1}_p OUTPUT ,", parameter.ParameterName, parameter.ParameterName);
                }
            }
            // TrimEnd removes only the final comma left by the last item; the space before it
            // stays.
            logMessage.Append(logParameter.ToString().TrimEnd(','));
        }

        /// <summary>
        /// 取得監控資訊字串
        /// </summary>
        public int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // Before any build the tick is 0, which gives DateTime.MinValue. The type argument is
            // not used, and the result is always 1.
            DateTime desDatetime = new DateTime(m_buildTick);
            string buildTime = DJDateInfo.GetDateTimeInfo(desDatetime, 10, 1);
            mesg.AppendFormat(" buildTime='{0}' ", buildTime);
            mesg.AppendFormat(" buildCount='{0}' ", m_buildCount);
            return 1;
        }
    }
}
