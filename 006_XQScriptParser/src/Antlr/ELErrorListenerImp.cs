/*
 * Collects syntax errors from the parser and the lexer into a list that the caller supplies,
 * instead of printing them. The caller can read every error once parsing ends. The token overload
 * handles parser errors and always records an ELException carrying the line and column. The int
 * overload handles lexer errors and chooses between a coded message and the raw exception.
 */
using XQScriptParser;
using Antlr4.Runtime;
using System;
using System.Collections.Generic;
using System.IO;

namespace Antlr
{
    /// <summary>
    /// 管理EL語法解析時的Error
    /// </summary>
    internal class ELErrorListenerImp : BaseErrorListener, IAntlrErrorListener<int>
    {
        /// <summary>
        /// Shared with the caller; errors are only ever appended here, in the order they are
        /// reported.
        /// </summary>
        private List<Exception> m_exceptions;

        public ELErrorListenerImp(List<Exception> Exceptions)
        {
            m_exceptions = Exceptions;
        }

        public override void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
        {
            m_exceptions.Add(new ELException(new ELNodeInfo(line, charPositionInLine, null), msg));
        }

        public void SyntaxError(TextWriter output, IRecognizer recognizer, int offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
        {
            // A lexer no-viable-alternative error is wrapped as code E0003 with its position; any
            // other lexer exception is stored as it came.
            if (e is LexerNoViableAltException)
            {
                m_exceptions.Add(new ELException("E0003", new ELNodeInfo(line, charPositionInLine, null), msg));
            }
            else
            {
                m_exceptions.Add(e);
            }
        }
    }
}
