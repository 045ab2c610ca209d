/*
 * Binds one wizard page's Control to its view model and offers save and cancel commands for that
 * page. Saving validates the view model, asks the user to confirm, exports the edits to the
 * strategy and then tells the save handler; cancelling asks to confirm and then has the view model
 * initialize itself from the strategy again. StepTitle passes the view model's title through.
 */
using GalaSoft.MvvmLight.Command;
using System.Linq;
using System.Windows.Controls;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.Properties;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class SettingPageInfo
    {
        ITradeScriptViewModel _viewModel;
        RelayCommand _saveCommand;
        RelayCommand _cancelCommand;
        IMessageService _messageService;
        ISaveStrategyModification _iSaveStrategy;
        public SettingPageInfo(Control control, ITradeScriptViewModel viewModel, IMessageService messageService, ISaveStrategyModification iSaveStrategy)
        {
            _viewModel = viewModel;
            Control = control;
            _messageService = messageService;
            _iSaveStrategy = iSaveStrategy;
        }
        public Control Control
        {
            get;
            private set;
        }
        public RelayCommand SaveStrategyCommand
        {
            get
            {
                // Created on first read and cached, so bindings that read the property repeatedly
                // share one command.
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(() =>
                    {
                        // The && short-circuits: the confirm dialog appears only after validation
                        // passes, and a failed check has already shown its error.
                        if (Validate() && _messageService.YesNo(Resources.CheckSave))
                        {
                            // Export comes first so SaveModification runs after the view model's
                            // values are in the strategy.
                            Save();
                            _iSaveStrategy.SaveModification();
                        }
                    });
                }
                return _saveCommand;
            }
        }
        public RelayCommand CancelStrategyCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand(() =>
                    {
                        if (_messageService.YesNo(Resources.CheckCancel))
                        {
                            DoNotSave();
                        }
                    });
                }
                return _cancelCommand;
            }
        }
        public string StepTitle
        {
            get
            {
                return _viewModel.StepTitle;
            }
        }
        public bool Validate()
        {
            var validateResult = _viewModel.Validate();
            if (validateResult.IsValid)
            {
                return true;
            }
            // Only the first error is shown; First() throws if an invalid result carries an empty
            // error list.
            _messageService.ShowErrorMessage(validateResult.Errors.First());
            return false;
        }
        public void Save()
        {
            _viewModel.ExportToStrategy();
        }
        public void DoNotSave()
        {
            _viewModel.InitializeFromStrategy(false);
        }
    }
}
