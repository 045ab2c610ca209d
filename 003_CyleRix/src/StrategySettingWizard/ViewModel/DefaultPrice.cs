/*
 * Bindable default-price choice made of a DefaultPriceType and an integer Value, each raising
 * PropertyChanged through Set only when it differs; nothing here ties Value to the type.
 */
namespace CyleRix.StrategySettingWizard.ViewModel
{
    using System.Reactive.Subjects;
    using ViewEnum=Enums;
    using Assist=Utility;
    using GalaSoft.MvvmLight;

    public class DefaultPrice : ObservableObject
    {
        private ViewEnum.DefaultPriceType _priceType;
        private int _value;

        public ViewEnum.DefaultPriceType PriceType
        {
            get { return _priceType; }
            set { Set(ref _priceType, value); }
        }

        public int Value
        {
            get { return _value; }
            set { Set(ref _value, value); }
        }
    }
}
