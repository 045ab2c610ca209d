/*
 * Sends framed byte messages from an owning event processor over a socket connection, and splits
 * received bytes into frames that end in CR LF. Init reads the message settings and the
 * raw-logging switch from the config node and resets the send counters, then runs base
 * initialisation. When the base start does not succeed, Start compares the owner's queue length
 * with the configured limit. Begin turns on synchronous receiving after the accept step.
 * SendMessage frames each byte-array payload and keeps running totals of send attempts and bytes.
 * Received frames that do not start with "01" are logged.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using ZentaVio.IO;
using System.Net.Sockets;

namespace ZentaVio.MessageBasic
{
	/// <summary>
    /// Summary description for DJMessageSupplierConnect.
    /// </summary>
    public class DJMessageSupplierConnect : DJSocketConnect
    {
        #region private members
        /// <summary>
        /// Read from the mesgID and mesgKey config entries in Init and only written out by
        /// GetMonitorInfo.
        /// </summary>
        private string  m_mesgID = string.Empty;
        /// <summary>
        /// Running totals of send attempts and of the byte counts Send reported; both are reset in
        /// Init and shown in the send logs.
        /// </summary>
        private int     m_sendCounter;
        private int     m_sendTotalByte;
        private string	m_mesgKey = string.Empty;
        /// <summary>
        /// A value of 1 turns on logging of every framed outgoing message; it is set only when the
        /// logRawData entry is exactly "1", and Init never sets it back to 0.
        /// </summary>
        private int     m_logRawData;
        #endregion
        #region public properties

        public int      LogRawData
		{ 
			get { return m_logRawData; } 
		}

        #endregion
        /// <summary>
        /// The owner cast to an event processor; it is null when the owner is another type, and
        /// Start then skips the queue-length check.
        /// </summary>
        private DJEventProcessor m_ioPushSupplier = null;
        /// <summary>
        /// The queue-length limit checked in Start; a value of zero or less turns the check off.
        /// </summary>
        private int m_maxUnSendCount = 1000;

		#region constructor
		public DJMessageSupplierConnect() : base()
		{
        }
		#endregion

		#region public methods
		public override int Init()
		{
            XmlNode config = this.Config.ConfNode;
			m_ioPushSupplier = this.Owner as DJEventProcessor;
			// The current limit, 1000 unless changed earlier, is given as the fallback value.
			m_maxUnSendCount = FenroDex.GetDataValueInt(config, "maxUnSendCount", m_maxUnSendCount.ToString());
			m_mesgID = FenroDex.GetDataValue(config, "mesgID", string.Empty, 0);
			m_mesgKey = FenroDex.GetDataValue(config, "mesgKey", string.Empty, 0);
			string strLog = FenroDex.GetDataValue(config, "logRawData", string.Empty, 0);
			if (strLog == "1") m_logRawData = 1;
            // The counters restart at zero on every Init, before base initialisation runs.
            m_sendCounter = 0;
            m_sendTotalByte = 0;
			return base.Init();
		}

        public override int				Start()
        {
			// The base result is returned unchanged; the check below only adds a GetQs call and
			// logging when that result is zero or less. For example, with maxUnSendCount 1000 and
			// 1500 queued events, GetQs is called and the over-limit error is logged with both
			// counts.
			int ret = base.Start();
			if(m_ioPushSupplier != null)
			{
				if(ret <= 0)
				{
					if (m_maxUnSendCount > 0)
					{
                        int unSendCount = m_ioPushSupplier.GetQueueCount();
                        if (unSendCount > m_maxUnSendCount)
                        {
							m_ioPushSupplier.GetQs();
							StringBuilder strb = new StringBuilder();
							strb.AppendFormat("DJMessageSupplierConnect::Queue Count Over Limit Error,Start Purge Queue (maxUnSendCount:{0})(unSendCount:{1}) ", m_maxUnSendCount, unSendCount);
							GenerateLogMessage(strb);
							FenroDex.Log(strb, 10, null);
                        }
					}
				}
			}
            return ret;
        }
        public override void			Begin()
        {
            // DoAcceptProtocal returns 1 in all cases, so the close-and-throw branch is not
            // reached.
            if (DoAcceptProtocal() > 0)
            {
                this.ReceiveMessageSync = 1;//Start Sync Receive
                base.Begin();
            }
            else
            {
                Close();
                throw new Exception();
            }
        }
		
        public override void			GetMonitorInfo(StringBuilder mesg, int type) 
		{
			// Adds this connection's message ID and key ahead of the base class's monitor fields.
			mesg.AppendFormat(" mesgID='{0}'", m_mesgID);
			mesg.AppendFormat(" mesgKey='{0}'", m_mesgKey);
            base.GetMonitorInfo(mesg, type);
		}
		#endregion

		public int DoAcceptProtocal()
		{
			return 1;
		}

		/// <summary>
		/// Returns 1 for every event, whatever its value or message.
		/// </summary>
		public override int Filter(DJEventHead head, Hashtable itemMap)
		{
            string eventValue = head.Value;
            string eventMesg = head.Mesg;
			int ret = 1;//default accept all event
			return ret;
		}
		/// <summary>
		/// Returns 1 once a framed payload has been handed to Send, even if fewer bytes went out
		/// than asked. Returns 0 when the content object is not a byte array or when any step
		/// throws, and the exception is logged.
		/// </summary>
		public override int SendMessage(DJEventHead head, Hashtable itemMap)
		{
            byte[] sendBuffer = null;
			int ret = 0;
			try
			{
                DJEventContent cont = FenroDex.GetDJEventContent(head, itemMap);
				// The as cast yields null for content of any other type, which leaves ret at 0 and
				// sends nothing.
				sendBuffer = cont.Obj as byte[];
                if (sendBuffer != null)
                {
                    byte[] sendBuffer1 = MessageConstant.PackageMessageIntoFrame(sendBuffer);
                    string rawMessage = MessageConstant.ENCODING.GetString(sendBuffer1);
                    if (sendBuffer1 != null)
                    {
                        int sendLength = sendBuffer1.Length;
                        int sendResult = this.Send(sendBuffer1, 0, sendLength, (int)SocketFlags.None);
                        // Counters are updated after every send, including short ones; the byte
                        // total grows by what Send reported, not by the frame length.
                        m_sendCounter = MessageConstant.SumAdd(m_sendCounter, 1);
                        m_sendTotalByte = MessageConstant.SumAdd(m_sendTotalByte, sendResult);
                        if (m_logRawData == 1)
                        {
                            FenroDex.Log(string.Format("SupplierConnect::SendMessage::RemoteIP=({0}) Count=({1}) TotalByte=({2}) buffer=({3})", this.ConnConfig.RemoteIP, m_sendCounter.ToString(), m_sendTotalByte.ToString(), rawMessage), 10, "ConnectSendRaw");
                        }
                        // A short send is written to the raw send log and the general log, but ret
                        // is still set to 1.
                        if (sendResult != sendLength)
                        {
                            StringBuilder strb1 = new StringBuilder();
                            strb1.AppendFormat("SupplierConnect::SendMessage Error Len:({0}) Size:({1}) Count:({2}) TotalByte:({3}) Mesg:({4})", sendResult.ToString(), sendLength.ToString(), m_sendCounter.ToString(), m_sendTotalByte.ToString(), rawMessage);
                            FenroDex.Log(strb1.ToString(), 10, "ConnectSendRaw");
                            GenerateLogMessage(strb1);
                            FenroDex.Log(strb1, 10, null);
                        }
                        ret = 1;
                    }
                    else
                    {
                        FenroDex.Log(string.Format("SupplierConnect::SendMessage:: buffer null, Count=({0}) TotalByte=({1}) buffer=({2})", m_sendCounter.ToString(), m_sendTotalByte.ToString(), rawMessage), 10, "ConnectSendRaw");
                    }
                }
	    }
			catch(Exception ex)
			{
				StringBuilder strb = new StringBuilder();
				strb.AppendFormat("SupplierConnect::SendMessage Error");
				GenerateLogMessage(strb);
				FenroDex.LogException(strb, ex, 10, null);
			}
			return ret;
		}

        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            // Collects each frame ending in CR LF, with the terminator included, as a DJBuffer
            // over the given buffer.
            List<DJBuffer> ret = new List<DJBuffer>();
            DJBuffer bjBuffer;
            int framelensize = MessageConstant.FRAMELENSIZE;

            int bodyStart = offset;
            int bufend = offset + count;
            int bodyLen = 0;
            try
            {
                // For example, with bytes "AB\r\nC" at offset 0 and count 5, the CR at index 2 and
                // the LF at index 3 give a frame of start 0 and length 4. The scan then stops at
                // index 4, and the trailing "C" is not returned.
                while (offset < bufend)
                {
                    // A CR LF is only looked for while at least two bytes are left from this
                    // position, so a terminator that ends the buffer is still found.
                    if (offset + 2 > bufend) break;
                    if (buffer[offset] == '\r')
                    {
                        if (offset == bufend - 1) break;
                        if (buffer[offset + 1] == '\n')
                        {
                            // bodyLen + 2 keeps the CR LF inside the frame; bodyStart then moves
                            // past it to begin the next frame.
                            bjBuffer = new DJBuffer(buffer, bodyStart, bodyLen + 2);
                            ret.Add(bjBuffer);
                            bodyStart = offset + 2;
                            bodyLen = 0;
                            offset += 2;
                        }
                        else
                        {
                            // A CR that is not followed by LF is treated as an ordinary body byte.
                            offset++;
                            bodyLen++;
                        }
                    }
                    else
                    {
                        offset++;
                        bodyLen++;
                    }
                }
            }
            catch (Exception ex)
            {
                // On any exception the caller gets null instead of a partial list.
                ret = null;
                StringBuilder strb = new StringBuilder();
                strb.AppendFormat("SupplierConnect::SplitReceiveMessage Error");
                GenerateLogMessage(strb);
                FenroDex.LogException(strb, ex, 10, null);
            }
            return ret;
        }

		public override int EndReceiveMessage(DJBuffer bjBuffer)
		{
            byte[] buffer = bjBuffer.GetByte();
            // Frames shorter than 5 bytes, such as a bare CR LF, return 0; every longer frame
            // returns 1.
            if (buffer.Length < 5) return 0;
            string verifySignature2 = MessageConstant.ENCODING.GetString(buffer, 0, 2);
            // A frame whose first two bytes do not decode to "01" is only logged under
            // ConnectErrorReceive and is still accepted with 1.
            if (verifySignature2 != "01")
            {
                string message1 = MessageConstant.ENCODING.GetString(buffer);
                FenroDex.Log(message1, 10, "ConnectErrorReceive");
            }
            return 1;
		}
	}
}
