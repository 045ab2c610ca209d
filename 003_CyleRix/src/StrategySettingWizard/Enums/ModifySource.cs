/*
 * Two modify sources with explicit values, FromAccount 0 and FromValue 1, each with a localized
 * description.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ModifySource
    {
        [LocalizedDescription(FromAccount, typeof(Resources))]
        FromAccount = 0,
        [LocalizedDescription(FromValue, typeof(Resources))]
        FromValue = 1
    }
}
