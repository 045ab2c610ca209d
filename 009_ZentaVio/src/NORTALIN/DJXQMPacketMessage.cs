/*
 * Splits received bytes into single packets, parses each one as binary or JSON, and applies packet
 * metadata to the resulting value trees. GeneratePacketBuffers cuts a byte range into slices by
 * their first byte, and GetPacketMode picks the parser for a slice. The GetPacketMessage methods
 * then fill a message, set its PacketName from the metadata memos and make a separate log copy
 * with CloneMessage. The Convert methods walk a value and the sub-packets listed under its "p"
 * key, applying DJXQMPacketValue.ConvertReadValue or ConvertWriteValue with the child metadata
 * chosen by the packet code. They share a depth counter capped by DJConstant.RECURSION.
 */
using System;
using System.Collections.Generic;

namespace ZentaVio.NORTALIN
{
    //数据包信息
    public class DJXQMPacketMessage
    {
        public string Version = string.Empty;
        /// <summary>
        /// Set by the JSON reader to the byte count of the packet buffer.
        /// </summary>
        public int Length;
        public int No;
        public DJXQMPacketValue Value;
        /// <summary>
        /// Filled by GetPacketName from the metadata memos.
        /// </summary>
        public string PacketName = string.Empty;
        //获取数据包类型, 0:未知数据包，1:二进制数据包，2:json数据包
        public static int GetPacketMode(DJBuffer djBuffer)
        {
            // Any first byte other than 123 ('{') gives 1, so the result is only ever 1 or 2, and
            // an unrecognised packet is handed to the binary parser.
            int ret = 1;
            byte b = djBuffer.GetByte(0);
            if (b == 123)
            {
                ret = 2;
            }
            else if (b == 1)
            {
                ret = 1;
            }
            return ret;
        }
        //生成数据包数组
        public static List<DJBuffer> GeneratePacketBuffers(byte[] buffer, int offset, int count)
        {
            // Cuts one packet at a time from the front of the range. It stops at the first byte
            // that begins neither a binary packet (1) nor a JSON object (123), or at a packet
            // whose end has not arrived. Only the packets before that point are returned, and the
            // unconsumed tail is not reported in the result.
            List<DJBuffer> listData = new List<DJBuffer>();
            DJBuffer djBufferKit = new DJBuffer(buffer, offset, count);
            byte b = 0;
            byte endByte = 0;
            while (djBufferKit.Current > 0)
            {
                b = djBufferKit.GetByte(0);
                if (b == 1)
                {
                    int num = 0;
                    // offsetTmp marks the start byte, so the slice covers the start byte, the
                    // length field, the body and the end byte.
                    int offsetTmp = djBufferKit.Offset;
                    djBufferKit.Forward(1);
                    DJXQMPacketValue packetValue = DJXQMPacketBinaryRead.ReadValueNumber(djBufferKit);
                    if (!packetValue.IsNull)
                    {
                        // The number read after the start byte is turned into the body length num
                        // through GetIntFromHexString.
                        num = DJXQMPacketBinaryRead.GetIntFromHexString(packetValue.Value.ToString());
                        // A body of num bytes must be followed by an end byte of 2, so num + 1
                        // bytes have to be available. A zero length, a short buffer or a wrong end
                        // byte stops the split.
                        if (num > 0 && djBufferKit.Current >= num + 1)
                        {
                            endByte = djBufferKit.GetByte(num);
                            if (endByte == 2)
                            {
                                djBufferKit.Forward(num);
                                djBufferKit.Forward(1);
                                // numForward is the total number of bytes consumed since the start
                                // byte, and it becomes the slice length.
                                int numForward = djBufferKit.Offset - offsetTmp;
                                DJBuffer djBuffer = new DJBuffer(djBufferKit.Buffer, offsetTmp, numForward);
                                listData.Add(djBuffer);
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else if (b == 123)
                {
                    int num = 0;
                    int offsetTmp = djBufferKit.Offset;
                    // For JSON the balancing closing brace marks the end; null means the object is
                    // incomplete, and splitting stops.
                    DJBuffer djBuffer = DJXQMPacketJson.GetJsonBuffer(djBufferKit);
                    if (djBuffer != null)
                    {
                        num = djBuffer.Current;
                        djBufferKit.Forward(num);
                        listData.Add(djBuffer);
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            return listData;
        }
        //获取数据包内容
        public static void GetPacketValue(string pt, DJXQMPacketMetadata metadata, ref DJXQMPacketValue packetValue)
        {
            if (packetValue != null && packetValue.Value != null && !packetValue.IsNull)
            {
                // Converts in place with the metadata registered under the given packet code;
                // nothing happens when pt has no entry or metadata is null.
                if (metadata != null && metadata.ChildMetadatas.ContainsKey(pt))
                {
                    Dictionary<string, DJXQMPacketMetadata> childMetadata = metadata.ChildMetadatas[pt];
                    DJXQMPacketValue.ConvertReadValue(packetValue, childMetadata);
                }
            }
        }
        //获取数据包内容
        public static string GetPacketValue(DJXQMPacketMetadata metadata, ref DJXQMPacketValue packetValue)
        {
            string pt = string.Empty;
            if (packetValue != null && packetValue.Value != null && !packetValue.IsNull)
            {
                Dictionary<string, DJXQMPacketValue> dicValues = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
                if (dicValues != null)
                {
                    // Only a value without a "pt" key is converted, through the "1" code in
                    // ConvertReadPacketValue. packetValue is reassigned from that result before
                    // "pt" is read.
                    if (!dicValues.ContainsKey("pt"))
                    {
                        int counts = 0;
                        packetValue = ConvertReadPacketValue(packetValue, metadata, ref counts);
                    }
                }
                pt = packetValue.GetPacketValueDictionary("pt");
            }
            return pt;
        }
        //获取数据包内容
        public static string GetPacketMessage(DJXQMPacketMetadata metadata, DJXQMPacketValue packetValue, ref DJXQMPacketMessage message, ref DJXQMPacketMessage logMessage)
        {
            string pt = string.Empty;
            pt = GetPacketValue(metadata, ref packetValue);
            // message must be non-null. The same value is stored in message, and CloneMessage
            // produces logMessage from it.
            message.Value = packetValue;
            message.PacketName = GetPacketName(message, metadata);
            logMessage = CloneMessage(message);
            return pt;
        }
        //获取数据包内容
        public static string GetPacketMessage(DJXQMPacketMetadata metadata, DJBuffer djBuffer, ref DJXQMPacketMessage message, ref DJXQMPacketMessage logMessage)
        {
            string pt = string.Empty;
            // Because GetPacketMode only returns 1 or 2, message is always replaced by one of the
            // two parsers.
            int packetMode = GetPacketMode(djBuffer);
            if (packetMode == 1)                //二进制
            {
                message = DJXQMPacketBinary.GetPacketMessage(djBuffer);
            }
            else if (packetMode == 2)           //json
            {
                message = DJXQMPacketJson.GetPacketMessage(djBuffer);
            }
            if (message != null)
            {
                DJXQMPacketValue packetValue = message.Value;
                pt = GetPacketValue(metadata, ref packetValue);
                message.Value = packetValue;
                message.PacketName = GetPacketName(message, metadata);
                logMessage = CloneMessage(message);
            }
            return pt;
        }
        //获取数据包内容
        public static void GetPacketMessageByValue(string pt, DJXQMPacketMetadata metadata, DJBuffer djBuffer, ref DJXQMPacketMessage message, ref DJXQMPacketMessage logMessage)
        {
            // message must already exist and carry the Version that the binary reader is given.
            // Only its Value, PacketName and the log copy are updated, using the caller's pt
            // instead of a code read from the value.
            int packetMode = GetPacketMode(djBuffer);
            if (packetMode == 1)                //二进制
            {
                message.Value = DJXQMPacketBinary.GetPacketObj(message.Version, djBuffer);
            }
            else if (packetMode == 2)           //json
            {
                message.Value = DJXQMPacketJson.GetPacketObj(djBuffer);
            }
            if (message != null)
            {
                DJXQMPacketValue packetValue = message.Value;
                GetPacketValue(pt, metadata, ref packetValue);
                message.Value = packetValue;
                message.PacketName = GetPacketName(message, metadata);
                logMessage = CloneMessage(message);
            }
        }
        //获取数据包名
        public static string GetPacketName(DJXQMPacketMessage message, DJXQMPacketMetadata metadata)
        {
            string returnVal = string.Empty;
            // message.Value must be non-null. The code under key "1" is preferred, then the "pt"
            // entry, and that code is looked up in metadata.Memos.
            Dictionary<string, DJXQMPacketValue> dicValues = message.Value.Value as Dictionary<string, DJXQMPacketValue>;
            if (metadata != null && dicValues != null)
            {
                string pt = string.Empty;
                if (string.IsNullOrEmpty(pt) && dicValues.ContainsKey("1"))
                {
                    pt = dicValues["1"].Value.ToString();
                }
                if (string.IsNullOrEmpty(pt) && dicValues.ContainsKey("pt"))
                {
                    pt = dicValues["pt"].Value.ToString();
                }
                returnVal = FenroDex.GetDataValue(metadata.Memos, pt, string.Empty);
            }
            return returnVal;
        }
        //转换数据包内容
        public static DJXQMPacketValue ConvertReadPacketValue(DJXQMPacketValue packetValue, DJXQMPacketMetadata metadata, ref int counts)
        {
            // One counter is shared through all nested sub-packets under "p" and given back on
            // return; nesting deeper than DJConstant.RECURSION throws.
            if (counts > DJConstant.RECURSION)
            {
                throw new Exception();
            }
            else
            {
                ++counts;
            }
            // The node's own code comes from key "1". Its fields are converted first, then each
            // sub-packet in its "p" list, with the same top-level metadata.
            string pt = string.Empty;
            Dictionary<string, DJXQMPacketValue> dicValues = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
            if (dicValues != null && dicValues.ContainsKey("1"))
            {
                pt = dicValues["1"].Value.ToString();
            }
            if (metadata != null && metadata.ChildMetadatas.ContainsKey(pt))
            {
                Dictionary<string, DJXQMPacketMetadata> childMetadata = metadata.ChildMetadatas[pt];
                DJXQMPacketValue.ConvertReadValue(packetValue, childMetadata);
            }
            // Value is read again after the conversion, so the "p" lookup uses whatever dictionary
            // the conversion left.
            dicValues = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
            if (dicValues != null && dicValues.ContainsKey("p"))
            {
                List<DJXQMPacketValue> listValues = dicValues["p"].Value as List<DJXQMPacketValue>;
                if (listValues != null)
                {
                    foreach (DJXQMPacketValue value in listValues)
                    {
                        ConvertReadPacketValue(value, metadata, ref counts);
                    }
                }
            }
            --counts;
            return packetValue;
        }
        //转换包数据包内容
        public static DJXQMPacketValue ConvertReadPacketValue(string pt, DJXQMPacketValue packetValue, DJXQMPacketMetadata metadata, ref int counts)
        {
            if (counts > DJConstant.RECURSION)
            {
                throw new Exception();
            }
            else
            {
                ++counts;
            }
            // Only the sub-packets listed under "p" are converted; this value's own fields are
            // left as they are.
            Dictionary<string, DJXQMPacketValue> dicValues = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
            if (dicValues != null && dicValues.ContainsKey("p"))
            {
                List<DJXQMPacketValue> listValues = dicValues["p"].Value as List<DJXQMPacketValue>;
                if (listValues != null)
                {
                    foreach (DJXQMPacketValue value in listValues)
                    {
                        ConvertReadPacketValue(value, metadata, ref counts);
                    }
                }
            }
            --counts;
            return packetValue;
        }
        //转换包数据包内容
        public static DJXQMPacketMessage ConvertReadMessage(DJXQMPacketMessage message, DJXQMPacketMetadata metadata)
        {
            if (message.Value != null && !message.Value.IsNull)
            {
                // Converts in place and returns the same message; each message starts a fresh
                // counter.
                int counts = 0;
                ConvertReadPacketValue(message.Value, metadata, ref counts);
            }
            return message;
        }
        //转换数据包内容
        public static DJXQMPacketValue ConvertWritePacketValue(DJXQMPacketValue packetValue, DJXQMPacketMetadata metadata, ref int counts)
        {
            if (counts > DJConstant.RECURSION)
            {
                throw new Exception();
            }
            else
            {
                ++counts;
            }
            // The write direction takes the code from "pt" rather than "1". It also converts the
            // sub-packets before the node itself, the reverse of the order in
            // ConvertReadPacketValue.
            string pt = string.Empty;
            Dictionary<string, DJXQMPacketValue> dicValues = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
            if (dicValues != null && dicValues.ContainsKey("pt"))
            {
                pt = dicValues["pt"].Value.ToString();
            }
            if (dicValues != null && dicValues.ContainsKey("p"))
            {
                List<DJXQMPacketValue> listValues = dicValues["p"].Value as List<DJXQMPacketValue>;
                if (listValues != null)
                {
                    foreach (DJXQMPacketValue value in listValues)
                    {
                        ConvertWritePacketValue(value, metadata, ref counts);
                    }
                }
            }
            if (metadata != null && metadata.ChildMetadatas.ContainsKey(pt))
            {
                Dictionary<string, DJXQMPacketMetadata> childMetadata = metadata.ChildMetadatas[pt];
                DJXQMPacketValue.ConvertWriteValue(packetValue, childMetadata);
            }
            --counts;
            return packetValue;
        }
        //转换数据包内容
        public static DJXQMPacketMessage ConvertWriteMessage(DJXQMPacketMessage message, DJXQMPacketMetadata metadata)
        {
            if (message.Value != null && !message.Value.IsNull)
            {
                int counts = 0;
                ConvertWritePacketValue(message.Value, metadata, ref counts);
            }
            return message;
        }
        //克隆数据包
        public static DJXQMPacketMessage CloneMessage(DJXQMPacketMessage message)
        {
            // With no Value, or a Value marked IsNull, the same instance is returned rather than a
            // copy, so changes to it affect both.
            DJXQMPacketMessage messageReturn = message;
            if (message.Value != null && !message.Value.IsNull)
            {
                messageReturn = new DJXQMPacketMessage();
                messageReturn.Length = message.Length;
                messageReturn.No = message.No;
                messageReturn.Version = message.Version;
                messageReturn.Value = DJXQMPacketValue.CloneValue(message.Value);
                messageReturn.PacketName = message.PacketName;
            }
            return messageReturn;
        }
    }
}
