using System;
using System.Text;
using System.Collections.Generic;

using BrideVo.Common;
using BrideVo.Script;


using XQScriptParser;

namespace XQScriptTranslator
{
    /// <summary>
    /// 用于翻译公式的类，将XS脚本转换为C++脚本
    /// </summary>
    public class BaseTranslator : IELTranslator
    {
        /// <summary>
        /// State for translating one script. Init must run before any Add or Compose call, because
        /// every builder and list is created there.
        /// </summary>
        protected CodeTemplate m_Template;			// Code Template
        protected string m_sScriptGuid;				// Script's Guid
        protected string m_sScriptName;				// Script's Name
        protected string m_sRetType;				// Script's Return Type
        /// <summary>
        /// Index counters start at 1 in Init. m_nCurrTextIdx is not reset there and starts at 0.
        /// </summary>
        protected int m_nCurrFuncIdx;				// the index of function call
        protected int m_nCurrExprIdx;				// the index of expression
        protected int m_nCurrPrintIdx;				// the index of Print
        protected int m_nCurrTextIdx;               // the index of Text
        protected List<string> m_listTAField;		// Technical Analysis Field
        protected List<string> m_listFilterField;	// Financial statement index
        protected string m_sXS;						// Script Context

        protected StringBuilder m_builderCPPConstructor;	// Constructor .cpp code
        protected StringBuilder m_builderCPPDestructor;		// Destructor .cpp code
        protected StringBuilder m_builderCPPArgInit;			// Argument Init .cpp code
        protected StringBuilder m_builderCPPEvalInit;			// Evaluate Init .cpp code
        protected StringBuilder m_builderCPPPreEvalBar;			// PreEvaluateBar .cpp code
        protected StringBuilder m_builderCPPEvalBar;			// EvaluateBar .cpp code
        protected StringBuilder m_builderCPPEvalBar_Catch;      // EvaluateBar catch segment code
        protected StringBuilder m_builderCPPEvalEnd;			// EvaluateEnd .cpp code
        protected StringBuilder m_builderCPPTAField;			// TA Field .cpp code
        protected StringBuilder m_builderCPPFilterField;		// Filter Field .cpp code
        protected StringBuilder m_builderCPPSymbol;				// Symbol .cpp code
        protected StringBuilder m_builderCPPMemberFunc;			// .cpp code
        protected StringBuilder m_builderHMember;			// .h code
        protected StringBuilder m_builderNamespace;			// Namespace .h code

        protected bool m_bGetExtSvcField;			            // Get Security Field ExtSvc flag
        protected bool m_bGetExtSvcFilterField;		            // Get Filter Field ExtSvc flag
        protected bool m_bGetExtSvcPlot;			            // Get Plot ExtSvc flag
        protected bool m_bGetExtSvcLoop;			            // Loop ExtSvc flag
        protected bool m_bGetExtSvcRank;			            // Rank ExtSvc flag

        protected GlobalConfig m_config;
        protected StringBuilder m_builderCPPInitFncNULL;
        protected bool m_IsDebugMode;
        /// <summary>
        /// Track debugger must at a different position, so use this to decision that have used not identical line.
        /// </summary>
        protected int m_BreakPointLine;

        protected StringBuilder m_builderCPPSymbolGroupField;   // Symbol group field .cpp code
        protected Dictionary<string, List<string>> m_mapVarGroupField;  // symbol group variable -> its fields
        protected Dictionary<string, List<string>> m_mapVarGroupSymbolGroup; // symbol group variable -> its symbol groups
        protected StringBuilder m_builderLocalRankHeader;       // local rank .h code
        protected StringBuilder m_builderLocalRankCPP;          // local rank .cpp code
        protected int m_nLocalRankCount;                        // number of local ranks
        protected int m_MaxFunctionInputCount;                  // most inputs a function takes

        protected BaseTranslator(GlobalConfig config)
        {
            m_config = config;
        }

        public virtual GlobalConfig Config
        {
            get { return m_config; }
        }

        /// <summary>
        /// 代码类型
        /// </summary>
        public virtual BrideVo.Script.ScriptType Type
        {
            get { throw new Exception("Derived class should implement."); }
        }

