/*
 * Opens a SQLite database file for the generic storage base. The path, dirty count and cache size
 * come either from the XML config node or from direct arguments. Both Init paths go through
 * OpenDb. OpenDb creates the folder, builds a statement helper and calls CreateSchema only when
 * the file did not exist before. When DirtyCount is positive it then begins a transaction.
 * CreateSchema is empty here, so subclasses supply the tables.
 */
using System;
using System.Xml;
using System.IO;
using System.Data.SQLite;
namespace ZentaVio
{
    public class DJDBSQLiteStorage : DB.DJDBStorage<DB.DJDBSQLiteStatmentHelp>
    {
        /// <summary>
        /// With no dataSource configured nothing is opened, yet 1 is still returned; a missing
        /// dirtyCount defaults to 100, and non-numeric text makes Convert.ToInt32 throw.
        /// </summary>
        public override int Init()
        {
            int rt = 1;
            XmlNode config = this.Config.ConfNode;
            DirtyCount = Convert.ToInt32(FenroDex.GetDataValue(config, "dirtyCount", "100"));
            string dataSource = FenroDex.GetDataValue(config, "dataSource", string.Empty);
            if (!string.IsNullOrEmpty(dataSource))
            {
                int cacheSize = FenroDex.GetDataValueInt(config, "cacheSize", "0");
                OpenDb(dataSource,  cacheSize);
            }
            return rt;
        }
        /// <summary>
        /// Unlike the parameterless Init, this returns the statement helper's Init result and
        /// always opens the database.
        /// </summary>
        public virtual int Init(int dirtyCount, string dataSource, int cacheSize)
        {
            DirtyCount = dirtyCount;
            return OpenDb(dataSource, cacheSize);
        }

        int OpenDb(string dataSource, int cacheSize)
        {
            int rt = 0;
            // FileInfo resolves a relative path against the working directory, so the folder
            // creation and the rebuilt DataSource use the full path.
            FileInfo fileInfo = new FileInfo(dataSource);
            System.IO.Directory.CreateDirectory(fileInfo.DirectoryName);

            this.Storage = new DB.DJDBSQLiteStatmentHelp();
            DB.DJDBSQLiteConfig config = new DB.DJDBSQLiteConfig();
            config.CacheSize = cacheSize.ToString();
            config.DataSource = fileInfo.DirectoryName + "\\" + fileInfo.Name;
            // The existence check decides only whether CreateSchema follows; both branches
            // initialise the helper the same way.
            if (System.IO.File.Exists(config.DataSource))
            {
                rt = this.Storage.Init(config);
            }
            else
            {
                rt = this.Storage.Init(config);
                CreateSchema();
            }
            // With DirtyCount zero or negative no transaction is begun.
            if (DirtyCount > 0)
            {
                this.Storage.BeginTransaction();
            }
            return rt;
        }

        public DJDBSQLiteStorage()
            : base()
        {
        }

        public virtual void CreateSchema()
        {            
        }
    }
}
