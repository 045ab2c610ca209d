/*
 * Translates a script break into an indented C++ "break ;" line.
 */
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEBreakStatement : SEStatement
    {
        public SEBreakStatement(ELParserImp Parser)
            : base(Parser)
        {
        }

        #region Translator...

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // The caller sets bBreak only where a break is allowed, for example SEForStatement
            // does so for its loop body. Anywhere else the break throws E1026.
            if (!bBreak)
                throw new ELException("E1026", LineNumber, LinePosition);

            string strtemp = string.Empty;
            for (int i = 0; i < nTab; i++)
                strtemp += "\t";

            translator.AddCPPEvalBarStatement(strtemp + "break ;");
            return null;
        }
        #endregion
    }
}