        /// <summary>
        /// Generated class name.
        /// </summary>
        public virtual string ClassName
        {
            // For example a GUID "abc" gives class "Cabc".
            get { return "C" + m_sScriptGuid; }
        }

        public virtual string UniformResourceIdentifier { get; protected set; }

        public Dictionary<string, Tuple<string, bool>> VarMap { get; set; }

        public Dictionary<string, VarInfo> ExternalInputMap { get; set; }

        //////////////////////////////////////////////////////////////////////////
        // Initialize
        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Initialize the translator.
        /// </summary>
        /// <param name="sScriptName"></param>
        /// <param name="sRetType"></param>
        /// <param name="sGUID"></param>
        /// <param name="sXS"></param>
        /// <param name="sHash"></param>
        public virtual void Init(string sScriptName, string sRetType, string sGUID, string sXS, string sHash, bool IsDebug)
        {
            m_Template = new CodeTemplate();
            m_Template.Init();

            m_sScriptGuid = sGUID;
            m_sScriptName = sScriptName;
            UniformResourceIdentifier = sHash;
            m_sRetType = sRetType;
            m_sXS = sXS;

            m_builderCPPConstructor = new StringBuilder();
            m_builderCPPDestructor = new StringBuilder();
            m_builderCPPArgInit = new StringBuilder();
            m_builderCPPEvalInit = new StringBuilder();
            m_builderCPPPreEvalBar = new StringBuilder();
            m_builderCPPEvalBar = new StringBuilder();
            m_builderCPPEvalBar_Catch = new StringBuilder();
            m_builderCPPEvalEnd = new StringBuilder();
            m_builderCPPTAField = new StringBuilder();
            m_builderCPPFilterField = new StringBuilder();
            m_builderCPPSymbol = new StringBuilder();
            m_builderCPPMemberFunc = new StringBuilder();
            m_builderHMember = new StringBuilder();
            m_builderNamespace = new StringBuilder();

            m_listTAField = new List<string>();
            m_listFilterField = new List<string>();

            // Counters are reset for each script, so generated names restart at 1 in each
            // translator.
            m_nCurrExprIdx = 1;
            m_nCurrFuncIdx = 1;
            m_nCurrPrintIdx = 1;

            m_bGetExtSvcField = false;
            m_bGetExtSvcFilterField = false;
            m_builderCPPInitFncNULL = new StringBuilder();

            m_IsDebugMode = IsDebug;
            m_BreakPointLine = 0;
        }

        //////////////////////////////////////////////////////////////////////////
        // Code
        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Add statement supporting class members declaration.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddHMemberStatement(string sStatement)
        {
            m_builderHMember.Append("\t\t\t").Append(sStatement).Append("\r\n");
        }

        /// <summary>
        /// Add statement supporting class methods declaration.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddHMemberFunctionStatement(string sStatement)
        {
            m_builderHMember.Append("\t\t\t").Append(sStatement).Append("\r\n");
        }

        /// <summary>
        /// Add statement supporting class methods define.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddCPPMemberFunctionStatement(string sStatement)
        {
            m_builderCPPMemberFunc.Append(sStatement).Append("\r\n");
        }

        /// <summary>
        /// Add statement supporting constructor define.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddCPPConstructorStatement(string sStatement)
        {
            m_builderCPPConstructor.Append('\t').Append(sStatement).Append("\r\n");
        }

        /// <summary>
        /// Add statement supporting destructor define.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddCPPDestructorStatement(string sStatement)
        {
            m_builderCPPDestructor.Append('\t').Append(sStatement).Append("\r\n");
        }

        /// <summary>
        /// Add statement supporting initializing param define.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddCPPArgInitStatement(string sStatement)
        {
            m_builderCPPArgInit.Append('\t').Append(sStatement).Append("\r\n");
        }

        /// <summary>
        /// Add statement supporting initializing param define, ahead of those already added.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddCPPArgInitStatementAtBeginning(string sStatement)
        {
            m_builderCPPArgInit.Insert(0, "\t" + sStatement + "\r\n");
        }

