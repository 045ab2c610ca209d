/*
 * Holds one channel's pair of SocketAsyncEventArgs, one for receiving and one for sending, each
 * with its own DJSocketAsyncPeerUserToken and subscribed to DJSocketAsyncProactor.IO_Completed.
 * AddResource must run before the args are used, and DelResource once afterwards. DelResource
 * unsubscribes, clears both tokens and disposes the args, so AddResource has to build new ones for
 * the next use.
 */
using System.Net.Sockets;

namespace ZentaVio.IO
{
    public class DJSocketAsyncResourceContent : MELVINIXResourceContent
    {
        public SocketAsyncEventArgs ReceiveAsync
        {
            get;
            set;
        }

        public SocketAsyncEventArgs SendAsync
        {
            get;
            set;
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Start does nothing; the args are created by AddResource instead.
        /// </summary>
        public override void Start()
        {
        }

        public override void Reset()
        {
            base.Reset();
        }

        public void AddResource()
        {
            ReceiveAsync = new SocketAsyncEventArgs();
            SendAsync = new SocketAsyncEventArgs();

            SendAsync.UserToken = new DJSocketAsyncPeerUserToken();
            ReceiveAsync.UserToken = new DJSocketAsyncPeerUserToken();

            DJSocketAsyncProactor.Register(SendAsync);
            DJSocketAsyncProactor.Register(ReceiveAsync);
        }

        public void DelResource()
        {
            DJSocketAsyncProactor.UnRegister(SendAsync);
            DJSocketAsyncProactor.UnRegister(ReceiveAsync);

            DJSocketAsyncPeerUserToken wToken = (DJSocketAsyncPeerUserToken)SendAsync.UserToken;
            DJSocketAsyncPeerUserToken rToken = (DJSocketAsyncPeerUserToken)ReceiveAsync.UserToken;

            wToken.Peer = null;
            wToken.Resource = null;
            wToken.Object = null;
            wToken.EventName = string.Empty;

            rToken.Peer = null;
            rToken.Resource = null;
            rToken.Object = null;
            rToken.EventName = string.Empty;

            SendAsync.Dispose();
            ReceiveAsync.Dispose();
        }
    }
}
