/*
 * Returns true when a key event's key is Return or Tab and false for any other key, for use as an
 * MvvmLight event-argument converter.
 */
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace CyleRix.StrategySettingWizard.View.PartView
{
    public class AutoMatchKeyConverter : IEventArgsConverter
    {
        object IEventArgsConverter.Convert(object value, object parameter)
        {
            var key = ((KeyEventArgs)value).Key;
            return KeyConvert(key);
        }

        bool KeyConvert(Key key)
        {
            return new[] { Key.Return, Key.Tab }.Any(k => k == key);
        }
    }
}