        /// <summary>
        /// Add statement supporting initializing class member varible define.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddCPPEvalInitStatement(string sStatement)
        {
            m_builderCPPEvalInit.Append('\t').Append(sStatement).Append("\r\n");
        }

        /// <summary>
        /// Add statement supporting pre-evaluate define.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddCPPPreEvalBarStatement(string sStatement)
        {
            m_builderCPPPreEvalBar.Append("\t\t").Append(sStatement).Append("\r\n");
        }

        /// <summary>
        /// Add statement supporting evaluate define.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddCPPEvalBarStatement(string sStatement)
        {
            m_builderCPPEvalBar.Append("\t\t").Append(sStatement).Append("\r\n");
        }

        /// <summary>
        /// Add statement supporting evaluate bar of catch segment define.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddCppEvalBarStatement_Catch(string sStatement)
        {
            m_builderCPPEvalBar_Catch.Append("\t\t").Append(sStatement).Append("\r\n");
        }

        /// <summary>
        /// Add statement supporting evaluate finish define.
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddCPPEvalEndStatement(string sStatement)
        {
            m_builderCPPEvalEnd.Append('\t').Append(sStatement).Append("\r\n");
        }

        //////////////////////////////////////////////////////////////////////////
        // About Field
        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Add TA field
        /// </summary>
        /// <param name="nXQField"></param>
        public void AddTAField(int nXQField, int nFreq, string strSymbolID = null)
        {
            string sField = string.Empty;

            // The entry key is "field,freq;", for example 5 and 2 give "5,2;". A symbol adds a
            // prefix, as in "2330,5,2;". A repeated key is skipped, keeping the order of first
            // use.
            sField = string.Format("{0},{1};", nXQField, nFreq);


            if (strSymbolID != null)
            {
                sField = strSymbolID + "," + sField;
            }

            if (!m_listTAField.Contains(sField))
            {
                m_listTAField.Add(sField);
                m_builderCPPTAField.Append(sField);
            }
        }

        /// <summary>
        /// Add TA field
        /// </summary>
        /// <param name="nXQField"></param>
        public void AddTAField(int nXQField, string sParam, int nFreq, string strSymbolID = null)
        {
            string sField = string.Empty;

            // Parameterised form "field^param,freq;", for example "5^10,2;".
            sField = string.Format("{0}^{1},{2};", nXQField, sParam, nFreq);


            if (strSymbolID != null)
            {
                sField = strSymbolID + "," + sField;
            }

            if (!m_listTAField.Contains(sField))
            {
                m_listTAField.Add(sField);
                m_builderCPPTAField.Append(sField);
            }
        }

        /// <summary>
        /// Add Filter field
        /// </summary>
        /// <param name="nXQField"></param>
        public void AddFilterField(int nXQField, int nFreq, string strSymbolID = null)
        {
            string sField = string.Empty;

            sField = string.Format("{0},{1};", nXQField, nFreq);

            if (strSymbolID != null)
            {
                sField = strSymbolID + "," + sField;
            }

            if (!m_listFilterField.Contains(sField))
            {
                m_listFilterField.Add(sField);
                m_builderCPPFilterField.Append(sField);
            }
        }

        /// <summary>
        /// Add Filter field
        /// </summary>
        /// <param name="nXQField"></param>
        public void AddFilterField(int nXQField, int nFreq, string sParam, string strSymbolID = null)
        {
            string sField = string.Empty;

            // Here the parameter follows the frequency, as in "5,2^10;", which is the reverse of
            // the TA form.
            sField = string.Format("{0},{1}^{2};", nXQField, nFreq, sParam);

            if (strSymbolID != null)
            {
                sField = strSymbolID + "," + sField;
            }

            if (!m_listFilterField.Contains(sField))
            {
                m_listFilterField.Add(sField);
                m_builderCPPFilterField.Append(sField);
            }
        }

        public void AddTAField(string strSymbolID, int nXQField, int nFreq, string sParam)
        {
            if (string.IsNullOrEmpty(sParam))
                AddTAField(nXQField, nFreq, strSymbolID);
            else
                AddTAField(nXQField, sParam, nFreq, strSymbolID);
        }

