/*
 * Client-side socket connection for the framed message protocol. Begin sends a keep-alive,
 * switches to synchronous receiving and then starts the base channel. Incoming bytes are cut into
 * frames by the static splitter on DJMessageConsumerPeer. Each frame is walked as a run of
 * length-prefixed records, and each record's check byte is verified. Records that pass go to
 * DJMessageConsumerPeer.ProcessData with this connection's Processor, so both sides decode
 * messages the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Xml;

using ZentaVio;
using ZentaVio.IO;
namespace ZentaVio.MessageBasic
{
    public class DJMessageConsumerConnect : DJSocketConnect
    {
        /// <summary>
        /// Five-byte keep-alive payload built in Init.
        /// </summary>
        private byte[] _alive;
        /// <summary>
        /// _count adds up the bytes of the complete frames returned by each split, and _index
        /// counts split calls; both go through MessageConstant.SumAdd.
        /// </summary>
        private int _count;
        private int _index;

        #region Lifecycle
        /// <summary>
        /// Builds the keep-alive as the encoded text "01:" followed by carriage return and line
        /// feed, then runs the base Init.
        /// </summary>
        public override int Init()
        {
            XmlNode conf = Config.ConfNode;

            string content = "01:";
            byte[] bufferAlive = MessageConstant.ENCODING.GetBytes(content);
            _alive = new byte[5];
            bufferAlive.CopyTo(_alive, 0);
            // Bytes 3 and 4 are written after the copy, so they replace anything the encoding
            // placed there.
            _alive[3] = 13;
            _alive[4] = 10;

            return base.Init();
        }
        /// <summary>
        /// DJMessageConsumerConnect.DoAcceptProtocal returns 1, so Begin enables synchronous
        /// receiving before starting the base channel. A non-positive result would close the socket
        /// and throw.
        /// </summary>
        public override void Begin()
        {
            //      Accept Protocal
            if (DoAcceptProtocal() > 0)
            {
                ReceiveMessageSync = 1;
                base.Begin();
            }
            else
            {
                Close();
                throw new Exception();
            }
        }
        /// <summary>
        /// 应对服务器发送过来的验证
        /// </summary>
        /// <returns></returns>
        public int DoAcceptProtocal()
        {
            int ret = 1;

            // Send Alive            
            SendAlive();

            return ret;
        }
        #endregion Lifecycle

        #region Send
        public override int SendAlive()
        {
            DJEventHead head = new DJEventHead();
            DJEventContent content = new DJEventContent() { Head = head, Obj = _alive };
            Hashtable itemMap = FenroDex.GetDJEventItemMap(content);
            return (1);
        }
        #endregion

        #region Splitor and Parser
        //	Splitor
        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            List<DJBuffer> bufferList = null;
            int bufferLimit = offset + count;
            int frameCount = 0;

            try
            {
                bufferList = DJMessageConsumerPeer.SplitMessage( this, buffer, offset, count, out frameCount);
            }
            catch (Exception e)
            {
                bufferList = null;
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJMessageConsumerConnect::SplitReceiveMessage Error ");
                GenerateLogMessage(mesg);
                FenroDex.LogException(mesg, e, 10, null);
            }

            _count = MessageConstant.SumAdd(_count, frameCount);
            _index = MessageConstant.SumAdd(_index, 1);

            return bufferList;
        }
        //	Parser
        public override int EndReceiveMessage(DJBuffer bjBuffer)
        {

            byte[] byteData = bjBuffer.GetByte();
            int byteLen = byteData.Length;
            //      byte := STC|MSG1|MSG2|...|CHK|ETX
            //      	STC [Length] of [MSG1|MSG2|...]
            //      	CHK := Check code for Length and Content
            byte theChkCode = 0;
            byte frameChkCode = 0;

            int bufferOffset = MessageConstant.FRAMELENSIZE;

            while (bufferOffset < byteLen)
            {
                // With fewer than two bytes left, no record length can be read, so the walk stops.
                if (byteLen - bufferOffset < sizeof(Int16))
                {
                    break;
                }
                Int32 len = Convert.ToInt32(BitConverter.ToInt16(byteData, bufferOffset));
                // A length that is zero, negative or runs past the frame end makes the rest of the
                // frame unreadable. The whole frame is logged and the offset is pushed past the
                // end.
                if (len <= 0 || len > byteLen - bufferOffset - MessageConstant.DATALENSIZE)
                {
                    string mesgData = MessageConstant.ENCODING.GetString(byteData, 0, byteLen);
                    StringBuilder mesgBuilder = new StringBuilder();
                    mesgBuilder.AppendFormat("DJMessageConsumerConnect::SplitReceiveMessage Error in DataSize. MsgData=[{0}]", mesgData);

                    GenerateLogMessage(mesgBuilder);
                    FenroDex.Log(mesgBuilder, 10, null);
                    bufferOffset += byteLen;
                    continue;
                }
                Byte[] retBytes = new Byte[len];
                Array.Copy(byteData, bufferOffset + MessageConstant.DATALENSIZE, retBytes, 0, len);
                string msgData = MessageConstant.ENCODING.GetString(retBytes, 0, len);
                int c_len = bufferOffset + MessageConstant.DATALENSIZE;

                // The first byte of the record is the sender's check code; the checksum covers the
                // remaining len - 1 bytes.
                frameChkCode = retBytes[0];
                theChkCode = MessageConstant.GetCheckSum(retBytes, 1, len - 1);
                if (theChkCode == frameChkCode)
                {
                    DJMessageConsumerPeer.ProcessData(this, Processor, retBytes);
                }
                else
                {
                    StringBuilder mesgBuilder = new StringBuilder();
                    mesgBuilder.AppendFormat("DJMessageConsumerConnect::SplitReceiveMessage CheckSum Error Data=[{0}]", msgData);

                    GenerateLogMessage(mesgBuilder);
                    FenroDex.Log(mesgBuilder, 10, null);
                    // A record with a bad checksum is logged and skipped, and the walk goes on
                    // with the next record.
                    bufferOffset += len + MessageConstant.DATALENSIZE;
                    continue;
                }

                bufferOffset += len + MessageConstant.DATALENSIZE;
            }
            return (1);
        }
        #endregion Splitor and Parser

        #region  Channel  Implement
        // Service
        public override int SendMessage(DJEventHead head, Hashtable itemMap)
        {
            int result = 0;

            try
            {
                DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
                byte[] sendData = content.Obj as byte[];
                if (sendData != null)
                {
                    int totSize = sendData.Length;

                    int sendSize = Send(sendData, 0, totSize, 0);
                    if (sendSize < 1)
                    {
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("DJMessageConsumerConnect::SendMessage Error Len:({0}) Size:({1})", sendSize.ToString(), totSize.ToString());
                        GenerateLogMessage(mesg);
                        FenroDex.Log(mesg, 10, null);
                    }
                    else
                    {
                        result = 1;
                    }
                }
            }
            catch (Exception e)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJMessageConsumerConnect::SendMessage Error ");
                GenerateLogMessage(mesg);
                FenroDex.LogException(mesg, e, 10, null);
            }
            return result;
        }
        #endregion
    }
}
