/*
 * Declares the COM callback interface through which a real-time-data server tells its client that
 * new values are waiting, exposes a heartbeat interval, and signals disconnection.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("A43788C1-D91B-11D3-8F39-00C04F3651B8")]
    public interface IRTDUpdateEvent
    {
        /// <summary>
        /// Dispatch IDs 10 to 12 fix each member's slot for late-bound COM callers, so they must
        /// not be renumbered.
        /// </summary>
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        void UpdateNotify();
        [DispId(11)]
        int HeartbeatInterval
        {
            [return: MarshalAs(UnmanagedType.I4)]
            [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.I4)]
            set;
        }
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        void Disconnect();
    }
}
