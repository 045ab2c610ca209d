/*
 * Wraps an action and an optional predicate as a WPF ICommand, ignoring the parameter. A missing
 * predicate means the command is always executable. CanExecuteChanged forwards to
 * CommandManager.RequerySuggested, so WPF re-queries on its own input events.
 */
using System;
using System.Windows.Input;

namespace XSLynxCompileForm
{
    class RelayCommand : ICommand
    {
        readonly Func<bool> executable;
        readonly Action execution;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return executable?.Invoke() ?? true;
        }

        public void Execute(object parameter)
        {
            execution?.Invoke();
        }

        //construction
        public RelayCommand(Action execution = null, Func<bool> executable = null)
        {
            this.execution = execution;
            this.executable = executable;
        }
    }
}
