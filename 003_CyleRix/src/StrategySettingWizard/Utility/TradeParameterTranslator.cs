/*
 * Formats a list of parameter names three ways: a tooltip wrapped into lines of about 75
 * characters, a single comma-joined string, and a Paragraph of hyperlinks separated by ", " that
 * all share one command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;

namespace CyleRix.StrategySettingWizard.Utility
{
    public static class TradeParameterTranslator
    {
        public static string GenerateToolTips(IEnumerable<string> parameters)
        {
            // Each chunk from ConcateWithCharLimit becomes one tooltip line.
            return string.Join("\n", Commons.ConcateWithCharLimit(parameters, 75));
        }
        
        public static string GenerateParameterLongString(IEnumerable<string> parameters)
        {
            return string.Join(", ", parameters);
        }

        public static Paragraph GenerateParameterLinks(IEnumerable<string> parameters,
            ICommand command)
        {
            Paragraph parameterParagraph = new Paragraph();
            System.Action<string> AddLink = (str) =>
            {
                // Every link gets the same command and no CommandParameter.
                Hyperlink link = new Hyperlink()
                {
                    Command = command
                };
                link.Inlines.Add(str);
                parameterParagraph.Inlines.Add(link);
            };

            // parameters must hold at least one element, because First throws otherwise.
            AddLink(parameters.First());
            foreach (var parameterName in parameters.Skip(1))
            {
                // The separator goes before every link but the first, so the paragraph never ends
                // with a comma.
                parameterParagraph.Inlines.Add(", ");
                AddLink(parameterName);
            }

            return parameterParagraph;
        }
    }
}
