/*
 * Handles one accepted socket peer that sends framed byte messages taken from events and splits
 * received bytes into frames that end in CR LF. Init reads the message ID and key for monitor
 * output, then runs base initialisation. Begin starts the peer only after the accept step, and
 * otherwise asks the container to close the channel. Outgoing payloads are framed, always logged
 * raw, and sent. Incoming frames are checked for a leading "01" and logged when they lack it.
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
	/// Summary description for DJMessageSupplierPeer.
	/// </summary>
	public class DJMessageSupplierPeer : DJSocketAsyncPeer
	{
        #region private members
        /// <summary>
        /// Read from config in Init and only written out by GetMonitorInfo.
        /// </summary>
        private string		    m_mesgID = string.Empty;
        private string	        m_mesgKey = string.Empty;
        #endregion

		#region constructor
		public DJMessageSupplierPeer() : base()
		{
		}
        #endregion

		#region public methods
		public override int Init()
		{
            XmlNode config = this.Config.ConfNode;
			m_mesgID = FenroDex.GetDataValue(config, "mesgID", string.Empty, 0);
			m_mesgKey = FenroDex.GetDataValue(config, "mesgKey", string.Empty, 0);
			return base.Init();
		}
        public override void			Begin()
        {
            // DoAcceptProtocal returns 1 in all cases, so the channel is not closed here.
            if (DoAcceptProtocal() > 0)
            {
                base.Begin();
            }
            else
            {
                Container.CloseChannel(this);
            }
        }

        public override void			GetMonitorInfo(StringBuilder mesg, int type) 
		{
			// The message ID and key come before the base class's monitor fields.
			mesg.AppendFormat(" mesgID='{0}'", m_mesgID);
			mesg.AppendFormat(" mesgKey='{0}'", m_mesgKey);
            base.GetMonitorInfo(mesg, type);
		}
		#endregion

		public int DoAcceptProtocal()
		{
			return 1;
		}

        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            // Each frame ending in CR LF, with the terminator included, is returned as a DJBuffer
            // over the given buffer; bytes after the last CR LF are left out.
            List<DJBuffer> ret = new List<DJBuffer>();
            DJBuffer bjBuffer;
            int framelensize = MessageConstant.FRAMELENSIZE;

            int bodyStart = offset;
            int bufend = offset + count;
            int bodyLen = 0;
            try
            {
                while (offset < bufend)
                {
                    // A CR LF needs two bytes, so scanning stops at the last byte of the buffer.
                    if (offset + 2 > bufend) break;
                    if (buffer[offset] == '\r')
                    {
                        if (offset == bufend - 1) break;
                        // For example, "X\r\nYZ\r\n" with offset 0 and count 7 gives one frame at
                        // start 0 with length 3 and another at start 3 with length 4.
                        if (buffer[offset + 1] == '\n')
                        {
                            bjBuffer = new DJBuffer(buffer, bodyStart, bodyLen + 2);
                            ret.Add(bjBuffer);
                            bodyStart = offset + 2;
                            bodyLen = 0;
                            offset += 2;
                        }
                        else
                        {
                            // A CR that is not followed by LF stays part of the frame body.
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
                // Any exception during the scan makes the result null and drops the frames already
                // found.
                ret = null;
                StringBuilder strb = new StringBuilder();
                strb.AppendFormat("SupplierPeer::SplitReceiveMessage Error");
                GenerateLogMessage(strb);
                FenroDex.LogException(strb, ex, 10, null);
            }
            return ret;
        }

		public override int EndReceiveMessage(DJBuffer bjBuffer)
		{
            byte[] buffer = bjBuffer.GetByte();
            // Frames under 5 bytes return 0; longer ones return 1 whether or not they start with
            // "01".
            if (buffer.Length < 5) return 0;
            string verifySignature2 = MessageConstant.ENCODING.GetString(buffer, 0, 2);
            // This only logs the whole frame under PeerErrorReceive; the frame is still accepted.
            if (verifySignature2 != "01")
            {
                string message1 = MessageConstant.ENCODING.GetString(buffer);
                FenroDex.Log(message1, 10, "PeerErrorReceive");
            }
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
		/// Unlike the connection class, success here means Send reported at least one byte. A
		/// partial send still returns 1, only a result below 1 is logged, and no send counters are
		/// kept.
		/// </summary>
		public override int SendMessage(DJEventHead head, Hashtable itemMap)
		{
            byte[] sendBuffer = null;
			int ret = 0;
			try
			{
                DJEventContent cont = FenroDex.GetDJEventContent(head, itemMap);
				// Content that is not a byte array leaves ret at 0 and nothing is sent.
				sendBuffer = cont.Obj as byte[];
                if (sendBuffer != null)
                {
                    byte[] sendBuffer1 = MessageConstant.PackageMessageIntoFrame(sendBuffer);
                    // Every framed message is written to the PeerSendRaw log, with no switch to
                    // turn this off.
                    FenroDex.Log(string.Format("SupplierPeer::SendMessage::buffer ={0}", MessageConstant.ENCODING.GetString(sendBuffer1)), 10, "PeerSendRaw");
                    if (sendBuffer1 != null)
                    {
                        int sendLength = sendBuffer1.Length;
                        int sendResult = this.Send(sendBuffer1, 0, sendLength, (int)SocketFlags.None);
                        if (sendResult < 1)
                        {
                            StringBuilder strb1 = new StringBuilder();
                            strb1.AppendFormat("SupplierPeer::SendMessage Error Len:({0}) Size:({1})", sendResult.ToString(), sendLength.ToString());
                            GenerateLogMessage(strb1);
                            FenroDex.Log(strb1, 10, "PeerSendRaw");
                        }
                        else ret = 1;
                    }
                }
			}
			catch(Exception ex)
			{
				StringBuilder strb = new StringBuilder();
				strb.AppendFormat("SupplierPeer::SendMessage Error ");
				GenerateLogMessage(strb);
				FenroDex.LogException(strb, ex, 10, null);
			}
			return ret;
		}
	}
}
