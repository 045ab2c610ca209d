/*
 * Keeps one data slot per enum value plus a leading "all" slot, publishes which slot is selected,
 * and provides a queued consumer and a timer throttle. AttachedEnumEntries numbers the enum values
 * from 1 and keeps slot 0 for the "all" state. Assigning Index pushes into a subject, and
 * SelectionChangeSequence maps each index to an EnumMessage. SetEnum rewrites one slot's data and
 * then calls the updator given to the constructor. ProducerConsumerUtility runs a single
 * background loop over a blocking queue, and ThrottleUtility restarts a one-shot timer so that
 * only the most recent action runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace CyleRix.StrategyProfit.Utility
{
  /// <summary>
  /// Every instance must be built through the constructor, because it fills both lookup
  /// dictionaries and Entries and then builds SelectionChangeSequence.
  /// </summary>
  public class AttachedEnumEntries<EnumType, TData> where EnumType : struct, IConvertible
  {
    /// <summary>
    /// SetEnum calls this with the slot's data from before and after the change.
    /// </summary>
    public delegate void StateAllUpdator(EnumType e, TData oldData, TData newData);

    /// <summary>
    /// At most one of IsAllState and IsStop is set; EnumValue carries a value only when both are
    /// false.
    /// </summary>
    public class EnumMessage
    {
      public bool IsAllState { get; set; }

      public EnumType EnumValue { get; set; }

      public bool IsStop { get; set; }
    }

    /// <summary>
    /// Hot subject: a subscriber receives only the indexes assigned after it subscribes, apart from
    /// the StartWith value.
    /// </summary>
    private System.Reactive.Subjects.Subject<int> _indexChangedSequence = new System.Reactive.Subjects.Subject<int>();
    private int _index;
    private StateAllUpdator _updator;
    private Dictionary<int, EnumType> _toEnumDict;
    private Dictionary<EnumType, int> _toIndexDict;

    public IList<AttachedEntry<TData>> Entries { get; set; }

    /// <summary>
    /// The setter pushes every assignment into the subject, including one that repeats the current
    /// value.
    /// </summary>
    public int Index
    {
      get => this._index;
      set
      {
        this._index = value;
        this._indexChangedSequence.OnNext(this._index);
      }
    }

    public IObservable<EnumMessage> SelectionChangeSequence { get; private set; }

    /// <summary>
    /// StartWith reads _index once, while this method runs inside the constructor, so every
    /// subscriber first receives that value (0) and therefore an all-state message.
    /// </summary>
    private void SelectionChangeSequenceInitialize()
    {
      // 計算出 Index 後，與其對映的列舉值
      // 0 -> 全部  4 -> Stop   其餘的 Index -> 對應的列舉值


      var tmp =
        this._indexChangedSequence.StartWith(this._index).Select(i =>
          {
            if (i == 0) return new EnumMessage() { IsAllState = true };

            if (i== 4) return new EnumMessage() { IsStop = true };

            // An index with no matching enum value makes the dictionary lookup throw
            // KeyNotFoundException inside Select, which ends the sequence with an error for that
            // subscriber.
            return new EnumMessage() { IsAllState = false, EnumValue = this._toEnumDict[i] };
          });

      this.SelectionChangeSequence = tmp;
    }

    // for access first data.
    public TData StateAllData
    {
      get => this.Entries[0].Data;
      set => this.Entries[0].Data = value;
    }

    /// <summary>
    /// Slect here and notify(raise PropertyChanged) here too
    /// </summary>
    /// <param name="e"></param>
    /// <param name="dataGetter"></param>
    public void SetEnum(EnumType e, Func<TData, TData> dataGetter)
    {
      // The slot for e is looked up through _toIndexDict; for an enum A, B, C, e == B gives slot
      // 2, because slot 0 belongs to "all".
      var index = this._toIndexDict[e];
      var oldData = this.Entries[index].Data;
      var newData = dataGetter(oldData);
      // Data is stored before _updator runs, so the callback already sees the new value in
      // Entries.
      this.Entries[index].Data = newData;
      this._updator(e, oldData, newData);
    }

    public AttachedEnumEntries(StateAllUpdator updator)
    {
      this._updator = updator;

      // make a default packed pair
      var enumSource = Enum.GetValues(typeof(EnumType)).Cast<EnumType>();
      // Enum.GetValues returns values in order of their underlying numbers, and that order fixes
      // each index, starting at 1.
      var enumIndexMap = enumSource.Select((v, i) => new { Value = v, Index = i + 1 });
      this._toEnumDict = enumIndexMap.ToDictionary(i => i.Index, i => i.Value);
      this._toIndexDict = enumIndexMap.ToDictionary(i => i.Value, i => i.Index);


      // index 0 for state is all
      var resource = new[] { CyleRix.Properties.Resources.All }
        .Concat(enumSource.Select(i => CyleRix.Utility.EnumExtension.EnumDescriptionTypeConverter.GetEnumDescription((Enum)(object)i)));
      // Entries[0] takes its name from Resources.All and Entries[i] takes the description of the
      // enum value mapped to index i, so names and dictionary indexes stay aligned.
      this.Entries = resource.Select(i => new AttachedEntry<TData>() { Name = i }).ToArray();

      SelectionChangeSequenceInitialize();
    }

  }

  public class AttachedEntry<TData> : GalaSoft.MvvmLight.ObservableObject
  {
    private TData _data;

    public TData Data
    {
      get => this._data;
      set => this.Set(ref this._data, value);
    }

    public string Name { get; set; }
  }

  public class ProducerConsumerUtility<T> : IDisposable
  {
    private enum MessageType
    {
      Data,
      ClearStopped
    }

    class Message
    {
      public MessageType Type { get; set; }

      public T Data { get; set; }

      public Predicate<T> ClearCondition { get; set; }
    }

    private readonly System.Collections.Concurrent.BlockingCollection<Message> _collection =
      new System.Collections.Concurrent.BlockingCollection<Message>();

    private readonly System.Collections.Concurrent.ConcurrentDictionary<Predicate<T>, object> _ignoreConditionsSet =
      new System.Collections.Concurrent.ConcurrentDictionary<Predicate<T>, object>();

    private bool _isRunning = true;

    /// <summary>
    /// The loop starts as soon as the object is built and handles messages one at a time in queue
    /// order, awaiting each consume call before it takes the next.
    /// </summary>
    public ProducerConsumerUtility(Func<T, Task> consume)
    {
      Task.Run(async () =>
      {
        // BlockingCollection 有防止執行緒安全性的問題

        foreach (var element in _collection.GetConsumingEnumerable())
        {
          // The flag is checked only after a message has been taken, so after Dispose the loop
          // ends when the next message arrives.
          if (this._isRunning == false) break;

          switch (element.Type)
          {
            case MessageType.Data:
              var data = element.Data;
              // The keys are copied to an array so that the condition set can change while it is
              // being checked. Any matching condition skips the item without consuming it.
              if (!this._ignoreConditionsSet.Keys.ToArray().Any(c => c(data)))
              {
                try
                {
                  await consume(data);
                }
                catch (Exception)
                {
                  // A failing item does not end the loop; later items are still consumed.
                }
              }
              break;

            case MessageType.ClearStopped:
              this._ignoreConditionsSet.TryRemove(element.ClearCondition, out _);
              break;
          }
        }
      });
    }

    public void Produce(T element) => this._collection.Add(new Message { Type = MessageType.Data, Data = element });

    /// <summary>
    /// The condition applies to items already queued: Produce(a), Clear(p), Produce(b) with p
    /// matching both skips a, then removes p when the marker is reached, and b is still consumed.
    /// </summary>
    public void Clear(Predicate<T> clearCondition)
    {
      this._ignoreConditionsSet.TryAdd(clearCondition, null);

      this._collection.Add(new Message { Type = MessageType.ClearStopped, ClearCondition = clearCondition });
    }

    public void Dispose()
    {
      this._isRunning = false;
    }
  }

  /// <summary>
  /// Debounces actions: each Invoke replaces the pending action and restarts the interval, so with
  /// 300 ms and calls at 0 and 200 ms only the second action runs, at about 500 ms. The action runs
  /// on the timer's thread-pool thread.
  /// </summary>
  public class ThrottleUtility
  {
    private Action _invoker;
    private System.Timers.Timer _timer;
    public ThrottleUtility(TimeSpan timeSpan)
    {
      this._timer = new System.Timers.Timer();
      this._timer.AutoReset = false;
      this._timer.Interval = timeSpan.TotalMilliseconds;
      this._timer.Elapsed += (o, e) => this._invoker?.Invoke();
    }

    public void Invoke(Action newInvoker)
    {
      this._invoker = newInvoker;

      if (this._timer.Enabled)
      {
        this._timer.Stop();
        this._timer.Start();
      }
      else
      {
        this._timer.Start();
      }
    }

    /// <summary>
    /// Cancels any pending action and runs the new one synchronously on the calling thread.
    /// </summary>
    public void InvokeRightNow(Action newInvoker)
    {
      this._timer.Stop();
      this._invoker = null;
      newInvoker(); 
    }
  }
}
