using System;
using System.Reactive.Linq;
using BrideMex.Utilities.Performance;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    public partial class CustomPositionPreviewViewModel
    {
        /// <summary>
        /// Loads the account's holdings when the account (or its spot/future type) changes and
        /// refreshes them when the user asks for an update; the loading flag is on meanwhile, and
        /// each answer with a value becomes the inventory of the preview.
        /// </summary>
        private void HandleInventoryLoadAndUpdate()
        {
            var accountChanged = this._inventoryArgsChanged
                .DistinctUntilChanged()
                .Select(args => new Func<IObservable<CustomPositionResult>>(() => this._service.GetInventoryData(args.AccountID, args.IsSpot)));
            var updateAsked = this._updateInventory
                .Where(_ => this._inventoryArgs != null)
                .Select(_ => new Func<IObservable<CustomPositionResult>>(() => this._service.Refresh(this._inventoryArgs.AccountID, this._inventoryArgs.IsSpot)));

            Observable.Merge(accountChanged, updateAsked)
                .Select(load => Observable.Defer(() =>
                {
                    this.IsLoading = true;
                    return load().Finally(() => this.IsLoading = false);
                }))
                .Switch()
                .ObserveOnDispatcher()
                .Where(result => result != null && result.HasValue)
                .Subscribe(result => this.LoadInventory(result.Value, result.Time))
                .DisposeBy(this._disposer);
        }
    }
}
