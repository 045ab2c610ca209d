/*
 * Holds a list of script titles for a view and turns the view's selection command into an
 * OnSelectionsChanged event that carries the selected index.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class ChooseScriptViewModel
    {
        public IEnumerable<String> Titles { get; set; }
        public ICommand SelectionChangedCommand { get; }

        public ChooseScriptViewModel()
        {
            this.SelectionChangedCommand =
                new RelayCommand<int>((int i) =>
                {
                    // With no subscriber, the index is dropped.
                    this.OnSelectionsChanged?.Invoke(i);
                }, false);
        }

        public event Action<int> OnSelectionsChanged;
    }
}
