using System;
using System.Collections.Generic;
using System.Linq;

using XQScriptParser;
using BrideVo.Script;
using BrideVo.Common;
using BrideVo.Script.Property.Extra;

namespace XQScriptTranslator
{
	/// <summary>
	/// OutputField資訊
	/// </summary>
	class OutputField
	{
		public int OutputFieldNum;
		public string OutputFieldValue;
		public int OutputFieldPrecision;
		public string OutputFieldName;
		public string OutputFieldOrder;
		public string Replacement;
		public string Tab;
		public int LineNum;
		public int LinePos;

		/// <summary>
		/// 初始化
		/// </summary>
		public OutputField()
		{
			OutputFieldNum = 0;
			OutputFieldValue = String.Empty;
			// -1 means "no precision given", and ComposeCPP then emits no OnOutputFieldPrecise
			// call.
			OutputFieldPrecision = -1;
			OutputFieldName = String.Empty;
			OutputFieldOrder=String.Empty;
			Replacement = String.Empty;
			Tab = String.Empty;
			LineNum = 0;
			LinePos = 0;
		} // end OutputField
	} // end OutputField

	/// <summary>
	/// SetOutputName宣告
	/// </summary>
	class SetOutputName
	{
		public int  OutputFieldNum;
		public string OutputFieldName;
		public string Replacement;
		public string Tab;
		public int LineNum;
		public int LinePos;

		/// <summary>
		/// 初始化
		/// </summary>
		public SetOutputName()
		{
			OutputFieldNum = 0;
			OutputFieldName = String.Empty;
			Replacement = String.Empty;
			Tab = String.Empty;
			LineNum = 0;
			LinePos = 0;
		} // end SetOutputName
	} // end SetOutputName

	/// <summary>
	///  Filter TA 的轉譯器
	/// </summary>
	public class FilterTranslator : BaseTranslator
	{
		/// <summary>
		/// The same rule as in the auto-trade translator applies: statements are deduplicated by
		/// their exact text before being emitted.
		/// </summary>
		private List<string> m_listQuoteSymbol = null;	// 即時報價的股票代碼
		/// <summary>
		/// These are keyed by the output number the script wrote. One number may be set several
		/// times, and each call keeps its own placeholder.
		/// </summary>
		private Dictionary<int, List<OutputField>> m_dicOutputFieldList;
		private Dictionary<int, List<SetOutputName>> m_dicSetOutputNameList;
		/// <summary>
		/// Only one output field in a script may carry a sort order; a second one raises E1063.
		/// </summary>
		private bool m_bSetOutputFieldOrder;

		/// <summary>
		/// 建構子
		/// </summary>
		/// <param name="config"></param>
		public FilterTranslator(GlobalConfig config) : base(config) { }

		/// <summary>
		/// 腳本類別
		/// </summary>
		public override ScriptType Type
		{
			get { return ScriptType.Filter; }
		} // end Type

		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="sScriptName"></param>
		/// <param name="sRetType"></param>
		/// <param name="sScriptGuid"></param>
		/// <param name="sXS"></param>
		/// <param name="sHash"></param>
		/// <param name="IsDebug"></param>
		public override void Init(string sScriptName, string sRetType, string sScriptGuid, string sXS, string sHash, bool IsDebug)
		{
			base.Init(sScriptName, sRetType, sScriptGuid, sXS, sHash, IsDebug);

			// Screening scripts do not request external-service plots.
			m_bGetExtSvcPlot = false;

			m_builderHMember.Append("\t\t\t").Append("NumericSimpleVar _RetVal;").Append("\r\n");
			// Unlike auto-trade, _RetVal gets no constructor, EvalInit or PreEvalBar setup here.
			m_builderCPPEvalBar.Append("\t\t").Append("_RetVal[0] = 0;").Append("\r\n");
			m_listQuoteSymbol = new List<string>();

			m_dicOutputFieldList = new Dictionary<int, List<OutputField>>();
			m_dicSetOutputNameList = new Dictionary<int, List<SetOutputName>>();
			m_bSetOutputFieldOrder = false;

		} // end Init

		/// <summary>
		/// 取得目前 Plot 資料的陣列 Index 位置
		/// </summary>
		/// <param name="bIncrement">是否自動遞增</param>
		/// <returns>位置</returns>
		public override int GetCurrentPlotDataIndex(bool bIncrement)
		{
			throw new ELException("E1030", 0, 0, "plot", this.Type.ToCultureName());
		} // end GetCurrentPlotDataIndex
		
