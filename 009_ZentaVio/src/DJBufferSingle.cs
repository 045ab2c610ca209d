namespace ZentaVio
{
#pragma warning disable 1591


    using System;
   
    /// <summary>
    /// 버퍼 싱글
    /// 테스트용이다.
    /// </summary>
#if DEF_SERIALIZE
    [Serializable]
#endif
    public class DJBufferSingle : IDJBufferPool
    {
        /// <summary>
        /// AutoAllocate
        /// </summary>
        public bool AutoAllocate { get; set; }

        /// <summary>
        /// 버퍼 갯수
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 버퍼 사이즈
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// 이름
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// 초기화
        /// </summary>
        /// <param name="count"></param>
        /// <param name="size"></param>
        /// <param name="autoAllocate"></param>
        public void Init(int count, int size, bool autoAllocate)
        {
            Count            = count;
            Size             = size;
            this.AutoAllocate = autoAllocate;
        }

        /// <summary>
        /// 버퍼 체크아웃
        /// </summary>
        /// <returns>버퍼 체크아웃</returns>
        public DJBuffer CheckOutBuffer()
        {
            DJBuffer ret = null;

            DJBuffer djBuffer = new DJBuffer();

            djBuffer.Buffer   = new byte[Size];
            djBuffer.Index    = 0;
            djBuffer.Offset   = 0;
            djBuffer.Size     = Size;

            ret = djBuffer;

            return ret;
        }

        /// <summary>
        /// 버퍼 체크아웃
        /// </summary>
        /// <param name="count"></param>
        public DJBuffer[] CheckOutBuffers(int count)
        {
            DJBuffer[] ret = new DJBuffer[count];
            for (int i = 0; i < count; i++)
            {
                DJBuffer djBuffer = new DJBuffer();              

                djBuffer.Buffer   = new byte[Size];
                djBuffer.Index    = 0;
                djBuffer.Offset   = 0;
                djBuffer.Size     = Size;

                ret[i] = djBuffer;
            }
            return ret;
        }

        /// <summary>
        /// 버퍼 체크인
        /// </summary>
        /// <param name="buffer"></param>
        public void CheckInBuffer(DJBuffer buffer)
        {
        }

        /// <summary>
        /// 버퍼 체크인
        /// </summary>
        /// <param name="buffers"></param>
        public void CheckInBuffers(DJBuffer[] buffers)
        {
        }

        /// <summary>
        /// DJBuffer 클리어하기
        /// </summary>
        /// <param name="djBuffer">DJBuffer</param>
        public void CleanBuffer(DJBuffer djBuffer)
        {  
             djBuffer.Current = 0;
  
                Array.Clear(djBuffer.Buffer, djBuffer.Offset, djBuffer.Size);               
        }

        private string m_name = string.Empty;
    }

#pragma warning restore 1591
}
