/*
 * Wraps one SocketAsyncEventArgs whose user token points back to this resource, plus a buffer
 * taken from the manager's send pool. AddResource and DelResource must be paired: the first
 * creates the args and registers them with DJSocketAsyncProactor, and the second unregisters them,
 * clears every token field and disposes the args.
 */
namespace ZentaVio.IO
{
    using System;
    using System.Net.Sockets;

    public class DJSocketAsyncEventArgsContent : DJResourceContext
    {
        public void AddResource()
        {
            this.SocketAsyncEvent = new SocketAsyncEventArgs();
            DJSocketAsyncPeerUserToken token = new DJSocketAsyncPeerUserToken();
            token.Resource = this;
            this.SocketAsyncEvent.UserToken = token;
            DJSocketAsyncProactor.Register(this.SocketAsyncEvent);
        }

        public void DelResource()
        {
            DJSocketAsyncProactor.UnRegister(this.SocketAsyncEvent);
            DJSocketAsyncPeerUserToken userToken = (DJSocketAsyncPeerUserToken) this.SocketAsyncEvent.UserToken;
            userToken.Peer = null;
            userToken.Resource = null;
            userToken.Object = null;
            userToken.EventName = string.Empty;
            this.SocketAsyncEvent.Dispose();
        }

        public override void Init()
        {
            MELVINIXResourceManager token = base.Token as MELVINIXResourceManager;
            // The buffer comes from the manager's send pool, so Token must be a
            // MELVINIXResourceManager or this throws.
            this.Buffer = token.SendBufferPool.CheckOutBuffer();
        }

        /// <summary>
        /// Reset only moves the buffer position back to zero; the bytes already in the buffer stay.
        /// </summary>
        public override void Reset()
        {
            this.Buffer.Current = 0;
        }

        public override void Start()
        {
        }

        public DJBuffer Buffer { get; set; }

        public SocketAsyncEventArgs SocketAsyncEvent { get; set; }
    }
}
