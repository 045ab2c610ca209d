/*
 * Binds the push-supplier base to the general resource manager for connections of type T and adds
 * no members.
 */
using System.Net.Sockets;

namespace ZentaVio.IO
{
    public class DJSocketPushSupplier<T> : MELVINIXPushSupplier<MELVINIXResourceManager, T> where T : DJSocketConnect, new()
    {
    }
}
