/*
 * Exercises ZentaVio framing and buffer code: FenroDex socket event frames, splitting of a byte
 * stream into frames, DJBufferStream over a buffer pool, supplier message splitting, and a byte
 * search. It also covers the DJXQM JSON, MsgPack and binary packet formats. Most tests build bytes
 * with a writer and read them back with the matching reader to compare fields. Others cut or
 * damage the bytes to check where the reader ends a frame or that it throws.
 */
using System;
using System.Collections;
using System.IO;
using ZentaVio;
using Xunit;

namespace Program.Tests.ZentaVio
{
    public class DJEventHeadFrameTests
    {
        /// <summary>
        /// Builds a stock-order event head with the given filter and a distinct value in every
        /// field, so a round trip that swaps or drops a field shows up. Value holds empty
        /// comma-separated parts and Mesg holds quoted XML.
        /// </summary>
        private static DJEventHead NewHead(byte filter)
        {
            DJEventHead head = FenroDex.CreateEventHead(DJConstant.EVENT_HEAD_ID_STOCKORDER, filter);
            head.Kind = 7;
            head.Mode = 1;
            head.Type = -3;
            head.Cookie = 9;
            head.Token1 = 1;
            head.Token2 = 2;
            head.Token3 = 3;
            head.Urgent = 4;
            head.Key = "2330";
            head.Value = "B1,A9,,,,,";
            head.Mesg = "<Order id='1' price='600.5' />";
            return head;
        }

        [Theory]
        [InlineData(0)]
        [InlineData(5)]   // compress + gzip
        [InlineData(12)]  // gzip + base64
        public void SocketEventFrameRoundTrip(byte filter)
        {
            DJEventHead head = NewHead(filter);
            byte[] buffer;
            // The send writes the frame into a new buffer and returns its size, which the first
            // four bytes must also hold in network order.
            int size = FenroDex.ProcessorSocketEventSend(head, new Hashtable(), 0, out buffer);
            Assert.Equal(buffer.Length, size);
            Assert.Equal(size, FenroDex.GetHostInt32FromNetWorkByte(buffer, 0, 4));

            DJEventContent content = FenroDex.ProcessorSocketEventReceive(buffer, 0, size, 0);
            DJEventHead got = content.Head;
            Assert.Equal(head.Kind, got.Kind);
            Assert.Equal(head.Mode, got.Mode);
            Assert.Equal(head.Type, got.Type);
            Assert.Equal(head.ID, got.ID);
            Assert.Equal(head.Cookie, got.Cookie);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, new[] { got.Token1, got.Token2, got.Token3, got.Urgent });
            // NewHead never sets TTL, yet it must read back as DJConstant.EVENT_TYPE_TTL. The
            // event name must come from the stock-order head ID.
            Assert.Equal(DJConstant.EVENT_TYPE_TTL, got.TTL);
            Assert.Equal(filter, got.Filter);
            Assert.Equal(head.Key, got.Key);
            Assert.Equal(head.Value, got.Value);
            Assert.Equal(head.Mesg, got.Mesg);
            Assert.Equal("STOCKORDER", got.EventName);
        }

        [Fact]
        public void SplitReceiveKeepsPartialFrameForLater()
        {
            byte[] a, b;
            FenroDex.ProcessorSocketEventSend(NewHead(0), new Hashtable(), 0, out a);
            FenroDex.ProcessorSocketEventSend(NewHead(4), new Hashtable(), 0, out b);
            // The stream is frame a followed by frame b minus its last three bytes, so only a is
            // complete.
            byte[] stream = new byte[a.Length + b.Length - 3];
            Array.Copy(a, stream, a.Length);
            Array.Copy(b, 0, stream, a.Length, b.Length - 3);

            var frames = FenroDex.SocketEventSplitReceiveMessage(stream, 0, stream.Length);
            Assert.Single(frames);
            // The one frame returned must end at a's length, leaving b's partial bytes for a later
            // read.
            Assert.Equal(a.Length, frames[0].Current);
        }

        [Fact]
        public void CorruptKeyLengthIsRejected()
        {
            byte[] buffer;
            FenroDex.ProcessorSocketEventSend(NewHead(0), new Hashtable(), 0, out buffer);
            // key length field follows total, kind, mode, type (4 bytes each) and 8 single bytes
            byte[] huge = FenroDex.GetNetWorkByteFromHostInt32(int.MaxValue);
            // Offset 24 is 4 × 4 + 8. Writing int.MaxValue there claims a key far longer than the
            // buffer, and the reader must throw InvalidDataException.
            Array.Copy(huge, 0, buffer, 24, 4);
            Assert.Throws<InvalidDataException>(() => FenroDex.ProcessorSocketEventReceive(buffer, 0, buffer.Length, 0));
        }

        [Fact]
        public void BufferStreamWriteAfterPartialReadKeepsBytesInOrder()
        {
            DJBufferPool pool = new DJBufferPool();
            pool.Init(2, 8, true);
            DJBufferStream stream = new DJBufferStream();
            stream.BufferPool = pool;
            stream.Init();

            stream.Write(new byte[] { 1, 2, 3, 4, 5, 6 }, 0, 6);
            byte[] head = new byte[4];
            Assert.Equal(4, stream.Read(head, 0, 4));
            // Two bytes are left in the 8-byte block (the last of its pool array), so this write
            // must spill into the next block.
            stream.Write(new byte[] { 7, 8, 9, 10, 11 }, 0, 5);

            // Trace: six bytes written, four read, so 5 and 6 are unread. ReadAll must return them
            // followed by all five new bytes, 7 through 11.
            Assert.Equal(new byte[] { 5, 6, 7, 8, 9, 10, 11 }, stream.ReadAll());
        }

