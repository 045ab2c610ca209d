/*
 * Wraps a DJSocketBase socket as an async channel. Init takes the pooled SocketAsyncEventArgs
 * resources from the channel's Resource and points their user tokens at this peer, and the send
 * and receive overrides then hand buffers to SocketBase's async or sync calls. Sends on the shared
 * args are serialised by m_resourceLockObj, while ProcessSendAsync checks out separate pooled args
 * for each send. CheckProxyProtocolV2 peeks at the first bytes of a new connection until a parser
 * reports a result and delivers it through a DJSocketProxyProtocolV2Info callback;
 * CreateRawLogBuffer formats raw traffic lines for logs.
 */
namespace ZentaVio
{
    using System;
    using System.Xml.Serialization;
    using System.Net.Sockets;
    using System.Text;
    using System.Collections.Generic;
    using System.Security.Cryptography;

    namespace IO
    {
         /// <summary>
         /// Carries the state of one PROXY v2 check across async receive callbacks: the bytes
         /// gathered so far, the parsed endpoint and size, and the final State passed to Callback.
         /// </summary>
         public class DJSocketProxyProtocolV2Info
         {
            /// <summary>
            /// Starts as an empty 28-byte buffer (Current 0); the first peek may fill up to 28
            /// bytes.
            /// </summary>
            public DJBuffer DJBuffer=new DJBuffer(new byte[28],0,0);
            public bool IsIPV4=true;
            public System.Net.IPEndPoint IPEndPoint;
            public int ProxySize;
            /// <summary>
            /// Set before every callback: -99 when the peer closed, -4 when the buffer ran out or a
            /// consuming read came up short, -5 on an exception, otherwise the parser's result.
            /// </summary>
            public int State;
            public CheckProxyProtocolV2Callback Callback;

            /// <summary>
            /// Grows the buffer from 28 to 16+4+32 = 52 bytes, keeping the Current bytes already
            /// read; IsIPV4 becomes false, so this happens at most once per check.
            /// </summary>
            public void ChangeIPV6Buffer()
            {
                byte[] oldBuffer=DJBuffer.Buffer;
                byte[] buffer=new byte[16+4+32];
                Buffer.BlockCopy(oldBuffer,0,buffer,0,DJBuffer.Current);
                DJBuffer=new DJBuffer(buffer,0,DJBuffer.Current);
                IsIPV4=false;
            }
        }
        
        public class DJSocketAsyncPeer:MELVINIXAsyncChannel
        {
            public DJSocketAsyncResourceContent SocketResource
            {
                get;
                set;
            }
            public DJSocketAsyncResourceManager SocketResourceManager
            {
                get;
                set;
            }


            DJSocketBase m_socketBase=new DJSocketBase();

            public DJSocketBase SocketBase
            {
                get { return m_socketBase;}
                set { m_socketBase=value;}
            }

            public override int Init()
            {
                // Init requires Resource to be a DJSocketAsyncResourceContent whose Token is the
                // resource manager, and binds the preallocated send and receive args to this peer
                // through their user tokens.
                SocketResource=Resource as DJSocketAsyncResourceContent;
                SocketResourceManager=SocketResource.Token as DJSocketAsyncResourceManager;
                ((DJSocketAsyncPeerUserToken)SocketResource.SendAsync.UserToken).Peer=this;
                ((DJSocketAsyncPeerUserToken)SocketResource.ReceiveAsync.UserToken).Peer=this;

                SocketBase.ConnConfig=ConnConfig;
                SocketBase.Init();

                return base.Init();
            }
            

            public override void StartOK(string serial, string key)
            {
                SocketBase.StartOK();
                base.StartOK(serial,key);
            }
            
            public override void GenerateLogMessage(StringBuilder sb)
            {
                base.GenerateLogMessage(sb);

                SocketBase.GenerateLogMessage(sb);
            }

