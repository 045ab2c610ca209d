/*
 * Lists four symbol group kinds, each with a LocalizedDescription from Resources; the type itself
 * declares no TypeConverter attribute. Values follow declaration order, with the Symbol entry at
 * 0.
 */
using CyleRix.Properties;
using CyleRix.Utility.EnumExtension;

namespace CyleRix.StrategySettingWizard.Enums
{
    public enum SymbolGroupTypeString
    {
        [LocalizedDescription(SymbolGroupTypeString_Symbol, typeof(Resources))]
        SymbolGroupTypeString_Symbol,
        [LocalizedDescription(SymbolGroupTypeString_Group, typeof(Resources))]
        SymbolGroupTypeString_Group,
        [LocalizedDescription(SymbolGroupTypeString_FilterStock, typeof(Resources))]
        SymbolGroupTypeString_FilterStock,
        [LocalizedDescription(SymbolGroupTypeString_File, typeof(Resources))]
        SymbolGroupTypeString_File
    }
}
