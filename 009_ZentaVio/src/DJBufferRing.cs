namespace ZentaVio
{
#pragma warning disable 1591


    using System;

    /// <summary>
    /// 버퍼 링
    /// </summary>
#if DEF_SERIALIZE
    [Serializable]
#endif
    public class DJBufferRing : DJDisposable
    {
        /// <summary>
        /// 데이터 사이즈
        /// </summary>
        public int FillSize
        {
            get { return m_size - m_freeSize; }
        }

        /// <summary>
        /// 쓰기 가능한 사이즈
        /// </summary>
        public int FreeSize
        {
            get { return m_freeSize; }
        }

        /// <summary>
        /// SetSize
        /// </summary>
        /// <param name="size">버퍼 사이즈</param>
        public void SetSize(int size)
        {
            m_size = size;
            m_buffer = new byte[size];
            m_freeSize = size;
            m_readIndex = 0;
            m_writeIndex = 0;
        }

        /// <summary>
        /// DisposeManaged
        /// </summary>
        /// <returns></returns>
        public override void DisposeManaged()
        {
            if (m_buffer != null)
            {
                Array.Clear(m_buffer, 0, m_buffer.Length);
                m_buffer = null;
            }

            base.DisposeManaged();
        }

        /// <summary>
        /// 쓰기
        /// </summary>
        /// <param name="buffer">버퍼</param>
        /// <param name="offset">버퍼 오프셋</param>
        /// <param name="count">쓰기 카운트</param>
        /// <returns></returns>
        public int Write(byte[] buffer, int offset, int count)
        {
            int ret = 0;
            int freeSize = m_freeSize;

            if (freeSize >= count)
            {
                int exceed = Math.Max(0, (m_writeIndex + count - m_size));
                int wCount = (count - exceed);
                System.Array.Copy(buffer, offset, m_buffer, m_writeIndex, wCount);
                m_writeIndex += wCount;

                if (exceed > 0)
                {
                    System.Array.Copy(buffer, offset + wCount, m_buffer, 0, exceed);
                    m_writeIndex = exceed;
                }

                m_freeSize = freeSize - count;

                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// 읽기
        /// </summary>
        /// <param name="buffer">버퍼</param>
        /// <param name="offset">버퍼 오프셋</param>
        /// <param name="count">리드 카운트</param>
        /// <returns></returns>
        public int Read(byte[] buffer, int offset, int count)
        {
            int ret = 0;
            int freeSize = m_freeSize;
            int readCount = m_size - freeSize;

            if (readCount > 0)
            {
                count = Math.Min(readCount, count);

                int exceed = Math.Max(0, (m_readIndex + count - m_size));
                int rCount = (count - exceed);
                System.Array.Copy(m_buffer, m_readIndex, buffer, offset, rCount);
                m_readIndex += rCount;

                if (exceed > 0)
                {
                    System.Array.Copy(m_buffer, 0, buffer, offset + rCount, exceed);
                    m_readIndex = exceed;
                }

                m_freeSize = freeSize + count;
                ret = count;
            }

            return ret;
        }

        private byte[] m_buffer = null;
        private int m_size = 0;
        private int m_freeSize = 0;
        private int m_readIndex = 0;
        private int m_writeIndex = 0;
    }

#pragma warning restore 1591
}
