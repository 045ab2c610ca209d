using System;
using System.Globalization;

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

        /// <summary>True for a date written yyyyMMdd (as scripts write date literals, e.g. 20240131).</summary>
        public static bool IsDate(this string text)
        {
            DateTime dt;
            return text != null && DateTime.TryParseExact(text.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
        }

        /// <summary>True for a time of day written HHmmss (e.g. 093000).</summary>
        public static bool IsTime(this string text)
        {
            DateTime dt;
            return text != null && DateTime.TryParseExact(text.Trim(), "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
        }
    }
}
