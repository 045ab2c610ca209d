/*
 * Converts a bool to "true" or "false", unlike bool.ToString's capitalized "True"/"False".
 */
namespace XQScriptParser
{
    public static class BoolExtensions
    {
        public static string ToLowerString(this bool value)
        {
            return value ? "true" : "false";
        }
    }
}
