/*
 * Routes completions of the socket event args it is subscribed to into per-peer handling. Register
 * and UnRegister attach or detach the static IO_Completed handler on a peer's receive and send
 * SocketAsyncEventArgs. IO_Completed finds the peer through the args' DJSocketAsyncPeerUserToken
 * and switches on LastOperation. Accept results go to OnAccept or raise a CONNECTIONRESET message
 * to the server. Connect, receive and send results are wrapped in an MELVINIXAsyncWorker and
 * posted to the peer as processor events such as STARTCOMPLETED, RECEIVECOMPLETED or SENDERROR,
 * and the connect, receive and send error paths also log and close the channel. A receive tagged
 * CHECKSSL is a peek that decides whether the connection speaks SSL before normal receiving
 * begins.
 */
using System;
using System.Text;
using System.Net.Sockets;

namespace ZentaVio.IO
{
    /// <summary>
    /// All members are static, so one handler serves every peer, and the peer is recovered from
    /// each event's user token rather than held here.
    /// </summary>
    public class DJSocketAsyncProactor
    {
        /// <summary>
        /// Requires peer.Resource to be a DJSocketAsyncResourceContent: the cast uses as, so any
        /// other resource gives null and the member access throws NullReferenceException.
        /// </summary>
        public static void Register(DJSocketAsyncPeer peer)
        {
            DJSocketAsyncResourceContent resource = peer.Resource as DJSocketAsyncResourceContent;
            Register(resource.ReceiveAsync);
            Register(resource.SendAsync);
        }

        /// <summary>
        /// Removes the handler from the same two args that Register(peer) subscribes.
        /// </summary>
        public static void UnRegister(DJSocketAsyncPeer peer)
        {
            DJSocketAsyncResourceContent resource = peer.Resource as DJSocketAsyncResourceContent;
            UnRegister(resource.ReceiveAsync);
            UnRegister(resource.SendAsync);
        }

        /// <summary>
        /// Completed is a multicast event, so each call adds one more subscription and a second
        /// Register on the same args makes IO_Completed run twice per completion; pair every
        /// Register with one UnRegister. Null args are ignored.
        /// </summary>
        public static void Register(SocketAsyncEventArgs async)
        {
            if (async != null)
            {
                async.Completed += new EventHandler<SocketAsyncEventArgs>(IO_Completed);
            }
        }

        /// <summary>
        /// Removing a handler that was never added leaves a .NET event unchanged, so an extra call
        /// has no effect; null args are ignored.
        /// </summary>
        public static void UnRegister(SocketAsyncEventArgs async)
        {
            if (async != null)
            {
                async.Completed -= IO_Completed;
            }
        }

