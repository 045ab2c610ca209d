/*
 * Backs one editable row that pairs a symbol's strategy position and price with the account's held
 * position and average price. Any change to Position or AccountPosition reruns CheckPosition. That
 * check flags a PositionBigger error on Position when the strategy position is larger than the
 * account holding in the same direction. Commands let the view copy the account values into the
 * strategy fields and restore Position after an edit leaves it at zero. Rows are built only
 * through the two static factories, because the constructor is private.
 */
namespace CyleRix.StrategySettingWizard.ViewModel
{
    using GalaSoft.MvvmLight.Command;
    using System;
    using BrideMex.Utilities.MVVM;
    using CyleRix.StrategySettingWizard.Interface;

    public class CustomPositionRowViewModel : ValidatedViewModelBase, ICustomPositionRowData
    {
        public static int ValueMinimum { get; } = 0;
        public static int ValueMaximum { get; } = 100;

        public string SymbolName
        {
            get => _symbolName;
            set => Set(nameof(SymbolName), ref _symbolName, value);
        }

        public string SymbolID
        {
            get => _symbolID;
            set => Set(nameof(SymbolID), ref _symbolID, value);
        }

        public int? Position
        {
            get => _position;
            set
            {
                // Validation reruns only when Set reports that the value changed. AccountPosition
                // below follows the same rule, so the check sees both sides whichever one is
                // edited.
                if (Set(nameof(Position), ref _position, value))
                {
                    CheckPosition();
                }
            }
        }

        public double? Price
        {
            get => _price;
            set => Set(nameof(Price), ref _price, value);
        }

        public int? AccountPosition
        {
            get => _accountPosition;
            set
            {
                if (Set(nameof(AccountPosition), ref _accountPosition, value))
                {
                    CheckPosition();
                }
            }
        }

        public double? AccountPrice
        {
            get => _accountPrice;
            set => Set(nameof(AccountPrice), ref _accountPrice, value);
        }

        public string DisplayPosition
        {
            get
            {
                // When no account position is known, this falls back to a zero label instead of
                // showing an empty value.
                return AccountPosition.HasValue ? "庫存 " + AccountPosition.ToString() : "庫存 0";
            }
        }

        public string DisplayPrice
        {
            get
            {
                // The average price is rounded to three decimals, so 12.34567 shows as 12.346.
                return AccountPrice.HasValue ? "均價 " + Math.Round(AccountPrice.Value, 3).ToString() : "均價 0";
            }
        }

        public string CreatePositionTime
        {
            get => _createPositionTime;
            set
            {
                // Text that parses is normalized to year/month/day 24-hour time with milliseconds;
                // anything TryParse rejects, including null, is stored unchanged.
                if (DateTime.TryParse(value, out DateTime dateTime))
                {
                    Set(nameof(CreatePositionTime), ref _createPositionTime, dateTime.ToString("yyyy/MM/dd HH:mm:ss.fff"));
                }
                else
                {
                    Set(nameof(CreatePositionTime), ref _createPositionTime, value);
                }
            }
        }

        public bool FromLastExecution
        {
            get => _fromLastExecution;
            set => Set(nameof(FromLastExecution), ref _fromLastExecution, value);
        }

        public bool HasError
        {
            get => _hasError;
            set => Set(nameof(HasError), ref _hasError, value);
        }

        private void CheckPosition()
        {
            string propertyName = nameof(Position);
            // The flag is reset first so the early return for a missing value leaves no stale
            // error behind.
            HasError = false;
            if (Position == null || AccountPosition == null)
            {                
                RemoveError("PositionBigger", propertyName);
                return;
            }

            int position = Position.Value;
            int account = AccountPosition.Value;

            // Position 5 with account 3 is Same and 5 > 3, so it is an error; Position -5 with
            // account 3 is Different, and either value being 0 is Zero, and both of those are
            // allowed.
            switch (position.GetSignState(account))
            {
                case SignExtensions.SignState.Same:
                    HasError = Math.Abs(Position.Value) > Math.Abs(AccountPosition.Value);
                    break;
                case SignExtensions.SignState.Different:
                case SignExtensions.SignState.Zero:
                    HasError = false;
                    break;
            }

            // This reads the field just assigned through HasError to add or clear the keyed error
            // on Position.
            if (_hasError)
            {
                AddError("PositionBigger", propertyName);
            }
            else
            {
                RemoveError("PositionBigger", propertyName);
            }
        }

        private ICustomPositionService _service;
        private string _symbolName;
        private int? _position;
        private double? _price;
        private string _symbolID;
        private int? _accountPosition;
        private double? _accountPrice;
        private bool _hasError;
        private string _createPositionTime;
        private bool _fromLastExecution = false;
        private int? _tmpPosition = null;

        /// <summary>
        /// The constructor is private so callers go through CreateEmptyRow or CreateFrom.
        /// </summary>
        private CustomPositionRowViewModel(ICustomPositionService service)
        {
            _service = service;
        }

        public static CustomPositionRowViewModel CreateEmptyRow(ICustomPositionService service)
        {
            return new CustomPositionRowViewModel(service);
        }

        public static CustomPositionRowViewModel CreateFrom(ICustomPositionService service, ICustomPositionRowData data)
        {
            CustomPositionRowViewModel result = new CustomPositionRowViewModel(service);
            // The new row's fields are filled from data before it is returned.
            result.CopyFrom(data);
            return result;
        }

        private enum Error
        {
            NoPosition,
            NoPrice
        }

        private enum ValidateRuleState
        {
            None,
            AllEmpty,
            NotAllEmpty
        }

        #region RelayCommand
        private RelayCommand _accountToStrategyCommand;
        public RelayCommand AccountToStrategyCommand
        {
            get
            {
                _accountToStrategyCommand?.RaiseCanExecuteChanged();
                return _accountToStrategyCommand ?? (_accountToStrategyCommand = new RelayCommand(AccountToStrategy, true));
            }
        }

        private RelayCommand<object> _gotFocusCommand;
        private RelayCommand<object> _lostFocusCommand;

        public RelayCommand<object> GotFocusCommand
        {
            get
            {
                return _gotFocusCommand ?? (_gotFocusCommand = new RelayCommand<object>((obj) =>
                {
                    // Position is snapshotted on focus, and LostFocusCommand uses that snapshot as
                    // the value to restore.
                    _tmpPosition = Position;
                }));
            }
        }

        public RelayCommand<object> LostFocusCommand
        {
            get
            {
                return _lostFocusCommand  ?? (_lostFocusCommand = new RelayCommand<object>((obj) =>
                {
                    //如果動作是清空後再input方向，position會為0 則把position還原成之前的值
                    if (Position == 0)
                    {
                        Position = _tmpPosition;
                    }
                }));
            }
        }
        #endregion

        #region Action
        private void AccountToStrategy()
        {
            // A zero holding leaves the strategy fields untouched, but a null account position is
            // not equal to 0, so it still passes and is copied.
            if (_accountPosition == 0) { return; }
            // Assigning through the Position setter reruns CheckPosition; equal magnitudes never
            // count as bigger, so this copy clears the error.
            Position = _accountPosition;
            Price = _accountPrice;
        }
        #endregion
    }
}
