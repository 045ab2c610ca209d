/*
 * Serialises DJXQMPacketValue trees into the binary packet format that DJXQMPacketBinaryRead
 * parses, and sets compression flags on a tree beforehand. A frame is built in two passes. First
 * the sequence number, version and payload go to a scratch stream so their total length is known.
 * Then start token 1, that length in hex, the scratch bytes and end token 2 go to the caller's
 * stream. WriteValue dispatches on Type, and when a value has a nonzero Compress code it
 * serialises the value to a scratch stream and emits it as a compressed byte block instead. The
 * Set, Update and Check methods walk a tree to choose Compress codes and string Kind, and they
 * only take effect if run before writing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ZentaVio.NORTALIN
{
    public class DJXQMPacketBinaryWrite
    {
        /// <summary>
        /// Clears Compress on a value and everything below it, and sets strings back to Kind 0, so
        /// the next write emits plain text with no compressed blocks. counts is the nesting depth:
        /// it is checked against DJConstant.RECURSION, raised for each level and lowered on the way
        /// out. Callers start it at 0.
        /// </summary>
        public static void SetPacketsUnCompress(DJXQMPacketValue packetValue, ref int counts)
        {
            if (counts > DJConstant.RECURSION)
            {
                throw new Exception();
            }
            counts++;
            if (packetValue != null && !packetValue.IsNull)
            {
                packetValue.Compress = 0;
                switch (packetValue.Type)
                {
                    case 4:
                        packetValue.Kind = (byte)0;
                        break;
                    case 5:
                        List<DJXQMPacketValue> l1 = packetValue.Value as List<DJXQMPacketValue>;
                        foreach (DJXQMPacketValue p1 in l1)
                        {
                            SetPacketsUnCompress(p1, ref counts);
                        }
                        break;
                    case 6:
                        Dictionary<string, DJXQMPacketValue> l2 = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
                        foreach (KeyValuePair<string, DJXQMPacketValue> p2 in l2)
                        {
                            SetPacketsUnCompress(p2.Value, ref counts);
                        }
                        break;
                    default:
                        break;
                }
            }
            counts--;
        }

        /// <summary>
        /// Marks each string in the tree whose text matches DJXQMPacketBinary.BCDREGEX as Kind 1,
        /// so WriteValueString writes it using only the byte 3 and ASCII digits. Strings that do
        /// not match keep their current Kind, and Compress is not changed.
        /// </summary>
        public static void UpdatePacketsBCDCompress(DJXQMPacketValue packetValue, ref int counts)
        {
            if (counts > DJConstant.RECURSION)
            {
                throw new Exception();
            }
            counts++;
            if (packetValue != null && !packetValue.IsNull)
            {
                switch (packetValue.Type)
                {
                    case 4:
                        Match m = DJXQMPacketBinary.BCDREGEX.Match(packetValue.Value.ToString());
                        if (m.Success)
                        {
                            packetValue.Kind = (byte)1;
                        }
                        break;
                    case 5:
                        List<DJXQMPacketValue> l1 = packetValue.Value as List<DJXQMPacketValue>;
                        foreach (DJXQMPacketValue p1 in l1)
                        {
                            UpdatePacketsBCDCompress(p1, ref counts);
                        }
                        break;
                    case 6:
                        Dictionary<string, DJXQMPacketValue> l2 = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
                        foreach (KeyValuePair<string, DJXQMPacketValue> p2 in l2)
                        {
                            UpdatePacketsBCDCompress(p2.Value, ref counts);
                        }
                        break;
                    default:
                        break;
                }
            }
            counts--;
        }

        /// <summary>
        /// Dispatches on Type to the per-type setters below. Null or IsNull values, and types
        /// outside 3 to 7, are left as they are.
        /// </summary>
        public static void SetPacketsCompress(DJXQMPacketValue packetValue, int compress)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                switch (packetValue.Type)
                {
                    case 3:
                        SetPacketCompressNumber(packetValue, compress);
                        break;
                    case 4:
                        SetPacketCompressString(packetValue, compress);
                        break;
                    case 5:
                        SetPacketCompressArray(packetValue, compress);
                        break;
                    case 6:
                        SetPacketCompressObject(packetValue, compress);
                        break;
                    case 7:
                        SetPacketCompressByte(packetValue, compress);
                        break;
                    default:
                        break;
                }
            }
        }

        public static void SetPacketCompressNumber(DJXQMPacketValue packetValue, int compress)
        {
            packetValue.Compress = compress;
        }

        /// <summary>
        /// A string asked for BCD (code 1) is also switched to Kind 1 when its text matches
        /// BCDREGEX. Otherwise it keeps its Kind while still carrying code 1.
        /// </summary>
        public static void SetPacketCompressString(DJXQMPacketValue packetValue, int compress)
        {
            packetValue.Compress = compress;
            if (compress == 1)
            {
                int count = 0;
                UpdatePacketsBCDCompress(packetValue, ref count);
            }
        }

        /// <summary>
        /// For BCD, the array is packed as one block only when no byte value (Type 7) appears
        /// anywhere inside it, because the check clears compress2 when it finds one. Otherwise the
        /// array itself stays uncompressed and each element gets its own SetPacketsCompress call
        /// with code 1. Byte elements then end with 0, while the other elements are packed one by
        /// one. Any other code, such as gzip 2, is set on the whole array.
        /// </summary>
        public static void SetPacketCompressArray(DJXQMPacketValue packetValue, int compress)
        {
            if (compress == 1)
            {
                int compress2 = compress;
                CheckPacketsBCDCompress(packetValue, ref compress2);
                if (compress2 == 1)
                {
                    int count = 0;
                    // Switches every matching string inside the array to Kind 1, using a depth
                    // counter that starts at 0.
                    packetValue.Compress = compress2;
                    UpdatePacketsBCDCompress(packetValue, ref count);
                }
                else
                {
                    packetValue.Compress = 0;
                    List<DJXQMPacketValue> l = packetValue.Value as List<DJXQMPacketValue>;
                    foreach (DJXQMPacketValue p in l)
                    {
                        SetPacketsCompress(p, compress);
                    }
                }
            }
            else
            {
                packetValue.Compress = compress;
            }
        }

        /// <summary>
        /// Applies the same rule as SetPacketCompressArray to the dictionary's values; keys are not
        /// touched.
        /// </summary>
        public static void SetPacketCompressObject(DJXQMPacketValue packetValue, int compress)
        {
            if (compress == 1)
            {
                int compress2 = compress;
                CheckPacketsBCDCompress(packetValue, ref compress2);
                if (compress2 == 1)
                {
                    packetValue.Compress = compress2;
                    int count = 0;
                    UpdatePacketsBCDCompress(packetValue, ref count);
                }
                else
                {
                    packetValue.Compress = 0;
                    Dictionary<string, DJXQMPacketValue> dict = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
                    foreach (KeyValuePair<string, DJXQMPacketValue> pair in dict)
                    {
                        SetPacketsCompress(pair.Value, compress);
                    }
                }
            }
            else
            {
                packetValue.Compress = compress;
            }
        }

        /// <summary>
        /// On the path from SetPacketsCompress the value is a non-null Type 7 value. For such a
        /// value CheckPacketsBCDCompress always sets crs to 0, so a byte value ends with Compress 0
        /// whatever code was asked for.
        /// </summary>
        public static void SetPacketCompressByte(DJXQMPacketValue packetValue, int compress)
        {
            int crs = compress;
            CheckPacketsBCDCompress(packetValue, ref crs);
            packetValue.Compress = crs;
        }

        /// <summary>
        /// Sets compress to 0 when the tree under packetValue holds any non-null byte value, and
        /// otherwise leaves it unchanged. Numbers and strings do not affect the result.
        /// </summary>
        public static void CheckPacketsBCDCompress(DJXQMPacketValue packetValue, ref int compress)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                switch (packetValue.Type)
                {
                    case 5:
                        CheckPacketBCDCompressArray(packetValue, ref compress);
                        break;
                    case 6:
                        CheckPacketBCDCompressObject(packetValue, ref compress);
                        break;
                    case 7:
                        CheckPacketBCDCompressByte(packetValue, ref compress);
                        break;
                    default:
                        break;
                }
            }
        }

        public static void CheckPacketBCDCompressByte(DJXQMPacketValue packetValue, ref int compress)
        {
            compress = 0;
        }

        public static void CheckPacketBCDCompressArray(DJXQMPacketValue packetValue, ref int compress)
        {
            List<DJXQMPacketValue> list = packetValue.Value as List<DJXQMPacketValue>;
            foreach (DJXQMPacketValue p in list)
            {
                CheckPacketsBCDCompress(p, ref compress);
            }
        }

        public static void CheckPacketBCDCompressObject(DJXQMPacketValue packetValue, ref int compress)
        {
            Dictionary<string, DJXQMPacketValue> dict = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
            foreach (KeyValuePair<string, DJXQMPacketValue> pair in dict)
            {
                CheckPacketsBCDCompress(pair.Value, ref compress);
            }
        }

        /// <summary>
        /// Writes one frame and, as a side effect, sets packetMessage.Length to the inner size. The
        /// inner part is the hex sequence number as number text with a 0, the version bytes and a
        /// 0, then the encoded payload. Example: No 26, version "C1" and a 10-byte payload give '1'
        /// 'A' 0 'C' '1' 0 plus the payload, 16 bytes in all. The frame is then 1, '1' '0' 0, those
        /// 16 bytes, and 2.
        /// </summary>
        public static void SetPacketMessage(MemoryStream stream, DJXQMPacketMessage packetMessage)
        {
            byte[] buffer = null;
            DJXQMPacketValue packetValue = null;
            MemoryStream memoryStream = new MemoryStream();
            packetValue = DJXQMPacketValue.CreatePacketValueAbsoluteNumber(GetHexStringFromInt(packetMessage.No));
            WriteValue(memoryStream, packetValue);
            buffer = DJXQMPacketBinary.ENCODING.GetBytes(packetMessage.Version);
            WriteBuffer(memoryStream, buffer);
            // The version has no terminator of its own, so this 0 is how the reader finds its end.
            // A version text containing a 0 byte would be cut short on reading.
            WriteToken(memoryStream, 0);
            DJBuffer temp = SetPacketObj(packetMessage.Version, packetMessage.Value);
            buffer = temp.GetByte();
            WriteBuffer(memoryStream, buffer);
            buffer = memoryStream.ToArray();
            packetMessage.Length = buffer.Length;
            memoryStream.Dispose();
            WriteToken(stream, 1);
            packetValue = DJXQMPacketValue.CreatePacketValueAbsoluteNumber(GetHexStringFromInt(packetMessage.Length));
            WriteValue(stream, packetValue);
            WriteBuffer(stream, buffer);
            WriteToken(stream, 2);
        }

        /// <summary>
        /// Uses the same framing around payload bytes that are already encoded, matching
        /// GetPacketBuffer on the read side. No message object is updated.
        /// </summary>
        public static void SetPacketMessage(MemoryStream stream, byte[] dataBuffer, int no, string version)
        {
            byte[] buffer = null;
            DJXQMPacketValue packetValue = null;
            MemoryStream memoryStream = new MemoryStream();
            packetValue = DJXQMPacketValue.CreatePacketValueAbsoluteNumber(GetHexStringFromInt(no));
            WriteValue(memoryStream, packetValue);
            buffer = DJXQMPacketBinary.ENCODING.GetBytes(version);
            WriteBuffer(memoryStream, buffer);
            WriteToken(memoryStream, 0);
            buffer = dataBuffer;
            WriteBuffer(memoryStream, buffer);
            buffer = memoryStream.ToArray();
            int length = buffer.Length;
            memoryStream.Dispose();
            WriteToken(stream, 1);
            packetValue = DJXQMPacketValue.CreatePacketValueAbsoluteNumber(GetHexStringFromInt(length));
            WriteValue(stream, packetValue);
            WriteBuffer(stream, buffer);
            WriteToken(stream, 2);
        }

        /// <summary>
        /// Encodes the payload for the given version: "C1" or "2" go through the JSON writer, "C3"
        /// or "3" go through the MsgPack writer, and anything else is written as native key/value
        /// pairs. A null or IsNull value gives an empty DJBuffer.
        /// </summary>
        public static DJBuffer SetPacketObj(string version, DJXQMPacketValue packetValue)
        {
            DJBuffer buffer = new DJBuffer();
            if (packetValue != null && !packetValue.IsNull)
            {
                if (version == "C1" || version == "2")
                {
                    buffer = DJXQMPacketJsonWrite.SetPacketObj(packetValue);
                }
                else if (version == "C3" || version == "3")
                {
                    DJBuffer temp = DJXQMPacketMsgPackWrite.SetPacketObj(packetValue);
                    MemoryStream ms = new MemoryStream();
                    // The root value's Compress code is written as decimal text (for example "0")
                    // directly before the MsgPack bytes, with no separator.
                    WriteString(ms, packetValue.Compress.ToString());
                    WriteBuffer(ms, temp.GetByte());
                    byte[] mb = ms.ToArray();
                    buffer = new DJBuffer(mb);
                    ms.Dispose();
                }
                else
                {
                    // The native form is just the entries, with no type byte, count or closing 0;
                    // GetPacketObj reads pairs until the payload ends. Entries whose value is null
                    // or IsNull are skipped, and a Value that is not a dictionary gives an empty
                    // payload.
                    MemoryStream stream = new MemoryStream();
                    Dictionary<string, DJXQMPacketValue> dict = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
                    if (dict != null)
                    {
                        foreach (KeyValuePair<string, DJXQMPacketValue> pair in dict)
                        {
                            if (pair.Value != null && !pair.Value.IsNull)
                            {
                                // Keys are written in number form, so a key that starts with '-'
                                // or contains '.' is stored with bytes 3 and 4, and the reader
                                // turns them back.
                                packetValue = DJXQMPacketValue.CreatePacketValueAbsoluteNumber(pair.Key.ToString());
                                WriteValue(stream, packetValue);
                                WriteValue(stream, pair.Value);
                            }
                        }
                    }
                    byte[] buf = stream.ToArray();
                    buffer = new DJBuffer(buf);
                    stream.Dispose();
                }
            }
            return buffer;
        }

        /// <summary>
        /// Writes one value according to its Type. When Compress is nonzero, the value is first
        /// written in full to a scratch stream. Those bytes are then wrapped by
        /// CreatePacketValueByte with the same code and emitted by WriteValueCompress, and
        /// ReadValue later unpacks them and parses them again. A nested value with its own code is
        /// compressed inside the outer block. Null or IsNull values write nothing.
        /// </summary>
        public static void WriteValue(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                MemoryStream temp = packetValue.Compress != 0 ? new MemoryStream() : stream;
                switch (packetValue.Type)
                {
                    case 3:
                        WriteValueNumber(temp, packetValue);
                        break;
                    case 4:
                        WriteValueString(temp, packetValue);
                        break;
                    case 5:
                        WriteValueArray(temp, packetValue);
                        break;
                    case 6:
                        WriteValueObject(temp, packetValue);
                        break;
                    case 7:
                        WriteValueByte(temp, packetValue);
                        break;
                    default:
                        break;
                }
                if (packetValue.Compress != 0)
                {
                    byte[] data = temp.ToArray();
                    packetValue = DJXQMPacketValue.CreatePacketValueByte(data, 0, packetValue.Compress);
                    WriteValueCompress(stream, packetValue);
                    temp.Dispose();
                }
            }
        }

        /// <summary>
        /// A leading '-' becomes byte 3 and is removed, every '.' becomes byte 4, and a 0 ends the
        /// text. "-12.5" is written as 3 '1' '2' 4 '5' 0. Only a '-' in first place is changed, and
        /// a Value that is not a string writes nothing.
        /// </summary>
        public static void WriteValueNumber(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                string value = packetValue.Value as string;
                if (value != null)
                {
                    if (value.IndexOf('-') == 0)
                    {
                        WriteToken(stream, 3);
                        value = value.Substring(1);
                    }
                    value = value.Replace('.', '\u0004');
                    WriteString(stream, value);
                    WriteToken(stream, 0);
                }
            }
        }

        /// <summary>
        /// Writes type byte 4, the body and a 0. In Kind 1 each encoded byte is written as a 3
        /// followed by its decimal digits, so bytes 65 66 become 3 '6' '5' 3 '6' '6'. In plain
        /// form, a 0 byte inside the text would end the string early when read.
        /// </summary>
        public static void WriteValueString(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                string value = packetValue.Value as string;
                if (value != null)
                {
                    byte[] buffer = null;
                    WriteToken(stream, 4);
                    if (packetValue.Kind == 1)
                    {
                        buffer = DJXQMPacketBinary.ENCODING.GetBytes(value);
                        foreach (byte b in buffer)
                        {
                            WriteToken(stream, 3);
                            WriteString(stream, GetStringFromDecimalChar(b));
                        }
                    }
                    else
                    {
                        WriteString(stream, value);
                    }
                    WriteToken(stream, 0);
                }
            }
        }

        /// <summary>
        /// Writes 5, the element count as decimal number text, each element and a 0. ReadValueArray
        /// parses the count with GetIntFromDecimalString.
        /// </summary>
        public static void WriteValueArray(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                List<DJXQMPacketValue> list = packetValue.Value as List<DJXQMPacketValue>;
                if (list != null)
                {
                    WriteToken(stream, 5);
                    packetValue = DJXQMPacketValue.CreatePacketValueAbsoluteNumber(list.Count.ToString());
                    WriteValue(stream, packetValue);
                    foreach (DJXQMPacketValue p in list)
                    {
                        WriteValue(stream, p);
                    }
                    WriteToken(stream, 0);
                }
            }
        }

        /// <summary>
        /// Writes 6, the entry count in decimal, each key in number form followed by its value, and
        /// a 0.
        /// </summary>
        public static void WriteValueObject(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                Dictionary<string, DJXQMPacketValue> dict = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
                if (dict!=null)
                {
                    WriteToken(stream, 6);
                    packetValue = DJXQMPacketValue.CreatePacketValueAbsoluteNumber(dict.Count.ToString());
                    WriteValue(stream, packetValue);
                    foreach (KeyValuePair<string, DJXQMPacketValue> pair in dict)
                    {
                        packetValue = DJXQMPacketValue.CreatePacketValueAbsoluteNumber(pair.Key.ToString());
                        WriteValue(stream, packetValue);
                        WriteValue(stream, pair.Value);
                    }
                    WriteToken(stream, 0);
                }
            }
        }

        /// <summary>
        /// Writes 7, the code "0" for uncompressed, the length as hex number text, the raw bytes
        /// and a 0. The length is needed because the raw bytes may contain 0; for example, 20 bytes
        /// are announced as "14".
        /// </summary>
        public static void WriteValueByte(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                byte[] buffer = packetValue.Value as byte[];
                if (buffer != null)
                {
                    WriteToken(stream, 7);
                    WriteString(stream, 0.ToString());
                    packetValue = DJXQMPacketValue.CreatePacketValueAbsoluteNumber(GetHexStringFromInt(buffer.Length));
                    WriteValue(stream, packetValue);
                    WriteBuffer(stream, buffer);
                    WriteToken(stream, 0);
                }
            }
        }

        /// <summary>
        /// Writes 7, the Compress code as text, the packed bytes and a 0. Only gzip (code 2) gets a
        /// hex length, which is one more than the packed size: "15" for 20 bytes. BCD output is
        /// read up to the next 0 instead.
        /// </summary>
        public static void WriteValueCompress(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                byte[] buffer = packetValue.Value as byte[];
                if (buffer != null)
                {
                    byte[] temp = GetCompressBuffer(buffer, packetValue.Compress);
                    if (temp != null)
                    {
                        WriteToken(stream, 7);
                        WriteString(stream, packetValue.Compress.ToString());
                        if (packetValue.Compress == 2)
                        {
                            packetValue = DJXQMPacketValue.CreatePacketValueAbsoluteNumber((temp.Length + 1).ToString("X"));
                            WriteValue(stream, packetValue);
                        }
                        WriteBuffer(stream, temp);
                        WriteToken(stream, 0);
                    }
                }
            }
        }

        public static byte[] GetCompressBuffer(byte[] buffer, int compress)
        {
            byte[] data = null;
            if (buffer != null)
            {
                switch (compress)
                {
                    case 1:
                        data = CompressBCD(buffer);
                        break;
                    case 2:
                        data = CompressGzip(buffer);
                        break;
                    default:
                        break;
                }
            }
            return data;
        }

        /// <summary>
        /// Packs two input bytes into each output byte, with the first in the high nibble. ASCII
        /// digits 48–57 are shifted to map indices 10–19, so '7' (55) becomes 17, and every other
        /// byte is its own index into DJXQMPacketBinary.BCDCHARMAP. A byte with no nonzero map
        /// entry makes the call return null. With an odd length the last low nibble is 0, so 5
        /// input bytes give 3 output bytes.
        /// </summary>
        public static byte[] CompressBCD(byte[] data)
        {
            byte[] result = null;
            byte[] charmap = DJXQMPacketBinary.BCDCHARMAP;
            byte[] src = data;
            int length = (int)Math.Ceiling(data.Length / 2.0);
            byte[] dst = new byte[length];
            for (int index = 0; index < length; index++)
            {
                int v1 = 0;
                int v2 = 0;
                byte d1 = src[index * 2];
                int d1v = (d1 >= 48 && d1 <= 57 ? d1 - 38 : d1);
                if (d1v < charmap.Length && charmap[d1v] != 0)
                {
                    v1 = charmap[d1v] << 4;
                }
                else
                {
                    return result;
                }
                if (index * 2 + 1 < src.Length)
                {
                    byte d2 = src[index * 2 + 1];
                    int d2v = (d2 >= 48 && d2 <= 57 ? d2 - 38 : d2);
                    if (d2v < charmap.Length && charmap[d2v] != 0)
                    {
                        v2 = charmap[d2v];
                    }
                    else
                    {
                        return result;
                    }
                }
                else
                {
                    v2 = 0;
                }
                dst[index] = (byte)(v1 + v2);
            }
            result = dst;
            return result;
        }

        public static byte[] CompressGzip(byte[] data)
        {
            return FenroDex.GunZipMessage(data);
        }

        public static string GetStringFromDecimalChar(byte data)
        {
            return data.ToString("D");
        }

        public static string GetDecimalStringFromInt(int data)
        {
            return data.ToString("D");
        }

        /// <summary>
        /// Writes uppercase hex with no prefix or padding, so 26 becomes "1A". A negative int gives
        /// its 32-bit two's complement, so -1 becomes "FFFFFFFF".
        /// </summary>
        public static string GetHexStringFromInt(int data)
        {
            return data.ToString("X");
        }

        public static void WriteToken(MemoryStream stream, byte token)
        {
            stream.WriteByte(token);
        }

        public static void WriteTokens(MemoryStream stream, byte[] tokens)
        {
            stream.Write(tokens, 0, tokens.Length);
        }

        public static void WriteBuffer(MemoryStream stream, byte[] buffer)
        {
            int length = buffer.Length;
            stream.Write(buffer, 0, length);
        }

        public static void WriteString(MemoryStream stream, string data)
        {
            WriteBuffer(stream, DJXQMPacketBinary.ENCODING.GetBytes(data));
        }
    }
}
