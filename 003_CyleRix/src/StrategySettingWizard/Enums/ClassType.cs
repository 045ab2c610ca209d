/*
 * Two class types, Stock as the default 0 and Loan as 1, each with a localized description.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ClassType
    {
        [LocalizedDescription(Stock, typeof(Resources))]
        Stock,
        [LocalizedDescription(Loan, typeof(Resources))]
        Loan
    }
}
