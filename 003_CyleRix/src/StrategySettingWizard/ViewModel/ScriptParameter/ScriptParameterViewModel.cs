/*
 * Holds the parameter items of one script step. It reports whether the list is non-empty and
 * whether any item has an error, and exports every item to the strategy. Replacing Parameters
 * rebuilds one subscription over every item's HasErrors, so the aggregate flag is announced again
 * only when it flips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Reactive.Linq;
using BrideMex.Utilities.MVVM;

namespace CyleRix.StrategySettingWizard.ViewModel.ScriptParameter
{
    public class ScriptParameterViewModel : ViewModelBase, IDisposable
    {
        private bool IsNullOrEmpty(IList<IParameterItem> list)
        {
            return list == null || list.Any() == false;
        }

        public IList<IParameterItem> Parameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                // Assigning null or an empty list over an empty one changes nothing. Past this
                // check a null value becomes an empty array, so Parameters, HasErrors and
                // ExportToStrategy never see null.
                if(IsNullOrEmpty(_parameters) && IsNullOrEmpty(value))
                {
                    // 如果都是可能不需要更新就不更新
                    return;
                }
                _parameters = value ?? new IParameterItem[0];
                _parametersErrorSubscriber.Dispose();
                // StartWith forces one evaluation on subscription, and DistinctUntilChanged
                // suppresses repeats. With three items, the first one gaining an error flips
                // HasErrors from false to true and raises a change; a second one gaining an error
                // keeps it true and raises nothing.
                _parametersErrorSubscriber = _parameters.Select(p => p.ObserveProperty(nameof(IParameterItem.HasErrors))).ToObservable().Merge()
                    .Select(_ => true)
                    .StartWith(true)
                    .Select(_ => HasErrors)
                    .DistinctUntilChanged()
                    .Subscribe((_) =>
                     {
                         RaisePropertyChanged(() => HasErrors);
                     });
                RaisePropertyChanged(() => Parameters);
                RaisePropertyChanged(() => HasItems);
            }
        }

        public bool HasItems
        {
            get
            {
                var items = Parameters;
                if(items == null)
                {
                    return false;
                }
                return items.Any();
            }
        }
        /// <summary>
        /// 是否有任何錯誤
        /// </summary>
        public bool HasErrors
        {
            get
            {
                return Parameters.Any(i => i.HasErrors);
            }
        }

        /// <summary>
        /// 將各項參數的結果匯出到策略。
        /// </summary>
        public void ExportToStrategy()
        {
            // Items export in list order.
            foreach(var item in Parameters)
            {
                item.ExportToStrategy();
            }
        }

        IList<IParameterItem> _parameters = new IParameterItem[0];

        IDisposable _parametersErrorSubscriber = System.Reactive.Disposables.Disposable.Empty;

        public ScriptParameterViewModel()
        {
        }


        /// <summary>
        /// Dispose releases the error subscription and leaves an empty parameter list, so
        /// HasErrors and ExportToStrategy can still enumerate Parameters.
        /// </summary>
        public void Dispose()
        {
            _parametersErrorSubscriber.Dispose();
            _parametersErrorSubscriber = System.Reactive.Disposables.Disposable.Empty;
            _parameters = new IParameterItem[0];
        }
    }
}
