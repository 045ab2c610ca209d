/*
 * Represents a single-operand case label, such as "= 5", that is compared against sVar[0]. The
 * constructor upper-cases the operator, rejects operators that do not suit the operand's type, and
 * takes the operand's type as its own. NodeTranslate emits one comparison helper call for each
 * relational operator. IsLiteral reports whether the operand is a numeric literal, and GetOP
 * returns the operator that was used.
 */
using System;
using BrideVo.Common;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    class SEUnaryExpression_Case : SENode
    {
        string m_strOP; // +, -, not
        SENode m_nodeExpr;
        public SEUnaryExpression_Case(ELParserImp Parser, string strOP, SENode nodeExpr)
            : base(Parser)
        {
            m_nodeExpr = nodeExpr;
            m_strOP = strOP.ToUpper();

            // String operands accept only the six comparison operators, so "+" or "NOT" with a
            // string fails with E1044.
            if (m_nodeExpr.Type == ELType.String)
            {
                if (!m_strOP.Equals("=") && !m_strOP.Equals("<>") && !m_strOP.Equals(">") && !m_strOP.Equals("<") && !m_strOP.Equals(">=") && !m_strOP.Equals("<="))
                {
                    throw new ELException("E1044", m_nodeExpr.LineNumber, m_nodeExpr.LinePosition, strOP);
                }
            }
            else if (m_nodeExpr.Type == ELType.Number)
            {
                // Number operands reject only NOT, and Boolean operands below reject only "+" and
                // "-". Operands of any other type are not checked.
                if (m_strOP.Equals("NOT"))
                {
                    throw new ELException("E1044", m_nodeExpr.LineNumber, m_nodeExpr.LinePosition, strOP);
                }
            }
            else if (m_nodeExpr.Type == ELType.Boolean)
            {
                if (m_strOP.Equals("-") || m_strOP.Equals("+"))
                {
                    throw new ELException("E1044", m_nodeExpr.LineNumber, m_nodeExpr.LinePosition, strOP);
                }
            }
            Type = m_nodeExpr.Type;
        }

        public SEUnaryExpression_Case(SEUnaryExpression_Case node)
            : base(node)
        {
            // The copy shares the operand node with the source rather than cloning it.
            m_nodeExpr = node.m_nodeExpr;
            m_strOP = node.m_strOP;
        }
        public override SENode Clone()
        {
            return new SEUnaryExpression_Case(this);
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Only the operand is rewritten by the back-reference.
            m_nodeExpr = m_nodeExpr.NodeToBackRef(Parser, nodeBB);
            return this; // 자기자신을 리턴.
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab) // orig.값, #.값, 리터럴, BIF Function??
        {
            System.Text.StringBuilder strRet = new System.Text.StringBuilder();
            switch (m_strOP)
            {
                case ("<>"):
                    // "<> 3" becomes (NotEq(sVar[0],3)). Each case wraps the translated operand in
                    // the matching helper, and every comparison is made against sVar[0].
                    strRet.Append("(NotEq(sVar[0]," + m_nodeExpr.NodeTranslate(translator, bBreak, nTab) + "))");
                    break;
                case ("="):
                    strRet.Append("(Eq(sVar[0]," + m_nodeExpr.NodeTranslate(translator, bBreak, nTab) + "))");
                    break;
                case (">"):
                    strRet.Append("(Greater(sVar[0]," + m_nodeExpr.NodeTranslate(translator, bBreak, nTab) + "))");
                    break;
                case (">="):
                    strRet.Append("(GreaterEq(sVar[0]," + m_nodeExpr.NodeTranslate(translator, bBreak, nTab) + "))");
                    break;
                case ("<"):
                    strRet.Append("(Less(sVar[0]," + m_nodeExpr.NodeTranslate(translator, bBreak, nTab) + "))");
                    break;
                case ("<="):
                    strRet.Append("(LessEq(sVar[0]," + m_nodeExpr.NodeTranslate(translator, bBreak, nTab) + "))");
                    break;
                default:
                    // Operators that pass the constructor checks but are not comparisons fail
                    // here, at translation. Examples are "-" on a number and NOT on a boolean.
                    throw new Exception("SEUnaryExpression:NodeTranslate: wrong OP");
            }
            return strRet.ToString();
        }

        /// <summary>
        /// 피연산자가 숫자 리터럴인지 검사
        /// </summary>
        public bool IsLiteral
        {
            // Only an SENumber operand counts; a string operand or any expression gives false.
            get { return m_nodeExpr is SENumber; }
        }

        /// <summary>
        /// Case문의 연산자 검사
        /// </summary>
        /// <returns></returns>
        public string GetOP
        {
            // The operator comes back in its upper-cased form, for example "NOT" for "not".
            get { return m_strOP; }
        }

        /// <summary>
        /// Node의 소스 획득 메서드.
        /// </summary>
        /// <returns></returns>
        public override string GetELCode()
        {
            // No space is inserted, so "= 5" gives "=5".
            return m_strOP + m_nodeExpr.GetELCode();
        }
    }
}
