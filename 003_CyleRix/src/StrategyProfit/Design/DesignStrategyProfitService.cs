/*
 * Implements IStrategyProfitService with generated values and message boxes, so strategy-profit
 * views have data and prompts to show at design time. Pull-style methods build data on demand from
 * fixed counts of ten strategies and five symbols, named by the Extension helpers. Push-style
 * members expose Rx sequences: timers for state counts, symbol batches and font sizes, plus
 * Subjects that the public Invoke methods and TestEvent feed. Actions such as opening or stopping
 * only show a MessageBox, while the yes/no prompts return the button that was pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using System.Windows.Controls;
using CyleRix.StrategyProfit.Interface;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategyProfit.Design
{
    /// <summary>
    /// 設計時使用的模擬資料
    /// </summary>
    public class DesignStrategyProfitService : IStrategyProfitService
    {
        /// <summary>
        /// Explicit interface members like this one are reachable only through an
        /// IStrategyProfitService reference. The command starts null until something sets it.
        /// </summary>
        RelayCommand IStrategyProfitService.StopSelectedSymbol { get; set; }

        /// <summary>
        /// This subject is hot: only observers subscribed through SymbolProfitValueChange at the
        /// moment of OnNext receive a value, and nothing is replayed to later subscribers.
        /// </summary>
        private Subject<SymbolProfitChangeArgs> _symbolProfitChange = new Subject<SymbolProfitChangeArgs>();

        IObservable<SymbolProfitChangeArgs> IStrategyProfitService.SymbolProfitValueChange => _symbolProfitChange;

        private Subject<string> _clearStrategyProfit = new Subject<string>();

        IObservable<string> IStrategyProfitService.ClearStrategyProfit => _clearStrategyProfit;

        private Subject<string> _reloadStrategyProfit = new Subject<string>();

        IObservable<string> IStrategyProfitService.ReloadStrategyProfit => _reloadStrategyProfit;

        void IStrategyProfitService.OpenStrategy(string strategyName)
        {
            System.Windows.MessageBox.Show($"{strategyName} Opened", nameof(IStrategyProfitService.OpenStrategy));
        }

        void IStrategyProfitService.StopStrategy(string entrustment, bool isCancelEntrust)
        {
            System.Windows.MessageBox.Show($"{entrustment} Stopped", nameof(IStrategyProfitService.StopStrategy), System.Windows.MessageBoxButton.YesNo);
        }

        /// <summary>
        /// When no handler is attached to OnJumpedToDetail, the null-conditional call does nothing.
        /// </summary>
        void IStrategyProfitService.JumpToDetail(string strategyName)
        {
            OnJumpedToDetail?.Invoke(strategyName);
        }

        /// <summary>
        /// Random.Next(100) yields 0 to 99, so both profit figures fall in that range, and the id
        /// is passed through as the strategy name.
        /// </summary>
        OverviewProfitData IStrategyProfitService.UpdateOverviewProfit(string id)
        {
            var r = new Random();
            return new OverviewProfitData()
            {
                IntradayProfit = r.Next(100),
                StrategyName = id,
                StrategyProfit = r.Next(100),
            };
        }

        private int GenerateData()
        {
            var digit = strategyCount;
            var r = new Random();
            var min = (int)Math.Pow(10, digit - 1);
            return 0;
        }

        /// <summary>
        /// Always succeeds: fills resultData using the id's strategy and symbol, then returns true.
        /// </summary>
        bool IStrategyProfitService.UpdateDetailProfit(ProfitDetailID id, out DetailProfitData resultData)
        {
            var r = new DetailProfitData()
            {
                AskDeal = GenerateData(),
                BidDeal = GenerateData(),
                IntradayProfit = GenerateData(),
                StrategyName = id.StrategyID,
                SymbolName = id.SymbolID,
                TraderPosition = GenerateData(),
                ValidEntructedAsk = GenerateData(),
                ValidEntructedBid = GenerateData(),
            };
            resultData = r;
            return true;
        }

        /// <summary>
        /// Picks one declared value of T uniformly. T has no enum constraint, so Enum.GetValues
        /// throws when T is not an enum type.
        /// </summary>
        private T RandomEnum<T>()
        {
            var values = Enum.GetValues(typeof(T));
            var r = new Random();
            return (T)values.GetValue(r.Next(values.Length));
        }

        private int count;

        /// <summary>
        /// The const counts are compile-time values, so their declaration further down does not
        /// matter. These yield 0_Strategy to 9_Strategy and 0000 to 0004.
        /// </summary>
        private IList<string> _strategies = Enumerable.Range(0, strategyCount).Select(i => i.Strategy()).ToArray();
        private IList<string> _symbols = Enumerable.Range(0, symbolCount).Select(i => i.Symbol()).ToArray();

        private SymbolProfitInitializeArgs tmpArgs = new SymbolProfitInitializeArgs();

        private const int strategyCount = 10;

        private const int symbolCount = 5;

        /// <summary>
        /// SymbolID must parse as an integer, such as the 0000 form produced by Symbol(), or
        /// int.Parse throws.
        /// </summary>
        SymbolProfitData IStrategyProfitService.UpdateSymbolProfit(ProfitDetailID strategyID)
        {
            count = (count + 1) % 120;
            count = (strategyID.GetHashCode() % 120);
            var stateIndex = int.Parse(strategyID.SymbolID) % Enum.GetValues(typeof(ProfitExecuteState)).Length;
            // Status comes from count in bands of 30: 0 to 29 gives Preparing, 30 to 59 Executing,
            // 60 to 89 Error and 90 to 119 Stop. A negative hash leaves a negative remainder,
            // which also lands in Preparing.
            return new SymbolProfitData()
            {
                SymbolID = strategyID.SymbolID,
                AskDeal = GenerateData(),
                BidDeal = GenerateData(),
                IntradayProfit = 123123456789,
                StrategyPosition = GenerateData(),
                RealPosition = GenerateData(),
                SymbolName = "a123456789123456789",
                ValidEntructedAsk = GenerateData(),
                ValidEntructedBid = GenerateData(),
                Status = count < 30 ? ProfitExecuteState.Preparing :
                count < 60 ? ProfitExecuteState.Executing :
                    count < 90 ? ProfitExecuteState.Error : ProfitExecuteState.Stop,
            };
        }

        IEnumerable<string> IStrategyProfitService.GetOverviewProfits()
        {
            return _strategies;
        }

        /// <summary>
        /// This sequence never emits and never completes, so views see no strategy state changes.
        /// </summary>
        IObservable<StrategyStateChangeArgs> IStrategyProfitService.StrategyStateChanged => Observable.Never<StrategyStateChangeArgs>();

        public event Action<string> OnJumpedToDetail;


        private Subject<string> _logger = new Subject<string>();

        /// <summary>
        /// Timestamps each logger entry, shares one published stream and zips it with itself
        /// shifted by one, so each entry pairs with its predecessor. Entries at 100 ms and 250 ms
        /// format as [150]: followed by the second message.
        /// </summary>
        public DesignStrategyProfitService()
        {
            var publishObservable = _logger.Timestamp().Publish();
            publishObservable.Connect();
            publishObservable.Zip(publishObservable.Skip(1), (e1, e2) => Tuple.Create(e1, e2))
                .Select(e => $"[{(e.Item2.Timestamp - e.Item1.Timestamp).TotalMilliseconds}]: {e.Item2.Value}")
                .Subscribe(msg =>
                {
                });
        }

        /// <summary>
        /// With one partition and five symbols, this makes a single chunk covering symbols 0000 to
        /// 0004. After one second the timer fires on the dispatcher, the chunk is produced, and
        /// Take(1) completes the sequence.
        /// </summary>
        IObservable<IEnumerable<SymbolProfitData>> IStrategyProfitService.GetSymbolProfitAddSequence(string strategyID)
        {
            int partitionCount = 1;
            var intervalSec = 1;
            // Integer division drops any remainder: two partitions would give two symbols each,
            // covering only 0000 to 0003.
            var dataChunks = Enumerable.Range(0, partitionCount).Select(i => new Func<IEnumerable<SymbolProfitData>>(() => GenerateChunk(i, strategyID, symbolCount / partitionCount))).ToArray();
            return Observable.Interval(TimeSpan.FromSeconds(intervalSec)).ObserveOnDispatcher()
                .Select(i => i % dataChunks.Count()).Select(i => dataChunks[i]).Select(i => i())
                .Take(1);
        }

        /// <summary>
        /// Returns a lazy query, so each enumeration calls UpdateSymbolProfit again. The cast to
        /// the interface is needed because UpdateSymbolProfit is implemented explicitly. Chunk
        /// partIndex starts at symbol number partIndex times inputSymbolCount and spans
        /// inputSymbolCount symbols.
        /// </summary>
        IEnumerable<SymbolProfitData> GenerateChunk(int partIndex, string strategyID, int inputSymbolCount)
        {
            IStrategyProfitService serv = this;
            return Enumerable.Range(partIndex * inputSymbolCount, inputSymbolCount)
                .Select(i => serv.UpdateSymbolProfit(new ProfitDetailID() { StrategyID = strategyID, SymbolID = i.Symbol() }));
        }


        /// <summary>
        /// StartWith emits the first counts immediately, then the interval adds another every half
        /// second without end, so subscribers must dispose to stop it. Every field is 123.
        /// </summary>
        IObservable<StateCountArgs> IStrategyProfitService.GetStateCountSequence(string strategyID)
        {
            var r = new Random();
            Func<StateCountArgs> Gen = () =>
            {
                Func<int> GenInt = () => 123;
                var error = GenInt();
                var executing = GenInt();
                var preparing = GenInt();
                var stop = GenInt();
                return new StateCountArgs()
                {
                    Error = error,
                    Executing = executing,
                    Preparing = preparing,
                    Stop = stop,
                    Total = GenInt(),
                };
            };
            return Observable.Interval(TimeSpan.FromSeconds(0.5)).Select(_ => true).StartWith(true).Select(_ => Gen());
        }

        /// <summary>
        /// True only when the id starts with the character 0, for example 0_Strategy but not
        /// 3_Strategy. An empty string throws IndexOutOfRangeException.
        /// </summary>
        bool IStrategyProfitService.IsEnabledRealDeal(string strategyID)
        {
            return strategyID[0] == '0';
        }

        bool IStrategyProfitService.IsStrategyRunning(string strategyID)
        {
            return true;
        }

        public void StopSymbols(IEnumerable<string> symbolIDs)
        {
            System.Windows.MessageBox.Show(string.Join(", ", symbolIDs), nameof(StopSymbols));
        }

        public void StopSymbol(ProfitDetailID profit, bool isCancel)
        {
            System.Windows.MessageBox.Show($"{nameof(StopSymbol)}:{isCancel}");
        }

        /// <summary>
        /// The strategy label comes from the first entry, or X when the list is empty or its first
        /// entry is null. For example, two entries for 0_Strategy with symbols 0000 and 0001 show
        /// "Stop [0_Strategy]: 0000, 0001". The sequence is enumerated twice.
        /// </summary>
        public void StopSymbol(IEnumerable<ProfitDetailID> profitList, bool isCancel)
        {
            var strategy = profitList.FirstOrDefault()?.StrategyID ?? "X";
            var symbols = profitList.Select(i => i.SymbolID);
            var messge = string.Join(", ", symbols);
            System.Windows.MessageBox.Show("Stop [" + strategy + "]: " + messge);
        }

        bool IStrategyProfitService.YesOrNo(string message, string caption)
        {
            return System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes;
        }


        /// <summary>
        /// Appends the description on a new line. Cancel, None from a closed box, and any other
        /// result all map to Cancel.
        /// </summary>
        YesNoCancelEnum IStrategyProfitService.YesNoCancel(string message, string caption, string yesNoDescription)
        {
            var result = System.Windows.MessageBox.Show(message + "\n" + yesNoDescription, caption, System.Windows.MessageBoxButton.YesNoCancel);
            switch (result)
            {
                case System.Windows.MessageBoxResult.Yes:
                    return YesNoCancelEnum.Yes;
                case System.Windows.MessageBoxResult.No:
                    return YesNoCancelEnum.No;
                case System.Windows.MessageBoxResult.Cancel:
                case System.Windows.MessageBoxResult.None:
                default:
                    return YesNoCancelEnum.Cancel;
            }
        }

        /// <summary>
        /// Each access builds a new timer sequence. Every 0.3 s it emits the tick modulo 30 plus
        /// 12, cycling from 12 to 41, so tick 31 gives 13.
        /// </summary>
        IObservable<double> IStrategyProfitService.FontSizeSequence => Observable.Interval(TimeSpan.FromSeconds(0.3)).Select(i => i % 30).Select(i => i + 12d);

        private Subject<double> _fontSizeInvokedSequence = new Subject<double>();

        /// <summary>
        /// The interval is 200 / 10 = 20 ms by integer division. Take(1) lets only the first of the
        /// five identical actions run, pushing one change with a random symbol from 0000 to 0004
        /// and a random strategy from 0_Strategy to 9_Strategy.
        /// </summary>
        public void TestEvent()
        {
            var r = new Random();
            Action action = () =>
            {
                _symbolProfitChange.OnNext(new SymbolProfitChangeArgs()
                {
                    SymbolID = r.Next(0, _symbols.Count()).Symbol(),
                    StrategyID = r.Next(0, _strategies.Count()).Strategy(),
                });
            };
            var actions = Enumerable.Repeat(action, 5).ToArray();
            Observable.Interval(TimeSpan.FromMilliseconds(200 / _strategies.Count()))
                .Select(i => (int)i)
                .Select(i => actions[i % actions.Count()])
                .Take(1)
                .Subscribe(action =>
                {
                    action();
                });
        }

        /// <summary>
        /// Subject.OnNext calls the current SymbolProfitValueChange subscribers synchronously on
        /// the caller's thread.
        /// </summary>
        public void InvokeSymbolChange(string strategy, string symbol)
        {
            _symbolProfitChange.OnNext(new SymbolProfitChangeArgs()
            {
                SymbolID = symbol,
                StrategyID = strategy,
            });
        }

        /// <summary>
        /// Like InvokeSymbolChange, this and InvokeReload notify only observers already subscribed
        /// to ClearStrategyProfit or ReloadStrategyProfit.
        /// </summary>
        public void InvokeClear(string strategy)
        {
            _clearStrategyProfit.OnNext(strategy);
        }

        public void InvokeReload(string strategy)
        {
            _reloadStrategyProfit.OnNext(strategy);
        }

        public void InvokeFontSizeChanged(double fontSize)
        {
            _fontSizeInvokedSequence.OnNext(fontSize);
        }
    }

    internal static class Extension
    {
        /// <summary>
        /// Strategy(3) gives 3_Strategy. Symbol(7) gives 0007 through the four-digit D4 format, and
        /// any negative number gives null.
        /// </summary>
        public static string Strategy(this int i) => i.ToString() + "_Strategy";
        public static string Symbol(this int i) => i < 0 ? null : i.ToString("D4");
        private static Random r = new Random();
        /// <summary>
        /// Uses one shared Random. An empty list throws, because Next(0) returns 0 and index 0 does
        /// not exist.
        /// </summary>
        public static T GetRandom<T>(this IList<T> items) => items[r.Next(items.Count)];

        /// <summary>
        /// Opens a 200 by 200 window at once, whose Viewbox-scaled button pushes into a Subject on
        /// each click. Scan turns the clicks into a running count of 1, 2, 3 and so on. The subject
        /// is hot, so clicks made before anyone subscribes are not counted.
        /// </summary>
        public static IObservable<int> WindowButtonTicks(string buttonName = "Default")
        {
            var buttonTicks = new Subject<bool>();
            var window = new Window()
            {
                Content = new Viewbox()
                {
                    Child = new Button()
                    {
                        Content = buttonName,
                        Command = new RelayCommand(() => buttonTicks.OnNext(true), true),
                    }
                },
                Width = 200,
                Height = 200,
            };
            window.Show();
            return buttonTicks.Scan(0, (i, _) => i + 1);
        }
    }
}
