/*
 * Server-side channel for an accepted socket that speaks the same framed protocol as the client
 * connection. It also holds the static splitting and decoding routines that both sides share. On
 * Begin it sends a five-byte keep-alive, logs the connection and starts receiving. SplitMessage
 * cuts raw bytes into frames using a 32-bit length in each frame header, and EndReceiveMessage
 * walks the 16-bit length-prefixed records inside a frame and checks each record's leading check
 * byte. ProcessData picks a decoder by the type code after that byte. Each decoder reads
 * fixed-width text fields, builds a MESSAGE event whose Kind marks the record type and hands it to
 * the processor; malformed records go to the receive_error log instead.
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
    public class DJMessageConsumerPeer : DJSocketAsyncPeer
    {
        /// <summary>
        /// Five-byte keep-alive payload built in Init and sent by SendAlive.
        /// </summary>
        private byte[] _alive;
        /// <summary>
        /// Remote address recorded when the connection is accepted.
        /// </summary>
        private string _clientIP;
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
            // These two bytes are set after the copy, so they replace whatever the encoding wrote
            // at positions 3 and 4.
            _alive[3] = 13;
            _alive[4] = 10;

            return base.Init();
        }
        public override void Begin()
        {
            // DJMessageConsumerPeer.DoAcceptProtocal returns 1, so receiving is started before the
            // base Begin. A non-positive result would instead remove this channel from its
            // container.
            if (DoAcceptProtocal() > 0)
            {
                ReceiveMessage();
                base.Begin();
            }
            else
            {
                Container.CloseChannel(this);
            }
        }
        /// <summary>
        /// 验证客户端信息
        /// </summary>
        /// <returns></returns>
        public int DoAcceptProtocal()
        {
            int ret = 1;

            // Send Alive
            SendAlive();

            // Sends the keep-alive first, then records and logs the local and remote addresses to
            // the raw_decode note log.
            _clientIP = SocketBase.RemoteAddress;
            string logMsg = string.Format("[{0}] Serial=[{1}] LocalAddress=[{2}] RemoteAddress=[{3}] Connected \r\n",
                            FenroDex.GetCurrentTime(1),Serial,SocketBase.LocalAddress,SocketBase.RemoteAddress);
            FenroDex.LogToFile(logMsg, "raw_decode", "note", DJLogService.NOANY);
            return ret;
        }
        /// <summary>
        /// Writes the close to the note log while the socket addresses can still be read, then
        /// closes through the base class.
        /// </summary>
        public override void Close()
        {
            string logMsg = string.Format("[{0}] Serial=[{1}] LocalAddress=[{2}] RemoteAddress=[{3}] Close \r\n",
                FenroDex.GetCurrentTime(1), Serial, SocketBase.LocalAddress, SocketBase.RemoteAddress);
            FenroDex.LogToFile(logMsg, "raw_decode", "note", DJLogService.NOANY);
            base.Close();
        }
        /// <summary>
        /// Writes each received chunk, decoded as text, to the receive_raw log through AddRawData2;
        /// this override does nothing else with the bytes.
        /// </summary>
        public override void BeginReceiveMessage(byte[] buffer, int offset, int count)
        {
            string chekcData = MessageConstant.ENCODING.GetString(buffer, offset, count);
            AddRawData2(this, chekcData);
        }
        #endregion Lifecycle

        #region Send
        /// <summary>
        /// Unlike the client connection, this really sends the keep-alive through SendMessage and
        /// returns its 1 or 0 result.
        /// </summary>
        public override int SendAlive()
        {
            DJEventHead head = new DJEventHead();
            DJEventContent content = new DJEventContent() { Head = head, Obj = _alive };
            Hashtable itemMap = FenroDex.GetDJEventItemMap(content);

            return SendMessage(head, itemMap);
        }


        #endregion Send

        #region Splitor and Parser
        //	Splitor
        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            List<DJBuffer> bufferList = null;
            int bufferLimit = offset + count;
            int frameCount = 0;

            try
            {
                bufferList = SplitMessage(this, buffer, offset, count, out frameCount);
            }
            catch (Exception e)
            {
                bufferList = null;
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJMessageConsumerPeer::SplitReceiveMessage Error ");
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

            // Records start right after the frame header.
            int bufferOffset = MessageConstant.FRAMELENSIZE;

            while (bufferOffset < byteLen)
            {
                // Fewer than two bytes cannot hold a record length, so the walk ends.
                if (byteLen - bufferOffset < sizeof(Int16))
                {
                    break;
                }
                // BitConverter reads the length in the machine's byte order.
                Int32 len = Convert.ToInt32(BitConverter.ToInt16(byteData, bufferOffset));
                // A zero, negative or overlong length makes the rest of the frame unreadable. The
                // whole frame is logged and the offset jumps past the end.
                if (len <= 0 || len > byteLen - bufferOffset - MessageConstant.DATALENSIZE)
                {
                    string mesgData = MessageConstant.ENCODING.GetString(byteData, 0, byteLen);
                    StringBuilder mesgBuilder = new StringBuilder();
                    mesgBuilder.AppendFormat("DJMessageConsumerPeer::SplitReceiveMessage Error in DataSize. MsgData=[{0}]", mesgData);

                    GenerateLogMessage(mesgBuilder);
                    FenroDex.Log(mesgBuilder, 10, null);
                    bufferOffset += byteLen;
                    continue;
                }
                Byte[] retBytes = new Byte[len];
                Array.Copy(byteData, bufferOffset + MessageConstant.DATALENSIZE, retBytes, 0, len);
                string msgData = MessageConstant.ENCODING.GetString(retBytes, 0, len);
                int c_len = bufferOffset + MessageConstant.DATALENSIZE;

                // A record is processed only when its first byte equals the checksum of the bytes
                // after it.
                frameChkCode = retBytes[0];
                theChkCode = MessageConstant.GetCheckSum(retBytes, 1, len - 1);
                if (theChkCode == frameChkCode)
                {
                    ProcessData(this, Processor, retBytes);
                }
                else
                {
                    StringBuilder mesgBuilder = new StringBuilder();
                    mesgBuilder.AppendFormat("DJMessageConsumerPeer::SplitReceiveMessage CheckSum Error Data=[{0}]", msgData);

                    GenerateLogMessage(mesgBuilder);
                    FenroDex.Log(mesgBuilder, 10, null);
                    // A record with a mismatched checksum is logged and skipped, and later records
                    // are still tried.
                    bufferOffset += len + MessageConstant.DATALENSIZE;
                    continue;
                }

                bufferOffset += len + MessageConstant.DATALENSIZE;
            }
            return (1);
        }

        /// <summary>
        /// Returns 1 only when the rebuilt content's Obj is a byte array and Send reports at least
        /// one byte. A non-array Obj returns 0 silently, and send failures or exceptions are logged
        /// and return 0.
        /// </summary>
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
                        mesg.AppendFormat("DJMessageConsumerPeer::SendMessage Error Len:({0}) Size:({1})", sendSize.ToString(), totSize.ToString());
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
                mesg.AppendFormat("DJMessageConsumerPeer::SendMessage Error ");
                GenerateLogMessage(mesg);
                FenroDex.LogException(mesg, e, 10, null);
            }
            return result;
        }
        //	Splitor
        public static List<DJBuffer> SplitMessage(MELVINIXChannel channel, byte[] buffer, int offset, int count, out int frameCount )
        {
            List<DJBuffer> bufferList = new List<DJBuffer>();
            int bufferLimit = offset + count;
            frameCount = 0;

            // A chunk no larger than one frame header plus one record length prefix gives no
            // frames.
            if (count <= (MessageConstant.FRAMELENSIZE + MessageConstant.DATALENSIZE))
            {
                return bufferList;
            }

            while (offset < bufferLimit)
            {
                // An incomplete header at the end stops the scan, and only the frames found so far
                // are returned.
                if (offset + MessageConstant.FRAMELENSIZE > bufferLimit)
                {
                    break;
                }
                Int32 len = BitConverter.ToInt32(buffer, offset + MessageConstant.FRAMELENINDEX);
                // && binds tighter than ||, so the rest of the chunk is dropped when the length is
                // negative. It is also dropped when the length overruns the remaining bytes while
                // still fitting within the whole chunk.
                if (len < 0 || len > bufferLimit - offset - MessageConstant.FRAMELENSIZE && count >= (len + MessageConstant.FRAMELENSIZE))
                {
                    // bad message, not this type
                    offset = bufferLimit;
                }
                else if (count >= (len + MessageConstant.FRAMELENSIZE))
                {
                    // The frame lies wholly inside the chunk, so it is wrapped, and both the
                    // offset and frameCount advance by header plus payload.
                    if( (offset + len + MessageConstant.FRAMELENSIZE) <= bufferLimit )
                    {
                        DJBuffer pipeBuffer = new DJBuffer(buffer, offset, len + MessageConstant.FRAMELENSIZE);
                        bufferList.Add(pipeBuffer);
                        offset += (len + MessageConstant.FRAMELENSIZE);
                        frameCount += (len + MessageConstant.FRAMELENSIZE);
                    }
                    else
                    {
                        // bad message, not this type
                        offset = bufferLimit;
                    }
                }
                else
                {
                    // The declared frame is bigger than the whole chunk, so scanning stops and the
                    // frames already found are returned.
                    break;
                }
            }

            return bufferList;
        }
        //	Parser
        public static void ProcessData(MELVINIXChannel channel, DJEventProcessor processor, byte[] data)
        {
            string recvData = MessageConstant.ENCODING.GetString(data, 1, data.Length - 1);

            string tCode = MessageConstant.ENCODING.GetString(data, 1, MessageConstant.CODELENSIZE);

            switch (tCode)
            {
                case "01":	// Sunrise Message
                    ProcessSunrise(channel, processor, recvData,false);
                    break;
                case "02":	// Tick-Response Message
                    ProcessTick(channel, processor, recvData);
                    break;
                case "03":	// TickList-Response Message
                    ProcessTickList(channel, processor, recvData);
                    break;
                case "04":  // Refresh
                    ProcessRefresh(channel, processor, recvData,false);
                    break;
                case "05":  // Fin
                    ProcessClear( channel, processor, recvData);
                    break;
                case "06":	// Sunrise Message
                    ProcessSunrise(channel, processor, recvData,true);
                    break;
                case "07":  // Refresh
                    ProcessRefresh(channel, processor, recvData,true);
                    break;
                case "08":  // InstantData
                    ProcessInstantData(channel, processor, recvData);
                    break;
                case "09":  // SDFrameData
                    ProcessSDFrameData(channel, processor, recvData);
                    break;
                case "90": 
                    ProcessSystemNotice(channel, processor, recvData);
                    break;
                // Keep-alive records are read and ignored; codes not listed here are ignored too.
                case "92":  // Alive
                    break;
            }            
        }
        /// <summary>
        /// Layout: code (2), message id (8), date (8). Kind is 6 when incrementSeed is set and 1
        /// otherwise. The body is the whole text, code included.
        /// </summary>
        public static void ProcessSunrise(MELVINIXChannel channel, DJEventProcessor processor, string msgData, bool incrementSeed)
        {
            DJEventContent content = new DJEventContent();
            content.Head = new DJEventHead();
            content.Head.EventName = "MESSAGE";
            content.Head.Kind = incrementSeed?6:1;
            int pos = 2;
            content.Head.Mesg = msgData.Substring(pos, 8).Trim();	// Mesg id
            pos += 8;
            string tickTime = msgData.Substring(pos, 8).Trim();
            int tickDate = FenroDex.GetDataValueInt(tickTime,"0");
            // The date must parse to a positive number, otherwise the record is written to the
            // error log and dropped.
            if( tickDate <= 0 )
            {
                AddErrorRawData( channel, "Error date", msgData);
                return;
            }
            content.Head.Mode = tickDate;
            pos += 8;
            content.Body = msgData;

            if (processor != null)
            {
                processor.SendMessage(content);
            }
        }

        /// <summary>
        /// Layout: code 0-1, message id 2-9, date 10-17, an 8-character field 18-25 that is passed
        /// over, key length 26-29, data length 30-33, then the key and data. For example, key
        /// length 6 and data length 20 put the key at 34-39 and the data at 40-59.
        /// </summary>
        public static void ProcessTick(MELVINIXChannel channel, DJEventProcessor processor, string msgData)
        {
            DJEventContent content = new DJEventContent();
            content.Head = new DJEventHead();
            content.Head.EventName = "MESSAGE";
            content.Head.Kind = 2;
            int pos = 2;
            content.Head.Mesg = msgData.Substring(pos, 8).Trim();	// Mesg id
            pos += 8;
            string tickTime = msgData.Substring(pos, 8).Trim();
            int tickDate = FenroDex.GetDataValueInt(tickTime,"0");
            if( tickDate <= 0 )
            {
                AddErrorRawData( channel, "Error date", msgData);
                return;
            }
            content.Head.Mode = tickDate;
            pos += 8;
            // Type is fixed at 0 and the 8-character field is stepped over without being read.
            content.Head.Type = 0;	// wid index
            pos += 8;
            string length = msgData.Substring(pos, 4).Trim();
            int keyLength = FenroDex.GetDataValueInt(length, "0");
            if (keyLength <= 0)
            {
                AddErrorRawData(channel, "Error keyLength", msgData);
                return;
            }
            pos += 4;
            length = msgData.Substring(pos, 4).Trim();
            int dataLength = FenroDex.GetDataValueInt(length, "0");
            if (dataLength <= 0)
            {
                AddErrorRawData(channel, "Error dateLength", msgData);
                return;
            }
            pos += 4;
            // Substring throws ArgumentOutOfRangeException when the text is shorter than the
            // declared lengths. No handler here catches it, so it leaves ProcessData.
            string key = msgData.Substring(pos, keyLength).Trim();
            content.Head.Value = key;
            pos += keyLength;
            string data = msgData.Substring(pos, dataLength);
            content.Body = data;

            if (processor != null)
            {
                processor.SendMessage(content);
            }
        }
        /// <summary>
        /// Uses the same header as ProcessTick up to position 26, then a 4-character entry count.
        /// Each entry is [key length 4][data length 4][key][data] and is sent as its own Kind 2
        /// event.
        /// </summary>
        public static void ProcessTickList(MELVINIXChannel channel, DJEventProcessor processor, string msgData)
        {
            //  02|20160913|161610|1|600000|2255.5^600016|19.2^6.16|500|02|600|04
            int pos = 2;
            string mesg = msgData.Substring(pos, 8).Trim(); // Mesg id
            pos += 8;
            string tickTime = msgData.Substring(pos, 8).Trim();
            int tickDate = FenroDex.GetDataValueInt(tickTime, "0");
            if (tickDate <= 0)
            {
                AddErrorRawData(channel, "Error date", msgData);
                return;
            }
            pos += 8;
            // Type numbers the entries 0, 1, 2 and so on in order, so each event carries its place
            // in the list.
            int type = 0;	// wid index
            pos += 8;
            string length = msgData.Substring(pos, 4).Trim();
            int dataCount = FenroDex.GetDataValueInt(length, "0");
            if (dataCount <= 0)
            {
                AddErrorRawData(channel, "Error dataCount", msgData);
                return;
            }
            pos += 4;

            int countIndex = 0;
            for (countIndex = 0; countIndex < dataCount; countIndex++)
            {
                DJEventContent content = new DJEventContent();
                content.Head = new DJEventHead();
                content.Head.EventName = "MESSAGE";
                content.Head.Kind = 2;
                content.Head.Mesg = mesg;
                content.Head.Mode = tickDate;
                content.Head.Type = type; ;
                length = msgData.Substring(pos, 4).Trim();
                int keyLength = FenroDex.GetDataValueInt(length, "0");
                if (keyLength <= 0)
                {
                    // A bad entry stops the loop; entries before it have already been sent to the
                    // processor.
                    AddErrorRawData(channel, string.Format("Error keyLength, countIndex={0}",countIndex.ToString()), msgData);
                    return;
                }
                pos += 4;
                length = msgData.Substring(pos, 4).Trim();
                int dataLength = FenroDex.GetDataValueInt(length, "0");
                if (dataLength <= 0)
                {
                    AddErrorRawData(channel, string.Format("Error dataLength, countIndex={0}", countIndex.ToString()), msgData);
                    return;
                }
                pos += 4;
                string key = msgData.Substring(pos, keyLength).Trim();
                content.Head.Value = key;
                pos += keyLength;
                string data = msgData.Substring(pos, dataLength);
                content.Body = data;
                pos += dataLength;
                if (processor != null)
                {
                    processor.SendMessage(content);
                }
                type++;
            }
        }
        /// <summary>
        /// Layout: code, message id (8), date (8), record count (8) at 18-25, then a one-character
        /// status at 26. Kind is 7 when changeSeed is set and 4 otherwise, and the body is the
        /// whole text.
        /// </summary>
        public static void ProcessRefresh(MELVINIXChannel channel, DJEventProcessor processor, string msgData, bool changeSeed)
        {
            DJEventContent content = new DJEventContent();
            content.Head = new DJEventHead();
            content.Head.EventName = "MESSAGE";
            content.Head.Kind = changeSeed ? 7 : 4;
            int pos = 2;
            content.Head.Mesg = msgData.Substring(pos, 8).Trim();	// Mesg id
            pos += 8;
            string tickTime = msgData.Substring(pos, 8).Trim();
            int tickDate = FenroDex.GetDataValueInt(tickTime,"0");
            if( tickDate <= 0 )
            {
                AddErrorRawData( channel, "Error date", msgData);
                return;
            }
            content.Head.Mode = tickDate;
            pos += 8;
            string sdataCount = msgData.Substring(pos, 8).Trim();
            int dataCount = FenroDex.GetDataValueInt(sdataCount, "0");
            if (dataCount <= 0)
            {
                AddErrorRawData(channel, "Error dataCount", msgData);
                return;
            }
            // The record count, which must be positive, is carried in Head.Type.
            content.Head.Type = dataCount;
            pos += 8;
            string dataStatus = msgData.Substring(pos, 1).Trim();
            pos++;
            content.Body = msgData;
            if (processor != null)
            {
                processor.SendMessage(content);
            }
        }
        //ProcessClear-消息"
        public static void ProcessClear(MELVINIXChannel channel, DJEventProcessor processor, string msgData)
        {
            DJEventContent content = new DJEventContent();
            content.Head = new DJEventHead();
            content.Head.EventName = "MESSAGE";
            content.Head.Kind = 5;
            int pos = 2;
            content.Head.Mesg = msgData.Substring(pos, 8).Trim();	// Mesg id
            pos += 8;
            string tickTime = msgData.Substring(pos, 8).Trim();
            int tickDate = FenroDex.GetDataValueInt(tickTime,"0");
            if( tickDate <= 0 )
            {
                AddErrorRawData( channel, "Error date", msgData);
                return;
            }
            content.Head.Mode = tickDate;
            pos += 8;
            content.Body = msgData;
            
            if (processor != null)
            {
                processor.SendMessage(content);
            }
        }
        //08|201712271125550077343432|20171226|111556|1|md_1^20171226^111556^2090^0000^7.99| 
        public static void ProcessInstantData(MELVINIXChannel channel, DJEventProcessor processor, string msgData)
        {
            DJEventContent content = new DJEventContent();
            content.Head = new DJEventHead();
            content.Head.EventName = "MESSAGE";
            content.Head.Kind = 8;
            int pos = 2;
            content.Head.Mesg = msgData.Substring(pos, 8).Trim();
            pos += 8;
            string tickTime = msgData.Substring(pos, 8).Trim();
            int tickDate = FenroDex.GetDataValueInt(tickTime, "0");
            if (tickDate <= 0)
            {
                AddErrorRawData(channel, "Error date", msgData);
                return;
            }
            content.Head.Mode = tickDate;	
            pos += 8;
            content.Head.Type = 0;	// wid index
            pos += 8;
            string length = msgData.Substring(pos, 4).Trim();
            int keyLength = FenroDex.GetDataValueInt(length, "0");
            if (keyLength <= 0)
            {
                AddErrorRawData(channel, "Error keyLength", msgData);
                return;
            }
            pos += 4;
            length = msgData.Substring(pos, 4).Trim();
            int dataLength = FenroDex.GetDataValueInt(length, "0");
            if (dataLength <= 0)
            {
                AddErrorRawData(channel, "Error dateLength", msgData);
                return;
            }
            pos += 4;
            string key = msgData.Substring(pos, keyLength).Trim();
            content.Head.Value = key;
            pos += keyLength;
            string data = msgData.Substring(pos, dataLength);
            content.Body = data;

            if (processor != null)
            {
                processor.SendMessage(content);
            }
        }
        /// <summary>
        /// Strips the two code characters and parses the rest as an SDFrame. The header fields "3",
        /// "2" and "4" become the message id, date and key, and the parsed frame travels in Obj
        /// with the frame text as body.
        /// </summary>
        public static void ProcessSDFrameData(MELVINIXChannel channel, DJEventProcessor processor, string msgData)
        {
            DJEventContent content = new DJEventContent();
            content.Head = new DJEventHead();
            content.Head.EventName = "MESSAGE";
            content.Head.Kind = 9;
            string frameData = FenroDex.GetSubstring( msgData, 2, msgData.Length -2 );
            SDFrame sdFrame = new SDFrame();
            if (!sdFrame.ParseFrame(frameData))
            {
                AddErrorRawData(channel, "Error SDFrame Format", msgData);
                return;
            }
            content.Head.Mesg = FenroDex.GetDataValue( sdFrame.Head, "3", string.Empty, 0);
            string tickTime = FenroDex.GetDataValue(sdFrame.Head, "2", string.Empty, 0);
            int tickDate = FenroDex.GetDataValueInt(tickTime, "0");
            // A date that is not positive, including a missing field read as the empty default,
            // leads to the record being logged and dropped.
            if (tickDate <= 0)
            {
                AddErrorRawData(channel, "Error date", msgData);
                return;
            }
            content.Head.Mode = tickDate;
            content.Head.Type = 0;	// wid index
            string key = FenroDex.GetDataValue(sdFrame.Head, "4", string.Empty, 0);
            content.Head.Value = key;
            content.Body = frameData;
            content.Obj = sdFrame;

            if (processor != null)
            {
                processor.SendMessage(content);
            }
        }
        //90|2^MSGTYPE^序号[0-9]\n^文本消息内容30位^XXXX|
        public static void ProcessSystemNotice(MELVINIXChannel channel, DJEventProcessor processor, string msgData)
        {
            DJEventContent content = new DJEventContent();
            content.Head = new DJEventHead();
            content.Head.EventName = "MESSAGE";
            content.Head.Kind = 90;
            int pos = 2;
            pos++;
            string chIndex = msgData.Substring(pos, 1).Trim();
            content.Head.Key = chIndex;
            string notice = FenroDex.GetSubstring(msgData, pos, 32).Trim();
            content.Head.Mesg =notice;
            if (processor != null)
            {
                processor.SendMessage(content);
            }
        }

        /// <summary>
        /// Appends a time-stamped line with the channel serial and raw text to the raw_decode
        /// receive_raw log.
        /// </summary>
        static private void AddRawData2(MELVINIXChannel channel, string msgData)
        {
            string logMsg = string.Format("[{0}] Serial=[{1}] Msg=[{2}] \r\n",
                DateTime.Now.ToString("HH:mm:ss.fff"), channel.Serial, msgData);
            FenroDex.LogToFile(logMsg, "raw_decode", "receive_raw", DJLogService.NOANY);
        }

        /// <summary>
        /// Appends a line with the channel serial, text length, error label and raw text to the
        /// raw_decode receive_error log.
        /// </summary>
        static private void AddErrorRawData(MELVINIXChannel channel, string error, string msgData)
        {
            string logMsg = string.Format("[{0}] Serial=[{1}] MsgLen=[{2}] Error=[{3}] Msg=[{4}] \r\n",
                DateTime.Now.ToString("HH:mm:ss.fff"), channel.Serial, msgData.Length.ToString(), error, msgData);
            FenroDex.LogToFile(logMsg, "raw_decode", "receive_error", DJLogService.NOANY);
        }
        #endregion Splitor and Parser 
    }
}
