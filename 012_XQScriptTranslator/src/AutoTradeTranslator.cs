using System;
using System.Collections.Generic;
using XQScriptParser;
using BrideVo.Script;
using BrideVo.Common;

namespace XQScriptTranslator
{
	/// <summary>
	/// 自動交易腳本轉譯器
	/// </summary>
	public class AutoTradeTranslator : BaseTranslator
	{
		/// <summary>
		/// Each entry is a quote subscription statement ending in ';'; the list only exists to keep
		/// the same statement from being appended to m_builderCPPSymbol twice.
		/// </summary>
		private List<string> m_listQuoteSymbol = null;

		/// <summary>
		/// 建構子
		/// </summary>
		/// <param name="config"></param>
		public AutoTradeTranslator(GlobalConfig config) : base(config) { }

		/// <summary>
		/// 自動交易腳本
		/// </summary>
		public override ScriptType Type
		{
			get { return ScriptType.AutoTrade; }
		}

		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="sScriptName"></param>
		/// <param name="sRetType"></param>
		/// <param name="sGUID"></param>
		/// <param name="sXS"></param>
		/// <param name="sHash"></param>
		/// <param name="IsDebug"></param>
		public override void Init(string sScriptName, string sRetType, string sGUID, string sXS, string sHash, bool IsDebug)
		{
			// The base call has to run first, because the lines below append to the builders and
			// members it sets up.
			base.Init(sScriptName, sRetType, sGUID, sXS, sHash, IsDebug);

			// Auto-trade scripts have no plots, so no external-service plot is requested;
			// IsGetExtSvcPlot itself throws for this type.
			m_bGetExtSvcPlot = false;

			// _RetVal is declared in the header here; the following lines wire it into the
			// constructor, EvalInit, PreEvalBar and EvalBar bodies, and ComposeCPP returns it as
			// "_RetVal[bb]".
			m_builderHMember.Append("\t\t\t").Append("NumericSimpleVar _RetVal;").Append("\r\n");
			m_builderCPPConstructor.Append("\t").Append("_RetVal.SetScriptBase(this);").Append("\r\n");
			m_builderCPPEvalInit.Append("\t").Append("_RetVal.Reset();").Append("\r\n");
			// Init(0) comes before Restore(); both run before EvalBar, which then sets the current
			// value to 0.
			m_builderCPPPreEvalBar.Append("\t\t").Append("_RetVal.Init(0);").Append("\r\n");
			m_builderCPPPreEvalBar.Append("\t\t").Append("_RetVal.Restore();").Append("\r\n");
			m_builderCPPEvalBar.Append("\t\t").Append("_RetVal[0] = 0;").Append("\r\n");

			// The list is created again on every Init, so an earlier script's subscriptions never
			// count as duplicates for a new one.
			m_listQuoteSymbol = new List<string>();
		} // end Init

		/// <summary>
		/// 取得目前 Plot 資料的陣列 Index 位置
		/// </summary>
		/// <param name="bIncrement">是否自動遞增</param>
		/// <returns>位置</returns>
		public override int GetCurrentPlotDataIndex(bool bIncrement)
		{
			// Auto-trade scripts cannot plot, so every plot and output-field member raises E1030
			// with the feature name and this script type.
			throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
		} // end GetCurrentPlotDataIndex

		/// <summary>
		/// 取得 Plot 資料名稱陣列結構中指定 Index 的 Plot 字串
		/// </summary>
		/// <param name="nIndex">指定的 Index</param>
		/// <returns>Plot 資料名稱陣列結構中指定的 Index 所儲存的 Plot 名稱</returns>
		public override string GetPlotName(int nIndex)
		{
			throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
		} // end GetPlotName

		/// <summary>
		/// 設定七個輸出欄位之一 Plot 的名稱
		/// </summary>
		/// <param name="nIndex">指定的輸出欄位之 Index</param>
		/// <param name="strPlotName">指定輸出欄位的名稱</param>
		public override void SetPlotName(int nIndex, string strPlotName)
		{
			throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
		} // end SetPlotName

		/// <summary>
		/// 設定七個輸出欄位之一 Plot 的名稱
		/// </summary>
		/// <param name="nIndex">指定的輸出欄位之 Index</param>
		/// <param name="strPlotName">指定輸出的欄位名稱</param>
		public override void SetVirtualPlotName(int nIndex, string strPlotName)
		{
			throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
		} // end SetVirtualPlotName

