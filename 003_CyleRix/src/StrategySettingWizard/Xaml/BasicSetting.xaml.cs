using System.Windows;

namespace CyleRix.StrategySettingWizard.Xaml
{
}
