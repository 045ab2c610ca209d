/*
 * Holds one rank condition's ID, description, rank ID, VFName, extra text and frequency field. One
 * static table name per region (TW, HK, CN, US) gives its storage table, and equality looks only
 * at ID.
 */
using System;

namespace BrideVo.Common
{
    public class RankCondition : IEquatable<RankCondition>
    {
        public static string TableName_TW
        {
            get { return "RankCondition2_TW"; }
        }

        public static string TableName_HK
        {
            get { return "RankCondition2_HK"; }
        }

        public static string TableName_CN
        {
            get { return "RankCondition2_CN"; }
        }

        public static string TableName_US
        {
            get { return "RankCondition2_US"; }
        }
        public string ID { get; set; }
        public string Description { get; set; }
        public string RankID { get; set; }
        public string VFName { get; set; }
        public string Extra { get; set; }
        /// <summary>
        /// Semicolon-separated field,frequency pairs; RankConditionIndex.Convert splits it that
        /// way.
        /// </summary>
        public string FreqField { get; set; }

        /// <summary>
        /// 預設建構
        /// </summary>
        public RankCondition() { }

        /// <summary>
        /// 解構函式
        /// </summary>
        ~RankCondition() { }

        /// <summary>
        /// 判斷傳進的RankCondition是否與本身相等
        /// </summary>
        public bool Equals(RankCondition rhs)
        {
            // Only ID matters, so two conditions with the same ID but different text count as
            // equal; rhs must not be null.
            return (this.ID == rhs.ID);
        }
    }
}
