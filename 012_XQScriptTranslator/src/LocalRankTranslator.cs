/*
 * Builds the C++ source and header text for a local rank script by filling the format placeholders
 * of a CodeTemplate. Init must run first: it creates the template and resets every StringBuilder,
 * map, counter and flag, then seeds the generated return variable xsvar_RetVal into the header
 * members, constructor and evaluation-init code. ComposeCPP and ComposeH later read those builders
 * and pass them to string.Format. Both return an empty string when the template's CPP text is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BrideVo.Script;
using BrideVo.Common;

namespace XQScriptTranslator
{
    internal class LocalRankTranslator : RankTranslator
    {
        public LocalRankTranslator(GlobalConfig config)
            : base(config)
        {
        }

        public override ScriptType Type
        {
            get
            {
                return ScriptType.LocalRank;
            }
        }

        /// <summary>
        /// Replaces all per-script state rather than clearing it, so one translator instance can be
        /// reused for another script. The hash is kept as UniformResourceIdentifier. The
        /// expression, function and print counters restart at 1, not 0.
        /// </summary>
        public override void Init(string sScriptName, string sRetType, string sGUID, string sXS, string sHash, bool IsDebug)
        {
            m_Template = new CodeTemplate();
            m_Template.Init(true);

            m_sScriptGuid = sGUID;
            m_sScriptName = sScriptName;

            UniformResourceIdentifier = sHash;

            VarMap = new Dictionary<string, Tuple<string, bool>>();
            ExternalInputMap = new Dictionary<string, VarInfo>();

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
            m_builderCPPSymbolGroupField = new StringBuilder();
            m_builderCPPSymbol = new StringBuilder();
            m_builderCPPMemberFunc = new StringBuilder();

            m_builderHMember = new StringBuilder();
            m_builderNamespace = new StringBuilder();

            m_mapVarGroupField = new Dictionary<string, List<string>>();
            m_mapTAField = new Dictionary<string, List<string>>();
            m_mapFilterField = new Dictionary<string, List<string>>();
            m_nCurrExprIdx = 1;
            m_nCurrFuncIdx = 1;
            m_nCurrPrintIdx = 1;

            m_bGetExtSvcField = false;
            m_bGetExtSvcFilterField = false;

            m_builderCPPInitFncNULL = new StringBuilder();

            m_IsDebugMode = IsDebug;
            m_BreakPointLine = 0;

            m_builderLocalRankHeader = new StringBuilder();
            m_builderLocalRankCPP = new StringBuilder();

            // The generated class declares xsvar_RetVal as a NumericSimpleVar. The constructor
            // binds it to the script with SetScriptBase(this), and each evaluation runs Reset,
            // then Init(0), then Restore, in that order.
            m_builderHMember.Append("\t\t\t").Append("NumericSimpleVar xsvar_RetVal;").Append("\r\n");

            m_builderCPPConstructor.Append("\t").Append("xsvar_RetVal.SetScriptBase(this);").Append("\r\n");
            m_builderCPPEvalInit.Append("\t").Append("xsvar_RetVal.Reset();").Append("\r\n");
            m_builderCPPEvalInit.Append("\t").Append("xsvar_RetVal.Init(0);").Append("\r\n");
            m_builderCPPEvalInit.Append("\t").Append("xsvar_RetVal.Restore();").Append("\r\n");

            AddHMemberStatement("std::string strSymbolGroupField;");
        }

        public override string ComposeCPP(bool bPreset)
        {
            if (string.IsNullOrEmpty(m_Template.CodeCPP))
            {
                return "";
            }

            SetValidateArgumentCount();

            // The debugger setup is generated only when Init was called with IsDebug set.
            if (m_IsDebugMode)
            {
                InitXSDebugger();
            }

            if (string.IsNullOrEmpty(m_Template.CodeCPP))
            {
                return "";
            }

            // Generated epilogue for each evaluation. If the bar body did not return through the
            // setting-value path, an error is reported through the exception extension service
            // when the context provides one. The result of xsvar_RetVal.Get(bb) is still returned
            // either way.
            StringBuilder builderEvalEnd = new StringBuilder();
            builderEvalEnd.AppendLine("if (!IsEvalBarReturnWithSettingValue())");
            builderEvalEnd.AppendLine("{");
            builderEvalEnd.AppendLine("    IScriptRuntimeExtSvcException* extSvcException = static_cast<IScriptRuntimeExtSvcException*>(GetCtx()->GetExtService(EXTSVCTYPE::$Exception));");
            builderEvalEnd.AppendLine("    if (NULL != extSvcException)");
            builderEvalEnd.AppendLine("        extSvcException->OnError(SCRIPTEXCEPTION::$Get_Invalid_Value_From_Rank_Function);");
            builderEvalEnd.AppendLine("}");
            builderEvalEnd.AppendLine("return xsvar_RetVal.Get(bb);");

            string sEvalEnd = builderEvalEnd.ToString();
            // Inside the generated catch block the function returns an empty C++ string literal.
            string sCatchReturn = "return \"\";";

            // Turns the symbol list into a C++ string literal. TrimEnd drops every trailing
            // semicolon, so "A;B;;" becomes "\"A;B\"".
            string sSymbol = "\"" + m_builderCPPSymbol.ToString().TrimEnd(';') + "\"";
            string sSymbolGroupField = CombineSymbolGroupField();

            // For example, a return type of "double" yields "ScriptFnc<double>". The same text is
            // used as the header's base type and substituted for [BASENAME].
            string sRetType = "ScriptFnc<" + m_sRetType + ">";

            // Puts the flag reset at the front of the bar body, so each bar starts with the flag
            // false, which the epilogue then tests. The Replace runs afterwards so that it
            // rewrites this inserted [BASENAME] and any already in the builder.
            m_builderCPPEvalBar.Insert(0, "\n\t\t[BASENAME]::SetEvalBarReturnWithSettingValue(false);\n");
            m_builderCPPEvalBar.Replace("[BASENAME]", sRetType);
            StringBuilder sbFilterField = ComposeFilterField();
            AddHMemberStatement("std::string strFilterField;");

            StringBuilder sbTAField = ComposeTAField();
            AddHMemberStatement("std::string strTAField;");

            // The argument order must match the template's placeholders {0} through {21}. Index 20
            // is the number 0 and index 21 is the script name wrapped in quotes. sbFilterField is
            // a StringBuilder, which string.Format renders through ToString.
            string sCpp = string.Format(m_Template.CodeCPP, "",
                "LocalRank",
                "",
                ClassName,
                sRetType,
                m_builderCPPConstructor.ToString(),
                m_builderCPPDestructor.ToString(),
                m_builderCPPArgInit.ToString(),
                m_builderCPPEvalInit.ToString(),
                m_builderCPPPreEvalBar.ToString(),
                m_builderCPPEvalBar.ToString(),
                sEvalEnd,
                sCatchReturn,
                sbTAField.ToString(),
                sSymbol,
                m_builderCPPMemberFunc.ToString(),
                sbFilterField,
                sSymbolGroupField,
                m_builderCPPInitFncNULL.ToString(),
                "",
                0,
                "\"" + m_sScriptName + "\"");

            return sCpp;
        }

        public override string ComposeH()
        {
            if (string.IsNullOrEmpty(m_Template.CodeCPP))
            {
                return "";
            }

            string sRetType = "ScriptFnc<" + m_sRetType + ">";

            // The header placeholders receive, in order, the kind name, class name, base type,
            // member declarations and an empty string.
            string sH = string.Format(m_Template.CodeH, "LocalRank",
                ClassName,
                sRetType,
                m_builderHMember.ToString(),
                "");
            return sH;
        }

        private void SetValidateArgumentCount()
        {
        }
    }
}
