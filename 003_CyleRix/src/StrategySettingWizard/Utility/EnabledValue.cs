/*
 * A bindable value paired with an enabled flag. Each real change of Value is also pushed to an Rx
 * sequence, a subclass adds a visibility flag, and an extension wraps any value in a disabled
 * instance.
 */
using GalaSoft.MvvmLight;
using System;
using System.Reactive.Linq;

namespace CyleRix.StrategySettingWizard.Utility
{
    public class EnabledValue<T> : ObservableObject, IDisposable
    {
        private bool _isEnabled = false;
        private T _value = default(T);
        
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { Set(ref _isEnabled, value); }
        }

        public T Value
        {
            get { return _value; }
            set
            {
                // Set returns true only when the value actually differs, so assigning an equal
                // value emits nothing.
                if (Set(ref _value, value))
                {
                    _valueChanged.OnNext(value);
                }
            }
        }
        System.Reactive.Subjects.Subject<T> _valueChanged = new System.Reactive.Subjects.Subject<T>();
        public IObservable<T> ValueChangedSequence
        {
            get {  return _valueChanged; }
        }

        /// <summary>
        /// After Dispose the subject is released and ValueChangedSequence returns null.
        /// </summary>
        public void Dispose()
        {
            _value = default(T);
            _valueChanged.Dispose();
            _valueChanged = null;
        }
    }

    public class VisibleEnabledValue<T> : EnabledValue<T>
    {
        private bool _isVisible;

        public bool IsVisible
        {
            get { return _isVisible; }
            set { Set(ref _isVisible, value); }
        }
    }

    public static class EnabledValue
    {
        public static EnabledValue<T> ToEnabledValue<T>(this T obj)
        {
            // Value is assigned through its setter, but no subscriber can exist yet, so the
            // emission reaches no one.
            return new EnabledValue<T>()
            {
                IsEnabled = false,
                Value = obj
            };
        }
    }
}
