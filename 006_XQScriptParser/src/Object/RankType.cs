/*
 * Value kinds, with scalars numbered 1–3 and arrays starting at 100.
 */
namespace XQScriptParser.Object
{
    public enum RankType : int
    {
        None = 0,
        Numeric = 1,
        Bool = 2,
        String = 3,
        NumericArray = 100,
        StringArray = 101,
    }
}
