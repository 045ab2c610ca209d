/*
 * Translates a repeat-until loop into a C++ do/while whose body always runs at least once and ends
 * when the true/false condition becomes true. The loop service member is declared and fetched once
 * per translator, shared with while loops through the IsGetExtSvcLoop flag, and BeginLoop, OnLoop
 * and EndLoop calls bracket the loop for that service.
 */
using System;
using XQScriptParser.Var;
using BrideVo.Common;


namespace XQScriptParser.Node
{
    class SERepeatStatement : SEStatement
    {
        private SENode m_nodeCondition = null;
        private SEStatement m_stmtBlock;
        
        public SERepeatStatement(ELParserImp Parser, SENode nodeCondition, SEStatement stmtBlock):base(Parser)
        {
            m_nodeCondition = nodeCondition;
            // The condition must be true/false; otherwise E1025 is raised at the condition's
            // position.
            if (m_nodeCondition.Type != ELType.TF)
            {
                throw new ELException("E1025",m_nodeCondition.LineNumber,m_nodeCondition.LinePosition);
            }
            m_stmtBlock = stmtBlock;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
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
            translator.AddCPPEvalBarStatement(strIndent + "do{");
            translator.AddCPPEvalBarStatement(strIndent + "\tm_extSvcLoop->OnLoop();");
            // The body is translated with bBreak set and one tab deeper, before the closing line,
            // so its statements land inside the do block.
            m_stmtBlock.NodeTranslate(translator, true, nTab+1);
            // The condition is negated: repeat body until c becomes do{...}while(!c).
            translator.AddCPPEvalBarStatement(strIndent + "}while(!"+m_nodeCondition.NodeTranslate(translator,bBreak,nTab)+");");
            translator.AddCPPEvalBarStatement(strIndent + "m_extSvcLoop->EndLoop();");

            return null;
        }
    }
}
