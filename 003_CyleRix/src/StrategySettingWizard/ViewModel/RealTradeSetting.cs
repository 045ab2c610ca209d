/*
 * Drives account selection for real trading. Account lists from the trade setting service are
 * deduplicated, prefixed with an empty entry and pushed into AccountSelections on the dispatcher,
 * while user picks and imported accounts are paired with a list to set the selection. The selected
 * value flows back into _account through SetAccountCodeBehind, and the public Account setter only
 * requests a change through the synchronizer. Dispose releases every subscription registered with
 * DisposeBy.
 */
namespace CyleRix.StrategySettingWizard.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Subjects;
    using System.Reactive.Linq;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Command;
    using ViewEnum = Enums;
    using TSManager = Interface.TradeScriptService;
    using Interface = Interface;
    using System.Runtime.CompilerServices;
    using Assist = Utility;
    using BrideMex.Utilities.MVVM;
    using BrideMex.Utilities.Performance;

    public class RealTradeSetting : ValidatedViewModelBase, IDisposable
    {
        private TSManager.ITradeSettingService _tradeSettingService;
        private System.Windows.Input.ICommand _accountSafetySetting;
        private ViewEnum.CommissionType _commission;
        private ViewEnum.ClassType _class;
        private ViewEnum.TransactionType _transaction;
        private bool _accountIsFutures;
        private Subject<Interface.Account> _importedAccountSequence = new Subject<Interface.Account>();
        private System.IObservable<bool> _changeStrategySequence;
        private Interface.Account _account;
        private AccountInventorySynchronizer _synchronizer;
        private System.Reactive.Disposables.CompositeDisposable _disposer = new System.Reactive.Disposables.CompositeDisposable();

        /// <summary>
        /// The comparer passed in compares accounts by ID only.
        /// </summary>
        public Assist.SimpleSelectionManager<Interface.Account> AccountSelections { get; } = new Assist.SimpleSelectionManager<Interface.Account>(Comparer<Interface.Account>.Create((l, r) => l.ID.CompareTo(r.ID)));

        public ViewEnum.CommissionType Commission
        {
            get { return _commission; }
            set { Set(ref _commission, value); }
        }

        public ViewEnum.ClassType Class
        {
            get { return _class; }
            set { Set(ref _class, value); }
        }

        public ViewEnum.TransactionType Transaction
        {
            get { return _transaction; }
            set { Set(ref _transaction, value); }
        }

        /// <summary>
        /// Created on first use; any exception from DoSafetySetting is swallowed, so a failed call
        /// leaves no trace in the view.
        /// </summary>
        public System.Windows.Input.ICommand AccountSafetySetting => _accountSafetySetting ?? (_accountSafetySetting = new RelayCommand(() => { try { _tradeSettingService.DoSafetySetting(AccountSelections.SelectedValue); } catch (Exception) { } }));

        public bool AccountIsFutures
        {
            get { return _accountIsFutures; }
            set { Set(ref _accountIsFutures, value); }
        }

        public IObservable<Interface.Account> AccountSequence => AccountSelections.SelectedValueSequence.Where(i => !(i is null));

        public Interface.Account Account
        {
            get { return _account; }
            // Nothing is stored here: the request goes through NotifyAccountToChange, and _account
            // changes only when the resulting selection reaches SetAccountCodeBehind.
            set
            {
                NotifyAccountToChange(value);
            }
        }

        private void HandleAccountChanged()
        {
            AccountSelections.SelectedValueSequence.Subscribe(SetAccountCodeBehind).DisposeBy(_disposer);

            var selector = AccountSelections;
            var sequence = _tradeSettingService.AccountListSequence
                .DistinctUntilChanged((l, r) =>
                {
                    var cc = new RxUtilityExtensions.CustomComparer<Interface.Account>()
                    {
                        CompareFunction = (ll, rr) => ll.ID == rr.ID,
                    };

                    return l.SequenceEqual(r, cc);
                })
                .Select(accList =>
                {
                    // Every published list starts with a placeholder from Account.GetEmpty().
                    return new Interface.Account[] { Interface.Account.GetEmpty() }.Concat(accList);
                })
                .PublishExceptInitial(_disposer);

            // Merges imported accounts with selection changes, drops the first value of the merged
            // stream, and shares one subscription, whose connection is released with _disposer.
            var newSelectionSequence = Observable
                .Merge(_importedAccountSequence.Do(_ => { }), selector.SelectedValueSequence)
                .Skip(1)
                .Publish();
            newSelectionSequence.Connect().DisposeBy(_disposer);

            {
                // WithLatestFrom emits only after newSelectionSequence has produced a value, so a
                // list that arrives earlier pairs with nothing and is seen only by the plain
                // subscription below.
                var requestMakeForUserSelectedAccountSeq = sequence.WithLatestFrom(newSelectionSequence, Tuple.Create); //ユーザー操作の場合
                var userImportedAccountSelectionSequence = _importedAccountSequence.WithLatestFrom(sequence, (l, r) => Tuple.Create(r, l)); //取り込み口座選択の場合；前回の残高一覧を使わないと残高一覧口座が選択されない場合がある

                sequence
                .ObserveOnDispatcher()
                .Subscribe(accountList =>
                {
                    // Every distinct list replaces the selections, even before any selection
                    // pairing exists.
                    selector.Selections = accountList;
                });

                requestMakeForUserSelectedAccountSeq.Merge(userImportedAccountSelectionSequence)
                .ObserveOnDispatcher()
                .Subscribe(e =>
                {
                    var (accountList, newSelected) = e;

                    selector.Selections = accountList;
                    selector.SelectedValue = newSelected;

                    // Index -1 means the chosen account is not in the list, so it is marked
                    // Unknown and inserted after a new placeholder. For example, with list [empty,
                    // A, B] and imported C, the result is [empty, C] followed by those entries of
                    // the old list whose IsNormal is true, and index 1 selects C.
                    if (selector.Index == -1)
                    {
                        newSelected.State = Interface.AccountState.Unknown;

                        var children = selector.Selections.Where(i => i.IsNormal);
                        selector.Selections = new Interface.Account[] { Interface.Account.GetEmpty(), newSelected }.Concat(children);
                        selector.Index = 1;
                    }
                }).DisposeBy(_disposer);
            }
        }

        private void NotifyAccountToChange(Interface.Account account)
        {
            // Null requests are ignored. Account.ID is read next, so a current account must
            // already be set.
            if (account is null) { return; }

            // A different account is applied only when the synchronizer accepts it; the new
            // selection then returns through SelectedValueSequence.
            if (account.ID != Account.ID && _synchronizer.TrySetAccountData(account))
            {
                AccountSelections.SelectedValue = account;
                return;
            }

            // Rejected or same-ID requests leave _account unchanged, and the deferred notification
            // makes bindings read back the unchanged value.
            Assist.Commons.DelayExecute(() => RaisePropertyChanged(() => Account));
        }

        public void SetAccountCodeBehind(Interface.Account account)
        {
            _account = account;
            RaisePropertyChanged(() => Account);
        }

        public void ImportAccount(Interface.Account imported)
        {
            _importedAccountSequence.OnNext(imported);
        }

        /// <summary>
        /// A non-blank message adds an error on Account, while a null, empty or whitespace message
        /// clears that property's errors; Refresh follows in both cases.
        /// </summary>
        public void ReplaceAccountError(string errorMessage = null)
        {
            var existsMessage = !string.IsNullOrWhiteSpace(errorMessage);
            const string propertyName = nameof(Account);
            if (existsMessage) { AddError(errorMessage, propertyName); }
            else { RemoveErrors(propertyName); }

            Refresh(propertyName);
        }

        public RealTradeSetting(
            TSManager.ITradeSettingService tradeSettingService,
            System.IObservable<bool> changeStrategySequence,
            Func<bool> enabledGetter,
            AccountInventorySynchronizer synchronizer)
        {
            _tradeSettingService = tradeSettingService;
            _changeStrategySequence = changeStrategySequence;
            _synchronizer = synchronizer;

            // Runs after the fields are assigned, since it reads
            // _tradeSettingService.AccountListSequence.
            HandleAccountChanged();
        }

        public void Dispose()
        {
            _disposer.Dispose();
        }
    }
}
