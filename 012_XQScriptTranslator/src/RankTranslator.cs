/*
 * Translates a rank script, which writes rows of output fields, into C++ source. Init adds a
 * numeric _RetVal member to the header, the constructor and the evaluation set-up, and the
 * template's numeric return slot reads it. While the script is walked, SetOutputName and
 * SetOutputField record each call under its field number, and the evaluation code holds a
 * placeholder token from the matching GenerateReplacement method. ComposeCPP checks that every
 * named field has output, renumbers the fields into a dense 1..N sequence, and swaps each token
 * for BIF calls before filling the template. Plot, quote and back-reference calls are refused with
 * E1030.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptTranslator
{
    /// <summary>
    /// 輸出檔語言轉換器
    /// </summary>
    public class RankTranslator : BaseTranslator
    {
        #region local member var
        /// <summary>
        /// Output-field records grouped by the field number the script used, with one record per
        /// call.
        /// </summary>
        Dictionary<Int32, List<OutputField>> m_dicOutputFieldList;
        /// <summary>
        /// Name records grouped the same way; a number can have names but no field only until
        /// ComposeCPP checks it.
        /// </summary>
        Dictionary<Int32, List<SetOutputName>> m_dicSetOutputNameList;
        #endregion

        #region 建構子
        /// <summary>
        /// 建構子
        /// </summary>
        public RankTranslator(GlobalConfig config)
            : base(config)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// 腳本類型
        /// </summary>
        public override BrideVo.Script.ScriptType Type { get { return BrideVo.Script.ScriptType.Rank; } }
        #endregion

        #region method
        /// <summary>
        /// 初始化ScriptTranslator內部參數
        /// </summary>
        /// <param name="sScriptName">Script的名稱</param>
        public override void Init(String sScriptName, String sRetType, String sGUID, String sXS, String sHash, Boolean IsDebug)
        {
            // Base initialization runs first, so the _RetVal lines below are appended after
            // anything the base already placed in those builders.
            base.Init(sScriptName, sRetType, sGUID, sXS, sHash, IsDebug);

            m_bGetExtSvcRank = false;

            // The member is declared in the header and bound to the script in the constructor. At
            // each evaluation start it is reset, initialized to 0 and restored, and ComposeCPP
            // returns _RetVal[bb] from it.
            m_builderHMember.Append("\t\t\t").Append("NumericSimpleVar _RetVal;").Append("\r\n");
            m_builderCPPConstructor.Append("\t").Append("_RetVal.SetScriptBase(this);").Append("\r\n");
            m_builderCPPEvalInit.Append("\t").Append("_RetVal.Reset();").Append("\r\n");
            m_builderCPPEvalInit.Append("\t").Append("_RetVal.Init(0);").Append("\r\n");
            m_builderCPPEvalInit.Append("\t").Append("_RetVal.Restore();").Append("\r\n");

            // Created here, so Init must come before any SetOutputName or SetOutputField call.
            m_dicOutputFieldList = new Dictionary<Int32, List<OutputField>>();
            m_dicSetOutputNameList = new Dictionary<Int32, List<SetOutputName>>();
        }

        #region Plot
        /// <summary>
        /// 取得輸出資料欄位(不支援)
        /// </summary>
        /// <param name="bIncrement"></param>
        /// <returns></returns>
        public override int GetCurrentPlotDataIndex(Boolean bIncrement)
        {
            // Plot members raise E1030, because rank scripts produce output fields instead of
            // plots.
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
        /// 設定輸出檔欄位名稱
        /// </summary>
        /// <param name="nNum">輸出檔欄位名稱序號</param>
        /// <param name="strName">輸出檔欄位名稱</param>
        /// <param name="nLineNum">行號</param>
        /// <param name="nLinePos">行位置</param>
        /// <param name="strReplace">代替輸出的字串</param>
        public override void SetOutputName(int nNum, string strName, int nLineNum, int nLinePos, string strReplace, string strTab)
        {
            // The first call for a number creates its list, and later calls append to it, so the
            // records keep their call order.
            if (m_dicSetOutputNameList.ContainsKey(nNum) == false)
                m_dicSetOutputNameList.Add(nNum, new List<SetOutputName>());

            SetOutputName setOutputName = new SetOutputName();
            setOutputName.OutputFieldNum = nNum;
            setOutputName.OutputFieldName = strName;
            setOutputName.Replacement = strReplace;
            setOutputName.Tab = strTab;
            setOutputName.LineNum = nLineNum;
            setOutputName.LinePos = nLinePos;

            // The record keeps the replacement token and the source position, so ComposeCPP can
            // substitute the token and report E1051 at this place.
            m_dicSetOutputNameList[nNum].Add(setOutputName);
        }
        /// <summary>
        /// 設定輸出檔欄位
        /// </summary>
        /// <param name="nNum">輸出檔欄位序號</param>
        /// <param name="strValue">輸出檔欄位值</param>
        /// <param name="nPrecision">精度</param>
        /// <param name="strName">輸出檔欄位名稱</param>
        /// <param name="nOrder">輸出原始設定順序號</param>
        /// <param name="nLineNum">行號</param>
        /// <param name="nLinePos">行位置</param>
        /// <param name="strReplace">代替輸出的字串</param>
        public override void SetOutputField(int nNum, string strValue, int nPrecision, string strName, string nOrder, string strReplace, string strTab, int nLineNum, int nLinePos)
        {
            // Grouped per field number in the same way as SetOutputName.
            if (m_dicOutputFieldList.ContainsKey(nNum) == false)
                m_dicOutputFieldList.Add(nNum, new List<OutputField>());

            OutputField outputField = new OutputField();
            outputField.OutputFieldNum = nNum;
            outputField.OutputFieldValue = strValue;
            outputField.OutputFieldPrecision = nPrecision;
            outputField.OutputFieldName = strName;
            outputField.Replacement = strReplace;
            outputField.Tab = strTab;
            outputField.LineNum = nLineNum;
            outputField.LinePos = nLinePos;

            m_dicOutputFieldList[nNum].Add(outputField);
        }
        /// <summary>
        /// 產生替换字串
        /// </summary>
        /// <param name="nNum"></param>
        /// <returns></returns>
        public override string GenerateReplacement_SetOutputName(int nNum)
        {
            // The suffix is the number of records already stored for this field number, taken
            // before the next record is added: with none the token is [SETOUTPUTNAME3_0], and
            // after one it is [SETOUTPUTNAME3_1], so each call gets its own token.
            if (m_dicSetOutputNameList.ContainsKey(nNum) == false)
                return String.Format("[SETOUTPUTNAME" + nNum + "_0]");
            else
                return String.Format("[SETOUTPUTNAME" + nNum + "_" + m_dicSetOutputNameList[nNum].Count() + "]");
        }
        /// <summary>
        /// 產生替换字串
        /// </summary>
        /// <param name="nNum"></param>
        /// <returns></returns>
        public override string GenerateReplacement_OutputField(int nNum)
        {
            // Same counting scheme for output fields, so the first token for field 2 is
            // [OUTPUTFIELD2_0].
            if (m_dicOutputFieldList.ContainsKey(nNum) == false)
                return String.Format("[OUTPUTFIELD" + nNum + "_0]");
            else
                return String.Format("[OUTPUTFIELD" + nNum + "_" + m_dicOutputFieldList[nNum].Count() + "]");
        }
        #endregion

        #region 走訪
        /// <summary>
        /// 註冊外掛程式(不支援)
        /// </summary>
        public override Boolean IsGetExtSvcPlot { get { throw new XQScriptParser.ELException("E1030", 0, 0, "plot", Type.ToCultureName()); } set { throw new XQScriptParser.ELException("E1030", 0, 0, "plot", Type.ToCultureName()); } }
        #endregion

        /// <summary>
        /// 設定是否為看漲型類型, 若為是就會在SaveResult存入RetVal, 並加註明這是看漲型.(不支援)
        /// </summary>
        /// <param name="bBackRefRetVal"></param>
        public override void SetIsBackRefRetVal(Boolean bBackRefRetVal)
        {
            // Back-referenced return values are refused with E1030.
            throw new XQScriptParser.ELException("E1030", 0, 0, "BackRef RetVal", Type.ToCultureName());
        }

        /// <summary>
        /// 添加訂閱報價商品以及商品欄位
        /// </summary>
        /// <param name="nXQField">欄位ID</param>
        public override void AddSubcribeQuoteSymbol(Int32 nXQField)
        {
            // Quote subscriptions are refused as well; the symbol slot in ComposeCPP still reads
            // whatever m_builderCPPSymbol already holds.
            throw new XQScriptParser.ELException("E1030", 0, 0, "Quote", Type.ToCultureName());
        }

        /// <summary>
        /// 添加訂閱報價商品以及商品欄位
        /// </summary>
        /// <param name="strSymbolID">商品ID</param>
        /// <param name="nXQField">欄位ID</param>
        public override void AddSubcribeQuoteSymbol(String strSymbolID, Int32 nXQField)
        {
            throw new XQScriptParser.ELException("E1030", 0, 0, "Quote", Type.ToCultureName());
        }

        /// <summary>
        /// 產生CPP原始碼
        /// </summary>
        public override String ComposeCPP(Boolean bPreset)
        {
            // Without a template nothing is produced, and the records keep their original numbers.
            if (String.IsNullOrEmpty(m_Template.CodeCPP))
                return "";

            // The numeric return slot reads _RetVal at index bb; the string slot returns an empty
            // string.
            String strRetuenP5 = "return _RetVal[bb];";
            String strRetuenP6 = "return \"\";";
            String strTAField = String.Format("\"{0}\"", m_builderCPPTAField.ToString().TrimEnd(';'));
            String strSymbol = String.Format("\"{0}\"", m_builderCPPSymbol.ToString().TrimEnd(';'));
            String strBaseSrcfilename = bPreset ? "#include \"{0}_{1}.h\"".FormatTo(ClassName, this.UniformResourceIdentifier) : "#include \"{0}.h\"".FormatTo(this.UniformResourceIdentifier);
            // Both maps are rebuilt from key-ordered sequences so the loops below visit field
            // numbers in ascending order, which the renumbering relies on.
            m_dicOutputFieldList = m_dicOutputFieldList.OrderBy(Data => Data.Key).ToDictionary(keyvalue => keyvalue.Key, keyvalue => keyvalue.Value);
            m_dicSetOutputNameList = m_dicSetOutputNameList.OrderBy(Data => Data.Key).ToDictionary(keyvalue => keyvalue.Key, keyvalue => keyvalue.Value);

            // A number that has names but no output field raises E1051 at the position of its last
            // name call; for example, a name for field 4 when only fields 1 and 2 exist fails
            // here.
            foreach (KeyValuePair<int, List<SetOutputName>> data in m_dicSetOutputNameList)
            {
                //矯正SetOutputName和OutputField對換的情況
                if (m_dicOutputFieldList.ContainsKey(data.Key) == false)
                    throw new XQScriptParser.ELException("E1051"
                        , data.Value.Last().LineNum
                        , data.Value.Last().LinePos
                        , data.Key);
            }

            // N counts distinct field numbers, not calls: fields 2, 5 and 2 again give 2.
            int nOutputFieldCount = m_dicOutputFieldList.Count;
            if (nOutputFieldCount > 0)
            {
                #region 合併原始碼
                // Renumbering compacts the numbers to 1..N in ascending key order, so fields 2, 5
                // and 9 become 1, 2 and 3, and names under the same key take the same new number.
                // The dictionary keys themselves do not change.
                Int32 nIndex = 1;
                foreach (KeyValuePair<Int32, List<OutputField>> data in m_dicOutputFieldList)
                {
                    foreach (OutputField field in data.Value)
                    {
                        field.OutputFieldNum = nIndex;
                    }
                    //非必須完整八行輸出
                    if (m_dicSetOutputNameList.ContainsKey(data.Key))
                        foreach (SetOutputName outputName in m_dicSetOutputNameList[data.Key])
                        {
                            outputName.OutputFieldNum = nIndex;
                        }
                    nIndex++;
                }

                // The runtime is given the total field count at the start of each evaluation.
                AddCPPEvalInitStatement(String.Format("BIF::OnOutputFieldTotalCount(this, {0});", nOutputFieldCount));
                //設定列表名稱
                String sStatement = string.Empty;
                // Names are resolved first: each name token in the evaluation code becomes an
                // OnOutputFieldName call that uses the new number.
                foreach (KeyValuePair<Int32, List<SetOutputName>> data in m_dicSetOutputNameList)
                {
                    foreach (SetOutputName item in data.Value)
                    {
                        // An empty name is replaced with the C++ literal "", so std::string still
                        // receives a valid argument.
                        if (item.OutputFieldName == String.Empty)
                            item.OutputFieldName = String.Format(@"""""");

                        // item.Tab and the two leading tabs indent the call, and OutputFieldName
                        // is inserted as a C++ expression.
                        sStatement = String.Format("\t\t{0}BIF::OnOutputFieldName(this, {1}, std::string({2}).c_str());"
                            + "\r\n"
                            , item.Tab
                            , item.OutputFieldNum
                            , item.OutputFieldName);
                        // Replace acts on every occurrence, and because each call has its own
                        // token, only that call's site changes.
                        m_builderCPPEvalBar.Replace(item.Replacement, sStatement);
                    }
                }
                //設定輸出
                foreach (KeyValuePair<Int32, List<OutputField>> data in m_dicOutputFieldList)
                {
                    foreach (OutputField item in data.Value)
                    {
                        sStatement = String.Empty;
                        // A field with no value cannot produce an OnOutputField call, so it is
                        // reported as E1051 at its own position.
                        if (item.OutputFieldValue == String.Empty)
                            throw new XQScriptParser.ELException("E1051", item.LineNum, item.LinePos, data.Key);

                        // The first line has no leading tabs because it replaces the token in
                        // place; any extra lines add two tabs plus item.Tab.
                        sStatement += String.Format("{0}BIF::OnOutputField(this, {1}, {2});"
                            + "\r\n"
                            , item.Tab
                            , item.OutputFieldNum
                            , item.OutputFieldValue);
                        // A precision of -1 means none was given, so no OnOutputFieldPrecise call
                        // is emitted; a precision of 2 would add OnOutputFieldPrecise(this, n, 2).
                        if (item.OutputFieldPrecision != -1)
                        {
                            sStatement += String.Format("\t\t{0}BIF::OnOutputFieldPrecise(this, {1}, {2});"
                                + "\r\n"
                                , item.Tab
                                , item.OutputFieldNum
                                , item.OutputFieldPrecision);
                        }
                        // A name passed together with the field adds its own OnOutputFieldName
                        // call after the value.
                        if (item.OutputFieldName != String.Empty)
                        {
                            sStatement += String.Format("\t\t{0}BIF::OnOutputFieldName(this, {1}, std::string({2}).c_str());"
                                + "\r\n"
                                , item.Tab
                                , item.OutputFieldNum
                                , item.OutputFieldName);
                        }
                        // The token is replaced by the one to three assembled statements.
                        m_builderCPPEvalBar.Replace(item.Replacement, sStatement);
                    }
                }
                #endregion
            }

            // Slot {14} gets the quoted symbol list, slot {16} gets an empty literal, and the base
            // class is ScriptBase.
            return String.Format(m_Template.CodeCPP, strBaseSrcfilename, "Rank", "", ClassName, "ScriptBase", m_builderCPPConstructor.ToString(), m_builderCPPDestructor.ToString(), m_builderCPPArgInit.ToString(), m_builderCPPEvalInit.ToString(), m_builderCPPPreEvalBar.ToString(), m_builderCPPEvalBar.ToString(), strRetuenP5, strRetuenP6, strTAField, strSymbol, m_builderCPPMemberFunc.ToString(), "\"\"", m_builderCPPEvalBar_Catch.ToString(), m_builderCPPInitFncNULL.ToString());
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
            return String.Format(m_Template.CodeH, ucClassName, "Rank", ClassName, "ScriptBase", m_builderHMember.ToString());
        }
        #endregion
    }
}
