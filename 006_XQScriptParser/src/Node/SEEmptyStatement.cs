/*
 * Translates an empty script statement into an empty C++ block: "{" and "}" on separate lines at
 * the current indentation.
 */
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEEmptyStatement : SEStatement
    {
        public SEEmptyStatement(ELParserImp Parser)
            : base(Parser)
        {
        }

        #region Format...
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string strTab = string.Empty;
            for (int i = 0; i < nTab; i++)
            {
                strTab = strTab + "\t";
            }

            translator.AddCPPEvalBarStatement(strTab + "{");
            translator.AddCPPEvalBarStatement(strTab + "}");
            // The output goes straight to the translator, so null is returned.
            return null;
        }
        #endregion
    }
}
