/*
 * Stores a byte stream in a growing list of equal-size blocks checked out from a pool, using two
 * running positions: bytes are appended at the write position and consumed from the read position,
 * and a position p maps to block p / block size at offset p % block size. Write grows the block
 * list before copying, and Read copies bytes out and resets the stream once it is drained. Get,
 * GetBuffers and the enumerator walk the same bytes without moving the read position. Each block's
 * Current counts its bytes not yet read. The pool must be assigned before writing, and Init must
 * run before writing strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace ZentaVio
{
    /// <summary>
    /// 缓冲流
    /// </summary>
	public class DJBufferStream:DJDisposable,System.Collections.IEnumerable
	{
        /// <summary>
        /// Source of the storage blocks and of the scratch block used for string encoding; its Size
        /// is the block size.
        /// </summary>
        IDJBufferPool m_bufferPool;
        /// <summary>
        /// Scratch block that Write(Encoding, string) encodes each chunk into before copying it
        /// into the stream; Init checks it out.
        /// </summary>
        DJBuffer m_encodingDJBuffer;
        /// <summary>
        /// Cached block size from the pool, used as the divisor in every position-to-block mapping.
        /// </summary>
        int m_bufferSize;
        /// <summary>
        /// Total bytes across all checked-out blocks; CheckAndAllocateBuffer grows it, and Clean
        /// does not reduce it.
        /// </summary>
        int m_size;
        /// <summary>
        /// Allocated bytes past the write position; after each copy pass it is recomputed as m_size
        /// minus m_writeIndex.
        /// </summary>
        int m_freeSize;
        /// <summary>
        /// Read and write positions run across the whole block list; unread data lies between them,
        /// and both return to zero when the stream is drained or cleaned.
        /// </summary>
        int m_readIndex;
        int m_writeIndex;

        public IDJBufferPool BufferPool
        {
            get
            {
                return this.m_bufferPool;
            }
            set
            {
                // Setting the pool also caches its block size, and Write divides by that size, so
                // the pool must be set before the first write.
                this.m_bufferPool = value;
                this.m_bufferSize = this.m_bufferPool.Size;
            }
        }

        List<DJBuffer> m_djBuffes = new List<DJBuffer>();
        public List<DJBuffer> DJBuffes
        {
            get
            {
                return this.m_djBuffes;
            }
        }

        public int BlockSize
        {
            get
            {
                return this.m_bufferPool.Size;
            }
        }

        public int FillSize
        {
            get
            {
                return (m_writeIndex - m_readIndex);
            }
        }

        public int FreeSize
        {
            get
            {
                return this.m_freeSize;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void Init()
        {
            // The guard keeps repeated Init calls from checking out a second scratch block.
            if (this.m_encodingDJBuffer == null)
            {
                this.m_encodingDJBuffer = this.m_bufferPool.CheckOutBuffer();
            }
        }

        public virtual void Reset()
        {
            this.Clean();
        }

        public void Clean()
        {
            // Blocks stay checked out; only their counts and the positions are reset, so later
            // writes reuse the same space.
            foreach (DJBuffer djBuffer in this.m_djBuffes)
            {
                djBuffer.Current = 0;
            }

            this.m_freeSize = this.m_size;
            this.m_readIndex = 0;
            this.m_writeIndex = 0;
        }

        public override void DisposeManaged()
        {
            this.Clean();
            // Hands back the scratch block and every storage block, then empties the list.
            this.m_bufferPool.CheckInBuffer(this.m_encodingDJBuffer);
            this.m_bufferPool.CheckInBuffers(this.m_djBuffes.ToArray());
            this.m_djBuffes.Clear();
            base.DisposeManaged();
        }

        /// <summary>
        /// 写数据
        /// </summary>
        public int Write(DJBuffer djBuffer)
        {
            return Write(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current);
        }

        /// <summary>
        /// 写数据
        /// </summary>
        public int Write(byte[] buffer, int offset, int count)
        {
            int retValue = DJConstant.RET_OK;
            // Grows the block list first so the copy loop below stays within allocated blocks; if
            // the pool cannot supply blocks, nothing is written and RET_ERROR is returned.
            if (CheckAndAllocateBuffer(count) > DJConstant.RET_ERROR)
            {
                StringBuilder retMesg = new StringBuilder();

                int djBuffersIndex;
                int dataIndex;
                DJBuffer djBuffer;
                byte[] currentBuffer;
                int currentOffset;
                int writeCount;

                // Each pass copies at most up to the end of one block, then advances the source
                // offset and write position and recomputes free space.
                for (; count > 0; FenroDex.BytesCopy(buffer, offset, currentBuffer, currentOffset, writeCount), djBuffer.Current += writeCount, offset += writeCount, count -= writeCount, m_writeIndex += writeCount, m_freeSize = m_size - m_writeIndex)
                {
                    // Example: with 1024-byte blocks and m_writeIndex 1500, the copy goes to block
                    // 1 at offset 476, and at most 548 bytes fit before the next block.
                    djBuffersIndex = m_writeIndex / m_bufferSize;
                    dataIndex = m_writeIndex % m_bufferSize;
                    djBuffer = m_djBuffes[djBuffersIndex];
                    currentBuffer = djBuffer.Buffer;
                    currentOffset = djBuffer.Offset + dataIndex;
                    // The free room runs from the write offset to the block's end.
                    writeCount = Math.Min(djBuffer.Size - dataIndex, count);

                    // A block with no room means the positions and block sizes disagree; the state
                    // is logged and the write stops with RET_ERROR, and bytes already copied stay
                    // in place.
                    if (writeCount == 0)
                    {
                        retMesg.AppendFormat("DJBufferStream::Write Error \r\n");
                        retMesg.AppendFormat("(m_freeSize:{0})", m_freeSize);
                        retMesg.AppendFormat("(m_size:{0})", m_size);
                        retMesg.AppendFormat("(m_bufferSize:{0})", m_bufferSize);
                        retMesg.AppendFormat("(m_writeIndex:{0})\r\n", m_writeIndex);

                        retMesg.AppendFormat("(djBuffersIndex:{0})", djBuffersIndex);
                        retMesg.AppendFormat("(dataIndex:{0})\r\n", dataIndex);
                        retMesg.AppendFormat("(offset:{0})", offset);
                        retMesg.AppendFormat("(count:{0})\r\n", count);

                        retMesg.AppendFormat("(djBuffer.Offset:{0})", djBuffer.Offset);
                        retMesg.AppendFormat("(djBuffer.Current:{0})", djBuffer.Current);
                        retMesg.AppendFormat("(djBuffer.Size:{0})\r\n", djBuffer.Size);

                        retMesg.AppendFormat("(writeOffset:{0})\r\n", currentOffset);

                        FenroDex.Log(retMesg);
                        retValue = DJConstant.RET_ERROR;
                        break;
                    }
                }
            }
            else
            {
                retValue = DJConstant.RET_ERROR;
            }
            return retValue;
        }

        public int Write(DJBufferStream bufferStream)
        {
            int retValue = DJConstant.RET_OK;
            // Copies the source's unread segments block by block; the source's read position does
            // not move.
            bufferStream.GetBuffers(delegate(byte[] sourceBuffer, int sourceOffset, int sourceCount)
                {
                    Write(sourceBuffer, sourceOffset, sourceCount);
                    return DJConstant.RET_OK;
                });

            return retValue;
        }

        public int Write(Encoding encoding, string mesg)
        {
            int retValue = DJConstant.RET_OK;
            int currentMesgIndex = 0;
            int mesgRemainSize = mesg.Length;
            // This is a quarter of the scratch size in chars, so a chunk stays within the scratch
            // block when each char encodes to at most four bytes; a 1024-byte scratch block gives
            // 256 chars per pass.
            int encodingCount = this.m_encodingDJBuffer.Size / 4;

            while (mesgRemainSize > 0)
            {
                byte[] encodedBuffer = this.m_encodingDJBuffer.Buffer;
                int encodedOffset = this.m_encodingDJBuffer.Offset;

                int count = Math.Min(encodingCount, mesgRemainSize);
                // A chunk that would end on a high surrogate with more text to follow is shortened
                // by one char so the pair is encoded together next pass; the count > 1 test keeps
                // the chunk from shrinking to zero.
                if (count < mesgRemainSize && count > 1 && char.IsHighSurrogate(mesg[currentMesgIndex + count - 1]))
                {
                    count--;
                }
                int encodedSize = encoding.GetBytes(mesg, currentMesgIndex, count, encodedBuffer, encodedOffset);

                this.Write(encodedBuffer, encodedOffset, encodedSize);

                // Advances by the chars encoded, so on the last pass mesgRemainSize goes to zero
                // and ends the loop.
                currentMesgIndex += count;
                mesgRemainSize -= count;
            }

            m_encodingDJBuffer.Current = 0;

            return retValue;
        }

        public int Write(MemoryStream stream)
        {
            int retValue = DJConstant.RET_OK;
            // The bytes written come from the stream's underlying array, from index 0 up to
            // Length, whatever the stream position was.
            stream.Seek(0, SeekOrigin.Begin);
            byte[] streamBuffer = stream.GetBuffer();
            int streamSize = (int)stream.Length;
            retValue = this.Write(streamBuffer, 0, streamSize);
            
            return retValue;
        }

        /// <summary>
        /// 读数据
        /// </summary>
        public int Read(DJBuffer djBuffer)
        {
            // Fills the caller's block from its current count up to its size; the caller's Current
            // is not updated here.
            int djBufferOffset = djBuffer.Offset + djBuffer.Current;
            int djReadCount = djBuffer.Size - djBuffer.Current;
            return Read(djBuffer.Buffer, djBufferOffset, djReadCount);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            int retValue = DJConstant.RET_OK;
            int len = 0;

            int djBuffersIndex;
            int dataIndex;
            DJBuffer djBuffer;
            byte[] currentBuffer;
            int currentOffset;
            int readCount;

            // Stops when unread data runs out or the caller's space is full; each pass lowers the
            // block's unread count by the bytes copied.
            for (; (m_readIndex < m_writeIndex && count > 0); FenroDex.BytesCopy(currentBuffer, currentOffset, buffer, offset, readCount), djBuffer.Current -= readCount, offset += readCount, count -= readCount, m_readIndex += readCount, len += readCount)
            {
                djBuffersIndex = m_readIndex / m_bufferSize;
                dataIndex = m_readIndex % m_bufferSize;
                djBuffer = m_djBuffes[djBuffersIndex];
                currentBuffer = djBuffer.Buffer;
                currentOffset = djBuffer.Offset + dataIndex;
                // Bounded by the block's unread count, so a single pass never crosses a block
                // boundary.
                readCount = Math.Min(djBuffer.Current, count);

                // The state is logged and the loop stops; the bytes already read are still
                // reported as the result.
                if (readCount == 0)
                {
                    //数据异常
                    StringBuilder retMesg = new StringBuilder();
                    retMesg.AppendFormat("DJBufferStream::Read Error \r\n");
                    retMesg.AppendFormat("(m_freeSize:{0})", m_freeSize);
                    retMesg.AppendFormat("(m_size:{0})", m_size);
                    retMesg.AppendFormat("(m_bufferSize:{0})", m_bufferSize);
                    retMesg.AppendFormat("(m_readIndex:{0})\r\n", m_readIndex);

                    retMesg.AppendFormat("(djBuffersIndex:{0})", djBuffersIndex);
                    retMesg.AppendFormat("(dataIndex:{0})\r\n", dataIndex);
                    retMesg.AppendFormat("(offset:{0})", offset);
                    retMesg.AppendFormat("(count:{0})\r\n", count);

                    retMesg.AppendFormat("(djBuffer.Offset:{0})", djBuffer.Offset);
                    retMesg.AppendFormat("(djBuffer.Current:{0})", djBuffer.Current);
                    retMesg.AppendFormat("(djBuffer.Size:{0})\r\n", djBuffer.Size);

                    retMesg.AppendFormat("(readOffset:{0})\r\n", currentOffset);

                    FenroDex.Log(retMesg);
                    retValue = DJConstant.RET_ERROR;
                    break;
                }
            }

            // Once everything written has been read, positions and block counts return to zero so
            // later writes reuse the blocks from the start.
            if (len > 0 && m_readIndex == m_writeIndex)
            {
                //清空缓冲
                this.Clean();
            }

            // Returns the number of bytes copied, not a status code.
            retValue = len;

            return retValue;
        }

        public byte[] ReadAll()
        {
            // The array is sized to the unread data; reading it all also triggers the reset in
            // Read.
            byte[] buffer = new byte[this.FillSize];
            this.Read(buffer, 0, this.FillSize);
            return buffer;
        }

        /// <summary>
        /// 获取数据,不会影响读
        /// </summary>
        public int Get(DJBuffer djBuffer)
        {
            int djBufferOffset = djBuffer.Offset + djBuffer.Current;
            int djReadCount = djBuffer.Size - djBuffer.Current;
            return Get(djBuffer.Buffer, djBufferOffset, djReadCount);
        }

        /// <summary>
        /// Walks the data like Read, but on a local copy of the read position and without changing
        /// block counts, so the same data can be read again.
        /// </summary>
        public int Get(byte[] buffer, int offset, int count)
        {
            int retValue = DJConstant.RET_OK;
            int len = 0;
            int tempReadIndex = m_readIndex;

            while (tempReadIndex < m_writeIndex && count > 0)
            {
                int djBuffersIndex = tempReadIndex / m_bufferSize;
                int dataIndex = tempReadIndex % m_bufferSize;
                DJBuffer djBuffer = m_djBuffes[djBuffersIndex];
                byte[] currentBuffer = djBuffer.Buffer;
                int currentOffset = djBuffer.Offset + dataIndex;
                int readCount = Math.Min(djBuffer.Current, count);

                FenroDex.BytesCopy(currentBuffer, currentOffset, buffer, offset, readCount);
                offset += readCount;
                count -= readCount;
                tempReadIndex += readCount;
                len += readCount;
            }

            retValue = len;

            return retValue;
        }

        public byte[] GetAll()
        {
            byte[] buffer = new byte[this.FillSize];
            this.Get(buffer, 0, this.FillSize);
            return buffer;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            // Yields the unread bytes one at a time without consuming them; it runs lazily, so it
            // sees the stream as it is during iteration.
            int tempReadIndex = m_readIndex;
            while (tempReadIndex < m_writeIndex)
            {
                int djBuffersIndex = tempReadIndex / m_bufferSize;
                int dataIndex = tempReadIndex % m_bufferSize;
                DJBuffer djBuffer = m_djBuffes[djBuffersIndex];

                tempReadIndex++;
                yield return djBuffer.Buffer[djBuffer.Offset + dataIndex];
            }
        }

        /// <summary>
        /// Passes each unread segment, at most one block's worth, to the callback and returns the
        /// total bytes passed; the read position is unchanged.
        /// </summary>
        public int GetBuffers(FenroDex.SplitBufferCallback splitBufferCallback)
        {
            int retValue = DJConstant.RET_OK;

            int len = 0;
            int count = (m_writeIndex - m_readIndex) ;
            int tempReadIndex = m_readIndex;

            while (count > 0)
            {
                int djBuffersIndex = tempReadIndex / m_bufferSize;
                int dataIndex = tempReadIndex % m_bufferSize;
                DJBuffer djBuffer = m_djBuffes[djBuffersIndex];
                byte[] currentBuffer = djBuffer.Buffer;
                int currentOffset = djBuffer.Offset + dataIndex;
                int readCount = Math.Min(djBuffer.Current, count);

                splitBufferCallback(currentBuffer, currentOffset, readCount);
                count -= readCount;
                tempReadIndex += readCount;
                len += readCount;
            }

            retValue = len;

            return retValue;
        }

        private int CheckAndAllocateBuffer(int count)
        {
            int retValue = DJConstant.RET_OK;

            // No blocks are added while the request fits in the free space.
            if (count > this.m_freeSize)
            {
                //需要增加的块数
                int requireSize = count - this.m_freeSize;
                // Ceiling division: with 100 bytes free, 1024-byte blocks and a 2500-byte request,
                // 2400 bytes are missing, which gives 2 full blocks plus 1 for the remainder, so 3
                // blocks.
                int requireCount = requireSize / this.m_bufferSize;
                requireCount += ((requireSize % this.m_bufferSize) == 0 ? 0 : 1);
                //增加块
                DJBuffer[] checkOutBuffers = this.m_bufferPool.CheckOutBuffers(requireCount);
                // If the pool returns null, nothing is added and the caller gets RET_ERROR.
                if (checkOutBuffers != null)
                {
                    m_djBuffes.AddRange(checkOutBuffers);
                    this.m_freeSize += (checkOutBuffers.Length * this.m_bufferSize);
                    this.m_size += (checkOutBuffers.Length * this.m_bufferSize);
                }
                else
                {
                    retValue = DJConstant.RET_ERROR;
                }
            }

            return retValue;
        }
	}
}
