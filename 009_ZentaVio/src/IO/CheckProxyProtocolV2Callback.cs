/*
 * Delegate receiving a DJSocketProxyProtocolV2Info object and returning nothing.
 */
namespace ZentaVio.IO
{
    using System.Net.Sockets;

    public delegate void CheckProxyProtocolV2Callback(DJSocketProxyProtocolV2Info info);
}
