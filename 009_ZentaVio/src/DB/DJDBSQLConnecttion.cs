/*
 * Owns one SqlConnection built from an XML config node. Init fills a SqlConnectionStringBuilder
 * from the node's attributes and calls BuildConnection, which disposes any previous connection,
 * opens a new one and, when arithAbort is 1, runs SET ARITHABORT ON on it. The command classes
 * call SetConnection before each execution to get whatever SqlConnection is current, and they
 * bracket their server work with PerformanceStart and PerformanceStop, so one shared measure
 * covers every command on this connection. Failures are logged and reported as a 0 return rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Xml;

namespace ZentaVio.DB
{
    public class DJDBSQLConnecttion : DJDisposable, IDJDBConnecttion
    {
        /// <summary>
        /// Shared by every command that calls PerformanceStart and PerformanceStop on this
        /// connection; its figures are added in GetMonitorInfo.
        /// </summary>
        private DJPerformanceMeasure m_performanceMeasure = new DJPerformanceMeasure(1);
        /// <summary>
        /// 1 runs SET ARITHABORT ON after each open, and any other value skips it. The arithAbort
        /// config attribute overrides it.
        /// </summary>
        private int m_arithAbort = 1;

        private string m_configId = string.Empty;
        /// <summary>
        /// Set by Init; BuildConnection and GetMonitorInfo read it, so Init has to run first.
        /// </summary>
        private SqlConnectionStringBuilder m_build = null;
        private SqlConnection m_connection = null;

        /// <summary>
        /// Count of successful opens and the ticks of the latest one, reported by GetMonitorInfo.
        /// </summary>
        private int m_buildCount;
        private long m_buildTick;

        #region Property
        /// <summary>
        /// ConfigId
        /// </summary>
        public string ConfigId
        {
            get { return m_configId; }
        }

        /// <summary>
        /// BuildTick
        /// </summary>
        public long BuildTick
        {
            get { return m_buildTick; }
        }
        #endregion
        /// <summary>
        /// BuildConnection
        /// </summary>
        public int BuildConnection()
        {
            // Returns 1 when the connection opens and the optional SET succeeds, 0 otherwise. The
            // old connection is disposed first, so a command still pointing at it recovers only
            // when it calls SetConnection again, which its Execute methods do.
            int result = 0;
            try
            {
                if (m_connection != null)
                {
                    this.DisposeManaged();
                }

                m_connection = new SqlConnection(m_build.ConnectionString);
                m_connection.Open();

                if (m_arithAbort == 1)
                {
                    //======================
                    // Dapper體會到每個連線都要Execute "SET ARITHABORT ON;" 
                    // 因為我們用傳進來的idcard去查詢sql，但是sql的idcard是nvarchar(20)，所以傳到db的nvarchar會因為轉換成nvarchar(20)而造成精度遺失。
                    // 當 SET ARITHABORT 為 OFF 時，如果精度遺失會引發 Warning。
                    // 當 SET ARITHABORT 為 ON 時，如果精度遺失會引發 Error + Warning。
                    // 兩者的差異是在於遺失的事件發生時，是要 Warning 還是 Error，再往上丟例外資訊，保證這件事情被我們知道。
                    // http://msdn.microsoft.com/zh-tw/library/aa259229(v=sql.80).aspx
                    //======================
                    SqlCommand command = new SqlCommand();
                    // The SET is sent on the newly opened connection, so it applies to that
                    // session.
                    command.CommandTimeout = DJDBSQLCommand.EXECUTIMEOUT;
                    command.Connection = m_connection;
                    command.CommandType = CommandType.Text;
                    command.CommandText = "SET ARITHABORT ON;";
                    command.ExecuteNonQuery();
                    command.Dispose();
                }

                m_buildTick = System.DateTime.Now.Ticks;
                m_buildCount++;
                result = 1;
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLConnecttion::BuildConnection() OK ({0})", m_buildCount);
                FenroDex.Log(logMessage, 10, "db");
            }
            catch (Exception eX)
            {
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLConnecttion::BuildConnection() Error {0}", eX.Message);
                FenroDex.LogException(logMessage, eX);

                // A second, structured record carries the server, database and user id from the
                // builder for DB-type error reporting; the password is not included.
                Dictionary<string, string> subRecords = new Dictionary<string, string>();
                subRecords[DJLogDetailTag.Base_ClassName] = "DJDBSQLConnecttion";
                subRecords[DJLogDetailTag.Base_MethodName] = "BuildConnection";
                subRecords[DJLogDetailTag.Base_ErrMsg] = "DBConnection Error";
                subRecords[DJLogDetailTag.DB_IP] = m_build.DataSource;
                subRecords[DJLogDetailTag.DB_DBName] = m_build.InitialCatalog;
                subRecords[DJLogDetailTag.DB_UserID] = m_build.UserID;
                FenroDex.LogExceptionToOther(eX, DJLogDetailTag.Type_DB, subRecords);
            }
            return result;
        }

        public void SetConnection(System.Data.Common.DbCommand command)
        {
            // Hands out the current connection object, which is null before the first successful
            // build or after disposal.
            command.Connection = m_connection;
        }

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="configNode"></param>
        /// <returns></returns>
        public int Init(XmlNode configNode)
        {
            int result = 0;
            try
            {
                // The id attribute only serves as a label, through ConfigId and GetMonitorInfo.
                m_configId = FenroDex.GetDataValue(configNode, "id");
                m_arithAbort = FenroDex.GetDataValueInt(configNode, "arithAbort", m_arithAbort.ToString());
                m_build = new SqlConnectionStringBuilder();
                m_build.DataSource = FenroDex.GetDataValue(configNode, "dataSource");
                m_build.UserID = FenroDex.GetDataValue(configNode, "user");
                m_build.Password = FenroDex.GetDataValue(configNode, "password");
                if (String.IsNullOrEmpty(m_build.Password))//未來要統一使用 password 這個字，先做容錯
                {
                    m_build.Password = FenroDex.GetDataValue(configNode, "mima");
                }
                m_build.InitialCatalog = FenroDex.GetDataValue(configNode, "db");
                // The process name is sent as the application name, which the server shows for
                // this session.
                m_build.ApplicationName = FenroDex.GetProcessName();

                //封包大小
                int packetSize = FenroDex.GetDataValueInt(configNode, "packetSize");
                // Only values strictly between 512 and 32767 are applied, e.g. 8192 is used, while
                // 512 or 0 leaves the builder's default.
                if (packetSize > 512 && packetSize < 32767)
                {
                    m_build.PacketSize = packetSize;
                }


                string encryptStr = FenroDex.GetDataValue(configNode, "encrypt");
                string trustCertificateStr = FenroDex.GetDataValue(configNode, "trustServerCertificate");

                // Only the exact text "1" turns encryption on; anything else leaves the builder's
                // default.
                if (encryptStr == "1")
                {
                    m_build.Encrypt = true;
                }

                // "1" and "0" set the flag explicitly; any other text, empty included, leaves the
                // builder's default.
                if (trustCertificateStr == "1")
                {
                    m_build.TrustServerCertificate = true;
                }
                else if (trustCertificateStr == "0")
                {
                    m_build.TrustServerCertificate = false;
                }

                //連線集區
                int pooling = FenroDex.GetDataValueInt(configNode, "pooling");
                // Only an explicit 0 turns pooling off. What a missing key yields depends on
                // FenroDex.GetDataValueInt.
                m_build.Pooling = (pooling == 0) ? false : true;
                if (m_build.Pooling)
                {
                    int minPoolZize = FenroDex.GetDataValueInt(configNode, "minPoolZize");
                    int maxPoolZize = FenroDex.GetDataValueInt(configNode, "maxPoolZize");
                    // Pool sizes are applied only when positive, so 0 or a negative value keeps
                    // the builder's default.
                    if (minPoolZize > 0)
                    {
                        m_build.MinPoolSize = minPoolZize;
                    }
                    if (maxPoolZize > 0)
                    {
                        m_build.MaxPoolSize = maxPoolZize;
                    }
                }

                // Init returns BuildConnection's result, so 1 means the connection is already
                // open.
                result = BuildConnection();
            }
            catch (Exception eX)
            {
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLConnecttion::Init() Error ({0})", eX.Message);
                FenroDex.LogException(logMessage, eX);
            }
            return result;
        }

        /// <summary>
        /// Returns a new, unbuilt stored-procedure command; the caller still has to call its Init
        /// or BuildCommand with this connection.
        /// </summary>
        public IDJDBCommand CreateDbCommand()
        {
            return new DJDBSQLCommand();
        }

        /// <summary>
        /// Closes and disposes the connection and clears the field so that BuildConnection can
        /// start over. Exceptions are logged, not thrown.
        /// </summary>
        public override void DisposeManaged()
        {
            try
            {
                if (m_connection != null)
                {
                    m_connection.Close();
                    m_connection.Dispose();
                    m_connection = null;
                }
            }
            catch (Exception eX)
            {
                StringBuilder logMessage = new StringBuilder();
                logMessage.AppendFormat("DJDBSQLConnecttion::Dispose() Error {0}", eX.Message);
                FenroDex.LogException(logMessage, eX);
            }
        }

        public void PerformanceStart()
        {
            m_performanceMeasure.Start();
        }

        public void PerformanceStop()
        {
            m_performanceMeasure.Stop();
        }

        /// <summary>
        /// False when no connection exists yet or after disposal; otherwise true only in the Open
        /// state.
        /// </summary>
        public bool ConnectIsOpen()
        {
            bool isopen = false;

            if (m_connection != null)
            {
                isopen = (m_connection.State == ConnectionState.Open);
            }

            return isopen;
        }

        /// <summary>
        /// GetMonitorInfo
        /// </summary>
        public int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // Connection details are written only while a connection object exists.
            if (m_connection != null)
            {
                mesg.AppendFormat(" configId='{0}' ", m_configId);
                mesg.AppendFormat(" arithAbort='{0}' ", m_arithAbort.ToString());

                DateTime desDatetime = new DateTime(m_buildTick);
                string buildTime = DJDateInfo.GetDateTimeInfo(desDatetime, 10, 1);
                mesg.AppendFormat(" buildTimeDb='{0}' ", buildTime);
                mesg.AppendFormat(" buildCountDb='{0}' ", m_buildCount);
                mesg.AppendFormat(" connectionState='{0}' ", m_connection.State.ToString());
                mesg.AppendFormat(" connectionPooling='{0}' ", m_build.Pooling.ToString());

                m_performanceMeasure.GetMonitorInfo(mesg, type, "Db");
            }

            // Type 10 also adds the connection string, rebuilt from a copy with any password
            // replaced by ****.
            if (m_build != null && type == 10)
            {
                SqlConnectionStringBuilder logBuild = new SqlConnectionStringBuilder(m_build.ConnectionString);
                if (!String.IsNullOrEmpty(logBuild.Password))
                {
                    logBuild.Password = "****";
                }
                mesg.AppendFormat(" connectionString='{0}' ", logBuild.ConnectionString);
            }

            return 1;
        }

        /// <summary>
        /// CreateTransaction
        /// </summary>
        public SqlTransaction CreateTransaction()
        {
            SqlTransaction transaction = null;
            // Begins a transaction on the current connection. Commands have to be given it
            // explicitly, e.g. through DJDBSQLCommandStatement.Transaction.
            transaction = m_connection.BeginTransaction();

            return transaction;
        }
    }
}
