/*
 * Translates a function-type script into C++ source text. The base translator's builders collect
 * generated fragments, and ComposeCPP and ComposeH pour them into the template's numbered
 * placeholders. Plot and output-file calls are refused with an ELException. Quote subscriptions
 * are deduplicated and appended to the shared symbol builder. SetIsBackRefRetVal stores a flag
 * that ComposeCPP writes into a generated IsBackRefRetVal definition, and ComposeH adds the
 * matching declaration, so the source and the header each carry half of that member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptTranslator
{
    public class FunctionTranslator : BaseTranslator
    {
        /// <summary>
        /// Formatted subscription statements already added, used to keep each statement from being
        /// appended to m_builderCPPSymbol more than once.
        /// </summary>
        private List<String> m_listQuoteSymbol;
        /// <summary>
        /// Value written into the generated IsBackRefRetVal body by ComposeCPP; it stays false
        /// until SetIsBackRefRetVal is called, so it must be set before composing.
        /// </summary>
        private Boolean m_bBackRefRetVal;

        #region 建構子
        /// <summary>
        /// 建構子
        /// </summary>
        public FunctionTranslator(GlobalConfig config) : base(config)
        {
            // Created in the constructor because this class has no Init override, and the base
            // cannot reach this private field, so the list survives any later Init call on the
            // same instance.
            m_listQuoteSymbol = new List<string>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// 腳本類型
        /// </summary>
        public override BrideVo.Script.ScriptType Type { get { return BrideVo.Script.ScriptType.Function; } }

        /// <summary>
        /// 類別名稱
        /// </summary>
        public override String ClassName
        {
            get
            {
                // The generated C++ class name is the script GUID with a C prefix: a GUID of X1
                // gives CX1, which ComposeH also turns into the include guard.
                return "C" + m_sScriptGuid;
            }
        }
        #endregion

        #region method

        #region Plot
        /// <summary>
        /// 取得輸出資料欄位(不支援)
        /// </summary>
        /// <param name="bIncrement"></param>
        /// <returns></returns>
        public override int GetCurrentPlotDataIndex(Boolean bIncrement)
        {
            // Each plot member raises code E1030 with the feature name and the script type's
            // culture name, at position 0,0 because no source location is available here.
            throw new XQScriptParser.ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }
        /// <summary>
        /// 取得輸出檔欄位名稱(不支援)
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        public override String GetPlotName(int nIndex)
        {
            throw new XQScriptParser.ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }
        /// <summary>
        /// 設定輸出資料欄位(不支援)
        /// </summary>
        /// <param name="nIndex"></param>
        /// <param name="strPlotName"></param>
        public override void SetPlotName(int nIndex, String strPlotName)
        {
            throw new XQScriptParser.ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }
        /// <summary>
        /// 設定虛擬的輸出資料欄位(不支援)
        /// </summary>
        /// <param name="nIndex"></param>
        /// <param name="strPlotName"></param>
        public override void SetVirtualPlotName(int nIndex, string strPlotName)
        {
            throw new XQScriptParser.ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }
        /// <summary>
        /// 取得虛擬的輸出資料欄位名稱(不支援)
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        public override string GetVirtualPlotName(int nIndex)
        {
            throw new XQScriptParser.ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }
        /// <summary>
        /// 將虛擬的輸出欄位名稱取代為實際名稱(不支援)
        /// </summary>
        /// <param name="nIndex"></param>
        public override void TranslateToRealPlotName(int nIndex)
        {
            throw new XQScriptParser.ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }
        #endregion

        #region RankTranslator
        /// <summary>
        /// 設定輸出檔欄位名稱(不支援)
        /// </summary>
        /// <param name="nNum"></param>
        /// <param name="strName"></param>
        /// <param name="nLineNum"></param>
        /// <param name="nLinePos"></param>
        /// <param name="strReplace"></param>
        /// <param name="strTab"></param>
        public override void SetOutputName(int nNum, string strName, int nLineNum, int nLinePos, string strReplace, string strTab)
        {
            // Output-file members raise the same E1030 error under their own feature names;
            // RankTranslator implements them instead.
            throw new XQScriptParser.ELException("E1030", 0, 0, "SetOutputName", Type.ToCultureName());
        }
        /// <summary>
        /// 設定輸出檔欄位(不支援)
        /// </summary>
        /// <param name="nNum"></param>
        /// <param name="strValue"></param>
        /// <param name="nPrecision"></param>
        /// <param name="strName"></param>
        /// <param name="nOrder"></param>
        /// <param name="strReplace"></param>
        /// <param name="strTab"></param>
        /// <param name="nLineNum"></param>
        /// <param name="nLinePos"></param>
        public override void SetOutputField(int nNum, string strValue, int nPrecision, string strName, string nOrder, string strReplace, string strTab, int nLineNum, int nLinePos)
        {
            throw new XQScriptParser.ELException("E1030", 0, 0, "OutputField", Type.ToCultureName());
        }
        /// <summary>
        /// 產生替换字串(不支援)
        /// </summary>
        /// <param name="nNum"></param>
        /// <returns></returns>
        public override string GenerateReplacement_SetOutputName(int nNum)
        {
            throw new XQScriptParser.ELException("E1030", 0, 0, "SetOutputName", Type.ToCultureName());
        }
        /// <summary>
        /// 產生替换字串(不支援)
        /// </summary>
        /// <param name="nNum"></param>
        /// <returns></returns>
        public override string GenerateReplacement_OutputField(int nNum)
        {
            throw new XQScriptParser.ELException("E1030", 0, 0, "OutputField", Type.ToCultureName());
        }
        #endregion

        #region 走訪
        /// <summary>
        /// 註冊外掛程式(不支援)
        /// </summary>
        public override Boolean IsGetExtSvcPlot { get { throw new XQScriptParser.ELException("E1030", 0, 0, "plot", Type.ToCultureName()); } set { throw new XQScriptParser.ELException("E1030", 0, 0, "plot", Type.ToCultureName()); } }
        #endregion

        /// <summary>
        /// 添加訂閱報價商品以及商品欄位
        /// </summary>
        /// <param name="nXQField"></param>
        public override void AddSubcribeQuoteSymbol(Int32 nXQField)
        {
            // The statement is the field number followed by a semicolon, so 5 gives 5;, and that
            // semicolon also separates entries in the accumulated symbol list.
            String strStatement = String.Format("{0};", nXQField);
            // Contains compares whole statements, so repeating the same field adds nothing;
            // ComposeCPP later trims only the final semicolon.
            if (m_listQuoteSymbol.Contains(strStatement) == false)
            {
                m_listQuoteSymbol.Add(strStatement);
                m_builderCPPSymbol.Append(strStatement);
            }
        }

        /// <summary>
        /// 添加訂閱報價商品以及商品欄位
        /// </summary>
        /// <param name="strSymbolID"></param>
        /// <param name="nXQField"></param>
        public override void AddSubcribeQuoteSymbol(String strSymbolID, Int32 nXQField)
        {
            // With a symbol the statement is symbol, comma, field: ABC and 5 give ABC,5;, which
            // differs from a bare 5;, so both can be recorded.
            String strStatement = String.Format("{0},{1};", strSymbolID, nXQField);
            if (m_listQuoteSymbol.Contains(strStatement) == false)
            {
                m_listQuoteSymbol.Add(strStatement);
                m_builderCPPSymbol.Append(strStatement);
            }
        }
        
        /// <summary>
        /// 設定是否為看漲型類型, 若為是就會在SaveResult存入RetVal, 並加註明這是看漲型.
        /// </summary>
        /// <param name="bBackRefRetVal"></param>
        public override void SetIsBackRefRetVal(Boolean bBackRefRetVal)
        {
            this.m_bBackRefRetVal = bBackRefRetVal;
        }

        /// <summary>
        /// 產生CPP原始碼
        /// </summary>
        public override String ComposeCPP(Boolean bPreset)
        {
            // Without a CPP template nothing is produced, and the builders are left untouched.
            if (String.IsNullOrEmpty(m_Template.CodeCPP))
                return "";

            // The debugger set-up runs before any builder is read below, so anything it
            // contributes ends up in the formatted result.
            if (m_IsDebugMode)
                this.InitXSDebugger();

            // Fixed bodies for the template's two return slots, {11} and {12}: a numeric zero and
            // an empty string.
            String strReturnP5 = "return 0;";
            String strReturnP6 = "return \"\";";
            // The generated base class is templated on the script's return type, so a return type
            // of double gives ScriptFnc<double>.
            String strReturnString = "ScriptFnc<{0}>".FormatTo(m_sRetType);
            // Each list loses its trailing separator and is wrapped in quotes to form a C++ string
            // literal; after 5; and ABC,5; are added, the symbol builder yields "5;ABC,5".
            String strTAField = String.Format("\"{0}\"", m_builderCPPTAField.ToString().TrimEnd(';'));
            String strSymbol = String.Format("\"{0}\"", m_builderCPPSymbol.ToString().TrimEnd(';'));
            String strFilterField = String.Format("\"{0}\"", m_builderCPPFilterField.ToString().TrimEnd(';'));
            // A preset build includes a header named after both the class and the resource
            // identifier; otherwise the header is named after the resource identifier alone.
            String strBaseSrcfilename = bPreset ? "#include \"{0}_{1}.h\"".FormatTo(ClassName, this.UniformResourceIdentifier) : "#include \"{0}.h\"".FormatTo(this.UniformResourceIdentifier);

            // The doubled braces become literal braces under AppendFormat, producing a C++
            // definition whose body returns true or false according to m_bBackRefRetVal.
            m_builderCPPMemberFunc.AppendFormat("bool {0}::IsBackRefRetVal()\n{{\n\treturn {1};\n}}"
                , ClassName
                , m_bBackRefRetVal ? "true" : "false");
            // [BASENAME] lets evaluation code refer to its base class before that class is known;
            // here every occurrence, including the one in the statement appended just before,
            // becomes the ScriptFnc type built above.
            m_builderCPPEvalBar.Append("\n\t\t[BASENAME]::SetEvalBarReturnWithSettingValue(true);");
            m_builderCPPEvalBar.Replace("[BASENAME]", strReturnString);

            // Arguments fill template positions in order: {0} include, {1} script kind, {2} empty,
            // {3} class, {4} base class, {5} to {10} builder sections, {11} and {12} returns, {13}
            // TA fields, {14} symbols, {15} member functions, {16} filter fields, {17} catch
            // block, {18} null-init section.
            return String.Format(m_Template.CodeCPP, strBaseSrcfilename, "Function", "", ClassName, strReturnString, m_builderCPPConstructor.ToString(), m_builderCPPDestructor.ToString(), m_builderCPPArgInit.ToString(), m_builderCPPEvalInit.ToString(), m_builderCPPPreEvalBar.ToString(), m_builderCPPEvalBar.ToString(), strReturnP5, strReturnP6, strTAField, strSymbol, m_builderCPPMemberFunc.ToString(), strFilterField, m_builderCPPEvalBar_Catch.ToString(), m_builderCPPInitFncNULL.ToString());
        }

        /// <summary>
        /// 產生H原始碼
        /// </summary>
        public override String ComposeH()
        {
            if (String.IsNullOrEmpty(m_Template.CodeCPP))
                return "";

            // The header's base class has to match the one used in ComposeCPP, so both build
            // ScriptFnc<m_sRetType> in the same way.
            String sTypePrefix = "ScriptFnc<{0}>".FormatTo(m_sRetType);
            // Include-guard macro from the upper-cased class name: CX1 gives __CX1_H__.
            String ucClassName = "__" + ClassName.ToUpper() + "_H__";

            // Declaration for the IsBackRefRetVal definition that ComposeCPP emits.
            m_builderHMember.AppendLine("\t\tvirtual bool IsBackRefRetVal();");
            return String.Format(m_Template.CodeH, ucClassName, "Function", ClassName, sTypePrefix, m_builderHMember.ToString());
        }
        #endregion
    }
}
