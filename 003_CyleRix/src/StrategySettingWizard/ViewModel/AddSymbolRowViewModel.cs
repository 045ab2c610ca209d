/*
 * View-model row holding one symbol's strategy position and price beside the position and price
 * read from the account. Setting either account value also refreshes its display string. The copy
 * command moves the account values into the strategy fields. Rows come only from the two factory
 * methods, either empty or filled from another row's data.
 */
using GalaSoft.MvvmLight.Command;
using System;
using BrideMex.Utilities.MVVM;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class AddSymbolRowViewModel : ValidatedViewModelBase, ICustomPositionRowData
    {
        public string SymbolName
        {
            get { return _symbolName; }
            set { base.Set<string>(ref _symbolName, value); }
        }

        public string SymbolID
        {
            get { return _symbolID; }
            set { base.Set<string>(ref _symbolID, value); }
        }

        public int? Position
        {
            get { return _position; }
            set { base.Set<int?>(ref _position, value); }
        }

        public double? Price
        {
            get { return _price; }
            set { base.Set<double?>(ref _price, value); }
        }

        public int? AccountPosition
        {
            get { return _accountPosition; }
            set 
            {
                // Set returns true here, so the string is rebuilt only when the value changes;
                // null becomes an empty string.
                if (base.Set<int?>(ref _accountPosition, value))
                {
                    AccountPositionString = _accountPosition.ToString();
                }
            }
        }

        public double? AccountPrice
        {
            get { return _accountPrice; }
            set 
            { 
                if(base.Set<double?>(ref _accountPrice, value))
                {
                    // The "0.##" format keeps at most two decimals and drops trailing zeros: 12.5
                    // gives "12.5", 7.0 gives "7", null gives "".
                    AccountPriceString = string.Format("{0:0.##}", _accountPrice);
                }
            }
        }

        public string AccountPositionString
        {
            get { return _accountPositionString; }
            set { base.Set<string>(ref _accountPositionString, value); }
        }

        public string AccountPriceString
        {
            get { return _accountPriceString; }
            set { base.Set<string>(ref _accountPriceString, value); }
        }

        public bool FromLastExecution
        {
            get { return _fromLastExecution; }
            set { base.Set<bool>(ref _fromLastExecution, value); }
        }

        public string CreatePositionTime
        {
            get { return _createPositionTime; }
            set { base.Set<string>(ref _createPositionTime, value); }
        }

        public string DisplayPosition
        {
            get
            {
                // A null account position is shown as 0 after the same label.
                if (AccountPosition != null)
                    return "庫存 " + AccountPosition;
                else
                    return "庫存 0";
            }
        }
        public string DisplayPrice
        {
            get
            {
                // Rounds to three decimals, so 10.12345 shows as 10.123; null is shown as 0.
                if (AccountPrice != null)
                    return "均價 " + Math.Round((double)AccountPrice, 3);
                else
                    return "均價 0";
            }
        }

        public RelayCommand AccountToStrategyCommand
        {
            get
            {
                // Each read of the property on an existing command raises CanExecuteChanged; the
                // first read creates the command lazily.
                _accountToStrategyCommand?.RaiseCanExecuteChanged();
                return _accountToStrategyCommand ?? (_accountToStrategyCommand = new RelayCommand(AccountToStrategy, true));
            }
        }

        private void AccountToStrategy()
        {
            // Only an exact zero stops the copy; a null account position passes and clears
            // Position and Price. For example, account 5 at 101.25 sets Position 5 and Price
            // 101.25.
            if (_accountPosition == 0)
                return;

            Position = _accountPosition;
            Price    = _accountPrice;
        }

        private AddSymbolRowViewModel(AddSymbolViewModel viewModel)
        { }

        /// <summary>
        /// Empty row: every field keeps its default, so the nullable values are null.
        /// </summary>
        public static AddSymbolRowViewModel CreateEmptyRow(AddSymbolViewModel viewModel)
        {
            return new AddSymbolRowViewModel(viewModel);
        }

        /// <summary>
        /// Builds a new row and fills it through CopyFrom with the given data.
        /// </summary>
        public static AddSymbolRowViewModel CreateFrom(ICustomPositionRowData data, AddSymbolViewModel viewModel)
        {
            var result = new AddSymbolRowViewModel(viewModel);
            result.CopyFrom(data);
            return result;
        }

        private string _symbolName;
        private int? _position;
        private double? _price;
        private string _symbolID;
        private int? _accountPosition;
        private double? _accountPrice;
        private bool _fromLastExecution;
        private string _createPositionTime;
        private string _accountPositionString;
        private string _accountPriceString;
        private RelayCommand _accountToStrategyCommand;
    }
}
