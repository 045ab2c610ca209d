/*
 * Reads a plot's value some bars back. The node is Number-typed and carries the plot number plus
 * an optional index expression, which NodeToBackRef builds up. NodeTranslate looks up the plot's
 * generated symbol and emits a GetValue call at the current bar minus the index and minus one
 * more.
 */
using System;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    /// <summary>
    /// Plot값 조회 및 설정.
    /// </summary>
    class SEPlotReference : SENode
    {
        SENode m_nodeIndex = null;     	// 참조문에 표현된 상대값
        int m_nPlotNumber;              // 참조한 Plot 번호

        public SEPlotReference(ELParserImp Parser, int nPlotNumber)
            : base(Parser)
        {
            Type = ELType.Number;
            m_nodeIndex = null;
            m_nPlotNumber = nPlotNumber;
        }

        /// <summary>A reference to PlotN by name ("plot" alone is Plot1).</summary>
        public SEPlotReference(ELParserImp Parser, ScriptType scriptType, string strPlotName)
            : this(Parser, strPlotName.Length > 4 ? int.Parse(strPlotName.Substring(4)) : 1)
        {
        }
        public SEPlotReference(SEPlotReference node)
            : base(node)
        {
            m_nodeIndex = node.m_nodeIndex;
            m_nPlotNumber = node.m_nPlotNumber;
        }
        public override SENode Clone()
        {
            return new SEPlotReference(this);
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            if (m_nodeIndex == null)
            {
                // The first back-reference becomes the index as it is.
                m_nodeIndex = nodeBB;
            }
            else if (m_nodeIndex is SENumber && nodeBB is SENumber)
            {
                // Two numeric literals are folded while parsing, so back-references of 2 and then
                // 3 leave a single SENumber 5.
                SENumber num1 = m_nodeIndex as SENumber;
                SENumber num2 = nodeBB as SENumber;
                m_nodeIndex = new SENumber(Parser, (num1.Value + num2.Value).ToString());
            }
            else
            {
                // Any other combination is kept as a "+" expression of the existing index and the
                // new one.
                m_nodeIndex = new SEBinaryExpression(Parser, m_nodeIndex, "+", nodeBB);
            }
            return this;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string strSymbol = translator.GetPlotName(m_nPlotNumber);
            if (strSymbol == "") // plot이 제대로 생성되었는지 검사
            {
                // If the translator does not know the plot number, translation fails with a plain
                // exception.
                throw new Exception("Wrong expression.");
            }

            string strOffset = " - 1"; // 자기자신 포함
            if (m_nodeIndex != null)
            {
                // For plot symbol p with index 3 this gives p->GetValue(BIF::CurrentBar(this) - 3
                // - 1). With no index, it uses CurrentBar(this) - 1.
                strOffset = string.Format(" - {0} - 1", m_nodeIndex.NodeTranslate(translator, bBreak, nTab));
            }
            return string.Format("{0}->GetValue(BIF::CurrentBar(this){1})", strSymbol, strOffset);
        }
    }
}
