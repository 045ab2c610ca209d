/*
 * Lists the execution record filter choices, each tagged with a LocalizedDescription tied to
 * Resources, with EnumDescriptionTypeConverter declared as the type's converter; None is first, so
 * default(ExecutionRecordFilter) is None.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.ExecutionRecord.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ExecutionRecordFilter
    {
        [LocalizedDescription(None, typeof(Resources))]
        None,
        [LocalizedDescription(Trade, typeof(Resources))]
        Trade,
        [LocalizedDescription(Alert, typeof(Resources))]
        Alert,
        [LocalizedDescription(Print, typeof(Resources))]
        Print,
        [LocalizedDescription(Error, typeof(Resources))]
        Error
    }
}
