/*
 * Writes a braced C++ block at the current indentation and lets the wrapped statement add its own
 * lines between the braces. A null inner statement gives an empty pair of braces.
 */
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEBlockStatement : SEStatement
    {
        private SEStatement m_stmtBlock;
        public SEBlockStatement(ELParserImp Parser, SEStatement stmtBlock)
            : base(Parser)
        {
            m_stmtBlock = stmtBlock;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string strtemp = string.Empty;
            for (int i = 0; i < nTab; i++)
                strtemp += "\t";

            translator.AddCPPEvalBarStatement(strtemp + "{");
            if (m_stmtBlock != null)
            {
                // The inner statement gets the same nTab, so it is not indented further than the
                // braces.
                m_stmtBlock.NodeTranslate(translator, bBreak, nTab);
            }
            translator.AddCPPEvalBarStatement(strtemp + "}");
            return null;
        }
    }
}
