/*
 * Represents a "to"/"downto" range in a case label and turns it into generated code. The
 * constructor requires both bounds to have the same type, and the node takes that type and the
 * left bound's source position as its own. NodeTranslate emits a bounds test against sVar[0].
 * NodeTranslatefor emits only the two bounds joined by a comma. NodeToBackRef passes a
 * back-reference down to both bounds.
 */
using System;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    class SEBinaryExpression_Case_For : SENode
    {
        public string Operator { get; protected set; } // to, downto
        SENode m_nodeLeft;
        SENode m_nodeRight;

        public SEBinaryExpression_Case_For(ELParserImp Parser, SENode nodeLeft, string strOP, SENode nodeRight)
            : base(Parser)
        {
            LineNumber = nodeLeft.LineNumber;
            LinePosition = nodeLeft.LinePosition;
            m_nodeLeft = nodeLeft;
            m_nodeRight = nodeRight;

            // Bounds of different types, such as a number and a string, fail with E1042, reported
            // at the right bound's position.
            if (m_nodeLeft.Type != m_nodeRight.Type)
            {
                throw new ELException("E1042", nodeRight.LineNumber, nodeRight.LinePosition, strOP);
            }

            // Upper-casing lets "to", "To" and "TO" all match the switch cases below.
            Operator = strOP.ToUpper();

            Type = m_nodeLeft.Type;
        }

        public SEBinaryExpression_Case_For(SEBinaryExpression_Case_For node)
            : base(node)
        {
            Operator = node.Operator;
            // The copy refers to the same bound nodes as the source; the bounds are not cloned.
            m_nodeLeft = node.m_nodeLeft;
            m_nodeRight = node.m_nodeRight;
        }
        public override SENode Clone()
        {
            return new SEBinaryExpression_Case_For(this);
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            m_nodeLeft = m_nodeLeft.NodeToBackRef(Parser, nodeBB);
            m_nodeRight = m_nodeRight.NodeToBackRef(Parser, nodeBB);
            return this;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab) // orig.값, #.값, 리터럴,
        {
            string strLeft = m_nodeLeft.NodeTranslate(translator, bBreak, nTab);
            string strRight = m_nodeRight.NodeTranslate(translator, bBreak, nTab);

            switch (Operator)
            {
                // For "1 to 5" this yields GreaterEq(sVar[0], 1)&&LessEq(sVar[0], 5), a test with
                // both ends included.
                case "TO":
                    return ("GreaterEq(sVar[0], " + strLeft + ")" + "&&" + "LessEq(sVar[0], " + strRight + ")");

                case "DOWNTO":
                    // Downto swaps the two tests, so "5 downto 1" checks that sVar[0] is at most 5
                    // and at least 1.
                    return ("LessEq(sVar[0], " + strLeft + ")" + "&&" + "GreaterEq(sVar[0], " + strRight + ")");
                default:
                    throw new ELException("E1001");
            }
        }


        public string NodeTranslatefor(IELTranslator translator) // orig.값, #.값, 리터럴,
        {
            // Both bounds are translated with bBreak false and tab depth zero, because only the
            // bare values are wanted.
            string strLeft = m_nodeLeft.NodeTranslate(translator, false, 0);
            string strRight = m_nodeRight.NodeTranslate(translator, false, 0);

            switch (Operator)
            {
                case "TO":
                case "DOWNTO":
                    return (strLeft + "," + strRight);

                default:
                    throw new ELException("E1001");
            }
        }

        /// <summary>
        /// Node의 소스 획득 메서드.
        /// </summary>
        /// <returns></returns>
        public override string GetELCode()
        {
            // No spaces are inserted, so bounds 1 and 5 give "(1TO5)".
            return "(" + m_nodeLeft.GetELCode() + Operator + m_nodeRight.GetELCode() + ")";
        }
    }
}
