using System;
using System.ServiceModel.Channels;
using System.Xml;

namespace ZentaVio
{
    /// <summary>
    /// custom bodywriter class
    /// </summary>
    [Obsolete("待淘汰，.net6不支援WCF")]
    public class DJWCFBodyWriter : BodyWriter
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="writer">custom writer instance</param>
        public DJWCFBodyWriter(DJWCFStreamWriterDelegate writer) : base(false) { m_writer = writer; }

        /// <summary>
        /// customize writing body contents
        /// </summary>
        /// <param name="writer">a xml dictionary writer</param>
        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            // Body content is a single "Binary" element; the stream writes the delegate's bytes
            // inside it, so the element must be opened before and closed after the stream.
            writer.WriteStartElement("Binary");
            DJWCFXmlDictionaryWriterStream stream = new DJWCFXmlDictionaryWriterStream(writer);
            m_writer(stream);
            // Close the stream before ending the element so everything it writes lands inside
            // "Binary".
            stream.Close();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Called once per OnWriteBodyContents; base(false) marks the body as not buffered, so it
        /// may be written more than once.
        /// </summary>
        private DJWCFStreamWriterDelegate m_writer;
    }
}
