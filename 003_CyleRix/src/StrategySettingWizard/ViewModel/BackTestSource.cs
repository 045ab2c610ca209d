/*
 * Bindable pair of a back-test modify-source type and an integer Value that starts at 50; through
 * Set, each setter raises a change only when the new value differs.
 */
namespace CyleRix.StrategySettingWizard.ViewModel
{
    using System.Reactive.Subjects;
    using ViewEnum=Enums;
    using Assist=Utility;
    using GalaSoft.MvvmLight;

    public class BackTestSource : ObservableObject
    {
        public ViewEnum.ModifySource _sourceType;
        public ViewEnum.ModifySource SourceType
        {
            get { return _sourceType;}
            set { Set(ref _sourceType, value); }
        }

        public int _value = 50;

        public int Value
        {
            get { return _value;}
            set { Set(ref _value, value); }
        }
    }
}
