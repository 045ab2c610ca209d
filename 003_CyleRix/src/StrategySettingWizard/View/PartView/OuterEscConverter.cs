/*
 * Converts a key event into true only when Escape is pressed. Any other key yields false, and so
 * does a value that cannot be cast to KeyEventArgs, because the exception is swallowed.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CyleRix.StrategySettingWizard.View.PartView
{
    [System.Windows.Data.ValueConversion(typeof(System.Windows.Input.KeyEventArgs), typeof(System.Boolean))]
    public class OuterEscConverter : IEventArgsConverter
    {
        object IEventArgsConverter.Convert(object value, object parameter)
        {
            bool isConvert = false;

            try
            {
                var e = (KeyEventArgs)value;
                var key = e.Key;
                var source = e.OriginalSource;

                // <<escキー押下判定>>
                if (key == Key.Escape)
                {
                    return true;
                }
            }
            catch (Exception)
            { }

            return isConvert;
        }

        /// <summary>
        /// Walks up the visual tree from the parent of dependencyObject and returns the nearest
        /// ancestor of type T. Returns null when the input is null or the root is reached.
        /// </summary>
        static T FindAncestor<T>(DependencyObject dependencyObject)
                    where T : DependencyObject
        {
            if (dependencyObject == null)
            {
                return null;
            }
            var parent = VisualTreeHelper.GetParent(dependencyObject);

            if (parent == null)
            {
                return null;
            }

            var parentT = parent as T;
            return parentT ?? FindAncestor<T>(parent);

        }
    }
}
