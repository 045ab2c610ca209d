/*
 * Lets a preview page send the wizard's current settings to an edit service, and reloads them when
 * the service reports an edit. EditAndJump first writes the basic and trade settings into the
 * shared strategy, then calls the service with a page index. On success it stamps ModifyTime,
 * re-imports the strategy and re-initializes both setting view models. Every set of ModifyTime is
 * mirrored into the strategy object.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class PreviewSettingPagesViewModel : ObservableObject
    {
        private TradeScriptViewModel _tradeScriptViewModel;
        private Interface.IPreviewSettingPagesService _previewService;
        private RelayCommand _descriptionCommand, _editCommand;
        private RelayCommand<int> _editAndJumpCommand;
        private DateTime _modifyTime;

        public PreviewSettingPagesViewModel()
        {
            
        }
        public PreviewSettingPagesViewModel(
            Interface.IPreviewSettingPagesService previewService,
            TradeScriptViewModel tradeScriptViewModel
            )
        {
            this._tradeScriptViewModel = tradeScriptViewModel;
            this._previewService = previewService;

            // Passing the strategy's own time through the setter writes the same value back and
            // raises the change notification.
            this.ModifyTime = this._tradeScriptViewModel.Strategy.Strategy.ModifyTime;
        }
        public void EditAndJump(int jumpIndex)
        {
            // Exporting first means the service sees any unsaved edits from both setting pages.
            _tradeScriptViewModel.BasicSettingViewModel.ExportToStrategy();
            _tradeScriptViewModel.TradeSettingViewModel.ExportToStrategy();
            bool edit = this._previewService.Edit(_tradeScriptViewModel.Strategy, jumpIndex);
            // A false result leaves ModifyTime and both setting view models untouched.
            if (edit)
            {
                this.ModifyTime = DateTime.Now;
                _tradeScriptViewModel.Strategy.Import();
                _tradeScriptViewModel.BasicSettingViewModel.InitializeFromStrategy(false);
                _tradeScriptViewModel.TradeSettingViewModel.InitializeFromStrategy(false);
            }
        }

        public TradeScriptViewModel TradeScriptViewModel
        {
            get { return _tradeScriptViewModel; }
        }
        public DateTime ModifyTime
        {
            get
            {
                return this._modifyTime;
            }
            // The setter is private, so the time changes only at construction or after a
            // successful edit.
            private set
            {
                this._modifyTime = value;
                _tradeScriptViewModel.Strategy.Strategy.ModifyTime = value;
                RaisePropertyChanged(() => ModifyTime);
            }
        }

        public RelayCommand DescriptionCommand
        {
            get
            {
                return _descriptionCommand ?? (_descriptionCommand = new RelayCommand(() =>
                {
                }, false));
            }
        }
        public RelayCommand EditCommand
        {
            get
            {
                return _editCommand ?? (_editCommand = new RelayCommand(() =>
                {
                    EditAndJump(0);
                }, false));
            }
        }
        public RelayCommand<int> EditAndJumpCommand
        {
            get
            {
                // Created on first read and reused afterwards. The command parameter becomes the
                // jump index passed to the edit service.
                return _editAndJumpCommand ?? (_editAndJumpCommand = new RelayCommand<int>(EditAndJump, false));
            }
        }
    }
}
