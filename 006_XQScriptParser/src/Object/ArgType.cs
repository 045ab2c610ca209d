/*
 * Int-backed argument kinds: scalars 1–3, their arrays 4–6, and File at 25.
 */
namespace XQScriptParser.Object
{
    internal enum ArgType : int
    {
        None = 0,
        Numeric = 1,
        TrueFalse = 2,
        String = 3,
        NumericArray = 4,
        TrueFalseArray = 5,
        StringArray = 6,
        File = 25,
    }
}
