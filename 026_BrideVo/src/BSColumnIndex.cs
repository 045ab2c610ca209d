/*
 * The enum values run from 0 to 5, with FieldConstraint first and StartOfParamSets last.
 */
namespace BrideVo
{
    public enum BSColumnIndex
    {
        FieldConstraint,
        GUID,
        Category,
        Name,
        SubConditionList,
        StartOfParamSets,
    }
}
