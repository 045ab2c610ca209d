/*
 * Converts dates and times between strings, DateTime values and day counts, where a date as an int
 * is the number of days since 2000-01-01. ConvertDate and ConvertTime are the parsers everything
 * routes through: the DateTime overloads format their value to text and re-parse it, so every
 * output passes the same checks. On a failed parse the callers return an empty string or 0. Date
 * outputs can use the Western year or the Republic of China year, which is the Western year minus
 * 1911.
 */
using System;
using System.Text;
namespace ZentaVio
{
    public class DJDateInfo
    {
        #region 全域
        public const string DATESEPRATOR = "/";
        public const string TIMESEPRATOR = ":";
        public static readonly DateTime BASEDATETIME = new DateTime(2000, 1, 1);
        #endregion
        /// <summary>
        /// Removes colons and reads the rest as a number: 12:34:56 gives 123456, while text with
        /// milliseconds such as 12:34:56.789 makes Convert.ToInt32 throw.
        /// </summary>
        public static int GetTime(string time)
        {
            return Convert.ToInt32(time.Replace(TIMESEPRATOR, string.Empty));
        }
        /// <summary>
        /// DateTime.MinValue lies before the base date, so this is negative, and GetMaxDate is
        /// positive.
        /// </summary>
        public static int GetMinDate()
        {
            DateTime date = DateTime.MinValue;
            return date.Subtract(BASEDATETIME).Days;
        }
        public static int GetMaxDate()
        {
            DateTime date = DateTime.MaxValue;
            return date.Subtract(BASEDATETIME).Days;
        }
        /// <summary>
        /// With default types this gives yyyy/MM/dd HH:mm:ss.
        /// </summary>
        public static string GetDateTimeInfo(DateTime dateTime, int dateType = 0, int timType = 0)
        {
            return DJDateInfo.GetDateInfo(dateTime, dateType) + " " + DJDateInfo.GetTimeInfo(dateTime, timType);
        }
        /// <summary>
        /// 2000/01/02 gives 1; a parse failure also gives 0, the same value as 2000/01/01.
        /// </summary>
        public static int GetDate(string date)
        {
            int rt = 0;
            DateTime time;
            if (ConvertDate(date, out time) > 0)
                rt = time.Subtract(BASEDATETIME).Days;
            return rt;
        }
        /// <summary>
        /// Inverse of the string overload: 1 with type 0 gives 2000/01/02.
        /// </summary>
        public static string GetDate(int date, int type)
        {
            DateTime time = BASEDATETIME.AddDays(date);
            return GetDateInfo(time , type);
        }