            public override void GetMonitorInfo(StringBuilder mesg,int type)
            {
                SocketBase.GetMonitorInfo(mesg,type);
                base.GetMonitorInfo(mesg,type);
            }

            public override void Close()
            {
                m_socketBase.Close();
                base.Close();
            }

            
            /// <summary>
            /// Copies the caller's bytes into the pooled args' own buffer, so the caller may reuse
            /// its array at once; count must fit that buffer or Array.Copy throws.
            /// </summary>
            public virtual void SendAsync(DJSocketAsyncEventArgsContent content,byte[] buffer,int offset,int count)
            {
                DJBuffer djBuffer=content.Buffer;
                SocketAsyncEventArgs asyncEventArgs=content.SocketAsyncEvent;
                
                Array.Copy(buffer,offset,djBuffer.Buffer,djBuffer.Offset,count);
                djBuffer.Current=count;
                asyncEventArgs.SetBuffer(djBuffer.Buffer,djBuffer.Offset,djBuffer.Current); 

                lock(m_resourceLockObj)
                {
                    m_socketBase.SendAsync(asyncEventArgs);
                }
            }

            /// <summary>
            /// Sends up to maxSize bytes directly from the caller's buffer on the shared args;
            /// larger sends are split into packet elements, e.g. maxSize 4096 and count 10000 take
            /// the batch path.
            /// </summary>
            public override void SendAsync(byte[] buffer,int offset, int count,int maxSize)
            {

                if(count>0)
                {
                    if(maxSize>=count)
                    {
                        
                        // The shared SendAsync args can be used by only one send at a time, so
                        // setting the buffer and starting the send happen under the lock.
                        lock(m_resourceLockObj)
                        {
                            SocketResource.SendAsync.SetBuffer(buffer,offset,count);
                            SocketBase.SendAsync(SocketResource.SendAsync);
                        }
                    }
                    else
                    {
                        lock(m_resourceLockObj)
                        {
                        // The batch stream splits the data into its own chunks, each chunk becomes
                        // a SendPacketsElement, and Clean empties the stream so the next batch
                        // starts from nothing.
                        DJBufferStream tmpBS=Resource.SendBatchBufferStream;
                        tmpBS.Write(buffer,offset,count);
                        List<SendPacketsElement> elements=new List<SendPacketsElement>();
                        tmpBS.GetBuffers((byte[] bufferSend,int offsetSend,int countSend)=>
                        {
                            elements.Add(new SendPacketsElement(bufferSend,offsetSend,countSend));
                            return 1;
                        });
                        tmpBS.Clean();
                        SocketResource.SendAsync.SendPacketsElements=elements.ToArray();
                        SocketBase.SendPacketsAsync(SocketResource.SendAsync);
                        }
                        
                    }
                }

            }

            /// <summary>
            /// Returns 1 once a pooled args object is checked out and the send started, and 0 when
            /// none is available or setup throws; on a throw the args object is checked back in so
            /// it goes back to the pool.
            /// </summary>
            public override int ProcessSendAsync(byte[] buffer, int offset, int count,int timeout,object token)
            {
                int ret=0;
                DJSocketAsyncEventArgsContent socketEventArgsContent = SocketResourceManager.CheckOutSocketAsyncEvent();
                if(socketEventArgsContent!=null)
                {

                    try
                    {
                        DJSocketAsyncPeerUserToken userTokenTmp=(DJSocketAsyncPeerUserToken)socketEventArgsContent.SocketAsyncEvent.UserToken;
                        userTokenTmp.Peer=this;
                        // Stores the caller's token on the args' user token alongside the peer.
                        userTokenTmp.Object=token;

                        SendAsync(socketEventArgsContent,buffer,offset,count);
                        ret=1;
                    }
                    catch(Exception ex)
                    {
                        SocketResourceManager.CheckInSocketAsyncEvent(socketEventArgsContent);
                        StringBuilder stringBuilder=new StringBuilder();
                        stringBuilder.AppendFormat("DJSocketAsyncPeer::SendAsync Error ({0})",ex.Message);
                        GenerateLogMessage(stringBuilder);
                        FenroDex.LogException(stringBuilder,ex,10);
                        
                    }
            
                }
                else
                {
                    StringBuilder stringBuilder=new StringBuilder();
                    stringBuilder.AppendFormat("DJSocketAsyncPeer::Send CheckOutSocket Error ");
                    GenerateLogMessage(stringBuilder);
                    FenroDex.Log(stringBuilder,10);
                }

                return ret;
            }

