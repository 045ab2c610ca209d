/*
 * Travels with a SocketAsyncEventArgs as its UserToken: DJSocketAsyncPeer.Init and
 * ProcessSendAsync set Peer to the owning peer, and ProcessSendAsync also stores the caller's
 * token in Object.
 */
namespace ZentaVio
{
    using System;
    using System.Xml.Serialization;
    using System.Net.Sockets;
    using System.Security.Cryptography;

    namespace IO
    {
         public class DJSocketAsyncPeerUserToken
         {
            public DJSocketAsyncPeer Peer
            {
                get;
                set;
            }

            public DJSocketAsyncEventArgsContent Resource
            {
                get;
                set;
            }

            public object Object
            {
                get;
                set;
            }

            public string EventName=string.Empty;
        }
    }
}