		/// <summary>
		/// 取得 Plot 資料名稱陣列結構中指定 Index 的 Plot 字串
		/// </summary>
		/// <param name="nIndex">指定的 Index</param>
		/// <returns>Plot 資料名稱陣列結構中指定的 Index 所儲存的 Plot 名稱</returns>
		public override string GetPlotName(int nIndex)
		{
			throw new ELException("E1030", 0, 0, "plot", this.Type.ToCultureName());
		} // end GetPlotName

		/// <summary>
		/// 佈置輸出名稱
		/// </summary>
		/// <param name="strName"></param>
		public override void SetOutputName(int nNum, string strName, int nLineNum, int nLinePos, string strReplace, string strTab)
		{
			// Each call appends an entry, so a name set more than once keeps every placeholder to
			// be replaced later.
			if (!m_dicSetOutputNameList.ContainsKey(nNum)) m_dicSetOutputNameList.Add(nNum, new List<SetOutputName>());

			SetOutputName setOutputName = new SetOutputName();
			setOutputName.OutputFieldNum = nNum;
			setOutputName.OutputFieldName = strName;
			setOutputName.Replacement = strReplace;
			setOutputName.Tab = strTab;
			setOutputName.LineNum = nLineNum;
			setOutputName.LinePos = nLinePos;

			m_dicSetOutputNameList[nNum].Add(setOutputName);
		} // end SetOutputName

		/// <summary>
		/// 佈置輸出欄位
		/// </summary>
		/// <param name="strValue"></param>
		/// <param name="nPrecision"></param>
		/// <param name="strName"></param>
		/// <param name="nOrder"></param>
		public override void SetOutputField(int nNum, string strValue, int nPrecision, string strName, string nOrder, string strReplace, string strTab, int nLineNum, int nLinePos)
		{
			if (!m_dicOutputFieldList.ContainsKey(nNum)) m_dicOutputFieldList.Add(nNum, new List<OutputField>());

			OutputField outputField = new OutputField();
			outputField.OutputFieldNum = nNum;
			outputField.OutputFieldValue = strValue;
			outputField.OutputFieldPrecision = nPrecision;
			outputField.OutputFieldName = strName;
			outputField.OutputFieldOrder = nOrder;

			// An empty string means "no order given"; any other text, even "0", claims the single
			// allowed order slot.
			if (nOrder != String.Empty)
			{
				if (m_bSetOutputFieldOrder) throw new ELException("E1063", nLineNum, nLinePos);
				m_bSetOutputFieldOrder = true;
			}

			outputField.Replacement = strReplace;
			outputField.Tab = strTab;
			outputField.LineNum = nLineNum;
			outputField.LinePos = nLinePos;

			m_dicOutputFieldList[nNum].Add(outputField);
		} // end SetOutputField

		/// <summary>
		/// 產生SetOutputName的置換字串設定
		/// </summary>
		/// <param name="nNum"></param>
		/// <returns></returns>
		public override string GenerateReplacement_SetOutputName(int nNum)
		{
			// The tag counts the entries already recorded, so it has to be generated before the
			// matching SetOutputName call. The first tag for 3 is "[SETOUTPUTNAME3_0]" and the
			// next is "_1".
			if (!m_dicSetOutputNameList.ContainsKey(nNum)) return String.Format("[SETOUTPUTNAME{0}_0]", nNum);
			return String.Format("[SETOUTPUTNAME{0}_{1}]", nNum, m_dicSetOutputNameList[nNum].Count());
		} // end GenerateReplacement_SetOutputName

		/// <summary>
		/// 產生SetOutputField的置換字串設定
		/// </summary>
		/// <param name="nNum"></param>
		/// <returns></returns>
		public override string GenerateReplacement_OutputField(int nNum)
		{
			// This follows the same rule as above: field 2 gives "[OUTPUTFIELD2_0]", then
			// "[OUTPUTFIELD2_1]" after one SetOutputField call.
			if (!m_dicOutputFieldList.ContainsKey(nNum)) return String.Format("[OUTPUTFIELD{0}_0]", nNum);
			return String.Format("[OUTPUTFIELD{0}_{1}]", nNum, m_dicOutputFieldList[nNum].Count());
		} // end GenerateReplacement_OutputField

		/// <summary>
		/// 設定七個輸出欄位之一 Plot 的名稱
		/// </summary>
		/// <param name="nIndex">指定的輸出欄位之 Index</param>
		/// <param name="strPlotName">指定輸出欄位的名稱</param>
		public override void SetPlotName(int nIndex, string strPlotName)
		{
			throw new ELException("E1030", 0, 0, "plot", this.Type.ToCultureName());
		} // end SetPlotName

