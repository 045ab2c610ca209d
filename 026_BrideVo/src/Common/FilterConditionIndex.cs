/*
 * Splits one filter condition into one index row per frequency, each row holding the condition ID,
 * the field and a single frequency. Like FilterCondition, it names one table per region, and two
 * rows are equal when all three strings match.
 */
using System;
using System.Collections.Generic;

namespace BrideVo.Common
{
    public class FilterConditionIndex : IEquatable<FilterConditionIndex>
    {
        /// <summary>
        /// 依 FilterCondition 產生 ConditionIndex
        /// </summary>
        /// <param name="FromFC"></param>
        /// <returns></returns>
        public static List<FilterConditionIndex> Convert(FilterCondition FromFC)
        {
            var ID = FromFC.ID;
            // FreqField must be non-null; a value such as "F,a,b" splits into ["F","a","b"].
            var FreqFields    = new List<string>(FromFC.FreqField.Split(','));
            // The first item is always the field, even when nothing follows it.
            var Field         = FreqFields[0];
            // Everything after the field: for "F,a,b" this is ["a","b"], giving two rows (ID,F,a)
            // and (ID,F,b); for "F" alone it is empty and the result list is empty.
            var Freqs         = FreqFields.GetRange(1, FreqFields.Count - 1);
            var FCIndexs      = new List<FilterConditionIndex>();

            foreach (var Freq in Freqs)
            {
                FilterConditionIndex FCIdx = new FilterConditionIndex();
                FCIdx.ID    = ID;
                FCIdx.Field = Field;
                FCIdx.Freq  = Freq;
                FCIndexs.Add(FCIdx);
            }
            return FCIndexs;
        }
        public static string TableName_TW
        {
            get { return "ConditionIndex_TW"; }
        }
        public static string TableName_HK
        {
            get { return "ConditionIndex_HK"; }
        }
        public static string TableName_CN
        {
            get { return "ConditionIndex_CN"; }
        }
        public static string TableName_US
        {
            get { return "ConditionIndex_US"; }
        }

        public string ID { get; set; }
        public string Field { get; set; }
        public string Freq { get; set; }
        /// <summary>
        /// 預設建構
        /// </summary>
        public FilterConditionIndex() { }

        /// <summary>
        /// 解構函式
        /// </summary>
        ~FilterConditionIndex() { }

        /// <summary>
        /// 判斷傳進的 FilterConditionIndex 是否與本身相等
        /// </summary>
        public bool Equals(FilterConditionIndex rhs)
        {
            return this.ID == rhs.ID
                && this.Field == rhs.Field
                && this.Freq == rhs.Freq;
        }

    }
}
