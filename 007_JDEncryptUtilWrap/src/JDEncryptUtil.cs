/*
 * Gives .NET code access to a native encryption library. An internal class declares its exports
 * through P/Invoke, and a public static facade mostly passes calls straight through to them. The
 * raw forwarders return native memory through ref IntPtr and leave reading and releasing it to the
 * caller. The object-taking AES overloads convert their inputs with ToBytes, call the native
 * export, copy the result into a managed array and free the native buffer. A separate SysJust path
 * uses the Encrypt class: it checks permission, encodes text with Encoding.Default and exchanges
 * ciphertext as uppercase hexadecimal text.
 */
using EncryptUtil;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace JDEncryptUtilWrap
{
    /// <summary>
    /// Holds only extern declarations, all using the Cdecl convention. No CharSet is given, so
    /// string parameters are marshalled with the default ANSI conversion.
    /// </summary>
    class JDEncryptUtilWrapper
    {
        /// <summary>
        /// Every entry point below loads from this one library file name, which is resolved when
        /// the first call is made.
        /// </summary>
        const string AssemblyName = "JDEncryptUtil.dll";
        /// <summary>
        /// The result comes back as an unmanaged pointer through the ref parameter, and the bool
        /// reports success. Nothing in this class frees that pointer.
        /// </summary>
        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_EncryptMessage", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_EncryptMessage(string sMessage, ref IntPtr pRetEncodedMsg);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_DecryptMessage", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_DecryptMessage(string sEncodedMsg, ref IntPtr pRetMessage);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_EncryptMessageWithPassword", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_EncryptMessageWithPassword(string sPassword, string sMessage, ref IntPtr pRetEncodedMsg);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_DecryptMessageWithPassword", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_DecryptMessageWithPassword(string sPassword, string sEncodedMsg, ref IntPtr pRetMessage);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_FreeBuffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern void JDEncryptUtil_FreeBuffer(IntPtr pBuffer);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_EncryptMessageWithUTF8", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_EncryptMessageWithUTF8(string sMessage, ref IntPtr pRetEncodedMsg);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_DecryptMessageWithUTF8", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_DecryptMessageWithUTF8(string sEncodedMsg, ref IntPtr pRetMessage);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_EncryptMessageWithPasswordAndUTF8", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_EncryptMessageWithPasswordAndUTF8(string sPassword, string sMessage, ref IntPtr pRetEncodedMsg);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_DecryptMessageWithPasswordAndUTF8", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_DecryptMessageWithPasswordAndUTF8(string sPassword, string sEncodedMsg, ref IntPtr pRetMessage);

        /// <summary>
        /// Arrays are marshalled as bare pointers, so each length travels as a separate int. The
        /// native side fills result with a buffer pointer and the last ref int with its byte count.
        /// </summary>
        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_AES_Encrypt", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_AES_Encrypt(
            byte[] plaintext,
            int plaintextlength,
            byte[] password,
            int passwordlength,
            ref IntPtr result,
            ref int ciphertextlength);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_AES_Decrypt", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_AES_Decrypt(
            byte[] ciphertext,
            int ciphertextlength,
            byte[] password,
            int passwordlength,
            ref IntPtr result,
            ref int plaintextlength);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_AES_EncryptWithUTF8", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_AES_EncryptWithUTF8(
            byte[] plaintext,
            int plaintextlength,
            byte[] password,
            int passwordlength,
            ref IntPtr result,
            ref int ciphertextlength);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_AES_DecryptWithUTF8", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_AES_DecryptWithUTF8(
            byte[] ciphertext,
            int ciphertextlength,
            byte[] password,
            int passwordlength,
            ref IntPtr result,
            ref int plaintextlength);

        [DllImport(AssemblyName, EntryPoint = "JDEncryptUtil_InitLog", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_InitLog();
    }

    /// <summary>
    /// Encryption DLL Wrapper
    /// </summary>
    public static class JDEncryptUtil
    {
        /// <summary>
        /// The forwarders below pass their arguments through unchanged. The caller receives the
        /// filled IntPtr and must read and release it itself.
        /// </summary>
        public static bool EncryptMessage(string sMessage, ref IntPtr pRetEncodedMsg)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_EncryptMessage(sMessage, ref pRetEncodedMsg);
        }

        public static bool DecryptMessage(string sEncodedMsg, ref IntPtr pRetMessage)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_DecryptMessage(sEncodedMsg, ref pRetMessage);
        }

        public static bool EncryptMessageWithPassword(string sPassword, string sMessage, ref IntPtr pRetEncodedMsg)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_EncryptMessageWithPassword(sPassword, sMessage, ref pRetEncodedMsg);
        }

        public static bool DecryptMessageWithPassword(string sPassword, string sEncodedMsg, ref IntPtr pRetMessage)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_DecryptMessageWithPassword(sPassword, sEncodedMsg, ref pRetMessage);
        }

        /// <summary>
        /// This is the same release call that the object-taking AES overloads make in their finally
        /// blocks.
        /// </summary>
        public static void FreeBuffer(IntPtr pBuffer)
        {
            JDEncryptUtilWrapper.JDEncryptUtil_FreeBuffer(pBuffer);
        }

        public static bool EncryptMessageWithUTF8(string sMessage, ref IntPtr pRetEncodedMsg)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_EncryptMessageWithUTF8(sMessage, ref pRetEncodedMsg);
        }

        public static bool DecryptMessageWithUTF8(string sEncodedMsg, ref IntPtr pRetMessage)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_DecryptMessageWithUTF8(sEncodedMsg, ref pRetMessage);
        }

        public static bool EncryptMessageWithPasswordAndUTF8(string sPassword, string sMessage, ref IntPtr pRetEncodedMsg)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_EncryptMessageWithPasswordAndUTF8(sPassword, sMessage, ref pRetEncodedMsg);
        }

        public static bool DecryptMessageWithPasswordAndUTF8(string sPassword, string sEncodedMsg, ref IntPtr pRetMessage)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_DecryptMessageWithPasswordAndUTF8(sPassword, sEncodedMsg, ref pRetMessage);
        }

        /// <summary>
        /// The caller supplies both lengths, so the native side may be given fewer bytes than an
        /// array holds. The caller must also copy out the result buffer and free it.
        /// </summary>
        public static bool AES_Encrypt(
            byte[] plaintext,
            int plaintextlength,
            byte[] password,
            int passwordlength,
            ref IntPtr result,
            ref int ciphertextlength)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_AES_Encrypt(
                plaintext, plaintextlength, password, passwordlength, ref result, ref ciphertextlength);
        }

        /// <summary>
        /// With the default UTF-8 Encoding, plain "abc" becomes 3 bytes and is passed with length
        /// 3. A null password sends a null key with length 0. A null plain fails inside ToBytes.
        /// </summary>
        public static byte[] AES_Encrypt(object plain, object password = null)
        {
            byte[] payload = plain.ToBytes();
            byte[] key = password != null ? password.ToBytes() : null;

            IntPtr result = default;
            int ciphertextlength = 0;

            bool success = JDEncryptUtilWrapper.JDEncryptUtil_AES_Encrypt(
                payload, payload.Length,
                key, key != null ? key.Length : 0,
                ref result,
                ref ciphertextlength);
            // The throw comes before the try block, so FreeBuffer is not called and result is not
            // read when the native side reports failure.
            if (!success)
            {
                throw new InvalidOperationException("AES 加密失敗。");
            }

            // The try/finally frees the native buffer even if allocating or copying throws, while
            // the returned managed copy stays valid.
            try
            {
                // The native count sizes the array and exactly that many bytes are copied. A count
                // of 0 gives an empty array.
                byte[] ciphertext = new byte[ciphertextlength];
                Marshal.Copy(result, ciphertext, 0, ciphertext.Length);

                return ciphertext;
            }
            finally { JDEncryptUtilWrapper.JDEncryptUtil_FreeBuffer(result); }
        }

        public static bool AES_Decrypt(
            byte[] ciphertext,
            int ciphertextlength,
            byte[] password,
            int passwordlength,
            ref IntPtr result,
            ref int plaintextlength)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_AES_Decrypt(
                ciphertext, ciphertextlength, password, passwordlength, ref result, ref plaintextlength);
        }

        /// <summary>
        /// This reverses the overload above. A string passed as encrypted is encoded with Encoding
        /// rather than parsed as hex, so the byte[] returned by AES_Encrypt should be passed back
        /// in as it is.
        /// </summary>
        public static byte[] AES_Decrypt(object encrypted, object password = null)
        {
            byte[] payload = encrypted.ToBytes();
            byte[] key = password != null ? password.ToBytes() : null;

            IntPtr result = default;
            int plaintextlength = 0;

            bool success = JDEncryptUtilWrapper.JDEncryptUtil_AES_Decrypt(
                payload, payload.Length,
                key, key != null ? key.Length : 0,
                ref result,
                ref plaintextlength);
            if (!success)
            {
                throw new InvalidOperationException("AES 解密失敗。");
            }

            try
            {
                // The native plaintextlength sizes the array, and the buffer is then freed in the
                // finally block below.
                byte[] plain = new byte[plaintextlength];
                Marshal.Copy(result, plain, 0, plain.Length);

                return plain;
            }
            finally { JDEncryptUtilWrapper.JDEncryptUtil_FreeBuffer(result); }
        }

        /// <summary>
        /// The UTF8 AES variants exist only in this raw form, with no object-taking overload. The
        /// caller copies and frees the result itself.
        /// </summary>
        public static bool AES_EncryptWithUTF8(
            byte[] plaintext,
            int plaintextlength,
            byte[] password,
            int passwordlength,
            ref IntPtr result,
            ref int ciphertextlength)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_AES_EncryptWithUTF8(
                plaintext, plaintextlength, password, passwordlength, ref result, ref ciphertextlength);
        }

        public static bool AES_DecryptWithUTF8(
            byte[] ciphertext,
            int ciphertextlength,
            byte[] password,
            int passwordlength,
            ref IntPtr result,
            ref int plaintextlength)
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_AES_DecryptWithUTF8(
                ciphertext, ciphertextlength, password, passwordlength, ref result, ref plaintextlength);
        }

        /// <summary>
        /// Forwards to the native logging initialiser and returns its success flag unchanged.
        /// </summary>
        public static bool InitLog()
        {
            return JDEncryptUtilWrapper.JDEncryptUtil_InitLog();
        }

        /// <summary>
        /// 字串轉換為位元組時使用的編碼。
        /// </summary>
        public static Encoding Encoding { get; set; } = Encoding.UTF8;


        // 加解密函式實作 (對外)
        public static void SysJust_init()
        {

            // Only the Unable and Error codes throw. Any other status returns normally, so calling
            // this first is how a denied permission comes to the caller's attention.
            PermissionStatus permission = Encrypt.Permission();
            if (permission.Code == PermissionStatusCode.Unable)
            {
                throw new InvalidOperationException($"GetPermission Unable: {permission.Message}");
            }
            else if (permission.Code == PermissionStatusCode.Error)
            {                
                throw new InvalidOperationException($"GetPermission Error: {permission.Message}");
            }
        }

        /// <summary>
        /// Any object is accepted through ToString(). Encoding.Default here means
        /// System.Text.Encoding.Default, not this class's Encoding property, so setting that
        /// property has no effect on this path.
        /// </summary>
        public static string SysJust_Encrypt(object plain)
        {
            byte[] input_bytes = Encoding.Default.GetBytes(plain.ToString());
            byte[] cipherBytes;


            // The status returned here is discarded, so a denied permission is not reported by
            // this method.
            Encrypt.Permission();


            // 加密
            EncryptStatus encryptStatus = Encrypt.EnCode(input_bytes, out cipherBytes);


            // 檢查加密結果
            if (encryptStatus.Code != EncryptStatusCode.Success)
            {
                // If EnCode reports anything other than Success, cipherBytes is not read.
                throw new InvalidOperationException($"EnCode: {encryptStatus.Code}, {encryptStatus.Message}");
            }


            // 轉換輸出
            StringBuilder strB = new StringBuilder();
            // Each byte becomes two uppercase hex digits, so the output is twice as long as the
            // ciphertext. For example, bytes 0x0A, 0xFF give "0AFF".
            for (int i = 0; i < cipherBytes.Length; i++)
            {
                strB.Append(cipherBytes[i].ToString("X2"));
            }

            return strB.ToString();
        }

        public static string SysJust_Decrypt(object encrypted)
        {
            // Like SysJust_Encrypt, this accepts any object and uses its ToString() text.
            string hexText = encrypted.ToString();

            // Integer division drops a trailing odd character, so "0AF" decodes to the single byte
            // 0x0A.
            byte[] cipherBytes = new byte[hexText.Length / 2];

            string temp;
            int index = 0;
            for (int i = 0; i < cipherBytes.Length; ++i)
            {
                // Characters are taken in pairs, with index moving two places for each output
                // byte. Any non-hex character makes byte.Parse throw FormatException.
                temp = hexText[index].ToString() + hexText[index + 1].ToString();
                cipherBytes[i] = HexToByte(temp);
                index += 2;
            }
            byte[] plainBytes;


            // 執行解密
            Encrypt.Permission();
            // As in SysJust_Encrypt, the permission status above is discarded. Only the DeCode
            // status is checked before plainBytes is used.
            EncryptStatus decryptStatus = Encrypt.DeCode(cipherBytes, out plainBytes);

            // 檢查解密結果
            if (decryptStatus.Code != EncryptStatusCode.Success)
            {
                throw new InvalidOperationException($"DeCode: {decryptStatus.Code}, {decryptStatus.Message}");
            }

            // The text comes back from SysJust_Encrypt unchanged only when both calls run with the
            // same default encoding.
            return Encoding.Default.GetString(plainBytes);
        }

        /// <summary>
        /// Here HexToByte is always called with two characters. The length check rejects empty or
        /// longer strings, and HexNumber parsing accepts either letter case, so "ff" and "FF" both
        /// give 255.
        /// </summary>
        private static byte HexToByte(string hex)
        {
            if (hex.Length > 2 || hex.Length <= 0)
                throw new ArgumentException("hex must be 1 or 2 characters in length");
            return byte.Parse(hex, System.Globalization.NumberStyles.HexNumber);
        }

    }
}
