/*
 * Declares the contract between a parsed script tree and a code writer. An IELTree drives
 * generation by calling Translate with an IELTranslator, which gathers statement strings through
 * its Add methods into separate sections and returns assembled text from ComposeH and ComposeCPP.
 * Read-only properties give the tree the configuration, script type, class name and identifier.
 * Settable flags and counter methods let repeated calls share state across one translation.
 */
namespace BrideVo.Common
{
    using System;
    using System.Collections.Generic;

    using BrideVo.Script;

    /// <summary>
    /// VarInfo is a value type, so an entry read from ExternalInputMap is a copy; to change a flag,
    /// store the whole VarInfo back under its key.
    /// </summary>
    public struct VarInfo
    {
        public bool isInput;
        public bool isGroup;
    }

    public interface IELTree
    {
        void Translate(IELTranslator translator);
    }

    public interface IELTranslator
    {
        GlobalConfig Config { get; }

        ScriptType Type { get; }

        string ClassName { get; }

        string UniformResourceIdentifier { get; }

        Dictionary<string, Tuple<string, bool>> VarMap { get; set; }

        Dictionary<string, VarInfo> ExternalInputMap { get; set; }

        void Init(string sScriptName, string sRetType, string ScriptGuid, string sXS, string sHash, bool IsDebug);

        void AddHMemberStatement(string sStatement);

        void AddHMemberFunctionStatement(string sStatement);

        void AddCPPMemberFunctionStatement(string sStatement);

        void AddCPPConstructorStatement(string sStatement);

        void AddCPPDestructorStatement(string sStatement);

        void AddCPPArgInitStatement(string sStatement);

        void AddCPPArgInitStatementAtBeginning(string sStatement);

        void AddCPPEvalInitStatement(string sStatement);

        void AddCPPPreEvalBarStatement(string sStatement);

        void AddCPPEvalBarStatement(string sStatement);

        void AddCppEvalBarStatement_Catch(string sStatement);

        void AddCPPEvalEndStatement(string sStatement);

        void AddTAField(string strSymbolID, int nXQField, int nFreq, string sParam);

        void AddFilterField(string strSymbolID, int nXQField, int nFreq, string sParam);

        void AddAllSymbolGroup(Dictionary<string, List<string>> mapVarGroupSymbolGroup);

        /// <summary>
        /// sParam defaults to an empty string here, whereas AddTAField and AddFilterField require
        /// it.
        /// </summary>
        void AddSymbolGroupField(string varname, int nXQField, int nFreq, string sParam = "");

        string CombineSymbolGroupField();

        void AddCPPInitFncNULL(string sStatement);

        void AddSubcribeQuoteSymbol(int nXQField);

        /// <summary>
        /// Overload of the one above that also names the symbol ID.
        /// </summary>
        void AddSubcribeQuoteSymbol(string strSymbolID, int nXQField);

        /// <summary>
        /// Like GetCurrentTextIndex below, each of these takes a flag saying whether this call
        /// advances its counter.
        /// </summary>
        int GetCurrentFuncCallIndex(bool bIncrement);

        int GetCurrentExpressionIndex(bool bIncrement);

        int GetCurrentPlotDataIndex(bool bIncrement);

        int GetCurrentPrintIndex(bool bIncrement);

        /// <summary>
        /// Real and virtual plot names are each set and read by integer index, and
        /// TranslateToRealPlotName takes only that index.
        /// </summary>
        string GetPlotName(int nIndex);

        void SetPlotName(int nIndex, string strPlotName);

        void SetVirtualPlotName(int nIndex, string strPlotName);

        string GetVirtualPlotName(int nIndex);

        void TranslateToRealPlotName(int nIndex);

        /// <summary>
        /// Output names and fields are keyed by an output number, which is all the
        /// GenerateReplacement methods below take; nOrder here is passed as a string.
        /// </summary>
        void SetOutputName(int nNum, string strName, Antlr.ELNodeInfo info, string strReplace, string strTab);

        void SetOutputField(int nNum, string strValue, int nPrecision, string strName, string nOrder, string strReplace, string strTab, Antlr.ELNodeInfo info);

        string GenerateReplacement_SetOutputName(int nNum);

        string GenerateReplacement_OutputField(int nNum);

        bool IsGetExtSvcPlot { get; set; }

        bool IsGetExtSvcField { get; set; }

        bool IsGetExtSvcFilterField { get; set; }

        bool IsGetExtSvcLoop { get; set; }

        bool IsUsedGetSymbolInfo { get; set; }

        /// <summary>
        /// Both compose methods return one string; only ComposeCPP takes a flag.
        /// </summary>
        string ComposeCPP(bool bPreset);

        string ComposeH();

        void SetPlotV2(bool isNewPlot);

        void AddPlotNumber(int num);

        void AddPlotV2Number(int num);

        bool IsDebugMode { get; }

        void SetTryBreak(int line, int position);

        /// <summary>Whether the rank service members are already emitted for this script.</summary>
        bool IsGetExtSvcRank { get; set; }

        /// <summary>Index of the next text stream member (Text and Alert calls), advanced when asked.</summary>
        int GetCurrentTextIndex(bool bIncrement);

        void SetFunctionInputMaxCount(int maxCount);

        void AddLocalRankHeader(string strFunctionHeader);

        void AddLocalRankCPP(string strFunctionCPP);

        void AddLocalRankCount(int nCount);
    }
}
