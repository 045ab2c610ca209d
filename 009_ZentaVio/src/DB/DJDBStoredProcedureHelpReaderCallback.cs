/*
 * Provider-neutral form taking a DbDataReader; both IDJDBCommand ExecuteReader overloads accept
 * it.
 */
namespace ZentaVio.DB
{
    using System.Data.Common;

    public delegate void DJDBStoredProcedureHelpReaderCallback(int setID, DbDataReader reader);
}
