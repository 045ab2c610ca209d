/*
 * Contract for running SQL text as a non-query or through a DJDBSQLReaderCallback, with or without
 * a SqlParameter list. It also offers transaction control, per-table TruncateTable and
 * ReleaseSpace calls, and Init from an XML node.
 */
namespace ZentaVio.DB
{
    using ZentaVio;
    using DJEncryption;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Xml;

    public interface IDJDBHelp : IDJDisposable, IDisposable
    {
        /// <summary>
        /// Commit and rollback counterparts follow below.
        /// </summary>
        void BeginTransaction();
        void CommitTransaction();
        int ExecuteNonQuery(string sqlStatment);
        int ExecuteReader(string sqlStatment, DJDBSQLReaderCallback callback);
        int ExecuteNonQuery(string sqlStatment, List<SqlParameter> sps);
        int ExecuteReader(string sqlStatment, List<SqlParameter> sps, DJDBSQLReaderCallback callback);
        void RollbackTransaction();
        void ReleaseSpace(string tableName);
        void TruncateTable(string tableName);
        int Init(XmlNode configNode);
    }
}
