/*
 * Collects security-limit violations for one strategy into Results. The checks can be chained
 * because each returns the same checker, e.g.
 * CheckMaxPositionPerSymbol(p).CheckMaxStrategyPosition(p).CheckMaxSymbols(p). A check runs only
 * when the strategy is non-null, its security setting is enabled and the matching limit is
 * positive, so a limit of 0 or less turns that check off. Results accumulate across calls and are
 * not cleared here.
 */
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Trade;
using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex.Utilities.Logger;
using System.Windows;
using JalriLia.Properties;

namespace JalriLia
{
    internal class SecurityChecker
    {
        /// <summary>
        /// Supplies the SecuritySetting limits; when it is null every check does nothing.
        /// </summary>
        private readonly XSTradeStrategy _strategy;                    //依次判斷對象策略
        private List<SecurityCheckError> _results;

        /// <summary>
        /// 判斷檢查結果
        /// </summary>
        public List<SecurityCheckError> Results { get { return _results; } }

        public SecurityChecker(XSTradeStrategy strategy)
        {
            this._strategy = strategy;
            this._results = new List<SecurityCheckError>();
        }

        /// <summary>
        /// 資安 限制每檔的部位不得超過n口
        /// </summary>
        /// <param name="positions">判斷對象</param>
        /// <returns></returns>
        public SecurityChecker CheckMaxPositionPerSymbol(List<TradePosition> positions)
        {
            if (this._strategy != null && this._strategy.TradeParameter.SecuritySetting.EnableSecuritySetting && this._strategy.TradeParameter.SecuritySetting.MaxPositionPerSymbol > 0)
            {
                // Math.Abs makes short positions count too, and the comparison is strict. Example:
                // with limit 5, positions A=-6 and B=5 flag only A.
                var countSymbol = positions.Where(p => Math.Abs(p.Position) >
                                                       this._strategy.TradeParameter.SecuritySetting.MaxPositionPerSymbol).Select(
                                                           p => p.Symbol);

                if (countSymbol.Count() > 0)
                {
                    this._results.Add(new SecurityCheckError
                    {
                        Cause = SecurityCheckOption.MaxPositionPerSymbol,
                        StrategyID = this._strategy.ID,
                        Symbols = countSymbol.ToList()
                    });
                }
            }

            return this;
        }

        /// <summary>
        /// 總部位之數量不可超過n口
        /// </summary>
        /// <param name="positions">判斷對象</param>
        /// <returns></returns>
        public SecurityChecker CheckMaxStrategyPosition(List<TradePosition> positions)
        {
            if (this._strategy != null && this._strategy.TradeParameter.SecuritySetting.EnableSecuritySetting && this._strategy.TradeParameter.SecuritySetting.MaxStrategyPosition > 0)
            {
                // Absolute positions are summed, e.g. A=3 and B=-4 give 7. With a limit of 6 that
                // adds an error, which lists no symbols.
                var positionSum = positions.Sum(p => Math.Abs(p.Position));
                if (positionSum > this._strategy.TradeParameter.SecuritySetting.MaxStrategyPosition)
                {
                    this._results.Add(new SecurityCheckError
                    {
                        Cause = SecurityCheckOption.MaxStrategyPosition,
                        StrategyID = this._strategy.ID
                    });
                }
            }

            return this;
        }

        /// <summary>
        /// 最大總標的數不得超過n檔
        /// </summary>
        /// <param name="positions">判斷對象</param>
        /// <returns></returns>
        public SecurityChecker CheckMaxSymbols(List<TradePosition> positions)
        {
            if (this._strategy != null && this._strategy.TradeParameter.SecuritySetting.EnableSecuritySetting && this._strategy.TradeParameter.SecuritySetting.MaxSymbols > 0)
            {
                // Nonzero positions are grouped by symbol, so duplicate entries for one symbol
                // count once. Example: A, A, B and C=0 give 2 symbols, which exceeds a limit of 1.
                if (positions.Where(p => p.Position != 0).GroupBy(p => p.Symbol).Count() >
                    this._strategy.TradeParameter.SecuritySetting.MaxSymbols)
                {
                    this._results.Add(new SecurityCheckError
                    {
                        Cause = SecurityCheckOption.MaxSymbols,
                        StrategyID = this._strategy.ID
                    });
                }
            }

            return this;
        }
    }
}
