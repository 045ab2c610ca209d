/*
 * Account is an observable trading-account model whose displayed name depends on its state rather
 * than only on the stored name. Changing State also raises change notifications for IsEmpty,
 * IsNormal and Name, so bindings on those derived values refresh together. GetEmpty builds a
 * placeholder account in the NoAccount state.
 */
using GalaSoft.MvvmLight;
using CyleRix.Properties;

namespace CyleRix.StrategySettingWizard.Interface
{
    public class Account : ObservableObject
    {
        private string _name;
        private bool _isUnknown;
        private AccountState _state;

        public string ID { get; set; } = string.Empty;

        public string Name
        {
            get
            {
                // Name is computed from State: Normal returns the stored name, NoAccount ignores
                // it and returns a resource text, and Unknown formats a not-logged-in text,
                // falling back to ID when the stored name is null or empty (stored name "" and ID
                // "A1" formats with "A1").
                switch (State)
                {
                    case AccountState.Normal:
                        return _name;
                    case AccountState.NoAccount:
                        return Resources.NoAccount;
                    case AccountState.Unknown:
                        var accountName = string.IsNullOrEmpty(_name) ? ID : _name;
                        return string.Format(Resources.TradeAccountNotLoginFormat, accountName);
                    default:
                        return "";
                }
            }
            set { Set(ref _name, value); }
        }

        //是否期货账户
        public bool IsFutures { get; set; } = true;

        public AccountState State
        {
            get { return _state; }
            set
            {
                // Set returns true only on a real change, so the three dependent properties are
                // notified only then; their getters read State, which is why they must be raised
                // here.
                if (Set(ref _state, value))
                {
                    RaisePropertyChanged(() => IsEmpty);
                    RaisePropertyChanged(() => IsNormal);
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public bool IsEmpty
        {
            get { return AccountState.NoAccount == State; }
        }

        public bool IsNormal
        {
            get { return State == AccountState.Normal; }
        }

        /// <summary>
        /// The placeholder keeps ID as the empty string and has State NoAccount, so IsEmpty is true
        /// and Name shows the no-account resource.
        /// </summary>
        public static Account GetEmpty()
        {
            return new Account()
            {
                State = AccountState.NoAccount,
            };
        }
    }
}
