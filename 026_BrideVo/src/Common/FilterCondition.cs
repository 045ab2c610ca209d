/*
 * Describes one filter condition: its identity and text fields, plus a script and a set of
 * supported frequencies that are set and read through method pairs rather than properties. One
 * static table name per region (TW, HK, CN, US) names where such conditions are stored, and
 * equality compares only the six string properties.
 */
using BrideVo.Script;
using BrideVo.Util;
using System;
using System.Collections.Generic;

namespace BrideVo.Common
{
    public class FilterCondition : IEquatable<FilterCondition>
    {
        /// <summary>
        /// Starts null and stays null until SetScript is called; GetScript returns whatever was
        /// last set.
        /// </summary>
        private ScriptDoc m_Script = null;
        /// <summary>
        /// Null until SetSupportFreqs is called; the copy constructor carries it over along with
        /// the script.
        /// </summary>
        private IEnumerable<XSFreq> m_SupportFreqs = null;

        /// <summary>
        /// Each region has its own table; pick the one matching the client region when reading or
        /// writing conditions.
        /// </summary>
        public static string TableName_TW
        {
            get { return "Condition_TW"; }
        }

        public static string TableName_HK
        {
            get { return "Condition_HK"; }
        }

        public static string TableName_CN
        {
            get { return "Condition_CN"; }
        }

        public static string TableName_US
        {
            get { return "Condition_US"; }
        }
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ParamList { get; set; }
        /// <summary>
        /// Comma-separated text whose first item is a field and the rest are frequencies;
        /// FilterConditionIndex.Convert splits it that way.
        /// </summary>
        public string FreqField { get; set; }
        public string Extra { get; set; }

        /// <summary>
        /// 預設建構
        /// </summary>
        public FilterCondition() { }

        /// <summary>
        /// 複製建構
        /// </summary>
        /// <param name="rhs"></param>
        public FilterCondition(FilterCondition rhs)
        {
            this.m_Script = rhs.m_Script;
            this.ID = rhs.ID;
            this.Name = rhs.Name;
            this.Description = rhs.Description;
            this.ParamList = rhs.ParamList;
            this.FreqField = rhs.FreqField;
            this.Extra = rhs.Extra;
            this.m_SupportFreqs = rhs.m_SupportFreqs;
        }

        /// <summary>
        /// 解構函式
        /// </summary>
        ~FilterCondition() { }

        public ScriptDoc GetScript()
        {
            return m_Script;
        }

        public void SetScript(ScriptDoc script)
        {
            m_Script = script;
        }

        public IEnumerable<XSFreq> GetSupportFreqs()
        {
            return m_SupportFreqs;
        }

        public void SetSupportFreqs(IEnumerable<XSFreq> freqs)
        {
            m_SupportFreqs = freqs;
        }

        /// <summary>
        /// 判斷傳進的FilterCondition是否與本身相等
        /// </summary>
        public bool Equals(FilterCondition rhs)
        {
            // Compares the six string properties by value and ignores the script and support
            // frequencies; rhs must not be null.
            return this.ID == rhs.ID
                && this.Name == rhs.Name
                && this.Description == rhs.Description
                && this.ParamList == rhs.ParamList
                && this.FreqField == rhs.FreqField
                && this.Extra == rhs.Extra;
        }

    }
}
