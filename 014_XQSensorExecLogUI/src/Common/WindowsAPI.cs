/*
 * Groups Win32 constants: window message IDs plus the MonitorFromWindow flag
 * MONITOR_DEFAULTTONEAREST in WindowMsgDefine, and SetWindowPos flags in SetWindowPosFlag, for
 * window-procedure hooks and native calls.
 */
using System;

namespace XQSensorExecLogUI.Common
{
    /*
     * Message取得用
     */
    internal static class WindowMsgDefine
    {
        public const Int32 WM_GETMINMAXINFO = 0x0024;
        public const Int32 WM_WINDOWPOSCHANGING = 0x0046;
        public const Int32 WM_DPICHANGED = 0x02E0;
        public const Int32 MONITOR_DEFAULTTONEAREST = 0x00000002;
        public const Int32 WM_SIZE = 0x0005;
    }
    /*
     * Set Window Pos Flag
     */
    internal static class SetWindowPosFlag
    {
        /// <summary>
        /// Bit flags that are combined with bitwise OR for the SetWindowPos flags argument.
        /// </summary>
        public const uint SWP_NOZORDER = 0x0004;
        public const uint SWP_NOACTIVATE = 0x0010;
        public const uint SWP_SHOWWINDOW = 0x0040;
    }
}
