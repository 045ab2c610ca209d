/*
 * Maps frequency enum values to display strings and back by reflecting over the public static
 * properties of CommonStringTable, matching property names to enum names.
 */
using System;
using System.Reflection;

namespace BrideVo.Common
{
    public class StringTable
    {
        public static string GetString(XSFreq freq)
        {
            try
            {
                // Looks for a property named exactly like the enum value; when none exists, prop
                // is null and the catch below returns an empty string.
                var prop = typeof(CommonStringTable).GetProperty(freq.ToString(), BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField);
                var obj = prop.GetValue(null, null);
                    return obj.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
             
        }

        public static object GetEnum(string value, Type type)
        {
            // Scans every public static property and returns on the first whose value equals the
            // text exactly, case-sensitively; with no match it returns null.
            foreach (var prop in typeof(CommonStringTable).GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField))
            {
                
                var obj = prop.GetValue(null, null);
                if (obj != null && obj.ToString().Equals(value, StringComparison.Ordinal)) 
                {
                    // Throws if the matching property's name is not a member of the given enum
                    // type.
                    return Enum.Parse(type, prop.Name);
                }
            }
            return null;
        }
    }
}
