/*
 * Defines small display models for search conditions: a filter kind with its label, a date held as
 * a YYYYMMDD number with a label built from resource strings, and a sensor record. Each model
 * pairs the values used for lookup with a string shown in the UI.
 */
using System;
using XQSensorExecLog.Common.Enums;
using XQSensorExecLogUI.Properties;

namespace XQSensorExecLogUI.ViewModel
{
    /// <summary>
    /// 種類
    /// </summary>
    public class Type
    {
        /// <summary>
        /// フィルタ種別
        /// </summary>
        public XQSENSORLOGSVC_FILTER Filter { get; set; }
        /// <summary>
        /// 表示用
        /// </summary>
        public string DisplayString { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="displayString"></param>
        public Type(XQSENSORLOGSVC_FILTER filter, string displayString)
        {
            Filter = filter;
            DisplayString = displayString;
        }
    }
    /// <summary>
    /// YYYYMMDD
    /// </summary>
    public class Date
    {
        /// <summary>
        /// 日付
        /// </summary>
        public Int64 FormattedDate { get; set; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="date"></param>
        public Date(Int64 date)
        {
            // Works on the decimal digits. For example, 12345678 gives year "1234", month "56" and
            // day "78". Fewer than 8 characters leave FormattedDate at 0 and DisplayString null.
            // Extra digits are left out of the label but kept in FormattedDate, and month and day
            // are not range-checked.
            string strDate = date.ToString();
            if (strDate.Length < 8)
            {
                return;
            }
            FormattedDate = date;
            string year = strDate.Substring(0, 4);
            string month = strDate.Substring(4, 2);
            string day = strDate.Substring(6, 2);
            DisplayString = year + Resources.Date_Year + month + Resources.Date_Month + day + Resources.Date_Day;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="date"></param>
        public Date(string date)
        {
            // A label-only entry; FormattedDate 0 tells it apart from entries built from a number.
            DisplayString = date;
            FormattedDate = 0;
        }
        /// <summary>
        /// 表示用
        /// </summary>
        public string DisplayString { get; set; }
    }
    public class Sensor
    {
        /// <summary>センサID</summary>
        public string ID { get; set; }
        /// <summary>センサ名</summary>
        public string Name { get; set; }
        /// <summary>センサフォルダ</summary>
        public string Folder { get; set; }
        /// <summary>センサ種別</summary>
        public XQSensorType Type { get; set; }
        /// <summary>特殊ファイル(PSP4,PSTW2,CAMCLI等)</summary>
        public bool IsSpecial { get; set; }
        /// <summary>表示用文字列</summary>
        public string DisplayName { get; set; }

        public Sensor(string id, string name, string folder, XQSensorType type, bool isSpecial = false)
        {
            ID = id;
            // DisplayName starts equal to Name but is a separate settable property, so the label
            // can change without altering Name.
            DisplayName = Name = name;
            Folder = folder;
            Type = type;
            IsSpecial = isSpecial;
        }
    }
}
