namespace ZentaVio
{
#pragma warning disable 1591


    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Text;
    using System.Collections;
    using System.Linq;

    /// <summary>
    /// 버퍼스트림 확장
    /// </summary>
#if DEF_SERIALIZE
    [Serializable]
#endif
    public class DJBufferStreamExt : DJDisposable, IEnumerable
    {
        /// <summary>
        /// 버퍼Pools
        /// </summary>
        public DJBufferPools BufferPools
        {
            get { return m_bufferPools; }
            set { m_bufferPools = value; }
        }

        /// <summary>
        /// djBuffes
        /// </summary>
        public List<DJBuffer> DJBuffes
        {
            get { return m_djBuffes.Values.ToList(); }
        }

        /// <summary>
        /// 데이터사이즈
        /// </summary>
        public int FillSize
        {
            get { return m_writeIndex - m_readIndex; }
        }
        
        /// <summary>
        /// Init
        /// </summary>
        /// <returns></returns>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Reset
        /// </summary>
        /// <returns></returns>
        public virtual void Reset()
        {
            Clean();
        }
            
        /// <summary>
        /// 클린
        /// </summary>
        public void Clean()
        {
            foreach (KeyValuePair<int, DJBuffer> pair in m_djBuffes)
                pair.Value.Current = 0;

            m_freeSize       = m_size;
            m_readIndex      = 0;
            m_readBufferIndex     = 0;
            m_readBufferPosition = 0;
            m_writeIndex      = 0;
            m_writeBufferIndex    = 0;
            m_writeBufferPosition = 0;                            
        }

