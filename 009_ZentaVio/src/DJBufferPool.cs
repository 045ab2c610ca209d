namespace ZentaVio
{
#pragma warning disable 1591


    using System;
    using System.Text;
    using System.Collections.Generic;

    /// <summary>
    /// 버퍼 풀 인터페이스
    /// </summary>
    public interface IDJBufferPool
    {
        /// <summary>
        /// AutoAllocate
        /// </summary>
        bool AutoAllocate { get; set; }

        /// <summary>
        /// 버퍼 갯수
        /// </summary>
        int Count { get; set; }

        /// <summary>
        /// 버퍼 사이즈
        /// </summary>
        int Size { get; set; }

        /// <summary>
        /// 이름
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 초기화
        /// </summary>
        /// <param name="count">갯수</param>
        /// <param name="size">사이즈</param>
        /// <param name="autoAllocate">AutoAllocate</param>
        void Init(int count, int size, bool autoAllocate);

        /// <summary>
        /// 버퍼 체크아웃
        /// </summary>
        /// <returns>버퍼 체크아웃</returns>
        DJBuffer CheckOutBuffer();
        
        /// <summary>
        /// 버퍼 체크아웃
        /// </summary>
        /// <param name="count">버퍼갯수</param>
        /// <returns></returns>
        DJBuffer[] CheckOutBuffers(int count);

        /// <summary>
        /// 버퍼 체크인
        /// </summary>
        /// <param name="buffer">DJBuffer</param>
        void CheckInBuffer(DJBuffer buffer);

        /// <summary>
        /// 버퍼 체크인
        /// </summary>
        /// <param name="buffers">DJBuffer배열</param>
        void CheckInBuffers(DJBuffer[] buffers);

        /// <summary>
        /// DJBuffer 클리어하기
        /// </summary>
        /// <param name="djBuffer">DJBuffer</param>
        void CleanBuffer(DJBuffer djBuffer);
    }

    /// <summary>
    /// 버퍼 풀
    /// </summary>
#if DEF_SERIALIZE
    [Serializable]
#endif
    public class DJBufferPool : IDJBufferPool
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

            Allocate();
        }

        /// <summary>
        /// 버퍼 체크아웃
        /// </summary>
        /// <returns>버퍼 체크아웃</returns>
        public DJBuffer CheckOutBuffer()
        {
            DJBuffer ret = null;

            lock (m_freeBuffers)
            {
                if (m_freeBuffers.Count == 0 && this.AutoAllocate)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJBufferPool::CheckOutBuffer Error (Name:{0})(Count:{1})(Size:{2})(ByteListCount:{3})(FreeBufferCount:{4})", m_name, Count.ToString(), Size.ToString(), m_bytesList.Count.ToString(), m_freeBuffers.Count.ToString());
                    FenroDex.Log(sb);

                    Allocate();
                }

                if (m_freeBuffers.Count > 0)
                {
                    DJBuffer buffer = m_freeBuffers.Pop();
                    CleanBuffer(buffer);
                    ret = buffer;
                }
            }

            return ret;
        }

        /// <summary>
        /// 버퍼 체크아웃
        /// </summary>
        /// <param name="count"></param>
        public DJBuffer[] CheckOutBuffers(int count)
        {
            DJBuffer[] ret = null;
            lock (m_freeBuffers)
            {
                if (m_freeBuffers.Count < count && this.AutoAllocate)
                {
                    while (m_freeBuffers.Count < count)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("DJBufferPool::CheckOutBuffers Error (Name:{0})(Count:{1})(Size:{2})(ByteListCount:{3})(FreeBufferCount:{4})({5})", m_name, Count.ToString(), Size.ToString(), m_bytesList.Count.ToString(), m_freeBuffers.Count.ToString(), count.ToString());
                        FenroDex.Log(sb);

                        Allocate();
                    }
                }

                if (m_freeBuffers.Count >= count)
                {
                    ret = new DJBuffer[count];
                    for (int i = 0; i < count; i++)
                    {
                        DJBuffer buffer = m_freeBuffers.Pop();
                        CleanBuffer(buffer);
                        ret[i] = buffer;
                    }
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("DJBufferPool::CheckOutBuffers Error 2 (Name:{0})(Count:{1})(Size:{2})(ByteListCount:{3})(FreeBufferCount:{4})({5})", m_name, Count.ToString(), Size.ToString(), m_bytesList.Count.ToString(), m_freeBuffers.Count.ToString(), count.ToString());
                    FenroDex.Log(sb);
                }

            }
            return ret;
        }

        /// <summary>
        /// 버퍼 체크인
        /// </summary>
        /// <param name="buffer"></param>
        public void CheckInBuffer(DJBuffer buffer)
        {
            lock (m_freeBuffers)
            {
                m_freeBuffers.Push(buffer);
            }
        }

        /// <summary>
        /// 버퍼 체크인
        /// </summary>
        /// <param name="buffers"></param>
        public void CheckInBuffers(DJBuffer[] buffers)
        {
            lock (m_freeBuffers)
            {
                for (int i = 0; i < buffers.Length; i++)
                {
                    m_freeBuffers.Push(buffers[i]);
                }
            }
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

        /// <summary>
        /// 할당
        /// </summary>
        private void Allocate()
        {            
            byte[] byteArr = new byte[Count * Size];

            lock (m_freeBuffers)
            {
                for (int i = (Count - 1); i >= 0; i--)
                {
                    int index      = i;
                    DJBuffer buffer = new DJBuffer();
                    buffer.Buffer = byteArr;
                    buffer.Index  = index;
                    buffer.Offset = index * Size;
                    buffer.Size   = Size;
                    m_freeBuffers.Push(buffer);
                }

                m_bytesList.Add(byteArr);

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJBufferPool::Allocate OK (Name:{0})(Count:{1})(Size:{2})(ByteListCount:{3})(FreeBufferCount:{4})", m_name, Count.ToString(), Size.ToString(), m_bytesList.Count.ToString(), m_freeBuffers.Count.ToString());
                FenroDex.Log(sb);
            }
        }
        
        private Stack<DJBuffer> m_freeBuffers   = new Stack<DJBuffer>();
        private List<byte[]> m_bytesList = new List<byte[]>();
        private string m_name = string.Empty;
    }

#pragma warning restore 1591
}
