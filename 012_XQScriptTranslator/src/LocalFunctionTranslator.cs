/*
 * Generates the C++ source and header text for a script of the local-function kind from a code
 * template and a set of string builders. Init resets every builder, list and counter and seeds a
 * numeric return-value member with its constructor setup and per-evaluation reset, init and
 * restore calls. Other translator code fills the builders between Init and composition. ComposeCPP
 * then prepends argument-count validation, adds debug code when requested, finishes the eval-bar
 * text and formats everything into the template. ComposeCPP also registers header members, so it
 * runs before ComposeH.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BrideVo.Util;
using BrideVo.Script;
using BrideVo.Common;
using BrideVo;
using BrideVo.Common.Script;

namespace XQScriptTranslator
{
    /// <summary>
    /// Translator whose output class derives from ScriptFnc of the declared return type rather than
    /// from a rank-specific base.
    /// </summary>
    class LocalFunctionTranslator : RankTranslator
    {
        public LocalFunctionTranslator(GlobalConfig config)
            :base(config)
        {
        }

        /// <summary>
        /// Reports the local-function kind so callers can choose this translator for such scripts.
        /// </summary>
        public override ScriptType Type
        {
            get { return ScriptType.LocalFunction; }
        }

        /// <summary>
        /// Must be called before any builder is filled, since it replaces every builder and list
        /// with a new empty one and discards earlier output.
        /// </summary>
        public override void Init(string sScriptName, string sRetType, string sGUID, string sXS, string sHash, bool IsDebug)
        {
            m_Template = new CodeTemplate();
            m_Template.Init(true);

            m_sScriptGuid = sGUID;
            m_sScriptName = sScriptName;
            this.UniformResourceIdentifier = sHash;
            m_mapVarGroupField = new Dictionary<string, List<string>>();
            VarMap = new Dictionary<string, string>();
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

            m_listTAField = new List<string>();
            m_listFilterField = new List<string>();

            // Expression, function and print counters start at 1 for each new script.
            m_nCurrExprIdx = 1;
            m_nCurrFuncIdx = 1;
            m_nCurrPrintIdx = 1;
            m_bGetExtSvcField = false;
            m_bGetExtSvcFilterField = false;

            m_builderCPPInitFncNULL = new StringBuilder();
            m_IsDebugMode = IsDebug;
            m_BreakPointLine = 0;

            m_builderLocalFuncHeader = new StringBuilder();
            m_builderLocalFuncCPP = new StringBuilder();
            // Every local function gets a NumericSimpleVar named xsvar_RetVal, which the composed
            // CPP returns through xsvar_RetVal.Get(bb).
            m_builderHMember.Append("\t\t\t").Append("NumericSimpleVar xsvar_RetVal;").Append("\r\n");

            m_builderCPPConstructor.Append("\t").Append("xsvar_RetVal.SetScriptBase(this);").Append("\r\n");
            // Reset, Init(0) and Restore run at the start of each evaluation, so a result never
            // carries over from an earlier call.
            m_builderCPPEvalInit.Append("\t").Append("xsvar_RetVal.Reset();").Append("\r\n");
            m_builderCPPEvalInit.Append("\t").Append("xsvar_RetVal.Init(0);").Append("\r\n");
            m_builderCPPEvalInit.Append("\t").Append("xsvar_RetVal.Restore();").Append("\r\n");
        }

        public override string ComposeCPP(bool bPreset)
        {
            // Returns before touching any builder when the template has no CPP code, so nothing is
            // inserted or appended.
            if (string.IsNullOrEmpty(m_Template.CodeCPP)) return "";

            // 함수의 인자 갯수 검증 추가
            this.SetValidateArgumentCount();

            // 디버그 코드 생성
            if (m_IsDebugMode)
            {
                this.InitXSDebugger();
            }

            if (string.IsNullOrEmpty(m_Template.CodeCPP))
            {
                return "";
            }

            // Taken together, the generated function returns the script value on the normal path
            // and an empty string on the null path.
            string sReturnScriptValueStatement = "return xsvar_RetVal.Get(bb);";
            string sReturnNullStringStatement = "return \"\";";
            // Strips trailing semicolons and quotes the list as a C++ string literal; for example,
            // "A;B;" becomes "A;B" in quotes.
            string sTAField = "\"" + m_builderCPPTAField.ToString().TrimEnd(';') + "\"";
            string sRawField = "\"" + m_builderCPPSymbol.ToString().TrimEnd(';') + "\"";
            string sSymbolGroup = "\"" + CombineSymbolGroupField() + "\"";

            // For example, a return type of double gives ScriptFnc<double>.
            string sBaseName = "ScriptFnc<" + m_sRetType + ">";

            string sFilter = "\"" + m_builderCPPFilterField.ToString().TrimEnd(';') + "\"";

            // Every [BASENAME] token in the eval-bar text, including any added earlier, is
            // replaced on the next line, so this text cannot run before the replacement. Calling
            // ComposeCPP twice would append this statement twice.
            m_builderCPPEvalBar.Append("\n\t\t[BASENAME]::SetEvalBarReturnWithSettingValue(true);");
            
            // 여기서 basename을 치환한다.
            m_builderCPPEvalBar.Replace("[BASENAME]", sBaseName);

            // 인자로 들어온 필터필드를 적용한다.
            string sInputParamFilterField = ConvertInputParamToFilterField(sFilter);
            // filter field member를 추가한다.
            AddHMemberStatement("std::string strFilterField;");


            // Like the filter field, the TA field list is converted with the input parameters, and
            // a matching std::string member is declared for the header.
            string sInputParamTAField = ConvertInputParamToTAField(sTAField);
            AddHMemberStatement("std::string strTAField;");


            // 스크립트 class 생성
            string sCPP = string.Format(m_Template.CodeCPP,
                                        "",
                                        "LocalFunction",
                                        "",
                                        this.ClassName,
                                        sBaseName,
                                        m_builderCPPConstructor.ToString(),
                                        m_builderCPPDestructor.ToString(),
                                        m_builderCPPArgInit.ToString(),
                                        m_builderCPPEvalInit.ToString(),
                                        m_builderCPPPreEvalBar.ToString(),
                                        m_builderCPPEvalBar.ToString(),
                                        sReturnScriptValueStatement,
                                        sReturnNullStringStatement,
                                        sInputParamTAField,
                                        sRawField,
                                        m_builderCPPMemberFunc.ToString(),
                                        sInputParamFilterField,
                                        sSymbolGroup,
                                        m_builderCPPInitFncNULL.ToString(),
                                        "",
                                        0);

            return sCPP;
        }

        public override string ComposeH()
        {
            if (string.IsNullOrEmpty(m_Template.CodeCPP)) return "";
            // 스크립트 header class 생성

            string sBaseName = "ScriptFnc<" + m_sRetType + ">";
            // Uses the same base-class name as ComposeCPP, so the declaration and the definition
            // agree.
            string sHCode = string.Format(m_Template.CodeH,
                                       "LocalFunction",
                                       this.ClassName,
                                       sBaseName,
                                       m_builderHMember.ToString(),
                                       "");

            return sHCode;
        }

        private void SetValidateArgumentCount()
        {
            // Inserting at position 0 puts the check ahead of all argument initialisation; for
            // example, a maximum of 3 gives ValidateArgumentCount(3). Each call inserts another
            // line.
            m_builderCPPArgInit.Insert(0, string.Format("\t\tValidateArgumentCount({0});\r\n", m_MaxFunctionInputCount));
        }
    }
}
