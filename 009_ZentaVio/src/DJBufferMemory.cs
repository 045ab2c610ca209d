/*
 * Holds a variable-length byte stream as an ordered list of fixed-size DJBuffer fragments checked
 * out from BufferPool. Writes first go through CheckAllocateBuffer, which checks out enough extra
 * fragments to hold the data. StartFillBuffer and FillBuffer then copy the data into successive
 * fragments, advancing each fragment's Current, the shared CurrentBufferIndex and TotalSize. Reads
 * walk fragments 0 through CurrentBufferIndex, either joining them into one array (GetByte) or
 * handing each one to a callback (GetBuffers). ResetBuffer keeps the fragments but cleans them for
 * reuse, while CleanBuffers hands them all back to the pool; BufferPool must be set before any
 * write or cleanup.
 */
using System;
using System.Collections.Generic;

namespace ZentaVio
{
    /// <summary>
    /// 可动态扩展的缓存区的数据结构，
    /// 原始使用场景为系统在解析从网络端传来的TCP数据流，动态保存IDJBuffer集合
    /// </summary>
    public class DJBufferMemory : DJDisposable
    {
        /// <summary>
        /// Count of bytes written across all fragments; StartFillBuffer adds to it, SeekLeft
        /// subtracts from it, and GetByte sizes its result from it.
        /// </summary>
        public int TotalSize
        {
            get;
            set;
        }

        public IDJBufferPool BufferPool
        {
            get;
            set;
        }

        /// <summary>
        /// Index of the last fragment holding written data, or -1 when nothing is written;
        /// fragments after it are allocated but empty spare capacity.
        /// </summary>
        public int CurrentBufferIndex
        {
            get
            {
                return m_currentBufferIndex;
            }

            set
            {
                m_currentBufferIndex = value;
            }
        }

        public List<DJBuffer> BufferList
        {
            get
            {
                return m_bufferList;
            }
        }

        /// <summary>
        /// Hands every fragment back to the pool before the base disposal runs.
        /// </summary>
        public override void DisposeManaged()
        {
            CleanBuffers();
            base.DisposeManaged();
        }

        /// <summary>
        /// 将数据写入缓存集合
        /// 该集合先将之前填充的缓存清空
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public int SetByte(byte[] buffer, int offset, int count)
        {
            int rtn = 0;
            // Cleaning first makes the new data replace the old content, and the fill starts at
            // fragment 0 instead of after the last written fragment; the method returns 0 only
            // when the pool cannot supply fragments.
            ResetBuffer();
            if (CheckAllocateBuffer(count) > 0)
            {
                int startIndex = 0;
                StartFillBuffer(startIndex, buffer, offset, count);
                rtn = 1;
            }
            return rtn;
        }

        /// <summary>
        /// 将一块缓冲区数据填充进多个碎片Buffer
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public int AppendByte(byte[] buffer, int offset, int count)
        {
            int rtn = 0;
            if (CheckAllocateBuffer(count) > 0)
            {
                // An index of -1 means nothing has been written yet, so filling starts at fragment
                // 0; otherwise it continues in the partly filled current fragment.
                CurrentBufferIndex = CurrentBufferIndex ==
                                     -1 ? 0 : CurrentBufferIndex;
                int startIndex = CurrentBufferIndex;
                StartFillBuffer(startIndex, buffer, offset, count);
                rtn = 1;
            }
            return rtn;
        }

        /// <summary>
        /// 从BufferPool检出新的buffer追加到BufferList，
        /// 并将一块缓存数据填充进去
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public int AppendBuffer(byte[] buffer, int offset, int count)
        {
            int rtn = 0;
            // Checks out count / Size + 1 fragments; with Size 1024, 2500 bytes gives 3 fragments
            // and 2048 bytes also gives 3.
            int bufferNums = count / BufferPool.Size + 1;
            DJBuffer[] buffers = BufferPool.CheckOutBuffers(bufferNums);
            if (buffers != null)
            {
                m_bufferList.AddRange(buffers);
                // Filling starts at the fragment right after the current one, so free space left
                // in the current fragment is skipped; that fragment can be an older spare rather
                // than one just added.
                CurrentBufferIndex++;
                int startIndex = CurrentBufferIndex;
                StartFillBuffer(startIndex,
                                buffer, offset, count);
                rtn = 1;
            }
            return rtn;
        }

        /// <summary>
        /// 将缓存集合中的数据拷贝成一块连续的内存数据块，以byte数组形式返回
        /// </summary>
        /// <returns></returns>
        public byte[] GetByte()
        {
            // Each fragment contributes its Current bytes, read from its own Offset, in list
            // order, so the data comes out contiguous in the order it was written.
            byte[] buffer = new byte[TotalSize];
            int offset = 0;
            for (int i = 0; i <= CurrentBufferIndex; i++)
            {
                DJBuffer djbuffer = m_bufferList[i];
                Array.Copy(djbuffer.Buffer, djbuffer.Offset,
                    buffer, offset, djbuffer.Current);
                offset += djbuffer.Current;
            }
            return buffer;
        }

        /// <summary>
        /// 将缓存集合中的数据按碎片拆分输出
        /// </summary>
        /// <param name="splitBufferCallback"></param>
        public void GetBuffers(FenroDex.SplitBufferCallback
                                               splitBufferCallback)
        {
            // The callback receives each fragment's backing array, offset and filled length
            // directly, without copying.
            for (int i = 0; i <= CurrentBufferIndex; i++)
            {
                DJBuffer djBuffer = m_bufferList[i];
                splitBufferCallback(djBuffer.Buffer, djBuffer.Offset,
                    djBuffer.Current);
            }
        }

