/*
 * Implements one client socket channel that sends framed requests and routes replies back to
 * callers by token. SendMessage sends buffers as they are. Incoming bytes are cut into frames
 * ending in 0x03 0x0D 0x0A. Each frame that starts with 0x02 is split into a token and a body,
 * which go to the manager's request processors and complete the container future the synchronous
 * caller waits on. Send completion or error settles futures by the same token. On Close the
 * channel schedules its own replacement, so the peer is reconnected.
 */
using System;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using ZentaVio.IO;


namespace ZentaVio.WebService
{
    public class DJWebServiceClientConnect : DJSocketAsyncConnect
    {
        public DJWebServiceClientConnectManager ConnectManager { get; set; }

        public override void Close()
        {
            base.Close();
            // After one second, a new channel built from the same config node is added to the
            // connect server's container. This happens on every Close.
            ThreadPool.QueueUserWorkItem(delegate(object state)
                {
                    Thread.Sleep(1000);
                    DJWebServiceClientConnect connect = this.ConnectManager.CreateConnect(this.Config.ConfNode);
                    this.ConnectManager.ConnectServer.Container.AddChannel(connect);
                }
            );
        }

        public override void Begin()
        {
            base.Begin();
            // post receive
            ReceiveMessage();
        }

        public override void ProcessSENDCOMPLETED(int count, object token)
        {
            base.ProcessSENDCOMPLETED(count, token);

            // Only a string token names a pending request. A null or non-string token gives an
            // empty key, and no future is touched.
            string key = (token != null) ? token as string : string.Empty;
            if (!string.IsNullOrEmpty(key))
            {
                // "1" marks the send as done in the manager's own future set.
                ConnectManager.Futures.SetFuture(key, "1");
            }

        }
        public override void ProcessSENDERROR(int count, object token)
        {
            base.ProcessSENDERROR(count, token);

            string key = (token != null) ? token as string : string.Empty;
            if (!string.IsNullOrEmpty(key))
            {
                string errCode = string.Empty;
                string errMesg = string.Empty;

                errCode = DJConstant.ERROR_ASYNC_SEND_SOCKET_CODE;
                errMesg = DJConstant.ERROR_ASYNC_SEND_SOCKET_MESG;

                // The failure is reported to the request processors first. Then the manager future
                // gets "0" and the container future gets null, which the synchronous caller turns
                // into its -3 result.
                ConnectManager.SetSendError(key, errCode, errMesg);

                ConnectManager.Futures.SetFuture(key, "0");
                Container.Futures.SetFuture(key, null);

            }

        }

        #region SocketAsyncConnect Method
        public override void BeginReceiveMessage(byte[] buffer, int offset, int count)
        {
        }
        /// <summary>
        /// Scans byte by byte for the three-byte terminator, and each match closes a frame running
        /// from start through the terminator. Example: offset 0 and count 7 over [02 61 03 0D 0A 02
        /// 61] yields one buffer of length 5 and moves start to 5. The trailing two bytes have no
        /// terminator and are not returned.
        /// </summary>
        public override List<DJBuffer> SplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            List<DJBuffer> list = new List<DJBuffer>();

            int start = offset;
            int end = offset + count;

            while (offset < end)
            {
                bool isMatch = false;
                int matchCount = 0;

                // Requires offset + 2 < end, so a terminator is recognized only when all three
                // bytes lie inside this read.
                if (offset + 2 < end)
                {
                    byte b0 = buffer[offset];
                    byte b1 = buffer[offset + 1];
                    byte b2 = buffer[offset + 2];

                    if (b0 == 0x03 && b1 == 0x0D && b2 == 0x0A)
                    {
                        isMatch = true;
                        matchCount = 3;
                    }
                }

                if (isMatch)
                {
                    // Length of the frame measured from start, including the three terminator
                    // bytes.
                    int matchOffset = offset - start + matchCount;
                    DJBuffer bjBuffer = new DJBuffer(buffer, start, matchOffset);
                    list.Add(bjBuffer);
                    start += matchOffset;
                }

                offset += (isMatch ? matchCount : 1);
            }

            return list;
        }

        public override int EndReceiveMessage(DJBuffer bjBuffer)
        {
            byte[] buffer = bjBuffer.GetByte();
            byte b0 = buffer[0];
            // The byte three from the end sits just before the CR LF, so it must be 0x03 for a
            // well-formed frame.
            byte bE = buffer[buffer.Length - 3];
            if (b0 == 0x02 && bE == 0x03)
            {
                byte[] token = null;
                byte[] body = null;
                DJWebServiceSocketListener.CreateMessage(buffer, ref token, ref body);
                if (token != null && body != null)
                {
                    // The token is decoded with DJConstant.ENCODING, the same encoding the manager
                    // used to encode it, while the body uses the manager's configured encoding.
                    string key = DJConstant.ENCODING.GetString(token);
                    string html = ConnectManager.Encode.GetString(body);

                    if (!string.IsNullOrEmpty(key))
                    {
                        // The raw body goes to the request processors for async callers, and the
                        // decoded text completes the container future read by the sync path.
                        ConnectManager.SetResponse(key, body);
                        Container.Futures.SetFuture(key, html);
                    }
                }
                else
                {
                    StringBuilder log = new StringBuilder();
                    log.AppendFormat("DJWebServiceClientConnect::EndReceiveMessage Error (STX:0x{0})(ETX:0x{1}) ", string.Format("{0:X}", b0), string.Format("{0:X}", bE));
                    GenerateLogMessage(log);
                    FenroDex.Log(log.ToString());
                    
                }
            }

            // Returns 1 for every frame, whether it matched the expected framing or not.
            return 1;
        }


        public override int SendAlive()
        {
            int error = 0;

            // Uses the same leading 0x02 and trailing 0x03 0x0D 0x0A framing as other messages.
            byte[] body = new byte[] { 0x02, 0x01, 0x03, 0x0D, 0x0A };

            DJEventContent content = new DJEventContent();
            content.Obj = body;

            Hashtable itemMap = FenroDex.GetDJEventItemMap(content);
            error = SendMessage(content.Head, itemMap);

            return error;
        }

        public override int SendMessage(DJEventHead head, Hashtable itemMap)
        {
            int error = 0;

            try
            {
                DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
                byte[] buffer = content.Obj as byte[];
                int totalSize = buffer.Length;
                int size = Send(buffer, 0, totalSize, 0);
                // A send that reports fewer than one byte is logged and leaves the result at 0. An
                // exception also returns 0.
                if (size < 1)
                {
                    StringBuilder log = new StringBuilder();
                    log.AppendFormat("DJWebServiceClientConnect::SendMessage Error Len:({0}) Size:({1})", size.ToString(), totalSize.ToString());
                    GenerateLogMessage(log);
                    FenroDex.Log(log);
                    
                }
                else
                {
                    error = 1;
                }
            }
            catch (Exception e)
            {
                StringBuilder log = new StringBuilder();
                log.AppendFormat("DJWebServiceClientConnect::SendMessage Error ", string.Empty);
                GenerateLogMessage(log);
                FenroDex.LogException(log, e);

            }

            return error;
        }
        #endregion


    }
}
