/*
 * Owns a pool of DJMemoryStreamResource objects and passes check-outs and check-ins through to it.
 */
using System.Data.SqlClient;

namespace ZentaVio
{
	public class DJMemoryStreamResourcePool
    {
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private DJResourcePool<DJMemoryStreamResource> m_streamPool = new DJResourcePool<DJMemoryStreamResource>();

        private string m_name = string.Empty;

        public void Init(int count)
        {
            // The pool is named after this object's type name and Name, so Name must be set before
            // Init for it to appear.
            m_streamPool.Name = string.Format("{0}::{1}", this.ToString(), m_name);
            m_streamPool.Init(count, null, true);
        }

        /// <summary>
        /// Returns whatever resource the pool hands out through its out parameter.
        /// </summary>
        public DJMemoryStreamResource CheckoutMemoryStream()
        {
            DJMemoryStreamResource memoryStream = null;
            m_streamPool.CheckOutResource(out memoryStream);
            return memoryStream;
        }

        public void CheckInMemoryStream(DJMemoryStreamResource resource)
        {
            m_streamPool.CheckInResource(resource);
        }
    }
}