        [Fact]
        public void SupplierSplitReturnsFrameEndingTheBuffer()
        {
            // A six-byte message ending in CRLF fills the whole buffer; both supplier classes must
            // return it as one frame with Current 6.
            byte[] data = System.Text.Encoding.ASCII.GetBytes("01AB\r\n");
            var fromConnect = new global::ZentaVio.MessageBasic.DJMessageSupplierConnect().SplitReceiveMessage(data, 0, data.Length);
            var fromPeer = new global::ZentaVio.MessageBasic.DJMessageSupplierPeer().SplitReceiveMessage(data, 0, data.Length);
            Assert.Equal(6, Assert.Single(fromConnect).Current);
            Assert.Equal(6, Assert.Single(fromPeer).Current);
        }

        [Fact]
        public void SearchBinaryFindsMatchAfterPartialStart()
        {
            byte[] main = System.Text.Encoding.ASCII.GetBytes("<<Hello>");
            // The first '<' starts a match that fails at the second '<'. The search must restart
            // at offset 1 and find "<Hello" there.
            Assert.Equal(1, FenroDex.SearchBinary(main, 0, main.Length, System.Text.Encoding.ASCII.GetBytes("<Hello")));
        }

        [Fact]
        public void JsonPacketWhoseStringEndsInBackslashIsFramed()
        {
            // In the JSON text the dir value is C: and one escaped backslash, so the string ends
            // in \\ just before its closing quote. That quote still closes the string, and the two
            // objects follow each other with no separator.
            string first = "{\"p_ver\":\"C1\",\"p\":{\"dir\":\"C:\\\\\"},\"p_no\":1}";
            string second = "{\"p_ver\":\"C1\",\"p\":{},\"p_no\":2}";
            byte[] data = System.Text.Encoding.UTF8.GetBytes(first + second);
            var packets = global::ZentaVio.NORTALIN.DJXQMPacketMessage.GeneratePacketBuffers(data, 0, data.Length);
            Assert.Equal(2, packets.Count);
            Assert.Equal(first, packets[0].GetString(System.Text.Encoding.UTF8));
            Assert.Equal(second, packets[1].GetString(System.Text.Encoding.UTF8));
        }

        [Fact]
        public void MsgPackKeepsLargeIntegerExactly()
        {
            var map = new System.Collections.Generic.Dictionary<string, global::ZentaVio.NORTALIN.DJXQMPacketValue>();
            // field keys are numbers, as the metadata codes them
            map["5"] = global::ZentaVio.NORTALIN.DJXQMPacketValue.CreatePacketValueNumber("12345678901234567", 0, 0);
            DJBuffer body = global::ZentaVio.NORTALIN.DJXQMPacketMsgPack.SetPacketObj(global::ZentaVio.NORTALIN.DJXQMPacketValue.CreatePacketValueObject(map, 0, 0));
            // the packet carries the compress flag ahead of the body, as the binary writer puts it
            byte[] packet = new byte[body.Current + 1];
            // The packet is the flag byte '0' followed by the body's first Current bytes, copied
            // from GetByte.
            packet[0] = (byte)'0';
            Array.Copy(body.GetByte(), 0, packet, 1, body.Current);
            var read = global::ZentaVio.NORTALIN.DJXQMPacketMsgPack.GetPacketObj(new DJBuffer(packet));
            Assert.Equal("12345678901234567", read.GetPacketValueDictionary("5"));
        }

        [Fact]
        public void BinaryPacketWithLongFlatArrayIsRead()
        {
            // more values side by side than DJConstant.RECURSION, none nested deeper than one
            var list = new System.Collections.Generic.List<global::ZentaVio.NORTALIN.DJXQMPacketValue>();
            // RECURSION + 2 sibling values all sit at one depth, so a depth limit must count
            // nesting, not elements, for this to read.
            for (int i = 0; i < DJConstant.RECURSION + 2; i++)
            {
                list.Add(global::ZentaVio.NORTALIN.DJXQMPacketValue.CreatePacketValueNumber("7", 0, 0));
            }
            var map = new System.Collections.Generic.Dictionary<string, global::ZentaVio.NORTALIN.DJXQMPacketValue>();
            map["5"] = global::ZentaVio.NORTALIN.DJXQMPacketValue.CreatePacketValueArray(list, 0, 0);
            DJBuffer body = global::ZentaVio.NORTALIN.DJXQMPacketBinary.SetPacketObj("1", global::ZentaVio.NORTALIN.DJXQMPacketValue.CreatePacketValueObject(map, 0, 0));
            // It reads back with the same "1" argument used to write. The last element, at index
            // RECURSION + 1, must still be "7".
            var read = global::ZentaVio.NORTALIN.DJXQMPacketBinary.GetPacketObj("1", new DJBuffer(body.GetByte()));
            var values = (System.Collections.Generic.Dictionary<string, global::ZentaVio.NORTALIN.DJXQMPacketValue>)read.Value;
            var array = (System.Collections.Generic.List<global::ZentaVio.NORTALIN.DJXQMPacketValue>)values["5"].Value;
            Assert.Equal(DJConstant.RECURSION + 2, array.Count);
            Assert.Equal("7", array[DJConstant.RECURSION + 1].Value);
        }
    }
}
