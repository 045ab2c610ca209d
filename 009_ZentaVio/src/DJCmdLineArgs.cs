using System;

namespace ZentaVio
{
    /// <summary>
    /// Parses -name, --name or /name with a value joined by = or : or given as the next argument; a
    /// name with no value gets "true".
    /// </summary>
    public class DJCmdLineArgs
    {
        private System.Collections.Specialized.StringDictionary Parameters;
        public DJCmdLineArgs(string[] Args)
        {
            Parameters = new System.Collections.Specialized.StringDictionary();
            // Splits on at most the leading switch mark and the first = or :, so "/p:a:b" keeps
            // "a:b" as the value.
            System.Text.RegularExpressions.Regex Spliter = new System.Text.RegularExpressions.Regex(@"^-{1,2}|^/|=|:",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);

            // Removes one leading and one trailing quote, single or double, around a value.
            System.Text.RegularExpressions.Regex Remover = new System.Text.RegularExpressions.Regex(@"^['""]?(.*?)['""]?$",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);

            string Parameter = null;
            string[] Parts;

            // Valid parameters forms:
            // {-,/,--}param{ ,=,:}((",')value(",'))
            // Examples: 
            // -param1 value1 --param2 /param3:"Test-:-work" 
            // /param4=happy -param5 '--=nice=--'
            foreach (string Txt in Args)
            {
                // Look for new parameters (-,/ or --) and a
                // possible enclosed value (=,:)
                Parts = (Parameter != null && !Txt.StartsWith("-") && !Txt.StartsWith("/"))
                    ? new string[] { Txt }
                    : Spliter.Split(Txt, 3);

                // One part is a bare value, two are a switch alone, three are a switch with a
                // value joined by = or :.
                switch (Parts.Length)
                {
                    // Found a value (for the last parameter 
                    // found (space separator))
                    case 1:
                        // A value with no switch waiting for it is dropped.
                        if (Parameter != null)
                        {
                            // When a name appears more than once, the first value seen wins.
                            if (!Parameters.ContainsKey(Parameter))
                            {
                                Parts[0] =
                                    Remover.Replace(Parts[0], "$1");

                                Parameters.Add(Parameter, Parts[0]);
                            }
                            Parameter = null;
                        }
                        // else Error: no parameter waiting for a value
                        break;

                    // Found just a parameter
                    case 2:
                        // The last parameter is still waiting. 
                        // With no value, set it to true.
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                                Parameters.Add(Parameter, "true");
                        }
                        Parameter = Parts[1];
                        break;

                    // Parameter with enclosed value
                    case 3:
                        // The last parameter is still waiting. 
                        // With no value, set it to true.
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                                Parameters.Add(Parameter, "true");
                        }

                        Parameter = Parts[1];

                        // Remove possible enclosing characters (",')
                        if (!Parameters.ContainsKey(Parameter))
                        {
                            Parts[2] = Remover.Replace(Parts[2], "$1");
                            Parameters.Add(Parameter, Parts[2]);
                        }

                        Parameter = null;
                        break;
                }
            }
            // In case a parameter is still waiting
            if (Parameter != null)
            {
                if (!Parameters.ContainsKey(Parameter))
                    Parameters.Add(Parameter, "true");
            }
        }

        // Retrieve a parameter value if it exists
        public string this[string Param]
        {
            get
            {
                // Looks up the name case-insensitively and gives null when it was not passed.
                return (Parameters[Param]);
            }
        }
    }
}
