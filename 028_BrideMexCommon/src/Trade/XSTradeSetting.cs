using System;
using System.Collections.Generic;
using BrideMex.Common.Enums;

namespace BrideMex.Common.Trade
{
    /// <summary>
    /// 交易設置: account, safety limits, default prices, sounds, initial position and back-test settings of a strategy.
    /// </summary>
    public class XSTradeSetting
    {
        public TradeAccountSetting Account { get; set; } = new TradeAccountSetting();

        public TradeSecuritySetting SecuritySetting { get; set; } = new TradeSecuritySetting();

        public TradeDealSetting DefaultDeal { get; set; } = new TradeDealSetting();

        public TradeSoundSetting SoundSetting { get; set; } = new TradeSoundSetting();

        public bool EnableInitPosition { get; set; }

        public InitPositionSource PositionSource { get; set; }

        public bool EnableUpdatePosition { get; set; }

        public List<TradePosition> InitPosition { get; set; } = new List<TradePosition>();

        public List<TradePosition> InventoryTradePosition { get; set; } = new List<TradePosition>();

        public TradeBackTestSetting BackTestSetting { get; set; } = new TradeBackTestSetting();

        public bool IsPositionModified { get; set; }

        public bool IsAutoExecSymbolHasPosition { get; set; }

        public bool IsAutoExecSymbolHasPosition_AccountHolding { get; set; }

        public bool IsAutoExecuteWhilePositionChange { get; set; }

        public bool IsAutoSyncWhilePositionChange { get; set; }

        public bool AllowOrderPriceExceedLimits { get; set; }

        /// <summary>
        /// Time text of a position entry as the trading engine takes it, e.g. "2024/01/05 09:30:00.000".
        /// </summary>
        public static string TimeConvert(DateTime time)
        {
            return time.ToString("yyyy/MM/dd HH:mm:ss.fff");
        }

        /// <summary>
        /// The settings the trading engine runs the strategy with, as sent in its JSON command.
        /// </summary>
        public object JsonObj()
        {
            return new
            {
                Account,
                SecuritySetting,
                DefaultDeal,
                EnableInitPosition,
                PositionSource,
                EnableUpdatePosition,
                InitPosition,
                IsAutoExecSymbolHasPosition,
                AllowOrderPriceExceedLimits
            };
        }
    }
}