		/// <summary>
		/// 設定七個輸出欄位之一 Plot 的名稱
		/// </summary>
		/// <param name="nIndex">指定的輸出欄位之 Index</param>
		/// <param name="strPlotName">指定輸出欄位的名稱</param>
		public override void SetVirtualPlotName(int nIndex, string strPlotName)
		{
			throw new ELException("E1030", 0, 0, "plot", this.Type.ToCultureName());
		} // end SetVirtualPlotName

		/// <summary>
		/// 取得 Plot 資料名稱陣列結構中指定 Index 的 Plot 字串
		/// </summary>
		/// <param name="nIndex">指定的 Index</param>
		/// <returns>Plot 資料名稱陣列結構中指定的 Index 所儲存 Plot 名稱</returns>
		public override string GetVirtualPlotName(int nIndex)
		{
			throw new ELException("E1030", 0, 0, "plot", this.Type.ToCultureName());
		} // end GetVirtualPlotName

		/// <summary>
		/// 把輸出欄位的名稱轉為實際名稱
		/// </summary>
		/// <param name="nIndex">指定的 Index</param>
		public override void TranslateToRealPlotName(int nIndex)
		{
			throw new ELException("E1030", 0, 0, "plot", this.Type.ToCultureName());
		} // end TranslateToRealPlotName

		/// <summary>
		/// 是否取得外部服務的環境資料
		/// </summary>
		public override bool IsGetExtSvcPlot
		{
			get
			{
				throw new ELException("E1030", 0, 0, "plot", this.Type.ToCultureName());
			}
			set 
			{
				throw new ELException("E1030", 0, 0, "plot", this.Type.ToCultureName());
			}
		} // end IsGetExtSvcPlot

		/// <summary>
		/// 是否彙回回傳值 bool
		/// </summary>
		public override void SetIsBackRefRetVal(bool bBackRefRetVal)
		{
			throw new ELException("E1030", 0, 0, "BackRef RetVal", this.Type.ToCultureName());
		} // end SetIsBackRefRetVal

