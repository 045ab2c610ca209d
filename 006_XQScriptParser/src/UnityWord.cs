/*
 * Rewrites script text so that alternate spellings of some words and declaration keywords take one
 * form, using a case-insensitive dictionary and one regular expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace XQScriptParser
{
    public class UnityWord : Dictionary<string, string>
    {
        public static UnityWord Global = new UnityWord();
       
        private Regex m_declaraed;

        public UnityWord() : base(StringComparer.CurrentCultureIgnoreCase)
        {
            Add("cross", "crosses");
            Add("bars", "bar");
            Add("days", "day");
            // Built before the declaration entries are added, so only cross, bars and days join
            // the word alternatives. Each of these needs a character that is neither a quote nor a
            // word character on both sides, so such a word at the very start or end of the text is
            // not matched.
            m_declaraed = new Regex(@"variables[\s]*:|var[\s]*:|vars[\s]*:|inputs[\s]*:|arrays[\s]*:|" + string.Join("|",
                                                                                                                     Keys.Select(key => string.Format(@"[^""\w]{0}[^""\w]",
                                                                                                                         key)).ToArray()), RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Add("variables", "variable");
            Add("var", "variable");
            Add("vars", "variable");
            Add("inputs", "input");
            Add("arrays", "array");
        }

        public int transfer(ref string strText)
        {
            if (strText == null) return 0;
            try
            {
                // Rescans from the start after each replacement until nothing matches; the
                // replaced forms do not match the pattern, so " cross " becomes " crosses " and
                // "var:" becomes "variable:" once. Returns 0 for null text and 1 otherwise.
                for (Match m = m_declaraed.Match(strText); Match.Empty != m; m = m_declaraed.Match(strText))
                {
                    Match m2 = Regex.Match(m.Value, "[\\w]+");
                    int startIndex = m.Index + m2.Index;
                    strText = strText.Remove(startIndex, m2.Value.Length).Insert(startIndex, this[m2.Value]);
                }
            }
            catch (Exception e)
            {
                throw new Exception("UnityWord.transfer Error", e);
            }
            return 1;
        }
    }
}
