/*
 * Turns the trade-state and execute-state selections into one combined predicate stream over
 * ISymbolProfitData. Every ChangeEntry call is made from a lambda, so CallerMemberName records the
 * enclosing method's name. TradeStateInitialize and ExecuteStateInitialize therefore each own one
 * slot in the dictionary, and a new selection replaces that slot's previous predicate.
 * FilterSequence publishes the AND of all current slots each time a slot changes.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Performance;
using CyleRix.StrategyProfit.Interface;
using CyleRix.StrategyProfit.Utility;

namespace CyleRix.StrategyProfit.ViewModel
{
  public class SymbolProfitFilter : GalaSoft.MvvmLight.ObservableObject, IDisposable
  {
    private readonly CallerNameDictionary<Predicate<ISymbolProfitData>> _dict = new CallerNameDictionary<Predicate<ISymbolProfitData>>();
    private readonly Subject<TradeState> _tradeStateSequence = new Subject<TradeState>();
    private readonly Subject<ProfitExecuteState> _executeStateSequence = new Subject<ProfitExecuteState>();
    private readonly CompositeDisposable _disposer = new CompositeDisposable();

    private TradeState _tradeState;
    private IConnectableObservable<Predicate<ISymbolProfitData>> _filterSequence;

    public TradeState TradeState
    {
      get => this._tradeState;
      set
      {
        // A value is pushed only when Set reports a change, so assigning the current state again
        // does not rebuild the filter.
        if (this.Set(ref this._tradeState, value))
        {
          this._tradeStateSequence.OnNext(value);
        }
      }
    }

    public AttachedEnumEntries<ProfitExecuteState, int> ExecuteState { get; private set; }

    public IObservable<Predicate<ISymbolProfitData>> FilterSequence
    {
      get
      {
        // The sequence is built and connected on first access and then shared by all later
        // subscribers. Its StartWith(true) fires at Connect, before anyone subscribes, so it is
        // lost here.
        if (this._filterSequence == null)
        {
          this._filterSequence = this._dict.EntryChangedSequence.Select(
              _ => this._dict.Values.ToArray()).Select(
                  preds => new Predicate<ISymbolProfitData>(r => preds.All(p => p.Invoke(r))))
            .Publish();

          _filterSequence.Connect();
        }

        // This replaces the lost first value: it reads the dictionary each time it is called,
        // while later published predicates test a snapshot taken when a slot changed.
        Predicate<ISymbolProfitData> initValue = r => this._dict.Values.All(p => p.Invoke(r));

        return this._filterSequence.StartWith(() => initValue);
      }
    }

    public SymbolProfitFilter()
    {
      // TradeStateInitialize replays the current TradeState and ExecuteState starts at index 0
      // ("all"), so both slots hold their initial state once the constructor has run.
      this.TradeStateInitialize();
      this.ExecuteStateInitialize();
    }

    private void ExecuteStateInitialize()
    {
      this.ExecuteState = new AttachedEnumEntries<ProfitExecuteState, int>(
      (e, oldData, newData) =>
      {
      });

      this.ExecuteState.SelectionChangeSequence.Where(e => e.IsAllState)
        .Subscribe(_ => this._dict.ChangeEntry())
        .DisposeBy(this._disposer);

      // Index 4 maps to the stop message, which accepts rows whose Status is Stop or WaitStop.
      this.ExecuteState.SelectionChangeSequence.Where(e => e.IsStop)
        .Select(e => e.EnumValue)
        .Subscribe(enumValue => this._dict.ChangeEntry(
          r => r.Status == ProfitExecuteState.Stop || r.Status == ProfitExecuteState.WaitStop))
        .DisposeBy(this._disposer);

      // Any other index filters rows to the exact enum value that index maps to.
      this.ExecuteState.SelectionChangeSequence.Where(e => (!e.IsStop && !e.IsAllState))
        .Select(e => e.EnumValue)
        .Subscribe(enumValue => this._dict.ChangeEntry(
          r => r.Status == enumValue))
        .DisposeBy(this._disposer);
    }

    private void TradeStateInitialize()
    {
      this._tradeStateSequence.StartWith(this.TradeState)
        .Subscribe(
          value =>
          {
            switch (value)
            {
              case TradeState.All:
                this._dict.ChangeEntry();
                break;
              case TradeState.Traded:
                this._dict.ChangeEntry(r => r.HasTraded);
                break;
              default:
                this._dict.ChangeEntry();
                break;
            }
          })
        .DisposeBy(this._disposer);
    }

    /// <summary>
    /// Disposes the subscriptions registered with DisposeBy, after which selection changes no
    /// longer update the filter.
    /// </summary>
    public void Dispose()
    {
      this._disposer.Dispose();
    }
  }
}