		/// <summary>
		/// 取得 Plot 資料名稱陣列結構中指定 Index 的 Plot 字串
		/// </summary>
		/// <param name="nIndex">指定的 Index</param>
		/// <returns>Plot 資料名稱陣列結構中指定的 Index 所儲存 Plot 名稱</returns>
		public override string GetVirtualPlotName(int nIndex)
		{
			throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
		} // end GetVirtualPlotName

		/// <summary>
		/// 把輸出欄位的名稱轉為實際名稱
		/// </summary>
		/// <param name="nIndex">指定的 Index</param>
		public override void TranslateToRealPlotName(int nIndex)
		{
			throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
		} // end TranslateToRealPlotName

		/// <summary>
		/// 設定輸出名稱
		/// </summary>
		/// <param name="nNum"></param>
		/// <param name="strName"></param>
		/// <param name="nLineNum"></param>
		/// <param name="nLinePos"></param>
		/// <param name="strReplace"></param>
		/// <param name="strTab"></param>
		public override void SetOutputName(int nNum, string strName, int nLineNum, int nLinePos, string strReplace, string strTab)
		{
			// Output names and fields belong to screening scripts only; using them in an
			// auto-trade script is reported as E1030.
			throw new ELException("E1030", 0, 0, "SetOutputName", Type.ToCultureName());
		} // end SetOutputName

		/// <summary>
		/// 設定輸出欄位
		/// </summary>
		/// <param name="nNum"></param>
		/// <param name="strValue"></param>
		/// <param name="nPrecision"></param>
		/// <param name="strName"></param>
		/// <param name="nOrder"></param>
		/// <param name="strReplace"></param>
		public override void SetOutputField(int nNum, string strValue, int nPrecision, string strName, string nOrder, string strReplace, string strTab, int nLineNum, int nLinePos)
		{
			throw new ELException("E1030", 0, 0, "OutputField", Type.ToCultureName());
		} // end SetOutputField

		/// <summary>
		/// 產生SetOutputName的置換字串設定
		/// </summary>
		/// <param name="nNum"></param>
		/// <returns></returns>
		public override string GenerateReplacement_SetOutputName(int nNum)
		{
			throw new ELException("E1030", 0, 0, "SetOutputName", Type.ToCultureName());
		} // end GenerateReplacement_SetOutputName

		/// <summary>
		/// 產生SetOutputField的置換字串設定
		/// </summary>
		/// <param name="nNum"></param>
		/// <returns></returns>
		public override string GenerateReplacement_OutputField(int nNum)
		{
			throw new ELException("E1030", 0, 0, "OutputField", Type.ToCultureName());
		} // end GenerateReplacement_OutputField

		/// <summary>
		/// 是否取得外部服務的環境資料
		/// </summary>
		public override bool IsGetExtSvcPlot
		{
			get
			{
				throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
			}
			set 
			{
				throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
			}
		} // end IsGetExtSvcPlot

		/// <summary>
		/// 是否彙回回傳值 bool
		/// </summary>
		public override void SetIsBackRefRetVal(bool bBackRefRetVal)
		{
			throw new ELException("E1030", 0, 0, "BackRef RetVal", Type.ToCultureName());
		} // end SetIsBackRefRetVal

		/// <summary>
		/// 宣告存取即時報價的欄位
		/// </summary>
		/// <param name="nXQField">報價欄位</param>
		public override void AddSubcribeQuoteSymbol(int nXQField)
		{
			// A field with no symbol is stored as "field;"; for example 12 becomes "12;".
			string sStatement = String.Format("{0};", nXQField);

			// Duplicates are compared by the full statement text, so the same field asked for
			// twice is emitted only once.
			if (!m_listQuoteSymbol.Contains(sStatement))
			{

				m_listQuoteSymbol.Add(sStatement);
                m_builderCPPSymbol.Append(sStatement);

			} // end if
		} // end AddSubcribeQuoteSymbol

