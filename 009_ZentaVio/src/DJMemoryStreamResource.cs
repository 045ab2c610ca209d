/*
 * Wraps one MemoryStream as a resource that is checked out of a DJResourcePool and checked back
 * in, so the stream can be reused.
 */
using System;
using System.IO;
using System.Data.SqlClient;

namespace ZentaVio
{
	public class DJMemoryStreamResource : IDJResourceContext
    {
        public Object Context
        {
            get;
            set;
        }

        public int Status
        {
            get;
            set;
        }

        public int Index
        {
            get;
            set;
        }

        public Object Token
        {
            get;
            set;
        }

        public Object Pool
        {
            get;
            set;
        }

        private DJResourcePool<DJMemoryStreamResource> m_streamPool;
        private MemoryStream m_memoryStream;
        public DJResourcePool<DJMemoryStreamResource> StreamPool
        {
            get { return m_streamPool; }
        }

        public MemoryStream MemoryStream
        {
            get { return m_memoryStream; }
        }
        /// <summary>
        /// Pool must already be set, because it is cast and cached here; a Pool of another type
        /// leaves the cached pool null.
        /// </summary>
        public void Init()
        {
            m_memoryStream = new MemoryStream();
            m_streamPool = this.Pool as DJResourcePool<DJMemoryStreamResource>;
        }

        public void Start()
        {
            //reserve
        }
        public void Reset()
        {
            // Setting the length to 0 discards the contents and moves Position back to 0, while
            // the allocated capacity stays for reuse.
            m_memoryStream.SetLength(0);
        }
        /// <summary>
        /// Returns this resource to the pool cached by Init; the count returned is 1.
        /// </summary>
        public int CheckInResource()
        {
            int count = 1;
            m_streamPool.CheckInResource(this);
            return count;
        }

    }
}
