/*
 * Works as a push consumer with the same listener setup and lifecycle, and changes only the comm
 * report. The listener's monitor output is wrapped in a MELVINIXPullSupplier element that carries
 * its local IP and port.
 */
using System.Text;


namespace ZentaVio.IO
{
    // MELVINIXPullSupplier
    public class MELVINIXPullSupplier<T, U, V> : MELVINIXPushConsumer<T, U, V>
        where T : MELVINIXAsyncResourceManager, new() where U : MELVINIXAsyncChannel, new() where V : MELVINIXAsyncChannel, new()
    {

        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<MELVINIXPullSupplier localIP='{0}' localPort='{1}'>", FenroDex.GetDataValue(ListenerServer.ConnConfig.LocalIP, string.Empty, 0), ListenerServer.ConnConfig.LocalPort.ToString());
            ListenerServer.GetMonitorInfo(mesg, type);
            mesg.AppendFormat("</MELVINIXPullSupplier>");

            return 1;
        }
    }
}