            public override void ReceiveAsync(byte[] buffer,int offset, int count)
            {
                SocketResource.ReceiveAsync.SetBuffer(buffer,offset,count);
                SocketBase.ReceiveAsync(SocketResource.ReceiveAsync);
            }
            /// <summary>
            /// Sync sends take the same lock as async sends so they do not overlap on the socket;
            /// sync receives do not lock.
            /// </summary>
            public override int SendSync(byte[] buffer,int offset, int count,int timeout)
            {
                int ret=1;
                lock(m_resourceLockObj)
                {
                    ret=SocketBase.SendSync(buffer,offset,count,timeout);
                }
                return ret;
            }

            public override int ReceiveSync(byte[] buffer,int offset, int count,int timeout)
            {
               return SocketBase.ReceiveSync(buffer,offset,count,timeout);
            }

            /// <summary>
            /// Default hooks accept every socket and connection by returning 1.
            /// </summary>
            public virtual int OnAccept(Socket socket)
            {
                return 1;
            }
            public virtual int OnConnect()
            {
                return 1;
            }

            public virtual void LogCompletedReceive(byte[] buffer,int offset,int count)
            {

            }

            /// <summary>
            /// Builds one log line as bytes: current time, remote address padded to at least 25
            /// characters, the prefix, the raw bytes, then CRLF; e.g. a 50-byte header and count
            /// 100 give a 152-byte array.
            /// </summary>
            public byte[] CreateRawLogBuffer(string prefix,byte[] buffer,int offset,int count)
            {
                byte[] ret=new byte[0];
                string remote=SocketBase.RemoteAddress;
                remote=remote.PadRight(25,' ');
                String header=String.Format("{0} {1} {2}",FenroDex.GetCurrentTime(1),remote,prefix);

                byte[] bufferHeader=Encoding.UTF8.GetBytes(header);
                byte[] bufferEnd=Encoding.UTF8.GetBytes("\r\n");
                byte[] bufferTmp=new byte[bufferHeader.Length+count+bufferEnd.Length];

                int index=0;
                int indexCount=0;
                indexCount=bufferHeader.Length;
                System.Array.Copy(bufferHeader,0,bufferTmp,index,indexCount);
                index+=indexCount;

                // bufferHeader is reused to hold each source array in turn (header, payload, line
                // end) while index moves through bufferTmp.
                bufferHeader=buffer;
                indexCount=count;
                System.Array.Copy(bufferHeader,offset,bufferTmp,index,indexCount);
                index+=indexCount;

                bufferHeader=bufferEnd;
                indexCount=bufferHeader.Length;
                System.Array.Copy(bufferHeader,0,bufferTmp,index,indexCount);
                index+=indexCount;

                ret=bufferTmp;
                return ret;
            }

            /// <summary>
            /// Starts the check with a Peek receive into the info buffer, so no bytes are taken off
            /// the socket by this call.
            /// </summary>
            public void CheckProxyProtocolV2(CheckProxyProtocolV2Callback callback)
            {
                DJSocketProxyProtocolV2Info info=new DJSocketProxyProtocolV2Info();
                info.Callback=callback;
                byte[] buffer=info.DJBuffer.Buffer;
                int offset=info.DJBuffer.Offset+info.DJBuffer.Current;
                int count=info.DJBuffer.Size-info.DJBuffer.Current;
                SocketBase.Socket.BeginReceive(buffer, offset, count, SocketFlags.Peek, CheckProxyProtocolV2Receive,info);
            }

