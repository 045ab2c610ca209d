/*
 * Hands out reusable buffers from one DJBufferPool per size class, keyed by buffer size. Init
 * replaces the default size-to-count table if one is given and creates a pool for each entry;
 * CheckOutBuffer rounds a request up to its class, creates a one-buffer pool on demand for a class
 * without one, and takes a buffer from it; CheckInBuffer returns a buffer by its Size. Every
 * access to the pool table holds a lock on it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZentaVio
{
    public class DJBufferPools
    {
        private string m_name = string.Empty;
        /// <summary>
        /// Default table of buffer size to buffer count, for example 2048 buffers of 5K.
        /// </summary>
        private Dictionary<int, int> m_configs = new Dictionary<int, int>()
        {
            {5*1024,2048},
            {40*1024,256},
            {320*1024,32},
            {5*1024*1024,4}
        };

        private Dictionary<Int32, DJBufferPool> m_bufferPools = new Dictionary<Int32, DJBufferPool>();

        public String Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Keys of a custom table are reached by requests only if they match a class from
        /// GetSizeKey; a 10K pool is never used because a 10K request maps to 40K.
        /// </summary>
        public void Init(Dictionary<int, int> configs)
        {
            if (configs != null)
            {
                m_configs = configs;
            }
            Allocates();
        }

        private void Allocates()
        {
            if (m_configs != null)
            {
                lock (m_bufferPools)
                {
                    foreach (KeyValuePair<Int32, Int32> pair in m_configs)
                    {
                        Int32 size = pair.Key;
                        Int32 count = pair.Value;
                        Allocate(m_name, count, size, true);
                    }
                }
            }
        }

        private void Allocate(string name, Int32 count, Int32 size, Boolean autoAllocate)
        {
            try
            {
                DJBufferPool bufferPool = new DJBufferPool();
                bufferPool.Name = name;
                bufferPool.Init(count, size, autoAllocate);
                // The same size replaces any existing pool; if the pool's Init throws, the error
                // is logged and the size gets no pool.
                m_bufferPools[size] = bufferPool;
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJBufferPools::Allocate() Error (Name:{0})(Count:{1})(Size:{2})", name, count, size);
                FenroDex.LogException(sb, e, 10);
            }
        }

        private Int32 GetSizeKey(Int32 size)
        {
            Int32 key = 0;
            // Rounds up to the smallest class that fits: 6000 bytes gives 40K, zero or negative
            // sizes give 5K, and anything over 1024M gives 0, meaning no pool.
            if (size <= (5 * 1024)) //5K
                key = 5 * 1024;
            else if (size <= (40 * 1024)) //40K
                key = 40 * 1024;
            else if (size <= (320 * 1024)) //320K
                key = 320 * 1024;
            else if (size <= (5 * 1024 * 1024)) //5M
                key = 5 * 1024 * 1024;
            else if (size <= (64 * 1024 * 1024)) //64M
                key = 64 * 1024 * 1024;
            else if (size <= (128 * 1024 * 1024)) //128M
                key = 128 * 1024 * 1024;
            else if (size <= (256 * 1024 * 1024)) //256M
                key = 256 * 1024 * 1024;
            else if (size <= (512 * 1024 * 1024)) //512M
                key = 512 * 1024 * 1024;
            else if (size <= (1024 * 1024 * 1024)) //1024M
                key = 1024 * 1024 * 1024;
            return key;
        }

        public DJBuffer CheckOutBuffer(Int32 size)
        {
            DJBuffer buffer = null;
            Int32 key = GetSizeKey(size);
            if (key > 0)
            {
                lock (m_bufferPools)
                {
                    if (!m_bufferPools.ContainsKey(key))
                    {
                        // Classes above 5M have no default pool and get a single-buffer pool the
                        // first time they are asked for.
                        Allocate(m_name, 1, key, true);
                    }
                    // Checked again because Allocate may have failed and logged instead of adding
                    // a pool.
                    if (m_bufferPools.ContainsKey(key))
                    {
                        buffer = m_bufferPools[key].CheckOutBuffer();
                    }
                }
            }
            // Null is returned, after a log entry, when no class fits, the pool could not be
            // created, or the pool hands out nothing.
            if (buffer == null)
            {
                StringBuilder t_mesg = new StringBuilder();
                t_mesg.AppendFormat("DJBufferPools::CheckOutBuffer Error (Name:{0})(Key:{1})(Size:{2})", m_name, key, size.ToString());
                FenroDex.Log(t_mesg, 10);
            }
            return buffer;
        }

        public void CheckInBuffer(DJBuffer buffer)
        {
            // buffer.Size must map to the same class it was checked out from, or the buffer goes
            // to a different pool or is dropped. This lookup holds the pools lock.
            Int32 key = GetSizeKey(buffer.Size);
            if (key > 0)
            {
                lock (m_bufferPools)
                {
                    if (m_bufferPools.ContainsKey(key))
                    {
                        m_bufferPools[key].CheckInBuffer(buffer);
                    }
                }
            }
        }

        public void CheckInBuffers(List<DJBuffer> djBuffers)
        {
            foreach (DJBuffer buffer in djBuffers)
            {
                CheckInBuffer(buffer);
            }
        }
    }
}