        public void AddFilterField(string strSymbolID, int nXQField, int nFreq, string sParam)
        {
            if (string.IsNullOrEmpty(sParam))
                AddFilterField(nXQField, nFreq, strSymbolID);
            else
                AddFilterField(nXQField, nFreq, sParam, strSymbolID);
        }

        //////////////////////////////////////////////////////////////////////////
        // Symbol Group
        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Keeps the symbol groups each symbol group variable stands for.
        /// </summary>
        public void AddAllSymbolGroup(Dictionary<string, List<string>> mapVarGroupSymbolGroup)
        {
            m_mapVarGroupSymbolGroup = mapVarGroupSymbolGroup;
        }

        /// <summary>
        /// Add a field read for every symbol of a symbol group variable, in the TA form "field,freq"
        /// or "field^param,freq"; a repeated field is skipped.
        /// </summary>
        public void AddSymbolGroupField(string varname, int nXQField, int nFreq, string sParam = "")
        {
            if (m_mapVarGroupField == null)
                m_mapVarGroupField = new Dictionary<string, List<string>>();
            string sField = string.IsNullOrEmpty(sParam) ? string.Format("{0},{1}", nXQField, nFreq) : string.Format("{0}^{1},{2}", nXQField, sParam, nFreq);
            if (!m_mapVarGroupField.TryGetValue(varname, out var fields))
                m_mapVarGroupField[varname] = fields = new List<string>();
            if (!fields.Contains(sField))
                fields.Add(sField);
        }

        /// <summary>
        /// Joins the symbol group fields as "group,field,freq;..." for each symbol group of each
        /// variable (the variable's own name where no symbol group was given for it).
        /// </summary>
        public string CombineSymbolGroupField()
        {
            m_builderCPPSymbolGroupField = new StringBuilder();
            if (m_mapVarGroupField == null)
                return string.Empty;
            foreach (var pair in m_mapVarGroupField)
            {
                List<string> groups = null;
                if (m_mapVarGroupSymbolGroup == null || !m_mapVarGroupSymbolGroup.TryGetValue(pair.Key, out groups))
                    groups = new List<string> { pair.Key };
                foreach (string group in groups)
                    foreach (string field in pair.Value)
                        m_builderCPPSymbolGroupField.Append(group).Append(',').Append(field).Append(';');
            }
            return m_builderCPPSymbolGroupField.ToString().TrimEnd(';');
        }

        /// <summary>
        /// AddCPPInitFncNULLStatement
        /// </summary>
        /// <param name="sStatement"></param>
        public void AddCPPInitFncNULL(string sStatement)
        {
            // Appended without a tab or line break, so callers must supply their own formatting.
            m_builderCPPInitFncNULL.Append(sStatement);
        }

        //////////////////////////////////////////////////////////////////////////
        // Quote Symbol
        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Add Subcribe Quote Symbol
        /// </summary>
        /// <param name="nXQField"></param>
        public virtual void AddSubcribeQuoteSymbol(int nXQField)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// Add Subcribe Quote Symbol
        /// </summary>
        /// <param name="strSymbolID"></param>
        /// <param name="nXQField"></param>
        public virtual void AddSubcribeQuoteSymbol(string strSymbolID, int nXQField)
        {
            throw new Exception("Derived class should implement.");
        }
        /// <summary>
        /// Get Function Call Index
        /// </summary>
        public int GetCurrentFuncCallIndex(bool bIncrement)
        {
            if (!bIncrement)
            {
                return m_nCurrFuncIdx;
            }
            else
            {
                // Post-increment: returns the current index and then advances it, so the first
                // call with true gives 1 and the next gives 2.
                return m_nCurrFuncIdx++;
            }
        }

        /// <summary>
        /// Get Expression Index
        /// </summary>
        /// <param name="bIncrement"></param>
        /// <returns></returns>
        public int GetCurrentExpressionIndex(bool bIncrement)
        {
            if (!bIncrement)
            {
                return m_nCurrExprIdx;
            }
            else
            {
                return m_nCurrExprIdx++;
            }
        }

