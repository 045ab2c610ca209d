/*
 * Extension helpers that decide whether a stored script must be recompiled and that reformat a
 * script's text in place with the ANTLR formatter.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

using System.Text.RegularExpressions;
using Antlr4.Runtime;
using Antlr;
using BrideVo.Common;
using BrideVo.Common.Script;
using BrideVo.Script;
using CalteTor;

namespace XSLynxCompile
{
    public static class CompileExtension
    {
        /// <summary>
        /// Returns false only when the stored text equals the new text, the last compile succeeded
        /// and the target file is current; a critical status returns true before the text is
        /// compared.
        /// </summary>
        public static async Task<bool> IsNeedCompile(this ScriptDoc db_Script, ScriptDoc script, GlobalConfig config, EngineMode mode, string workingDirectory)
        {
            using (var log = new BrideVo.Util.Utils.TimeMeasureLogger(script, "檢查是否需要編譯"))
            {
                bool isTargetFileUpToDate = await db_Script.IsTargetFileUpToDate(config, mode, workingDirectory).ConfigureAwait(false);
                log.Add(string.Format(" DLL可以使用:{0}", isTargetFileUpToDate));
                if (db_Script.CompileStatus.IsCriticalError())
                    return true;

                // 當資料沒修改過，而且上次編譯沒錯誤，則不用重編譯
                if (db_Script.XS.Equals(script.XS) && db_Script.Succeeded && isTargetFileUpToDate)
                    return false;
                else
                    return true;
            }
        }

        public static bool IsCriticalError(this CompileStatus status)
        {
            // Any status ordered after COMPILED_NEEDTOCOMPILE in the enum counts as critical, so
            // members later in the enum are critical too.
            if (status > CompileStatus.COMPILED_NEEDTOCOMPILE)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 美化程式内容
        /// <para>縮排/多視窗多組結構(包括單行、多行程式)：</para>
        /// <para>縮排數 = 4 個半型空格(U+0020) </para>
        /// <para>行尾不放空格(U+0020)</para>
        /// </summary>
        public static void Beautify(this ScriptDoc script)
        {
            //先讓內容的縮排都取消
            script.XS = Regex.Replace(script.XS, $@"^[ \t]+", "", RegexOptions.Multiline);
            // Leading whitespace was stripped first, so the indents the listener inserts are the
            // only ones left.
            var inputStream = new AntlrInputStream(script.XS);
            var lexer = new FormatterLexer(inputStream);
            var tokens = new CommonTokenStream(lexer);
            var parser = new FormatterParser(tokens);

            var listener = new FormatterListenerImp(tokens);
            // As a parse listener, its callbacks fire while program() parses, so the rewrite is
            // complete when program() returns and the tree itself is discarded.
            parser.AddParseListener(listener);

            _ = parser.program();
            // Multiline makes $ match at each line end, so trailing spaces and tabs are removed
            // from every line, not just the last.
            script.XS = Regex.Replace(listener.GetFormatResult(), $@"[ \t]+$", "", RegexOptions.Multiline);
        }
    }
}
