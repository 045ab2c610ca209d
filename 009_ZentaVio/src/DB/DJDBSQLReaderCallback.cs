/*
 * Delegate handed an IDataReader; both IDJDBHelp.ExecuteReader overloads take one.
 */
namespace ZentaVio.DB
{
    using System.Data;

    public delegate void DJDBSQLReaderCallback(IDataReader reader);
}
