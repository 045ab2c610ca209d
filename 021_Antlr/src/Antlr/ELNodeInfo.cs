using Antlr4.Runtime;

namespace Antlr
{
    public class ELNodeInfo
    {
        public int LineNumber { get; private set; }
        public int LinePosition { get; private set; }
        public string TokenText { get; private set; }

        public ELNodeInfo(ParserRuleContext context)
        {
            LineNumber = context.Start.Line;
            LinePosition = context.Start.Column + 1; // ANTLR columns are 0-based, so +1 for human-readable position
            // GetText joins the subtree's token text, so whitespace not in the tree is absent.
            TokenText = context.GetText();
        }

        /// <summary>
        /// Pass the 0-based column ANTLR reports, not a 1-based one; TokenText stays null unless
        /// text is given.
        /// </summary>
        public ELNodeInfo(int line, int pos, string text = null)
        {
            LineNumber = line;
            LinePosition = pos + 1; // ANTLR columns are 0-based, so +1 for human-readable position
            TokenText = text;
        }
    }
}
