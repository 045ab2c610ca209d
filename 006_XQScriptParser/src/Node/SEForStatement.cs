/*
 * Represents a counted for loop over a scalar double index and translates it into a C++ for
 * statement driven by a ForStepInc or ForStepDec helper object. The first loop translated for a
 * translator also adds the member and init code that fetches the loop extension service. Every
 * loop is surrounded by BeginLoop and EndLoop calls on that service, with OnLoop called at the
 * start of each pass.
 */
using XQScriptParser.Var;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEForStatement : SEStatement
    {
        private IVarBase m_varIndex;
        private SEBinaryExpression_Case_For m_nodeExpr;
        private SEStatement m_stmtBlock;
        private bool m_isEqTo;
        /// <summary>
        /// This field is static, so all instances share it. Each construction resets it to -1, and
        /// each translation increments it to name the step object.
        /// </summary>
        private static int m_nCount;

        #region

        /// <summary>isEqTo follows the operator of the range ("to" or "downto").</summary>
        public SEForStatement(ELParserImp Parser, IVarBase varIndex, SEBinaryExpression_Case_For nodeExpr, SEStatement stmtBlock)
            : this(Parser, varIndex, nodeExpr, stmtBlock, nodeExpr?.Operator == "TO")
        {
        }

        public SEForStatement(ELParserImp Parser, IVarBase varIndex, SENode nodeExpr, SEStatement stmtBlock, bool isEqTo)
            : base(Parser)
        {
            // The index must be a plain double that is neither an array nor an input, and the
            // range must be a to/downto expression. A null range passed through the shorter
            // constructor also fails here with E1045.
            if ((varIndex.BaseType != ELType.eDouble) || varIndex.IsArray || varIndex.IsInput || (!(nodeExpr is SEBinaryExpression_Case_For)))
                throw new ELException("E1045");

            m_varIndex = varIndex;
            m_nodeExpr = nodeExpr as SEBinaryExpression_Case_For;
            m_stmtBlock = stmtBlock;
            m_isEqTo = m_nodeExpr.Operator == "TO" ? true : false;
            m_nCount = -1;
        }

        #endregion

        #region Format...
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // IsGetExtSvcLoop on the translator stops the member declaration and init code from
            // being added more than once.
            if (!translator.IsGetExtSvcLoop)
            {
                translator.AddHMemberStatement("IScriptRuntimeExtSvcLoop* m_extSvcLoop;");
                translator.AddCPPEvalInitStatement("m_extSvcLoop = (IScriptRuntimeExtSvcLoop*)GetCtx()->GetExtService(EXTSVCTYPE::$Loop);");
                translator.AddCPPEvalInitStatement("if(NULL == m_extSvcLoop)");
                translator.AddCPPEvalInitStatement("\tthrow std::exception(); // m_extSvcLoop is null");
                translator.IsGetExtSvcLoop = true;
            }

            m_nCount++;
            string strFor;
            // For example, index i on the first translation after a construction gives the step
            // object name "i_F0".
            string strForStep = m_varIndex.Name + "_F" + m_nCount.ToString();
            // m_isEqTo is true only for the "TO" operator, which selects the incrementing helper;
            // every other operator gets the decrementing one.
            if (m_isEqTo)
                strFor = "for(ForStepInc " + strForStep + "(_" + m_varIndex.Name + "," + m_nodeExpr.NodeTranslatefor(translator) + ");" + strForStep + ".IsValid();" + strForStep + ".Step())";
            else
                strFor = "for(ForStepDec " + strForStep + "(_" + m_varIndex.Name + "," + m_nodeExpr.NodeTranslatefor(translator) + ");" + strForStep + ".IsValid();" + strForStep + ".Step())";

            string strTab = string.Empty;
            for (int i = 0; i < nTab; i++)
            {
                strTab += "\t";
            }

            translator.AddCPPEvalBarStatement(strTab + "m_extSvcLoop->BeginLoop();");
            translator.AddCPPEvalBarStatement(strTab + strFor);
            translator.AddCPPEvalBarStatement(strTab + "{");
            translator.AddCPPEvalBarStatement(strTab + "\tm_extSvcLoop->OnLoop();");
            // The body is translated one level deeper with bBreak set to true, which lets break
            // statements inside it translate.
            m_stmtBlock.NodeTranslate(translator, true, nTab + 1);
            translator.AddCPPEvalBarStatement(strTab + "}");
            translator.AddCPPEvalBarStatement(strTab + "m_extSvcLoop->EndLoop();");
            return null;
        }
        #endregion
    }
}
