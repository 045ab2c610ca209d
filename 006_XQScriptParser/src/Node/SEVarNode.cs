/*
 * A variable declaration node: translation emits the variable's C++ construction, per-bar setup,
 * restore and header member through the translator, plus a debugger registration in debug mode,
 * and yields no expression text.
 */
using System;
using XQScriptParser.Var;
using BrideVo.Common;



namespace XQScriptParser.Node
{
    class SEVarNode : SENode
    {
        /// <summary>
        /// Upper bound on array dimensions in a declaration; ten or more index expressions raise
        /// E1009.
        /// </summary>
        static int MAX_DIMENSION = 9;

        private IVarBase m_var;
        private SENodeList m_listIndices;
        private SENode ValueNode;

        public IVarBase GetVar
        {
            get { return m_var; }
        }

        public SEVarNode(ELParserImp Parser, IVarBase var, SENode valueNode):base(Parser)
        {
            m_var = var;
            Type = m_var.BaseType;
            ValueNode = valueNode;
        }

        /// <summary>A declared variable without a value (a group).</summary>
        public SEVarNode(ELParserImp Parser, IVarBase var) : this(Parser, var, null)
        {
        }

        public SEVarNode(ELParserImp Parser, IVarBase var, SENode valueNode, SENodeList listIndice):base(Parser)
        {
            m_var = var;
            Type = m_var.BaseType;
            ValueNode = valueNode;

            // Indices are allowed only on array variables (E1001) and are optional even for them.
            if (listIndice != null)
            {
                if (!m_var.IsArray)
                {
                    throw new ELException("E1001");
                }

                if (listIndice.Count > MAX_DIMENSION)
                {
                    // The error is positioned at the first index expression.
                    throw new ELException("E1009", listIndice[0].LineNumber, listIndice[0].LinePosition);
                }
                m_listIndices = listIndice;
            }
        }

        public SEVarNode(SEVarNode node) : base(node)
        {
            m_var = node.m_var;
            // The copy shares the index list and value node with the original.
            m_listIndices = node.m_listIndices;
            ValueNode = node.ValueNode;
        }

        public override SENode Clone()
        {
            return new SEVarNode(this);
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // Each call appends to its own translator section: constructor, argument init, eval
            // init, pre-bar evaluation or header member.
            translator.AddCPPConstructorStatement(XQScriptParser.Object.UtilityTranslate.cppConstructor(m_var, m_listIndices));
            translator.AddCPPConstructorStatement(XQScriptParser.Object.UtilityTranslate.cppVarIntrabarpersist(m_var));
            // In debug mode the variable is registered with a zero value of its type (0.0, false
            // or an empty string); other types are not registered.
            if (translator.IsDebugMode)
            {
                if (m_var.BaseType == ELType.Num)
                {
                    translator.AddCPPArgInitStatement(XQScriptParser.Object.UtilityTranslate.cppDebugAddVar(m_var.Name, m_var.IsSerial.ToString().ToLower(),"(double)0.0", ELType.Num));
                }
                else if (m_var.BaseType == ELType.TF)
                {
                    translator.AddCPPArgInitStatement(XQScriptParser.Object.UtilityTranslate.cppDebugAddVar(m_var.Name, m_var.IsSerial.ToString().ToLower(), "(bool)false", ELType.TF));
                }
                else if (m_var.BaseType == ELType.Str)
                {
                    translator.AddCPPArgInitStatement(XQScriptParser.Object.UtilityTranslate.cppDebugAddVar(m_var.Name, m_var.IsSerial.ToString().ToLower(), "\"\"", ELType.Str));
                }
            }
            translator.AddCPPEvalInitStatement(String.Format("{0}.Reset();", XQScriptParser.Object.UtilityTranslate.cppName(m_var)));
			// The pre-bar code built from ValueNode is emitted before the Restore call on the same
			// variable.
			translator.AddCPPPreEvalBarStatement(XQScriptParser.Object.UtilityTranslate.cppEvalBar(m_var,ValueNode, translator));
            translator.AddCPPPreEvalBarStatement(XQScriptParser.Object.UtilityTranslate.cppName(m_var) + ".Restore();");
            translator.AddHMemberStatement(XQScriptParser.Object.UtilityTranslate.hMember(m_var));
            return null;
        }

        public override string ToString()
        {
            // Shows the value node's text, not the variable.
            return this.ValueNode.ToString();
        }
    }
}
