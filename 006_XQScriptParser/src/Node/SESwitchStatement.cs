/*
 * Translates a switch statement into a C++ do { ... } while (false) block that copies the
 * condition into a local sVar of the matching SimpleVar type and tests each case against it in an
 * if / else if chain. Case statements report their test text through NodeTranslate, or null for
 * the default case, after being told the switch's type through SVarType; their bodies are then
 * translated two tabs in with bBreak set. A default case is held back and emitted last as the else
 * branch.
 */
using System;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    class SESwitchStatement : SEStatement
    {
        private SENode m_nodeCondition = null;
        private SEStatement m_stmtCase;
        private static int m_nCount = -1;

        public SESwitchStatement(ELParserImp Parser, SENode nodeCondition, SEStatement casestmts)
            : base(Parser, casestmts)
        {
            m_nodeCondition = nodeCondition;
            // Casestmts is either one SECaseStatement or an SEStatementList of them; it is also
            // passed to the base list.
            m_stmtCase = casestmts;
            m_nCount = -1;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            m_nCount++;
            //1. make sVar by m_nodeCondition
            string strVarTypeName;
            // Only Num, TF and Str conditions can be switched on; any other type throws.
            switch (m_nodeCondition.Type)
            {
                case ELType.Num:
                    strVarTypeName = "Numeric";
                    break;
                case ELType.TF:
                    strVarTypeName = "Bool";
                    break;
                case ELType.Str:
                    strVarTypeName = "String";
                    break;
                default:
                    throw new Exception("csType:typeTranslate: var isn't a ELType");
            }
            
            //2. make real if statements and put it in one statement and push it to translator        
            String scriptIndent = string.Empty;
            for (int i = 0; i < nTab; i++)
            {
                scriptIndent += "\t";
            }
            SEStatement defaultStmt = null;
            // The do/while(false) wrapper gives sVar its own C++ scope.
            translator.AddCPPEvalBarStatement(scriptIndent + "do");
            translator.AddCPPEvalBarStatement(scriptIndent + "{");
            translator.AddCPPEvalBarStatement(scriptIndent +"\t"+ strVarTypeName + "SimpleVar" + " sVar(" + m_nodeCondition.NodeTranslate(translator, bBreak, nTab) + ");");
            translator.AddCPPEvalBarStatement(scriptIndent + "\t" + "sVar.SetScriptBase(this);");
            
            SEStatementList casestmts = m_stmtCase as SEStatementList;
            // A single case: a default body is emitted without a test, and any other body is
            // wrapped in one if.
            if (casestmts == null)
            {
                SECaseStatement casestmt = m_stmtCase as SECaseStatement;
                // SVarType must be set before NodeTranslate, which builds the case's test.
                casestmt.SVarType = m_nodeCondition.Type;
                string str = casestmt.NodeTranslate(translator, bBreak, nTab);
                if (str == null)
                {
                    casestmt.CaseStmt.NodeTranslate(translator, true, nTab + 1);
                }
                else
                {
                    translator.AddCPPEvalBarStatement(scriptIndent + "\t" + "if " + str);
                    translator.AddCPPEvalBarStatement(scriptIndent + "\t" + "{");
                    casestmt.CaseStmt.NodeTranslate(translator, true, nTab + 2);
                    translator.AddCPPEvalBarStatement(scriptIndent + "\t" + "}");
                }
                translator.AddCPPEvalBarStatement(scriptIndent + "}while (false);");
                return null;
            }
            bool bFirst = true;
            for (int i = 0; i < casestmts.Count; i++)
            {
                SECaseStatement casestmt = casestmts[i] as SECaseStatement;
                if (casestmt == null)
                {
                    casestmts[i].NodeTranslate(translator, bBreak, nTab);
                    continue;
                }
                casestmt.SVarType = m_nodeCondition.Type;
                string str = casestmt.NodeTranslate(translator, bBreak, nTab);
                if (str == null)
                {
                    // Only the last default seen is kept; its position among the cases does not
                    // matter.
                    defaultStmt = casestmt.CaseStmt;
                    continue;
                }
                string strScript = "\t";
                // For cases 1, default, 2 this emits if (case 1), else if (case 2), then else with
                // the default body.
                if (bFirst)
                {
                    bFirst = false;
                }    
                else
                {
                    strScript += "else ";
                }
                strScript += "if " + str;
                translator.AddCPPEvalBarStatement(scriptIndent + strScript);
                translator.AddCPPEvalBarStatement(scriptIndent + "\t{");
                casestmt.CaseStmt.NodeTranslate(translator, true, nTab+2);
                translator.AddCPPEvalBarStatement(scriptIndent + "\t}");
            }
            if (defaultStmt != null)
            {
                translator.AddCPPEvalBarStatement(scriptIndent + "\telse");
                translator.AddCPPEvalBarStatement(scriptIndent + "\t{");
                defaultStmt.NodeTranslate(translator, true,nTab+2);
                translator.AddCPPEvalBarStatement(scriptIndent + "\t}");
            }
            
        //3. push close block to translator
            translator.AddCPPEvalBarStatement(scriptIndent + "}while (false);");
            return null;
        }

    }
}
