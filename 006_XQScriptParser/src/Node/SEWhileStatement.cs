/*
 * Translates a while loop into C++ that tests its true/false condition before each pass, so the
 * body may run zero times. The loop service member is set up once per translator, shared with
 * repeat loops through IsGetExtSvcLoop, and BeginLoop, OnLoop and EndLoop calls bracket the loop
 * for that service.
 */
using System;
using XQScriptParser.Var;
using BrideVo.Common;



namespace XQScriptParser.Node
{
    class SEWhileStatement : SEStatement
    {
        private SENode m_nodeCondition = null;
        private SEStatement m_stmtBlock;

        public SEWhileStatement(ELParserImp Parser, SENode nodeCondition, SEStatement stmtBlock)
            : base(Parser)
        {
            m_nodeCondition = nodeCondition;
            // A condition that is not true/false raises E1025 at the condition's own position.
            if (m_nodeCondition.Type != ELType.TF)
            {
                throw new ELException("E1025", m_nodeCondition.LineNumber, m_nodeCondition.LinePosition);
            }
            m_stmtBlock = stmtBlock;
        }
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // The flag makes the member declaration and the null-checked fetch of the service
            // appear once, however many loops the script has.
            if (!translator.IsGetExtSvcLoop)
            {
                translator.AddHMemberStatement("IScriptRuntimeExtSvcLoop* m_extSvcLoop;");
                translator.AddCPPEvalInitStatement("m_extSvcLoop = (IScriptRuntimeExtSvcLoop*)GetCtx()->GetExtService(EXTSVCTYPE::$Loop);");
                translator.AddCPPEvalInitStatement("if(NULL == m_extSvcLoop)");
                translator.AddCPPEvalInitStatement("\tthrow std::exception(); // m_extSvcLoop is null");
                translator.IsGetExtSvcLoop = true;
            }
            string strIndent = string.Empty;
            for (int i = 0; i < nTab; i++)
            {
                strIndent += "\t";
            }
            translator.AddCPPEvalBarStatement(strIndent + "m_extSvcLoop->BeginLoop();");
            translator.AddCPPEvalBarStatement(strIndent + "while(" + m_nodeCondition.NodeTranslate(translator, bBreak, nTab) + ")");
            translator.AddCPPEvalBarStatement(strIndent + "{");
            translator.AddCPPEvalBarStatement(strIndent + "\tm_extSvcLoop->OnLoop();");
            // The body is translated with bBreak set and one tab deeper, between the opening brace
            // and the closing one.
            m_stmtBlock.NodeTranslate(translator, true,nTab+1);
            translator.AddCPPEvalBarStatement(strIndent + "}");
            translator.AddCPPEvalBarStatement(strIndent + "m_extSvcLoop->EndLoop();");

            return null;
        }
    }
}
