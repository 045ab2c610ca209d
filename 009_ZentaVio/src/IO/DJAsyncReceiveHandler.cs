/*
 * Delegate receiving a sender, a byte buffer, an offset and a transferred count.
 */
namespace ZentaVio.IO
{
    using System.Net.Sockets;

    public delegate void MELVINIXAsyncReceiveHandler(object sender, byte[] buffer, int offset, int transferred);
}
