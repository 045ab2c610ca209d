using System;
using BrideMex.Interface;

namespace CyleRix.StrategySettingWizard.Utility
{
    /// <summary>
    /// These are the input limits bound by the wizard's editors. Changing one widens or narrows
    /// what users can enter.
    /// </summary>
    public static class Boundary
    {
        /// <summary>
        /// 策略啟動日 - 最小值    
        /// </summary>
        public static int StartDaysMinimum { get { return 0; } }
        /// <summary>
        /// 策略啟動日 - 最大值
        /// </summary>
        public static int StartDaysMaximum { get { return 100; } }
        /// <summary>
        /// 策略啟動日 - 預載入資料預設值
        /// </summary>
        public static int PreExecuteDataCountDefaultValue { get { return 100; } }
        /// <summary>
        /// 策略啟動日 - 預載入資料最小值
        /// </summary>
        public static int PreExecuteDataCountMinimum { get { return 0; } }
        /// <summary>
        /// 開始回測交易日 - 最小值
        /// </summary>
        public static DateTime DateTimeStart { get { return DateTime.MinValue; } }
        /// <summary>
        /// 開始回測交易日 - 最大值
        /// </summary>
        public static DateTime DateTimeEnd { get { return DateTime.Today; } }
        /// <summary>
        /// 股數 多單/空單 - 最小值
        /// </summary>
        public static int ShortLongMinimum { get { return 0; } }
        /// <summary>
        /// 股數 多單/空單 - 最大值
        /// </summary>
        public static int ShortLongMaximum { get { return 100; } }
        /// <summary>
        /// 報價檔數 - 最小值 （升降單位）
        /// </summary>
        public static int DefaultPriceMinimum { get { return -10; } }
        /// <summary>
        /// 報價檔數 - 最大值 （升降單位）
        /// </summary>
        public static int DefaultPriceMaximum { get { return 10; } }
        /// <summary>
        /// 預設出場止損(%) - 最小值
        /// </summary>
        public static int PercentageMinimum { get { return 0; } }
        /// <summary>
        /// 預設出場止損(%) - 最大值
        /// </summary>
        public static int PercentageMaximum { get { return 100; } }
        /// <summary>
        /// 預設出場止損(元) - 最小值
        /// </summary>
        public static int DollarMinimum { get { return 0; } }
        /// <summary>
        /// 預設出場止損(元) - 最大值
        /// </summary>
        public static int DollarMaximum { get { return int.MaxValue; } }
        /// <summary>
        /// 批次回測It交易日數 - 最小值
        /// </summary>
        public static int BackTestMinimum { get { return 0; } }
        /// <summary>
        /// 批次回測It交易日數 - 最大值
        /// </summary>
        public static int BackTestMaximum { get { return 100; } }
        /// <summary>
        /// 固定交易成本(元) - 最小值
        /// </summary>
        public static double TradeFeeMinimum { get { return 0; } }
        /// <summary>
        /// 固定交易成本(元) - 最大值
        /// </summary>
        public static double TradeFeeMaximum { get { return double.MaxValue; } }

        /// <summary>
        /// 一日時間 - 最大值
        /// </summary>
        public static TimeSpan TimeOneDayMaximum { get { return new TimeSpan(23, 59, 59); } }
        /// <summary>
        /// 一日時間 - 最小值
        /// </summary>
        public static TimeSpan TimeOneDayMinimum { get { return TimeSpan.Zero; } }

        /// <summary>
        /// 交易回報等待時間 - 最大值
        /// </summary>
        public static int TradeReportWaitingTimeMaximum { get { return 60; } }
        /// <summary>
        /// 交易回報等待時間 - 最小值
        /// </summary>
        public static int TradeReportWaitingTimeMinimum { get { return 10; } }
        /// <summary>
        /// 盤中前置時間 - 預設值
        /// </summary>
        public static int PreTradeTimeDefaultValue { get { return 5; } }
        /// <summary>
        /// 循環觸發自動下單 -最小值
        /// </summary>
        public static int AutoCalcIntervalMinimum { get { return 1; } }
        /// <summary>
        /// 循環觸發自動下單 - 最大值
        /// </summary>
        public static int AutoCalcIntervalMaximum { get { return 60; } }
    }
}
