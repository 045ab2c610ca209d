/*
 * Holds fixed names and start/end times for the schedule period choices. InitDefaultPeriod must
 * run once before either getter. Without it, GetDefaultPeriod returns an empty list and
 * GetPeriodTime returns empty strings. A second call throws, because Dictionary.Add rejects
 * duplicate keys.
 */
using System;
using System.Collections.Generic;
using BrideMex.Common.Enums;

namespace CyleRix.UserControls
{
    /// <summary>
    /// 預設時間選單 =></br>
    /// 證券</br>
    /// 選擇權日盤</br>
    /// 選擇權夜盤</br>
    /// 全品日盤</br>
    /// 全品夜盤</br>
    /// 自訂</br>
    /// 若交易時段有其他更動，可更動以下Dictionary中數值</br>
    /// </summary>
    public class ScheduleUISetting
    {
        /// <summary>
        /// Both dictionaries are filled with the same set of SchedulePeriod keys. 自訂 gets the same
        /// default times as 證券.
        /// </summary>
        public void InitDefaultPeriod()
        {

            _periodNameDict.Add(SchedulePeriod.證券, "證券 (08:30~13:40)");
            _periodNameDict.Add(SchedulePeriod.選擇權日盤, "期權日盤 (08:30~13:55)");
            _periodNameDict.Add(SchedulePeriod.選擇權夜盤, "期權夜盤 (14:50~13:55)");
            _periodNameDict.Add(SchedulePeriod.全品日盤, "期權全日 (08:30~05:15)");
            _periodNameDict.Add(SchedulePeriod.全品夜盤, "期權全日 (14:50~05:15)");

            _periodNameDict.Add(SchedulePeriod.自訂, "自訂");

            _periodTimeDict.Add(SchedulePeriod.證券, new Tuple<string, string>("08:30", "13:40"));
            _periodTimeDict.Add(SchedulePeriod.選擇權日盤, new Tuple<string, string>("08:30", "13:55"));
            // Times are stored as plain "HH:mm" strings with no checking. An end earlier than its
            // start, as here, is passed through unchanged.
            _periodTimeDict.Add(SchedulePeriod.選擇權夜盤, new Tuple<string, string>("14:50", "13:55"));
            _periodTimeDict.Add(SchedulePeriod.全品日盤, new Tuple<string, string>("08:30", "05:15"));
            _periodTimeDict.Add(SchedulePeriod.全品夜盤, new Tuple<string, string>("14:50", "05:15"));
            _periodTimeDict.Add(SchedulePeriod.自訂, new Tuple<string, string>("08:30", "13:40"));
        }



        private Dictionary<SchedulePeriod, string> _periodNameDict = new Dictionary<SchedulePeriod, string>();
        private Dictionary<SchedulePeriod, Tuple<string, string>> _periodTimeDict = new Dictionary<SchedulePeriod, Tuple<string, string>>();

        /// <summary>
        /// The list follows the declaration order of the SchedulePeriod enum, not insertion order.
        /// Enum values with no name entry are left out.
        /// </summary>
        public void GetDefaultPeriod(out List<string> Periods)
        {
            Periods = new List<string>();
            foreach (SchedulePeriod schedulePeriod in Enum.GetValues(typeof(SchedulePeriod)))
            {
                if (_periodNameDict.ContainsKey(schedulePeriod))
                {
                    Periods.Add(_periodNameDict[schedulePeriod]);
                }
            }
        }

        /// <summary>
        /// Both outputs start as empty strings and stay empty when the period has no entry.
        /// </summary>
        public void GetPeriodTime(SchedulePeriod period, out string startTime, out string endTime)
        {
            startTime = endTime = "";
            if (_periodTimeDict.ContainsKey(period))
            {
                startTime = _periodTimeDict[period].Item1;
                endTime = _periodTimeDict[period].Item2;
            }
        }

    }
}
