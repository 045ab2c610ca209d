using System.Collections.Generic;

#region 自行加入
using BrideMex.Common.XSTradeProfit;
#endregion

namespace JalriLia
{
    #region public delegate
    /// <summary>
    /// 清空特定策略的获利
    /// </summary>
    public delegate void StrategyProfitClearEvent(string strategyID);

    /// <summary>
    /// 重新加载记忆体中特定策略的获利
    /// </summary>
    public delegate void StrategyProfitReloadEvent(string strategyID);

    /// <summary>
    /// 修改策略获利事件
    /// </summary>
    public delegate void StrategyProfitChangeEvent(string strategyID, decimal totalProfit, decimal dayProfit);

    /// <summary>
    /// 修改策略Symbol获利事件
    /// </summary>
    public delegate void SymbolProfitChangeEvent(string strategyID, string symbolID, decimal totalProfit, decimal dayProfit);

    /// <summary>
    /// 新增策略Symbol的事件
    /// </summary>
    public delegate void SymbolProfitAddEvent(string strategyID, List<SymbolProfit> data);
    #endregion
}
