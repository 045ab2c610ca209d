/*
 * Shared helpers for the wizard. They turn exceptions, or null results, into fallback values and
 * test inclusive ranges. They also build a command that opens URLs and ignores failures, add
 * English ordinal suffixes, pack a comma-separated list into length-limited chunks, and defer an
 * action onto the dispatcher.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Concurrency;

using CyleRix.StrategySettingWizard.Interface;
using System.Text;

namespace CyleRix.StrategySettingWizard.Utility
{
    public static class Commons
    {
        /// <summary>
        /// Any exception from func is swallowed. getDefaultValue runs only on failure; when it is
        /// omitted, default(T) is returned.
        /// </summary>
        public static T DefaultIfException<T>(Func<T> func, Func<T> getDefaultValue = null)
        {
            try
            {
                return func();
            }
            catch (Exception ex)
            {
                if (getDefaultValue != null)
                {
                    return getDefaultValue();
                }
                else
                {
                    return default(T);
                }
            }
        }
        

        /// <summary>
        /// A null result counts as a failure too, so getDefaultValue is required; for example, a
        /// func that returns null yields getDefaultValue().
        /// </summary>
        public static T DefaultIfNullOrException<T>(Func<T> func, Func<T> getDefaultValue)
            where T : class
        {
            try
            {
                var ret = func();
                return ret == null ? getDefaultValue() : ret;
            }
            catch (Exception ex)
            {
                return getDefaultValue();
            }
        }

        /// <summary>
        /// value比較大小
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reachStart"></param>
        /// <param name="reachEnd"></param>
        /// <param name="value"></param>
        /// <returns>超出範圍回傳true, 在範圍內回傳false表示沒超出範圍</returns>
        public static bool OutOfRange<T>(T reachStart, T reachEnd, T value)
            where T : IComparable
        {
            // The bounds are inclusive: OutOfRange(1, 10, 10) is false and OutOfRange(1, 10, 11)
            // is true.
            return value.CompareTo(reachStart) < 0 ? true :
                value.CompareTo(reachEnd) > 0 ? true : false;
        }

        public static RelayCommand<string> CreateOpenUrlCommand(IOpenUrl openUrlService)
        {
            // Exceptions from the service are discarded, so a failed open never escapes the
            // command.
            void openUrl(string url)
            {
                try
                {
                    openUrlService.OpenUrl(url);
                }
                catch
                {

                }
            }

            // The true argument asks MvvmLight's RelayCommand to keep the execute target alive, so
            // this local function's closure is held strongly.
            return new RelayCommand<string>(openUrl, true);
        }

        /// <summary>
        /// 回傳英文序數用數字表示
        /// 整數 -> {0}th, ex.  21 -> 21st
        /// 其他 -> 回傳原始數字
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string EnglishOrdinalTranlate(int num)
        {
            // Zero and negative numbers come back with no suffix.
            if (num <= 0)
                return num.ToString();
            int tail = num % 100;
            // The 11 to 13 endings take "th" despite their last digit: 111 gives "111th", while
            // 101 gives "101st".
            if (tail == 11 || tail == 12 || tail == 13)
                return num.ToString() + "th";
            switch (num % 10)
            {
                case 1:
                    return num.ToString() + "st";
                case 2:
                    return num.ToString() + "nd";
                case 3:
                    return num.ToString() + "rd";
                default:
                    return num.ToString() + "th";
            }
        }

        public static IEnumerable<string> ConcateWithCharLimit(IEnumerable<string> parameters, int limit)
        {
            // An empty input yields no chunks at all, not even an empty string.
            if (!parameters.Any()) yield break;

            // Every element but the last gets ", " appended. Count() re-enumerates parameters for
            // each element.
            var parametersWithComma = parameters.Select((v, i) => i != parameters.Count() - 1 ? v + ", " : v);

            var result = new StringBuilder();
            // Concatenation treats a null element as empty, so a non-last null becomes ", ". Only
            // a null last element is dropped here.
            foreach (var param in parametersWithComma.Where(i => i != null))
            {
                // The chunk is flushed before a piece that would overflow it. With limit 10 and
                // "abcd", "efgh", "ij", the chunks are "abcd, " then "efgh, ij". A piece longer
                // than the limit still forms a chunk of its own.
                if ((param.Length + result.Length) > limit)
                {
                    yield return result.ToString();
                    result.Clear();
                }
                result.Append(param);
            }
            // The final chunk is always yielded, even when it is empty.
            yield return result.ToString();
        }

        public static void DelayExecute(this Action action)
        {
            if (action == null)
                return;

            // 使用Reactive的原因是避免multi-thread問題
            Observable.Timer(TimeSpan.FromMilliseconds(1)). // 用timer來取代Dispatcher並使它脫離WPF
                ObserveOnDispatcher().
                Subscribe(_ =>
                {
                    // The action runs after a 1 ms timer, on the dispatcher captured by
                    // ObserveOnDispatcher when DelayExecute is called.
                    action();
                });
        }
    }
}