		/// <summary>
		/// 宣告存取即時報價的欄位
		/// </summary>
		/// <param name="nXQField">報價欄位</param>
		public override void AddSubcribeQuoteSymbol(int nXQField)
		{
			string sStatement = String.Format("{0};", nXQField);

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
			if (String.IsNullOrEmpty(m_Template.CodeCPP)) return "";

			// 產生 XS 除錯者的編程
			if (m_IsDebugMode) InitXSDebugger();

			string returnClassReturnVal = "return _RetVal[bb];";
			string returnClassErrMessage = "return \"\";";
			string returnClassTAField = "\"" + m_builderCPPTAField.ToString().TrimEnd(';') + "\"";
			string returnClassSymbol = "\"" + m_builderCPPSymbol.ToString().TrimEnd(';') + "\"";
			string returnClassFilterField = "\"" + m_builderCPPFilterField.ToString().TrimEnd(';') + "\"";
			string CompositionClass = bPreset ? String.Format("#include \"{0}_{1}.h\"", ClassName, UniformResourceIdentifier) : String.Format("#include \"{0}.h\"", UniformResourceIdentifier);

			/******************** filter field ****************************/
			// M901:因工作整序需求調整程式碼在此處調整
			m_dicOutputFieldList = m_dicOutputFieldList.OrderBy(Data => Data.Key).ToDictionary(keyvalue => keyvalue.Key, keyvalue => keyvalue.Value);
			// Both maps are rebuilt in key order, so the renumbering below follows ascending
			// script numbers.
			m_dicSetOutputNameList = m_dicSetOutputNameList.OrderBy(Data => Data.Key).ToDictionary(keyvalue => keyvalue.Key, keyvalue => keyvalue.Value);

			// 檢查SetOutputName的OuputField是否存在
			foreach (KeyValuePair<int, List<SetOutputName>> setOutputName in m_dicSetOutputNameList)
			{
				// A name without a field of the same number is an error, reported at the last
				// SetOutputName for that number.
				if (!m_dicOutputFieldList.ContainsKey(setOutputName.Key)) throw new ELException("E1051", setOutputName.Value.Last().LineNum, setOutputName.Value.Last().LinePos, setOutputName.Key);
			}

			// With no output fields, no filter statements are generated, and any placeholders stay
			// in EvalBar.
			int nOutputFieldCount = m_dicOutputFieldList.Count;
			if (nOutputFieldCount > 0)
			{
				// M902:將OutputField編號重新整序
				int nOutputFieldOrder = 1;
				foreach (KeyValuePair<int, List<OutputField>> outputField in m_dicOutputFieldList)
				{
					foreach (OutputField data in outputField.Value)
					{
						// The script's numbers are packed to 1..N in key order, so for example 2,
						// 5 and 9 become 1, 2 and 3. Names for the same key take the same new
						// number.
						data.OutputFieldNum = nOutputFieldOrder;
					} // end outputfield.Value

					if (m_dicSetOutputNameList.ContainsKey(outputField.Key))
					{
						foreach (SetOutputName data in m_dicSetOutputNameList[outputField.Key])
						{
							data.OutputFieldNum = nOutputFieldOrder;
						} // end outputfield.Value
					}

					nOutputFieldOrder++;
				} // end foreach m_dicOutputFieldList

				// 在EvalInit中把OutputField宣告為Filter
				AddCPPEvalInitStatement(String.Format("BIF::OnOutputFieldTotalCount(this, {0});", nOutputFieldCount));

				// Placeholder text in EvalBar is replaced in place. The names are handled first
				// and then the fields, each with its renumbered index.
				string strReplacement = String.Empty;

				// SetOutputName完成工作
				foreach (KeyValuePair<int, List<SetOutputName>> setOutputNameData in m_dicSetOutputNameList)
				{
					foreach (SetOutputName data in setOutputNameData.Value)
					{
						// An empty name becomes the C++ literal "", so the std::string(...) call
						// still compiles.
						if (data.OutputFieldName == String.Empty) data.OutputFieldName = String.Format("\"\"");

						strReplacement = String.Format("{0}BIF::OnOutputFieldName(this, {1}, std::string({2}).c_str());\r\n",
								data.Tab,
								data.OutputFieldNum,
								data.OutputFieldName
								);
						m_builderCPPEvalBar.Replace(data.Replacement, strReplacement);
					} // end foreach 
				} // end foreach m_dicSetOutputNameList

				foreach (KeyValuePair<int, List<OutputField>> outputFieldData in m_dicOutputFieldList)
				{
					foreach (OutputField data in outputFieldData.Value)
					{
						// One placeholder can expand into up to three statements: value, precision
						// and name. The sort order goes to EvalInit instead.
						strReplacement = String.Empty;

						// OutputField的設定只有輸出值不可為空白，其他任兩個都可是空白
						if (data.OutputFieldValue == String.Empty)
						{
							// E1051 is raised here as well, at the field's own position, when the
							// value is empty.
							throw new ELException("E1051", data.LineNum, data.LinePos, outputFieldData.Key);
						} // end if

						// 輸出值
						strReplacement += String.Format("{0}BIF::OnOutputField(this, {1}, {2});\r\n",
								data.Tab,
								data.OutputFieldNum,
								data.OutputFieldValue
								);

						// 輸出小數位數
						if (data.OutputFieldPrecision != -1)
						{
							strReplacement += String.Format("\t\t{0}BIF::OnOutputFieldPrecise(this, {1}, {2});\r\n",
								data.Tab,
								data.OutputFieldNum,
								data.OutputFieldPrecision
								);
						} // end if

						// 輸出欄位名稱
						//   M903:把OutputField名稱有進行轉換的部分做置換回去
						if (data.OutputFieldName != String.Empty)
						{
							strReplacement += String.Format("\t\t{0}BIF::OnOutputFieldName(this, {1}, std::string({2}).c_str());\r\n",
								data.Tab,
								data.OutputFieldNum,
								data.OutputFieldName
								);
						} // end if

						// 排序
						if (data.OutputFieldOrder != String.Empty)
						{
							// The order is set once in EvalInit, not on every bar; only one field
							// can reach this point.
							AddCPPEvalInitStatement(String.Format("BIF::OnOutputFieldOrder(this, {0}, {1});", data.OutputFieldNum, data.OutputFieldOrder));
						} // end if

						m_builderCPPEvalBar.Replace(data.Replacement, strReplacement);
					} // end foreach
				} // end foreach
			}
			/***************************完成*****************************/
			return String.Format
			(
                m_Template.CodeCPP,
                CompositionClass,//CompositionClass,
				"Filter",	//ClassName
				"",	// Class 的繼承部份
				this.ClassName,	//Class'sName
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
                returnClassFilterField.ToString(),	// filter field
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

			// The H template is formatted the same way as in the auto-trade translator, with the
			// base kind "Filter".
			return String.Format	(
										m_Template.CodeH,
										sHClaaName, // H Class Name
										"Filter",		// ClassName
										this.ClassName,		// Class'sName
										"ScriptBase",		// ScriptBase 的繼承父類別名稱
										m_builderHMember.ToString()		// 成員變數的內容
									);
		} // end ComposeH

	} // end FilterTranslator
} // end XQScriptTranslator
