using System;
using System.Collections.Generic;
using BrideMex.Common.Enums;
using BrideMex.Common.ExportImport;

namespace BrideMex.Interface.Util
{
    public delegate void FilterStockResultBackEvent(int result, string symbols, string message);

    public delegate void SymbolGroupContentChangeEvent(SymbolGroupType type);

    public delegate void SymbolGroupChangeEvent();

    public delegate void FilterStockChangeEvent(FILTERSTOCK_CHANGE_ACTION act, string id);

    /// <summary>
    /// The host's symbol lists and stock screens: names, members, screen results, import/export.
    /// </summary>
    public interface IXQSymbolGroupUtil
    {
        event SymbolGroupContentChangeEvent SymbolGroupContentChange;

        event SymbolGroupChangeEvent SymbolGroupChange;

        event FilterStockChangeEvent FilterStockChange;

        string FormatStockNameAT(string symbolID);

        /// <summary>
        /// names is an out parameter listed first, unlike the other methods here.
        /// </summary>
        void FormatStockNameListAT(out List<string> names, string symbols, bool withID);

        string GenGroupSymbolShowName(SymbolGroupType type, string groupID);

        /// <summary>
        /// symbols is returned as one string, not as a list.
        /// </summary>
        bool GetSymbolIDsByGroupID(string groupID, out string symbols, SymbolGroupType type);

        int FilterInvalidateSymbols(string symbols, out string validSymbols, TradeAccountType tradeType);

        int CheckTradeSymbolID(string symbols, out Dictionary<string, string> tradeIDs);

        /// <summary>
        /// Pair this with UnRefFilterStockResult using the same strategyID and groupID.
        /// </summary>
        int RefFilterStockResult(string strategyID, string groupID, FilterStockResultBackEvent callback);

        void UnRefFilterStockResult(string strategyID, string groupID);

        bool GetFilterStockLastResult(string groupID, out string symbols, out string updateTime);

        void AddSymbolList(string groupID, string name, string symbols);

        bool ExportSymbolList(string filePath, List<string> symbolListIDs);

        void ExportStrategyWithScript(List<string> filterStockIDs, XSTradeStrategyExportSetting setting);

        /// <summary>
        /// result and scripts are passed by ref, so pass initialised values. Results may be added
        /// to the caller's list.
        /// </summary>
        void ImportStrategyWithScript(string dstxPath, ref List<XQFilterStockImportResult> result, ref string scripts);

        bool DoInvokeSelectStrategyDlg(IntPtr hwnd, string initial, out string selected);

        bool DoInvokeSymbolListDlg(IntPtr hwnd, string title, string initial, out string selected);

        /// <summary>
        /// selectedGroup is passed by ref, so it carries the initial selection in and the chosen
        /// one out.
        /// </summary>
        bool DoInvokeSymbolSetMultiSelectDlg(IntPtr hwnd, ref List<Tuple<SymbolGroupType, string>> selectedGroup);
    }
}
