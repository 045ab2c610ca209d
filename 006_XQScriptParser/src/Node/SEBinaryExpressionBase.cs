/*
 * Base node for binary expressions. It holds two operand subtrees and an operator. The constructor
 * rejects operands whose types differ and stores the operator in upper case. GetELCode rebuilds
 * the source as a parenthesised string, and NodeToBackRef rewrites both children in place.
 */
using XQScriptParser.Object;
using System;
using BrideVo.Script;
using BrideVo.Common;
using Antlr;

namespace XQScriptParser.Node
{
    /// <summary>
    /// EL Binary Expression
    /// </summary>
    internal class SEBinaryExpressionBase : SENode
    {
        protected SENode m_nodeLeft
        {
            get;
            set;
        }
        protected SENode m_nodeRight
        {
            get;
            set;
        }
        public String Operator { get; protected set; }

        public SEBinaryExpressionBase(ELNodeInfo info, SENode nodeLeft, string strOP, SENode nodeRight)
            : base(info)
        {
            m_nodeLeft = nodeLeft;
            m_nodeRight = nodeRight;

            // Operand types must match exactly, with no conversion; a mismatch raises E1042 at the
            // right operand's position.
            if (m_nodeLeft?.Type != m_nodeRight?.Type)
            {
                throw new ELException("E1042", nodeRight.NodeInfo, strOP);
            }

            // For example, "and" is stored as "AND", so regenerated code always shows the
            // upper-case operator.
            Operator = strOP.ToUpper();
        }

        public SEBinaryExpressionBase(SEBinaryExpressionBase node)
            : base(node)
        {
            Operator = node.Operator;
            // The copy shares the same child nodes; it does not clone them.
            m_nodeLeft = node.m_nodeLeft;
            m_nodeRight = node.m_nodeRight;
        }

        public override SENode NodeToBackRef(SENode nodeBB)
        {
            // Each child is replaced by whatever its own NodeToBackRef returns; returning this
            // lets the parent reassign it the same way.
            m_nodeLeft = m_nodeLeft.NodeToBackRef(nodeBB);
            m_nodeRight = m_nodeRight.NodeToBackRef(nodeBB);
            return this;
        }

        public override string GetELCode()
        {
            // Example: left "a", operator "+", right "1" gives "(a+1)", always with parentheses
            // and with no spaces.
            return "(" + m_nodeLeft.GetELCode()
                + Operator + m_nodeRight.GetELCode() + ")";
        }
    }

    public static class BoolExtensions
    {
        /// <summary>
        /// Fixed lower-case literals, unlike bool.ToString, which gives "True" or "False".
        /// </summary>
        public static string ToLowerString(this bool value)
        {
            return value ? "true" : "false";
        }
    }
}
