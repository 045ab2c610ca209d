/*
 * Tests whether a FieldType equals any given value; an empty list yields false.
 */
using System.Linq;

namespace BrideVo.Common
{
    public static class FieldTypeExtensions
    {
        public static bool Is(this FieldType type, params FieldType[] types)
        {
            return types.Any(t => t.Equals(type));
        }

    }
}