        /// <summary>
        /// 宣告存取即時報價的股票Key及代碼(可指定交易所別)
        /// </summary>
        /// <param name="strSymbolID">股票代碼</param>
        /// <param name="nXQField">報價欄位</param>
        public override void AddSubcribeQuoteSymbol(string strSymbolID, int nXQField)
        {
            // The symbol comes first, then the field: ("2330", 12) becomes "2330,12;". Entries
            // without a symbol and with one share a single list.
            string sStatement = String.Format("{0},{1};", strSymbolID, nXQField);

            if (!m_listQuoteSymbol.Contains(sStatement))
            {

                m_listQuoteSymbol.Add(sStatement);
                m_builderCPPSymbol.Append(sStatement);

            } // end if
        } // end AddSubcribeQuoteSymbol

		/// <summary>
		/// 產生程式碼
		/// </summary>
		/// <returns></returns>
		public override string ComposeCPP(bool bPreset)
		{
			// If the template was not loaded, an empty result is returned instead of failing
			// inside String.Format.
			if (String.IsNullOrEmpty(m_Template.CodeCPP)) return "";

			// 產生 XS 除錯者的編程
			if (m_IsDebugMode) InitXSDebugger();

			string returnClassReturnVal = "return _RetVal[bb];";
			string returnClassErrMessage = "return \"\";";
			// Only the trailing ';' is stripped: "12;2330,12;" becomes "\"12;2330,12\"", so the
			// C++ string keeps the inner separators.
			string returnClassTAField = "\"" + m_builderCPPTAField.ToString().TrimEnd(';') + "\"";
			string returnClassSymbol = "\"" + m_builderCPPSymbol.ToString().TrimEnd(';') + "\"";
			// Preset scripts include "<ClassName>_<URI>.h" and other scripts include "<URI>.h";
			// this must match the include that ComposeValsaTroAPI writes for the same user level.
			string CompositionClass = bPreset ? String.Format("#include \"{0}_{1}.h\"", ClassName, UniformResourceIdentifier) : String.Format("#include \"{0}.h\"", UniformResourceIdentifier);

			// This is appended on every call, so calling ComposeCPP twice would add the using line
			// twice.
			m_builderNamespace.Append("using namespace MiroVia::Trade;\r\n");

			// The order of the arguments must match the numbered placeholders in the embedded CPP
			// template. The filter-field slot is an empty C++ string literal because auto-trade
			// scripts have no filter fields.
			return String.Format	(
										m_Template.CodeCPP,
										CompositionClass,//CompositionClass,
										"AutoTrade",	//ClassName
										"",	// Class 的繼承部份
										ClassName,	//Class'sName
										"ScriptBase",	// ScriptBase 的繼承父類別名稱

										m_builderCPPConstructor.ToString(),	// Constructor 的內容
										m_builderCPPDestructor.ToString(),	// Destructor 的內容
										m_builderCPPArgInit.ToString(),	// ArgInit 的內容
										m_builderCPPEvalInit.ToString(),	// EvalInit 的內容
										m_builderCPPPreEvalBar.ToString(),	// PreEvalBar 的內容
										m_builderCPPEvalBar.ToString(),	// EvalBar 的內容
										returnClassReturnVal,		// TA Base list
										returnClassErrMessage,		// TA Base list
										returnClassTAField,			// TA Base list
										returnClassSymbol,			// TA Base list
										m_builderCPPMemberFunc.ToString(),	// TA Base list
										"\"\"", // filter field
										m_builderCPPEvalBar_Catch.ToString(),
                                        m_builderCPPInitFncNULL.ToString()
									);
		} // end ComposeCPP

		/// <summary>
		/// 產生 H
		/// </summary>
		/// <returns></returns>
		public override string ComposeH()
		{
			// 輸出 H 內容
			if (String.IsNullOrEmpty(m_Template.CodeCPP)) return "";

			// 類別名稱
			string sHClaaName = "__" + ClassName.ToUpper() + "_H__";

			// The arguments fill the H template placeholders in order: include guard, base kind,
			// class name, parent class, members.
			return String.Format	(
										m_Template.CodeH,
										sHClaaName, // H Class Name
										"AutoTrade",		// ClassName
										ClassName,		//Class'sName
										"ScriptBase",		// ScriptBase 的繼承父類別名稱
										m_builderHMember.ToString()		// 成員變數的內容
									);
		} // end ComposeH

	} // end AutoTradeTranslator
} // end XQScriptTranslator
