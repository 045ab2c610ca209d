/*
 * Holds one IDJDBHelp store and batches its writes into transactions. Each write reports through
 * SetCheckCommit, and after DirtyCount writes the transaction is committed and a new one begun. A
 * DirtyCount of 0 or less turns batching off.
 */
#region


#endregion

namespace ZentaVio.DB
{
    public class DJDBStorage<T> where T : IDJDBHelp, new()
    {
        private T m_storage = new T();
        private DJXmlConfig m_config = new DJXmlConfig();

        /// <summary>
        /// Writes per commit; with 500, the 500th SetCheckCommit call commits and restarts.
        /// m_currentCount counts the writes since the last commit.
        /// </summary>
        private int m_dirtyCount;
        private int m_currentCount;

        public T Storage
        {
            get { return m_storage; }
            set { m_storage = value; }
        }

        public DJXmlConfig Config
        {
            get { return m_config; }
            set { m_config = value; }
        }

        public int DirtyCount
        {
            get { return m_dirtyCount; }
            set { m_dirtyCount = value; }
        }

        public void Close()
        {
            m_storage.Dispose();
        }

        /// <summary>
        /// Opens the store from Config; this base has nothing to open.
        /// </summary>
        public virtual int Init()
        {
            return 1;
        }       

        public void SetCheckCommit()
        {
            m_currentCount++;
            if (m_dirtyCount > 0 && m_currentCount >= m_dirtyCount)
            {
                RestartTransaction();
            }
        }

        /// <summary>
        /// Commits a partly filled batch when writes are pending, so they do not wait for the batch
        /// to fill.
        /// </summary>
        public void IdleCheckCommit()
        {
            if (m_dirtyCount > 0 && m_currentCount>0)
            {
                RestartTransaction();
            }
        }


        /// <summary>
        /// Commits first and begins again after, because the SQLite store runs VACUUM here, which
        /// cannot run inside a transaction.
        /// </summary>
        public void TruncateTable(string tableName)
        {
            if (m_dirtyCount > 0)
            {
                m_storage.CommitTransaction();
            }

            m_storage.TruncateTable(tableName);

            if (m_dirtyCount > 0)
            {
                m_storage.BeginTransaction();
            }
        }

        public void ReleaseSpace(string tableName)
        {
            if (m_dirtyCount > 0)
            {
                m_storage.CommitTransaction();
            }

            m_storage.ReleaseSpace(tableName);

            if (m_dirtyCount > 0)
            {
                m_storage.BeginTransaction();
            }
        }


        /// <summary>
        /// Commits without starting a new transaction, so later writes run outside a transaction
        /// until one is begun.
        /// </summary>
        public void CloseTransaction()
        {
            m_storage.CommitTransaction();
            m_currentCount = 0;
        }

        /// <summary>
        /// Commit is called even when no transaction is open; both helpers in this document skip it
        /// in that case.
        /// </summary>
        private void RestartTransaction()
        {
            m_storage.CommitTransaction();
            m_storage.BeginTransaction();
            m_currentCount = 0;
        }
    }
}
