/*
 * An expression node for prefix NOT, minus and plus: the constructor checks the operator against
 * the operand's type and takes on the operand's type, and translation wraps the operand's C++ text
 * in parentheses.
 */
using System;
using XQScriptParser.Var;
using BrideVo.Common;




namespace XQScriptParser.Node
{
    class SEUnaryExpression : SENode
    {
        private string m_strOP;
        private SENode m_nodeExpr;

        public SEUnaryExpression(ELParserImp Parser, string strOP, SENode nodeExpr):base(Parser)
        {
            m_nodeExpr = nodeExpr;

            // Upper-cased so not and NOT reach the same case in NodeTranslate.
            m_strOP = strOP.ToUpper();

            // E1044 is raised for a string operand, for NOT on a number, and for + or - on a
            // true/false value.
            if (m_nodeExpr.Type == ELType.Str)
            {
                throw new ELException("E1044",m_nodeExpr.LineNumber,m_nodeExpr.LinePosition,strOP);
            }

            if (m_nodeExpr.Type == ELType.Num && m_strOP == "NOT")
            {
                throw new ELException("E1044", m_nodeExpr.LineNumber, m_nodeExpr.LinePosition, strOP);
            }

            if (m_nodeExpr.Type == ELType.TF)
            {
                if (m_strOP == @"-" || m_strOP == @"+")
                {
                    throw new ELException("E1044", m_nodeExpr.LineNumber, m_nodeExpr.LinePosition, strOP);
                }
            }

            Type = m_nodeExpr.Type;

            IsInput = m_nodeExpr.IsInput;
        }

        public SEUnaryExpression(SEUnaryExpression node) : base(node)
        {
            // The copy shares the operand node with the original.
            m_nodeExpr = node.m_nodeExpr;
            m_strOP = node.m_strOP;
        }

        public override SENode Clone()
        {
            return new SEUnaryExpression(this);
        }

        

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // The offset is pushed into the operand, so -x[1] means -(x[1]); a literal operand
            // comes back unchanged.
            m_nodeExpr = m_nodeExpr.NodeToBackRef(Parser, nodeBB);

            return this;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {

            switch (m_strOP)
            {
                case "NOT":
                    return @"(!" + m_nodeExpr.NodeTranslate(translator, bBreak, nTab) + ")";
                case "-":
                    return @"(-" + m_nodeExpr.NodeTranslate(translator, bBreak, nTab) + ")";
                case "+":
                    return "(" + m_nodeExpr.NodeTranslate(translator, bBreak, nTab) + ")";
                default:
                    throw new Exception("SEUnaryExpression:NodeTranslate: wrong OP");
            }
        }

        public bool IsLiteral
        {
            get { return m_nodeExpr is SENumber; }
        }

        public string GetOP { get { return m_strOP; } }

        /// <summary>
        /// Parses the operand's token text and negates it for minus: -3 gives -3.0 and +3 gives
        /// 3.0; for any operand other than a number literal it is 0.
        /// </summary>
        public double LiteralValue
        {
            get
            {
                if (m_nodeExpr is SENumber)
                {
                    if (m_strOP == "-")
                        return Double.Parse(m_nodeExpr.TokenText) * -1;
                    return Double.Parse(m_nodeExpr.TokenText);
                }
                return 0;
            }
        }

        public override string GetELCode()
        {
            // Operator then operand code: - and 3 give -3.
            return m_strOP + m_nodeExpr.GetELCode();

        }


    }
}
