// Stand-in for the data engine's TCP service on 127.0.0.1: frames 0x02 | int32 len | payload |
// 0x03 0x04, payload int32 type | int32 format | body. It answers the symbol-cache, search, group,
// macro-industry and history requests from EngineData and streams quotes of referenced symbols.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DAQEngineComm;
using DAQEngineComm.Data;
using DAQEngineComm.Util;
using ReqType = DAQEngineComm.DAQEngineCommMgr.ReqType;

namespace DAQEngineStub
{
    class EngineServer
    {
        // Reply codes the client parses (DAQEngineCommMgr.RespType).
        const int RespKDataDWM = 2002;
        const int RespRTNotify = 2200;
        const int RespSymbolData = 2602;
        const int NotifyRTMergeTickFrame = 17;
        const int SymbolIDLength = 16;

        private readonly EngineData m_Data;
        private TcpListener m_Listener;
        private static readonly Encoding _Big5 = GetBig5();

        public EngineServer(EngineData data)
        {
            m_Data = data;
        }

        static Encoding GetBig5()
        {
            try { return Encoding.GetEncoding("big5"); }
            catch (Exception) { return Encoding.UTF8; }
        }

        public int Start()
        {
            m_Listener = new TcpListener(IPAddress.Loopback, 0);
            m_Listener.Start();
            Thread t = new Thread(AcceptLoop);
            t.IsBackground = true;
            t.Start();
            return ((IPEndPoint)m_Listener.LocalEndpoint).Port;
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client = m_Listener.AcceptTcpClient();
                Session session = new Session(this, client);
                Thread t = new Thread(session.Run);
                t.IsBackground = true;
                t.Start();
            }
        }

        /// <summary>One connected client: reads its requests and writes the replies and quotes.</summary>
        class Session
        {
            private readonly EngineServer m_Server;
            private readonly TcpClient m_Client;
            private readonly NetworkStream m_Stream;
            private readonly object m_WriteLock = new object();
            private readonly Dictionary<string, QuoteState> m_Refs = new Dictionary<string, QuoteState>();
            private Timer m_QuoteTimer;

            public Session(EngineServer server, TcpClient client)
            {
                m_Server = server;
                m_Client = client;
                m_Stream = client.GetStream();
            }

            public void Run()
            {
                m_QuoteTimer = new Timer(OnQuoteTimer, null, 500, 500);
                try
                {
                    BinaryReader reader = new BinaryReader(m_Stream);
                    while (true)
                    {
                        byte bStart = reader.ReadByte();
                        if (bStart != 0x02)
                            continue;
                        int nLen = reader.ReadInt32();
                        byte[] payload = reader.ReadBytes(nLen);
                        reader.ReadByte();
                        reader.ReadByte();
                        Handle(payload);
                    }
                }
                catch (Exception)
                {
                    // Client gone.
                }
                finally
                {
                    m_QuoteTimer.Dispose();
                    m_Client.Close();
                }
            }

            private void Send(int nType, params byte[][] parts)
            {
                List<byte> payload = new List<byte>();
                payload.AddRange(BitConverter.GetBytes(nType));
                payload.AddRange(BitConverter.GetBytes(0));
                foreach (byte[] p in parts)
                    payload.AddRange(p);
                List<byte> frame = new List<byte>();
                frame.Add(0x02);
                frame.AddRange(BitConverter.GetBytes(payload.Count));
                frame.AddRange(payload);
                frame.Add(0x03);
                frame.Add(0x04);
                lock (m_WriteLock)
                {
                    m_Stream.Write(frame.ToArray(), 0, frame.Count);
                }
            }

            private void SendSymbolData(int nReqNum, params byte[][] body)
            {
                Send(RespSymbolData, new[] { BitConverter.GetBytes(nReqNum), BitConverter.GetBytes(0) }.Concat(body).ToArray());
            }

            static byte[] Records<T>(IEnumerable<T> list) where T : struct
            {
                List<byte> bytes = new List<byte>();
                int nCount = 0;
                foreach (T t in list)
                {
                    bytes.AddRange(NetworkUtil.Serialize(t));
                    nCount++;
                }
                bytes.InsertRange(0, BitConverter.GetBytes(nCount));
                return bytes.ToArray();
            }

