// Stand-in for the data engine's symbol, group, macro-industry, history and quote data: read from
// a small XML file (EngineData.xml beside the program, or the file named by DAQENGINE_DATA).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DAQEngineStub
{
    class ExchRec { public int ID; public string Code; public string Name; }

    class GroupRec
    {
        public string ID; public int Type; public string Name;
        public GroupRec Parent;
        public List<GroupRec> Children = new List<GroupRec>();
        public List<string> Symbols = new List<string>();

        /// <summary>Symbols of this group and every group under it.</summary>
        public IEnumerable<string> AllSymbols()
        {
            return Symbols.Concat(Children.SelectMany(c => c.AllSymbols()));
        }
    }

    class BarRec { public int Date, Open, High, Low, Close, Volume; }

    class SymbolRec
    {
        public string ID; public string Name; public int Type; public int ExchID; public int DP;
        public int PreClose, Open;
        public List<int[]> Trades = new List<int[]>();   // price, volume
        public List<BarRec> Bars = new List<BarRec>();
        public string Code { get { return ID.Substring(0, ID.LastIndexOf('.')); } }
        public string ExchCode { get { return ID.Substring(ID.LastIndexOf('.') + 1); } }
    }

    class MacroRec { public string Area, Country, Group, SubGroup; public List<string> Items = new List<string>(); }

    class EngineData
    {
        public List<ExchRec> Exchanges = new List<ExchRec>();
        public List<GroupRec> RootGroups = new List<GroupRec>();
        public Dictionary<string, SymbolRec> Symbols = new Dictionary<string, SymbolRec>(StringComparer.OrdinalIgnoreCase);
        public List<MacroRec> Macro = new List<MacroRec>();

        public static EngineData Load(string sFile)
        {
            EngineData data = new EngineData();
            XElement root = XDocument.Load(sFile).Root;
            foreach (XElement x in root.Elements("Exch"))
                data.Exchanges.Add(new ExchRec { ID = (int)x.Attribute("ID"), Code = (string)x.Attribute("Code"), Name = (string)x.Attribute("Name") });
            foreach (XElement x in root.Elements("Group"))
                data.RootGroups.Add(LoadGroup(x, null));
            foreach (XElement x in root.Elements("Symbol"))
            {
                SymbolRec s = new SymbolRec
                {
                    ID = (string)x.Attribute("ID"), Name = (string)x.Attribute("Name"),
                    Type = (int)x.Attribute("Type"), DP = (int)x.Attribute("DP"),
                    PreClose = (int)x.Attribute("PreClose"), Open = (int)x.Attribute("Open"),
                };
                ExchRec exch = data.Exchanges.FirstOrDefault(e => e.Code == s.ExchCode);
                s.ExchID = exch != null ? exch.ID : 0;
                foreach (string sTrade in ((string)x.Attribute("Trades") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] pv = sTrade.Split(':');
                    s.Trades.Add(new[] { int.Parse(pv[0]), int.Parse(pv[1]) });
                }
                foreach (XElement b in x.Elements("Bar"))
                    s.Bars.Add(new BarRec { Date = (int)b.Attribute("D"), Open = (int)b.Attribute("O"), High = (int)b.Attribute("H"), Low = (int)b.Attribute("L"), Close = (int)b.Attribute("C"), Volume = (int)b.Attribute("V") });
                data.Symbols[s.ID] = s;
            }
            foreach (XElement x in root.Elements("Macro"))
            {
                MacroRec m = new MacroRec { Area = (string)x.Attribute("Area"), Country = (string)x.Attribute("Country"), Group = (string)x.Attribute("Group"), SubGroup = (string)x.Attribute("SubGroup") };
                foreach (XElement i in x.Elements("Item"))
                {
                    m.Items.Add((string)i.Attribute("ID"));
                    m.Items.Add((string)i.Attribute("Name"));
                }
                data.Macro.Add(m);
            }
            return data;
        }

        static GroupRec LoadGroup(XElement x, GroupRec parent)
        {
            GroupRec g = new GroupRec { ID = (string)x.Attribute("ID"), Name = (string)x.Attribute("Name"), Parent = parent };
            g.Type = x.Attribute("Type") != null ? (int)x.Attribute("Type") : (parent != null ? parent.Type : 1);
            g.Symbols.AddRange(((string)x.Attribute("Symbols") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (XElement c in x.Elements("Group"))
                g.Children.Add(LoadGroup(c, g));
            return g;
        }

        public IEnumerable<GroupRec> AllGroups()
        {
            Stack<GroupRec> stack = new Stack<GroupRec>(RootGroups);
            while (stack.Count > 0)
            {
                GroupRec g = stack.Pop();
                yield return g;
                foreach (GroupRec c in g.Children)
                    stack.Push(c);
            }
        }

        public GroupRec FindGroup(string sID)
        {
            return AllGroups().FirstOrDefault(g => g.ID == sID);
        }

        /// <summary>
        /// Symbols of the given exchanges whose ID starts with the keyword (a keyword "CODE.EXCH"
        /// must match the whole ID) or whose name contains it.
        /// </summary>
        public List<SymbolRec> Search(IEnumerable<int> exchIDs, string sKeyword, int nMax)
        {
            HashSet<int> exch = new HashSet<int>(exchIDs);
            bool bFull = sKeyword.Contains(".");
            return Symbols.Values
                .Where(s => exch.Count == 0 || exch.Contains(s.ExchID))
                .Where(s => bFull ? string.Equals(s.ID, sKeyword, StringComparison.OrdinalIgnoreCase)
                                  : s.ID.StartsWith(sKeyword, StringComparison.OrdinalIgnoreCase) || s.Name.Contains(sKeyword))
                .OrderBy(s => s.ID, StringComparer.Ordinal)
                .Take(nMax > 0 ? nMax : int.MaxValue)
                .ToList();
        }

        /// <summary>
        /// One level of the macro-industry tree: areas, countries of an area, groups of a
        /// country, sub groups of a group, and for all four the items as "code;name" pairs.
        /// </summary>
        public List<string> MacroLevel(string sArea, string sCountry, string sGroup, string sSubGroup)
        {
            IEnumerable<MacroRec> q = Macro;
            if (sArea == "") return q.Select(m => m.Area).Distinct().ToList();
            q = q.Where(m => m.Area == sArea);
            if (sCountry == "") return q.Select(m => m.Country).Distinct().ToList();
            q = q.Where(m => m.Country == sCountry);
            if (sGroup == "") return q.Select(m => m.Group).Distinct().ToList();
            q = q.Where(m => m.Group == sGroup);
            if (sSubGroup == "") return q.Select(m => m.SubGroup).Distinct().ToList();
            return q.Where(m => m.SubGroup == sSubGroup).SelectMany(m => m.Items).ToList();
        }
    }
}
