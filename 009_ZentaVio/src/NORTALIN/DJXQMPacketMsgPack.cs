/*
 * Encodes and decodes a MessagePack-style binary form of DJXQMPacketValue trees and turns plain
 * .NET objects into such trees. On the read side, GetPacketObj strips a leading compression flag
 * byte and can gunzip what follows. ReadValue then peeks at each type byte and hands off to a
 * per-type reader; the readers consume bytes from one shared DJBuffer, and the array and map
 * readers recurse under a shared depth counter. Decoded values carry numeric Type tags: 3 for
 * numbers held as text, 4 for strings and also null and booleans, 5 for lists, 6 for string-keyed
 * maps and 7 for byte arrays. On the write side, SetPacketObj sends a top-level map through
 * WriteValue and the per-type writers into a MemoryStream, choosing the shortest length header and
 * gzipping large output when asked. The encoding and the size limits are static fields on
 * DJXQMPacketMsgPack, and both directions read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using ZentaVio;
using LitJson;

namespace ZentaVio.NORTALIN
{
    /// <summary>
    /// Holds the type bytes and limits that the reader and writer classes below both use, plus
    /// static entry points that forward to them. The *_INT twins of the fix-type bytes are the ones
    /// the reader uses in its range checks and base subtractions, for example 0xb5 minus
    /// MP_FIXSTR_INT gives a 5-byte string.
    /// </summary>
    public class DJXQMPacketMsgPack
    {
        #region --常量--

        /// <summary>
        /// Largest count that fits in the low nibble of a fix-type byte. The writers use the fix
        /// form for counts up to 15, so a 15-item array starts with 0x9f and a 16-item one switches
        /// to the 16-bit header.
        /// </summary>
        public const int MAX_4BIT    = 0xf;
        public const int MAX_5BIT    = 0x1f;
        /// <summary>
        /// Upper bound of a positive fixnum. The values 0 to 127 are the type byte itself, so 42 is
        /// written as 0x2a, and ReadValue sends any byte up to 0x7f to ReadValueNumber as the
        /// value.
        /// </summary>
        public const int MAX_7BIT    = 0x7f;
        public const int MAX_8BIT    = 0xff;
        public const int MAX_15BIT   = 0x7fff;
        /// <summary>
        /// Switch point from 16-bit to 32-bit length headers in the writers: a length of 65535
        /// still uses the 16-bit form, and 65536 gets the 32-bit one.
        /// </summary>
        public const int MAX_16BIT   = 0xffff;
        public const int MAX_31BIT   = 0x7fffffff;
        public const long MAX_32BIT  = 0xffffffff;

        public const int MAX_8BIT_INT  = 127;
        public const int MIN_8BIT_INT  = -128;
        public const int MAX_16BIT_INT = 32767;
        public const int MIN_16BIT_INT = -32768;
        /// <summary>
        /// WriteValueNumber uses this pair as the range of its MP_INT32 branch.
        /// </summary>
        public const int MAX_32BIT_INT = 2147483647;
        public const int MIN_32BIT_INT = -2147483648;
        /// <summary>
        /// Range of the MP_INT64 branch in WriteValueNumber.
        /// </summary>
        public const long MAX_64BIT_LONG = 9223372036854775807;
        public const long MIN_64BIT_LONG = -9223372036854775808;
        #endregion

        #region --字节--

        /// <summary>
        /// Used for string payloads in both directions and also to turn the reader's leading
        /// compress byte into text, so assigning another encoding changes both.
        /// </summary>
        static public Encoding ENCODING = Encoding.UTF8;

        /// <summary>
        /// The reader maps this byte and both boolean bytes to the same empty Type 4 value, so
        /// null, false and true can't be told apart after decoding.
        /// </summary>
        public const byte MP_NULL   = 0xc0;
        public const byte MP_FALSE  = 0xc2;
        public const byte MP_TRUE   = 0xc3;
        public const byte MP_FLOAT  = 0xca;
        public const byte MP_DOUBLE = 0xcb;
        /// <summary>
        /// WriteValueNumber ORs this with a number from 0 to 127, so the written byte equals the
        /// number.
        /// </summary>
        public const byte MP_FIXNUM = 0x00;
        public const byte MP_UINT8  = 0xcc;
        public const byte MP_UINT16 = 0xcd;
        public const byte MP_UINT32 = 0xce;
        public const byte MP_UINT64 = 0xcf;

        /// <summary>
        /// Covers 0xe0 to 0xff. ReadValue tests this range first in its default branch and consumes
        /// each such byte alone through ReadValueNone.
        /// </summary>
        public const byte MP_NEGATIVE_FIXNUM = 0xe0;
        public const int MP_NEGATIVE_FIXNUM_INT = 0xe0;
        public const byte MP_INT8  = 0xd0;
        public const byte MP_INT16 = 0xd1;
        public const byte MP_INT32 = 0xd2;
        public const byte MP_INT64 = 0xd3;

        /// <summary>
        /// Fix arrays use 0x90 to 0x9f, with the element count in the low nibble.
        /// </summary>
        public const byte MP_FIXARRAY  = 0x90;
        public const int MP_FIXARRAY_INT  = 0x90;
        public const byte MP_ARRAY16   = 0xdc;
        public const byte MP_ARRAY32   = 0xdd;

        /// <summary>
        /// Fix maps use 0x80 to 0x8f, with the pair count in the low nibble.
        /// </summary>
        public const byte MP_FIXMAP    = 0x80;
        public const int MP_FIXMAP_INT    = 0x80;
        public const byte MP_MAP16     = 0xde;
        public const byte MP_MAP32     = 0xdf;

        /// <summary>
        /// Fix raw byte arrays use 0xa0 to 0xaf, with the byte length in the low nibble.
        /// </summary>
        public const byte MP_FIXRAW    = 0xa0;
        public const int MP_FIXRAW_INT    = 0xa0;
        public const byte MP_RAW16     = 0xda;
        public const byte MP_RAW32     = 0xdb;

        /// <summary>
        /// Fix strings use 0xb0 to 0xbf, so strings and raw bytes split the 0xa0 to 0xbf block
        /// between them.
        /// </summary>
        public const byte MP_FIXSTR    = 0xb0;
        public const int MP_FIXSTR_INT    = 0xb0;
        /// <summary>
        /// ReadValueString and WriteValueString both use these two codes for the 16-bit and 32-bit
        /// string headers.
        /// </summary>
        public const byte MP_STR16     = 0xd8;
        public const byte MP_STR32     = 0xd9;

        #endregion

        /// <summary>
        /// Decode-time size limits, where -1 turns a limit off. When a declared length is above a
        /// set limit, strings and byte arrays are skipped and left without a Value, and arrays and
        /// maps come back empty without reading their items.
        /// </summary>
        static public int MAX_ARRAY_SIZE  = -1;
        static public int MAX_OBJECT_SIZE = -1;
        static public int MAX_STRING_SIZE = -1;
        static public int MAX_BYTE_SIZE   = -1;

        /// <summary>
        /// Encodes a value whose Value is a string-keyed map. The compression rule is described at
        /// DJXQMPacketMsgPackWrite.SetPacketObj.
        /// </summary>
        static public DJBuffer SetPacketObj(DJXQMPacketValue packetValue)
        {
            return DJXQMPacketMsgPackWrite.SetPacketObj(packetValue);
        }

        static public void SetPacketMessage(MemoryStream stream, DJXQMPacketMessage packetMessage)
        {
            DJXQMPacketMsgPackWrite.SetPacketMessage(stream, packetMessage);
        }

        /// <summary>
        /// Expects a compress flag byte ahead of the encoded value; see
        /// DJXQMPacketMsgPackRead.GetPacketObj.
        /// </summary>
        static public DJXQMPacketValue GetPacketObj(DJBuffer djBuffer)
        {
            return DJXQMPacketMsgPackRead.GetPacketObj(djBuffer);
        }

        static public DJXQMPacketMessage GetPacketMessage(DJBuffer djBuffer)
        {
            return DJXQMPacketMsgPackRead.GetPacketMessage(djBuffer);
        }
    }

    /// <summary>
    /// Decodes from a DJBuffer whose position moves forward as bytes are consumed. Each per-type
    /// reader reads the type byte again at offset 0, steps past it, then reads any length header
    /// and payload, so ReadValue only peeks at that byte to choose the reader.
    /// </summary>
    public class DJXQMPacketMsgPackRead
    {
        static public DJXQMPacketMessage GetPacketMessage(DJBuffer djBuffer)
        {
            return null;
        }

        static public DJXQMPacketValue GetPacketObj(DJBuffer djBuffer)
        {
            DJXQMPacketValue packetValue = null;

            // The first byte is a compression flag, not part of the encoded value, and Forward(1)
            // steps past it before the payload is taken.
            byte compressByte = djBuffer.GetByte(0);
            int size = 1;
            djBuffer.Forward(size);

            // The flag byte is decoded with ENCODING into a one-character string and passed with
            // the default text "0" to FenroDex.GetDataValueInt, so it is handled as a character
            // and not as a raw byte number.
            int compress = FenroDex.GetDataValueInt(DJXQMPacketMsgPack.ENCODING.GetString(new byte[] { compressByte }), "0");
            if (compress == 2)
            {
                // With flag 2, the bytes after the flag go through FenroDex.UnGunZipMessage and
                // decoding runs on its output.
                byte[] tempBuffer = FenroDex.UnGunZipMessage(djBuffer.GetByte());
                djBuffer = new DJBuffer(tempBuffer);
            }
            else
            {
                // For any other flag, a new DJBuffer is built over the bytes GetByte() returns
                // after the flag was skipped, so ReadValue starts at that buffer's beginning.
                djBuffer = new DJBuffer(djBuffer.GetByte());
            }

            int counts = 0;
            // The recursion counter starts at zero for each packet. Every nested ReadValue call
            // adds one while it runs, and decoding stops once the counter passes
            // DJConstant.RECURSION.
            packetValue = ReadValue(djBuffer, ref counts);
            // SetPacketObj reads Compress back from a top-level value, so a decoded packet carries
            // its compress setting into a re-encode.
            packetValue.Compress = compress;
            return packetValue;
        }

        /// <summary>
        /// Decodes one value at the buffer's read position and moves the buffer past it. The
        /// counter is shared across the whole tree and given back on return, so it caps the
        /// nesting depth, not the number of values read.
        /// </summary>
        static public DJXQMPacketValue ReadValue(DJBuffer djBuffer, ref int counts)
        {
            // Returned unchanged when the buffer is null or has nothing left, or when the type
            // byte matches no branch, so in those cases callers get a freshly constructed value
            // and not an exception.
            DJXQMPacketValue packetValue = new DJXQMPacketValue();
            // The check happens before the increment, so one more level than DJConstant.RECURSION
            // can still be read before the throw.
            if (counts > DJConstant.RECURSION)
            {
                // A plain Exception with no message. GetPacketObj doesn't catch it, so it reaches
                // whoever started the decode.
                throw (new Exception());
            }
            counts++;
            if (djBuffer != null)
            {
                // Current is taken as the count of bytes left from the read position, the same
                // count the per-type readers compare declared lengths against.
                int remain = djBuffer.Current;
                byte data = djBuffer.GetByte(0);
                if (remain > 0)
                {
                    switch (data)
                    {
                        case DJXQMPacketMsgPack.MP_NULL:
                        case DJXQMPacketMsgPack.MP_FALSE:
                        case DJXQMPacketMsgPack.MP_TRUE:
                            packetValue = ReadValueNone(djBuffer);
                            break;
                        case DJXQMPacketMsgPack.MP_FLOAT:
                        case DJXQMPacketMsgPack.MP_DOUBLE:
                        case DJXQMPacketMsgPack.MP_UINT8:
                        case DJXQMPacketMsgPack.MP_UINT16:
                        case DJXQMPacketMsgPack.MP_UINT32:
                        case DJXQMPacketMsgPack.MP_UINT64:
                        case DJXQMPacketMsgPack.MP_INT8:
                        case DJXQMPacketMsgPack.MP_INT16:
                        case DJXQMPacketMsgPack.MP_INT32:
                        case DJXQMPacketMsgPack.MP_INT64:
                            // Every fixed-width number code passes 0 as data, because that
                            // argument only matters for positive fixnums, whose value is the type
                            // byte itself.
                            packetValue = ReadValueNumber(djBuffer, 0);
                            break;
                        case DJXQMPacketMsgPack.MP_STR16:
                        case DJXQMPacketMsgPack.MP_STR32:
                            // STR16 and STR32 pass size 0 because their real length is in the
                            // header that follows the type byte.
                            packetValue = ReadValueString(djBuffer, 0);
                            break;
                        case DJXQMPacketMsgPack.MP_ARRAY16:
                        case DJXQMPacketMsgPack.MP_ARRAY32:
                            packetValue = ReadValueArray(djBuffer, 0, ref counts);
                            break;
                        case DJXQMPacketMsgPack.MP_MAP16:
                        case DJXQMPacketMsgPack.MP_MAP32:
                            packetValue = ReadValueObject(djBuffer, 0, ref counts);
                            break;
                        case DJXQMPacketMsgPack.MP_RAW16:
                        case DJXQMPacketMsgPack.MP_RAW32:
                            packetValue = ReadValueByte(djBuffer, 0);
                            break;
                        default:
                            // Tested first, so every byte from 0xe0 up is consumed as one byte
                            // through ReadValueNone.
                            if (data >= DJXQMPacketMsgPack.MP_NEGATIVE_FIXNUM && data <= byte.MaxValue)
                            {
                                packetValue = ReadValueNone(djBuffer);
                            }
                            else if (data <= DJXQMPacketMsgPack.MAX_7BIT)
                            {
                                // Positive fixnum: the type byte is the value, so 0x2a is passed
                                // as 42 and becomes the text "42".
                                packetValue = ReadValueNumber(djBuffer, data);
                            }
                            else if (data >= (DJXQMPacketMsgPack.MP_FIXSTR_INT) && data <= 0xbf)
                            {
                                // Fix string: the low nibble is the byte length, so 0xb5 reads a
                                // 5-byte string.
                                packetValue = ReadValueString(djBuffer, data - (DJXQMPacketMsgPack.MP_FIXSTR_INT));
                            }
                            else if (data >= (DJXQMPacketMsgPack.MP_FIXARRAY_INT) && data <= 0x9f)
                            {
                                // Fix array: 0x93 reads three elements, each through ReadValue
                                // with the same counter.
                                packetValue = ReadValueArray(djBuffer, data - (DJXQMPacketMsgPack.MP_FIXARRAY_INT), ref counts);
                            }
                            else if (data >= (DJXQMPacketMsgPack.MP_FIXMAP_INT) && data <= 0x8f)
                            {
                                // Fix map: 0x82 reads two key/value pairs.
                                packetValue = ReadValueObject(djBuffer, data - (DJXQMPacketMsgPack.MP_FIXMAP_INT), ref counts);
                            }
                            else if (data >= (DJXQMPacketMsgPack.MP_FIXRAW_INT) && data <= 0xaf)
                            {
                                // Fix raw: 0xa4 reads four bytes as a byte array.
                                packetValue = ReadValueByte(djBuffer, data - (DJXQMPacketMsgPack.MP_FIXRAW_INT));
                            }
                            // A byte that no branch matches, such as 0xc1, leaves the empty value
                            // and the read position where they were.
                            break;
                    }
                }
            }
            // Given back on the way out, so siblings read later start from the same depth as this
            // value did.
            counts--;
            return packetValue;
        }

        /// <summary>
        /// Consumes the single type byte and returns an empty-string Type 4 value, whatever that
        /// byte was.
        /// </summary>
        static public DJXQMPacketValue ReadValueNone(DJBuffer djBuffer)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();

            packetValue.Type  = 4;
            packetValue.Value = String.Empty;

            byte data = 0;

            data = djBuffer.GetByte(0);
            int size = 1;
            djBuffer.Forward(size);

            return packetValue;
        }

        /// <summary>
        /// Returns a Type 3 value whose Value is the number as text. The data argument is used only
        /// for a positive fixnum, where no payload follows; every other case reads the payload
        /// after the type byte and steps past it. Multi-byte payloads are read by FenroDex helpers
        /// that take the buffer's Buffer array and current Offset.
        /// </summary>
        static public DJXQMPacketValue ReadValueNumber(DJBuffer djBuffer, int data)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();

            packetValue.Type = 3;

            byte dataByte = 0;
            dataByte = djBuffer.GetByte(0);
            int size = 1;
            djBuffer.Forward(size);
            switch (dataByte)
            {
                case DJXQMPacketMsgPack.MP_FLOAT:
                    {
                        float temp = FenroDex.GetHostFloatFromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 4);
                        // ToString uses the current culture, so the text of a fraction can differ
                        // between machines, and WriteValueNumber parses it back with whatever
                        // culture is in force there.
                        packetValue.Value = (temp.ToString());
                        size = 4;
                        djBuffer.Forward(size);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_DOUBLE:
                    {
                        double temp = FenroDex.GetHostDoubleFromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 8);
                        packetValue.Value = (temp.ToString());
                        size = 8;
                        djBuffer.Forward(size);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_UINT8:
                    {
                        byte temp = djBuffer.GetByte(0);
                        packetValue.Value = temp.ToString();
                        size = 1;
                        djBuffer.Forward(size);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_UINT16:
                    {
                        short temp = FenroDex.GetHostInt16FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 2);
                        // The helper gives a signed 16-bit result, and the ushort cast restores
                        // the unsigned range, so a result of -1 becomes "65535".
                        packetValue.Value = ((ushort)temp).ToString();
                        size = 2;
                        djBuffer.Forward(size);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_UINT32:
                    {
                        int temp = FenroDex.GetHostInt32FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 4);
                        // Same for 32 bits: a result of -1 becomes "4294967295".
                        packetValue.Value = ((uint)temp).ToString();
                        size = 4;
                        djBuffer.Forward(size);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_UINT64:
                    {
                        long temp = FenroDex.GetHostInt64FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 8);
                        // For 64 bits, -1 becomes "18446744073709551615". That text is too large
                        // for long, so WriteValueNumber would write it back as a double and not as
                        // MP_UINT64.
                        packetValue.Value = ((ulong)temp).ToString();
                        size = 8;
                        djBuffer.Forward(size);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_INT8:
                    {
                        // unchecked reinterprets the byte as signed: 0xff gives -1 and 0x80 gives
                        // -128.
                        sbyte temp = unchecked((sbyte)djBuffer.GetByte(0));
                        packetValue.Value = temp.ToString();
                        size = 1;
                        djBuffer.Forward(size);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_INT16:
                    {
                        short temp = FenroDex.GetHostInt16FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 2);
                        packetValue.Value = temp.ToString();
                        size = 2;
                        djBuffer.Forward(size);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_INT32:
                    {
                        int temp = FenroDex.GetHostInt32FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 4);
                        packetValue.Value = temp.ToString();
                        size = 4;
                        djBuffer.Forward(size);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_INT64:
                    {
                        long temp = FenroDex.GetHostInt64FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 8);
                        packetValue.Value = temp.ToString();
                        size = 8;
                        djBuffer.Forward(size);
                    }
                    break;
                default:
                    // Positive fixnum: nothing follows the type byte, so only the one-byte Forward
                    // above applies.
                    packetValue.Value = data.ToString();
                    break;
            }
            return packetValue;
        }

        /// <summary>
        /// Returns a Type 4 value. The size argument is the length taken from a fix-string byte and
        /// is used only when the type byte is neither MP_STR16 nor MP_STR32, which read their
        /// length from the next 2 or 4 bytes.
        /// </summary>
        static public DJXQMPacketValue ReadValueString(DJBuffer djBuffer, int size)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();

            packetValue.Type = 4;

            byte dataByte = 0;
            dataByte = djBuffer.GetByte(0);
            int forwardSize = 1;
            djBuffer.Forward(forwardSize);
            int curSize = 0;
            switch (dataByte)
            {
                case DJXQMPacketMsgPack.MP_STR16:
                    {
                        ushort temp = FenroDex.GetHostUInt16FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 2);
                        curSize = temp;
                        forwardSize = 2;
                        djBuffer.Forward(forwardSize);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_STR32:
                    {
                        // Read as signed, so a declared length of 2^31 or more comes out negative
                        // and is rejected by the check below.
                        int temp = FenroDex.GetHostInt32FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 4);
                        curSize = temp;
                        forwardSize = 4;
                        djBuffer.Forward(forwardSize);
                    }
                    break;
                default:
                    curSize = size;
                    break;
            }
            // A declared length beyond the remaining bytes throws: a length of 10 with 6 bytes
            // left fails before any payload is taken.
            if (curSize < 0 || curSize > djBuffer.Current)
            {
                throw (new Exception());
            }
            // Above a set MAX_STRING_SIZE the text is not decoded and Value stays as constructed.
            // The Forward below still skips the payload bytes, so the next value starts where it
            // should.
            if ((DJXQMPacketMsgPack.MAX_STRING_SIZE == -1) || (curSize <= DJXQMPacketMsgPack.MAX_STRING_SIZE))
            {
                byte[] bytes = djBuffer.GetByte(0, curSize);
                packetValue.Value = DJXQMPacketMsgPack.ENCODING.GetString(bytes);
            }
            forwardSize = curSize;
            djBuffer.Forward(forwardSize);

            return packetValue;
        }

        /// <summary>
        /// Returns a Type 5 value holding a List of the decoded elements in stream order, with the
        /// same header rules as strings: fix count from the 0x90 range, or a 2-byte or 4-byte
        /// count.
        /// </summary>
        static public DJXQMPacketValue ReadValueArray(DJBuffer djBuffer, int size, ref int counts)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();

            packetValue.Type = 5;
            byte dataByte = 0;
            dataByte = djBuffer.GetByte(0);
            int forwardSize = 1;
            djBuffer.Forward(forwardSize);
            int length = 0;
            switch (dataByte)
            {
                case DJXQMPacketMsgPack.MP_ARRAY16:
                    {
                        ushort temp = FenroDex.GetHostUInt16FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 2);
                        length = temp;
                        forwardSize = 2;
                        djBuffer.Forward(forwardSize);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_ARRAY32:
                    {
                        int temp = FenroDex.GetHostInt32FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 4);
                        length = temp;
                        forwardSize = 4;
                        djBuffer.Forward(forwardSize);
                    }
                    break;
                default:
                    length = size;
                    break;
            }
            // Every element needs at least one byte, so a count larger than the bytes left can't
            // be valid: 20 elements with 12 bytes left throw at once, before any recursion.
            if (length < 0 || length > djBuffer.Current)
            {
                throw (new Exception());
            }
            List<DJXQMPacketValue> list = new List<DJXQMPacketValue>();
            // Above a set MAX_ARRAY_SIZE no element is read and the list stays empty.
            if ((DJXQMPacketMsgPack.MAX_ARRAY_SIZE == -1) || (length <= DJXQMPacketMsgPack.MAX_ARRAY_SIZE))
            {
                for (int i = 0; i < length; i++)
                {
                    // counts is passed through, so elements nested inside elements count against
                    // the same depth limit.
                    DJXQMPacketValue tempPacketValue = ReadValue(djBuffer, ref counts);
                    list.Add(tempPacketValue);
                }
            }
            packetValue.Value = list;
            return packetValue;
        }

        /// <summary>
        /// Returns a Type 6 value holding a string-keyed Dictionary built from the decoded pairs.
        /// </summary>
        static public DJXQMPacketValue ReadValueObject(DJBuffer djBuffer, int size, ref int counts)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();

            packetValue.Type = 6;
            byte dataByte = 0;
            dataByte = djBuffer.GetByte(0);
            int forwardSize = 1;
            djBuffer.Forward(forwardSize);
            int length = 0;
            switch (dataByte)
            {
                case DJXQMPacketMsgPack.MP_MAP16:
                    {
                        ushort temp = FenroDex.GetHostUInt16FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 2);
                        length = temp;
                        forwardSize = 2;
                        djBuffer.Forward(forwardSize);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_MAP32:
                    {
                        int temp = FenroDex.GetHostInt32FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 4);
                        length = temp;
                        forwardSize = 4;
                        djBuffer.Forward(forwardSize);
                    }
                    break;
                default:
                    length = size;
                    break;
            }
            // Each pair needs at least a key byte and a value byte, so the count is capped at half
            // the bytes left: with 7 bytes left, at most 3 pairs pass.
            if (length < 0 || length > djBuffer.Current / 2)
            {
                throw (new Exception());
            }
            Dictionary<string, DJXQMPacketValue> map = new Dictionary<string, DJXQMPacketValue>();
            if ((DJXQMPacketMsgPack.MAX_OBJECT_SIZE == -1) || (length <= DJXQMPacketMsgPack.MAX_OBJECT_SIZE))
            {
                for (int i = 0; i < length; i++)
                {
                    // The key is decoded as a full value and turned into text through GetString,
                    // so a key of any type is accepted.
                    DJXQMPacketValue tempPacketValue = ReadValue(djBuffer, ref counts);
                    string key = tempPacketValue.GetString();
                    tempPacketValue = ReadValue(djBuffer, ref counts);
                    // The indexer overwrites, so a repeated key keeps the last value read for it.
                    map[key] = tempPacketValue;
                }
            }
            packetValue.Value = map;
            return packetValue;
        }

        /// <summary>
        /// Returns a Type 7 value holding a byte array, with the same length rules as
        /// ReadValueString: a fix length from the 0xa0 range, or a 2-byte or 4-byte header.
        /// </summary>
        static public DJXQMPacketValue ReadValueByte(DJBuffer djBuffer, int size)
        {
            DJXQMPacketValue packetValue = new DJXQMPacketValue();

            packetValue.Type = 7;
            byte dataByte = 0;
            dataByte = djBuffer.GetByte(0);
            int forwardSize = 1;
            djBuffer.Forward(forwardSize);
            int curSize = 0;
            switch (dataByte)
            {
                case DJXQMPacketMsgPack.MP_RAW16:
                    {
                        ushort temp = FenroDex.GetHostUInt16FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 2);
                        curSize = temp;
                        forwardSize = 2;
                        djBuffer.Forward(forwardSize);
                    }
                    break;
                case DJXQMPacketMsgPack.MP_RAW32:
                    {
                        int temp = FenroDex.GetHostInt32FromNetWorkByte(djBuffer.Buffer, djBuffer.Offset, 4);
                        curSize = temp;
                        forwardSize = 4;
                        djBuffer.Forward(forwardSize);
                    }
                    break;
                default:
                    curSize = size;
                    break;
            }
            // Rejects negative lengths and lengths past the remaining bytes, as the string reader
            // does.
            if (curSize < 0 || curSize > djBuffer.Current)
            {
                throw (new Exception());
            }
            // Above a set MAX_BYTE_SIZE the payload is skipped and Value stays as constructed.
            if ((DJXQMPacketMsgPack.MAX_BYTE_SIZE == -1) || (curSize <= DJXQMPacketMsgPack.MAX_BYTE_SIZE))
            {
                byte[] bytes = djBuffer.GetByte(0, curSize);
                packetValue.Value = bytes;
            }
            forwardSize = curSize;
            djBuffer.Forward(forwardSize);

            return packetValue;
        }
    }

    /// <summary>
    /// Encodes DJXQMPacketValue trees into a MemoryStream. WriteValue dispatches on Type, and each
    /// per-type writer picks the smallest header: a fix byte for counts up to 15, a 16-bit header
    /// up to 65535 and a 32-bit one above that. It then writes the payload, recursing through
    /// WriteValue for list items and map entries.
    /// </summary>
    public class DJXQMPacketMsgPackWrite
    {
        static public void SetPacketMessage(MemoryStream stream, DJXQMPacketMessage packetMessage)
        {

        }

        /// <summary>
        /// Only a value whose Value is a string-keyed Dictionary is encoded; anything else yields a
        /// DJBuffer over an empty array.
        /// </summary>
        static public DJBuffer SetPacketObj(DJXQMPacketValue packetValue)
        {
            DJBuffer djBuffer = new DJBuffer();

            MemoryStream m = new MemoryStream();

            byte[] buf = new byte[0];

            Dictionary<string, DJXQMPacketValue> temp = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
            if (temp != null)
            {
                // The map is wrapped in a new object value that carries the caller's Compress,
                // which is checked right after encoding.
                DJXQMPacketValue packetValue2 = DJXQMPacketValue.CreatePacketValueObject(temp, 0, packetValue.Compress);
                WriteValueObject(m, packetValue2);
                buf = m.ToArray();
                if (packetValue2.Compress == 2)
                {
                    // Small output stays plain and the caller's Compress is reset to 0, so after
                    // this call Compress shows whether gzip was applied: a 100-byte encoding stays
                    // plain, while a 400-byte one goes through FenroDex.GunZipMessage.
                    if (buf.Length <= 150)
                    {
                        packetValue.Compress = 0;
                    }
                    else
                    {
                        byte[] tempbuf = FenroDex.GunZipMessage(buf);

                        // Clearing the stream drops the plain encoding, so only the compressed
                        // bytes end up in buf.
                        m.SetLength(0);
                        WriteBuffer(m, tempbuf);
                        buf = m.ToArray();
                    }
                }
            }
            // buf came from ToArray, which copies the stream's contents, so disposing the stream
            // next leaves the returned buffer's bytes in place.
            djBuffer = new DJBuffer(buf);
            m.Dispose();
            return djBuffer;
        }

        /// <summary>
        /// A null reference or an IsNull value becomes the single byte MP_NULL, which the reader
        /// turns into an empty Type 4 value. A Type outside 3 to 7 writes nothing.
        /// </summary>
        static public void WriteValue(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                switch (packetValue.Type)
                {
                    case 3:
                        WriteValueNumber(stream, packetValue);
                        break;
                    case 4:
                        WriteValueString(stream, packetValue);
                        break;
                    case 5:
                        WriteValueArray(stream, packetValue);
                        break;
                    case 6:
                        WriteValueObject(stream, packetValue);
                        break;
                    case 7:
                        WriteValueByte(stream, packetValue);
                        break;
                }
            }
            else
            {
                stream.WriteByte(DJXQMPacketMsgPack.MP_NULL);
            }
        }

        /// <summary>
        /// The number is held as text and written in the first form that parses. An int is tried
        /// first, then a double for text that is not a long, then a long.
        /// </summary>
        static public void WriteValueNumber(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                string temp = packetValue.Value as String;
                if (temp != null)
                {
                    bool ret = false;
                    if (!ret)
                    {
                        int num = 0;
                        if (int.TryParse(temp, out num))
                        {
                            ret = true;
                            if (num >= 0 && num <= DJXQMPacketMsgPack.MAX_7BIT)
                            {
                                // The numbers 0 to 127 fit in one fixnum byte, so "42" is written
                                // as 0x2a.
                                stream.WriteByte((byte)(((int)DJXQMPacketMsgPack.MP_FIXNUM) | num));
                            }
                            else if (num >= DJXQMPacketMsgPack.MIN_32BIT_INT && num <= DJXQMPacketMsgPack.MAX_32BIT_INT)
                            {
                                // Every other int, negatives included, takes MP_INT32 plus four
                                // bytes, so "-1" and "300" are each five bytes long.
                                stream.WriteByte(DJXQMPacketMsgPack.MP_INT32);
                                byte[] buffer = FenroDex.GetNetWorkByteFromHostInt32(num);
                                WriteBuffer(stream, buffer);
                            }
                        }                        
                    }
                    if (!ret)
                    {
                        double num = 0;
                        long longNum = 0;
                        // Any text that parses as a double but not as an int or a long ends up
                        // here. That includes fractions, which are written as 8-byte doubles.
                        if (!long.TryParse(temp, out longNum) && double.TryParse(temp, out num))
                        {
                            ret = true;
                            stream.WriteByte(DJXQMPacketMsgPack.MP_DOUBLE);
                            byte[] buffer = FenroDex.GetNetWorkByteFromHostDouble(num);
                            WriteBuffer(stream, buffer);
                        }
                    }
                    if (!ret)
                    {
                        long num = 0;
                        // Reached only by text that is a long but not an int: "3000000000" is
                        // written as MP_INT64 plus eight bytes. Text that parses as none of the
                        // three forms writes no bytes at all.
                        if (long.TryParse(temp, out num))
                        {
                            ret = true;
                            if (num >= DJXQMPacketMsgPack.MIN_64BIT_LONG && num <= DJXQMPacketMsgPack.MAX_64BIT_LONG)
                            {
                                stream.WriteByte(DJXQMPacketMsgPack.MP_INT64);
                                byte[] buffer = FenroDex.GetNetWorkByteFromHostInt64(num);
                                WriteBuffer(stream, buffer);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The header counts UTF-8 bytes from ENCODING, not characters. "hello" is 5 bytes and gets
        /// 0xb5, and a string of 16 bytes or more takes MP_STR16 or MP_STR32.
        /// </summary>
        static public void WriteValueString(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                string temp = packetValue.Value as String;
                if (temp != null)
                {
                    byte[] buffer = DJXQMPacketMsgPack.ENCODING.GetBytes(temp);
                    int len = buffer.Length;
                    if (len <= DJXQMPacketMsgPack.MAX_4BIT)
                    {
                        stream.WriteByte((byte)(((int)DJXQMPacketMsgPack.MP_FIXSTR) | len));
                    }
                    else if (len <= DJXQMPacketMsgPack.MAX_16BIT)
                    {
                        stream.WriteByte(DJXQMPacketMsgPack.MP_STR16);
                        // The short cast keeps the low 16 bits, so a length of 40000 is passed as
                        // -25536. ReadValueString reads this header through
                        // GetHostUInt16FromNetWorkByte.
                        byte[] temp2 = FenroDex.GetNetWorkByteFromHostInt16((short)len);
                        WriteBuffer(stream, temp2);
                    }
                    else
                    {
                        stream.WriteByte(DJXQMPacketMsgPack.MP_STR32);
                        byte[] temp2 = FenroDex.GetNetWorkByteFromHostInt32(len);
                        WriteBuffer(stream, temp2);
                    }
                    WriteBuffer(stream, buffer);
                }
            }
        }

        /// <summary>
        /// Writes the count header, then each element through WriteValue in list order. A null
        /// element becomes MP_NULL, and a 3-item list starts with 0x93.
        /// </summary>
        static public void WriteValueArray(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                List<DJXQMPacketValue> temp = packetValue.Value as List<DJXQMPacketValue>;
                if (temp != null)
                {
                    int len = temp.Count;
                    if (len <= DJXQMPacketMsgPack.MAX_4BIT)
                    {
                        stream.WriteByte((byte)(((int)DJXQMPacketMsgPack.MP_FIXARRAY) | len));
                    }
                    else if (len <= DJXQMPacketMsgPack.MAX_16BIT)
                    {
                        stream.WriteByte(DJXQMPacketMsgPack.MP_ARRAY16);
                        byte[] temp2 = FenroDex.GetNetWorkByteFromHostInt16((short)len);
                        WriteBuffer(stream, temp2);
                    }
                    else
                    {
                        stream.WriteByte(DJXQMPacketMsgPack.MP_ARRAY32);
                        byte[] temp2 = FenroDex.GetNetWorkByteFromHostInt32(len);
                        WriteBuffer(stream, temp2);
                    }
                    foreach (DJXQMPacketValue packetValue2 in temp)
                    {
                        WriteValue(stream, packetValue2);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the pair count, then the key and the value of each entry. The order of the
        /// entries is the Dictionary's enumeration order.
        /// </summary>
        static public void WriteValueObject(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                Dictionary<string, DJXQMPacketValue> temp = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
                if (temp != null)
                {
                    int len = temp.Count;
                    if (len <= DJXQMPacketMsgPack.MAX_4BIT)
                    {
                        stream.WriteByte((byte)(((int)DJXQMPacketMsgPack.MP_FIXMAP) | len));
                    }
                    else if (len <= DJXQMPacketMsgPack.MAX_16BIT)
                    {
                        stream.WriteByte(DJXQMPacketMsgPack.MP_MAP16);
                        byte[] temp2 = FenroDex.GetNetWorkByteFromHostInt16((short)len);
                        WriteBuffer(stream, temp2);
                    }
                    else
                    {
                        stream.WriteByte(DJXQMPacketMsgPack.MP_MAP32);
                        byte[] temp2 = FenroDex.GetNetWorkByteFromHostInt32(len);
                        WriteBuffer(stream, temp2);
                    }
                    foreach (KeyValuePair<string, DJXQMPacketValue> packetValue2 in temp)
                    {
                        // Each key goes through CreatePacketValueAbsoluteNumber and then
                        // WriteValue, so the bytes written for a key follow the Type that factory
                        // gives it. The loop enumerates temp, so assigning to the parameter
                        // doesn't disturb it.
                        packetValue = DJXQMPacketValue.CreatePacketValueAbsoluteNumber(packetValue2.Key.ToString());
                        WriteValue(stream, packetValue);
                        WriteValue(stream, packetValue2.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same header scheme with the raw-byte codes: 4 bytes get 0xa4, followed by the
        /// bytes themselves.
        /// </summary>
        static public void WriteValueByte(MemoryStream stream, DJXQMPacketValue packetValue)
        {
            if (packetValue != null && !packetValue.IsNull)
            {
                byte[] temp = packetValue.Value as byte[];
                if (temp != null)
                {
                    byte[] buffer = temp as byte[];

                    if (buffer.Length <= DJXQMPacketMsgPack.MAX_4BIT)
                    {
                        stream.WriteByte((byte)(((int)DJXQMPacketMsgPack.MP_FIXRAW) | (buffer.Length)));
                    }
                    else if (buffer.Length <= DJXQMPacketMsgPack.MAX_16BIT)
                    {
                        stream.WriteByte(DJXQMPacketMsgPack.MP_RAW16);
                        byte[] temp2 = FenroDex.GetNetWorkByteFromHostInt16((short)buffer.Length);
                        WriteBuffer(stream, temp2);
                    }
                    else
                    {
                        stream.WriteByte(DJXQMPacketMsgPack.MP_RAW32);
                        byte[] temp2 = FenroDex.GetNetWorkByteFromHostInt32(buffer.Length);
                        WriteBuffer(stream, temp2);
                    }
                    WriteBuffer(stream, buffer);
                }
            }
        }

        /// <summary>
        /// Writes the whole array at the stream's current position. Every writer above uses it for
        /// headers and payloads alike.
        /// </summary>
        static public void WriteBuffer(MemoryStream stream, byte[] buffer)
        {
            int size = buffer.Length;
            stream.Write(buffer, 0, size);
        }
    }

    /// <summary>
    /// Converts plain .NET objects into DJXQMPacketValue trees and reads a type key from a decoded
    /// map. The two virtual methods return null and do nothing here.
    /// </summary>
    public class DJXQMPacketObject
    {
        public virtual DJXQMPacketValue GetPacketValue()
        {
            return null;
        }

        public virtual void SetPacketValue(DJXQMPacketValue packetValue)
        {
        }

        /// <summary>
        /// Checks the container types in a fixed order and converts the first match:
        /// Dictionary&lt;string, object&gt;, List&lt;object&gt;, Dictionary&lt;string,
        /// DJXQMPacketValue&gt;, List&lt;DJXQMPacketValue&gt;, then a DJXQMPacketValue, which is
        /// returned as it is. Anything else goes to GetPacketValueAny, whose default branch only
        /// calls back here for these five types, so an unmatched object is not passed back and
        /// forth between the two methods.
        /// </summary>
        static public DJXQMPacketValue GetPacketValueAnys(object obj)
        {
            DJXQMPacketValue packetValue = null;
            DJXQMPacketValue packetValue2 = null;
            if (packetValue == null)
            {
                Dictionary<string, object> temp = obj as Dictionary<string, object>;
                if (temp != null)
                {
                    Dictionary<string, DJXQMPacketValue> map = new Dictionary<string, DJXQMPacketValue>();
                    foreach (KeyValuePair<string, object> item in temp)
                    {
                        // Null entries are dropped, so the map can have fewer keys than the input.
                        // A value that GetPacketValueAny can't convert is kept as a null entry,
                        // and WriteValue writes it as MP_NULL.
                        if (item.Value != null)
                        {
                            packetValue2 = DJXQMPacketObject.GetPacketValueAny(item.Value);
                            map[item.Key] = packetValue2;
                        }
                    }
                    packetValue = DJXQMPacketValue.CreatePacketValueObject(map, 0, 0);
                }
            }
            if (packetValue == null)
            {
                List<object> temp = obj as List<object>;
                if (temp != null)
                {
                    List<DJXQMPacketValue> list = new List<DJXQMPacketValue>();
                    foreach (object obj2 in temp)
                    {
                        // Nulls are skipped here too, so later items move up: {1, null, 2} gives
                        // two elements.
                        if (obj2 != null)
                        {
                            packetValue2 = DJXQMPacketObject.GetPacketValueAny(obj2);
                            list.Add(packetValue2);
                        }
                    }
                    packetValue = DJXQMPacketValue.CreatePacketValueArray(list, 0, 0);
                }
            }
            if (packetValue == null)
            {
                Dictionary<string, DJXQMPacketValue> temp = obj as Dictionary<string, DJXQMPacketValue>;
                if (temp != null)
                {
                    // These already hold packet values and are wrapped as they are, with no
                    // per-entry conversion.
                    packetValue = DJXQMPacketValue.CreatePacketValueObject(temp, 0, 0);
                }
            }
            if (packetValue == null)
            {
                List<DJXQMPacketValue> temp = obj as List<DJXQMPacketValue>;
                if (temp != null)
                {
                    packetValue = DJXQMPacketValue.CreatePacketValueArray(temp, 0, 0);
                }
            }
            if (packetValue == null)
            {
                packetValue = obj as DJXQMPacketValue;
            }
            if (packetValue == null)
            {
                packetValue2 = DJXQMPacketObject.GetPacketValueAny(obj);
                packetValue = packetValue2;
            }
            return packetValue;
        }

        /// <summary>
        /// Chooses the conversion by the runtime type's simple name in upper case, so Int32, Int64,
        /// Single and Double become number values through ToString. Other types such as Int16,
        /// Decimal or bool reach the default branch and give null, and a null obj also gives null.
        /// </summary>
        static public DJXQMPacketValue GetPacketValueAny(object obj)
        {
            DJXQMPacketValue packetValue = null;
            DJXQMPacketValue packetValue2 = null;
            if (obj != null)
            {
                switch (obj.GetType().Name.ToUpper())
                {
                    case "INT32":
                    case "INT64":
                    case "SINGLE":
                    case "DOUBLE":
                        packetValue2 = DJXQMPacketValue.CreatePacketValueNumber(obj.ToString(), 0, 0);
                        break;
                    case "STRING":
                        packetValue2 = DJXQMPacketValue.CreatePacketValueString(obj.ToString(), 0, 0);
                        break;
                    case "BYTE":
                        // A single byte becomes a one-element byte array, which is a Type 7 value
                        // and not a number.
                        packetValue2 = DJXQMPacketValue.CreatePacketValueByte(new byte[] { (byte)obj }, 0, 0);
                        break;
                    case "BYTE[]":
                        packetValue2 = DJXQMPacketValue.CreatePacketValueByte(obj as byte[], 0, 0);
                        break;
                    // Primitive arrays become list values whose items are converted one by one, so
                    // new int[] { 1, 2 } gives a list of the number texts "1" and "2".
                    case "INT32[]":
                        {
                            List<DJXQMPacketValue> list = new List<DJXQMPacketValue>();
                            int[] temp = (obj as int[]);
                            for (int i = 0; i < temp.Length; i++)
                            {
                                int iTemp = temp[i];                                
                                packetValue2 = DJXQMPacketValue.CreatePacketValueNumber(iTemp.ToString(), 0, 0);
                                list.Add(packetValue2);
                            }
                            packetValue2 = DJXQMPacketValue.CreatePacketValueArray(list, 0, 0);                            
                        }
                        break;
                    case "INT64[]":
                        {
                            List<DJXQMPacketValue> list = new List<DJXQMPacketValue>();
                            long[] temp = (obj as long[]);
                            for (int i = 0; i < temp.Length; i++)
                            {
                                long iTemp = temp[i];
                                packetValue2 = DJXQMPacketValue.CreatePacketValueNumber(iTemp.ToString(), 0, 0);
                                list.Add(packetValue2);
                            }
                            packetValue2 = DJXQMPacketValue.CreatePacketValueArray(list, 0, 0);
                        }
                        break;
                    case "SINGLE[]":
                        {
                            List<DJXQMPacketValue> list = new List<DJXQMPacketValue>();
                            float[] temp = (obj as float[]);
                            for (int i = 0; i < temp.Length; i++)
                            {
                                float iTemp = temp[i];
                                // float ToString uses the current culture, as in the scalar case.
                                packetValue2 = DJXQMPacketValue.CreatePacketValueNumber(iTemp.ToString(), 0, 0);
                                list.Add(packetValue2);
                            }
                            packetValue2 = DJXQMPacketValue.CreatePacketValueArray(list, 0, 0);
                        }
                        break;
                    case "DOUBLE[]":
                        {
                            List<DJXQMPacketValue> list = new List<DJXQMPacketValue>();
                            double[] temp = (obj as double[]);
                            for (int i = 0; i < temp.Length; i++)
                            {
                                double iTemp = temp[i];
                                packetValue2 = DJXQMPacketValue.CreatePacketValueNumber(iTemp.ToString(), 0, 0);
                                list.Add(packetValue2);
                            }
                            packetValue2 = DJXQMPacketValue.CreatePacketValueArray(list, 0, 0);
                        }
                        break;
                    case "STRING[]":
                        {
                            List<DJXQMPacketValue> list = new List<DJXQMPacketValue>();
                            string[] temp = (obj as string[]);
                            for (int i = 0; i < temp.Length; i++)
                            {
                                string iTemp = temp[i];
                                packetValue2 = DJXQMPacketValue.CreatePacketValueString(iTemp.ToString(), 0, 0);
                                list.Add(packetValue2);
                            }
                            packetValue2 = DJXQMPacketValue.CreatePacketValueArray(list, 0, 0);
                        }
                        break;
                    case "OBJECT[]":
                        {
                            List<DJXQMPacketValue> list = new List<DJXQMPacketValue>();
                            object[] temp = (obj as object[]);
                            for (int i = 0; i < temp.Length; i++)
                            {
                                object iTemp = temp[i];
                                // Each element of an object[] is serialised to JSON text by
                                // LitJson and stored as a string, so a nested map here arrives as
                                // text and not as a map value.
                                string tempStr = JsonMapper.ToJson(iTemp);
                                packetValue2 = DJXQMPacketValue.CreatePacketValueString(tempStr, 0, 0);
                                list.Add(packetValue2);
                            }
                            packetValue2 = DJXQMPacketValue.CreatePacketValueArray(list, 0, 0);
                        }
                        break;
                    default:
                        // Unmatched types fall through to GetPacketValueAnys when it has a case
                        // for them. Any other type gives null.
                        if (obj is Dictionary<string, object> || obj is List<object> || obj is Dictionary<string, DJXQMPacketValue> || obj is List<DJXQMPacketValue> || obj is DJXQMPacketValue)
                        {
                            packetValue2 = DJXQMPacketObject.GetPacketValueAnys(obj);
                        }
                        break;
                }
            }
            packetValue = packetValue2;
            return packetValue;
        }

        /// <summary>
        /// Looks up "pt" in the map and falls back to the key "1" when that result is null or
        /// empty; the fallback's result is returned as it is. A null value, a null Value or an
        /// IsNull value gives an empty string.
        /// </summary>
        static public string GetPacketObjPT(DJXQMPacketValue packetValue)
        {
            string pt = string.Empty;
            if (packetValue != null && packetValue.Value != null && !packetValue.IsNull)
            {
                pt = packetValue.GetPacketValueDictionary("pt");
                if (string.IsNullOrEmpty(pt))
                {
                    pt = packetValue.GetPacketValueDictionary("1");
                }
            }
            return pt;
        }

        /// <summary>
        /// Formats the four arguments into one self-closing PacketMetadata element, so
        /// CreateMetadata("7", "a", "b", "c") gives &lt;PacketMetadata id="7" kind="a" value="b"
        /// memo="c" /&gt;. AppendFormat writes a null argument as empty text.
        /// </summary>
        static public string CreateMetadata(string id, string kind, string value, string memo)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<PacketMetadata id=\"{0}\" kind=\"{1}\" value=\"{2}\" memo=\"{3}\" />", id, kind, value, memo);
            return builder.ToString();
        }
    }
}
