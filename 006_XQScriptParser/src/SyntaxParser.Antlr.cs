using System;
using System.Collections.Generic;
using System.Linq;
using Antlr;
using Antlr4.Runtime;

namespace XQScriptParser
{
    /// <summary>
    /// Syntax check on the grammar of 021 (the GOLD-engine checker in SyntaxParser.cs stays out of
    /// the build): lexes and parses the script and raises the first error as ELException with its
    /// line and position.
    /// </summary>
    public static class SyntaxParser
    {
        /// <summary>
        /// 语法检查入口程序，解析传入的脚本，出现错误时抛出异常
        /// </summary>
        /// <param name="source_code">脚本源代码</param>
        public static void SyntaxCheck(string source_code)
        {
            UnityWord.Global.transfer(ref source_code);

            var errors = new List<Exception>();
            var errorListener = new ELErrorListenerImp(errors);
            var lexer = new ELLexer(new AntlrInputStream(source_code ?? string.Empty));
            lexer.RemoveErrorListeners();
            lexer.AddErrorListener(errorListener);
            var parser = new ELParser(new CommonTokenStream(lexer)) { ErrorHandler = new ELErrorStrategy() };
            parser.RemoveErrorListeners();
            parser.AddErrorListener(errorListener);
            parser.program();

            var first = errors.FirstOrDefault();
            if (first != null)
                throw first;
        }
    }
}
