/*
 * Parses the binary packet format back into DJXQMPacketValue trees. A frame is read in order: a
 * start token, a hex length, then a hex sequence number and a version text, each ended by a 0
 * byte, then a payload cut to the size the length implies, then an end token. The version picks a
 * JSON, MsgPack or native decoder. A native value starts with a type byte (7 bytes, 6 object, 5
 * array, 4 string, anything else a number), and most native values end with a 0 byte. Each reader
 * therefore moves the shared DJBuffer past exactly what it consumed before the next reader starts.
 * Nesting depth is tracked by a ref counter shared by ReadValue and the container readers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace ZentaVio.NORTALIN
{
    public class DJXQMPacketBinaryRead
    {
        /// <summary>
        /// Reads one whole frame and decodes its payload. offset counts only the bytes of the
        /// sequence number and version texts, and their two 0 terminators are taken off when the
        /// payload size is computed. Example: No "1A", version "C1" and a 10-byte payload give an
        /// inner length of 2+1+2+1+10 = 16, sent as hex "10", so len = 16 - 4 - 2 = 10.
        /// </summary>
        public static DJXQMPacketMessage GetPacketMessage(DJBuffer djBuffer)
        {
            DJXQMPacketMessage packetMessage = null;
            DJXQMPacketMessage temp = new DJXQMPacketMessage();
            int offset = 0;
            DJBuffer buffer = null;
            DJXQMPacketValue packetValue = null;
            //block start
            djBuffer.Forward(1);
            // The Forward(1) above has skipped the start token. ReadValueNumber then consumes the
            // hex length text together with its 0.
            packetValue = ReadValueNumber(djBuffer);
            temp.Length = GetIntFromHexString(packetValue.Value.ToString());//length
            // ReadValueEndToken copies bytes up to the next 0 but does not move the source. Each
            // call is therefore followed by a Forward of the copied size and then a Forward(1) for
            // the 0 itself.
            buffer = ReadValueEndToken(djBuffer);
            djBuffer.Forward(buffer.Current);
            temp.No = GetIntFromHexString(buffer.GetString(DJXQMPacketBinary.ENCODING));//no
            offset += buffer.Current;
            djBuffer.Forward(1);
            buffer = ReadValueEndToken(djBuffer);
            djBuffer.Forward(buffer.Current);
            temp.Version = buffer.GetString(DJXQMPacketBinary.ENCODING);//类型
            offset += buffer.Current;
            djBuffer.Forward(1);
            //防止自定义类型出现终结符
            int len = temp.Length - offset - 2;
            // GetSubBuffer throws when len is negative or runs past the bytes that are left, for
            // example when the declared length is smaller than the header it must include.
            buffer = GetSubBuffer(djBuffer, len);
            djBuffer.Forward(len);
            // Decoding works on the separate slice object, and djBuffer has already been moved
            // past the payload above.
            temp.Value = GetPacketObj(temp.Version, buffer);
            packetMessage = temp;
            djBuffer.Forward(1);
            return packetMessage;
        }

        /// <summary>
        /// Walks the frame the same way as GetPacketMessage but returns the payload bytes
        /// undecoded, so the version is read and not used. This is the read side of the
        /// SetPacketMessage overload that takes raw bytes.
        /// </summary>
        public static byte[] GetPacketBuffer(DJBuffer djBuffer)
        {
            byte[] buffer = new byte[0];
            DJXQMPacketMessage temp = new DJXQMPacketMessage();
            int offset = 0;
            DJBuffer tempBuffer = null;
            DJXQMPacketValue packetValue = null;
            //block start
            djBuffer.Forward(1);
            packetValue = ReadValueNumber(djBuffer);
            temp.Length = GetIntFromHexString(packetValue.Value.ToString());//length
            tempBuffer = ReadValueEndToken(djBuffer);
            djBuffer.Forward(tempBuffer.Current);
            temp.No = GetIntFromHexString(tempBuffer.GetString(DJXQMPacketBinary.ENCODING));//no
            offset += tempBuffer.Current;
            djBuffer.Forward(1);
            tempBuffer = ReadValueEndToken(djBuffer);
            djBuffer.Forward(tempBuffer.Current);
            temp.Version = tempBuffer.GetString(DJXQMPacketBinary.ENCODING);//类型
            offset += tempBuffer.Current;
            djBuffer.Forward(1);
            //防止自定义类型出现终结符
            int len = temp.Length - offset - 2;
            tempBuffer = GetSubBuffer(djBuffer, len);
            djBuffer.Forward(len);
            buffer = tempBuffer.GetByte();
            djBuffer.Forward(1);
            return buffer;
        }

        /// <summary>
        /// Chooses the payload decoder from the version text: "C1" or "2" go to the JSON reader,
        /// "C3" or "3" go to the MsgPack reader, and any other text uses the native key/value
        /// layout handled here.
        /// </summary>
        public static DJXQMPacketValue GetPacketObj(string version, DJBuffer djBuffer)
        {
            DJXQMPacketValue packetValue = null;
            if (version == "C1" || version == "2")
            {
                packetValue = DJXQMPacketJsonRead.GetPacketObj(djBuffer);
            }
            else if (version == "C3" || version == "3")
            {
                packetValue = DJXQMPacketMsgPackRead.GetPacketObj(djBuffer);
            }
            else
            {
                DJXQMPacketValue temp = null;
                Dictionary<string, DJXQMPacketValue> dict = new Dictionary<string, DJXQMPacketValue>();
                int counts = 0;
                // The native payload has no count and no closing token, so pairs are read until
                // the slice is empty. This is why the slice must be cut to the exact payload size
                // first. When a key repeats, the last value read is kept.
                while (djBuffer.Current > 0)
                {
                    // Keys are stored in number form, so a leading byte 3 turns into '-' and each
                    // byte 4 turns into '.' in the key text.
                    temp = ReadValueNumber(djBuffer);
                    string key = temp.GetString();
                    temp = ReadValue(djBuffer, ref counts);
                    dict[key] = temp;
                }
                packetValue = new DJXQMPacketValue();
                packetValue.Type = 6;
                packetValue.Value = dict;
            }
            return packetValue;
        }

        /// <summary>
        /// Dispatches on the type byte at the current position. It returns null when the buffer is
        /// null or has no bytes left, and the array and object readers stop at that null. counts is
        /// the current nesting depth; once it passes DJConstant.RECURSION an exception is thrown
        /// before anything is read.
        /// </summary>
        public static DJXQMPacketValue ReadValue(DJBuffer djBuffer, ref int counts)
        {
            DJXQMPacketValue packetValue = null;
            if (counts > DJConstant.RECURSION)
            {
                throw new Exception();
            }
            counts++;
            if (djBuffer != null)
            {
                int size = djBuffer.Current;
                byte first = djBuffer.GetByte(0);
                byte second = djBuffer.GetByte(1);
                if (size > 0)
                {
                    switch (first)
                    {
                        case 7:
                            // For a byte value, the second byte is the compression code written as
                            // text: '0' means plain, '1' means BCD and '2' means gzip, matching
                            // what WriteValueByte and WriteValueCompress emit.
                            int compress = FenroDex.GetDataValueInt(DJXQMPacketBinary.ENCODING.GetString(new byte[] { second }), "0");
                            if (compress == 0)
                            {
                                packetValue = ReadValueByte(djBuffer);
                            }
                            else
                            {
                                // ReadValueCompress moves the outer buffer past the whole
                                // compressed block and returns the unpacked bytes. Those bytes are
                                // a complete encoded value that the writer serialised before
                                // compressing it.
                                packetValue = ReadValueCompress(djBuffer, compress);
                                byte[] buffer = packetValue.Value as byte[];
                                if (buffer != null)
                                {
                                    djBuffer = new DJBuffer(buffer, 0, buffer.Length);
                                    // The nested parse shares counts, so each compressed layer
                                    // adds to the depth. Compress is stored on the result, so
                                    // writing the value again compresses it the same way.
                                    packetValue = ReadValue(djBuffer, ref counts);
                                    if (packetValue == null)
                                    {
                                        packetValue = new DJXQMPacketValue();
                                    }
                                    packetValue.Compress = compress;
                                }
                            }
                            break;
                        case 6:
                            packetValue = ReadValueObject(djBuffer, ref counts);
                            break;
                        case 5:
                            packetValue = ReadValueArray(djBuffer, ref counts);
                            break;
                        case 4:
                            packetValue = ReadValueString(djBuffer);
                            break;
                        default:
                            packetValue = ReadValueNumber(djBuffer);
                            break;
                    }
                }
            }
            // The counter holds the nesting depth, so siblings do not add up.
            counts--;
            return packetValue;
        }

        /// <summary>
        /// Reads number text up to the next 0 and consumes that 0. A leading byte 3 stands for '-'
        /// and every byte 4 stands for '.', so the bytes 3 '1' '2' 4 '5' 0 give "-12.5". The value
        /// stays as text, and each caller parses it as hex or decimal. If no 0 is found, nothing is
        /// consumed and Value is left unset.
        /// </summary>
        public static DJXQMPacketValue ReadValueNumber(DJBuffer djBuffer)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();
            packetValue.Type = 3;
            if (djBuffer != null)
            {
                int pre = 0;
                int size = 0;
                DJBuffer buffer = null;
                int len = djBuffer.Current;
                byte first = djBuffer.GetByte(0);
                pre = 0;
                djBuffer.Forward(pre);
                buffer = ReadValueEndToken(djBuffer);
                if (buffer != null)
                {
                    size = buffer.Current;
                    djBuffer.Forward(size);
                    MemoryStream stream = new MemoryStream();
                    packetValue.Kind = (byte)0;
                    if (first == 3)
                    {
                        buffer.Forward(1);
                        stream.WriteByte(0x2D);
                    }
                    foreach (byte b in buffer)
                    {
                        if (b == 4)
                        {
                            stream.WriteByte(0x2E);
                        }
                        else
                        {
                            stream.WriteByte(b);
                        }
                    }
                    packetValue.Value = DJXQMPacketBinary.ENCODING.GetString(stream.ToArray());
                    stream.Dispose();
                    djBuffer.Forward(1);
                }
            }
            return packetValue;
        }

        /// <summary>
        /// Skips the type byte 4, reads up to the next 0 and consumes it. When the first content
        /// byte is 3, the string was written in Kind 1 form, where each encoded byte is a 3
        /// followed by its decimal digits. For example, 3 '6' '5' 3 '6' '6' yields bytes 65 and 66,
        /// which are then decoded with DJXQMPacketBinary.ENCODING.
        /// </summary>
        public static DJXQMPacketValue ReadValueString(DJBuffer djBuffer)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();
            packetValue.Type = 4;
            if (djBuffer != null)
            {
                int pre = 0;
                int size = 0;
                DJBuffer buffer = null;
                int len = djBuffer.Current;
                byte first = djBuffer.GetByte(0);
                byte second = djBuffer.GetByte(1);
                pre = 1;
                djBuffer.Forward(pre);
                buffer = ReadValueEndToken(djBuffer);
                if (buffer != null)
                {
                    size = buffer.Current;
                    djBuffer.Forward(size);
                    // second was read before the type byte was skipped, so it holds the first
                    // content byte. An empty Kind 1 string is written as 4 0, so it reads back as
                    // a plain empty string with Kind 0.
                    if (second == 3)
                    {
                        packetValue.Kind = (byte)1;
                        MemoryStream stream = new MemoryStream();
                        MemoryStream char13 = new MemoryStream();
                        foreach (byte b in buffer)
                        {
                            if (b == 3)
                            {
                                if (stream.Length != 0)
                                {
                                    string strdata = DJXQMPacketBinary.ENCODING.GetString(stream.ToArray());
                                    char13.WriteByte(Convert.ToByte(strdata));
                                    stream.SetLength(0);
                                }
                            }
                            else
                            {
                                stream.WriteByte(b);
                            }
                        }
                        // The last digit group has no 3 after it, so it is flushed once the loop
                        // ends.
                        if (stream.Length != 0)
                        {
                            string strdata = DJXQMPacketBinary.ENCODING.GetString(stream.ToArray());
                            char13.WriteByte(Convert.ToByte(strdata));
                            stream.SetLength(0);
                        }
                        buffer = new DJBuffer(char13.ToArray());
                        stream.Dispose();
                        char13.Dispose();
                    }
                    packetValue.Value = buffer.GetString(DJXQMPacketBinary.ENCODING);
                    djBuffer.Forward(1);
                }
            }
            return packetValue;
        }

        /// <summary>
        /// The layout is 5, the element count as decimal number text with its 0, the elements, and
        /// a closing 0. Reading stops early at the first null element. A count that does not parse
        /// becomes 0, which gives an empty list.
        /// </summary>
        public static DJXQMPacketValue ReadValueArray(DJBuffer djBuffer, ref int counts)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();
            packetValue.Type = 5;
            if (djBuffer != null)
            {
                int pre = 0;
                int size = 0;
                List<DJXQMPacketValue> list = null;
                int len = djBuffer.Current;
                byte first = djBuffer.GetByte(0);
                byte second = djBuffer.GetByte(1);
                pre = 1;
                djBuffer.Forward(pre);
                DJXQMPacketValue pv = ReadValueNumber(djBuffer);
                if (pv != null && !pv.IsNull)
                {
                    size = GetIntFromDecimalString(pv.Value.ToString());
                    list = new List<DJXQMPacketValue>();
                    for (int i = 0; i < size; i++)
                    {
                        pv = ReadValue(djBuffer, ref counts);
                        if (pv != null)
                        {
                            list.Add(pv);
                        }
                        else
                        {
                            break;
                        }
                    }
                    packetValue.Value = list;
                    djBuffer.Forward(1);
                }
            }
            return packetValue;
        }

        /// <summary>
        /// Uses the same layout as an array but with 6 as the type byte, and each entry is a key in
        /// number form followed by its value. A later duplicate key replaces the earlier one.
        /// </summary>
        public static DJXQMPacketValue ReadValueObject(DJBuffer djBuffer, ref int counts)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();
            packetValue.Type = 6;
            if (djBuffer != null)
            {
                int pre = 0;
                int size = 0;
                Dictionary<string, DJXQMPacketValue> dict = null;
                int len = djBuffer.Current;
                byte first = djBuffer.GetByte(0);
                byte second = djBuffer.GetByte(1);
                pre = 1;
                djBuffer.Forward(pre);
                DJXQMPacketValue pv = ReadValueNumber(djBuffer);
                if (pv != null && !pv.IsNull)
                {
                    size = GetIntFromDecimalString(pv.Value.ToString());
                    dict = new Dictionary<string, DJXQMPacketValue>();
                    for (int i = 0; i < size; i++)
                    {
                        pv = ReadValueNumber(djBuffer);
                        string key = pv.GetString();
                        pv = ReadValue(djBuffer, ref counts);
                        if (pv != null)
                        {
                            dict[key] = pv;
                        }
                        else
                        {
                            break;
                        }
                    }
                    packetValue.Value = dict;
                    djBuffer.Forward(1);
                }
            }
            return packetValue;
        }

        /// <summary>
        /// Skips the type byte 7 and the '0' code, reads the byte count as hex text, takes exactly
        /// that many raw bytes (which may include 0 bytes), and consumes the closing 0. Example: 7
        /// '0' '1' '4' 0, then 20 bytes, then 0.
        /// </summary>
        public static DJXQMPacketValue ReadValueByte(DJBuffer djBuffer)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();
            packetValue.Type = 7;
            if (djBuffer != null)
            {
                int pre = 0;
                int size = 0;
                DJBuffer buffer = null;
                int len = djBuffer.Current;
                byte first = djBuffer.GetByte(0);
                byte second = djBuffer.GetByte(1);
                pre = 2;
                djBuffer.Forward(pre);
                DJXQMPacketValue pv = ReadValueNumber(djBuffer);
                if (pv != null && !pv.IsNull)
                {
                    size = GetIntFromHexString(pv.Value.ToString());
                    buffer = GetSubBuffer(djBuffer, size);
                    djBuffer.Forward(size);
                    packetValue.Value = buffer.GetByte();
                    djBuffer.Forward(1);
                }
            }
            return packetValue;
        }

        /// <summary>
        /// Returns the unpacked bytes of a compressed block as Value. A BCD block (code 1) has no
        /// length and runs to the next 0; a gzip block (code 2) carries a hex length that is one
        /// more than the packed byte count. An unknown code consumes nothing.
        /// </summary>
        public static DJXQMPacketValue ReadValueCompress(DJBuffer djBuffer, int compress)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();
            packetValue.Type = 7;
            if (djBuffer != null)
            {
                int pre = 0;
                int size = 0;
                DJBuffer buffer = null;
                switch (compress)
                {
                    case 1:
                        pre = 2;
                        djBuffer.Forward(pre);
                        buffer = ReadValueEndToken(djBuffer);
                        if (buffer != null)
                        {
                            size = buffer.Current;
                            djBuffer.Forward(size);
                            buffer = GetUnCompressBuffer(buffer, compress);
                            byte[] d = buffer != null ? buffer.GetByte() : null;
                            packetValue.Value = d;
                        }
                        djBuffer.Forward(1);
                        break;
                    case 2:
                        pre = 2;
                        djBuffer.Forward(pre);
                        DJXQMPacketValue pv = ReadValueNumber(djBuffer);
                        if (pv != null && !pv.IsNull)
                        {
                            size = GetIntFromHexString(pv.Value.ToString());
                        }
                        // Undoes the +1 that the writer adds, so a length of "15" (21) means 20
                        // packed bytes. If the length does not parse, size becomes -1 and
                        // GetSubBuffer throws.
                        size--;
                        buffer = GetSubBuffer(djBuffer, size);
                        djBuffer.Forward(size);
                        buffer = GetUnCompressBuffer(buffer, compress);
                        byte[] t = buffer != null ? buffer.GetByte() : null;
                        packetValue.Value = t;
                        djBuffer.Forward(1);
                        break;
                    default:
                        break;
                }
            }
            return packetValue;
        }

        public static DJBuffer GetUnCompressBuffer(DJBuffer djBuffer, int compress)
        {
            DJBuffer buffer = null;
            if (djBuffer != null)
            {
                switch (compress)
                {
                    case 1:
                        buffer = UnCompressBCD(djBuffer);
                        break;
                    case 2:
                        buffer = UnCompressGzip(djBuffer);
                        break;
                    default:
                        break;
                }
            }
            return buffer;
        }

        /// <summary>
        /// Splits each byte into two nibbles, high first, and looks up each nonzero nibble in
        /// DJXQMPacketBinary.UNBCDCHARMAP. A 0 nibble is padding and adds nothing, which drops the
        /// filler that CompressBCD adds for odd lengths. A nibble at or past the map length makes
        /// the call return null. A null or empty input gives an empty buffer.
        /// </summary>
        public static DJBuffer UnCompressBCD(DJBuffer djBuffer)
        {
            DJBuffer buffer = null;
            byte[] charmap = DJXQMPacketBinary.UNBCDCHARMAP;
            MemoryStream stream = new MemoryStream();
            byte[] temp;
            if (djBuffer != null)
            {
                foreach (byte b in djBuffer)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        int v = i == 0 ? b >> 4 : b & 0xF;
                        if (v != 0 && v < charmap.Length)
                        {
                            stream.WriteByte(charmap[v]);
                        }
                        else if (v != 0)
                        {
                            return buffer;
                        }
                    }
                }
            }
            temp = stream.ToArray();
            stream.Dispose();
            buffer = new DJBuffer(temp, 0, temp.Length);
            return buffer;
        }

        public static DJBuffer UnCompressGzip(DJBuffer djBuffer)
        {
            DJBuffer buffer = null;
            if (djBuffer != null)
            {
                byte[] temp = FenroDex.UnGunZipMessage(djBuffer.GetByte());
                buffer = new DJBuffer(temp, 0, temp.Length);
            }
            return buffer;
        }

        public static char GetDecimalCharFromString(string value)
        {
            return Convert.ToChar(FenroDex.GetDataValueInt(value, "0"));
        }

        /// <summary>
        /// Returns 0 for text that is not a decimal int, so a bad array or object count reads as
        /// empty.
        /// </summary>
        public static int GetIntFromDecimalString(string data)
        {
            int result = 0;
            if (!int.TryParse(data, out result))
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Parses hex text such as "1A" to 26, and any failure gives 0. "FFFFFFFF" parses to -1,
        /// which matches what GetHexStringFromInt writes for -1.
        /// </summary>
        public static int GetIntFromHexString(string data)
        {
            int result = 0;
            try
            {
                result = Convert.ToInt32(data, 16);
            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// Builds a view of the next size bytes from the source's Buffer and Offset without moving
        /// the source, so callers Forward past it themselves.
        /// </summary>
        private static DJBuffer GetSubBuffer(DJBuffer djBuffer, int size)
        {
            if (size < 0 || size > djBuffer.Current)
            {
                throw new Exception();
            }
            return new DJBuffer(djBuffer.Buffer, djBuffer.Offset, size);
        }

        /// <summary>
        /// Copies the bytes before the first 0 into a new buffer and leaves the source position
        /// unchanged. It returns null when no 0 is found, and an empty buffer when the next byte is
        /// already 0.
        /// </summary>
        public static DJBuffer ReadValueEndToken(DJBuffer djBuffer)
        {
            DJBuffer blockBuffer = null;
            MemoryStream stream = new MemoryStream();
            bool flag = false;
            if (djBuffer != null)
            {
                foreach (byte b in djBuffer)
                {
                    if (b == 0)
                    {
                        flag = true;
                        break;
                    }
                    stream.WriteByte(b);
                }
            }
            if (flag)
            {
                byte[] buffer = stream.ToArray();
                stream.Dispose();
                blockBuffer = new DJBuffer(buffer, 0, buffer.Length);
            }
            return blockBuffer;
        }
    }
}
