/*
 * Result codes for checking a name, with short aliases that share three codes' numeric values.
 */
namespace BrideMex.Common.Enums
{
    public enum NameCheck
    {
        NameCheck_OK = 0,
        /// <summary>
        /// Implicit values run 1 to 4, so inserting a member shifts later codes.
        /// </summary>
        NameCheck_IllegalChar,
        NameCheck_Empty,
        NameCheck_MaxLength,
        NameCheck_Duplicate,
        /// <summary>
        /// Aliases add no new values: OK is 0, NoName is 2, Duplicate is 4.
        /// </summary>
        OK = NameCheck_OK,
        NoName = NameCheck_Empty,
        Duplicate = NameCheck_Duplicate
    }
}
