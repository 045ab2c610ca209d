/*
 * Turns one rank condition's FreqField into index rows, one per field and frequency pair, each
 * carrying the condition's ID. Pairs are grouped by field before rows are emitted, so rows for one
 * field come out together. Like RankCondition, it names one table per region, and two rows are
 * equal when ID, Field and Freq all match.
 */
using System;
using System.Collections.Generic;

namespace BrideVo.Common
{
    public class RankConditionIndex : IEquatable<RankConditionIndex>
    {
        /// <summary>
        /// 依 RankCondition 產生 ConditionIndex
        /// </summary>
        /// <param name="rc"></param>
        /// <returns></returns>
        public static List<RankConditionIndex> Convert(RankCondition rc)
        {
            var indeies = new List<RankConditionIndex>();
            // A null or empty FreqField yields an empty list and no rows.
            if (string.IsNullOrEmpty(rc.FreqField))
            {
                return indeies;
            }

            // For "A,1;B,2;A,3" this gives ["A,1","B,2","A,3"].
            var fieldKeyValueTuples = rc.FreqField.Split(';');
            var FieldDicFromRC = new Dictionary<string, List<string>>();
            foreach (var fieldKeyValueTuple in fieldKeyValueTuples)
            {
                var result = fieldKeyValueTuple.Split(',');
                // Pieces with fewer than two comma parts, such as "A" or an empty string after a
                // trailing ';', are skipped; parts past the second are ignored.
                if (result.Length >= 2)
                {
                    var key = result[0];
                    if (!FieldDicFromRC.ContainsKey(key))
                    {
                        FieldDicFromRC[key] = new List<string>();
                    }
                    // Repeated fields collect their frequencies in order, so the example gives
                    // A:[1,3] and B:[2]; repeated identical pairs are kept, not merged.
                    FieldDicFromRC[key].Add(result[1]);
                }


            }
            // Emits every frequency under each field, so the example gives rows (A,1), (A,3) and
            // (B,2).
            foreach (var item in FieldDicFromRC)
            {
                foreach (var freq in item.Value)
                {
                    var rci = new RankConditionIndex();
                    rci.ID = rc.ID;
                    rci.Freq = freq;
                    rci.Field = item.Key;
                    indeies.Add(rci);
                }
            }
            return indeies;
        }

        public static string TableName_TW
        {
            get { return "RankConditionIndex_TW"; }
        }
        public static string TableName_HK
        {
            get { return "RankConditionIndex_HK"; }
        }
        public static string TableName_CN
        {
            get { return "RankConditionIndex_CN"; }
        }
        public static string TableName_US
        {
            get { return "RankConditionIndex_US"; }
        }

        public string ID { get; set; }
        public string Field { get; set; }
        public string Freq { get; set; }
        /// <summary>
        /// 預設建構
        /// </summary>
        public RankConditionIndex() { }

        /// <summary>
        /// 解構函式
        /// </summary>
        ~RankConditionIndex() { }

        /// <summary>
        /// 判斷傳進的 RankConditionIndex 是否與本身相等
        /// </summary>
        public bool Equals(RankConditionIndex rhs)
        {
            return this.ID == rhs.ID
                && this.Field == rhs.Field
                && this.Freq == rhs.Freq;
        }

    }
}
