/*
 * Holds a strategy's short/long safety limits, each as an EnabledValue<int> that carries a number
 * and an on/off flag. Every limit setter disposes the wrapper it replaces, subscribes so that any
 * later value change switches the new wrapper on, and raises PropertyChanged under its own name.
 * Turning IsMaximumEditable off disables the two per-day total limits, and the subscription
 * switches each one back on as soon as its value changes.
 */
namespace CyleRix.StrategySettingWizard.ViewModel
{
    using System;
    using System.Reactive.Disposables;
    using System.Reactive.Subjects;
    using System.Reactive.Linq;
    using Enums = Enums;
    using Utility;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using System.Diagnostics.Contracts;
    using BrideMex.Utilities.Performance;

    public class ShortLongSettings : ObservableObject
    {
        private Enums.SafetyState _safetyState;
        #region maximum
        /// <summary>
        /// Backs IsMaximumEditable; it is separate from _maximumEditable, which backs
        /// MaximumEditable and triggers nothing.
        /// </summary>
        private bool _isMaximumEdittable = true;
        /// <summary>
        /// Static bounds of 1 to int.MaxValue; nothing in this class clamps the limits to them.
        /// </summary>
        public static int ShortLongMaximum => int.MaxValue;
        public static int ShortLongMinimum => 1;

        private EnabledValue<int> _singleSymbolMaxPosition;
        private EnabledValue<int> _singleSymbolMaxTradeTimesPerDay;
        private EnabledValue<int> _singleSymbolMaxPositionChangePerMinute;
        private EnabledValue<int> _singleSymbolEnableOverweight;
        private EnabledValue<int> _maxSymbolCount;
        private EnabledValue<int> _strategyMaxPosition;
        private EnabledValue<int> _singleSymbolTotalMaximumPerDay;
        private EnabledValue<int> _strategyTotalMaximumPerDay;
        private EnabledValue<int> _tradeMaximumPerDay;

        private bool _maximumEditable = true;
        /// <summary>
        /// Read and written only through ContinueOnNetworkError.
        /// </summary>
        private bool _stopOnNetworkError;

        /// <summary>
        /// The subscription handle is discarded, so nothing here unsubscribes it. Given null,
        /// e.ValueChangedSequence throws NullReferenceException, so a limit setter given null
        /// stores it and then throws.
        /// </summary>
        private static void EnabledWhileValueChanged(EnabledValue<int> e)
        {
            e.ValueChangedSequence.Subscribe(_ => e.IsEnabled = true);
        }
        #endregion

        public Enums.SafetyState SafetyState
        {
            get { return _safetyState; }
            set { Set(ref _safetyState, value); }
        }
        #region maximum
        public EnabledValue<int> SingleSymbolMaxPosition
        {
            get { return _singleSymbolMaxPosition; }
            internal set
            {
                // The old wrapper is disposed before being replaced, and ?. skips this on first
                // assignment. Assigning the instance already held disposes it and then subscribes
                // to it again.
                _singleSymbolMaxPosition?.Dispose();
                _singleSymbolMaxPosition = value;
                EnabledWhileValueChanged(value);
                // With no argument, MvvmLight fills in the caller's name, here
                // SingleSymbolMaxPosition; the event is raised even when the same instance is
                // assigned.
                RaisePropertyChanged();
            }
        }

        public EnabledValue<int> SingleSymbolMaxTradeTimesPerDay
        {
            get { return _singleSymbolMaxTradeTimesPerDay; }
            internal set
            {
                _singleSymbolMaxTradeTimesPerDay?.Dispose();
                _singleSymbolMaxTradeTimesPerDay = value;
                EnabledWhileValueChanged(value);
                RaisePropertyChanged();
            }
        }

        public EnabledValue<int> SingleSymbolMaxPositionChangePerMinute
        {
            get { return _singleSymbolMaxPositionChangePerMinute; }
            internal set
            {
                _singleSymbolMaxPositionChangePerMinute?.Dispose();
                _singleSymbolMaxPositionChangePerMinute = value;
                EnabledWhileValueChanged(value);
                RaisePropertyChanged();
            }
        }

        public EnabledValue<int> SingleSymbolEnableOverweight
        {
            get { return _singleSymbolEnableOverweight; }
            // Unlike the other limits, this setter is public, so code outside the assembly can
            // replace the wrapper.
            set
            {
                _singleSymbolEnableOverweight?.Dispose();
                _singleSymbolEnableOverweight = value;
                EnabledWhileValueChanged(value);
                RaisePropertyChanged();
            }
        }


        public EnabledValue<int> MaxSymbolCount
        {
            get { return _maxSymbolCount; }
            internal set
            {
                _maxSymbolCount?.Dispose();
                _maxSymbolCount = value;
                EnabledWhileValueChanged(value);
                RaisePropertyChanged();
            }
        }

        public EnabledValue<int> StrategyMaxPosition
        {
            get { return _strategyMaxPosition; }
            internal set
            {
                _strategyMaxPosition?.Dispose();
                _strategyMaxPosition = value;
                EnabledWhileValueChanged(value);
                RaisePropertyChanged();
            }
        }

        public EnabledValue<int> SingleSymbolTotalMaximumPerDay
        {
            get { return _singleSymbolTotalMaximumPerDay; }
            internal set
            {
                _singleSymbolTotalMaximumPerDay?.Dispose();
                _singleSymbolTotalMaximumPerDay = value;
                EnabledWhileValueChanged(value);
                RaisePropertyChanged();
            }
        }

        public EnabledValue<int> StrategyTotalMaximumPerDay
        {
            get { return _strategyTotalMaximumPerDay; }
            internal set
            {
                _strategyTotalMaximumPerDay?.Dispose();
                _strategyTotalMaximumPerDay = value;
                EnabledWhileValueChanged(value);
                RaisePropertyChanged();
            }
        }

        public EnabledValue<int> TradeMaximumPerDay
        {
            get { return _tradeMaximumPerDay; }
            internal set
            {
                _tradeMaximumPerDay?.Dispose();
                _tradeMaximumPerDay = value;
                EnabledWhileValueChanged(value);
                RaisePropertyChanged();
            }
        }
        public bool MaximumEditable
        {
            get { return _maximumEditable; }
            set
            {
                Set(ref _maximumEditable, value);
            }
        }

        public bool ContinueOnNetworkError
        {
            get { return _stopOnNetworkError; }
            set
            {
                Set(ref _stopOnNetworkError, value);
            }
        }
        #endregion

        #region edit-able flag
        public bool IsMaximumEditable
        {
            get { return _isMaximumEdittable; }
            set
            {
                // Only a real change acts, and only a switch to false. It disables
                // StrategyTotalMaximumPerDay and SingleSymbolTotalMaximumPerDay when they are set,
                // while setting true re-enables nothing and other limits are left alone. For
                // example, after false, a new value typed into StrategyTotalMaximumPerDay turns it
                // back on through EnabledWhileValueChanged.
                if (Set(ref _isMaximumEdittable, value))
                {
                    if (!value)
                    {
                        // The null checks are needed because the wrappers start out null and are
                        // assigned only through their setters.
                        if (!(StrategyTotalMaximumPerDay is null)) { StrategyTotalMaximumPerDay.IsEnabled = false; }
                        if (!(SingleSymbolTotalMaximumPerDay is null)) { SingleSymbolTotalMaximumPerDay.IsEnabled = false; }
                    }
                }
            }
        }
        #endregion
    }
}
