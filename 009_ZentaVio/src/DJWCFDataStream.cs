/*
 * Holds one data source and copies its bytes into a target stream, with optional gzip compression
 * and a progress callback. The source is an in-memory DJBuffer slice, a DJBufferStream, or a plain
 * Stream read up to a recorded length. Setters and Set methods fill the source fields and keep the
 * length in step. Disposal releases the stream, an optionally owned buffer stream and the HTTP
 * response, and deletes a named file.
 */
using System;
using System.IO;
using System.Net;
using System.IO.Compression;

namespace ZentaVio
{
    public class DJWCFDataStream : DJDisposable
    {
        /// <summary>
        /// Sets the length given here rather than the stream's own, so the copy can stop partway
        /// through a longer stream or work with one that cannot seek.
        /// </summary>
        public void SetStream(Stream stream, Int64 length)
        {
            m_stream = stream;
            m_length = length;
        }

        /// <summary>
        /// Wraps the caller's array without copying it, so the array must not change until the data
        /// has been written.
        /// </summary>
        public void SetBuffer(byte[] buffer, Int32 offset, Int32 count)
        {
            m_djBuffer = new DJBuffer(buffer, offset, count);
            m_length = count;
        }

        /// <summary>
        /// The buffer stream is disposed with this object only when close is 1.
        /// </summary>
        public void SetBufferStream(DJBufferStream bufferStream, Int32 close)
        {
            m_bufferStream = bufferStream;
            m_bufferStreamClose = close;
        }

        public virtual void SetLength(Int64 length)
        {
            m_length = length;
        }

        public virtual Int64 GetLength()
        {
            return m_length;
        }
        
        public virtual void WriteToTarget(Stream target,string zip)
        { this.WriteToTarget(target, zip, null); }
        /// <summary>
        /// A set DJBuffer wins over a buffer stream, and a buffer stream wins over a Stream. With a
        /// callback, each branch reports 0 once before the data, 1 for each chunk written and 2
        /// once at the end.
        /// </summary>
        public virtual void WriteToTarget(Stream target,string zip, DJWCFService.ProcessRequestStreamCallback callback)
        {
            Stream write = target;
            if (zip == "gzip")
            {
                // Compression happens only when zip is exactly "gzip". The true argument leaves
                // the target open after the gzip wrapper closes.
                write = new GZipStream(target, CompressionMode.Compress, true);
            }
            if (m_djBuffer != null)
            {
                DJBuffer djBuffer = m_djBuffer;
                write.Write(djBuffer.Buffer, djBuffer.Offset, djBuffer.Current);
                write.Flush();
                if (callback != null)
                {
                    callback(0, null, 0, 0);
                    callback(1, djBuffer.Buffer, djBuffer.Offset, djBuffer.Current);
                    callback(2, null, 0, 0);
                }
            }
            else if (m_bufferStream != null)
            {
                if (callback != null)
                {
                    callback(0, null, 0, 0);
                }
                // Each chunk is flushed and reported as it arrives, so the callback sees the same
                // bytes the target received.
                m_bufferStream.GetBuffers(delegate (byte[] bufferSend, Int32 offsetSend, Int32 countSend)
                {
                    write.Write(bufferSend, offsetSend, countSend);
                    write.Flush();
                    if (callback != null)
                    {
                        callback(1, bufferSend, offsetSend, countSend);
                    }
                    return 1;
                });
                if (callback != null)
                {
                    callback(2, null, 0, 0);
                }
            }
            else if (m_stream != null)
            {
                Stream source = m_stream;
                Int64 current = m_length;
                DJBuffer djBuffer = m_tempDJBuffer;
                // Without a TempDJBuffer, a new buffer is made for this call. For example, a
                // length of 100000 is copied as reads of 49152, 49152 and 1696 bytes.
                djBuffer = (djBuffer == null ? new DJBuffer(new Byte[49152]) : djBuffer);
                if (callback != null)
                {
                    callback(0, null, 0, 0);
                }
                while (current > 0)
                {
                    // The buffer's Current is used as the largest read size, so a supplied temp
                    // buffer must have Current set to its free space.
                    Int32 count = source.Read(djBuffer.Buffer, djBuffer.Offset, (Int32)Math.Min((Int64)djBuffer.Current, current));
                    // A source that runs dry before the length is used up ends the loop early, and
                    // the stage 2 callback still follows.
                    if (count <= 0)
                    {
                        break;
                    }
                    write.Write(djBuffer.Buffer, djBuffer.Offset, count);
                    write.Flush();
                    if (callback != null)
                    {
                        callback(1, djBuffer.Buffer, djBuffer.Offset, count);
                    }
                    // Each read is capped at the remaining length, so nothing past m_length is
                    // read or written.
                    current = current - count;
                }
                if (callback != null)
                {
                    callback(2, null, 0, 0);
                }
            }
            // Closing the gzip wrapper writes the rest of the compressed data. It leaves the
            // target open because of leaveOpen.
            if (zip == "gzip")
            {
                write.Close();
            }
        }

        /// <summary>
        /// Any file named in RemoveFileName is deleted only if it still exists. The response and
        /// file are cleaned up even when no data source was set.
        /// </summary>
        public override void DisposeManaged()
        {
            if (m_stream != null)
            {
                m_stream.Close();
            }
            if (m_bufferStream != null && m_bufferStreamClose == 1)
            {
                m_bufferStream.Dispose();
            }
            if (m_response != null)
            {
                m_response.Close();
            }
            if (!String.IsNullOrEmpty(m_removeFileName) && File.Exists(m_removeFileName))
            {
                File.Delete(m_removeFileName);
            }
            base.DisposeManaged();
        }

        /// <summary>
        /// Response and RemoveFileName do not count, so an object holding only those reports empty.
        /// </summary>
        public virtual bool IsEmpty()
        {
            return (m_stream == null && m_djBuffer == null && m_bufferStream == null);
        }

        private Int64 m_length;

        public DJBuffer m_tempDJBuffer;

        private DJBuffer m_djBuffer;

        public DJBuffer DJBuffer
        {
            get
            {
                return m_djBuffer;
            }
            set
            {
                m_djBuffer = value;
                m_length = m_djBuffer.Current;
            }
        }

        private Stream m_stream;

        public Stream Stream
        {
            get
            {
                return m_stream;
            }
            set
            {
                m_stream = value;
                // For a stream that cannot seek, the old length stays. SetLength or SetStream must
                // give the byte count, or the copy loop reads nothing.
                if (m_stream.CanSeek)
                {
                    m_length = m_stream.Length;
                }
            }
        }

        private DJBufferStream m_bufferStream;

        private Int32 m_bufferStreamClose;

        public DJBufferStream BufferStream
        {
            get
            {
                return m_bufferStream;
            }
            set
            {
                m_bufferStream = value; ;
                // The length is taken from FillSize at assignment, so later growth of the buffer
                // stream does not change it.
                m_length = m_bufferStream.FillSize;
            }
        }

        private String m_removeFileName;

        private HttpWebResponse m_response;

        public HttpWebResponse Response
        {
            get
            {
                return m_response;
            }
            set
            {
                m_response = value;
            }
        }

        public String RemoveFileName
        {
            get
            {
                return m_removeFileName;
            }
            set
            {
                m_removeFileName = value;
            }
        }

        public DJBuffer TempDJBuffer
        {
            get
            {
                return m_tempDJBuffer;
            }
            set
            {
                m_tempDJBuffer = value;
            }
        }
        public int WaitData = 0;
    }
}
