/*
 * Keeps the fixed reserved declaration and type keywords as dictionary keys, matched
 * case-insensitively under the current culture, with a shared Global instance for lookups.
 */
using System;
using System.Collections.Generic;

#pragma warning disable CS1591

namespace XQScriptParser.Object
{
    internal class ReservedWord : Dictionary<string, bool>
    {
        public ReservedWord()
            : base(StringComparer.CurrentCultureIgnoreCase)
        {
            Add("input", true);
            Add("inputs", true);
            Add("var", true);
            Add("vars", true);
            Add("variable", true);
            Add("variables", true);
            Add("array", true);
            Add("arrays", true);
            Add("int", true);
            Add("float", true);
            Add("double", true);
            Add("string", true);
            Add("bool", true);
            Add("intrabarpersist", true);
            Add("Numeric", true);
            Add("NumericArray", true);
            Add("NumericArrayRef", true);
            Add("NumericRef", true);
            Add("NumericSeries", true);
            Add("NumericSimple", true);
        }

        /// <summary>
        /// Only the key's presence counts; the stored bool values are never read.
        /// </summary>
        public bool IsDefined(string strText)
        {
            return (ContainsKey(strText));
        }

        public static ReservedWord Global = new ReservedWord();
    }
}