            static GroupFields ToFields(GroupRec g)
            {
                return new GroupFields { nGroupType = g.Type, sGroupID = g.ID, sName = g.Name };
            }

            static SymbolInfo ToInfo(SymbolRec s)
            {
                return new SymbolInfo { sID = s.ID, sName = s.Name, nSymbolType = s.Type, nExchID = s.ExchID };
            }

            private void Handle(byte[] p)
            {
                int nPos = 8;
                ReqType eReq = (ReqType)BitConverter.ToInt32(p, 0);
                EngineData data = m_Server.m_Data;
                switch (eReq)
                {
                    case ReqType.Symbol_ListAllExchanges:
                        SendSymbolData(Int(p, ref nPos), Records(data.Exchanges.Select(e => new ExchInfo { nExchID = e.ID, sCode = e.Code, sName = e.Name })));
                        break;
                    case ReqType.Symbol_ListRootGroups:
                        SendSymbolData(Int(p, ref nPos), Records(data.RootGroups.Select(ToFields)));
                        break;
                    case ReqType.Symbol_ListSubGroup:
                        {
                            int nReq = Int(p, ref nPos);
                            GroupRec g = data.FindGroup(Int(p, ref nPos).ToString());
                            SendSymbolData(nReq, Records(g == null ? new GroupFields[0] : g.Children.Select(ToFields)));
                        }
                        break;
                    case ReqType.Symbol_ListSubGroup_GetChildren:
                        {
                            int nReq = Int(p, ref nPos);
                            Int(p, ref nPos);
                            GroupRec g = data.FindGroup(Str(p, ref nPos, Int(p, ref nPos), Encoding.ASCII));
                            SendSymbolData(nReq, Records(g == null ? new GroupFields[0] : g.Children.Select(ToFields)));
                        }
                        break;
                    case ReqType.Symbol_GetGroupSymbolIDs:
                        {
                            int nReq = Int(p, ref nPos);
                            Int(p, ref nPos);
                            GroupRec g = data.FindGroup(Str(p, ref nPos, Int(p, ref nPos), Encoding.ASCII));
                            string sIDs = g == null ? "" : string.Join(",", g.AllSymbols().Distinct());
                            SendSymbolData(nReq, Encoding.ASCII.GetBytes(sIDs));
                        }
                        break;
                    case ReqType.Symbol_FindSymbols:
                        {
                            int nReq = Int(p, ref nPos);
                            string sList = Str(p, ref nPos, Int(p, ref nPos), Encoding.ASCII);
                            var found = sList.Split(',').Select(id => id.Trim())
                                .Where(id => data.Symbols.ContainsKey(id)).Select(id => data.Symbols[id])
                                .Select(s => new SymbolInfo_QuoteFields { SymInfo = ToInfo(s), nDP = s.DP });
                            SendSymbolData(nReq, Records(found));
                        }
                        break;
                    case ReqType.Symbol_SearchSymbols_SearchInfo:
                    case ReqType.Symbol_SearchSymbols_SymbolGroup:
                        {
                            int nReq = Int(p, ref nPos);
                            int nMax = Int(p, ref nPos);
                            Int(p, ref nPos);
                            string sKey = Str(p, ref nPos, Int(p, ref nPos), _Big5);
                            int nSep = sKey.IndexOf(';');
                            var exch = sKey.Substring(0, nSep).Split(',').Where(s => s.Length > 0).Select(int.Parse);
                            List<SymbolRec> found = data.Search(exch, sKey.Substring(nSep + 1), nMax);
                            if (eReq == ReqType.Symbol_SearchSymbols_SearchInfo)
                                SendSymbolData(nReq, Records(found.Select(s => new SearchInfo { SymInfo = ToInfo(s), sTradeID = s.Code })));
                            else
                                SendSymbolGroups(nReq, found);
                        }
                        break;
                    case ReqType.Symbol_SearchExactSymbol_V2:
                        {
                            int nReq = Int(p, ref nPos);
                            int nSymLen = Int(p, ref nPos);
                            int nExchLen = Int(p, ref nPos);
                            var exch = Str(p, ref nPos, nExchLen, _Big5).Split(',').Where(s => s.Length > 0).Select(int.Parse).ToList();
                            string sSym = Str(p, ref nPos, nSymLen, _Big5);
                            List<SymbolRec> found = data.Search(exch, sSym, 0)
                                .Where(s => string.Equals(s.ID, sSym, StringComparison.OrdinalIgnoreCase) || string.Equals(s.Code, sSym, StringComparison.OrdinalIgnoreCase)).ToList();
                            // Exact only when one symbol answers the keyword.
                            SendSymbolData(nReq, found.Count == 1 ? Encoding.Default.GetBytes(found[0].ID) : new byte[0]);
                        }
                        break;
                    case ReqType.Symbol_GetMacroIndustry:
                        {
                            int nReq = Int(p, ref nPos);
                            int[] lens = { Int(p, ref nPos), Int(p, ref nPos), Int(p, ref nPos), Int(p, ref nPos) };
                            string[] levels = lens.Select(l => Str(p, ref nPos, l, _Big5)).ToArray();
                            List<string> items = data.MacroLevel(levels[0], levels[1], levels[2], levels[3]);
                            SendSymbolData(nReq, _Big5.GetBytes(string.Join(";", items)));
                        }
                        break;
                    case ReqType.KData_SD:
                        SendHistory(p, nPos);
                        break;
                    case ReqType.RT_RefQuote2:
                        {
                            Int(p, ref nPos);
                            Int(p, ref nPos);
                            int nCount = Int(p, ref nPos);
                            for (int i = 0; i < nCount; i++)
                            {
                                int nExchID = Int(p, ref nPos);
                                Int(p, ref nPos);
                                string sCode = Str(p, ref nPos, SymbolIDLength, Encoding.ASCII).Trim();
                                SymbolRec s = data.Symbols.Values.FirstOrDefault(x => x.ExchID == nExchID && x.Code == sCode);
                                if (s == null)
                                    continue;
                                QuoteState q = new QuoteState(s);
                                lock (m_Refs)
                                    m_Refs[s.ID] = q;
                                SendQuote(q, true);
                            }
                        }
                        break;
                    case ReqType.RT_UnRefQuote2:
                        {
                            Int(p, ref nPos);
                            int nCount = Int(p, ref nPos);
                            for (int i = 0; i < nCount; i++)
                            {
                                int nExchID = Int(p, ref nPos);
                                Int(p, ref nPos);
                                string sCode = Str(p, ref nPos, SymbolIDLength, Encoding.ASCII).Trim();
                                lock (m_Refs)
                                {
                                    foreach (string sKey in m_Refs.Where(kv => kv.Value.Symbol.ExchID == nExchID && kv.Value.Symbol.Code == sCode).Select(kv => kv.Key).ToList())
                                        m_Refs.Remove(sKey);
                                }
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// "id:name:reserved:group,subgroup;..." per symbol, '#'-joined, then the
            /// "groupID:name" pairs of every group named, '#'-joined.
            /// </summary>
            private void SendSymbolGroups(int nReq, List<SymbolRec> found)
            {
                EngineData data = m_Server.m_Data;
                List<string> records = new List<string>();
                Dictionary<string, string> names = new Dictionary<string, string>();
                foreach (SymbolRec s in found)
                {
                    List<string> pairs = new List<string>();
                    foreach (GroupRec leaf in data.AllGroups().Where(g => g.Symbols.Contains(s.ID, StringComparer.OrdinalIgnoreCase)))
                    {
                        GroupRec top = leaf;
                        while (top.Parent != null && top.Parent.Parent != null)
                            top = top.Parent;
                        pairs.Add(top.ID + "," + leaf.ID);
                        names[top.ID] = top.Name;
                        names[leaf.ID] = leaf.Name;
                    }
                    records.Add(string.Format("{0}:{1}::{2}", s.ID, s.Name, string.Join(";", pairs)));
                }
                records.Add(string.Join("#", names.Select(kv => kv.Key + ":" + kv.Value)));
                byte[] body = Encoding.Default.GetBytes(string.Join("#", records));
                SendSymbolData(nReq, BitConverter.GetBytes(found.Count), BitConverter.GetBytes(names.Count), BitConverter.GetBytes((uint)body.Length), body);
            }

            private void SendHistory(byte[] p, int nPos)
            {
                nPos += 3;  // three flags
                int nReq = Int(p, ref nPos);
                Int(p, ref nPos);
                string sID = Str(p, ref nPos, 19, Encoding.ASCII).Trim();
                Int(p, ref nPos);
                int nFreq = Int(p, ref nPos);
                int nSD = Int(p, ref nPos);
                int nED = Int(p, ref nPos);
                SymbolRec s;
                List<BarRec> bars = m_Server.m_Data.Symbols.TryGetValue(sID, out s)
                    ? s.Bars.Where(b => b.Date >= nSD && b.Date <= nED).ToList() : new List<BarRec>();
                HistHeader_DWM header = new HistHeader_DWM { sID = sID, nFreq = nFreq, nDP = s != null ? s.DP : 0, RecordCount = bars.Count };
                List<byte> body = new List<byte>(NetworkUtil.Serialize(header));
                foreach (BarRec b in bars)
                    body.AddRange(NetworkUtil.Serialize(new HistRecord_DWM { nDate = b.Date, lOpen = b.Open, lHigh = b.High, lLow = b.Low, lClose = b.Close, lVolume = b.Volume }));
                Send(RespKDataDWM, BitConverter.GetBytes(nReq), body.ToArray());
            }

            /// <summary>Each tick steps every referenced symbol to its next trade from the data file.</summary>
            private void OnQuoteTimer(object state)
            {
                List<QuoteState> refs;
                lock (m_Refs)
                    refs = m_Refs.Values.ToList();
                try
                {
                    foreach (QuoteState q in refs)
                    {
                        if (q.Next())
                            SendQuote(q, false);
                    }
                }
                catch (Exception)
                {
                    // Client gone; the read loop ends the session.
                }
            }

            /// <summary>A merged quote header: "field 0x06 value" items split by 0x05.</summary>
            private void SendQuote(QuoteState q, bool bFull)
            {
                SymbolRec s = q.Symbol;
                List<string> items = new List<string>();
                if (bFull)
                {
                    items.Add("2\x06" + s.Name);
                    items.Add("6\x06" + s.PreClose);
                    items.Add("7\x06" + s.Open);
                }
                items.Add("47\x06" + DateTime.Now.ToString("HHmmss"));
                items.Add("48\x06" + q.Price);
                items.Add("8\x06" + q.High);
                items.Add("9\x06" + q.Low);
                items.Add("51\x06" + q.Volume);
                items.Add("52\x06" + q.TotalVolume);
                byte[] id = new byte[SymbolIDLength];
                Encoding.ASCII.GetBytes(s.Code, 0, Math.Min(s.Code.Length, SymbolIDLength), id, 0);
                Send(RespRTNotify,
                    BitConverter.GetBytes(NotifyRTMergeTickFrame),
                    BitConverter.GetBytes(true),
                    BitConverter.GetBytes(s.ExchID),
                    BitConverter.GetBytes(s.Type),
                    id,
                    BitConverter.GetBytes(false),
                    Encoding.Default.GetBytes(string.Join("\x05", items)));
            }

            static int Int(byte[] p, ref int nPos)
            {
                int n = BitConverter.ToInt32(p, nPos);
                nPos += 4;
                return n;
            }

            static string Str(byte[] p, ref int nPos, int nLen, Encoding enc)
            {
                string s = enc.GetString(p, nPos, nLen);
                nPos += nLen;
                return s;
            }
        }

        /// <summary>Quote of one referenced symbol, moved along its trade list.</summary>
        class QuoteState
        {
            public readonly SymbolRec Symbol;
            private int m_nTrade = -1;
            public int Price, High, Low, Volume, TotalVolume;

            public QuoteState(SymbolRec s)
            {
                Symbol = s;
                Price = High = Low = s.Open;
                Next();
            }

            public bool Next()
            {
                if (Symbol.Trades.Count == 0)
                    return false;
                m_nTrade = (m_nTrade + 1) % Symbol.Trades.Count;
                Price = Symbol.Trades[m_nTrade][0];
                Volume = Symbol.Trades[m_nTrade][1];
                TotalVolume += Volume;
                High = Math.Max(High, Price);
                Low = Math.Min(Low, Price);
                return true;
            }
        }
    }
}
