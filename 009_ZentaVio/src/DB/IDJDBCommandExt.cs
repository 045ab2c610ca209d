/*
 * Extends IDJDBCommand with an int timeout on both Execute calls, plus an Init that takes a
 * timeout in place of an XML config node.
 */
namespace ZentaVio.DB
{
    using ZentaVio;
    using DJEncryption;
    using System;
    using System.Collections;
    using System.Data.Common;

    public interface IDJDBCommandExt : IDJDBCommand, IDisposable
    {
        int ExecuteNonQuery(IDJDBConnecttion connection, Hashtable itemMap, bool isLog, int timeout);
        int ExecuteReader(IDJDBConnecttion connection, Hashtable itemMap, bool isLog, int timeout, DJDBStoredProcedureHelpReaderCallback callback);
        int Init(IDJDBConnecttion connection, int timeout, string spName);
    }
}