        /// <summary>
        /// Get current plot data index
        /// </summary>
        /// <returns></returns>
        public virtual int GetCurrentPlotDataIndex(bool bIncrement)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// Get Current Print Index
        /// </summary>
        /// <param name="bIncrement"></param>
        /// <returns></returns>
        public int GetCurrentPrintIndex(bool bIncrement)
        {
            if (!bIncrement)
            {
                return m_nCurrPrintIdx;
            }
            else
            {
                return m_nCurrPrintIdx++;
            }
        }

        /// <summary>
        /// GetCurrentTextIndex
        /// </summary>
        /// <param name="bIncrement"></param>
        /// <returns></returns>
        public int GetCurrentTextIndex(bool bIncrement)
        {
            if (!bIncrement)
            {
                return m_nCurrTextIdx;
            }
            else
            {
                return m_nCurrTextIdx++;
            }
        }

        /// <summary>
        /// Get Plot Name
        /// </summary>
        /// <returns></returns>
        public virtual string GetPlotName(int nIndex)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// Set Plot Name
        /// </summary>
        /// <param name="strPlotName"></param>
        public virtual void SetPlotName(int nIndex, string strPlotName)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// Set VirtualPlotName
        /// </summary>
        /// <param name="nIndex"></param>
        /// <param name="strPlotName"></param>
        public virtual void SetVirtualPlotName(int nIndex, string strPlotName)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// GetVirtualPlotName
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        public virtual string GetVirtualPlotName(int nIndex)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// TranslateToRealPlotName
        /// </summary>
        /// <param name="nIndex"></param>
        public virtual void TranslateToRealPlotName(int nIndex)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// SetOutputName
        /// </summary>
        /// <param name="nNum"></param> 
        /// <param name="strName"></param>
        /// <param name="nLineNum"></param>
        /// <param name="nLinePos"></param>
        /// <param name="strReplace"></param>
        /// <param name="strTab"></param>
        public virtual void SetOutputName(int nNum, string strName, int nLineNum, int nLinePos, string strReplace, string strTab)
        {
            throw new Exception("Derived class should implement.");
        }

        public void SetOutputName(int nNum, string strName, Antlr.ELNodeInfo info, string strReplace, string strTab)
        {
            SetOutputName(nNum, strName, info.LineNumber, info.LinePosition, strReplace, strTab);
        }

        public void SetOutputField(int nNum, string strValue, int nPrecision, string strName, string nOrder, string strReplace, string strTab, Antlr.ELNodeInfo info)
        {
            SetOutputField(nNum, strValue, nPrecision, strName, nOrder, strReplace, strTab, info.LineNumber, info.LinePosition);
        }

        /// <summary>
        /// OutputField
        /// </summary>
        /// <param name="strValue"></param>
        /// <param name="nNum"></param>
        /// <param name="nPrecision"></param>
        public virtual void SetOutputField(int nNum, string strValue, int nPrecision, string strName, string nOrder, string strReplace, string strTab, int nLineNum, int nLinePos)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// GenerateReplacement_SetOutputName
        /// </summary>
        /// <param name="nNum"></param>
        /// <returns></returns>
        public virtual string GenerateReplacement_SetOutputName(int nNum)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// GenerateReplacement_OutputField
        /// </summary>
        /// <param name="nNum"></param>
        /// <returns></returns>
        public virtual string GenerateReplacement_OutputField(int nNum)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// Is Get PlotExtSvc
        /// </summary>
        public virtual bool IsGetExtSvcPlot
        {
            get
            {
                throw new Exception("Derived class should implement.");
            }
            set
            {
                throw new Exception("Derived class should implement.");
            }
        }

        /// <summary>
        /// Is Get Security ExtSvc
        /// </summary>
        public virtual bool IsGetExtSvcField
        {
            get
            {
                return m_bGetExtSvcField;
            }
            set
            {
                m_bGetExtSvcField = value;
            }
        }

