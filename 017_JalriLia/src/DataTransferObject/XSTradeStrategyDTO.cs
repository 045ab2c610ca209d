/*
 * A flat record of one trade strategy, grouped by region into common, program, script, account,
 * security, price, formula and back-test settings. ExportImportHelper writes these records to a
 * file through StrategyDataStorage and reads them back, with XSTradeStrategyDTOConverter turning
 * them to and from XSTradeStrategy. Only auto-properties are declared, and their initializers give
 * a new instance non-null lists and strings and fixed starting times.
 */
using System;
using System.Collections.Generic;
using BrideMex.Common.Attributes;
using BrideMex.Common.Enums;
using BrideMex.Common.Script;
using BrideMex.Common.Trade;

namespace JalriLia.DataTransferObject
{
    /// <summary>
    /// Declared internal, so only code in this assembly, such as the export helper and the
    /// converter, can use it.
    /// </summary>
    internal class XSTradeStrategyDTO
{
#region Common

        /// <summary>
        /// The storage primary-key attribute makes ID the value that tells stored strategy records
        /// apart.
        /// </summary>
        [StoragePrimaryKeyAttribute()]
        public string ID { get; set; }
        public string Name { get; set; }
        public StrategyType Type { get; set; }
        public LongShortType StrategyLongShorte { get; set; }
        /// <summary>
        /// Set from the local clock when an instance is created, so a new DTO carries its creation
        /// time until something assigns another value.
        /// </summary>
        public DateTime ModifyTime { get; set; } = DateTime.Now;
        public SymbolGroupType SymbolGroupType { get; set; }
        public string SymbolGroupID { get; set; }
        public string SymbolName { get; set; }
        public string Symbols { get; set; }
        public bool IsAutoExcuteNewSymbol { get; set; }
        public bool IsFavorite { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, so Notes stays non-null unless null is
        /// assigned.
        /// </summary>
        public string Notes { get; set; } = string.Empty;
        public bool IsPush { get; set; }
        public bool PushToPhone { get; set; }
        public PushTarget PushTarget { get; set; }
#endregion

#region ProgramSettings

        public ScriptDateType DateType { get; set; }
        public string Date { get; set; }
        public int Days { get; set; }
        public int Totalbar { get; set; }
        /// <summary>
        /// Starts at DateTime.MinValue, earlier than any real execution time, until a value is
        /// assigned.
        /// </summary>
        public DateTime LastExecuteTime { get; set; } = DateTime.MinValue;
        public int Freq { get; set; }
        public bool UseAdjustFreq { get; set; }
        public ScriptType ScriptType { get; set; }
        public bool RealTimeSimTick { get; set; }
        public bool ExtendHours { get; set; }
        public int AutoTradeStart { get; set; }
        public int AutoTradeEnd { get; set; }
        public int AutoTradePeriod { get; set; }
        public bool AutoTrade { get; set; }
        public bool HistorySimTick { get; set; }
        public bool EnableHistory { get; set; }
        public ScriptDateType TotalbarType { get; set; }
        /// <summary>
        /// Held as text in the round-trip "o" format, which keeps date, time and offset. By default
        /// it is today's date at midnight, local time.
        /// </summary>
        public string TotalbarDate { get; set; } = DateTime.Today.ToString("o");

#endregion

#region ScriptSettings
        public string ScriptID { get; set; }
        public string GroupID { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Starts as an empty list, so script arguments can be added without a null check.
        /// </summary>
        public List<XQScriptArg> ArgList { get; set; } = new List<XQScriptArg>();
#endregion

#region AccountSettings
        public bool EnableRealDeal { get; set; }
        /// <summary>
        /// ExportImportHelper blanks AccountID, TSID and UID before saving and again after loading,
        /// so these values never reach an exported file.
        /// </summary>
        public string AccountID { get; set; }
        public string TSID { get; set; } = string.Empty;
        public string UID { get; set; } = string.Empty;
        public string AccountName { get; set; }
        public TradeAccountType AccountType { get; set; }
        public TradingType TradeType { get; set; }
        public TradeCondition Condition { get; set; }
        public decimal TradeFee { get; set; }
        public int TradeMaximumPerDay { get; set; }

#endregion

#region SecuritySettings

        public bool EnableSecuritySetting { get; set; }
        public LongShortType LongShort { get; set; }
        public int MaxPositionPerSymbol { get; set; }
        public int MaxEntryPerSymbol { get; set; }
        public int MaxEntryPerSymbolDay { get; set; }
        public int MaxSymbols { get; set; }
        public int MaxStrategyPosition { get; set; }
        public int MaxPositionChangePerMinute { get; set; } = -2;
        public int MaxDailyTradeAmountPerSymbol { get; set; }
        public int MaxDailyTradeAmount { get; set; }
        public bool StopOnNetworkError { get; set; }

#endregion

#region PriceSettings

        public bool Daily { get; set; }
        public ClosingTimeType TimeType { get; set; }
        /// <summary>
        /// Uses the same round-trip text format and the same default of today's midnight as
        /// TotalbarDate.
        /// </summary>
        public string ClosingTime { get; set; } = DateTime.Today.ToString("o");
        public ClosingPriceType ClosingBuyPriceType { get; set; }
        public int ClosingBuyPriceCount { get; set; }
        public ClosingPriceType ClosingSellPriceType { get; set; }
        public int ClosingSellPriceCount { get; set; }
        public DealPriceType BuyPriceType { get; set; }
        public int BuyPriceCount { get; set; }
        public DealPriceType SellPriceType { get; set; }
        public int SellPriceCount { get; set; }
        public bool IsSetBuySound { get; set; }
        public bool IsSetSellSound { get; set; }
        public string BuySoundPath { get; set; }
        public string SellSoundPath { get; set; }

#endregion

#region FormulaSettings
        public bool EnableInitPosition { get; set; }
        public InitPositionSource PositionSource { get; set; }
        /// <summary>
        /// InitPosition, InventoryTradePosition and AccountPositions all start as empty lists, so a
        /// new DTO has no positions rather than null collections.
        /// </summary>
        public List<TradePosition> InitPosition { get; set; } = new List<TradePosition>();
        public bool EnableUpdatePosition { get; set; }
        public bool ReturnZero { get; set; }
        public bool AdjustHolding { get; set; }
#endregion

#region BackTestSettings
        public double TradeCostValue { get; set; }
        public TradeCostValueType TradeCostType { get; set; }
        public BackTestPositionType PositionType { get; set; }
        public int Value { get; set; }
        public bool IsPositionModified { get; set; }
        public bool IsAutoExecSymbolHasPosition { get; set; }
        public bool IsAutoExecSymbolHasPosition_AccountHolding { get; set; }
        public bool IsAutoExecuteWhilePositionChange { get; set; }
        public bool IsAutoSyncWhilePositionChange { get; set; }
        public bool TrySubstitutingLimitPriceForMarketPrice { get; set; }
        public List<TradePosition> InventoryTradePosition { get; set; } = new List<TradePosition>();
        public List<BackTestAccountPosition> AccountPositions { get; set; } = new List<BackTestAccountPosition>();
#endregion
    }
}