        /// <summary>
        /// DisposeManaged
        /// </summary>
        public override void DisposeManaged()
        {
            Clean();

            m_bufferPools.CheckInBuffer(m_encodingDJBuffer);
            m_bufferPools.CheckInBuffers(m_djBuffes.Values.ToList());
            m_djBuffes.Clear();

            base.DisposeManaged();
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="encoding">인코딩</param>
        /// <param name="mesg">메시지</param>
        /// <returns>0: 실패</returns>
        public int Write(Encoding encoding, string mesg)
        {
            int ret = 0;
            int readOffset = 0;
            int count = mesg.Length;

			int encodingSize = 1024 * 1024 * 5;

			// 인코딩 버퍼 할당
			if (CheckEncodingBuffer(encodingSize) > 0)
			{
                    int encodingCount = m_encodingDJBuffer.Size / 4;
                    while (count > 0)
                    {
                        byte[] outBuffer = m_encodingDJBuffer.Buffer;
                        int outOffset    = m_encodingDJBuffer.Offset;
                        int inCount      = Math.Min(encodingCount, count);
                        if (inCount < count && inCount > 1 && char.IsHighSurrogate(mesg[readOffset + inCount - 1]))
                            inCount--;
                        int outCount     = encoding.GetBytes(mesg, readOffset, inCount, outBuffer, outOffset);

                        if (Write(outBuffer, outOffset, outCount) == 0)
                            return 0;
                        readOffset += inCount;

                        count -= inCount;
                    }
                    
				m_encodingDJBuffer.Current = 0;
                ret = 1;
			}

			return ret;
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="djBuffer">버퍼</param>
        /// <returns>0: 실패</returns>
        public int Write(DJBuffer djBuffer)
        {
            return Write(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="bufferStream">버퍼스트림</param>
        /// <returns>0: 실패</returns>
        public int Write(DJBufferStreamExt bufferStream)
        {
            int ret = 1;

            bufferStream.GetBuffers((sourceBuffer, sourceOffset, sourceCount) =>
            {
                if (Write(sourceBuffer, sourceOffset, sourceCount) == 0)
                    ret = 0;
                return 1;
            });

            return ret;
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="bufferStream">버퍼스트림</param>
        /// <returns>0: 실패</returns>
        public int Write(DJBufferStream bufferStream)
        {
            int ret = 1;

            bufferStream.GetBuffers((sourceBuffer, sourceOffset, sourceCount) =>
            {
                if (Write(sourceBuffer, sourceOffset, sourceCount) == 0)
                    ret = 0;
                return 1;
            });

            return ret;
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="stream">메모리스트림</param>
        /// <returns>0: 실패</returns>
        public int Write(MemoryStream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            byte[] buffer = stream.GetBuffer();
            int offset = 0;
            int count = (int)stream.Length;
            return Write(buffer, offset, count);
        }

        /// <summary>
        /// 쓰기
        /// </summary>
        /// <param name="buffer">버퍼</param>
        /// <param name="offset">버퍼 시작 인덱스</param>
        /// <param name="count">쓰기 사이즈</param>
        /// <returns>0: 실패</returns>
        public int Write(byte[] buffer, int offset, int count)
        {
            int ret = 1;

            if (CheckAndAllocateBuffer(count) > 0)
            {
                int startIndex     = m_writeBufferIndex;
                int endIndex      = m_djBuffes.Count - 1;
                int startPosition = m_writeBufferPosition;

                for (int i = startIndex; i <= endIndex; i++)
                {
                    if (count <= 0)
                        break;

                    DJBuffer djBuffer = m_djBuffes[i];

                    int dataIndex = (i == startIndex) ? startPosition : 0;

                    byte[] writeBuffer = djBuffer.Buffer;
                    int writeOffset    = djBuffer.Offset + dataIndex;
                    int writeCount     = Math.Min(djBuffer.Size - dataIndex, count);

                    // 디버깅
                    if((writeCount == 0 && i != startIndex) ||
                        (writeCount == 0 && startIndex == endIndex))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("DJBufferStream::Write Error \r\n");

                        sb.AppendFormat("(m_freeSize:{0})", m_freeSize);
                        sb.AppendFormat("(m_size:{0})", m_size);
                        sb.AppendFormat("(m_writeIndex:{0})\r\n", m_writeIndex);

                        sb.AppendFormat("(djBuffersIndex:{0})", m_writeBufferIndex);
                        sb.AppendFormat("(djBuffersPosition:{0})", m_writeBufferPosition);
                        sb.AppendFormat("(dataIndex:{0})\r\n", dataIndex);

                        sb.AppendFormat("(offset:{0})", offset);
                        sb.AppendFormat("(count:{0})\r\n", count);

                        sb.AppendFormat("(djBuffer.Offset:{0})", djBuffer.Offset);
                        sb.AppendFormat("(djBuffer.Current:{0})", djBuffer.Current);
                        sb.AppendFormat("(djBuffer.Size:{0})\r\n", djBuffer.Size);

                        sb.AppendFormat("(writeOffset:{0})\r\n", writeOffset);
                        FenroDex.Log(sb);

                        ret = 0;

                        break;
                    }

                    FenroDex.BytesCopy(buffer, offset, writeBuffer, writeOffset, writeCount);                    

                    djBuffer.Current   += writeCount;
                    offset             += writeCount;
                    count              -= writeCount;
                    m_writeIndex       += writeCount;
                    m_writeBufferIndex        = i;  
                    m_writeBufferPosition     = dataIndex + writeCount;
                    m_freeSize         = m_size - m_writeIndex;
                }
            }
            else
            {
                ret = 0;
            }

            return ret;
        }

        /// <summary>
        /// ReadAll
        /// </summary>
        /// <returns>읽기 데이타</returns>
        public byte[] ReadAll()
        {
            byte[] buffer = new byte[FillSize];

            Read(buffer, 0, FillSize);

            return buffer;
        }

        /// <summary>
        /// Read
        /// </summary>
        /// <returns>읽기 데이타</returns>
        public int Read(DJBuffer djBuffer)
        {
            int offset = djBuffer.Offset + djBuffer.Current;
            int count = djBuffer.Size - djBuffer.Current;
            return Read(djBuffer.Buffer, offset, count);
        }

        /// <summary>
        /// 읽기
        /// </summary>
        /// <param name="buffer">버퍼</param>
        /// <param name="offset">버퍼 시작 인덱스</param>
        /// <param name="count">읽기 사이즈</param>
        /// <returns></returns>
        public int Read(byte[] buffer, int offset, int count)
        {
            int readResult = 0;
            int readTotal  = 0;

            int startIndex     = m_readBufferIndex;
            int endIndex       = m_writeBufferIndex;
            int startPosition  = m_readBufferPosition;
 
            for (int i = startIndex; i <= endIndex; i++)
            {
                if (count <= 0)
                    break;

                DJBuffer djBuffer  = m_djBuffes[i];

                int dataIndex      = (i == startIndex) ? startPosition : 0;

                byte[] readBuffer  = djBuffer.Buffer;
                int readOffset     = djBuffer.Offset + dataIndex;
                int readCount      = Math.Min(djBuffer.Current, count);                

                if ((readCount == 0 && i != startIndex)  ||
                    (readCount == 0 && startIndex == endIndex))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJBufferStream::Read Error \r\n");                    

                    sb.AppendFormat("(m_freeSize:{0})", m_freeSize);
                    sb.AppendFormat("(m_size:{0})", m_size);
                    sb.AppendFormat("(m_readIndex:{0})\r\n", m_readIndex);

                    sb.AppendFormat("(djBuffersIndex:{0})", m_readBufferIndex);
                    sb.AppendFormat("(djBuffersPosition:{0})", m_readBufferPosition);
                    sb.AppendFormat("(dataIndex:{0})\r\n", dataIndex);

                    sb.AppendFormat("(offset:{0})", offset);
                    sb.AppendFormat("(count:{0})\r\n", count);

                    sb.AppendFormat("(djBuffer.Offset:{0})", djBuffer.Offset);
                    sb.AppendFormat("(djBuffer.Current:{0})", djBuffer.Current);
                    sb.AppendFormat("(djBuffer.Size:{0})\r\n", djBuffer.Size);

                    sb.AppendFormat("(readOffset:{0})\r\n", readOffset);                    
                    FenroDex.Log(sb);

                    readResult = 0;

                    break;
                }

                FenroDex.BytesCopy(readBuffer, readOffset, buffer, offset, readCount);    

                djBuffer.Current -= readCount;
                offset           += readCount;
                count            -= readCount;
                m_readIndex      += readCount;
                m_readBufferIndex      = i;
                m_readBufferPosition   = dataIndex + readCount;
                readTotal        += readCount;
            }

            if (readTotal > 0 && m_readIndex == m_writeIndex)
                Clean();

            readResult = readTotal;

            return readResult;
        }
        
        /// <summary>
        /// GetAll
        /// </summary>
        /// <returns>읽기 데이타</returns>
        public byte[] GetAll()
        {
            byte[] buffer = new byte[FillSize];

            Get(buffer, 0, FillSize);

            return buffer;
        }

        /// <summary>
        /// Get
        /// </summary>
        /// <returns>읽기 성공 사이즈</returns>
        public int Get(DJBuffer djBuffer)
        {
            int readOffset = djBuffer.Offset + djBuffer.Current;
            int readCount = djBuffer.Size - djBuffer.Current;
            return Get(djBuffer.Buffer, readOffset, readCount);
        }

        /// <summary>
        /// 읽기
        /// </summary>
        /// <param name="buffer">버퍼</param>
        /// <param name="offset">버퍼 시작 인덱스</param>
        /// <param name="count">읽기 사이즈</param>
        /// <returns></returns>
        public int Get(byte[] buffer, int offset, int count)
        {
            int readResult = 0;
            int readTotal  = 0;

            int startIndex     = m_readBufferIndex;
            int endIndex       = m_writeBufferIndex;
            int startPosition  = m_readBufferPosition;

            for (int i = startIndex; i <= endIndex; i++)
            {
                if (count <= 0)
                    break;

                DJBuffer djBuffer  = m_djBuffes[i];

                int dataIndex      = (i == startIndex) ? startPosition : 0;
                byte[] readBuffer  = djBuffer.Buffer;
                int readOffset     = djBuffer.Offset + dataIndex;
                int readCount      = Math.Min(djBuffer.Current, count);
                FenroDex.BytesCopy(readBuffer, readOffset, buffer, offset, readCount);

                offset    += readCount;
                count     -= readCount;                
                readTotal += readCount;
            }

            readResult = readTotal;

            return readResult;
        }

        /// <summary>
        /// GetEnumerator
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        { 
           int readTotal = 0;
           int count = m_writeIndex - m_readIndex;

           int startIndex     = m_readBufferIndex;
           int endIndex       = m_writeBufferIndex;
           int startPosition  = m_readBufferPosition;

           for (int i = startIndex; i <= endIndex; i++)
            {
                if (count <= 0)
                    break;

                DJBuffer djBuffer  = m_djBuffes[i];

                int dataIndex      = (i == startIndex) ? startPosition : 0;

                byte[] readBuffer  = djBuffer.Buffer;
                int readOffset     = djBuffer.Offset + dataIndex;
                int readCount      = Math.Min(djBuffer.Current, count);
                for (int j = 0; j < readCount; j++)
                    yield return readBuffer[readOffset + j];
                                
                count     -= readCount;
                readTotal += readCount; 
            }
        }

        /// <summary>
        /// GetBuffers
        /// </summary>
        /// <param name="splitBufferCallback"></param>
        /// <returns></returns>
        public int GetBuffers(FenroDex.SplitBufferCallback splitBufferCallback)
        {
            int ret = 0;

            int readTotal  = 0;
            int count      = m_writeIndex - m_readIndex;

            int startIndex    = m_readBufferIndex;
            int endIndex      = m_writeBufferIndex;
            int startPosition = m_readBufferPosition;

            for (int i = startIndex; i <= endIndex; i++)
            {
                if (count <= 0)
                    break;

                DJBuffer djBuffer  = m_djBuffes[i];

                int dataIndex      = (i == startIndex) ? startPosition : 0;

                byte[] readBuffer  = djBuffer.Buffer;
                int readOffset     = djBuffer.Offset + dataIndex;
                int readCount      = Math.Min(djBuffer.Current, count);

                splitBufferCallback(readBuffer, readOffset, readCount);

                count     -= readCount;
                readTotal += readCount;
            }

            ret = readTotal;

            return ret;
        }
        
        /// <summary>
        /// 할당
        /// </summary>
        /// <param name="size">사이즈</param>
        /// <returns>0: 실패</returns>
        // 쓸 수 있는 사이즈보다 크면 새로운 DJBuffer를 체크아웃해감   	
        private int CheckAndAllocateBuffer(int size)
        {
            int ret = 1;

            if (size > m_freeSize)
            {
                int addSize = size - m_freeSize;
                DJBuffer djBuffer = m_bufferPools.CheckOutBuffer(addSize);
                if (djBuffer != null)
                {
                    m_djBuffes[m_djBuffes.Count] = djBuffer;
                    m_freeSize += djBuffer.Size;
                    m_size += djBuffer.Size;
                }
                else
                {
                    ret = 0;
                }
            }

            return ret;
        }

        /// <summary>
        /// 인코딩 버퍼 체크
        /// </summary>
        /// <param name="size">사이즈</param>
        /// <returns>0: 실패</returns>
        // 인코딩용 버퍼를 체크아웃해감   
        private int CheckEncodingBuffer(int size)
        {
			int ret = 0;
			if (m_encodingDJBuffer == null) // 초기화
			{
				m_encodingDJBuffer = m_bufferPools.CheckOutBuffer(size);
			}
			else
			{
				if (m_encodingDJBuffer.Size < size) // 예상보다 큰 인코딩둘어옴           
				{
					m_bufferPools.CheckInBuffer(m_encodingDJBuffer);
					m_encodingDJBuffer = m_bufferPools.CheckOutBuffer(size);
				}
			}

			if (m_encodingDJBuffer != null)
				ret = m_encodingDJBuffer.Size;

            return ret;
        }

        private DJBuffer m_encodingDJBuffer = null;
        private int m_size;
        private int m_freeSize;
        private int m_readIndex;
        private int m_readBufferIndex;
        private int m_readBufferPosition;
        private int m_writeIndex;
        private int m_writeBufferIndex;
        private int m_writeBufferPosition;

        private Dictionary<int, DJBuffer> m_djBuffes = new Dictionary<int, DJBuffer>();

        private DJBufferPools m_bufferPools;
    }

#pragma warning restore 1591
}
