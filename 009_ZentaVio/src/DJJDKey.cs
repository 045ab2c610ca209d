/*
 * Signs and checks short text tokens with a Blowfish key. Init sets one key on an encrypting
 * engine and a decrypting engine. GenerateHashKey encrypts the first 8-byte block of its input and
 * returns it as hex, and IsValidHashKey decrypts such hex and compares the first 8 characters with
 * the expected text. IsValidJDKey splits a colon-delimited token and passes its name and time
 * fields to that check. Init must run before either engine is used.
 */
using System;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Engines;

namespace ZentaVio
{
    public class DJJDKey
    {
        /// <summary>
        /// Init
        /// </summary>
        public void Init(string key)
        {
            key = FenroDex.GetDataValue(key, m_key, 0);
            // The ASCII bytes of the resolved key become the Blowfish key for both engines.
            m_keyParameter = new KeyParameter(m_encoding.GetBytes(key));
            m_bfEncodeEngine.Init(true, m_keyParameter);
            m_bfDecodeEngine.Init(false, m_keyParameter);
        }

        /// <summary>
        /// Generate Hash Key
        /// </summary>
        public string GenerateHashKey(string data)
        {
            string rtnValue = string.Empty;
            byte[] outBuffer = new byte[1024];
            // Blowfish ProcessBlock handles exactly one 8-byte block, so only the first 8 bytes of
            // data are encrypted, input shorter than 8 bytes throws, and outBufferLen is 8.
            int outBufferLen = m_bfEncodeEngine.ProcessBlock(m_encoding.GetBytes(data), 0, outBuffer, 0);
            byte[] buffer = new byte[outBufferLen];
            Array.Copy(outBuffer, 0, buffer, 0, outBufferLen);
            // The 8 bytes give 16 uppercase hex characters.
            rtnValue = ByteToHexString(buffer, outBufferLen);

            return rtnValue;
        }

        /// <summary>
        /// is valid jd key
        /// :name:time:hash key:
        /// </summary>
        public bool IsValidJDKey(string djJDKey)
        {
            bool rtnValue = false;

            // A token such as ":abc:1234:0011223344556677:" splits into "", "abc", "1234", the hex
            // and "", so index 0 is the empty text before the leading colon.
            string[] sa = djJDKey.Split(':');
            if (sa.Length < 4)
            {
                rtnValue = false;
            }
            else
            {
                // Name and time are rejoined, for example into "abc:1234", whose first 8
                // characters are what the hex was made from.
                string data = string.Format("{0}:{1}", sa[1], sa[2]);
                string hashCode = sa[3];
                rtnValue = IsValidHashKey(data, hashCode);
            }

            return rtnValue;
        }

        public bool IsValidHashKey(string data, string hashCode)
        {
            bool rtnValue = false;

            byte[] hash = HexStringToByte(hashCode);
            byte[] unData = new byte[1024];
            int outLen = m_bfDecodeEngine.ProcessBlock(hash, 0, unData, 0);
            string unStr = m_encoding.GetString(unData, 0, outLen);

            // Both sides are cut to at most 8 characters, which matches the single block that
            // GenerateHashKey encrypts.
            int len = Math.Min(8, unStr.Length);
            unStr = unStr.Substring(0, len);
            len = Math.Min(8, data.Length);
            data = data.Substring(0, len);

            rtnValue = unStr == data;

            return rtnValue;
        }



        private byte[] HexStringToByte(string value)
        {
            byte[] rtnValue = new byte[0];
            // Each byte takes two hex digits, so an odd trailing character is ignored, and a
            // non-hex pair makes Convert.ToInt32 throw.
            int len = value.Length / 2;
            rtnValue = new byte[len];
            string temp = string.Empty;

            for (int i = 0; i < len; i++)
            {
                temp = value.Substring(i * 2, 2);
                rtnValue[i] = (byte)Convert.ToInt32(temp, 16);
            }

            return rtnValue;
        }


        private string ByteToHexString(byte[] buffer, int bufferLen)
        {
            string rtnValue = string.Empty;
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < bufferLen; i++)
            {
                sb.AppendFormat("{0:X2}", buffer[i]);
            }

            rtnValue = sb.ToString();

            return rtnValue;
        }

        private string m_key = "CHANGEME";
        private Encoding m_encoding = Encoding.ASCII;
        private BlowfishEngine m_bfEncodeEngine = new BlowfishEngine();
        private BlowfishEngine m_bfDecodeEngine = new BlowfishEngine();
        private KeyParameter m_keyParameter = null;
    }
}
