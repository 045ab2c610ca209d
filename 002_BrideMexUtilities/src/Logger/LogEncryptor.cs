/*
 * Turns log text into encrypted text and back by calling a native library through P/Invoke, with
 * ANSI strings and the cdecl convention. Each call returns a pointer to a native ANSI string
 * through its out parameter, and that string is copied into a managed string.
 * EncryptLayoutRendererWrapper calls EncryptData for every log line it renders.
 */
using System;
using System.Runtime.InteropServices;

namespace BrideMex.Utilities.Logger
{
    public class LogEncryptor
    {
        #region DLLImport Function
        [DllImport("JDEncryptUtil.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool JDEncryptUtil_EncryptMessageWithPassword(
            [MarshalAs(UnmanagedType.LPStr)] string pszPassword,
            [MarshalAs(UnmanagedType.LPStr)] string pszMessage,
            out IntPtr ppszRetEncodedMsg);

        [DllImport("JDEncryptUtil.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool JDEncryptUtil_EncryptMessage(
            [MarshalAs(UnmanagedType.LPStr)] string pszMessage,
            out IntPtr ppszRetEncodedMsg);

        [DllImport("JDEncryptUtil.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool JDEncryptUtil_DecryptMessageWithPassword(
            [MarshalAs(UnmanagedType.LPStr)] string pszPassword,
            [MarshalAs(UnmanagedType.LPStr)] string pszEncodedMsg,
            out IntPtr ppszRetMessage);
        #endregion

        /// <summary>
        /// 加密Log訊息
        /// </summary>
        /// <param name="original">原始Log訊息</param>
        public static string EncryptData(string original)
        {
            IntPtr encrypted;
            // A newline is appended before encryption, so every record decrypted later ends with
            // its own line break.
            JDEncryptUtil_EncryptMessageWithPassword("<LOG_ENCRYPTION_PASSWORD>", original + "\n", out encrypted);

            return Marshal.PtrToStringAnsi(encrypted);
        }

        /// <summary>
        /// 解密運作中的Log訊息
        /// </summary>
        /// <param name="encrypted">加密的訊息</param>
        public static string DecryptData(string encrypted)
        {
            IntPtr original;
            // Uses the same password argument as EncryptData, so text produced there comes back
            // here with its appended newline still in place.
            JDEncryptUtil_DecryptMessageWithPassword("<LOG_ENCRYPTION_PASSWORD>", encrypted, out original);

            return Marshal.PtrToStringAnsi(original);
        }
    }
}
