/*
 * Circular byte buffer: WriteData appends at the write index and ReadData consumes from the read
 * index, each wrapping to the start of the array when it passes the end. m_freeSize is the only
 * count that distinguishes full from empty, because equal indexes can mean either. With AutoAdd at
 * 1, a write that does not fit drains the current content into a larger array and appends there.
 * SetSize must run before any read or write.
 */
using System;
using System.Linq;
using System.Text;

namespace ZentaVio
{
    /// <summary>
    /// buffer unit
    /// </summary>
    public class DJRingBuffer : DJDisposable
    {
        // buffer
        private byte[] m_buffer;

        // buffer
        private int m_size;
        /// <summary>
        /// Free bytes; the fill size is m_size minus this value.
        /// </summary>
        private int m_freeSize;
        private int m_readIndex;
        private int m_writeIndex;
        /// <summary>
        /// A value of 1 lets WriteData grow the buffer instead of rejecting a write that does not
        /// fit; any other value rejects it.
        /// </summary>
        private int m_autoAdd;
        public int AutoAdd
        {
            get { return m_autoAdd; }
            set { m_autoAdd = value; }
        }

        public int FillSize
        {
            get { return m_size - m_freeSize; }
        }

        public int FreeSize
        {
            get { return m_freeSize; }
        }

        public void SetSize(int size)
        {
            m_size = size;
            m_buffer = new byte[size];
            m_freeSize = size;
            m_readIndex = 0;
            m_writeIndex = 0;
        }

        /// <summary>
        /// Adopts buffer as storage with its first count bytes already filled, so reading starts at
        /// 0 and writing continues after them.
        /// </summary>
        public void SetSize(byte[] buffer, int count)
        {
            m_size = buffer.Length;
            m_buffer = buffer;
            m_freeSize = m_size - count;
            m_readIndex = 0;
            m_writeIndex = count;
        }

        public override void DisposeManaged()
        {
            // memory
            if (m_buffer != null)
            {
                Array.Clear(m_buffer, 0, m_buffer.Length);
                m_buffer = null;
            }

            base.DisposeManaged();
        }

        /// <summary>
        /// Returns 1 when all count bytes were stored, and 0 when they did not fit and AutoAdd is
        /// not 1. Nothing is ever written partially.
        /// </summary>
        public int WriteData(byte[] buffer, int offset, int count)
        {
            int result = 0;

            // buffer
            int freeSize = m_freeSize;
            if (freeSize >= count)
            {
                // free
                int overSize = Math.Max(0, m_writeIndex + count - m_size);

                // front enough or not
                int frontSize = count - overSize;
                // Bytes that run past the array end wrap to index 0. For example, size 10, write
                // index 8 and count 5 give overSize 3: two bytes go to 8 and 9, three go to 0 to
                // 2, and the write index ends at 3.
                Array.Copy(buffer, offset, m_buffer, m_writeIndex, frontSize);
                m_writeIndex = m_writeIndex + frontSize;

                // over write
                if (overSize > 0)
                {
                    Array.Copy(buffer, offset + frontSize, m_buffer, 0, overSize);
                    m_writeIndex = overSize;
                }

                // update size
                m_freeSize = freeSize - count;

                // succ
                result = 1;
            }
            else if (m_autoAdd == 1)
            {
                // warning
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJRingBuffer::Auto Error ");
                FenroDex.Log(mesg);

                // auto alloc
                int size = (FillSize + count) * 2;
                // The new capacity is twice the filled plus incoming bytes; 6 filled and 10
                // incoming give 32. Reading the old content out places it linearly from index 0
                // before the new bytes follow it.
                byte[] buffer1 = new byte[size];

                // read data
                int readCount = ReadData(buffer1, 0, size);

                // copy
                Array.Copy(buffer, offset, buffer1, readCount, count);
                this.SetSize(buffer1, readCount + count);

                // succ
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// Copies up to count bytes, capped at the filled size, and returns the number copied, or 0
        /// when the buffer is empty. Bytes that are read become free space.
        /// </summary>
        public int ReadData(byte[] buffer, int offset, int count)
        {
            int result = 0;

            // buffer
            int freeSize = m_freeSize;
            int fillSize = m_size - freeSize;
            if (fillSize > 0)
            {
                // count
                count = Math.Min(fillSize, count);

                // over read
                int overSize = Math.Max(0, m_readIndex + count - m_size);

                // front enough or not
                int frontSize = count - overSize;
                // Wraps the same way as WriteData: a read that passes the array end continues from
                // index 0.
                Array.Copy(m_buffer, m_readIndex, buffer, offset, frontSize);
                m_readIndex = m_readIndex + frontSize;

                // over read
                if (overSize > 0)
                {
                    Array.Copy(m_buffer, 0, buffer, offset + frontSize, overSize);
                    m_readIndex = overSize;
                }

                // update size
                m_freeSize = freeSize + count;

                // succ
                result = count;
            }

            return result;
        }
    }
}
