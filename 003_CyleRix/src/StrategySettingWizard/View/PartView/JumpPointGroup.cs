/*
 * A run of clickable jump points shown together. Index holds the selected item's position, or -1
 * for none, and notifies bindings when it changes. Dispose empties and drops Items.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategySettingWizard.View.PartView
{
    public class JumpPointGroup : ObservableObject, IJumpItem, IDisposable
    {
        public IList<JumpPoint> Items { get; set; }
        private int _index = -1;
        public int Index
        {
            get { return _index; }
            set { Set(ref _index, value); }
        }
        public void Dispose()
        {
            Items.Clear();
            Items = null;
        }
    }
}
