/*
 * Contract for a disposable database command that takes an IDJDBConnecttion in Init, BuildCommand
 * and both Execute calls. Parameters go in as a Hashtable, and reader results go to a
 * DJDBStoredProcedureHelpReaderCallback along with a set id.
 */
namespace ZentaVio.DB
{
    using ZentaVio;
    using DJEncryption;
    using System;
    using System.Collections;
    using System.Data.Common;
    using System.Text;
    using System.Transactions;
    using System.Xml;

    public interface IDJDBCommand : IDisposable
    {
        int BuildCommand(IDJDBConnecttion connection);
        int ExecuteNonQuery(IDJDBConnecttion connection, Hashtable itemMap, bool isLog);
        int ExecuteReader(IDJDBConnecttion connection, Hashtable itemMap, bool isLog, DJDBStoredProcedureHelpReaderCallback callback);
        void GenerateLogMessage(StringBuilder logMessage);
        /// <summary>
        /// Output values are looked up by name, as an object or as a string.
        /// </summary>
        object GetCommandOutputValue(string name);
        string GetCommandOutputValueString(string name);
        int GetCommandReturnValue();
        int GetMonitorInfo(StringBuilder mesg, int type);
        /// <summary>
        /// Configures the command from an XML node plus a stored-procedure name.
        /// </summary>
        int Init(IDJDBConnecttion connection, XmlNode configNode, string spName);

        long BuildTick { get; }

        string LogMessage { get; set; }

        int Status { get; }
    }
}
