/*
 * Two close position timings with explicit values, FixedTime 0 and SecondBeforeClosing 1, each
 * with a localized description.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ClosePositionType
    {
        [LocalizedDescription(FixedTime, typeof(Resources))]
        FixedTime = 0,

        [LocalizedDescription(SecondBeforeClosing, typeof(Resources))]
        SecondBeforeClosing = 1
    }
}
