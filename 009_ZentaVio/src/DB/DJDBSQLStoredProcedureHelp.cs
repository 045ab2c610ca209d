/*
 * Wraps a DJDBSQLConnecttion and a DJDBSQLCommand bound to one stored procedure named at Init.
 * Parameters are passed as a Hashtable, and the procedure's return value and output parameters can
 * be read after a call. Ownership of the connection follows the same m_kind rule as the statement
 * helper: 0 means Init built it and disposal releases it, and 1 means it was supplied and is left
 * alone. This class has no transaction methods.
 */
#region

using System.Collections;
using System.Text;
using System.Xml;

#endregion

namespace ZentaVio.DB
{
    public class DJDBSQLStoredProcedureHelp : DJDisposable
    {
        /// <summary>
        ///     請小於.Net默認的30秒
        /// </summary>
        public static int EXECUTIMEOUT = 30;

        #region Property

        private DJDBSQLConnecttion m_connection;
        private DJDBSQLCommand m_command;

        /// <summary>
        /// 0 for a connection built in Init(configNode, spName), 1 for one passed in; read by
        /// DisposeManaged and GetMonitorInfo.
        /// </summary>
        private int m_kind=0;

        public string LogMessage
        {
            // Forwards to the command, so access before Init throws NullReferenceException.
            get { return m_command.LogMessage; }
            set { m_command.LogMessage = value; }
        }
        #endregion

        #region Function

        /// <summary>
        /// Does nothing before Init; the connection is rebuilt first, so the command is rebuilt
        /// against the refreshed connection.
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
        /// spName is used only on the first call, when the command is created; later calls rebuild
        /// the existing command, which keeps its original procedure. A connection result of 0 or
        /// less is returned as is, and no command is built.
        /// </summary>
        public int Init(XmlNode configNode, string spName)
        {
            int RetValue = 0;
            int kTempValue = 0;

            m_kind = 0;

            if (m_connection != null)
            {
                kTempValue = m_connection.BuildConnection();
            }
            else
            {
                m_connection = new DJDBSQLConnecttion();
                kTempValue = m_connection.Init(configNode);
            }

            if (kTempValue > 0)
            {
                if (m_command != null)
                {
                    kTempValue = m_command.BuildCommand(m_connection);
                }
                else
                {
                    m_command = new DJDBSQLCommand();
                    kTempValue = m_command.Init(m_connection, configNode, spName);
                }
            }

            RetValue = kTempValue;

            

            return RetValue;
        }

        /// <summary>
        /// The supplied connection is stored but not built or opened here.
        /// </summary>
        public int Init(DJDBSQLConnecttion connection, XmlNode configNode, string spName)
        {
            int RetValue = 0;
            int kTempValue = 0;

            m_kind = 1;

            m_connection = connection;

            if (m_command != null)
            {
                kTempValue = m_command.BuildCommand(m_connection);
            }
            else
            {
                m_command = new DJDBSQLCommand();
                kTempValue = m_command.Init(m_connection, configNode, spName);
            }

            RetValue = kTempValue;

            return RetValue;
        }

        /// <summary>
        /// Disposes the command, and disposes the connection only when this object created it.
        /// </summary>
        public override void DisposeManaged()
        {
            if (m_command != null)
            {
                m_command.DisposeManaged();
            }

            if (m_connection != null && m_kind == 0)
            {
                m_connection.DisposeManaged();
            }
        }


        /// <summary>
        /// itemMap goes to the command unchanged; returns 0 when Init has not created both objects,
        /// otherwise the command's result.
        /// </summary>
        public int ExecuteReader(Hashtable itemMap, bool isLog, DJDBSQLStoredProcedureHelpReaderCallback callback)
        {
            int RetValue = 0;
            if (m_command != null && m_connection != null)
            {
                RetValue = m_command.ExecuteReader(m_connection, itemMap, isLog, callback);
            }
            return RetValue;
        }

        public int ExecuteNonQuery(Hashtable itemMap, bool isLog)
        {
            int RetValue = 0;
            if (m_command != null && m_connection != null)
            {
                RetValue = m_command.ExecuteNonQuery(m_connection, itemMap, isLog);
            }
            return RetValue;
        }

        /// <summary>
        /// -1 means no command exists yet; otherwise the value comes from the command after its
        /// last execution.
        /// </summary>
        public int GetCommandReturnValue()
        {
            int RetValue = -1;
            if (m_command != null)
            {
                RetValue = m_command.GetCommandReturnValue();
            }
            return RetValue;
        }
        /// <summary>
        /// Returns null when there is no command; name selects which output parameter to read.
        /// </summary>
        public object GetCommandOutputValue(string name)
        {
            object RetValue = null;
            if (m_command != null)
            {
                RetValue = m_command.GetCommandOutputValue(name);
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
        /// Same layout as the statement helper: kind attribute, owned connection details, then
        /// command details; returns 1 in every case.
        /// </summary>
        public int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat(" kind='{0}' ", m_kind.ToString());

            if (m_connection != null && m_kind==0)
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
    }
}
