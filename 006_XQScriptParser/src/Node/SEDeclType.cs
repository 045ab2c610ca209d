/*
 * Maps a declared type keyword, read from the node's token text and compared ignoring case, to an
 * ELType. The keywords double, float and int all become Integer, string becomes String and bool
 * becomes Bool. Any other text throws E1040 with that text.
 */
using System;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEDeclType : SENode
    {
        public SEDeclType(ELParserImp Parser) : base(Parser)
        {
            if (TokenText.Equals("double", StringComparison.OrdinalIgnoreCase) ||
                TokenText.Equals("float", StringComparison.OrdinalIgnoreCase) ||
                TokenText.Equals("int", StringComparison.OrdinalIgnoreCase))
            {
                Type = ELType.Integer;
            }
            else if (TokenText.Equals("string", StringComparison.OrdinalIgnoreCase))
            {
                Type = ELType.String;
            }
            else if (TokenText.Equals("bool", StringComparison.OrdinalIgnoreCase))
            {
                Type = ELType.Bool;
            }
            else
            {
                throw new ELException("E1040", LineNumber, LinePosition, new object[] { TokenText });
            }
        }
    }
}
