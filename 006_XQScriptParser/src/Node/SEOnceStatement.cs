/*
 * Translates a once block into C++ that runs its body on the first bar where the optional
 * true/false condition holds, and never again. Each translation adds a BoolSimpleVar member, a
 * constructor line and an eval-init line through the translator, then an if guard in the bar
 * evaluation that sets the flag before the body runs.
 */
using System;
using XQScriptParser.Var;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    class SEOnceStatement:SEStatement
    {
        private SENode m_nodeCondition = null;
        private SEStatement m_stmt;

        /// <summary>
        /// Shared by every once statement: each constructor resets it to -1 and each translation
        /// increments it, so the first block translated after the last construction gets OnceVar_0,
        /// the next OnceVar_1.
        /// </summary>
        private static int m_nCount = -1;
        public SEOnceStatement(ELParserImp Parser, SENode nodeCondition, SEStatement stmt)
            : base(Parser)
        {
            m_nodeCondition = nodeCondition;
            // A null condition means an unconditional once; a given condition must be true/false
            // or E1025 is raised.
            if (m_nodeCondition != null)
            {
                if (m_nodeCondition.Type != ELType.TF)
                {
                    throw new ELException("E1025", m_nodeCondition.LineNumber, m_nodeCondition.LinePosition);
                }
            }
            m_stmt = stmt;

            m_nCount = -1;

        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            //1. member
            //BoolSimpleVar OnceVar_0;      
            //2. constructor 
            //OnceVar_0.SetScriptBase(this);
            //3. eval init
            //OnceVar_0.Set(0, false);
            string strIndent=string.Empty;
            for (int i = 0; i < nTab; i++)
            {
                strIndent += "\t";
            }
            m_nCount++;
            string strVarName = "OnceVar_" + m_nCount.ToString();
            string strMember = "BoolSimpleVar " + strVarName + ";";
            string strConstructor = strVarName + ".SetScriptBase(this);";
            string strEvalInit = strVarName + ".Set(0, false);";
            translator.AddHMemberStatement(strMember);
            translator.AddCPPConstructorStatement(strConstructor);
            translator.AddCPPEvalInitStatement(strEvalInit);
            //4. eval bar
            string strIf;
            if (m_nodeCondition != null)
            {
                // With N = 0 this gives if (!OnceVar_0[0]&&(...)), so the flag is tested before
                // the condition.
                strIf = "if (!" + strVarName + "[0]&&(" + m_nodeCondition.NodeTranslate(translator, bBreak, nTab) + "))";
            }
            else
            {
                strIf = "if (!" + strVarName + "[0])";
            }
            translator.AddCPPEvalBarStatement(strIndent + strIf);
            translator.AddCPPEvalBarStatement(strIndent + "{");
            translator.AddCPPEvalBarStatement(strIndent + "\t" + strVarName + "[0]=true;");
            // The body goes one tab deeper and after the flag line, inside the guarded block.
            m_stmt.NodeTranslate(translator, bBreak, nTab + 1);
            translator.AddCPPEvalBarStatement(strIndent + "}");
           
            return null;
        }

    }
}
