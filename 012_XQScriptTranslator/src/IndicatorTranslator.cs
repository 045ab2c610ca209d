/*
 * Translates an indicator script into C++ source, adding plot support on top of the base
 * translator's shared builders. Init creates the plot maps, the plot index counter and the quote
 * list, so it must run before any plot or quote call. During translation, plot names are
 * registered by index, evaluation statements written as //name-> can be switched on by
 * TranslateToRealPlotName, and the line numbers of plot calls are collected. ComposeCPP can
 * prepend the plot-service set-up built by InitPlotSvc and then fills the CPP template;
 * output-file calls and back-referenced return values are refused with E1030.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptTranslator
{
    /// <summary>
    /// 技術指標語言轉換器
    /// </summary>
    public class IndicatorTranslator : BaseTranslator
    {
        /// <summary>
        /// Quote subscription statements already added; this list is created in Init.
        /// </summary>
        private List<String> m_listQuoteSymbol;
        /// <summary>
        /// Line numbers collected by AddPlotLineNumber; the list is created at declaration, so Init
        /// does not clear it the way it recreates the maps.
        /// </summary>
        private List<int> PlotLineNumber = new List<int>();

        #region local member var
        /// <summary>
        /// Maps a plot index to its name; SetPlotName fills it and GetPlotName reads it.
        /// </summary>
        Dictionary<Int32, String> m_PlotMap;
        /// <summary>
        /// Maps a plot index to the name used in commented-out evaluation statements, which
        /// TranslateToRealPlotName can restore.
        /// </summary>
        Dictionary<Int32, String> m_VirtualPlotMap;
        /// <summary>
        /// Next plot data index to hand out; Init sets it to 1.
        /// </summary>
        Int32 m_nCurrPlotDataIdx;
        /// <summary>
        /// Set through SetNewPlot; when true, ComposeCPP prepends the plot-service set-up to the
        /// evaluation code.
        /// </summary>
        public Boolean m_IsNewPlot;
        #endregion

        #region 建構子
        /// <summary>
        /// 建構子
        /// </summary>
        public IndicatorTranslator(GlobalConfig config)
            : base(config)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// 腳本類型
        /// </summary>
        public override BrideVo.Script.ScriptType Type { get { return BrideVo.Script.ScriptType.Indicator; } }
        #endregion

        #region method
        /// <summary>
        /// 初始化ScriptTranslator內部參數
        /// </summary>
        /// <param name="sScriptName">Script的名稱</param>
        public override void Init(String sScriptName, String sRetType, String ScriptGuid, String sXS, String sHash, Boolean IsDebug)
        {
            // Base initialization runs first, and the plot maps, the index counter and the quote
            // list are then replaced with fresh ones.
            base.Init(sScriptName, sRetType, ScriptGuid, sXS, sHash, IsDebug);

            m_PlotMap = new Dictionary<int, string>();
            m_VirtualPlotMap = new Dictionary<int, string>();
            // Indexes start at 1, so the first incrementing GetCurrentPlotDataIndex call returns
            // 1.
            m_nCurrPlotDataIdx = 1;
            m_bGetExtSvcPlot = false;
            m_listQuoteSymbol = new List<string>();
        }

        #region Plot
        /// <summary>
        /// 取得輸出資料欄位
        /// </summary>
        /// <param name="bIncrement"></param>
        /// <returns></returns>
        public override Int32 GetCurrentPlotDataIndex(Boolean bIncrement)
        {
            // Without the increment flag, the next index is only read and is not consumed.
            if (bIncrement == false)
                return m_nCurrPlotDataIdx;
            // Post-increment returns the value before advancing: starting from 1, two incrementing
            // calls return 1 and then 2, leaving the counter at 3.
            return m_nCurrPlotDataIdx++;
        }
        /// <summary>
        /// 取得輸出檔欄位名稱
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        public override String GetPlotName(int nIndex)
        {
            // An index with no name gives an empty string instead of throwing.
            if (m_PlotMap.ContainsKey(nIndex))
                return m_PlotMap[nIndex];

            return "";
        }
        /// <summary>
        /// 設定輸出資料欄位
        /// </summary>
        /// <param name="nIndex"></param>
        /// <param name="strPlotName"></param>
        public override void SetPlotName(int nIndex, String strPlotName)
        {
            // Dictionary.Add throws ArgumentException when the index already has a name, so each
            // index can be named only once.
            m_PlotMap.Add(nIndex, strPlotName);
        }
        /// <summary>
        /// 設定虛擬的輸出資料欄位
        /// </summary>
        /// <param name="nIndex"></param>
        /// <param name="strPlotName"></param>
        public override void SetVirtualPlotName(int nIndex, string strPlotName)
        {
            // Same rule as SetPlotName: each index takes a single virtual name.
            m_VirtualPlotMap.Add(nIndex, strPlotName);
        }
        /// <summary>
        /// 取得虛擬的輸出資料欄位名稱
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        public override string GetVirtualPlotName(int nIndex)
        {
            if (m_VirtualPlotMap.ContainsKey(nIndex))
                return m_VirtualPlotMap[nIndex];

            return "";
        }
        /// <summary>
        /// 將虛擬的輸出欄位名稱取代為實際名稱
        /// </summary>
        /// <param name="nIndex"></param>
        public override void TranslateToRealPlotName(int nIndex)
        {
            if (m_VirtualPlotMap.ContainsKey(nIndex))
            {
                // Evaluation code for a virtual plot is emitted behind //; removing the // turns
                // it into a live call, so //plotData2-> becomes plotData2->. An index that was
                // never registered is skipped silently.
                String strStatement = String.Format("//{0}->", m_VirtualPlotMap[nIndex]);
                // Replace acts on every occurrence in the evaluation builder, so all commented
                // calls for that name are restored at once.
                m_builderCPPEvalBar.Replace(strStatement, m_VirtualPlotMap[nIndex] + "->");
            }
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
            // Output-file members raise E1030; only the rank translator implements them.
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
        /// 註冊外掛程式
        /// </summary>
        public override Boolean IsGetExtSvcPlot { get { return m_bGetExtSvcPlot; } set { m_bGetExtSvcPlot = value; } }
        #endregion

        /// <summary>
        /// 設定是否為看漲型類型, 若為是就會在SaveResult存入RetVal, 並加註明這是看漲型.
        /// </summary>
        /// <param name="bBackRefRetVal"></param>
        public override void SetIsBackRefRetVal(Boolean bBackRefRetVal)
        {
            // Back-referenced return values are handled by the function translator; indicators
            // reject the setting with E1030.
            throw new XQScriptParser.ELException("E1030", 0, 0, "RetVal", Type.ToCultureName());
        }

        /// <summary>
        /// 添加訂閱報價商品以及商品欄位
        /// </summary>
        /// <param name="nXQField"></param>
        public override void AddSubcribeQuoteSymbol(Int32 nXQField)
        {
            // Same deduplicated format as for function scripts: field 5 gives 5;.
            String strStatement = String.Format("{0};", nXQField);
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
            // Symbol ABC with field 5 gives ABC,5;, which is stored separately from a bare 5;.
            String strStatement = String.Format("{0},{1};", strSymbolID, nXQField);
            if (m_listQuoteSymbol.Contains(strStatement) == false)
            {
                m_listQuoteSymbol.Add(strStatement);
                m_builderCPPSymbol.Append(strStatement);
            }
        }

        /// <summary>
        /// 產生CPP原始碼
        /// </summary>
        public override String ComposeCPP(Boolean bPreset)
        {
            if (String.IsNullOrEmpty(m_Template.CodeCPP))
                return "";

            // The plot-service block is inserted before the builders are read, so it appears ahead
            // of every evaluation statement in the output.
            if (m_IsNewPlot)
                InitPlotSvc();

            if (m_IsDebugMode)
                this.InitXSDebugger();

            // Fixed bodies for return slots {11} and {12}: numeric zero and an empty string.
            String strRetuenP5 = "return 0;";
            String strRetuenP6 = "return \"\";";
            // TA fields lose their final separator and are quoted into a C++ string literal.
            String strTAField = String.Format("\"{0}\"", m_builderCPPTAField.ToString().TrimEnd(';'));
            String strBaseSrcfilename = bPreset ? "#include \"{0}_{1}.h\"".FormatTo(ClassName, this.UniformResourceIdentifier) : "#include \"{0}.h\"".FormatTo(this.UniformResourceIdentifier);

            // The base class is plain ScriptBase, and the symbol slot {14} and filter slot {16}
            // both receive the empty C++ literal "" rather than builder content.
            return String.Format(m_Template.CodeCPP, strBaseSrcfilename, "Indicator", "", ClassName, "ScriptBase", m_builderCPPConstructor.ToString(), m_builderCPPDestructor.ToString(), m_builderCPPArgInit.ToString(), m_builderCPPEvalInit.ToString(), m_builderCPPPreEvalBar.ToString(), m_builderCPPEvalBar.ToString(), strRetuenP5, strRetuenP6, strTAField, "\"\"", m_builderCPPMemberFunc.ToString(), "\"\"", m_builderCPPEvalBar_Catch.ToString(), m_builderCPPInitFncNULL.ToString());
        }

        /// <summary>
        /// 產生H原始碼
        /// </summary>
        public override String ComposeH()
        {
            if (String.IsNullOrEmpty(m_Template.CodeCPP))
                return "";

            // Include guard from the upper-cased class name, for example __CX1_H__.
            String ucClassName = "__" + ClassName.ToUpper() + "_H__";
            return String.Format(m_Template.CodeH, ucClassName, "Indicator", ClassName, "ScriptBase", m_builderHMember.ToString());
        }
        /// <summary>
        /// 設定是否為呼叫劃線函數
        /// </summary>
        public override void SetNewPlot(bool isNewPlot)
        {
            // Read only by ComposeCPP, so this must be set before composing to have any effect.
            m_IsNewPlot = isNewPlot;
        }

        public void InitPlotSvc()
        {
            StringBuilder builder = new StringBuilder();
            // The generated code fetches the plot extension service from the runtime context and
            // throws a C++ std::exception when it is missing, so no plot point is written without
            // the service.
            builder.Append("\t\t").Append("IScriptRuntimeExtSvcPlot* extSvcPlot = (IScriptRuntimeExtSvcPlot*)GetCtx()->GetExtService(EXTSVCTYPE::$Plot);").Append("\r\n");
            builder.Append("\t\t").Append("if(NULL == extSvcPlot)").Append("\r\n");
            builder.Append("\t\t").Append("\tthrow std::exception(); // extSvcPlot is null").Append("\r\n");
            // Sorting in place makes the SetPoint lines follow ascending line numbers whatever the
            // registration order: numbers added as 7 and then 3 produce plotData3 first, then
            // plotData7.
            this.PlotLineNumber.Sort();
            for (int i = 0; i < this.PlotLineNumber.Count; i++)
            {
                // Each recorded number names a plotData variable, which receives a point built
                // from the current bar, SeqDate(0), Time(0) and a trailing 0.
                builder.Append("\t\t").Append(String.Format("plotData{0}->SetPoint(BIF::CurrentBar(this), SeqDate(0), Time(0), 0);", this.PlotLineNumber[i])).Append("\r\n");
            }

            // Inserting at position 0 places this block before everything already in the
            // evaluation builder.
            m_builderCPPEvalBar.Insert(0, builder.ToString());
        }

        public override void AddPlotLineNumber(int num)
        {
            // Repeated numbers are ignored, so each line number yields exactly one SetPoint line.
            if (!this.PlotLineNumber.Contains(num))
            {
                this.PlotLineNumber.Add(num);
            }
        }
        #endregion
    }
}
