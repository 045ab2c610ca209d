/*
 * Builds a binary-operator node at parse time and checks its operands before accepting it. Both
 * sides must share a type, arrays need indices, and market nodes are refused. Each operator has
 * its own type rule. The result type is the operand type for arithmetic and eBool for everything
 * else. NodeTranslate then turns the operator into C++ text, using helper calls for comparisons
 * and division, C++ operators for logic, and infix form for +, - and *.
 */
using System;
using XQScriptParser.Var;
using XQScriptParser.Object;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEBinaryExpression : SENode
    {
        private string m_strOP;
        private SENode m_nodeLeft;
        private SENode m_nodeRight;

        public SEBinaryExpression(ELParserImp Parser, SENode nodeLeft, string strOP, SENode nodeRight)
            : base(Parser)
        {
            // The node takes the left operand's position, so errors about the whole expression
            // point at where it starts.
            LineNumber = nodeLeft.LineNumber;
            LinePosition = nodeLeft.LinePosition;

            m_nodeLeft = nodeLeft;
            m_nodeRight = nodeRight;

            // check types of two nodes are same 
            if (m_nodeLeft.Type != m_nodeRight.Type)
            {
                // The error is reported at the right operand, where the mismatch shows up. For
                // example, a number compared with a string fails here before any operator rule is
                // checked.
                throw new ELException("E1042", m_nodeRight.LineNumber, m_nodeRight.LinePosition, strOP);
            }

            // check arrays without indice
            if (m_nodeLeft is SEVarRefNode)
            {
                SEVarRefNode node = (SEVarRefNode)m_nodeLeft;
                if (node.IsArray && (node.GetListIndices == null))
                {
                    throw new ELException("E1010", m_nodeLeft.LineNumber, m_nodeLeft.LinePosition);
                }
            }

            if (m_nodeRight is SEVarRefNode)
            {
                SEVarRefNode node = (SEVarRefNode)m_nodeRight;
                if (node.IsArray && (node.GetListIndices == null))
                {
                    throw new ELException("E1010", m_nodeRight.LineNumber, m_nodeRight.LinePosition);
                }
            }

            // Market nodes are refused on either side (E1078), and their EL text goes into the
            // message.
            if (m_nodeLeft is SEMarket)
            {
                throw new ELException("E1078", m_nodeLeft.LineNumber, m_nodeLeft.LinePosition, m_nodeLeft.GetELCode());
            }
            if (m_nodeRight is SEMarket)
            {
                throw new ELException("E1078", m_nodeRight.LineNumber, m_nodeRight.LinePosition, m_nodeRight.GetELCode());
            }

            // The operator is stored upper-cased so that "and", "or" and "xor" match the checks
            // and the switch below. Error messages still show the operator as written.
            m_strOP = strOP.ToUpper();

            if (m_strOP == "AND" || m_strOP == "OR" || m_strOP == "XOR")
            {
                if (m_nodeLeft.Type != ELType.eBool)
                {
                    throw new ELException("E1043", m_nodeLeft.LineNumber, m_nodeLeft.LinePosition, strOP);
                }
            }

            // Booleans take only the logical operators and equality, so "true + false" or "true >
            // false" throws E1043. Both types are already equal, so checking the left side covers
            // both.
            if ((m_strOP != "AND") && (m_strOP != "OR") && (m_strOP != "XOR") && (m_strOP != "=") && (m_strOP != "<>"))
            {
                if (m_nodeLeft.Type == ELType.eBool)
                {
                    throw new ELException("E1043", m_nodeLeft.LineNumber, m_nodeLeft.LinePosition, strOP);
                }
            }

            // Strings allow "+" and the six comparisons; "-", "*", "/" and the logical operators
            // on strings throw E1043.
            if (m_nodeLeft.Type == ELType.eString)
            {
                if ((m_strOP != "+") && (m_strOP != "=") && (m_strOP != "<>") && (m_strOP != ">") && (m_strOP != "<") && (m_strOP != ">=") && (m_strOP != "<="))
                {
                    throw new ELException("E1043", m_nodeLeft.LineNumber, m_nodeLeft.LinePosition, strOP);
                }
            }

            // Arithmetic keeps the operand type: double + double is double, string + string is
            // string. The node counts as input-only when both sides are. Every other operator
            // yields eBool, and IsInput is left unset.
            if ((m_strOP == "+") || (m_strOP == "-") || (m_strOP == "*") || (m_strOP == "/"))
            {
                Type = m_nodeLeft.Type;
                if (m_nodeLeft.IsInput && m_nodeRight.IsInput)
                {
                    IsInput = true;
                }
            }
            else
            {
                Type = ELType.eBool;
            }
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="node"></param>
        public SEBinaryExpression(SEBinaryExpression node)
            : base(node)
        {
            // Child nodes are not cloned, so the copy and the original refer to the same operand
            // objects.
            m_strOP = node.m_strOP;
            m_nodeLeft = node.m_nodeLeft;
            m_nodeRight = node.m_nodeRight;
            IsInput = node.IsInput;
        }
        public override SENode Clone()
        {
            return new SEBinaryExpression(this);
        }

        #region read script...
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // The back-reference is pushed into both operands. Each may return a replacement node,
            // which is stored back in its place.
            m_nodeLeft = m_nodeLeft.NodeToBackRef(Parser, nodeBB);
            m_nodeRight = m_nodeRight.NodeToBackRef(Parser, nodeBB);
            return this;
        }
        #endregion

        #region Format...
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string strLeft = m_nodeLeft.NodeTranslate(translator, bBreak, nTab);
            string strRight = m_nodeRight.NodeTranslate(translator, bBreak, nTab);

            // Comparisons and "/" become helper calls, and AND, OR and XOR become C++ &&, || and
            // ^. Only +, - and * fall through to the infix default.
            switch (m_strOP)
            {
                case "<>":
                    return "NotEq(" + strLeft + ", " + strRight + ")";

                case "=":
                    return "Eq(" + strLeft + ", " + strRight + ")";

                case ">":
                    return "Greater(" + strLeft + ", " + strRight + ")";

                case ">=":
                    return "GreaterEq(" + strLeft + ", " + strRight + ")";

                case "<":
                    return "Less(" + strLeft + ", " + strRight + ")";

                case "<=":
                    return "LessEq(" + strLeft + ", " + strRight + ")";

                case "AND":
                    return ("(" + strLeft + "&&" + strRight + ")");

                case "OR":
                    return ("(" + strLeft + "||" + strRight + ")");

                case "XOR":
                    return ("(" + strLeft + "^" + strRight + ")");

                case "/":
                    return "Divide(" + strLeft + ", " + strRight + ")";

                default:
                    {
                        // A string literal operand is wrapped in std::string, so "+" between two
                        // literals becomes C++ string concatenation rather than addition of two
                        // character arrays.
                        if (m_nodeLeft is SEString)
                            strLeft = string.Format(" std::string({0}) ", strLeft);

                        if (m_nodeRight is SEString)
                            strRight = string.Format(" std::string({0}) ", strRight);

                        return ("(" + strLeft + m_strOP + strRight + ")");
                    }
            }
        }

        public override string GetELCode()
        {
            return "(" + m_nodeLeft.GetELCode() + m_strOP + m_nodeRight.GetELCode() + ")";
        }

        public override string ToString()
        {
            return string.Format("{0}{1}{2}", m_nodeLeft, m_strOP, m_nodeRight);
        }
        #endregion

    }
}
