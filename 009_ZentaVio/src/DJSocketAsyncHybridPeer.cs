/*
 * Accepts one socket connection, works out from its first received bytes which protocol it speaks
 * (WebSocket, HTTP polling, a message-server stream whose first byte is 2, or plain TCP), and
 * routes incoming data and outgoing events through the matching handler. Init reads the config
 * node and builds the optional WebSocket and HTTP-poll protocol objects, pointing their open and
 * receive callbacks back at this peer's virtual hooks. Begin can run a PROXY protocol v2 check
 * before receiving starts. SplitReceiveMessage fixes the kind on first data through CreateKind,
 * and after that EndReceiveMessage and SendMessage dispatch on it, while subclasses supply TCP
 * framing and event handling by overriding the empty virtual methods.
 */
namespace ZentaVio
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using System.Net.Sockets;
    using System.Net.WebSockets;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Authentication;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Net.Mail;
    using System.IO;
    using System.IO.Compression;

    namespace IO
    {
        public class DJSocketAsyncHybridPeer:DJSocketAsyncSecurePeer
        {
            /// <summary>
            /// Values stored in m_kind by CreateKind; 0 means the connection has not been
            /// classified yet, and it stays 0 until one of the detectors matches.
            /// </summary>
            public const int TCP=1;
            public const int WEBSOCKET=2;
            public const int HTTPPOLL=3;
            public const int MESSAGE=4;


            public const int WEBSOCKETLISTENER=6;
            public const int HTTPPOLLLISTENER=7;



            /// <summary>
            /// m_tcp comes from the "tcp" key and in this class is only reported by GetMonitorInfo;
            /// m_proxy equal to 2 makes Begin run the PROXY v2 check first, and any other value
            /// skips it.
            /// </summary>
            int m_tcp=1;
            int m_proxy=0;
            /// <summary>
            /// Once CreateKind sets this to a nonzero value, later calls return it without looking
            /// at the data again, so a connection keeps its first classification for its whole
            /// life.
            /// </summary>
            int m_kind;
            string m_hsts = string.Empty;

            DJWebSocketProtocol m_webSocket;
            DJHttpPollProtocol m_httpPoll;

            public int Kind
            {
                get{return m_kind;}
            }

            public DJWebSocketProtocol WebSocket
            {
                get { return m_webSocket;}
                set { m_webSocket=value;}
            }

            public DJHttpPollProtocol HttpPoll
            {
                get { return m_httpPoll;}
                set { m_httpPoll=value;}
            }
            
            /// <summary>
            /// Reads settings from Config.ConfNode and builds the protocol objects before calling
            /// base.Init, so they exist whatever the base returns; that return value is passed
            /// straight back.
            /// </summary>
            public override int Init()
            {
                XmlNode node=Config.ConfNode;
                m_tcp=FenroDex.GetDataValueInt(node,"tcp","1");
                m_proxy=FenroDex.GetDataValueInt(node,"proxy","0");
                string hsts=FenroDex.GetDataValue(node,"hsts",string.Empty);
                // The value "1" is shorthand for a fixed Strict-Transport-Security value with
                // includeSubDomains; any other string, including empty, is passed through as
                // given.
                m_hsts=(hsts=="1"?"max-age=31536000; includeSubDomains":hsts);
                // The current CheckSSLKind is the default, so a missing key keeps whatever value
                // was already set.
                CheckSSLKind=FenroDex.GetDataValueInt(node,"checkSSLKind",CheckSSLKind.ToString());

                // Only the exact value 1 builds the WebSocket handler; with any other value
                // m_webSocket stays null and IsWebSocket can never match.
                int ws=FenroDex.GetDataValueInt(node,"ws","1");
                if(ws==1)
                {
                    m_webSocket=new DJWebSocketProtocol();
                    m_webSocket.Peer=this;
                    m_webSocket.OnOpen=new Action(OnHybridOpen);
                    m_webSocket.OnReceiveText=new Action<string>(OnHybridReceive);
                    m_webSocket.OnReceiveBinary=new Action<byte[]>(OnHybridReceive);
                    // Lets a subclass choose the outgoing frame mode from the request path and
                    // cookies; the default in this class returns 0.
                    m_webSocket.GenSendFrameMode=new Func<string,IDictionary<string,string>,int>(this.GenWebSocketSendFrameMode);
                    m_webSocket.Hsts=m_hsts;
                    string subProtocol=FenroDex.GetDataValue(node,"ws_subProtocol",string.Empty);
                    m_webSocket.AllowSubProtocols=FenroDex.GetStringSplitArray(subProtocol);
                    m_webSocket.Init();
                }

                int hp=FenroDex.GetDataValueInt(node,"hp","1");
                if(hp==1)
                {
                    m_httpPoll=new DJHttpPollProtocol();
                    m_httpPoll.Peer=this;
                    // Depends on Certificate already being set when Init runs; a certificate
                    // assigned later does not change this flag.
                    m_httpPoll.IsSecure=Certificate!=null;
                    m_httpPoll.OnOpen=new Action(OnHybridOpen);
                    m_httpPoll.OnReceive=new Action<byte[]>(OnHybridReceive);
                    string allowPaths=FenroDex.GetDataValue(node,"hp_allowPaths",string.Empty);
                    m_httpPoll.AllowPaths=allowPaths;
                    // Without an hp_allowOrigin key the HTTP-poll handler allows any origin ("*").
                    string allowOrigin=FenroDex.GetDataValue(node,"hp_allowOrigin","*");
                    m_httpPoll.AllowOrigin=allowOrigin;
                    string isZip=FenroDex.GetDataValue(node,"hp_zip","1");
                    // Only the exact string "0" turns compression off; any other value leaves the
                    // handler's own default.
                    if(isZip=="0")
                    {
                        m_httpPoll.IsZip=false;
                    }

                    m_httpPoll.Init();
                }

                return base.Init();
            }
            
            public override void Begin()
            {
                // With proxy mode 2 receiving waits until the PROXY v2 header check finishes; its
                // callback then either starts the normal path or closes the channel.
                if(m_proxy==2)
                {
                    CheckProxyProtocolV2((DJSocketProxyProtocolV2Info info)=>
                    {
                        StringBuilder logsb=new StringBuilder();
                        logsb.AppendFormat("DJSocketAsyncHybridPeer::Begin CheckProxyProtocolV2 State:{0} ",info.State);
                        GenerateLogMessage(logsb);
                        FenroDex.Log(logsb,10);

                        // State 1 means a header was parsed and RemoteAddress was updated, and -1
                        // is also let through; every other state (for example -99 closed, -4, -5
                        // error) closes the channel.
                        if(info.State==1||info.State==-1)
                        {
                            BeginInternal();
                        }
                        else
                        {
                            Container.CloseChannel(this);
                        }
                    });
                }
                else
                {
                    BeginInternal();
                }
            }

            void BeginInternal()
            {
                // DoAcceptProtocal is not virtual and returns 1 here, so the accept branch is the
                // one taken.
                if(DoAcceptProtocal()>0)
                {
                    // When CheckSSL returns false the connection is plain, so receiving starts at
                    // once; when it returns true only base.Begin is called and ReceiveMessage is
                    // not called here.
                    if(!CheckSSL())
                    {
                        base.Begin();
                        ReceiveMessage();
                    }
                    else
                    {
                        base.Begin();
                    }
                }
                else
                {
                    Container.CloseChannel(this);
                }
            }

            /// <summary>
            /// Detaches this peer's methods from the protocol objects before base.Close so they
            /// stop calling back into it; -= with a new delegate works because delegates to the
            /// same method on the same target compare equal.
            /// </summary>
            public override void Close()
            {
                if(m_webSocket!=null)
                {
                    m_webSocket.OnOpen-=new Action(OnHybridOpen);
                    m_webSocket.OnReceiveText-=new Action<string>(OnHybridReceive);
                    m_webSocket.OnReceiveBinary-=new Action<byte[]>(OnHybridReceive);
                    m_webSocket.GenSendFrameMode-=new Func<string,IDictionary<string,string>,int>(this.GenWebSocketSendFrameMode);
                }
                if(m_httpPoll!=null)
                {
                    m_httpPoll.OnOpen-=new Action(OnHybridOpen);
                    m_httpPoll.OnReceive-=new Action<byte[]>(OnHybridReceive);
                }
                base.Close();
            }

            /// <summary>
            /// Empty logging hooks for subclasses; type 2 marks received bytes
            /// (BeginReceiveMessage) and type 1 marks sent bytes (SendMessage).
            /// </summary>
            public virtual void LogByteMessage(byte[] buffer,int offset,int count,int type)
            {

            }

            public virtual void LogByteSendBeginMessage()
            {

            }
            public virtual void LogByteSendMessage(byte[] buffer,int offset,int count)
            {

            }

            public virtual void LogByteSendEndMessage()
            {

            }


            public override void BeginReceiveMessage(byte[] buffer, int offset, int count)
            {
                LogByteMessage(buffer,offset,count,2);
            }

            /// <summary>
            /// Classifies the connection on first use, then splits by kind: TCP data goes to
            /// SplitReceiveMessageTCP, WebSocket, HTTP-poll and message data is passed on as one
            /// whole DJBuffer, and unclassified data (kind 0) gives an empty list.
            /// </summary>
            public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
            {
                List<DJBuffer> djBuffers=new List<DJBuffer>();
                int kind=CreateKind(buffer,offset,count);
                if(kind==TCP)
                {
                    djBuffers=SplitReceiveMessageTCP(buffer,offset,count);
                }
                else if(kind!=0)
                {
                    DJBuffer djBufferTemp=new DJBuffer(buffer,offset,count);
                    djBuffers.Add(djBufferTemp);
                }
               
                return djBuffers;
            }



            /// <summary>
            /// Dispatches on the kind fixed earlier: TCP and MESSAGE both use EndReceiveMessageTCP,
            /// WebSocket and HTTP-poll bytes go to the protocol object's ProcessReceive, and kind 0
            /// is logged and returns -1.
            /// </summary>
            public override int EndReceiveMessage(DJBuffer djBuffer)
            {
                int ret=1;
                if(Kind==TCP)
                {
                    ret=EndReceiveMessageTCP(djBuffer);
                }
                else if(Kind==MESSAGE)
                {
                    ret=EndReceiveMessageTCP(djBuffer);
                }
                else if(Kind==WEBSOCKET)
                {
                    ret=m_webSocket.ProcessReceive(djBuffer.GetByte());
                }
                else if(Kind==HTTPPOLL)
                {
                    ret=m_httpPoll.ProcessReceive(djBuffer.GetByte());
                }
                else
                {
                    StringBuilder log=new StringBuilder();
                    log.AppendFormat("DJSocketAsyncHybridPeer::EndReceiveMessage Kind Error ");
                    GenerateLogMessage(log);
                    FenroDex.Log(log,10);
                    ret=-1;
                }
                return ret;
            }



            /// <summary>
            /// Sends an event: returns 1 on a successful raw send, -1 on a failed one, the protocol
            /// handler's result for WebSocket or HTTP-poll, and 0 when nothing was sent or an
            /// exception was caught.
            /// </summary>
            public override int SendMessage(DJEventHead head,Hashtable itemMap)
            {
                int ret=0;
                try
                {
					DJEventContent content=FenroDex.GetDJEventContent(head,itemMap);
                    DJBufferStreamResource bb=content.Obj as DJBufferStreamResource;
                    bool isStream=bb!=null;
                    // The mode comes from the event name with "SEND" as the second argument; only
                    // the result "SEND" takes the direct path below, and any other value goes to
                    // ProcessSendMessage.
                    string sendmode=FenroDex.GetDataValue(head.EventName,"SEND");
                    if(sendmode=="SEND")
                    {
                        byte[] buffer=null;
                        if(Kind==WEBSOCKET)
                        {
                            // The handler frames and sends the message and hands back the sent
                            // bytes through the ref buffer so they can be logged below.
                            ret=m_webSocket.SendMessage(head,itemMap,ref buffer);
                        }
                        else if(Kind==HTTPPOLL)
                        {
                            ret=m_httpPoll.SendMessage(head,itemMap,ref buffer);
                        }
                        else
                        {
                            // TCP, MESSAGE and unclassified connections send the content object as
                            // is: a byte array in one Send call, or else a DJBufferStreamResource;
                            // if it is neither, ret stays 0.
                            buffer=content.Obj as byte[];
                            if(buffer!=null)
                            {
                                int totalSize=buffer.Length;
                                int len=Send(buffer,0,totalSize,0);
                                // A returned length below 1 counts as failure, e.g. Send returning
                                // 0 for a 120-byte buffer logs "(LEN:0) (SIZE:120)" and gives -1.
                                if(len<1)
                                {
                                    ret=-1;
                                    StringBuilder log=new StringBuilder();
                                    log.AppendFormat("DJSocketAsyncHybridPeer::SendMessage Error (LEN:{0}) (SIZE:{1})",len.ToString(),totalSize.ToString());
                                    GenerateLogMessage(log);
                                    FenroDex.Log(log,10);
                                }
                                else
                                {
                                    ret=1;
                                }
                            }
                            else if(isStream)
                            {
                                int totalSize=bb.FillSize;
                                int len=Send(bb,0,null);
                                if(len<1)
                                {
                                    ret=-1;
                                    StringBuilder log=new StringBuilder();
                                    log.AppendFormat("DJSocketAsyncHybridPeer::SendMessage Stream Error (LEN:{0}) (SIZE:{1})",len.ToString(),totalSize.ToString());
                                    GenerateLogMessage(log);
                                    FenroDex.Log(log,10);
                                }
                                else
                                {
                                    ret=1;
                                }
                            }
                        }

                        // Logging runs after the send: streams are logged chunk by chunk between
                        // the begin and end hooks, and everything else as one buffer with type 1.
                        if(isStream)
                        {
                            LogByteSendBeginMessage();
                            bb.GetBuffers((byte[] bufferLog,int offsetLog,int countLog)=>
                            {
                                LogByteSendMessage(bufferLog,offsetLog,countLog);
                                return 1;
                            });
                            LogByteSendEndMessage();

                        }
                        else
                        {
                            LogByteMessage(buffer,0,buffer.Length,1);
                        }

                    }
                    else
                    {
                        ret=ProcessSendMessage(head,itemMap);
                    }

                }
                catch(Exception ex)
                {
                    // The exception is logged and not rethrown; ret keeps whatever value it had
                    // before the throw.
                    StringBuilder log=new StringBuilder();
                    log.AppendFormat("DJSocketAsyncHybridPeer::SendMessage Error ");
                    GenerateLogMessage(log);
                    FenroDex.LogException(log,ex,10);
                    
                }

                return ret;
            }

            /// <summary>
            /// ws and hp are reported as 1 or 0 according to whether the protocol object was built
            /// in Init.
            /// </summary>
            public override void GetMonitorInfo(StringBuilder mesg,int type)
            {
                mesg.AppendFormat(" kind='{0}'",m_kind);
                mesg.AppendFormat(" proxy='{0}'",m_proxy);
                mesg.AppendFormat(" tcp='{0}'",m_tcp);
                mesg.AppendFormat(" ws='{0}'",m_webSocket!=null?1:0);
                mesg.AppendFormat(" hp='{0}'",m_httpPoll!=null?1:0);
                base.GetMonitorInfo(mesg,type);
            }


            
            /// <summary>
            /// Default returns an empty list, so TCP data yields no buffers to EndReceiveMessage
            /// unless a subclass overrides this.
            /// </summary>
            public virtual List<DJBuffer> SplitReceiveMessageTCP(byte[] buffer, int offset, int count)
            {
                return new List<DJBuffer>();
            }

            /// <summary>
            /// Default passes the whole buffer to the byte[] OnHybridReceive hook and always
            /// reports success.
            /// </summary>
            public virtual int EndReceiveMessageTCP(DJBuffer djBuffer)
            {
                OnHybridReceive(djBuffer.GetByte());
                return 1;
            }
            public virtual int ProcessSendMessage(DJEventHead head,Hashtable itemMap)
            {
                return 0;
            }

            public virtual void OnHybridOpen()
            {   

            }

            public virtual void OnHybridReceive(string message)
            {

            }

            public virtual void OnHybridReceive(byte[] buffer)
            {

            }

            public virtual int GenWebSocketSendFrameMode(string path, IDictionary<string,string> cookies)
            {
                return 0;
            }


            /// <summary>
            /// Returns null unless the connection was classified as HTTP polling.
            /// </summary>
            public DJHttpPollParamenter GetHttpPollParamenter()
            {
                DJHttpPollParamenter paramenter=null;
                if(Kind==HTTPPOLL)
                {
                    paramenter=m_httpPoll.ReceiveParamenter;
                }
                return paramenter;
            }

            /// <summary>
            /// Detectors run in a fixed order and the first match wins; WebSocket comes before HTTP
            /// polling because a WebSocket upgrade request also starts with "GET" and would
            /// otherwise be taken as HTTP polling.
            /// </summary>
            public int CreateKind(byte[] buffer,int offset,int count)
            {
                if(m_kind==0)
                {
                    if(IsWebSocket(buffer,offset,count))
                    {
                        m_kind=WEBSOCKET;
                        // Both the send-unfinished count and size limits are set to 0 for the
                        // WebSocket and HTTP-poll kinds only.
                        SendUnFinishMaxCount=0;
                        SendUnFinishMaxSize=0;
                    }
                    else if(IsHttpPoll(buffer,offset,count))
                    {
                        m_kind=HTTPPOLL;
                        SendUnFinishMaxCount=0;
                        SendUnFinishMaxSize=0;
                    }
                    else if(IsMessageServer(buffer,offset,count))
                    {
                        m_kind=MESSAGE;
                    }
                    else if(IsTCP(buffer,offset,count))
                    {
                        m_kind=TCP;
                    }
                }

                return m_kind;
            }

            /// <summary>
            /// True when the WebSocket handler exists and either already reports a handler or the
            /// data looks like an upgrade request; without m_webSocket it is always false.
            /// </summary>
            bool IsWebSocket(byte[] buffer,int offset,int count)
            {
                bool ret=false;
                if(m_webSocket!=null)
                {
                    if(m_webSocket.HandlerExist())
                    {
                        ret=true;
                    }
                    else
                    {
                
                 
                        string receive=FenroDex.GetDataValue(System.Text.Encoding.UTF8.GetString(buffer,offset,count),string.Empty).ToLower();
                        // Matching uses the lowercased text, so header case does not matter, e.g.
                        // "Connection: Upgrade" plus "Upgrade: websocket" matches, as does any
                        // request carrying a Sec-WebSocket-Version header.
                        if((receive.Contains("connection: upgrade")&&receive.Contains("upgrade: websocket"))||(receive.Contains("connection: keep-alive, upgrade")&&receive.Contains("upgrade: websocket"))||receive.Contains("sec-websocket-version"))
                        {
                            ret=true;
                        }
                    }
                }
                return ret;
            }

            /// <summary>
            /// Accepts data as HTTP polling when the handler exists and either already reports a
            /// handler or the text starts with GET, POST or OPTIONS; the prefix check is
            /// case-sensitive.
            /// </summary>
            bool IsHttpPoll(byte[] buffer,int offset,int count)
            {
                bool ret=false;
                if(m_httpPoll!=null)
                {
                    if(m_httpPoll.HandlerExist())
                    {
                        ret=true;
                    }
                    else
                    {
                        string receive=FenroDex.GetDataValue(Encoding.UTF8.GetString(buffer,offset,count),string.Empty);
                        if(receive.StartsWith("GET")||receive.StartsWith("POST")||receive.StartsWith("OPTIONS"))
                        {
                            ret=true;
                        }
                    }
                }
                return ret;
            }

            /// <summary>
            /// A message-server stream is recognised only by a first byte equal to 2; empty data
            /// never matches.
            /// </summary>
            bool IsMessageServer(byte[] buffer,int offset,int count)
            {
                bool ret=false;
                 if(count>0)
                 {
                    DJBuffer b=new DJBuffer(buffer,offset,count);
                    byte first=b.GetByte(0);
                    ret=first==2;
                 }
                return ret;
            }

            /// <summary>
            /// Returns true by default, so with the shown code any data that no earlier detector
            /// claims becomes TCP and m_kind cannot stay 0.
            /// </summary>
            public virtual bool IsTCP(byte[] buffer,int offset,int count)
            {
                bool ret=true;     //default TCP Socket

                return ret;
            }
  
            public int DoAcceptProtocal()
            {
                return 1;
            }


            public DJSocketAsyncHybridPeer()
            {
                
            }
            
        }
    }
}
