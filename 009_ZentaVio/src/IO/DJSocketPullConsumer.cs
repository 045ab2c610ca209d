/*
 * Binds the generic pull-consumer base to the socket async resource manager and adds no members.
 */
using System.Net.Sockets;

namespace ZentaVio.IO
{
    public class DJSocketPullConsumer<T> : MELVINIXPullConsumer<DJSocketAsyncResourceManager, T> where T : DJSocketConnect, new()
    {
    }
}
