/*
 * Translates a value-function script into C++ source and header text by filling a code template
 * with string builders that the base class collects. During translation, the output-field and
 * output-name overrides store each call under its script number. They also hand back a bracketed
 * placeholder token for the eval code. ComposeCPP later sorts these records, renumbers the fields
 * from 1 and replaces each token with generated BIF calls. Plot and quote-subscription members
 * throw error E1030, and Init must run before any recording or composing because it creates the
 * two dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XQScriptParser;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptTranslator
{
    public class ValueFunctionTranslator : BaseTranslator
    {
        #region "成员变量"
        /// <summary>
        /// 是否向前引用指标函数
        /// </summary>
        private bool m_bBackRefRetVal = false;

        /// <summary>
        /// Output-field records keyed by the script's field number; each list holds that number's
        /// SetOutputField calls in call order, and its length sets the suffix of the next
        /// placeholder token.
        /// </summary>
        private Dictionary<int, List<OutputField>> m_dicOutputFieldList;

        /// <summary>
        /// Output-name records keyed like the output fields; ComposeCPP requires that every key
        /// here also exists in the output-field dictionary.
        /// </summary>
        private Dictionary<int, List<SetOutputName>> m_dicSetOutputNameList;
        #endregion

        public ValueFunctionTranslator(GlobalConfig config) : base(config) { }

        #region "重写基类函数"

        public override BrideVo.Script.ScriptType Type => BrideVo.Script.ScriptType.ValueFunction;

        /// <summary>
        /// The generated C++ class name; ComposeH also builds the include-guard macro from it.
        /// </summary>
        public override String ClassName => "C" + m_sScriptGuid;

        /// <summary>
        /// 转译器初始化
        /// </summary>
        /// <param name="sScriptName">脚本名称</param>
        /// <param name="sRetType">返回值类型[number 或者 string]</param>
        /// <param name="sGUID">GUID号</param>
        /// <param name="sXS">XS</param>
        public override void Init(string sScriptName, string sRetType, string sGUID, string sXS, string sHash, bool IsDebug)
        {
            base.Init(sScriptName, sRetType, sGUID, sXS, sHash, IsDebug);

            // Init creates new dictionaries, so records from an earlier script are dropped
            // whenever the translator is initialised again.
            m_dicOutputFieldList = new Dictionary<int, List<OutputField>>();
            m_dicSetOutputNameList = new Dictionary<int, List<SetOutputName>>();
        }

        /// <summary>
        /// This and each plot member below throws E1030 naming "plot" and this script type, so a
        /// value-function script cannot use plot operations.
        /// </summary>
        public override int GetCurrentPlotDataIndex(bool bIncrement)
        {
            throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }

        public override string GetPlotName(int nIndex)
        {
            throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }

        public override void SetPlotName(int nIndex, string strPlotName)
        {
            throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }

        public override void SetVirtualPlotName(int nIndex, string strPlotName)
        {
            throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }

        public override string GetVirtualPlotName(int nIndex)
        {
            throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }

        public override void TranslateToRealPlotName(int nIndex)
        {
            throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName());
        }

        /// <summary>
        /// Replacement is the text that ComposeCPP later searches for in the eval-bar builder and
        /// replaces, so it must match the token placed in the generated code.
        /// </summary>
        public override void SetOutputName(int nNum, string strName, int nLineNum, int nLinePos, string strReplace, string strTab)
        {
            if (!m_dicSetOutputNameList.ContainsKey(nNum))
            {
                m_dicSetOutputNameList.Add(nNum, new List<SetOutputName>());
            }

            SetOutputName csp = new SetOutputName();
            csp.OutputFieldNum = nNum;
            csp.OutputFieldName = strName;
            csp.Replacement = strReplace;
            csp.Tab = strTab;
            csp.LineNum = nLineNum;
            csp.LinePos = nLinePos;

            m_dicSetOutputNameList[nNum].Add(csp);
        }

        /// <summary>
        /// nPrecision of -1 means no precision call is generated; nOrder is accepted but not
        /// stored.
        /// </summary>
        public override void SetOutputField(int nNum, string strValue, int nPrecision, string strName, string nOrder, string strReplace, string strTab, int nLineNum, int nLinePos)
        {
            if (!m_dicOutputFieldList.ContainsKey(nNum))
            {
                m_dicOutputFieldList.Add(nNum, new List<OutputField>());
            }

            OutputField csp = new OutputField();
            csp.OutputFieldNum = nNum;
            csp.OutputFieldValue = strValue;
            csp.OutputFieldPrecision = nPrecision;
            csp.OutputFieldName = strName;
            csp.Replacement = strReplace;
            csp.Tab = strTab;
            csp.LineNum = nLineNum;
            csp.LinePos = nLinePos;

            m_dicOutputFieldList[nNum].Add(csp);
        }

        /// <summary>
        /// The suffix is the number of records already stored for nNum, so it names the index the
        /// next record for that number will get; for example, after two SetOutputName(3, …) calls
        /// this returns "[SETOUTPUTNAME3_2]".
        /// </summary>
        public override string GenerateReplacement_SetOutputName(int nNum)
        {
            if (!m_dicSetOutputNameList.ContainsKey(nNum))
            {
                return $"[SETOUTPUTNAME{ nNum }_0]";
            }
            else
            {
                return $"[SETOUTPUTNAME{ nNum }_{ m_dicSetOutputNameList[nNum].Count() }]";
            }
        }

        /// <summary>
        /// Same scheme as the name tokens: with no field 4 recorded yet this returns
        /// "[OUTPUTFIELD4_0]".
        /// </summary>
        public override string GenerateReplacement_OutputField(int nNum)
        {
            if (!m_dicOutputFieldList.ContainsKey(nNum))
            {
                return $"[OUTPUTFIELD{ nNum }_0]";
            }
            else
            {
                return $"[OUTPUTFIELD{ nNum }_{ m_dicOutputFieldList[nNum].Count() }]";
            }
        }

        public override Boolean IsGetExtSvcPlot
        {
            get { throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName()); }
            set { throw new ELException("E1030", 0, 0, "plot", Type.ToCultureName()); }
        }

        /// <summary>
        /// Both quote-subscription overloads throw E1030 naming "Quote".
        /// </summary>
        public override void AddSubcribeQuoteSymbol(int nXQField)
        {
            throw new ELException("E1030", 0, 0, "Quote", Type.ToCultureName());
        }

        public override void AddSubcribeQuoteSymbol(string strSymbolID, int nXQField)
        {
            throw new ELException("E1030", 0, 0, "Quote", Type.ToCultureName());
        }

        public override void SetIsBackRefRetVal(bool bBackRefRetVal)
        {
            m_bBackRefRetVal = bBackRefRetVal;
        }

        #region "生成CPP代码"
        public override String ComposeCPP(bool bPreset)
        {
            // With no C++ template there is nothing to generate, and the builders are left
            // untouched.
            if (String.IsNullOrEmpty(m_Template.CodeCPP))
                return "";

            // The generated plot-data accessor returns the return-value series element, and the
            // virtual plot accessor returns an empty string.
            string sPlotData = "return _RetVal[bb];";
            string sVirtualPlotData = "return \"\";";
            string sBaseName = "ScriptFnc<" + m_sRetType + ">";
            // Trailing semicolons are trimmed and the list is wrapped as a C string literal; for
            // example, "A;B;" becomes "\"A;B\"".
            string sTAField = "\"" + m_builderCPPTAField.ToString().TrimEnd(new char[] { ';' }) + "\"";
            // A preset build includes a header named with both the class name and the identifier.
            string sInclude = bPreset ? $"#include \"{ClassName}_{UniformResourceIdentifier}.h\"" : $"#include \"{UniformResourceIdentifier}.h\"";
            // Both dictionaries are rebuilt in ascending key order so that the renumbering below
            // follows script field order.
            m_dicOutputFieldList = m_dicOutputFieldList.OrderBy(Data => Data.Key).ToDictionary(keyvalue => keyvalue.Key, keyvalue => keyvalue.Value);
            m_dicSetOutputNameList = m_dicSetOutputNameList.OrderBy(Data => Data.Key).ToDictionary(keyvalue => keyvalue.Key, keyvalue => keyvalue.Value);
            // An output name for a number with no output field raises E1051 at the position of
            // that number's last name call.
            foreach (KeyValuePair<int, List<SetOutputName>> value in m_dicSetOutputNameList)
            {
                if (m_dicOutputFieldList.ContainsKey(value.Key) == false)
                {
                    throw new ELException("E1051", value.Value.Last().LineNum, value.Value.Last().LinePos, value.Key);
                }
            }
            int _count = m_dicOutputFieldList.Count();
            if (_count > 0)
            {
                // Field numbers are compacted to 1..count in key order; for example, keys 2 and 5
                // become 1 and 2. Name records for the same key get the same new number so that
                // the generated calls match.
                int nreplaceNum = 1;
                foreach (var item in m_dicOutputFieldList)
                {
                    foreach (var item2 in item.Value)
                    {
                        item2.OutputFieldNum = nreplaceNum;
                    }
                    if (m_dicSetOutputNameList.ContainsKey(item.Key) == true)
                    {
                        foreach (var item2 in m_dicSetOutputNameList[item.Key])
                        {
                            item2.OutputFieldNum = nreplaceNum;
                        }
                    }
                    nreplaceNum++;
                }
                // The eval-init code reports how many distinct field numbers exist, which equals
                // the highest renumbered index.
                string bufferStr = $"BIF::OnOutputFieldTotalCount(this, {_count});";
                AddCPPEvalInitStatement(bufferStr);
                bufferStr = string.Empty;
                foreach (KeyValuePair<int, List<SetOutputName>> item in m_dicSetOutputNameList)
                {
                    foreach (var itemsData in item.Value)
                    {
                        // An empty name becomes the C++ literal "" so the generated std::string
                        // constructor still receives a valid argument.
                        if (itemsData.OutputFieldName == string.Empty)
                        {
                            itemsData.OutputFieldName = $"\"\"";
                        }
                        bufferStr = $"\t\t{itemsData.Tab}BIF::OnOutputFieldName(this, {itemsData.OutputFieldNum}, std::string({itemsData.OutputFieldName}).c_str());\r\n";
                        // StringBuilder.Replace swaps every occurrence of the token.
                        m_builderCPPEvalBar.Replace(itemsData.Replacement, bufferStr);
                    }
                }
                foreach (KeyValuePair<int, List<OutputField>> item in m_dicOutputFieldList)
                {
                    foreach (var itemsData in item.Value)
                    {
                        bufferStr = string.Empty;
                        // A field call with an empty value cannot produce a valid OnOutputField
                        // argument, so it raises E1051 at that call's position.
                        if (itemsData.OutputFieldValue == string.Empty)
                        {
                            throw new ELException("E1051", itemsData.LineNum, itemsData.LinePos, item.Key);
                        }
                        bufferStr += $"{itemsData.Tab}BIF::OnOutputField(this, {itemsData.OutputFieldNum}, {itemsData.OutputFieldValue});\r\n";
                        // -1 is the "no precision given" value, so a precision call is emitted
                        // only when one was supplied.
                        if (itemsData.OutputFieldPrecision != -1)
                        {
                            bufferStr += $"\t\t{itemsData.Tab}BIF::OnOutputFieldPrecise(this, {itemsData.OutputFieldNum}, {itemsData.OutputFieldPrecision});\r\n";
                        }
                        // A name given with the field itself adds its own OnOutputFieldName call
                        // after the value and precision calls.
                        if (itemsData.OutputFieldName != string.Empty)
                        {
                            bufferStr += $"\t\t{itemsData.Tab}BIF::OnOutputFieldName(this, {itemsData.OutputFieldNum}, std::string({itemsData.OutputFieldName}).c_str());\r\n";
                        }
                        m_builderCPPEvalBar.Replace(itemsData.Replacement, bufferStr);
                    }
                }
            }
            // The member-function definition returns the flag as a C++ bool literal and pairs with
            // the declaration that ComposeH adds.
            m_builderCPPMemberFunc.AppendFormat("bool {0}::IsBackRefRetVal()\n{{\n\treturn {1};\n}}", ClassName, m_bBackRefRetVal ? "true" : "false");

            // Eval code that refers to its base class through the [BASENAME] token gets the
            // concrete ScriptFnc<return type> name.
            m_builderCPPEvalBar.Replace("[BASENAME]", sBaseName);

            // Arguments are positional, so their order must match the template's numbered slots;
            // the empty-string and "\"\"" values fill slots that this script type does not use.
            return string.Format(m_Template.CodeCPP,
                sInclude,
                "ValueFunction",
                "",
                ClassName,
                sBaseName,
                m_builderCPPConstructor.ToString(),
                m_builderCPPDestructor.ToString(),
                m_builderCPPArgInit.ToString(),
                m_builderCPPEvalInit.ToString(),
                m_builderCPPPreEvalBar.ToString(),
                m_builderCPPEvalBar.ToString(),
                sPlotData,
                sVirtualPlotData,
                sTAField,
                "\"\"",
                m_builderCPPMemberFunc.ToString(),
                "\"\"",
                m_builderCPPEvalBar_Catch.ToString(),
                m_builderCPPInitFncNULL.ToString());
        }
        #endregion

        #region "生成H代码"
        public override String ComposeH()
        {
            if (String.IsNullOrEmpty(m_Template.CodeCPP))
                return "";

            string sBaseName = "ScriptFnc<" + m_sRetType + ">";
            // The include guard is the class name upper-cased and wrapped in underscores; for
            // example, "Cab1" gives "__CAB1_H__".
            string sMacro = "__" + ClassName.ToUpper() + "_H__";

            // Declares the IsBackRefRetVal override whose body ComposeCPP writes into the
            // member-function builder.
            m_builderHMember.AppendLine("\t\tvirtual bool IsBackRefRetVal();");
            string buffer1 = string.Format(m_Template.CodeH, sMacro,
                "ValueFunction",
                ClassName,
                sBaseName,
                m_builderHMember.ToString());
            return buffer1;
        }
        #endregion
        #endregion
    }
}