        /// <summary>
        /// Is Get Filter Field ExtSvc
        /// </summary>
        public virtual bool IsGetExtSvcFilterField
        {
            get
            {
                return m_bGetExtSvcFilterField;
            }
            set
            {
                m_bGetExtSvcFilterField = value;
            }
        }

        /// <summary>
        /// Is Get ExtSvc Loop
        /// </summary>
        public virtual bool IsGetExtSvcLoop
        {
            get
            {
                return m_bGetExtSvcLoop;
            }
            set
            {
                m_bGetExtSvcLoop = value;
            }
        }

        /// <summary>
        /// Is Get ExtSvc Rank
        /// </summary>
        public virtual bool IsGetExtSvcRank
        {
            get
            {
                return m_bGetExtSvcRank;
            }
            set
            {
                m_bGetExtSvcRank = value;
            }
        }

        public virtual bool IsUsedGetSymbolInfo { get; set; }

        public bool IsDebugMode
        {
            get { return m_IsDebugMode; }
            private set { m_IsDebugMode = value; }
        }

        /// <summary>
        /// Compose .cpp file content.
        /// </summary>
        /// <returns></returns>
        public virtual string ComposeCPP(bool bPreset)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// Compose header file content.
        /// </summary>
        /// <returns></returns>
        public virtual string ComposeH()
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// SetIsBackRefRetVal
        /// </summary>
        /// <param name="bBackRefRetVal"></param>
        public virtual void SetIsBackRefRetVal(bool bBackRefRetVal)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// 指定是否创建出图单位
        /// </summary>
        /// <param name="isNewPlot"></param>
        public virtual void SetNewPlot(bool isNewPlot)
        {
            throw new Exception("Derived class should implement.");
        }

        /// <summary>
        /// 增加出图单位所在行号
        /// </summary>
        /// <param name="num"></param>
        public virtual void AddPlotLineNumber(int num)
        {
            throw new Exception("Derived class should implement.");
        }

        public void SetPlotV2(bool isNewPlot)
        {
            SetNewPlot(isNewPlot);
        }

        public void AddPlotNumber(int num)
        {
            AddPlotLineNumber(num);
        }

        public void AddPlotV2Number(int num)
        {
            AddPlotLineNumber(num);
        }

        public void SetFunctionInputMaxCount(int maxCount)
        {
            m_MaxFunctionInputCount = maxCount;
        }

        public void AddLocalRankHeader(string strFunctionHeader)
        {
            m_builderLocalRankHeader.Append(strFunctionHeader).Append("\r\n");
        }

        public void AddLocalRankCPP(string strFunctionCPP)
        {
            m_builderLocalRankCPP.Append(strFunctionCPP).Append("\r\n");
        }

        public void AddLocalRankCount(int nCount)
        {
            m_nLocalRankCount += nCount;
        }

        /// <summary>
        /// Emits a breakpoint only when the line number goes up, so several statements on one line
        /// give one TryBreak. The emitted line is one more than the given line, as in line 4 giving
        /// TryBreak(5, pos).
        /// </summary>
        public virtual void SetTryBreak(int line, int position)
        {
            if (line > m_BreakPointLine)
            {
                m_BreakPointLine = line;
                AddCPPEvalBarStatement(string.Format("m_extSvcDebugger->TryBreak({0}, {1});", ++line, position));
            }
        }

        public void InitXSDebugger()
        {
            AddHMemberStatement("IScriptRuntimeExtSvcDebugger* m_extSvcDebugger;");
            // init m_extSvcDebugger
            System.Text.StringBuilder sb = new StringBuilder();
            sb.Append("\t\t").Append("m_extSvcDebugger = (IScriptRuntimeExtSvcDebugger*)GetCtx()->GetExtService(EXTSVCTYPE::$Debugger);").Append("\r\n");
            sb.Append("\t\t").Append("if(NULL == m_extSvcDebugger)").Append("\r\n");
            sb.Append("\t\t").Append("\tthrow std::exception(); // m_extSvcDebugger is null").Append("\r\n");
            // The debugger lookup is inserted at the front of argument init, so it runs before any
            // argument code that may use m_extSvcDebugger.
            m_builderCPPArgInit.Insert(0, sb.ToString());
        }
    }
}
