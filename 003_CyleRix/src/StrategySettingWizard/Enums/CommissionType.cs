/*
 * Two commission types with explicit values, ROD 0 and IOC 1, each with a localized description.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum CommissionType
    {
        [LocalizedDescription(ROD, typeof(Resources))]
        ROD = 0,

        [LocalizedDescription(IOC, typeof(Resources))]
        IOC = 1
    }
}
