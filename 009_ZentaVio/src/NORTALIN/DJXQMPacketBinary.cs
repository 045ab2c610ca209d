/*
 * Holds the version codes and format constants of the NORTALIN packet protocol and gives static
 * entry points that pass packet encoding and decoding to DJXQMPacketBinaryWrite and
 * DJXQMPacketBinaryRead. Server versions "1", "2" and "3" pair with client versions "C2", "C1" and
 * "C3" for binary, JSON and MSGPACK. The version helpers convert between the two forms and derive
 * a send mode, and the compression helpers set compress marks on a value tree before it is
 * written.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
namespace ZentaVio.NORTALIN
{
    /// <summary>
    /// Holds protocol constants and a front end for the NORTALIN packet readers and writers.
    /// </summary>
    public class DJXQMPacketBinary
    {
        public static Encoding ENCODING = Encoding.UTF8;

        public static Regex BCDREGEX = new Regex(
                 @"[^\x00\x03-\x06\x30-\x39]", RegexOptions.Compiled
                 | RegexOptions.IgnoreCase
                 );

        public static byte[] BCDCHARMAP = 
        {
            11,0,0,12,13,14,15,0,0,0, 1, 2, 3, 4, 5, 6,
             7, 8, 9,10 
        };

        public static byte[] UNBCDCHARMAP =
        {
            0x00,48,49,50,51,52,53,54,55,56,57,0,0x03,0x04,0x05,0x06
        };
        /// <summary>
        /// 服务端协议JSON
        /// </summary>
        public const string SERVER_JSON = "2";
        /// <summary>
        /// 服务端协议二进制
        /// </summary>
        public const string SERVER_BINARY = "1";
        /// <summary>
        /// 服务端协议MSGPACK
        /// </summary>
        public const string SERVER_MSGPACK = "3";
        /// <summary>
        /// 客户端协议JSON
        /// </summary>
        public const string CLIENT_JSON = "C1";
        /// <summary>
        /// 客户端协议二进制
        /// </summary>
        public const string CLIENT_BINARY = "C2";
        /// <summary>
        /// 客户端协议MSGPACK
        /// </summary>
        public const string CLIENT_MSGPACK = "C3";

        /// <summary>
        /// Several names share a value: 3 for TOKEN_NUMBER, TOKEN_NUMBER_NEGATIVE and
        /// TOKEN_STRING_ESCAPE; 4 for TOKEN_NUMBER_DOT and TOKEN_STRING; 7 for TOKEN_BYTE and
        /// TOKEN_COMPRESS. A byte compared with one of them matches all the names that share its
        /// value.
        /// </summary>
        public const byte TOKEN_SEPARATOR = 0;
        public const byte TOKEN_BEGIN = 1;
        public const byte TOKEN_END = 2;
        public const byte TOKEN_NUMBER = 3;
        public const byte TOKEN_NUMBER_NEGATIVE = 3;
        public const byte TOKEN_NUMBER_DOT = 4;
        public const byte TOKEN_STRING = 4;
        public const byte TOKEN_STRING_ESCAPE = 3;
        public const byte TOKEN_ARRAY = 5;
        public const byte TOKEN_OBJECT = 6;
        public const byte TOKEN_BYTE = 7;
        public const byte TOKEN_COMPRESS = 7;

        public const int NUMBER_ABSOLUTE = 0;
        public const int NUMBER_RELATIVE = 1;

        public const int STRING_ENCODING_UTF8 = 0;
        public const int STRING_ENCODING_ESCAPE = 1;

        /// <summary>
        /// Compression modes: COMPRESS_NONE is the start value in SetPacketsUnCompress and the mark
        /// SetPacketsCompress puts on the top-level value.
        /// </summary>
        public const int COMPRESS_NONE = 0;
        public const int COMPRESS_BCD = 1;
        public const int COMPRESS_GZIP = 2;

        /// <summary>
        /// 获取发送模式
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static int GetSendModeByVersion(string version)
        {
            // Only the JSON versions, client "C1" or server "2", give mode 2; binary, MSGPACK,
            // unknown and null versions all give 1.
            int sendMode = 1;
            if (version == CLIENT_JSON || version == SERVER_JSON)
            {
                sendMode = 2;
            }
            return sendMode;
        }

        /// <summary>
        /// 获取客户端对应版本
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static string GetClientVersion(string version)
        {
            // Maps a server version to its client counterpart. Client versions are not recognised
            // here: "C1" falls to default and returns "C2", just as "1" or an unknown value does.
            string result = string.Empty;
            switch (version)
            {
                case SERVER_JSON:
                    result = CLIENT_JSON;
                    break;
                case SERVER_MSGPACK:
                    result = CLIENT_MSGPACK;
                    break;
                case SERVER_BINARY:
                default:
                    result = CLIENT_BINARY;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取服务端对应版本
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static string GetServerVersion(string version)
        {
            // Accepts either form and returns the server id; for example "C3" and "3" both give
            // "3". Any other value, including null, gives "1".
            string result = string.Empty;
            switch (version)
            {
                case SERVER_JSON:
                case CLIENT_JSON:
                    result = SERVER_JSON;
                    break;
                case SERVER_MSGPACK:
                case CLIENT_MSGPACK:
                    result = SERVER_MSGPACK;
                    break;
                case SERVER_BINARY:
                case CLIENT_BINARY:
                default:
                    result = SERVER_BINARY;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 不压缩递归
        /// </summary>
        /// <param name="packetValue"></param>
        public static void SetPacketsUnCompress(DJXQMPacketValue packetValue)
        {
            // COMPRESS_NONE is passed by reference as the start value, and whatever the writer
            // leaves in it is discarded.
            int compress = COMPRESS_NONE;
            DJXQMPacketBinaryWrite.SetPacketsUnCompress(packetValue, ref compress);
        }

        /// <summary>
        /// 设置压缩递归
        /// </summary>
        /// <param name="packetValue"></param>
        /// <param name="compress"></param>
        public static void SetPacketsCompress(DJXQMPacketValue packetValue, int compress)
        {
            // Only the top-level value is marked uncompressed here. The requested compress goes to
            // the writer for each child, and only when the value is a string-keyed dictionary; a
            // value of any other type is left as it is.
            packetValue.Compress = DJXQMPacketBinary.COMPRESS_NONE;
            Dictionary<string, DJXQMPacketValue> objv = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
            if (objv != null)
            {
                foreach (KeyValuePair<string, DJXQMPacketValue> pair in objv)
                {
                    DJXQMPacketBinaryWrite.SetPacketsCompress(pair.Value, compress);
                }
            }
        }

        /// <summary>
        /// 设置XQM数据包对象
        /// </summary>
        /// <param name="version"></param>
        /// <param name="packetValue"></param>
        /// <returns></returns>
        public static DJBuffer SetPacketObj(string version, DJXQMPacketValue packetValue)
        {
            // Passes straight through to DJXQMPacketBinaryWrite; the remaining Set and Get methods
            // likewise forward their arguments unchanged to the writer or reader.
            return DJXQMPacketBinaryWrite.SetPacketObj(version, packetValue);
        }

        /// <summary>
        /// 设置XQM数据流
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="packetMessage"></param>
        public static void SetPacketMessage(MemoryStream stream, DJXQMPacketMessage packetMessage)
        {
            DJXQMPacketBinaryWrite.SetPacketMessage(stream, packetMessage);
        }

        /// <summary>
        /// 设置XQM数据流
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="dataBuffer"></param>
        /// <param name="no"></param>
        /// <param name="version"></param>
        public static void SetPacketMessage(MemoryStream stream, byte[] dataBuffer, int no, string version)
        {
            DJXQMPacketBinaryWrite.SetPacketMessage(stream, dataBuffer, no, version);
        }



        /// <summary>
        /// [BEGIN][wwwwww][hhhhhh][b0]{[0C][nortalinObjectValue.nortalinStringValue][b0][b0][b0][1C][nortalinObjectValue.nortalinStringValue][2C][b0][b0][01][00][p_namen]{[0C][x_namex][0C][x_namex]}{[0C][x_namex][0C][x_namex]}[00][00][02][01][nnnn][nortalinSpecialValue]{[0C][x_keyx][nortalinObjectValue.nortalinStringValue]}{[0C][x_keyx][nortalinObjectValue.nortalinStringValue]}[00][00]p_namenp_namenp_namen}[C]
        /// 获取XQM数据包对象
        /// </summary>
        /// <param name="version"></param>
        /// <param name="djBuffer"></param>
        /// <returns></returns>
        public static DJXQMPacketValue GetPacketObj(string version,DJBuffer djBuffer)
        {
            return DJXQMPacketBinaryRead.GetPacketObj(version, djBuffer);
        }

        public static DJXQMPacketMessage GetPacketMessage(DJBuffer djBuffer)
        {
            return DJXQMPacketBinaryRead.GetPacketMessage(djBuffer);
        }
    }
}
