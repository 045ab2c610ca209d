using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Enums;
using BrideMex.Utilities;
using Xunit;

namespace Program.Tests.BrideMexUtilities
{
    public class ATResultParserTests
    {
        /// <summary>
        /// Gives the struct's marshalled layout, exactly Marshal.SizeOf(T) bytes, as the parser is
        /// expected to read it.
        /// </summary>
        private static byte[] Bytes<T>(T record) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            var bytes = new byte[size];
            IntPtr p = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(record, p, false);
            Marshal.Copy(p, bytes, 0, size);
            Marshal.FreeHGlobal(p);
            return bytes;
        }

        private static byte[] SymbolId(string id)
        {
            // A symbol id is a fixed 17-byte field, zero-padded; "2330.TW" fills 7 bytes and
            // leaves 10 zeros. An id over 17 UTF-8 bytes makes Array.Copy throw.
            var bytes = new byte[17];
            var text = Encoding.UTF8.GetBytes(id);
            Array.Copy(text, bytes, text.Length);
            return bytes;
        }

        [Fact]
        public void RecordBytesBecomeTheRegisteredStruct()
        {
            var filled = new SOFilled { BS = 1, Section = 3, IsInitPos = 0, Qty = -2, Price = 101.5, Label = "出場", DateTime = "2024/01/05 09:30:00" };
            var header = new ATResultData { ActionType = (int)ActionType.SOFilled, StrategyID = "S1", SymbolID = "2330.TW", EventSerialID = 7 };
            byte[] stream = Bytes(header).Concat(Bytes(filled)).ToArray();

            int position = 0;
            var info = ATResultParser.Deserialize<ATResultData>(stream, ref position);
            Assert.Equal("2330.TW", info.SymbolID);
            // Reading one record advances the position by exactly its marshalled size.
            Assert.Equal(Marshal.SizeOf(typeof(ATResultData)), position);

            // RecordDataTypes picks the record struct that follows the header from the header's
            // action type.
            var type = ATResultParser.RecordDataTypes[(ActionType)info.ActionType];
            var record = (SOFilled)ATResultParser.Deserialize(stream, ref position, type);
            Assert.Equal(stream.Length, position);
            Assert.Equal(-2, record.Qty);
            Assert.Equal(101.5, record.Price);
            Assert.Equal("出場", record.Label);
            Assert.Equal(3, record.Section);
        }

        [Fact]
        public void AddSymbolsRecordCarriesItsSymbolIds()
        {
            // The count field is followed by that many 17-byte ids, with no separator.
            byte[] stream = Bytes(new ATAddSymbols { SymbolCount = 2 }).Concat(SymbolId("2330.TW")).Concat(SymbolId("TXF1.TF")).ToArray();
            int position = 0;
            var wrapper = (ATAddSymbolsWrapper)ATResultParser.Deserialize(stream, ref position, typeof(ATAddSymbols));
            Assert.Equal(new List<string> { "2330.TW", "TXF1.TF" }, wrapper.Symbols);
            Assert.Equal(stream.Length, position);

            // A stream cut inside the second id yields only the ids that are complete.
            byte[] cut = stream.Take(stream.Length - 5).ToArray();
            position = 0;
            wrapper = (ATAddSymbolsWrapper)ATResultParser.Deserialize(cut, ref position, typeof(ATAddSymbols));
            Assert.Equal(new List<string> { "2330.TW" }, wrapper.Symbols);
        }

        [Fact]
        public void ArraysAndShortBuffers()
        {
            var deals = new[] { new DealDetailData { Qty = 1, Price = 10, Sec = 1 }, new DealDetailData { Qty = -1, Price = 11, Sec = 3 } };
            byte[] stream = deals.SelectMany(Bytes).ToArray();
            int position = 0;
            var read = ATResultParser.DeserializeArray<DealDetailData>(stream, 2, ref position);
            Assert.Equal(new[] { 1, -1 }, read.Select(d => d.Qty));
            Assert.Equal(stream.Length, position);
            // A count of 0 gives an empty result even though the position is already at the end of
            // the stream.
            Assert.Empty(ATResultParser.DeserializeArray<DealDetailData>(stream, 0, ref position));

            // Too few bytes left: the read throws and the position stays where it was.
            position = 4;
            int before = position;
            // From position 4, the 10-byte buffer has only 6 bytes left, fewer than one
            // DealDetailData.
            Assert.ThrowsAny<ArgumentException>(() => ATResultParser.Deserialize<DealDetailData>(stream.Take(10).ToArray(), ref position));
            Assert.Equal(before, position);
        }
    }
}
