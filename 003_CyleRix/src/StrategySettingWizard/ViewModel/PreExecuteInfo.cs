/*
 * Holds one pre-execution entry: a state type, a date, an optional count and an enabled flag, each
 * stored through Set so that changes raise property notifications. Real changes to the type are
 * also pushed to subscribers of TypeChanged, and every error added or removed here is filed under
 * Date.
 */
using System;
using System.Reactive.Subjects;
using GalaSoft.MvvmLight;
using CyleRix.StrategySettingWizard.Enums;
using BrideMex.Utilities.MVVM;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class PreExecuteInfo : ValidatedViewModelBase
    {
        private PreExecuteState _type;
        private DateTime _date;
        private int? _count;
        private bool _enabled = true;
        /// <summary>
        /// Fed only from the Type setter, and only when the value really changes.
        /// </summary>
        private Subject<PreExecuteState> _typeSubject = new Subject<PreExecuteState>();

        public PreExecuteState Type
        {
            get => _type;
            set
            {
                // Set returns false for an unchanged value, so neither the TypeIsNotNone
                // notification nor the subject push happens then.
                if (Set(ref _type, value))
                {
                    RaisePropertyChanged(() => TypeIsNotNone);
                    _typeSubject.OnNext(value);
                }
            }
        }

        public DateTime Date
        {
            get => _date;
            set => Set(ref _date, value);
        }

        public int? Count
        {
            get
            {
                return _count;
            }
            set
            {
                // Negative counts are stored as null: -3 becomes null, while 0 and 5 are kept.
                value = value < 0 ? null : value;
                Set(ref _count, value);
            }
        }

        public bool Enabled
        {
            get {
                return _enabled;
            }
            set
            {
                Set(ref _enabled, value);
            }
        }

        public bool TypeIsNotNone => Type != PreExecuteState.None;

        public IObservable<PreExecuteState> TypeChanged => _typeSubject;

        public void AddError(string e)
        {
            // The message always goes to Date, whatever field it concerns.
            base.AddError(e, "Date");

            Refresh("Date");
        }

        public void RemoveError(string e)
        {
            base.RemoveError(e, "Date");

            Refresh("Date");
        }
    }
}