            /// <summary>
            /// Completion handler that either starts another peek or finishes by setting info.State
            /// and calling info.Callback exactly once, including on exceptions.
            /// </summary>
            private void CheckProxyProtocolV2Receive(IAsyncResult ar)
            {   
                DJSocketProxyProtocolV2Info info=ar.AsyncState as DJSocketProxyProtocolV2Info;
                    
                try
                {
                    int num=SocketBase.Socket.EndReceive(ar);
                    // Zero bytes means the remote side closed before any header arrived.
                    if(num==0)
                    {
                        info.State=-99;
                        info.Callback(info);
                    }
                    else
                    {
                        info.DJBuffer.Current+=num;
                        byte[] buffer=info.DJBuffer.Buffer;
                        int offset=info.DJBuffer.Offset;
                        int count=info.DJBuffer.Current;
                        // The parser sees every byte gathered so far, from Offset for Current
                        // bytes, and returns 0 when it needs more, 1 with IPEndPoint and ProxySize
                        // filled, or another code.
                        int Ret=DJSocketBase.GetIPEndPointProxyProtocolV2(ref info.IPEndPoint,ref info.ProxySize,buffer,offset,count);
                        // For results other than -1 and 99 the bytes just peeked are read off the
                        // socket with a blocking Receive, so the next peek continues after them;
                        // -1 and 99 leave them in the socket.
                        if(Ret!=-1&&Ret!=99)
                        {
                            byte[] tmp=new byte[num];
                            int tmpRet=SocketBase.Socket.Receive(tmp,0,tmp.Length,SocketFlags.None);
                            // If that read returns fewer bytes than were peeked, the result
                            // becomes -4.
                            Ret=tmpRet!=num?-4:Ret;
                        }

                        // Needs more data: peek again into the free rest of the buffer, e.g. after
                        // 10 of 28 bytes the next peek starts at offset 10 with count 18.
                        if(Ret==0)
                        {
                            buffer=info.DJBuffer.Buffer;
                            offset=info.DJBuffer.Offset+info.DJBuffer.Current;
                            count=info.DJBuffer.Size-info.DJBuffer.Current;
                            // A full 28-byte buffer that still needs data switches once to the
                            // 52-byte buffer, giving 24 more bytes of room.
                            if(count==0&&info.IsIPV4)
                            {
                                info.ChangeIPV6Buffer();
                                buffer=info.DJBuffer.Buffer;
                                offset=info.DJBuffer.Offset+info.DJBuffer.Current;
                                count=info.DJBuffer.Size-info.DJBuffer.Current;
                            }

                            // If the buffer is full even after the switch, the check ends with -4
                            // instead of peeking with a count of 0.
                            if(count>0)
                            {
                                SocketBase.Socket.BeginReceive(buffer, offset, count, SocketFlags.Peek, CheckProxyProtocolV2Receive,info);
                            }
                            else
                            {
                                info.State=-4;
                                info.Callback(info);
                            }
                        }
                        else
                        {
                            // Only a complete parse replaces RemoteAddress with the endpoint taken
                            // from the header.
                            if(Ret==1)
                            {
                                SocketBase.RemoteAddress=info.IPEndPoint.ToString();
                            }
                            info.State=Ret;
                            info.Callback(info);
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Any failure, such as a socket error or a bad parse, is logged and reported
                    // as State -5 so the callback still runs.
                    StringBuilder log=new StringBuilder();
                    log.AppendFormat("DJSocketAsyncPeer::CheckProxyProtocolV2Receive Error ");
                    GenerateLogMessage(log);
                    FenroDex.LogException(log,ex,10);
                    info.State=-5;
                    info.Callback(info);
                }
            }
        }
    }
}
