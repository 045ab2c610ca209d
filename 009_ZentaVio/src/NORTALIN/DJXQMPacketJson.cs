/*
 * Converts packets between raw JSON bytes and DJXQMPacketValue trees. DJXQMPacketJson finds where
 * one complete JSON object ends in a buffer, and it forwards reading to DJXQMPacketJsonRead and
 * writing to DJXQMPacketJsonWrite. Reading parses the text with LitJson and maps numbers, strings,
 * arrays and objects onto NUMBER, STRING or BYTE, VALUES and KEY_VALUE values, with a shared
 * counter bounding nesting depth. Writing builds the JSON by hand into a MemoryStream. An optional
 * JsonStringCallback can rewrite number, string and byte text, and a message is wrapped in an
 * envelope with "p_ver", "p" and "p_no" keys.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace ZentaVio.NORTALIN
{
    //json数据包操作
    public class DJXQMPacketJson
    {
        //数据编码
        public static Encoding ENCODING = Encoding.UTF8;
        //获取json数据包内容buffer
        public static DJBuffer GetJsonBuffer(DJBuffer djBuffer)
        {
            // Scans for the '}' that balances the opening '{', skipping braces inside string
            // values, and returns a slice of the same underlying array from djBuffer.Offset
            // through that brace. Returns null if the first byte is not '{' or if the bytes end
            // before the depth is back to zero, so an incomplete packet yields null rather than a
            // partial one.
            DJBuffer djBufferReturn = null;
            // i counts bytes passed before the closing brace, j is the brace depth, k is true
            // inside a string, and l records that the balancing brace was found.
            int i = 0;
            int j = 0;
            bool k = false;
            bool l = false;
            bool esc = false;
            byte[] dataBuffer = djBuffer.Buffer;
            // 123 is '{'; only a buffer that starts an object is scanned.
            if (djBuffer.GetByte(0) != 123)
            {
                return djBufferReturn;
            }
            foreach (byte current in djBuffer)
            {
                // esc is set after an unescaped backslash, so the quote that follows it is
                // escaped; a backslash that is itself escaped does not escape the next byte.
                // 34 is '"' and 92 is '\'. An unescaped quote toggles the in-string flag so braces
                // inside string values are not counted.
                if (current == 34 && !esc)
                {
                    k = !k;
                }
                esc = current == 92 && !esc;
                if (current == 123 && !k)
                {
                    j++;
                }
                // 125 is '}'. Reaching depth zero breaks before i is incremented, so i is the
                // index of the closing brace. Example: for {"a":{}} the inner '}' at index 6
                // brings the depth to 1, and the outer one brings it to 0 at index 7.
                if (current == 125 && !k)
                {
                    j--;
                    if (j == 0)
                    {
                        l = true;
                        break;
                    }
                }
                i++;
            }
            if (l)
            {
                // Length i+1 includes the closing brace; in the example above the slice is 8
                // bytes.
                djBufferReturn = new DJBuffer(djBuffer.Buffer, djBuffer.Offset, i + 1);
            }
            return djBufferReturn; 
        }
        //设置数据包内容
        public static DJBuffer SetPacketObj(DJXQMPacketValue packetValue)
        {
            // Passes no callback, so values are written with JSON escaping only.
            return SetPacketObj(packetValue, null);
        }
        //设置数据包内容
        public static DJBuffer SetPacketObj(DJXQMPacketValue packetValue, JsonStringCallback callback)
        {
            // All JSON writing lives in DJXQMPacketJsonWrite; this class only forwards to it.
            return DJXQMPacketJsonWrite.SetPacketObj(packetValue, callback);
        }
        //设置数据包信息
        public static void SetPacketMessage(System.IO.MemoryStream stream, DJXQMPacketMessage packetMessage)
        {
            SetPacketMessage(stream, packetMessage, null);
        }
        //设置数据包信息
        public static void SetPacketMessage(System.IO.MemoryStream stream, DJXQMPacketMessage packetMessage, JsonStringCallback callback)
        {
            DJXQMPacketJsonWrite.SetPacketMessage(stream, packetMessage, callback);
        }
        //设置数据包信息
        public static void SetPacketMessage(System.IO.MemoryStream stream, byte[] dataBuffer, int no, string version)
        {
            DJXQMPacketJsonWrite.SetPacketMessage(stream, dataBuffer, no, version);
        }
        //获取数据包内容
        public static DJXQMPacketValue GetPacketObj(DJBuffer djBuffer)
        {
            // All JSON reading lives in DJXQMPacketJsonRead.
            return DJXQMPacketJsonRead.GetPacketObj(djBuffer);
        }
        //获取数据包信息
        public static DJXQMPacketMessage GetPacketMessage(DJBuffer djBuffer)
        {
            return DJXQMPacketJsonRead.GetPacketMessage(djBuffer);
        }
    }
    //json数据包操作-读
    public class DJXQMPacketJsonRead
    {
        //获取数据包信息
        public static DJXQMPacketMessage GetPacketMessage(DJBuffer djBuffer)
        {
            // Expects the whole buffer to be one JSON object with "p_no", "p_ver" and "p" members,
            // the shape DJXQMPacketJsonWrite.SetPacketMessage emits. The text is decoded with
            // DJXQMPacketBinary.ENCODING, the same encoding the writer uses.
            DJXQMPacketMessage msg = new DJXQMPacketMessage();
            string packetText = djBuffer.GetString(DJXQMPacketBinary.ENCODING);
            LitJson.JsonData packetObj = LitJson.JsonMapper.ToObject(packetText);
            // Length records the buffer's Current byte count, not the length of any member.
            msg.Length = djBuffer.Current;
            // p_no is read through its text, so both 5 and "5" give the same input to
            // FenroDex.GetDataValueInt, with "0" passed as the second argument.
            msg.No = FenroDex.GetDataValueInt(packetObj["p_no"].ToString(), "0");
            msg.Version = packetObj["p_ver"].ToString();
            // The "p" member is converted by the JsonData overload of GetPacketObj, which starts a
            // fresh depth counter.
            msg.Value = GetPacketObj(packetObj["p"]);
            return msg;
        }
        //获取数据包内容
        public static DJXQMPacketValue GetPacketObj(DJBuffer djBuffer)
        {
            DJXQMPacketValue packetValue = null;
            string packetText = djBuffer.GetString(DJXQMPacketBinary.ENCODING);
            // Empty text gives null instead of a value, so callers receive null for an empty
            // buffer.
            if (!string.IsNullOrEmpty(packetText))
            {
                LitJson.JsonData packetObj = LitJson.JsonMapper.ToObject(packetText);
                packetValue = GetPacketObj(packetObj);
            }
            return packetValue;
        }
        //获取数据包内容
        public static DJXQMPacketValue GetPacketObj(LitJson.JsonData jsonDatas)
        {
            // The root is always built as KEY_VALUE, so jsonDatas is expected to be a JSON object;
            // each member is converted by ReadValue, and the members share one depth counter
            // starting at zero.
            DJXQMPacketValue packetValue = null;
            int counts = 0;
            Dictionary<string, DJXQMPacketValue> packetObj = new Dictionary<string, DJXQMPacketValue>();
            foreach (KeyValuePair<string, LitJson.JsonData> pair in jsonDatas)
            {
                // One counter is shared by the whole tree; it limits the nesting depth, not the
                // number of values read.
                packetObj[pair.Key] = ReadValue(pair.Value, ref counts);
            }
            packetValue = new DJXQMPacketValue();
            packetValue.Type = DJXQMPacketValue.PacketValueType.KEY_VALUE;
            packetValue.Value = packetObj;
            return packetValue;
        }
        //获取数据包值
        public static DJXQMPacketValue ReadValue(LitJson.JsonData jsonData, ref int counts)
        {       
            DJXQMPacketValue packetValue = null;
            // Throws once values are nested deeper than DJConstant.RECURSION allows; the counter
            // is given back on return, so values side by side do not add up.
            if (counts > DJConstant.RECURSION)
            {
                throw new Exception();
            }
            else
            {
                ++counts;
            }
            // Booleans and JSON null match no branch, and a null jsonData skips them all; in these
            // cases the result is null. The writer later emits a null as null inside arrays and
            // drops it inside objects.
            if (jsonData != null)
            {
                if (jsonData.IsInt || jsonData.IsLong || jsonData.IsDouble)
                {
                    // Integers, longs and doubles all become NUMBER holding their text form rather
                    // than a parsed number.
                    packetValue = ReadValueNumber(jsonData);
                }
                else if (jsonData.IsString)
                {
                    packetValue = ReadValueString(jsonData);
                }
                else if (jsonData.IsArray)
                {
                    packetValue = ReadValueArray(jsonData, ref counts);
                }
                else if (jsonData.IsObject)
                {
                    packetValue = ReadValueObject(jsonData, ref counts);
                }
            }
            --counts;
            return packetValue;
        }
        //获取数据包值-数字
        public static DJXQMPacketValue ReadValueNumber(LitJson.JsonData jsonData)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();
            packetValue.Type = DJXQMPacketValue.PacketValueType.NUMBER;
            if (jsonData != null)
            {
                packetValue.Value = jsonData.ToString();
            }
            return packetValue;
        }
        //获取数据包值-字符串
        public static DJXQMPacketValue ReadValueString(LitJson.JsonData jsonData)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();
            packetValue.Type = DJXQMPacketValue.PacketValueType.STRING;
            if (jsonData != null)
            {
                string packetText = jsonData.ToString();
                // A string carrying both the {% and %} markers is treated as hex-encoded bytes,
                // the form WriteValueByte produces; an ordinary string that happens to contain
                // both markers is decoded the same way.
                if (packetText.Contains("{%") && packetText.Contains("%}"))
                {
                    List<byte> listData = new List<byte>();
                    // Every occurrence of both markers is removed, wherever it sits, before the
                    // rest is read in two-character pairs.
                    packetText = packetText.Replace("{%", string.Empty).Replace("%}", string.Empty);
                    // Integer division drops an odd trailing character. Example: {%0a1%} leaves
                    // 0a1, len is 1, and only the pair 0a is decoded.
                    int len = packetText.Length / 2;
                    for (int i = 0; i < len; ++i)
                    {
                        string c = packetText.Substring(i * 2, 2);
                        // Each pair goes through DJXQMPacketBinaryRead.GetIntFromHexString and is
                        // truncated to a byte by the cast.
                        listData.Add((byte)DJXQMPacketBinaryRead.GetIntFromHexString(c));
                    }
                    packetValue.Type = DJXQMPacketValue.PacketValueType.BYTE;
                    packetValue.Value = listData.ToArray();
                }
                else
                {
                    packetValue.Value = packetText;
                }
            }
            return packetValue;
        }
        //获取数据包值-数组
        public static DJXQMPacketValue ReadValueArray(LitJson.JsonData jsonData, ref int counts)
        {
            // Elements keep their order and share the caller's depth counter; an element that
            // ReadValue cannot map stays in the list as a null entry.
            DJXQMPacketValue packetValue = new DJXQMPacketValue();
            packetValue.Type = DJXQMPacketValue.PacketValueType.VALUES;
            if (jsonData != null)
            {
                List<DJXQMPacketValue> packetObj = new List<DJXQMPacketValue>();
                foreach (LitJson.JsonData data in jsonData)
                {
                    packetObj.Add(ReadValue(data, ref counts));
                }
                packetValue.Value = packetObj;
            }
            return packetValue;
        }
        //获取数据包值-键值对
        public static DJXQMPacketValue ReadValueObject(LitJson.JsonData jsonData, ref int counts)
        {
            // Uses the same mapping as the JsonData overload of GetPacketObj, but for nested
            // objects, so the depth counter carries through.
            DJXQMPacketValue packetValue = new DJXQMPacketValue();
            packetValue.Type = DJXQMPacketValue.PacketValueType.KEY_VALUE;
            if (jsonData != null)
            {
                Dictionary<string, DJXQMPacketValue> packetObj = new Dictionary<string, DJXQMPacketValue>();
                foreach (KeyValuePair<string, LitJson.JsonData> pair in jsonData)
                {
                    packetObj[pair.Key] = ReadValue(pair.Value, ref counts);
                }
                packetValue.Value = packetObj;
            }
            return packetValue;
        }
    }
    //json数据包操作-写
    public class DJXQMPacketJsonWrite
    {
        //设置数据包信息
        public static void SetPacketMessage(System.IO.MemoryStream stream, DJXQMPacketMessage packetMessage)
        {
            SetPacketMessage(stream, packetMessage, null);
        }
        //设置数据包信息
        public static void SetPacketMessage(System.IO.MemoryStream stream, DJXQMPacketMessage packetMessage, JsonStringCallback callback)
        {
            // Emits the envelope {"p_ver":version,"p":value,"p_no":number} one piece at a time.
            // The keys and the version go through WriteValue without the callback, so the callback
            // only affects text inside packetMessage.Value.
            DJXQMPacketValue packetValue = null;
            WriteString(stream, "{");
            packetValue = DJXQMPacketValue.CreatePacketValueString("p_ver", 0, 0);
            WriteValue(stream, packetValue);
            WriteString(stream, ":");
            packetValue = DJXQMPacketValue.CreatePacketValueString(packetMessage.Version, 0, 0);
            WriteValue(stream, packetValue);
            WriteString(stream, ",");
            packetValue = DJXQMPacketValue.CreatePacketValueString("p", 0, 0);
            WriteValue(stream, packetValue);
            WriteString(stream, ":");
            // The value is serialised into its own buffer first and then written into stream, so
            // it appears exactly as SetPacketObj produced it.
            DJBuffer djBuffer = SetPacketObj(packetMessage.Value, callback);
            byte[] dataBuffer = djBuffer.GetByte();
            WriteBuffer(stream, dataBuffer);
            WriteString(stream, ",");
            packetValue = DJXQMPacketValue.CreatePacketValueString("p_no", 0, 0);
            WriteValue(stream, packetValue);
            WriteString(stream, ":");
            // No is written as an unquoted number, which GetPacketMessage reads back through the
            // text of p_no.
            packetValue = DJXQMPacketValue.CreatePacketValueNumber(packetMessage.No.ToString(), 0, 0);
            WriteValue(stream, packetValue);
            WriteString(stream, "}");
        }
        //设置数据包信息
        public static void SetPacketMessage(System.IO.MemoryStream stream, byte[] dataBuffer, int no, string version)
        {
            // Uses the same envelope as the overload above, but the "p" value is taken from
            // dataBuffer as already-encoded bytes. Nothing checks that these bytes form JSON, so
            // the caller must supply a serialised value.
            DJXQMPacketValue packetValue = null;
            WriteString(stream, "{");
            packetValue = DJXQMPacketValue.CreatePacketValueString("p_ver", 0, 0);
            WriteValue(stream, packetValue);
            WriteString(stream, ":");
            packetValue = DJXQMPacketValue.CreatePacketValueString(version, 0, 0);
            WriteValue(stream, packetValue);
            WriteString(stream, ",");
            packetValue = DJXQMPacketValue.CreatePacketValueString("p", 0, 0);
            WriteValue(stream, packetValue);
            WriteString(stream, ":");
            DJBuffer djBuffer = new DJBuffer(dataBuffer);
            // Whatever GetByte returns for dataBuffer is written verbatim as the "p" value.
            byte[] dataBuffer2 = djBuffer.GetByte();
            WriteBuffer(stream, dataBuffer2);
            WriteString(stream, ",");
            packetValue = DJXQMPacketValue.CreatePacketValueString("p_no", 0, 0);
            WriteValue(stream, packetValue);
            WriteString(stream, ":");
            packetValue = DJXQMPacketValue.CreatePacketValueNumber(no.ToString(), 0, 0);
            WriteValue(stream, packetValue);
            WriteString(stream, "}");
        }
        //设置数据包内容
        public static DJBuffer SetPacketObj(DJXQMPacketValue packetValue)
        {
            return SetPacketObj(packetValue, null);
        }
        //设置数据包内容
        public static DJBuffer SetPacketObj(DJXQMPacketValue packetValue, JsonStringCallback callback)
        {
            DJBuffer djBuffer = new DJBuffer();
            // Each call writes into a fresh MemoryStream, so the returned buffer holds exactly one
            // serialised value; the stream is disposed after ToArray has taken its bytes.
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
            WriteValue(memoryStream, packetValue, callback);
            byte[] dataBuffer = memoryStream.ToArray();
            djBuffer = new DJBuffer(dataBuffer);
            memoryStream.Dispose();
            return djBuffer;
        }
        //写入包值
        public static void WriteValue(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            WriteValue(stream, packetValue, null);
        }
        //写入包值
        public static void WriteValue(MemoryStream stream, DJXQMPacketValue packetValue, JsonStringCallback callback)
        {
            // A null value, a value marked IsNull, or a Type outside the five cases writes nothing
            // at all. Callers that put separators around the value, such as the envelope writers,
            // still write those separators.
            if (packetValue != null && !packetValue.IsNull)
            {
                switch (packetValue.Type)
                {
                case DJXQMPacketValue.PacketValueType.NUMBER:       //数字
                    WriteValueNumber(stream, packetValue, callback);
                    break;
                case DJXQMPacketValue.PacketValueType.STRING:       //字符串
                    WriteValueString(stream, packetValue, callback);
                    break;
                case DJXQMPacketValue.PacketValueType.VALUES:       //数组
                    WriteValueArray(stream, packetValue, callback);
                    break;
                case DJXQMPacketValue.PacketValueType.KEY_VALUE:    //键值对
                    WriteValueObject(stream, packetValue, callback);
                    break;
                case DJXQMPacketValue.PacketValueType.BYTE:         //byte[]
                    WriteValueByte(stream, packetValue, callback);
                    break;
                default:
                    break;
                }
            }
        }
        //写入包值-数字
        public static void WriteValueNumber(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            WriteValueNumber(stream, packetValue, null);
        }
        //写入包值-数字
        public static void WriteValueNumber(MemoryStream stream, DJXQMPacketValue packetValue, JsonStringCallback callback)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                // A Value that is not a string becomes null through the as cast before
                // FenroDex.GetDataValue is applied with "0".
                string str = packetValue.Value as string;
                str = FenroDex.GetDataValue(str, "0");
                // The callback sees the bare number text, and its result is written unquoted, so
                // it can change the number as it appears in the JSON.
                if (callback != null)
                {
                    str = callback(str);
                }
                WriteString(stream, str);
            }
        }
        //写入包值-字符串
        public static void WriteValueString(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            WriteValueString(stream, packetValue, null);
        }
        //写入包值-字符串
        public static void WriteValueString(MemoryStream stream, DJXQMPacketValue packetValue, JsonStringCallback callback)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                string str = packetValue.Value as string;
                str = FenroDex.GetDataValue(str, string.Empty);
                if (callback != null)
                {
                    // The callback runs before escaping, so whatever it returns is still escaped
                    // and quoted.
                    str = callback(str);
                }
                // Backslashes must be doubled first; if this ran later, it would also double the
                // backslashes just added for quotes and control characters. Example: a"b becomes
                // a\"b here, not a\\"b.
                str = str.Replace("\\", "\\\\");
                str = str.Replace("\"", "\\\"");
                str = str.Replace("\b", "\\b");
                str = str.Replace("\t", "\\t");
                str = str.Replace("\f", "\\f");
                str = str.Replace("\r", "\\r");
                str = str.Replace("\n", "\\n");
                WriteString(stream, "\"" + str + "\"");
            }
        }
        //写入包值-数组
        public static void WriteValueArray(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            WriteValueArray(stream, packetValue, null);
        }
        //写入包值-数组
        public static void WriteValueArray(MemoryStream stream, DJXQMPacketValue packetValue, JsonStringCallback callback)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                // A Value that is not a List of DJXQMPacketValue writes nothing, not even the
                // brackets.
                List<DJXQMPacketValue> listValues = packetValue.Value as List<DJXQMPacketValue>;
                if (listValues != null)
                {
                    WriteString(stream, "[");
                    // Counts down so a comma follows every item except the last. A null item
                    // is written as null.
                    int times = listValues.Count;
                    foreach (DJXQMPacketValue item in listValues)
                    {
                        --times;
                        if (item == null || item.IsNull)
                        {
                            WriteString(stream, "null");
                        }
                        else
                        {
                            WriteValue(stream, item, callback);
                        }
                        if (times > 0)
                        {
                            WriteString(stream, ",");
                        }
                    }
                    WriteString(stream, "]");
                }
            }
        }
        //写入包值-键值对
        public static void WriteValueObject(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            WriteValueObject(stream, packetValue, null);
        }
        //写入包值-键值对
        public static void WriteValueObject(MemoryStream stream, DJXQMPacketValue packetValue, JsonStringCallback callback)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                // Pairs are written in the dictionary's enumeration order.
                Dictionary<string, DJXQMPacketValue> dicValues = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
                if (dicValues != null)
                {
                    WriteString(stream, "{");
                    // Entries whose value is null or IsNull are skipped. times counts the pairs
                    // actually written, so a comma goes only before the second and later ones, and
                    // a skipped last entry leaves no trailing comma. Example: a:1, b:null, c:2
                    // writes "a":1,"c":2.
                    int times = 0;
                    foreach (KeyValuePair<string, DJXQMPacketValue> item in dicValues)
                    {
                        DJXQMPacketValue key = DJXQMPacketValue.CreatePacketValueString(item.Key.ToString(), 0, 0);
                        DJXQMPacketValue value = item.Value;
                        if (value != null && !value.IsNull)
                        {
                            if (times > 0)
                            {
                                WriteString(stream, ",");
                            }
                            // Keys go through WriteValueString with the callback, so here the
                            // callback can rewrite keys as well as values.
                            WriteValueString(stream, key, callback);
                            WriteString(stream, ":");
                            WriteValue(stream, value, callback);
                            ++times;
                        }
                    }
                    WriteString(stream, "}");
                }
            }
        }
        //写入包值-byte[]
        public static void WriteValueByte(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            WriteValueByte(stream, packetValue, null);
        }
        //写入包值-byte[]
        public static void WriteValueByte(MemoryStream stream, DJXQMPacketValue packetValue, JsonStringCallback callback)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                // Each byte becomes two hex characters, padded on the left with '0', placed
                // between {% and %} inside quotes; ReadValueString turns this form back into BYTE.
                byte[] results = packetValue.Value as byte[];
                StringBuilder stringBuilder = new StringBuilder();
                foreach (byte b in results)
                {
                    stringBuilder.AppendFormat("{0}", DJXQMPacketBinaryWrite.GetHexStringFromInt(b).PadLeft(2, '0'));
                }
                string str = "\"{%" + stringBuilder.ToString() + "%}\"";
                // Unlike the string case, the callback receives the quoted text, and its result is
                // written without escaping.
                if (callback != null)
                {
                    str = callback(str);
                }
                WriteString(stream, str);
            }
        }
        //写入字符串
        public static void WriteString(MemoryStream stream, string data)
        {
            // Encodes with DJXQMPacketBinary.ENCODING, the same encoding the reader decodes with.
            DJXQMPacketJsonWrite.WriteBuffer(stream, DJXQMPacketBinary.ENCODING.GetBytes(data));
        }
        //写入数据包
        public static void WriteBuffer(MemoryStream stream, byte[] buffer)
        {
            // Writes the whole array at the stream's current position.
            int count = buffer.Length;
            stream.Write(buffer, 0, count);
        }
    }
}
