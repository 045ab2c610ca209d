using System;
using System.Collections.Generic;
using System.Reactive;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;

namespace CyleRix.StrategySettingWizard.Interface
{
    /// <summary>
    /// One row of a custom (initial) position: symbol, strategy position and price, and the
    /// account's own position and price.
    /// </summary>
    public interface ICustomPositionRowData
    {
        string SymbolName { get; set; }
        string SymbolID { get; set; }
        int? Position { get; set; }
        double? Price { get; set; }
        int? AccountPosition { get; set; }
        double? AccountPrice { get; set; }
        bool FromLastExecution { get; set; }
        string CreatePositionTime { get; set; }
    }

    /// <summary>
    /// Where the custom position editor gets its rows, its description and its busy state from.
    /// </summary>
    public interface ICustomPositionSettingService
    {
        IObservable<IList<ICustomPositionRowData>> Data { get; }
        IObservable<string> Description { get; }
        IObservable<bool> IsLoading { get; }
        RelayCommand Update { get; }
        string AsScriptMessage { get; }
    }

    /// <summary>
    /// View model of one wizard step.
    /// </summary>
    public interface ITradeScriptViewModel
    {
    }

    /// <summary>
    /// The wizard's steps, the strategy they build and the title of the wizard.
    /// </summary>
    public interface IStepProvider : IDisposable
    {
        int StepCount { get; }
        string Title { get; }
        IUpdatableStrategy Strategy { get; }
        StepInfo GetStep(int index);
    }

    /// <summary>
    /// Title and description the wizard frame shows for the current step provider.
    /// </summary>
    public interface IStepProviderInfoService
    {
        string Title { get; }
        string Description { get; }
    }

    /// <summary>
    /// Moves the wizard frame between steps and ends it.
    /// </summary>
    public interface IStepMoveService
    {
        ITradeScriptViewModel StepChange(int index);
        void Finish();
        void Cancel();
        void HandleInputInvalid(string error);
    }
}
