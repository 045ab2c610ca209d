using System;

namespace BrideVo
{
    public static class Extensions
    {
        public static readonly string XSDateTimeFormat = "yyyyMMdd-HHmmss";
        public static string ToXSDateTimeString(this DateTime dt)
        {
            // The result has eight date digits, a dash, then six time digits.
            return dt.ToString(XSDateTimeFormat);
        }
        public static Object ToUnderlying<T>(this T v) where T: struct, IConvertible
        {
            // T must be an enum; any other struct throws here.
            return Convert.ChangeType(v, v.GetType().GetEnumUnderlyingType());
        }
    }
}
