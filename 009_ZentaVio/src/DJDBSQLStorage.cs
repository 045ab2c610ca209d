/*
 * Binds the generic storage base to the SQL statement helper type and adds nothing else.
 */
namespace ZentaVio
{
    public class DJDBSQLStorage : DB.DJDBStorage<DB.DJDBSQLStatmentHelp>
    {
        public DJDBSQLStorage()
            : base()
        {
        }
    }
}
