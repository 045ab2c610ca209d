/*
 * Holds SQLite settings as plain string properties, with no validation or defaults of their own.
 */
namespace ZentaVio.DB
{
    public class DJDBSQLiteConfig
    {
        public string DataSource { get; set; }
        public string PageSize { get; set; }
        public string CacheSize { get; set; }
        public string TempStore { get; set; }
        public string Synchronous { get; set; }
        
    }
}
