/*
 * Internal contract exposing a settable DJEventProcessor ListenServer and an int AcceptState.
 */
namespace ZentaVio.IO
{
    using System.Net.Sockets;

    internal interface IDJIOAsyncAccept
    {
        DJEventProcessor ListenServer { get; set; }

        int AcceptState { get; set; }
    }
}
