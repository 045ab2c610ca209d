using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZentaVio
{
    /// <summary>
    /// P/Invoke declarations for kernel32.dll, like DJAdvapi32 for advapi32.dll.
    /// </summary>
    public class DJKernel32
    {
        /// <summary>
        /// Combined as FROM_SYSTEM | IGNORE_INSERTS to look up a system error's text without
        /// filling any %n inserts.
        /// </summary>
        [Flags]
        public enum FormatMessageFlags : uint
        {
            FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200,
            FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000,
        }

        /// <summary>
        /// Returns the number of characters written, 0 on failure. SetLastError lets
        /// Marshal.GetLastWin32Error report why. nSize is the capacity of lpBuffer.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern int FormatMessage(FormatMessageFlags dwFlags, IntPtr lpSource, int dwMessageId, int dwLanguageId, StringBuilder lpBuffer, int nSize, IntPtr arguments);
    }
}
