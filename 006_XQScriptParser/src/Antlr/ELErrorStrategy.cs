/*
 * Replaces ANTLR's default error wording with messages built from ELException.GetErrMsg codes,
 * while keeping DefaultErrorStrategy's recovery behaviour. Each Report override formats a message
 * and hands it to NotifyErrorListeners, which reaches listeners such as ELErrorListenerImp. Input
 * mismatch and missing token share one three-way choice: E1041 when the offending token is end of
 * input, E1029 when end of input was the only thing expected, and otherwise E0004 with the found
 * and expected tokens.
 */
using XQScriptParser;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;

namespace Antlr
{
    internal class ELErrorStrategy : DefaultErrorStrategy
    {
        [return: NotNullAttribute]
        protected override string EscapeWSAndQuote(string s)
        {
            // Only newline, carriage return and tab are escaped, and no quotes are added, so the
            // message templates decide all quoting.
            s = s.Replace("\n", "\\n");
            s = s.Replace("\r", "\\r");
            s = s.Replace("\t", "\\t");
            return s;
        }

        protected override void ReportNoViableAlternative(Parser recognizer, NoViableAltException e)
        {
            ITokenStream tokens = (ITokenStream)recognizer.InputStream;
            string input;
            if (tokens != null)
            {
                // When the failed alternative starts at end of input, the message reads "end of
                // script" instead of an empty token range.
                if (e.StartToken.Type == TokenConstants.EOF)
                    input = "end of script";
                else
                    input = tokens.GetText(e.StartToken, e.OffendingToken);
            }
            else
            {
                input = "<unknown input>";
            }
            string msg = string.Format(ELException.GetErrMsg("E0003"), EscapeWSAndQuote(input));
            NotifyErrorListeners(recognizer, msg, e);
        }

        protected override void ReportInputMismatch(Parser recognizer, InputMismatchException e)
        {
            string msg;
            // GetTokenErrorDisplay renders an end-of-input token as "<EOF>", and the comparison
            // below relies on that text.
            string token = GetTokenErrorDisplay(e.OffendingToken);
            if (token == "<EOF>")
            {
                msg = string.Format(ELException.GetErrMsg("E1041"), e.GetExpectedTokens().ToString(recognizer.Vocabulary));
                NotifyErrorListeners(recognizer, msg, e);
                return;
            }

            // An expected set that prints as just "<EOF>" means the script should have ended here,
            // so the token is reported as extra (E1029).
            if (e.GetExpectedTokens().ToString(recognizer.Vocabulary) == "<EOF>")
            {
                msg = string.Format(ELException.GetErrMsg("E1029"), token);
                NotifyErrorListeners(recognizer, msg, e);
                return;
            }

            msg = string.Format(ELException.GetErrMsg("E0004"), token, e.GetExpectedTokens().ToString(recognizer.Vocabulary));
            NotifyErrorListeners(recognizer, msg, e);
        }

        protected override void ReportFailedPredicate(Parser recognizer, FailedPredicateException e)
        {
            // No message code here; the text is the current rule's name followed by the predicate
            // failure message.
            string ruleName = recognizer.RuleNames[recognizer.RuleContext.RuleIndex];
            string msg = "rule " + ruleName + ": " + e.Message;
            NotifyErrorListeners(recognizer, msg, e);
        }

        protected override void ReportUnwantedToken(Parser recognizer)
        {
            // While already recovering, further reports are dropped so one error does not cascade.
            // BeginErrorCondition below enters that mode.
            if (InErrorRecoveryMode(recognizer))
            {
                return;
            }

            BeginErrorCondition(recognizer);

            IToken t = recognizer.CurrentToken;
            string tokenName = GetTokenErrorDisplay(t);
            string msg = string.Format(ELException.GetErrMsg("E1029"), tokenName);
            // The exception argument is null because single-token deletion has no
            // RecognitionException.
            recognizer.NotifyErrorListeners(t, msg, null);
        }

        protected override void ReportMissingToken(Parser recognizer)
        {
            if (InErrorRecoveryMode(recognizer))
            {
                return;
            }

            BeginErrorCondition(recognizer);

            IToken t = recognizer.CurrentToken;
            string tokenName = GetTokenErrorDisplay(t);
            // The expected set is computed from the parser's current state, in the same way it is
            // for a mismatch.
            IntervalSet expecting = GetExpectedTokens(recognizer);
            string msg;
            if (tokenName == "<EOF>")
            {
                msg = string.Format(ELException.GetErrMsg("E1041"), expecting.ToString(recognizer.Vocabulary));
                recognizer.NotifyErrorListeners(t, msg, null);
                return;
            }

            if (expecting.ToString(recognizer.Vocabulary) == "<EOF>")
            {
                msg = string.Format(ELException.GetErrMsg("E1029"), tokenName);
                recognizer.NotifyErrorListeners(t, msg, null);
                return;
            }

            msg = string.Format(ELException.GetErrMsg("E0004"), tokenName, expecting.ToString(recognizer.Vocabulary));
            recognizer.NotifyErrorListeners(t, msg, null);
        }
    }

}