        /// <summary>
        /// Completions whose UserToken is not a DJSocketAsyncPeerUserToken, or whose token has no
        /// Peer, are dropped without logging. LastOperation values not listed in the switch, such
        /// as Disconnect, do nothing.
        /// </summary>
        public static void IO_Completed(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                DJSocketAsyncPeerUserToken token = e.UserToken as DJSocketAsyncPeerUserToken;
                if (token != null)
                {
                    // token.Peer is cast directly, so an object that is not a DJSocketAsyncPeer
                    // throws InvalidCastException, which the outer catch logs.
                    DJSocketAsyncPeer peer = (DJSocketAsyncPeer)token.Peer;
                    if (peer != null)
                    {
                        DJEventContent evnt;

                        switch (e.LastOperation)
                        {
                            case SocketAsyncOperation.Accept:
                                {
                                    // Captured for the error log below; the success check reads
                                    // the property again.
                                    bool connected = e.AcceptSocket.Connected;

                                    // An accept counts only when the status is Success and the
                                    // accepted socket reports Connected; anything else takes the
                                    // error branch.
                                    if (e.SocketError == SocketError.Success && e.AcceptSocket.Connected)
                                    {
                                        peer.OnAccept(e.AcceptSocket);
                                    }
                                    else
                                    {
                                        StringBuilder stringBuilder = new StringBuilder();

                                        stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed Accept Error, Restart Accept.");
                                        stringBuilder.AppendFormat(",(SocketStatus:{0})", e.SocketError.ToString());
                                        stringBuilder.AppendFormat(",(Connected:{0})", connected.ToString());

                                        peer.GenerateLogMessage(stringBuilder);

                                        FenroDex.Log(stringBuilder, 10, null);

                                        // The failed accept is reported to peer.Container.Server
                                        // as a CONNECTIONRESET message rather than as a processor
                                        // event on the peer, and the channel is not closed here.
                                        evnt = new DJEventContent();
                                        evnt.Head.EventName = "CONNECTIONRESET";
                                        peer.Container.Server.SendMessage(evnt);
                                    }
                                }

                                break;
                            case SocketAsyncOperation.Connect:
                                if (e.SocketError == SocketError.Success)
                                {
                                    // A successful connect posts STARTCOMPLETED with a worker
                                    // whose only field set is Channel.
                                    MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                                    worker.Channel = peer;

                                    evnt = new DJEventContent();
                                    evnt.Head.EventName = "STARTCOMPLETED";
                                    evnt.Obj = worker;
                                    peer.SendProcessorEvent(evnt);
                                }
                                else
                                {
                                    // A failed connect posts STARTERROR the same way, then logs
                                    // and closes the channel; the event goes out before
                                    // CloseChannel runs.
                                    MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                                    worker.Channel = peer;

                                    evnt = new DJEventContent();
                                    evnt.Head.EventName = "STARTERROR";
                                    evnt.Obj = worker;
                                    peer.SendProcessorEvent(evnt);

                                    StringBuilder stringBuilder = new StringBuilder();

                                    stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed Connect Error ");
                                    stringBuilder.AppendFormat(",(SocketStatus:{0})", e.SocketError.ToString());

                                    peer.GenerateLogMessage(stringBuilder);

                                    FenroDex.Log(stringBuilder, 10, null);

                                    peer.Container.CloseChannel(peer);
                                }
                                break;
                            case SocketAsyncOperation.Receive:
                            case SocketAsyncOperation.ReceiveFrom:
                                // CHECKSSL marks the peek receive issued by
                                // DJSocketAsyncSecurePeer.CheckSSL with kind 2; this branch
                                // chooses between SSL and plain handling instead of delivering
                                // data.
                                if (token.EventName == "CHECKSSL")
                                {
                                    // Only secure peers tag a receive CHECKSSL; for any other peer
                                    // the as cast gives null and the IsSSL assignment throws into
                                    // the outer catch.
                                    DJSocketAsyncSecurePeer securePeer = peer as DJSocketAsyncSecurePeer;

                                    // Result codes: 1 or more goes on, -1 is a failure, -10000
                                    // means zero bytes arrived, and anything below 1 is posted as
                                    // RECEIVEERROR and closes the channel.
                                    int result = -1;
                                    int bytesTransferred = e.BytesTransferred;

                                    if (e.SocketError == SocketError.Success)
                                    {
                                        SocketAsyncEventArgs receive = peer.SocketResource.ReceiveAsync;
                                        // The Peek flag set by CheckSSL is cleared and the tag
                                        // erased, so the next receive on these args consumes data
                                        // and takes the ordinary receive branch. Because a peek
                                        // leaves the bytes queued in the socket, the SSL handshake
                                        // or ReceiveMessage reads them again.
                                        receive.SocketFlags = SocketFlags.None;

                                        token.EventName = string.Empty;

                                        // Three bytes are needed to decide. For example, 2 bytes
                                        // leaves result at -1 and 0 bytes gives -10000, and both
                                        // end in RECEIVEERROR and a close.
                                        if (bytesTransferred >= 3)
                                        {
                                            DJBuffer buffer = peer.Resource.ReceiveBuffer;
                                            // Records how many peeked bytes sit in the receive
                                            // buffer before they are inspected.
                                            buffer.Current = e.BytesTransferred;

                                            byte first = buffer.GetByte(0);
                                            byte second = buffer.GetByte(1);
                                            byte third = buffer.GetByte(2);

                                            // A first byte of 22 and a second byte of 3 select the
                                            // SSL path; any other pair is handled as plain data.
                                            if (first == 22 && second == 3)
                                            {
                                                securePeer.IsSSL = 1;

                                                // Authenticate returns 1 once the handshake has been
                                                // started and 0 if starting it threw, so a 0 falls
                                                // into the error block below.
                                                result = securePeer.Authenticate();
                                            }
                                            else
                                            {
                                                securePeer.IsSSL = 0;

                                                // Plain connection: normal receiving starts, and
                                                // result 1 keeps the error block from running.
                                                peer.ReceiveMessage();

                                                result = 1;
                                            }
                                        }
                                        else if (bytesTransferred == 0)
                                        {
                                            result = -10000;
                                        }
                                    }

                                    if (result < 1)
                                    {
                                        // Transferred carries the result code to the processor:
                                        // -1, -10000, or 0 from a failed Authenticate.
                                        MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                                        worker.Channel = peer;
                                        worker.Transferred = result;

                                        evnt = new DJEventContent();
                                        evnt.Head.EventName = "RECEIVEERROR";
                                        evnt.Obj = worker;
                                        peer.SendProcessorEvent(evnt);

                                        StringBuilder stringBuilder = new StringBuilder();

                                        stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed Receive CheckSSL Error ");
                                        stringBuilder.AppendFormat(",(BytesTransferred:{0})", bytesTransferred.ToString());
                                        stringBuilder.AppendFormat(",(SocketStatus:{0})", e.SocketError.ToString());
                                        stringBuilder.AppendFormat(",(Result:{0})", result.ToString());

                                        peer.GenerateLogMessage(stringBuilder);
                                        FenroDex.Log(stringBuilder, 10, null);

                                        peer.Container.CloseChannel(peer);
                                    }
                                }
                                else
                                {
                                    // For an ordinary receive, result becomes the byte count only
                                    // on success with data; every other outcome leaves it below 1.
                                    int result = -1;
                                    int bytesTransferred = e.BytesTransferred;

                                    if (e.SocketError == SocketError.Success)
                                    {
                                        if (bytesTransferred > 0)
                                        {
                                            result = bytesTransferred;
                                        }
                                        else
                                        {
                                            //连接断开.
                                            result = bytesTransferred == 0 ? -10000 : result;
                                        }
                                    }
                                    else if (e.SocketError == SocketError.WouldBlock)
                                    {
                                        // WouldBlock gets its own log line but leaves result at
                                        // -1, so it still ends in RECEIVEERROR and closes the
                                        // channel below.
                                        StringBuilder stringBuilder = new StringBuilder();

                                        stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed Receive WouldBlock Error ");
                                        stringBuilder.AppendFormat(",(BytesTransferred:{0})", bytesTransferred.ToString());
                                        stringBuilder.AppendFormat(",(SocketStatus:{0})", e.SocketError.ToString());

                                        peer.GenerateLogMessage(stringBuilder);
                                        FenroDex.Log(stringBuilder, 10, null);
                                    }
                                    else
                                    {
                                        //连接断开.
                                        result = bytesTransferred == 0 ? -10000 : result;
                                    }

                                    // Traced cases: Success with 0 bytes gives -10000, any other
                                    // failing status with 0 bytes also gives -10000, and a failure
                                    // that reports bytes keeps -1.
                                    if (result < 1)
                                    {
                                        MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                                        worker.Channel = peer;
                                        worker.Transferred = result;
                                        
                                        evnt = new DJEventContent();
                                        evnt.Head.EventName = "RECEIVEERROR";
                                        evnt.Obj = worker;
                                        peer.SendProcessorEvent(evnt);
                                        
                                        StringBuilder stringBuilder = new StringBuilder();

                                        stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed Receive Error ");
                                        stringBuilder.AppendFormat(",(BytesTransferred:{0})", bytesTransferred.ToString());
                                        stringBuilder.AppendFormat(",(SocketStatus:{0})", e.SocketError.ToString());
                                        stringBuilder.AppendFormat(",(Result:{0})", result.ToString());

                                        peer.GenerateLogMessage(stringBuilder);
                                        FenroDex.Log(stringBuilder, 10, null);

                                        peer.Container.CloseChannel(peer);
                                    }
                                    else
                                    {
                                        // Current is set to the received length before the buffer
                                        // is handed over. For example, 512 bytes gives Current 512
                                        // and Transferred 512 in RECEIVECOMPLETED, and the worker
                                        // holds the peer's own ReceiveBuffer.
                                        peer.Resource.ReceiveBuffer.Current = bytesTransferred;

                                        MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                                        worker.Channel = peer;
                                        worker.Buffer = peer.Resource.ReceiveBuffer;
                                        worker.Transferred = bytesTransferred;

                                        DJBuffer buffer = worker.Buffer;
                                        peer.LogCompletedReceive(buffer.Buffer, buffer.Offset, worker.Transferred);

                                        evnt = new DJEventContent();
                                        evnt.Head.EventName = "RECEIVECOMPLETED";
                                        evnt.Obj = worker;
                                        peer.SendProcessorEvent(evnt);
                                    }
                                }

                                break;
                            case SocketAsyncOperation.Send:
                            case SocketAsyncOperation.SendTo:
                                // hasMore is set only for a successful partial send, and result2
                                // stays -1 unless the whole Count went out.
                                bool hasMore = false;

                                int result2 = -1;
                                int bytesTransferred2 = e.BytesTransferred;
                                int count = e.Count;

                                // Only a full transfer counts as success. A partial success is
                                // handled by the third branch, and any other status falls through
                                // with result2 at -1.
                                if (e.SocketError == SocketError.Success && bytesTransferred2 == count)
                                {
                                    result2 = bytesTransferred2;
                                }
                                else if (e.SocketError == SocketError.WouldBlock)
                                {
                                    // WouldBlock only adds a log line; result2 stays -1, so the
                                    // send is reported as SENDERROR and the channel closes.
                                    StringBuilder stringBuilder = new StringBuilder();

                                    stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed Send WouldBlock Error ");
                                    stringBuilder.AppendFormat(",(BytesTransferred:{0})", bytesTransferred2.ToString());
                                    stringBuilder.AppendFormat(",(Count:{0})", count.ToString());
                                    stringBuilder.AppendFormat(",(SocketStatus:{0})", e.SocketError.ToString());

                                    peer.GenerateLogMessage(stringBuilder);
                                    FenroDex.Log(stringBuilder, 10, null);
                                }
                                else if (e.SocketError == SocketError.Success && bytesTransferred2 < count)
                                {
                                    hasMore = true;
                                    StringBuilder stringBuilder = new StringBuilder();

                                    stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed Send Len Error ");
                                    stringBuilder.AppendFormat(",(BytesTransferred:{0})", bytesTransferred2.ToString());
                                    stringBuilder.AppendFormat(",(Count:{0})", count.ToString());
                                    stringBuilder.AppendFormat(",(SocketStatus:{0})", e.SocketError.ToString());

                                    peer.GenerateLogMessage(stringBuilder);
                                    FenroDex.Log(stringBuilder, 10, null);
                                }

                                if (hasMore)
                                {
                                    // A partial send resubmits the rest from the peer's SendAsync
                                    // args. For example, Offset 100, Count 1000 and 400 sent gives
                                    // offset 500 and count 600, which is passed as maxSize too.
                                    // Only the sent part is added to the total here, and the pool
                                    // check-in and unfinished-count decrement are skipped for this
                                    // completion.
                                    peer.AddTotalSendCount(bytesTransferred2);

                                    byte[] buffer = peer.SocketResource.SendAsync.Buffer;
                                    int offset = peer.SocketResource.SendAsync.Offset + bytesTransferred2;
                                    int count2 = peer.SocketResource.SendAsync.Count - bytesTransferred2;
                                    peer.SendAsync(buffer, offset, count2, count2);
                                }
                                else
                                {
                                    // token.Object is read before the pooled resource is returned,
                                    // so it is in hand even if the same resource is handed out
                                    // again.
                                    object asyncToken = token.Object;

                                    // When IsQueue is 0, the pooled DJSocketAsyncEventArgsContent
                                    // behind this send goes back to the manager's pool and the
                                    // unfinished-send count drops by one. With any other IsQueue
                                    // value, neither happens here.
                                    if (token.Resource != null && peer.IsQueue == 0)
                                    {
                                        peer.SocketResourceManager.CheckInSocketAsyncEvent(token.Resource);
                                    }

                                    if (peer.IsQueue == 0)
                                    {
                                        peer.DecrementSendUnFinishCount();
                                    }

                                    // The error event carries the original token in worker.Token
                                    // and is posted before the channel closes.
                                    if (result2 < 1)
                                    {
                                        MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                                        worker.Channel = peer;
                                        worker.Transferred = result2;
                                        worker.Token = asyncToken;

                                        evnt = new DJEventContent();
                                        evnt.Head.EventName = "SENDERROR";
                                        evnt.Obj = worker;
                                        peer.SendProcessorEvent(evnt);

                                        StringBuilder stringBuilder = new StringBuilder();

                                        stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed Send Error ");
                                        stringBuilder.AppendFormat(",(BytesTransferred:{0})", bytesTransferred2.ToString());
                                        stringBuilder.AppendFormat(",(Count:{0})", count.ToString());
                                        stringBuilder.AppendFormat(",(SocketStatus:{0})", e.SocketError.ToString());

                                        peer.GenerateLogMessage(stringBuilder);
                                        FenroDex.Log(stringBuilder, 10, null);

                                        peer.Container.CloseChannel(peer);
                                    }
                                    else
                                    {
                                        // An exception from ProcessSENDCOMPLETED is logged here
                                        // and does not close the channel.
                                        try
                                        {
                                            peer.ProcessSENDCOMPLETED(bytesTransferred2, asyncToken);
                                        }
                                        catch (Exception ex)
                                        {
                                            StringBuilder stringBuilder = new StringBuilder();

                                            stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed Send Process Error ");

                                            peer.GenerateLogMessage(stringBuilder);
                                            FenroDex.LogException(stringBuilder, ex, 10, null);
                                        }
                                    }
                                }

                                break;
                            case SocketAsyncOperation.SendPackets:
                                int result3 = -1;
                                int bytesTransferred3 = e.BytesTransferred;
                                // A batch send is judged against SendBatchBufferStream.FillSize.
                                // Unlike Send, a partial batch is not resumed; it is reported as
                                // SENDERROR and the channel is closed.
                                int count3 = peer.Resource.SendBatchBufferStream.FillSize;

                                if (e.SocketError == SocketError.Success && bytesTransferred3 == count3)
                                {
                                    result3 = bytesTransferred3;
                                }

                                // Only the unfinished-send count is adjusted on this path; no
                                // pooled event is checked back in.
                                if (peer.IsQueue == 0)
                                {
                                    peer.DecrementSendUnFinishCount();
                                }

                                if (result3 < 1)
                                {
                                    MELVINIXAsyncWorker worker = new MELVINIXAsyncWorker();
                                    worker.Channel = peer;
                                    worker.Transferred = result3;
                                    worker.Token = token.Object;

                                    evnt = new DJEventContent();
                                    evnt.Head.EventName = "SENDERROR";
                                    evnt.Obj = worker;
                                    peer.SendProcessorEvent(evnt);
                                    
                                    StringBuilder stringBuilder = new StringBuilder();

                                    stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed SendPackets Error ");
                                    stringBuilder.AppendFormat(",(BytesTransferred:{0})", bytesTransferred3.ToString());
                                    stringBuilder.AppendFormat(",(Count:{0})", count3.ToString());
                                    stringBuilder.AppendFormat(",(SocketStatus:{0})", e.SocketError.ToString());

                                    peer.GenerateLogMessage(stringBuilder);
                                    FenroDex.Log(stringBuilder, 10, null);

                                    peer.Container.CloseChannel(peer);
                                }
                                else
                                {
                                    try
                                    {
                                        peer.ProcessSENDCOMPLETED(bytesTransferred3, token.Object);
                                    }
                                    catch (Exception ex)
                                    {
                                        StringBuilder stringBuilder = new StringBuilder();

                                        stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed SendPackets Process Error ");

                                        peer.GenerateLogMessage(stringBuilder);
                                        FenroDex.LogException(stringBuilder, ex, 10, null);
                                    }
                                }

                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any branch end here and are only logged: this catch posts no
                // event and closes no channel.
                StringBuilder stringBuilder = new StringBuilder();

                stringBuilder.AppendFormat("DJSocketPeerProactor::IO_Completed Error ");

                FenroDex.LogException(stringBuilder, ex, 10, null);
            }
        }
    }
}
