/*
 * Keeps the selected trading account and an inventory-based symbol selection pointing at the same
 * account. The owner must assign the getter and setter delegates before any call. TrySetSymbolData
 * and TrySetAccountData use ShouldIgnore to see whether the two sides already agree. When they
 * differ, they ask the user through the message service, and on a yes they push the other side's
 * account ID through AccountSetter or InventoryDataSetter. Their return value tells the caller
 * whether to go ahead with the change.
 */
using System;
using GalaSoft.MvvmLight;
using System.Reactive.Subjects;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Enums;

using IExecutingSymbolServiceTypes = CyleRix.StrategySettingWizard.Interface.IExecutingSymbolServiceTypes;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class AccountInventorySynchronizer
    {
        Subject<Tuple<bool, string>> _symbolDataSequence = new Subject<Tuple<bool, string>>();
        Subject<Tuple<bool, string>> _accountSequence = new Subject<Tuple<bool, string>>();

        IMessageService _messageService;
        public AccountInventorySynchronizer(IMessageService service)
        {
            _messageService = service;
        }

        public bool ExitSynchronizationNotify()
        {
            string msg = string.Format(Properties.Resources.SwitchToAnotherAccount);
            return _messageService.YesNo(msg);
        }

        /// <summary>
        /// Returns true when no sync is needed: the symbol data is not inventory, the account is
        /// empty, or both carry the same account ID. A null argument is replaced by the current
        /// value from the matching getter.
        /// </summary>
        public bool ShouldIgnore(IExecutingSymbolServiceTypes.ExecutingSymbolData data, Account account)
        {
            var symbolData = data ?? SymbolDataGetter();
            var acc = account ?? AccountGetter();
            if (symbolData.SymbolState != SymbolState.Inventory) return true;
            if (acc.IsEmpty) return true;
            if (symbolData.AccountID == acc.ID) return true;
            return false;
        }

        public bool TrySetSymbolData(IExecutingSymbolServiceTypes.ExecutingSymbolData symbolData)
        {
            if(symbolData.SymbolState != SymbolState.Inventory)
            {
                return true;
            }

            // Example: inventory data for account A while account B is selected gives
            // accountIsInvalid false and isSync false, so the user is asked; a yes sets the
            // account to A and returns true. With no account selected, the account is set to A
            // without asking.
            var accountIsInvalid = AccountGetter().IsEmpty;
            var isSync = ShouldIgnore(symbolData, null);
            bool shouldSync = false;
            bool exit = false;
            if (accountIsInvalid)
            {
                shouldSync = true;
                exit = true;
            }
            else if (isSync)
            {
                shouldSync = false;
                exit = true;
            }
            else
            {
                exit = ExitSynchronizationNotify();
                shouldSync = exit;
            }
            if (shouldSync)
            {
                AccountSetter(symbolData.AccountID);
            }
            return exit;
        }

        public bool TrySetAccountData(Account account)
        {
            if (account.IsEmpty) return true;
            if (ShouldIgnore(null, account))
            {
                return true;
            }
            var exit = ExitSynchronizationNotify();
            if (exit)
            {
                InventoryDataSetter(account.ID);
            }
            return exit;
        }

        public Func<IExecutingSymbolServiceTypes.ExecutingSymbolData> SymbolDataGetter { get; set; }
        public Func<Account> AccountGetter { get; set; }
        public Func<bool> RealTradeEnabled { get; set; }
        public Action<string> AccountSetter { get; set; }
        public Action<string> InventoryDataSetter { get; set; }
    }
}
