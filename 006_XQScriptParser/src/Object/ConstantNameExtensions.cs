namespace XQScriptParser.Object
{
    /// <summary>
    /// Constant lookups on a token's text (Constant.xml through ConstantNameParser).
    /// </summary>
    internal static class ConstantNameExtensions
    {
        public static bool IsDefined(this string strToken) => ConstantNameParser.IsDefined(strToken);

        public static string ParseToValue(this string strToken) => ConstantNameParser.ParseToValue(strToken);

        public static T ParseToObject<T>(this string strToken) => ConstantNameParser.ParseToObject<T>(strToken);
    }
}
