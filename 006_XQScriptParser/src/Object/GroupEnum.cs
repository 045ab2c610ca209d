namespace XQScriptParser.Object
{
    /// <summary>
    /// Data group of a field (XSField.Group): prices, EPS estimates, reported EPS and the rest.
    /// A field's names list holds the group's name at index group + 1.
    /// </summary>
    internal enum GroupEnum
    {
        PRICE = 0,
        EPS = 1,
        EPSREPORTED = 2,
        OTHERS = 3,
    }

    internal static class GroupEnumExtensions
    {
        public static int ToInt(this GroupEnum group) => (int)group;
    }
}
