/*
 * Delegate receiving an int setID and a SqlClient SqlDataReader, returning nothing.
 */
namespace ZentaVio.DB
{
    using System.Data.SqlClient;

    public delegate void DJDBSQLStoredProcedureHelpReaderCallback(int setID, SqlDataReader reader);
}
