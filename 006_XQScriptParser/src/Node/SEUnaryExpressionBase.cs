/*
 * Base node for a prefix operator applied to one subexpression. The node takes its operand's type.
 * When the operand is an SENumber, it can also report the signed literal value, for example -3 for
 * "-3".
 */
using XQScriptParser.Object;
using System;
using BrideVo.Common;
using Antlr;

namespace XQScriptParser.Node
{
    /// <summary>
    /// the unary expression
    /// </summary>
    internal class SEUnaryExpressionBase : SENode
    {
        protected String m_strOP
        {
            get;
            set;
        }
        protected SENode m_nodeExpr
        {
            get;
            set;
        }

        public SEUnaryExpressionBase(ELNodeInfo info, String strOP, SENode nodeExpr)
            : base(info)
        {
            m_nodeExpr = nodeExpr;
            m_strOP = strOP;
            // No operator-specific typing; the result type is always the operand's type.
            Type = m_nodeExpr.Type;
        }

        public SEUnaryExpressionBase(SEUnaryExpressionBase node)
            : base(node)
        {
            m_nodeExpr = node.m_nodeExpr;
            m_strOP = node.m_strOP;
        }

        public override SENode NodeToBackRef(SENode nodeBB)
        {
            m_nodeExpr = m_nodeExpr.NodeToBackRef(nodeBB);
            return this;
        }

        public bool IsLiteral { get { return m_nodeExpr is SENumber; } }
        public string GetOP { get { return m_strOP; } }

        /// <summary>
        /// Returns 0.0 when the operand is not a number literal, which is the same value as a
        /// literal zero. Otherwise it parses TokenText with Double.Parse: "-" with "2.5" gives
        /// -2.5, and any other operator returns the parsed value unchanged.
        /// </summary>
        public double LiteralValue
        {
            get
            {
                if (!IsLiteral)
                {
                    return 0.0;
                }
                if (m_strOP == "-")
                {
                    return Double.Parse(m_nodeExpr.TokenText) * (-1.0);
                }
                return Double.Parse(m_nodeExpr.TokenText);
            }
        }

        public override string GetELCode()
        {
            // No parentheses are added: "-" and "x" give "-x".
            return m_strOP + m_nodeExpr.GetELCode();
        }
    }
}