        /// <summary>
        /// 从尾部回退指定字节数
        /// 回退后不再占用数据的buffer可以被后续填充重新使用
        /// </summary>
        /// <param name="size"></param>
        public void SeekLeft(int size)
        {
            // Does nothing when size is larger than TotalSize.
            if (!(TotalSize < size))
            {
                TotalSize -= size;
                // Trims from the last written fragment backwards. Example: fragments holding 1024,
                // 1024 and 300 bytes with index 2, SeekLeft(500): fragment 2 drops to 0 with 200
                // bytes still to remove, so the index moves to 1; fragment 1 drops to 824 and
                // stays current.
                for (int i = CurrentBufferIndex; i >= 0; i--)
                {
                    DJBuffer buffer = m_bufferList[i];
                    int seekSize = Math.Min(buffer.Current, size);
                    buffer.Current -= seekSize;
                    size -= seekSize;
                    if (buffer.Current > 0)
                    {
                        CurrentBufferIndex = i;
                        break;
                    }
                    else
                    {
                        // Removal ended exactly on a fragment boundary, so the previous fragment
                        // becomes current; SeekLeft(300) in the example above moves the index to 1
                        // and leaves fragment 1 untouched.
                        if (size == 0)
                        {
                            CurrentBufferIndex = i - 1;
                            break;
                        }
                        else if (size > 0)
                        {
                            CurrentBufferIndex = i - 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检查剩余的缓存空间是否足够容纳count字节，
        /// 不够则从BufferPool检出新的buffer
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private int CheckAllocateBuffer(int count)
        {
            // Free space is every fragment after the current one counted at full pool Size, plus
            // the unused tail of the current fragment; the method returns 1 when that is enough or
            // more fragments were checked out, and 0 when the pool returns null.
            int rtn = 1;
            DJBuffer buffer = null;
            int validSize = (m_bufferList.Count -
                (CurrentBufferIndex + 1)) * BufferPool.Size;

            if (!(CurrentBufferIndex < 0))
            {
                buffer = m_bufferList[CurrentBufferIndex];
                validSize += buffer.Size - buffer.Current;
            }

            if (count > validSize)
            {
                // Example: 3000 bytes needed, 700 bytes free and Size 1024 gives 2300 / 1024 + 1 =
                // 3 new fragments.
                int bufferNums = (count - validSize)
                    / BufferPool.Size + 1;
                DJBuffer[] buffers = BufferPool.CheckOutBuffers(bufferNums);
                if (buffers != null)
                {
                    m_bufferList.AddRange(buffers);
                }
                else
                {
                    rtn = 0;
                }
            }
            return rtn;
        }

        /// <summary>
        /// 将一块需要拷贝的内存开始向DJBuffer填充数据
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        private void StartFillBuffer(int startIndex, byte[] buffer,
            int offset, int count)
        {
            int size = 0;
            DJBuffer bufferTemp = null;
            // CurrentBufferIndex is set to each fragment as it is filled, so afterwards it points
            // at the last fragment that received data; the loop stops as soon as count reaches 0.
            for (int i = startIndex; i < m_bufferList.Count; i++)
            {
                CurrentBufferIndex = i;
                bufferTemp = m_bufferList[i];
                size = FillBuffer(bufferTemp, buffer, offset, count);
                bufferTemp.Current += size;
                offset += size;
                count -= size;
                TotalSize += size;
                if (!(count > 0))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 对一块DJBuffer进行数据填充
        /// </summary>
        /// <param name="fillBuffer"></param>
        /// <param name="sourceBuffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private int FillBuffer(DJBuffer fillBuffer,
            byte[] sourceBuffer, int offset, int count)
        {
            // Copies as much as fits after the fragment's Current position, inside its region of
            // the backing array that starts at Offset, and returns the number of bytes copied; the
            // caller advances Current by that number.
            int size = fillBuffer.Size - fillBuffer.Current;
            size = Math.Min(size, count);
            Array.Copy(sourceBuffer, offset,
                fillBuffer.Buffer, fillBuffer.Offset +
                fillBuffer.Current, size);
            return size;
        }

        /// <summary>
        /// 重设缓存的状态，已分配的buffer数据都还存在
        /// 缓存集合数据容量归置为0，当前用于填充的buffer设置到起始位置
        /// </summary>
        public void ResetBuffer()
        {
            // The pool cleans each fragment, but the fragment stays in the list for reuse; only
            // CleanBuffers hands fragments back.
            for (int i = 0;i<m_bufferList.Count;i++)
            {
                BufferPool.CleanBuffer(m_bufferList[i]);
            }
            TotalSize = 0;
            CurrentBufferIndex = -1;
        }

        /// <summary>
        /// 清理所有的buffer,内存
        /// </summary>
        public void CleanBuffers()
        {
            // After this the list is empty, so the next write checks out fresh fragments from the
            // pool.
            BufferPool.CheckInBuffers(m_bufferList.ToArray());
            m_bufferList.Clear();
            CurrentBufferIndex = -1;
            TotalSize = 0;
        }

        /// <summary>
        /// Written data sits in indices 0 to CurrentBufferIndex; later entries are spare capacity.
        /// </summary>
        private List<DJBuffer> m_bufferList = new List<DJBuffer>();
        private int m_currentBufferIndex = -1;
    }
}