        /// <summary>
        /// The initial parse uses DateTime.TryParse, which follows the current culture, rather than
        /// ConvertDate.
        /// </summary>
        public static string GetDateInfoExt(string date, int type = 0)
        {
            string rt = string.Empty;
            DateTime time = DateTime.Now;
            if (DateTime.TryParse(date, out time))
            {
                rt = GetDateInfo(time, type);
            }
            return rt;
        }
        /// <summary>
        /// The yyyyMMdd text has eight digits, so ConvertDate reads it as a Western year.
        /// </summary>
        public static string GetDateInfo(DateTime dateTime, int type)
        {
            string date = string.Format("{0:yyyyMMdd}", dateTime);
            return GetDateInfo(date, type);
        }
        public static string GetDateInfo(string date, int type)
        {
            StringBuilder sb = new StringBuilder();
            DateTime dateTime;
            if (ConvertDate(date, out dateTime) > 0)
            {
                switch (type)
                {
                    case 1://民國年，/分隔
                        // Republic of China year: 2024-05-07 gives 113/05/07.
                        if (dateTime.Year > 1911)
                        {
                            sb.AppendFormat("{0}{1}{2:00}{3}{4:00}", (dateTime.Year - 1911).ToString(), DJDateInfo.DATESEPRATOR, dateTime.Month, DJDateInfo.DATESEPRATOR, dateTime.Day);
                        }
                        else
                        {
                            // Years up to 1911 subtract 1912, so there is no year 0 and 1911
                            // becomes -1.
                            sb.AppendFormat("{0}{1}{2:00}{3}{4:00}", (dateTime.Year - 1912).ToString(), DJDateInfo.DATESEPRATOR, dateTime.Month, DJDateInfo.DATESEPRATOR, dateTime.Day);
                        }
                        break;
                    // Same year rule without separators: 2024-05-07 gives 1130507.
                    case 11://民國年，無分隔
                        if (dateTime.Year > 1911)
                        {
                            sb.AppendFormat("{0}{1:00}{2:00}", (dateTime.Year - 1911).ToString(), dateTime.Month, dateTime.Day);
                        }
                        else
                        {
                            sb.AppendFormat("{0}{1:00}{2:00}", (dateTime.Year - 1912).ToString(), dateTime.Month, dateTime.Day);
                        }
                        break;
                    case 10://西方年，無分隔
                        sb.AppendFormat("{0}{1:00}{2:00}", dateTime.Year.ToString(), dateTime.Month, dateTime.Day);
                        break;
                    // Types 100 and 110 give year and month, 2024/05 and 202405; 200 and 210 both
                    // give the year alone.
                    case 100:
                        sb.AppendFormat("{0}{1}{2:00}", dateTime.Year.ToString(), DJDateInfo.DATESEPRATOR, dateTime.Month);
                        break;
                    case 110:
                        sb.AppendFormat("{0}{1:00}", dateTime.Year.ToString(), dateTime.Month);
                        break;
                    case 200://年
                        sb.AppendFormat("{0}", dateTime.Year.ToString());
                        break;
                    case 210://年
                        sb.AppendFormat("{0}", dateTime.Year.ToString());
                        break;
                    default://西方年，/分隔
                        sb.AppendFormat("{0}{1}{2:00}{3}{4:00}", dateTime.Year.ToString(), DJDateInfo.DATESEPRATOR, dateTime.Month, DJDateInfo.DATESEPRATOR, dateTime.Day);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only the time fields are printed, so the offset wraps across midnight: 23:59:30 plus 60
        /// gives 00:00:30. Milliseconds are dropped.
        /// </summary>
        public static string GetOffsetTimeInfo(string time, int offsetSec)
        {
            DateTime timeD = new DateTime();
            StringBuilder sb = new StringBuilder();
            if (ConvertTime(time, out timeD) > 0)
            {
                timeD = timeD.AddSeconds(offsetSec);
                sb.AppendFormat("{0:00}{1}{2:00}{3}{4:00}", timeD.Hour, DJDateInfo.TIMESEPRATOR, timeD.Minute, DJDateInfo.TIMESEPRATOR, timeD.Second);
            }
            return sb.ToString();
        }

        public static string GetTimeInfoExt(string date, int type = 0)
        {
            string rt = string.Empty;
            DateTime time = DateTime.Now;
            if (DateTime.TryParse(date, out time))
            {
                rt = GetTimeInfo(time, type);
            }
            return rt;
        }

        /// <summary>
        /// ConvertTime rebuilds the value on the current date, so type 50 gives the ticks of today
        /// at that time, not of dateTime's own date.
        /// </summary>
        public static string GetTimeInfo(DateTime dateTime, int type)
        {
            string time = string.Format("{0:HH:mm:ss.fff}", dateTime);
            return GetTimeInfo(time, type);
        }

        /// <summary>
        /// Types: 1 HH:mm:ss.fff, 2 HHmmss, 50 ticks, anything else HH:mm:ss.
        /// </summary>
        public static string GetTimeInfo(string time, int type)
        {
            StringBuilder sb = new StringBuilder();
            DateTime dateTime;
            if (ConvertTime(time, out dateTime) > 0)
            {
                switch (type)
                {
                    case 1:// hh:mm:ss.fff格式
                        sb.AppendFormat("{0:00}{1}{2:00}{3}{4:00}.{5:000}", dateTime.Hour, DJDateInfo.TIMESEPRATOR, dateTime.Minute, DJDateInfo.TIMESEPRATOR, dateTime.Second, dateTime.Millisecond);
                        break;
                    case 2:// hhmmss格式
                        sb.AppendFormat("{0:00}{1:00}{2:00}", dateTime.Hour, dateTime.Minute, dateTime.Second);
                        break;
                    case 50:// Ticks格式
                        sb.AppendFormat("{0}", dateTime.Ticks.ToString());
                        break;
                    default:// hh:mm:ss格式
                        sb.AppendFormat("{0:00}{1}{2:00}{3}{4:00}", dateTime.Hour, DJDateInfo.TIMESEPRATOR, dateTime.Minute, DJDateInfo.TIMESEPRATOR, dateTime.Second);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// After removing slashes, the last four digits are month and day and the rest is the year.
        /// Six or seven digits mean a Republic of China year and get 1911 added: 1130507 gives
        /// 2024/05/07. Eight or more digits mean a Western year. Fewer than six fail, so month and
        /// day must each have two digits: 113/5/7 becomes 11357 and is rejected. Returns 1 on
        /// success and 0 otherwise.
        /// </summary>
        public static int ConvertDate(string date, out DateTime dateTime)
        {
            int rt = 0;
            date = date.Replace(DJDateInfo.DATESEPRATOR, "");
            int len = date.Length;
            dateTime = new DateTime();
            string year = null;
            string month = null;
            string day = null;
            if (len >= 6 && date.Length < 8)
            {
                year = date.Substring(0, len - 4);
                month = date.Substring(len - 4, 2);
                day = date.Substring(len - 2, 2);
                int yearVal;
                // A Republic of China year that is non-numeric, zero or negative becomes null,
                // which makes the conversion fail.
                year = int.TryParse(year, out yearVal) && yearVal > 0 ? (yearVal + 1911).ToString() : null;
            }
            else if (len >= 8)
            {
                year = date.Substring(0, len - 4);
                month = date.Substring(len - 4, 2);
                day = date.Substring(len - 2, 2);
            }
            if (!string.IsNullOrEmpty(year) && !string.IsNullOrEmpty(month) && !string.IsNullOrEmpty(day))
            {
                date = year + DJDateInfo.DATESEPRATOR + month + DJDateInfo.DATESEPRATOR + day;
                // TryParse on the rebuilt text rejects impossible values such as month 13 or
                // February 30.
                if (DateTime.TryParse(date, out dateTime))
                    rt = 1;
            }
            return rt;
        }
        /// <summary>
        /// Builds the time on the date from FenroDex.GetNow. The input needs at least five
        /// characters before colons are removed, and a five-digit result gets a leading zero:
        /// 9:30:00 becomes 93000, then 093000, which is 09:30:00. 9:30 is too short and fails.
        /// Returns 1 on success; on failure dateTime stays at midnight and 0 is returned.
        /// </summary>
        public static int ConvertTime(string time, out DateTime dateTime)
        {
            int rt = 0;
            string hour, minute, second;
            int iHour = 0, iMinute = 0, iSecond = 0, milliseconds = 0;
            DateTime ltTime = FenroDex.GetNow();
            dateTime = new DateTime(ltTime.Year,ltTime.Month,ltTime.Day);
            if (time.Length >= 5)
            {
                time = time.Replace(TIMESEPRATOR, string.Empty);
                int index = time.IndexOf('.');
                if (index != -1)
                {
                    // The fraction is padded on the right, so .5 means 500 ms; non-digit text here
                    // makes Convert.ToInt32 throw.
                    milliseconds = Convert.ToInt32(time.Substring(index + 1).PadRight(3, '0'));
                    time = time.Substring(0, index);
                }
                if (time.Length == 5)
                    time = "0" + time;
                if (time.Length == 6)
                {
                    hour = time.Substring(0, 2);
                    minute = time.Substring(2, 2);
                    second = time.Substring(4, 2);
                    if (int.TryParse(hour, out iHour) && iHour < 24 && iHour >= 0 && int.TryParse(minute, out iMinute) && iMinute < 60 && iMinute >= 0 && int.TryParse(second, out iSecond) && iSecond < 60 && iSecond >= 0)
                    {
                        dateTime = dateTime.AddHours(iHour);
                        dateTime = dateTime.AddMinutes(iMinute);
                        dateTime = dateTime.AddSeconds(iSecond);
                        dateTime = dateTime.AddMilliseconds(milliseconds);
                        rt = 1;
                    }
                }
            }
            return rt;
        }
    }
}
