using System;
using BrideMex.Common.Script;
using CyleRix.StrategySettingWizard.ViewModel.ScriptParameter;
using System.ComponentModel;

namespace CyleRix.StrategySettingWizard.Interface.TradeScriptService
{
    /// <summary>
    /// 交易时间类型
    /// </summary>
    public class Frequency
    {
        public int ID { get; set; }
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Only data is shown here; its use lies with the callers.
        /// </summary>
        public bool IsDayAverage { get; set; }
    }

    /// <summary>
    /// 交易时段数据类型
    /// </summary>
    public class AutoTradeTime
    {
        public int ID { get; set; }
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 与下拉框绑定起始时间 1-日盘 2-夜盘【委托参数子弹窗里替代自动交易时段combo】
        /// </summary>
        public int CbxTemplate { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
