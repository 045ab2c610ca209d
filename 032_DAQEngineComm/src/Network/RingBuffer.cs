using System;

namespace DAQEngineComm.Network
{
    /// <remarks>
    /// The following table describes the behaviour of the pop operation under the three different situations.
    /// (No buffer resizes occur in this example):-
    /// 
    ///             Overlap      Pop(20)              Pop(80)            Pop(120)              Pop(180)
    ///    case 1   true         20 bytes return      80 bytes return    120 bytes return      180 bytes return
    ///    case 2   false        20 bytes return      80 bytes return    100 bytes return      100 bytes return
    ///    case 3   true         20 bytes return      80 bytes return    100 bytes return      0 bytes return
    /// 
    /// </remarks>
    public class RingBuffer
    {
        #region Properties
        /// <summary>
        /// Gets the allocated size of the buffer.
        /// </summary>
        public int BufSize
        {
            get { lock( m_lock ) { return m_nSize; } }
        }

        /// <summary>
        /// Gets the size of the queued data currently in the buffer.
        /// </summary>
        public int QueuedSize
        {
            // Example: size 100, read at 90, write at 10 gives 10-90+100 = 20 bytes queued.
            get
            {
                lock( m_lock )
                {
                    if( m_nWritePtr >= m_nReadPtr )
                        return ( m_nWritePtr - m_nReadPtr );
                    else
                        return ( m_nWritePtr - m_nReadPtr ) + m_nSize;
                }
            }
        }

        /// <summary>
        /// Gets the size of the free area in the buffer.
        /// </summary>
        public int FreeSize
        {
            // The minus one keeps the empty slot. A fresh buffer of 100 reports 99 free.
            get
            {
                lock( m_lock )
                {
                    if( m_nReadPtr > m_nWritePtr )
                        return ( m_nReadPtr - m_nWritePtr - 1 );
                    else
                        return ( m_nReadPtr - m_nWritePtr - 1 ) + m_nSize;
                }
            }
        }
        #endregion
        #region Data

        protected Object m_lock = new object();

        protected int m_nSize = 0;                      // Size of the allocated buffer
        protected byte[] m_buffer = new byte[0];        // Local copy of data
        protected int m_nReadPtr = 0;                   // Index into buffer where next read will occur
        protected int m_nWritePtr = 0;                  // Index into buffer where next write will occur
        protected bool m_fOverlap = false;              // Behaviour of buffer when full
        #endregion
        #region Operations
        /// <remarks>
        /// Create the buffer and initialise working variables.
        /// </remarks>
        public RingBuffer( int nSize, bool fOverlap = true )
        {
            lock( m_lock )
            {
                m_nSize = nSize;
                m_buffer = new byte[nSize];
                m_nReadPtr = m_nWritePtr = 0;
                m_fOverlap = fOverlap;
            }
        }

        /// <remarks>
        /// Attempt to read a requested number of bytes from the buffer.  Actual number read is returned.
        /// </remarks>
        public int Read( byte[] buf, int nBytes )
        {
            return Read(buf, nBytes, true);
        }

        /// <summary>
        /// With Purge false the bytes are copied but the read pointer stays, so the same data can
        /// be peeked again.
        /// </summary>
        public int Read( byte[] buf, int nBytes, bool Purge )
        {
            lock( m_lock )
            {
                // Maybe only return what we have left in the buffer
                nBytes = Math.Min( nBytes, QueuedSize );
                if( nBytes <= 0 )
                    return 0;

                // limit read till end of buffer
                int nFirst = Math.Min( m_nSize - m_nReadPtr, nBytes );
                if( nFirst > 0 )
                {
                    Array.Copy( m_buffer, m_nReadPtr, buf, 0, nFirst );
                    if (Purge)
                    {
                        m_nReadPtr += nFirst;
                        if (m_nReadPtr >= m_nSize)
                            m_nReadPtr = 0;
                    }
                }

                // now read rest from start
                int nSecond = nBytes - nFirst;
                if( nSecond > 0 )
                {
                    // The wrapped part is placed in buf right after the first part, so the output
                    // is contiguous.
                    Array.Copy( m_buffer, 0, buf, nFirst, nSecond );
                    if(Purge)
                        m_nReadPtr = nSecond;
                }
                // Rewinding on empty keeps later writes contiguous from index 0.
                if( QueuedSize == 0 )
                    m_nReadPtr = m_nWritePtr = 0;

                return nBytes;
            }
        }

