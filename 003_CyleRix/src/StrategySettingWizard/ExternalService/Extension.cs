/*
 * Lets a plain Action join a CompositeDisposable, wrapped by Disposable.Create so it runs on
 * disposal.
 */
using System;
using System.Reactive.Disposables;

namespace CyleRix.StrategySettingWizard.ExternalService
{
    static class Extension
    {
        public static void Add(this CompositeDisposable diposer, Action disposeAction) {
            diposer.Add(Disposable.Create(disposeAction));
        }
    }
}
