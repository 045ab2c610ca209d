/*
 * Declares the COM interface a real-time-data server implements. The client starts the server with
 * a callback object, then connects and disconnects numbered topics. It pulls pending values with
 * RefreshData, polls Heartbeat, and ends the session with ServerTerminate.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("EC0E6191-DB51-11D3-8F3E-00C04F3651B8")]
    public interface IRtdServer
    {
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        int ServerStart([MarshalAs(UnmanagedType.Interface), In] IRTDUpdateEvent CallbackObject);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ConnectData([In] int TopicID, [In] ref Array Strings, [In, Out] ref bool GetNewValues);
        /// <summary>
        /// TopicCount is passed both ways so the server can report how many topics the returned
        /// array holds.
        /// </summary>
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        Array RefreshData([In, Out] ref int TopicCount);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        void DisconnectData([In] int TopicID);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
        int Heartbeat();
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        void ServerTerminate();
    }
}
