using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SQLDBLib.Script
{
    /// <summary>
    /// Splits SQL script text into statements: blank lines and lines starting with "--" are
    /// dropped, then the rest is cut at every ';'.
    /// </summary>
    public class ScriptParser
    {
        //
        //  Parses the script and returns a string array containing a 
        //  SQL command in each cell.
        //  
        public static string[] Parse(string strScript)
        {
            string[] strLines = strScript.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            StringBuilder sb = new StringBuilder();
            foreach (string strLine in strLines)
            {
                string strTrimmed = strLine.Trim();

                if (strTrimmed == "")
                    continue;

                // Only whole-line comments are dropped; a "--" after code on the same line stays
                // in the statement text.
                if (strTrimmed.StartsWith("--"))  // comment line, skip it
                    continue;

                // Lines are rejoined with a newline so tokens from adjacent lines never run
                // together.
                sb.AppendFormat("{0}{1}", strTrimmed, Environment.NewLine);
            }

            //
            //  Now that we have converted the file text into a single string
            //  w/o comments, let's split the strings up by looking for ';' chars
            //  and add the items to a list 'ar' that will be returned to the caller.
            //
            string[] strStatements = sb.ToString().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // A ';' inside a string literal also splits here, so such a statement comes back in
            // pieces.
            List<string> ar = new List<string>();
            foreach (string strStatement in strStatements)
            {
                string strTrimmed = strStatement.Trim();
                // Pieces that are only whitespace, such as the text after the final ';', are
                // discarded; an empty script gives an empty array.
                if (strTrimmed != "") ar.Add(strTrimmed);
            }

            return ar.ToArray();
        }
    }

}
