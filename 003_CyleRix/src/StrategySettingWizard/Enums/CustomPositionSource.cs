/*
 * Lists four custom position sources with localized descriptions; Default is first and so value 0,
 * and the others follow declaration order as 1 to 3.
 */
using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum CustomPositionSource
    {
        [LocalizedDescription(Default, typeof(Resources))]
        Default,
        [LocalizedDescription(LastExec, typeof(Resources))]
        LastExec,
        [LocalizedDescription(AsInventory, typeof(Resources))]
        AsInventory,
        [LocalizedDescription(AsScript, typeof(Resources))]
        AsScript
    }
}
