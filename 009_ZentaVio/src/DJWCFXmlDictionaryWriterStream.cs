/*
 * Presents an XmlDictionaryWriter as a write-only Stream, so code that writes to a Stream sends
 * its bytes into the XML writer as base64 text. It cannot read or seek and has no length or
 * position. Flush does nothing, because all output goes to the writer.
 */
using System;
using System.IO;
using System.Xml;

namespace ZentaVio {
    [System.Obsolete("待淘汰，.net6不支援WCF")]
    public class DJWCFXmlDictionaryWriterStream : Stream {
        private XmlDictionaryWriter m_writer;

        public override bool CanRead {
            get {
                return false;
            }
        }

        public override bool CanSeek {
            get {
                return false;
            }
        }

        public override bool CanWrite {
            get {
                return true;
            }
        }

        public override long Length {
            get {
                throw new NotSupportedException();
            }
        }

        public override long Position {
            get {
                throw new NotSupportedException();
            }
            set {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The writer is kept and used by every Write call.
        /// </summary>
        public DJWCFXmlDictionaryWriterStream(XmlDictionaryWriter writer) {
            m_writer = writer;
        }

        public override void Flush() {
         }

        public override int Read(byte[] buffer, int offset, int count) {
            throw new Exception("The method or operation is not implemented.");
        }

        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException();
        }

        public override void SetLength(long value) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each call encodes only the bytes from offset to offset + count as base64 on the XML
        /// writer.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count) {
            m_writer.WriteBase64(buffer, offset, count);
        }
    }
}
