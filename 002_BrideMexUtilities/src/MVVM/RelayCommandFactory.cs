/*
 * Builds MvvmLight RelayCommands whose can-execute state follows an observable of booleans.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Reactive.Linq;
namespace BrideMex.Utilities.MVVM
{
    public static class RelayCommandFactory
    {
        public static RelayCommand CreateCommand(Action action) {
            return CreateCommand(action, Observable.Return(true));
        }

        public static RelayCommand CreateCommand(Action action, IObservable<bool> conditionSequence) {
            // Starts false, so the command stays disabled until the sequence first emits.
            bool canExecute = false;
            RelayCommand command = new RelayCommand(action, () => canExecute, true);
            conditionSequence.Subscribe(cond => {
                canExecute = cond;
                // Makes bound controls re-query the can-execute lambda, which reads the updated
                // flag.
                command.RaiseCanExecuteChanged();
            });
            return command;
        }
    }
}
