/*
 * Toggles the Window passed as the parameter between maximized and normal; non-Window parameters
 * are ignored.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace CyleRix.Utility
{
    public class WindowMaximizeCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Window win = parameter as Window;

            if (win != null)
            {
                // Only a maximized window is restored; a normal or minimized one becomes
                // maximized.
                if (win.WindowState == WindowState.Maximized)
                {
                    win.WindowState = WindowState.Normal;
                    return;
                }

                win.WindowState = WindowState.Maximized;
            }
        }
    }
}
