namespace ZentaVio
{
#pragma warning disable 1591


    using System;
    using System.Text;
    using System.Collections;

    /// <summary>
    /// 버퍼
    /// </summary>
#if DEF_SERIALIZE
    [Serializable]
#endif
    public class DJBuffer : DJDisposable, IEnumerable
    {
        /// <summary>
        /// 버퍼
        /// </summary>
        public byte[] Buffer;

        /// <summary>
        /// 인텍스
        /// </summary>
        public int Index;

        /// <summary>
        /// 오프셋
        /// </summary>
        public int Offset;

        /// <summary>
        /// 사이즈
        /// </summary>
        public int Size;

        /// <summary>
        /// 카운트
        /// </summary>
        public int Current;

        /// <summary>
        /// 연결된 BufferPool 포인트
        /// </summary>
        public DJBufferPool DJBufferPool;

        /// <summary>
        /// 연결된 BufferPools 포인트
        /// </summary>
        public DJBufferPools DJBufferPools;

        /// <summary>
        /// 연결된 BufferPool Recover
        /// </summary>        
        public override void DisposeManaged()
        {
            if(DJBufferPools != null)
                DJBufferPools.CheckInBuffer(this);
            else if (DJBufferPool != null)
                DJBufferPool.CheckInBuffer(this);

            base.DisposeManaged();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DJBuffer()
        {

        }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="buffer">DJBuffer</param>
        public DJBuffer(byte[] buffer)
        {
            Buffer  = buffer;
            Offset  = 0;
            Current = buffer.Length;
            Size    = buffer.Length;
        }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="djBuffer">DJBuffer</param>
        public DJBuffer(DJBuffer djBuffer)
        {
            Buffer  = djBuffer.Buffer;
            Offset  = djBuffer.Offset;
            Current = djBuffer.Current;
            Size    = djBuffer.Size;
            Index   = djBuffer.Index;
        }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="buffer">DJBuffer</param>
        /// <param name="offset">DJBuffer offset</param>
        /// <param name="count">DJBuffer count</param>
        public DJBuffer(byte[] buffer, int offset, int count)
        {
            Buffer  = buffer;
            Offset  = offset;
            Current = count;
            Size    = buffer.Length;
        }

        /// <summary>
        /// 생성자 초기화
        /// </summary>
        /// <param name="buffer">DJBuffer</param>
        /// <param name="offset">DJBuffer offset</param>
        /// <param name="count">DJBuffer count</param>        
        /// <param name="size">DJBuffer size</param>
        /// <param name="index">index</param>
        public DJBuffer(byte[] buffer, int offset, int count, int size, int index)
        {
            Buffer  = buffer;
            Offset  = offset;
            Current = count;
            Size    = size;
            Index   = index;
        }

        /// <summary>
        /// 위치의 바이트 가져오기
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>바이트</returns>
        public byte GetByte(int index)
        {
            byte ret = 0;

            if (Current > index)
                ret = Buffer[Offset + index];
    
            return ret;
        }

        /// <summary>
        /// 바이트 배열
        /// </summary>
        /// <returns>바이트 배열</returns>
        public byte[] GetByte()
        {
            byte[] ret = new byte[Current];
            System.Array.Copy(Buffer, Offset, ret, 0, Current);

            return ret;
        }

        /// <summary>
        /// 바이트 배열
        /// </summary>
        /// <param name="index">index</param>        
        /// <param name="length">length</param>        
        /// <returns>바이트 배열</returns>
        public byte[] GetByte(int index, int length)
        {
            byte[] ret = new byte[length];

            if (Current >= index + length)
                System.Array.Copy(Buffer, Offset + index, ret, 0, length);

            return ret;
        }
        
        /// <summary>
        /// 바이트 가져오기
        /// </summary>
        /// <param name="buffer">타겟 버퍼</param>
        /// <param name="offset">타겟 버퍼 offset</param>
        /// <param name="count">타겟 버퍼 count</param>
        /// <returns>카운트</returns>
        public int GetByte(byte[] buffer, int offset, int count)
        {
            count = Math.Min(count, Current);
            System.Array.Copy(Buffer, Offset, buffer, offset, count);

            return count;
        }

        /// <summary>
        /// GetEnumerator
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Current; i++)
                yield return Buffer[Offset + i];
        }

        /// <summary>
        /// 스트링으로 변환
        /// </summary>
        /// <param name="encoding">인코딩</param>
        /// <returns>스트링</returns>
        public string GetString(Encoding encoding)
        {
            return encoding.GetString(Buffer, Offset, Current);
        }

        /// <summary>
        /// 시크
        /// </summary>
        /// <param name="length">length</param>
        public void Seek(int length)
        {
            this.Offset += length;
        }

        /// <summary>
        /// 앞으로
        /// </summary>
        /// <param name="length">length</param>
        public void Forward(int length)
        {
            length = Math.Min(length, this.Current);
            this.Offset += length;
            this.Current -= length;
        }

        /// <summary>
        /// 뒤로
        /// </summary>
        /// <param name="length">length</param>
        public void Back(int length)
        {
            this.Offset -= length;
            this.Current += length;
        }
    }

#pragma warning restore 1591
}
