/*
 * Generates the C++ source and header for a sensor script, whose per-bar numeric result lives in
 * the generated member _RetVal. Init seeds the base translator's code buffers with the _RetVal
 * declaration and its setup, reset, restore and zeroing steps. The tree walk then appends further
 * statements through the base class's Add methods. Plot, output-name, output-field and
 * back-reference requests are rejected with error E1030, while quote-symbol subscriptions are
 * collected as a deduplicated ";"-separated list. ComposeCPP and ComposeH then pour the collected
 * buffers into the code template's positional placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BrideVo.Script;
using XQScriptParser;

namespace XQScriptTranslator
{
    public class SensorTranslator : BaseTranslator
    {
        /// <summary>
        /// Quote-symbol entries seen so far. The same strings go into m_builderCPPSymbol in
        /// first-seen order, so this list only guards against repeats.
        /// </summary>
        private List<string> m_listQuoteSymbol;

        public SensorTranslator(BrideVo.Common.GlobalConfig config) : base(config)
        {            
        }

        public override BrideVo.Script.ScriptType Type
        {
            get
            {
                return BrideVo.Script.ScriptType.Sensor;
            }
        }

        /// <summary>
        /// base.Init must run first: it creates the buffers that the appends below write into,
        /// which replaces any buffers left from an earlier run.
        /// </summary>
        public override void Init(string sScriptName, string sRetType, string sGUID, string sXS, string sHash, bool IsDebug)
        {
            base.Init(sScriptName, sRetType, sGUID, sXS, sHash, IsDebug);

            m_bGetExtSvcPlot = false;

            // Init Members
            m_builderHMember.Append("\t\t\t").Append("NumericSimpleVar _RetVal;").Append("\r\n");

            // Init Constructor
            m_builderCPPConstructor.Append("\t").Append("_RetVal.SetScriptBase(this);").Append("\r\n");

            // Init Evaluate Init
            m_builderCPPEvalInit.Append("\t").Append("_RetVal.Reset();").Append("\r\n");

            // Init Evaluate PreBar
            m_builderCPPPreEvalBar.Append("\t\t").Append("_RetVal.Init(0);").Append("\r\n");
            m_builderCPPPreEvalBar.Append("\t\t").Append("_RetVal.Restore();").Append("\r\n");

            // Init Evaluate Bar
            m_builderCPPEvalBar.Append("\t\t").Append("_RetVal[0] = 0;").Append("\r\n");

            m_listQuoteSymbol = new List<string>();
        }

        /// <summary>
        /// Sensors have no plots. This override and the plot-name overrides below report E1030 with
        /// the rejected feature and the script type's culture name, instead of the base class's
        /// generic "Derived class should implement" exception.
        /// </summary>
        public override int GetCurrentPlotDataIndex(bool bIncrement)
        {
            throw new ELException("E1030", 0, 0, new object[] { "plot", Type.ToCultureName() });
        }

        public override string GetPlotName(int nIndex)
        {
            throw new ELException("E1030", 0, 0, new object[] { "plot", Type.ToCultureName() });
        }

        public override void SetPlotName(int nIndex, string strPlotName)
        {
            throw new ELException("E1030", 0, 0, new object[] { "plot", Type.ToCultureName() });
        }

        public override void SetVirtualPlotName(int nIndex, string strPlotName)
        {
            throw new ELException("E1030", 0, 0, new object[] { "plot", Type.ToCultureName() });
        }

        public override string GetVirtualPlotName(int nIndex)
        {
            throw new ELException("E1030", 0, 0, new object[] { "plot", Type.ToCultureName() });
        }

        public override void TranslateToRealPlotName(int nIndex)
        {
            throw new ELException("E1030", 0, 0, new object[] { "plot", Type.ToCultureName() });
        }

        public override void SetOutputName(int nNum, string strName, int nLineNum, int nLinePos, string strReplace, string strTab)
        {
            throw new ELException("E1030", 0, 0, new object[] { "SetOutputName", Type.ToCultureName() });
        }

        public override void SetOutputField(int nNum, string strValue, int nPrecision, string strName, string nOrder, string strReplace, string strTab, int nLineNum, int nLinePos)
        {
            throw new ELException("E1030", 0, 0, new object[] { "OutputField", Type.ToCultureName() });
        }

        public override string GenerateReplacement_SetOutputName(int nNum)
        {
            throw new ELException("E1030", 0, 0, new object[] { "SetOutputName", Type.ToCultureName() });
        }

        public override string GenerateReplacement_OutputField(int nNum)
        {
            throw new ELException("E1030", 0, 0, new object[] { "OutputField", Type.ToCultureName() });
        }

        public override bool IsGetExtSvcPlot
        {
            get
            {
                throw new ELException("E1030", 0, 0, new object[] { "plot", Type.ToCultureName() });
            }
            set
            {
                throw new ELException("E1030", 0, 0, new object[] { "plot", Type.ToCultureName() });
            }
        }

        public override void SetIsBackRefRetVal(bool bBackRefRetVal)
        {
            throw new ELException("E1030", 0, 0, new object[] { "BackRef RetVal", Type.ToCultureName() });
        }

        public override void AddSubcribeQuoteSymbol(int nXQField)
        {
            // Entry without a symbol: field 12 gives "12;", while the symbol form below gives
            // "S1,12;". The comparison is by exact string, so the two forms never count as
            // duplicates of each other.
            string sSymbol = string.Format("{0};", nXQField);
            if (!m_listQuoteSymbol.Contains(sSymbol))
            {
                m_listQuoteSymbol.Add(sSymbol);
                m_builderCPPSymbol.Append(sSymbol);
            }
        }

        public override void AddSubcribeQuoteSymbol(string strSymbolID, int nXQField)
        {
            string sSymbol = string.Format("{0},{1};", strSymbolID, nXQField);
            if (!m_listQuoteSymbol.Contains(sSymbol))
            {
                m_listQuoteSymbol.Add(sSymbol);
                m_builderCPPSymbol.Append(sSymbol);
            }
        }

        public override string ComposeCPP(bool bPreset)
        {
            string sCPP = m_Template.CodeCPP;

            if (string.IsNullOrEmpty(sCPP))
            {
                return "";
            }

            // Debug mode inserts the debugger lookup at the front of the argument-init code.
            // Because this happens at compose time, it precedes every argument-init statement
            // added earlier, including those from AddCPPArgInitStatementAtBeginning.
            if (IsDebugMode)
            {
                InitXSDebugger();
            }

            string sResult = "return _RetVal[bb];";
            string sMsg = "return \"\";";
            // The trailing separator is trimmed and the list is quoted as a C++ string literal.
            // Fields "5,1;7,1;" become "\"5,1;7,1\"", and an empty buffer becomes "\"\"".
            string sTAField = "\"" + m_builderCPPTAField.ToString().TrimEnd(new char[] { ';' }) + "\"";
            string sSymbol = "\"" + m_builderCPPSymbol.ToString().TrimEnd(new char[] { ';' }) + "\"";
            // A preset build includes "<ClassName>_<identifier>.h" and any other build includes
            // "<identifier>.h". Here the identifier is the UniformResourceIdentifier passed to
            // Init.
            string sIncludeFile = bPreset ? string.Format("#include \"{0}_{1}.h\"", ClassName, UniformResourceIdentifier) : string.Format("#include \"{0}.h\"", UniformResourceIdentifier);
            // Arguments are positional and must line up with the template's placeholders {0} to
            // {18]. The sensor passes "ScriptBase" as base class, _RetVal indexed by bb as the
            // result, and an empty-string return as the message.
            string sCPPCode = string.Format(m_Template.CodeCPP, new object[] { sIncludeFile, "Sensor", "", ClassName, "ScriptBase"
                , m_builderCPPConstructor.ToString(), m_builderCPPDestructor.ToString(), m_builderCPPArgInit.ToString(), m_builderCPPEvalInit.ToString(), m_builderCPPPreEvalBar.ToString(), m_builderCPPEvalBar.ToString()
                , sResult, sMsg, sTAField, sSymbol, m_builderCPPMemberFunc.ToString(), "\"\"", m_builderCPPEvalBar_Catch.ToString(), m_builderCPPInitFncNULL.ToString()});

            return sCPPCode;
        }

        public override string ComposeH()
        {
            // The check is on the .cpp template, so a missing .cpp template also suppresses the
            // header.
            if (string.IsNullOrEmpty(m_Template.CodeCPP))
            {
                return "";
            }

            // The include guard is built from the class name: class "Cab12" gives "__CAB12_H__".
            string sLabel = "__" + ClassName.ToUpper() + "_H__";
            return string.Format(m_Template.CodeH, new object[] { sLabel, "Sensor", ClassName, "ScriptBase", m_builderHMember.ToString() });
        }
    }
}
