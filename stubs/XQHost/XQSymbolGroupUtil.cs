// Stand-in for the native host program's symbol lists and stock screens (IXQSymbolGroupUtil):
// symbol names, the user's symbol groups and screen results, kept in memory; exported lists are
// written to and read from plain JSON files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrideMex.Common.Enums;
using BrideMex.Common.ExportImport;
using BrideMex.Interface.Util;
using Newtonsoft.Json;

namespace XQHost
{
    public class XQSymbolGroupUtil : IXQSymbolGroupUtil
    {
        private readonly Dictionary<string, string> _names = new Dictionary<string, string>();
        private readonly Dictionary<string, Tuple<string, string>> _groups = new Dictionary<string, Tuple<string, string>>();
        private readonly Dictionary<string, string> _screenResults = new Dictionary<string, string>();
        private readonly HashSet<string> _refScreens = new HashSet<string>();

        public event SymbolGroupContentChangeEvent SymbolGroupContentChange;

        public event SymbolGroupChangeEvent SymbolGroupChange;

        public event FilterStockChangeEvent FilterStockChange;

        /// <summary>A tradable symbol, e.g. "2330.TW" named "台積電".</summary>
        public void AddSymbol(string symbolID, string name) => _names[symbolID] = name;

        /// <summary>A symbol group: its name and comma-separated members.</summary>
        public void SetGroup(string groupID, string name, string symbols)
        {
            _groups[groupID] = Tuple.Create(name, symbols);
            SymbolGroupContentChange?.Invoke(SymbolGroupType.Group);
            SymbolGroupChange?.Invoke();
        }

        /// <summary>The current result of a stock screen.</summary>
        public void SetScreenResult(string screenID, string symbols)
        {
            _screenResults[screenID] = symbols;
            FilterStockChange?.Invoke(FILTERSTOCK_CHANGE_ACTION.UPDATE, screenID);
        }

        public string FormatStockNameAT(string symbolID) => _names.TryGetValue(symbolID, out var n) ? n : symbolID;

        public void FormatStockNameListAT(out List<string> names, string symbols, bool withID)
        {
            names = Split(symbols).Select(s => withID ? FormatStockNameAT(s) + "(" + s + ")" : FormatStockNameAT(s)).ToList();
        }

        public string GenGroupSymbolShowName(SymbolGroupType type, string groupID)
        {
            if (groupID != null && _groups.TryGetValue(groupID, out var g))
            {
                return g.Item1;
            }
            return groupID ?? string.Empty;
        }

        public bool GetSymbolIDsByGroupID(string groupID, out string symbols, SymbolGroupType type)
        {
            symbols = string.Empty;
            if (groupID != null && _groups.TryGetValue(groupID, out var g))
            {
                symbols = g.Item2;
                return true;
            }
            if (groupID != null && _screenResults.TryGetValue(groupID, out var r))
            {
                symbols = r;
                return true;
            }
            return false;
        }

        /// <summary>Keeps the symbols the host knows; returns how many were dropped.</summary>
        public int FilterInvalidateSymbols(string symbols, out string validSymbols, TradeAccountType tradeType)
        {
            var all = Split(symbols).ToList();
            var valid = all.Where(_names.ContainsKey).ToList();
            validSymbols = string.Join(",", valid);
            return all.Count - valid.Count;
        }

        /// <summary>Maps each symbol to the id it trades under: the symbol without its market suffix.</summary>
        public int CheckTradeSymbolID(string symbols, out Dictionary<string, string> tradeIDs)
        {
            tradeIDs = new Dictionary<string, string>();
            foreach (var s in Split(symbols).Distinct())
            {
                tradeIDs[s] = _names.ContainsKey(s) ? s.Split('.')[0] : string.Empty;
            }
            return tradeIDs.Count;
        }

        public int RefFilterStockResult(string strategyID, string groupID, FilterStockResultBackEvent callback)
        {
            if (groupID == null || !_screenResults.TryGetValue(groupID, out var symbols))
            {
                return 1;
            }
            _refScreens.Add(strategyID + "/" + groupID);
            System.Threading.Tasks.Task.Run(() => callback(0, symbols, string.Empty));
            return 0;
        }

        public void UnRefFilterStockResult(string strategyID, string groupID) => _refScreens.Remove(strategyID + "/" + groupID);

        public bool GetFilterStockLastResult(string groupID, out string symbols, out string updateTime)
        {
            updateTime = DateTime.Now.ToString("yyyyMMdd-HHmmss");
            return _screenResults.TryGetValue(groupID ?? string.Empty, out symbols);
        }

        public void AddSymbolList(string groupID, string name, string symbols) => SetGroup(groupID, name, symbols);

        public bool ExportSymbolList(string filePath, List<string> symbolListIDs)
        {
            var lists = symbolListIDs.Where(_groups.ContainsKey).ToDictionary(id => id, id => _groups[id]);
            File.WriteAllText(filePath, JsonConvert.SerializeObject(lists));
            return lists.Count > 0;
        }

        public void ExportStrategyWithScript(List<string> filterStockIDs, XSTradeStrategyExportSetting setting)
        {
            var screens = filterStockIDs.Where(_screenResults.ContainsKey).ToDictionary(id => id, id => _screenResults[id]);
            File.WriteAllText(setting.FilePath, JsonConvert.SerializeObject(screens));
        }

        public void ImportStrategyWithScript(string dstxPath, ref List<XQFilterStockImportResult> result, ref string scripts)
        {
            var screens = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(dstxPath)) ?? new Dictionary<string, string>();
            foreach (var s in screens)
            {
                _screenResults[s.Key] = s.Value;
                result.Add(new XQFilterStockImportResult { ID = s.Key, Name = s.Key, Result = "匯入成功" });
            }
        }

        public bool DoInvokeSelectStrategyDlg(IntPtr hwnd, string initial, out string selected)
        {
            selected = initial;
            return false;
        }

        public bool DoInvokeSymbolListDlg(IntPtr hwnd, string title, string initial, out string selected)
        {
            selected = initial;
            return false;
        }

        public bool DoInvokeSymbolSetMultiSelectDlg(IntPtr hwnd, ref List<Tuple<SymbolGroupType, string>> selectedGroup) => false;

        private static IEnumerable<string> Split(string symbols) =>
            (symbols ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());
    }
}
