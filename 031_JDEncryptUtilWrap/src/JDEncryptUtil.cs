/*
 * Exposes functions from a native library through P/Invoke, each as a public extern declaration
 * plus a static method of the same name without the prefix that forwards its arguments unchanged
 * and returns the native result. The string functions take managed strings and return their output
 * as a native pointer through a ref IntPtr. The byte-array AES functions also write the output
 * length back through a ref int. FreeBuffer hands a pointer back to the native
 * JDEncryptUtil_FreeBuffer export, and no state is kept on the managed side.
 */
using System;
using System.Runtime.InteropServices;

namespace JDEncryptUtilWrap
{
    public class JDEncryptUtil
    {
        /// <summary>
        /// The runtime looks this file name up only when one of the externs below is first called,
        /// so a missing library surfaces then as a DllNotFoundException, not when the class loads.
        /// </summary>
        const string dll = "JDEncryptUtil.dll";
        // 引用DLL中相应的函数
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_EncryptMessage(string sMessage, ref IntPtr pRetEncodedMsg);
        /// <summary>
        /// No CharSet is set, so each string argument is converted with the default ANSI
        /// marshalling into a null-terminated buffer that lives only for the call. The bool return
        /// is read as a four-byte native BOOL, so any nonzero value becomes true.
        /// </summary>
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_DecryptMessage(string sEncodedMsg, ref IntPtr pRetMessage);
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_EncryptMessageWithPassword(string sPassword, string sMessage, ref IntPtr pRetEncodedMsg);
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_DecryptMessageWithPassword(string sPassword, string sEncodedMsg, ref IntPtr pRetMessage);
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void JDEncryptUtil_FreeBuffer(IntPtr pBuffer);
        /// <summary>
        /// The UTF8 variants have the same managed signature as the plain ones, so the marshalling
        /// of sMessage here is identical; only the native function called differs.
        /// </summary>
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_EncryptMessageWithUTF8(string sMessage, ref IntPtr pRetEncodedMsg);
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_DecryptMessageWithUTF8(string sEncodedMsg, ref IntPtr pRetMessage);
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_EncryptMessageWithPasswordAndUTF8(string sPassword, string sMessage, ref IntPtr pRetEncodedMsg);
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_DecryptMessageWithPasswordAndUTF8(string sPassword, string sEncodedMsg, ref IntPtr pRetMessage);

        /// <summary>
        /// Byte arrays are pinned and passed as a pointer to their first element for the duration
        /// of the call. The explicit length tells the native side how many bytes to read, and the
        /// ref int lets it report how many bytes the buffer placed in result holds.
        /// </summary>
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_AES_Encrypt(byte[] plaintext, int plaintextlength, byte[] password, int passwordlength, ref IntPtr result, ref int ciphertextlength);
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_AES_Decrypt(byte[] ciphertext, int ciphertextlength, byte[] password, int passwordlength, ref IntPtr result, ref int plaintextlength);
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_AES_EncryptWithUTF8(byte[] plaintext, int plaintextlength, byte[] password, int passwordlength, ref IntPtr result, ref int ciphertextlength);
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_AES_DecryptWithUTF8(byte[] ciphertext, int ciphertextlength, byte[] password, int passwordlength, ref IntPtr result, ref int plaintextlength);

        /// <summary>
        /// Takes no arguments and carries no state into the other calls from the managed side.
        /// </summary>
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool JDEncryptUtil_InitLog();

        /// <summary>
        /// Passing pRetEncodedMsg by ref again hands the caller's own variable to the native
        /// function, so the pointer it writes reaches the caller directly.
        /// </summary>
        public static bool EncryptMessage(string sMessage, ref IntPtr pRetEncodedMsg)
        {
            return JDEncryptUtil_EncryptMessage(sMessage, ref pRetEncodedMsg);
        }

        public static bool DecryptMessage(string sEncodedMsg, ref IntPtr pRetMessage)
        {
            return JDEncryptUtil_DecryptMessage(sEncodedMsg, ref pRetMessage);
        }

        public static bool EncryptMessageWithPassword(string sPassword, string sMessage, ref IntPtr pRetEncodedMsg)
        {
            return JDEncryptUtil_EncryptMessageWithPassword(sPassword, sMessage, ref pRetEncodedMsg);
        }

        public static bool DecryptMessageWithPassword(string sPassword, string sEncodedMsg, ref IntPtr pRetMessage)
        {
            return JDEncryptUtil_DecryptMessageWithPassword(sPassword, sEncodedMsg, ref pRetMessage);
        }

        /// <summary>
        /// Whatever IntPtr the caller supplies, including IntPtr.Zero or a pointer obtained
        /// elsewhere, reaches the native function as is.
        /// </summary>
        public static void FreeBuffer(IntPtr pBuffer)
        {
            JDEncryptUtil_FreeBuffer(pBuffer);
        }

        public static bool EncryptMessageWithUTF8(string sMessage, ref IntPtr pRetEncodedMsg)
        {
            return JDEncryptUtil_EncryptMessageWithUTF8(sMessage, ref pRetEncodedMsg);
        }

        public static bool DecryptMessageWithUTF8(string sEncodedMsg, ref IntPtr pRetMessage)
        {
            return JDEncryptUtil_DecryptMessageWithUTF8(sEncodedMsg, ref pRetMessage);
        }

        public static bool EncryptMessageWithPasswordAndUTF8(string sPassword, string sMessage, ref IntPtr pRetEncodedMsg)
        {
            return JDEncryptUtil_EncryptMessageWithPasswordAndUTF8(sPassword, sMessage, ref pRetEncodedMsg);
        }

        public static bool DecryptMessageWithPasswordAndUTF8(string sPassword, string sEncodedMsg, ref IntPtr pRetMessage)
        {
            return JDEncryptUtil_DecryptMessageWithPasswordAndUTF8(sPassword, sEncodedMsg, ref pRetMessage);
        }

        /// <summary>
        /// plaintextlength and passwordlength are forwarded as given, without being compared with
        /// the arrays' Length. ciphertextlength holds the value the native side writes, which gives
        /// the byte count at result.
        /// </summary>
        public static bool AES_Encrypt(byte[] plaintext, int plaintextlength, byte[] password, int passwordlength, ref IntPtr result, ref int ciphertextlength)
        {
            return JDEncryptUtil_AES_Encrypt(plaintext, plaintextlength, password, passwordlength, ref result, ref ciphertextlength);
        }

        public static bool AES_Decrypt(byte[] ciphertext, int ciphertextlength, byte[] password, int passwordlength, ref IntPtr result, ref int plaintextlength)
        {
            return JDEncryptUtil_AES_Decrypt(ciphertext, ciphertextlength, password, passwordlength, ref result, ref plaintextlength);
        }

        public static bool AES_EncryptWithUTF8(byte[] plaintext, int plaintextlength, byte[] password, int passwordlength, ref IntPtr result, ref int ciphertextlength)
        {
            return JDEncryptUtil_AES_EncryptWithUTF8(plaintext, plaintextlength, password, passwordlength, ref result, ref ciphertextlength);
        }

        public static bool AES_DecryptWithUTF8(byte[] ciphertext, int ciphertextlength, byte[] password, int passwordlength, ref IntPtr result, ref int plaintextlength)
        {
            return JDEncryptUtil_AES_DecryptWithUTF8(ciphertext, ciphertextlength, password, passwordlength, ref result, ref plaintextlength);
        }

        /// <summary>
        /// Returns the native result unchanged, with no exception raised here when it is false.
        /// </summary>
        public static bool InitLog()
        {
            return JDEncryptUtil_InitLog();
        }
    }
}
