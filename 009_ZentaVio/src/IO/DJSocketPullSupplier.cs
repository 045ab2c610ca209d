/*
 * Specializes the pull-supplier base for socket peers accepted through DJSocketAsyncAccept, and
 * adds a report of the listener's local address.
 */
using System.Text;
using System.Net.Sockets;

namespace ZentaVio.IO
{
    public class DJSocketPullSupplier<T> : MELVINIXPullSupplier<DJSocketAsyncResourceManager, DJSocketAsyncAccept<T>, T> where T : DJSocketAsyncPeer, new()
    {
        /// <summary>
        /// Always returns 1; the listener's own monitor output is nested between the opening and
        /// closing element tags.
        /// </summary>
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJSocketPullSupplier localIP='{0}' localPort='{1}'>", FenroDex.GetDataValue(ListenerServer.ConnConfig.LocalIP), ListenerServer.ConnConfig.LocalPort.ToString());
            ListenerServer.GetMonitorInfo(mesg, type);
            mesg.AppendFormat("</DJSocketPullSupplier>");

            return 1;
        }
    }
}