        /// <summary>
        /// A negative count discards everything. Otherwise the count is clamped to QueuedSize.
        /// </summary>
        public void Purge( int nBytes )
        {
            lock( m_lock )
            {
                if (nBytes < 0)
                {
                    m_nReadPtr = m_nWritePtr = 0;
                    return;
                }

                nBytes = Math.Min(nBytes, QueuedSize);
                if( nBytes > 0 )
                {
                    int nFirst = Math.Min(m_nSize - m_nReadPtr, nBytes);
                    m_nReadPtr += nFirst;

                    int nSecond = nBytes - nFirst;
                    if (nSecond > 0)
                        m_nReadPtr = nSecond;

                    if (m_nReadPtr >= m_nSize)
                        m_nReadPtr = 0;
                }
            }
        }

        /// <summary>
        /// With overlap on, no FreeSize limit applies, so a write past free space overwrites unread
        /// data without moving the read pointer. It is capped at m_nSize either way.
        /// </summary>
        public int Write( byte[] buf, int nBytes )
        {
            lock( m_lock )
            {
                nBytes = m_fOverlap ? nBytes : Math.Min( nBytes, FreeSize );  // limit size on overlap flag
                nBytes = Math.Min( nBytes, m_nSize );
                int nGain = m_nSize - m_nWritePtr;        // limit write till end of buffer usable space
                int nFirst = Math.Min( nBytes, nGain );
                if( nFirst > 0 )
                {
                    Array.Copy( buf, 0, m_buffer, m_nWritePtr, nFirst );
                    m_nWritePtr += nFirst;
                    if( m_nWritePtr >= m_nSize )
                        m_nWritePtr = 0;
                }

                int nSecond = nBytes - nFirst;          // now store rest from start
                // Returns the number of bytes actually stored, which may be fewer than requested.
                if( nSecond <= 0 )
                    return nFirst;

                Array.Copy( buf, nFirst, m_buffer, 0, nSecond );
                m_nWritePtr = nSecond;
                return nBytes;
            }
        }


        /// <summary>
        /// Compacts queued data to index 0 of a new array. When shrinking, the bytes past nNewSize - 1
        /// are dropped.
        /// </summary>
        public bool AdjustBufferSize(int nNewSize)
        {
            lock ( m_lock)
            {
                if (nNewSize == m_nSize)
                    return true;

                byte[] tmpBuffer = new byte[nNewSize];
                int nSize = Math.Max(0, Math.Min(nNewSize - 1, QueuedSize));
                if(nSize > 0)
                {
                    int nLeft = m_nSize - m_nReadPtr;
                    int nFirst = Math.Min(nSize, nLeft);
                    if( nFirst > 0 )
                        Array.Copy(m_buffer, m_nReadPtr, tmpBuffer, 0, nFirst);

                    int nSecond = nSize - nFirst;
                    if (nSecond > 0)
                        Array.Copy(m_buffer, 0, tmpBuffer, nFirst, nSecond);
                }
                m_nReadPtr = 0;
                m_nWritePtr = nSize;
                // One slot is kept empty, so the write pointer only wraps to 0 for an empty array.
                if (m_nWritePtr >= nNewSize)
                    m_nWritePtr = 0;

                m_buffer = tmpBuffer;
                m_nSize = nNewSize;
                return true;
            }
        }

        #endregion
    }
}
