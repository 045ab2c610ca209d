/*
 * Holds the auto-close settings for a position: the close type, a fixed time, seconds before
 * closing, and a separate price choice for the bid side and the ask side. Changing IsFutures picks
 * one of two static price-type lists, publishes it as PriceSelections and hands it to both
 * ClosePositionPrice instances, which rebuild their price maps and reset to the list's first
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using ViewEnum=CyleRix.StrategySettingWizard.Enums;
using Assist=CyleRix.StrategySettingWizard.Utility;
using GalaSoft.MvvmLight;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class AutoClosePositionSettings : ObservableObject
    {
        /// <summary>
        /// Keeps one integer price per price type and exposes the entry for the selected type as
        /// CurrentPrice, so switching PriceType away and back restores the value entered for that
        /// type.
        /// </summary>
        public class ClosePositionPrice : ObservableObject
        {
            private ViewEnum.ClosePositionPriceType _priceType;
            private ViewEnum.ClosePositionPriceType _defaultType;
            /// <summary>
            /// Until ChangeAccountType runs, the only key is None; CurrentPrice throws
            /// KeyNotFoundException whenever PriceType is not a key of this map.
            /// </summary>
            private Dictionary<ViewEnum.ClosePositionPriceType, int> _priceMap = new Dictionary<ViewEnum.ClosePositionPriceType, int>()
            {
                { ViewEnum.ClosePositionPriceType.None, 0 }   
            };

            public ViewEnum.ClosePositionPriceType PriceType
            {
                get { return _priceType; }
                set
                {
                    if (Set(ref _priceType, value))
                    {
                        RaisePropertyChanged(() => CurrentPrice);
                    }
                }
            }

            public int CurrentPrice
            {
                get { return _priceMap[PriceType]; }
                set
                {
                    _priceMap[PriceType] = value;

                    RaisePropertyChanged(() => CurrentPrice);
                }
            }

            /// <summary>
            /// Resets every stored price to 0 for each given type and selects the first one; an
            /// empty array makes First throw, and a repeated type makes Add throw. CurrentPrice is
            /// raised again because Set raises nothing when the first type equals the old
            /// PriceType, yet its value may now be 0.
            /// </summary>
            public void ChangeAccountType(ViewEnum.ClosePositionPriceType[] selections)
            {
                _priceMap.Clear();
                foreach (var k in selections) { _priceMap.Add(k, 0); }

                _defaultType = selections.First();
                PriceType = _defaultType;
                RaisePropertyChanged(() => CurrentPrice);
            }
        }
        ViewEnum.ClosePositionType _closePositionType;
        TimeSpan _fixedTime;
        int _secondBeforeClosing;
        private ViewEnum.ClosePositionPriceType[] _priceSelections = new ViewEnum.ClosePositionPriceType[1];
        /// <summary>
        /// Both arrays are static and shared, and PriceSelections receives these same instances, so
        /// changing an element affects every settings object.
        /// </summary>
        public static ViewEnum.ClosePositionPriceType[] PriceForNonFutures = new[] { ViewEnum.ClosePositionPriceType.Lastest, ViewEnum.ClosePositionPriceType.UpLimit, ViewEnum.ClosePositionPriceType.DownLimit, ViewEnum.ClosePositionPriceType.Market };
        public static ViewEnum.ClosePositionPriceType[] PriceForFutures = new[] { ViewEnum.ClosePositionPriceType.Lastest, ViewEnum.ClosePositionPriceType.RangedMarket };

        public ClosePositionPrice BidPrice { get; } = new ClosePositionPrice();
        public ClosePositionPrice AskPrice { get; } = new ClosePositionPrice();

        public void ChangeAccountType(bool isFutures)
        {
            PriceSelections = isFutures ? PriceForFutures : PriceForNonFutures;
            BidPrice.ChangeAccountType(PriceSelections);
            AskPrice.ChangeAccountType(PriceSelections);
        }

        public ViewEnum.ClosePositionType ClosePositionType
        {
            get { return _closePositionType; }
            set
            {
                Set(ref _closePositionType, value);
            }
        }
        public TimeSpan FixedTime
        {
            get { return _fixedTime; }
            set
            {
                Set(ref _fixedTime, value);
            }
        }
        public int SecondBeforeClosing
        {
            get { return _secondBeforeClosing; }
            set
            {
                Set(ref _secondBeforeClosing, value);
            }
        }

        public ViewEnum.ClosePositionPriceType[] PriceSelections
        {
            get { return _priceSelections; }
            private set
            {
                Set(ref _priceSelections, value);
            }
        }

        bool _isFutures;
        public bool IsFutures
        {
            get { return _isFutures; }
            set
            {
                // Only a real change rebuilds the lists. Since _isFutures starts false, assigning
                // false first leaves both prices on the initial None map, and the non-futures
                // lists appear only after a direct ChangeAccountType(false) call or a flip to true
                // and back.
                if (Set(ref _isFutures, value))
                {
                    ChangeAccountType(value);
                }
            }
        }
    }
}
