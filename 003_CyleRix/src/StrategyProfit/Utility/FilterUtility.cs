/*
 * Builds row filters for an ICollectionView. FilterUtility and CallerNameDictionary keep one
 * predicate per calling member name, so each property that calls them owns one slot and replaces
 * or clears only that slot. FilterUtility puts its combined test on the view and refreshes the
 * view on the UI thread, while CallerNameDictionary only signals that something changed.
 * NewProfitFilterUtility instead replaces the view's whole Filter with an AND over a list it is
 * given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

namespace CyleRix.StrategyProfit.Utility
{
  /// <summary>
  /// 套用在掛 Collection 的情境，用來特判 Filter 執行的條件，並提供 Refresh 功能
  /// </summary>
  public class FilterUtility<T>
  {
    private delegate bool FilterHandler(T detail);

    private readonly Dictionary<string, FilterHandler> _dict = new Dictionary<string, FilterHandler>();

    private readonly ICollectionView _collectionView;
    
    /// <summary>
    /// A row passes only if every stored predicate accepts it; with no predicates every row passes.
    /// Values are copied to an array before the loop.
    /// </summary>
    private bool FilterFunction(object input)
    {
      T detail = (T)input;

      foreach(var item in this._dict.Values.ToArray())
      {
        if(item(detail) == false)
        {
          return false;
        }
      }

      return true;
    }

    public FilterUtility(ICollectionView collectionView)
    {
      this._collectionView = collectionView;
      this._collectionView.Filter = this.FilterFunction;
    }

    /// <summary>
    /// Because callerName comes first, callers pass the predicate as selector: so the compiler can
    /// fill in the member name. A null name makes ContainsKey throw.
    /// </summary>
    public void ChangeFilter([CallerMemberName]string callerName = null, Predicate<T> selector = null)
    {
      bool hasCallerName = this._dict.ContainsKey(callerName);

      var hasFilter = selector != null;

      // A null selector removes the caller's slot. A null selector with no slot changes nothing,
      // yet the view is still refreshed.
      if (!hasFilter && hasCallerName)
      {
        this._dict.Remove(callerName);
      }
      else if (hasFilter)
      {
        var filter = new FilterHandler(selector);

        if (hasCallerName)
        {
          this._dict[callerName] = filter;
        }
        else
        {
          this._dict.Add(callerName, filter);
        }
      }

      GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(
        this._collectionView.Refresh);
    }


  }

  /// <summary>
  /// 紀錄 entry 發生更動
  /// </summary>
  /// <typeparam name="TValue"></typeparam>
  public class CallerNameDictionary<TValue> where TValue:class
  {
    private readonly Dictionary<string, TValue> _dict = new Dictionary<string, TValue>();
    private readonly System.Reactive.Subjects.Subject<bool> _entryChangedSequence = new System.Reactive.Subjects.Subject<bool>();

    public IEnumerable<TValue> Values => this._dict.Values;

    /// <summary>
    /// Each call either removes, replaces or adds the caller's entry and signals the change.
    /// Removing an entry that does not exist signals nothing.
    /// </summary>
    public void ChangeEntry(TValue value = null, [CallerMemberName]string callerName = null)
    {
      if (callerName == null) return;

      bool hasCallerName = this._dict.ContainsKey(callerName);

      var hasEntry = value != null;

      Action noticeEntryChanged = () => this._entryChangedSequence.OnNext(true);

      if (!hasEntry && hasCallerName)
      {
       this._dict.Remove(callerName);

        noticeEntryChanged();
      }
      else if (hasEntry)
      {
        if (hasCallerName)
        {
          this._dict[callerName] = value;

          noticeEntryChanged();
        }
        else
        {
          this._dict.Add(callerName, value);

          noticeEntryChanged();
        }
      }
    }

    /// <summary>
    /// 在每個新訂閱 demand 的 subscriberEvent 時仍會提供最新的 collection
    /// </summary>
    public System.IObservable<bool> EntryChangedSequence
    {
      // Every subscription first receives true, so a new subscriber reads Values straight away
      // without waiting for the next change.
      get => this._entryChangedSequence.StartWith(true);
    }
  }

  /// <summary>
  /// 更簡潔的 Filter 系統
  /// </summary>
  public class NewProfitFilterUtility<T>
  {
    private readonly ICollectionView _collectionView;

    public NewProfitFilterUtility(ICollectionView collectionView)
    {
      this._collectionView = collectionView;
    }


    /// <summary>
    /// The lambda holds the list itself, so later changes to its contents affect how rows are
    /// tested later. An empty list lets every row through.
    /// </summary>
    public void Update(IList<IFilter<T>> filters)
    {
      GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
      {
        this._collectionView.Filter = o =>
        {
          var detail = (T)o;

          foreach (var filter in filters)
          {
            if (!filter.Handle(detail))
            {
              return false;
            }
          }

          return true;
        };
      });
    }


  }
}
