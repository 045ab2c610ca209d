/*
 * Closes the Window passed as the command parameter; CanExecute always returns true and any other
 * parameter is ignored.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace CyleRix.Utility
{
    public class WindowCloseCommand : ICommand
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
                win.Close();
        }
    }
}
