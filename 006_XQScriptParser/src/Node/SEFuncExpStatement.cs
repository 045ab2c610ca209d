/*
 * Turns an expression used as a statement, such as a function call, into one indented C++ line
 * ending in ";".
 */
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEFuncExpStatement : SEStatement
    {
        private SENode m_FuncNode;
        public SEFuncExpStatement(ELParserImp Parser, SENode funcNode)
            : base(Parser)
        {
            m_FuncNode = funcNode;
        }

        #region Format...
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string strStatement = string.Format("{0};", m_FuncNode.NodeTranslate(translator, bBreak, nTab));

            string strTab = string.Empty;
            for (int i = 0; i < nTab; i++)
            {
                strTab = strTab + "\t";
            }

            // An empty or null translation leaves only ";", and then no line is written.
            // SetInputName is an example, since SEFunction translates it to "".
            if (strStatement != ";")
            {
                translator.AddCPPEvalBarStatement(strTab + strStatement);
            }
            return null;
        }
        #endregion
    }
}
