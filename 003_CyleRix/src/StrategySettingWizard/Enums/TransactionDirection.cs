using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    /// <summary>
    /// Trading direction the strategy may take (None allows both); descriptions come from resources keyed TransactionDirection_Member.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum TransactionDirection
    {
        [LocalizedDescription(None, typeof(Resources))]
        None,
        [LocalizedDescription(Long, typeof(Resources))]
        Long,
        [LocalizedDescription(Short, typeof(Resources))]
        Short
    }
}
