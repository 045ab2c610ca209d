/*
 * Calls addEmptyRow when the current last row first reports having a value. Each inner sequence is
 * watched only until the next one arrives.
 */
using System;
using System.Reactive.Linq;

namespace CyleRix.StrategySettingWizard.Utility
{
    public class LastRowTracer
    {
        Action _addEmptyRow;

        IObservable<IObservable<bool>> _lastRowChangedSequence;

        public bool IgnoreCollectionChanged { set; get; }

        public LastRowTracer(Action addEmptyRow, IObservable<IObservable<bool>> lastRowChangedSequence)
        {
            _addEmptyRow = addEmptyRow;
            _lastRowChangedSequence = lastRowChangedSequence;

            EventRegistration();
        }

        private void EventRegistration()
        {
            // Each inner sequence stands for the row that is currently last.
            _lastRowChangedSequence.Subscribe(lastHasValueSequence =>
            {
                // The flag is read once, when a new last-row sequence arrives, not on each value
                // it emits.
                if (IgnoreCollectionChanged)
                    return;

                lastHasValueSequence.
                TakeUntil(_lastRowChangedSequence).
                Where(hasValue => hasValue).
                Take(1).
                Subscribe(_ =>
                {
                    _addEmptyRow?.Invoke();
                });
            });
        }
    }
}
