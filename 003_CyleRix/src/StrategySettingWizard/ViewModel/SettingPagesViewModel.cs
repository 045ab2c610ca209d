/*
 * Wraps a list of setting pages in a CollectionView and blocks moving away from the current page
 * when that page's Validate returns false. Each input pair of control and trade script view model
 * becomes a SettingPageInfo that shares the same message and save services. Index is the bindable
 * selected position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    using CyleRix.StrategySettingWizard.Interface;

    public class SettingPagesViewModel : INotifyPropertyChanged
    {
        IMessageService _yesNoHandler;
        ISaveStrategyModification _iSaveStrategy;

        public ICollectionView Infos { get; }
        int _index;
        public int Index
        {
            get => _index;
            set
            {
                // Notifies even when the value is unchanged, which lets a cancelled move push the
                // old position back to the view.
                _index = value;
                Notify(nameof(Index));
            }
        }

        public SettingPagesViewModel(IEnumerable<Tuple<Control, ITradeScriptViewModel>> inputs
            , IMessageService yesNo, ISaveStrategyModification iSaveStrategy)
        {
            var pageInfos = inputs
                .Select(i => new SettingPageInfo(i.Item1, i.Item2, yesNo, iSaveStrategy));

            Infos = new CollectionView(pageInfos);

            _yesNoHandler = yesNo;
            _iSaveStrategy = iSaveStrategy;
            Infos.CurrentChanging += Infos_CurrentChanging;
        }

        private void Infos_CurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            // Moves that cannot be cancelled are let through without validation.
            if(e.IsCancelable == false)
            {
                return;
            }
            var cancelAction = new Action(() =>
            {
                e.Cancel = true;
                // CurrentPosition has not moved yet, so resetting Index to it returns the bound
                // selection to the page that failed.
                Index = Infos.CurrentPosition;
            });

            var currentInfo = Infos.CurrentItem as SettingPageInfo;
            
            if(currentInfo.Validate() == false)
            {
                cancelAction();
                return;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Notify(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
