using System.ComponentModel;
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    /// <summary>
    /// Where the wizard takes the executing symbols from; descriptions come from resources keyed SymbolState_Member.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SymbolState
    {
        [LocalizedDescription(Symbol, typeof(Resources))]
        Symbol,
        [LocalizedDescription(SymbolGroup, typeof(Resources))]
        SymbolGroup,
        [LocalizedDescription(FilterStock, typeof(Resources))]
        FilterStock,
        [LocalizedDescription(File, typeof(Resources))]
        File,
        [LocalizedDescription(Inventory, typeof(Resources))]
        Inventory
    }
}
