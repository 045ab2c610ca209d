/*
 * Translates trading strategies between the nested XSTradeStrategy model and the flat
 * XSTradeStrategyDTO, and parses a DTO from JSON. The outbound Convert reads values out of
 * ScriptSetting (with its Script and ScriptArgList) and out of TradeParameter (with its Account,
 * ClosingPosition, SecuritySetting, DefaultDeal, SoundSetting and BackTestSetting), and writes
 * each value into one top-level DTO property. The inbound Convert builds those nested objects anew
 * from the same properties. The two DateTime settings travel as round-trip "o" strings and are
 * read back with DateTime.Parse. The collection overloads wrap the single-object ones in deferred
 * LINQ queries, and FromJson reports failure through a bool and an error message instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex.Common;
using Newtonsoft.Json;

namespace JalriLia.DataTransferObject
{
    /// <summary>
    /// Holds no fields; every member is static and returns newly built objects.
    /// </summary>
    static class XSTradeStrategyDTOConverter
    {
        /// <summary>
        /// Returns a deferred Select query, so no strategy is converted until the result is
        /// enumerated. Each enumeration converts again and yields new DTO instances, and a null
        /// element throws only when it is reached. A null strategies argument makes Select throw
        /// ArgumentNullException at once.
        /// </summary>
        public static IEnumerable<XSTradeStrategyDTO> Convert(IEnumerable<XSTradeStrategy> strategies)
        {
            return strategies.Select(s => Convert(s));
        }

        /// <summary>
        /// Mirror of the overload above: it is deferred, and each enumeration builds fresh
        /// XSTradeStrategy graphs through Convert(XSTradeStrategyDTO).
        /// </summary>
        public static IEnumerable<XSTradeStrategy> Convert(IEnumerable<XSTradeStrategyDTO> dtos)
        {
            return dtos.Select(dto => Convert(dto));
        }

        /// <summary>
        /// Flattens one strategy by reading each nested path directly, with no null checks. If s or
        /// any object on those paths is null, a NullReferenceException reaches the caller. Those
        /// objects are ScriptSetting, Script, ScriptArgList, TradeParameter, Account,
        /// ClosingPosition and its BuyPrice and SellPrice, SecuritySetting, DefaultDeal and its
        /// prices, SoundSetting and BackTestSetting.
        /// </summary>
        public static XSTradeStrategyDTO Convert(XSTradeStrategy s)
        {
            // Renames keep the several nested Type, Count and Time members apart in the flat DTO.
            // ScriptSetting.Type becomes ScriptType, and ClosingPosition.Time becomes ClosingTime.
            // The closing prices become the ClosingBuy and ClosingSell pairs, DefaultDeal prices
            // become BuyPrice and SellPrice pairs, and BackTestSetting.Type becomes PositionType.
            // Date and TotalbarDate use the "o" format: an ISO 8601 string with seven fractional
            // digits, followed by an offset, a Z or nothing, depending on the value's Kind. Any
            // rename or format change here must be matched in the inbound Convert.
            return new XSTradeStrategyDTO()
            {
                ID = s.ID,
                Name = s.Name,
                Type = s.Type,
                StrategyLongShorte = s.StrategyLongShorte,
                SymbolGroupType = s.SymbolGroupType,
                SymbolGroupID = s.SymbolGroupID,
                SymbolName = s.SymbolName,
                Symbols = s.Symbols,
                IsAutoExcuteNewSymbol = s.IsAutoExcuteNewSymbol,
                IsFavorite = s.IsFavorite,
                IsPush = s.IsPush,
                PushToPhone = s.PushToPhone,
                PushTarget = s.PushTarget,
                ModifyTime = s.ModifyTime,
                Notes = s.Notes,
                LastExecuteTime = s.LastExecuteTime,
                DateType = s.ScriptSetting.DateType,
                Date = s.ScriptSetting.Date.ToString("o"),
                Days = s.ScriptSetting.Days,
                Totalbar = s.ScriptSetting.Totalbar,
                Freq = s.ScriptSetting.Freq,
                UseAdjustFreq = s.ScriptSetting.UseAdjustFreq,

                /* ScriptSetting下的其他内容对SDK无意义 */
                ScriptType = s.ScriptSetting.Type,
                RealTimeSimTick = s.ScriptSetting.RealTimeSimTick,
                ExtendHours = s.ScriptSetting.ExtendHours,
                AutoTrade = s.ScriptSetting.AutoTrade,
                AutoTradeStart = s.ScriptSetting.AutoTradeStart,
                AutoTradeEnd = s.ScriptSetting.AutoTradeEnd,
                AutoTradePeriod = s.ScriptSetting.AutoTradePeriod,
                HistorySimTick = s.ScriptSetting.HistorySimTick,
                EnableHistory = s.ScriptSetting.EnableHistory,
                TotalbarType = s.ScriptSetting.TotalbarType,
                TotalbarDate = s.ScriptSetting.TotalbarDate.ToString("o"),

                ScriptID = s.ScriptSetting.Script.ScriptID,
                GroupID = s.ScriptSetting.Script.GroupID,
                ArgList = s.ScriptSetting.Script.ScriptArgList.ArgList,
                Version = s.ScriptSetting.Script.ScriptArgList.Version,

                EnableRealDeal = s.TradeParameter.Account.EnableRealDeal,
                AccountID = s.TradeParameter.Account.AccountID,
                TSID = s.TradeParameter.Account.TSID,
                UID = s.TradeParameter.Account.UID,
                AccountName = s.TradeParameter.Account.AccountName,
                AccountType = s.TradeParameter.Account.AccountType,
                TradeType = s.TradeParameter.Account.TradeType,
                Condition = s.TradeParameter.Account.Condition,
                TradeFee = s.TradeParameter.Account.TradeFee,
                TradeMaximumPerDay = s.TradeParameter.SecuritySetting.TradeMaximumPerDay,
                EnableSecuritySetting = s.TradeParameter.SecuritySetting.EnableSecuritySetting,
                LongShort = s.TradeParameter.SecuritySetting.LongShort,
                MaxPositionPerSymbol = s.TradeParameter.SecuritySetting.MaxPositionPerSymbol,
                MaxEntryPerSymbolDay = s.TradeParameter.SecuritySetting.MaxEntryPerSymbolDay,
                MaxPositionChangePerMinute = s.TradeParameter.SecuritySetting.MaxPositionChangePerMinute,
                MaxSymbols = s.TradeParameter.SecuritySetting.MaxSymbols,
                MaxStrategyPosition = s.TradeParameter.SecuritySetting.MaxStrategyPosition,
                MaxDailyTradeAmountPerSymbol = s.TradeParameter.SecuritySetting.MaxDailyTradeAmountPerSymbol,
                MaxDailyTradeAmount = s.TradeParameter.SecuritySetting.MaxDailyTradeAmount,
                StopOnNetworkError = s.TradeParameter.Account.StopOnNetworkError,

                /* 收盘清仓参数 */
                Daily = s.TradeParameter.Account.ClosingPosition.Daily,
                TimeType = s.TradeParameter.Account.ClosingPosition.TimeType,
                ClosingTime = s.TradeParameter.Account.ClosingPosition.Time,
                ClosingBuyPriceType = s.TradeParameter.Account.ClosingPosition.BuyPrice.Type,
                ClosingBuyPriceCount = s.TradeParameter.Account.ClosingPosition.BuyPrice.Count,
                ClosingSellPriceType = s.TradeParameter.Account.ClosingPosition.SellPrice.Type,
                ClosingSellPriceCount = s.TradeParameter.Account.ClosingPosition.SellPrice.Count,

                TrySubstitutingLimitPriceForMarketPrice = s.TradeParameter.Account.TrySubstitutingLimitPriceForMarketPrice,
                /* /收盘清仓参数 */

                BuyPriceType = s.TradeParameter.DefaultDeal.BuyPrice.Type,
                BuyPriceCount = s.TradeParameter.DefaultDeal.BuyPrice.Count,
                SellPriceType = s.TradeParameter.DefaultDeal.SellPrice.Type,
                SellPriceCount = s.TradeParameter.DefaultDeal.SellPrice.Count,

                IsSetBuySound = s.TradeParameter.SoundSetting.IsSetBuySound,
                IsSetSellSound = s.TradeParameter.SoundSetting.IsSetSellSound,
                BuySoundPath = s.TradeParameter.SoundSetting.BuySoundPath,
                SellSoundPath = s.TradeParameter.SoundSetting.SellSoundPath,

                EnableInitPosition = s.TradeParameter.EnableInitPosition,
                PositionSource = s.TradeParameter.PositionSource,
                EnableUpdatePosition = s.TradeParameter.EnableUpdatePosition,
                InitPosition = s.TradeParameter.InitPosition,
                InventoryTradePosition = s.TradeParameter.InventoryTradePosition,


                ReturnZero = s.TradeParameter.BackTestSetting.ReturnZero,
                AdjustHolding = s.TradeParameter.BackTestSetting.AdjustHolding,
                TradeCostValue = s.TradeParameter.BackTestSetting.TradeCostValue,
                TradeCostType = s.TradeParameter.BackTestSetting.TradeCostType,

                PositionType = s.TradeParameter.BackTestSetting.Type,
                Value = s.TradeParameter.BackTestSetting.Value,
                AccountPositions = s.TradeParameter.BackTestSetting.AccountPositions,

                IsPositionModified = s.TradeParameter.IsPositionModified,

                IsAutoExecSymbolHasPosition = s.TradeParameter.IsAutoExecSymbolHasPosition,
                IsAutoExecSymbolHasPosition_AccountHolding = s.TradeParameter.IsAutoExecSymbolHasPosition_AccountHolding,
                IsAutoExecuteWhilePositionChange = s.TradeParameter.IsAutoExecuteWhilePositionChange,
                IsAutoSyncWhilePositionChange = s.TradeParameter.IsAutoSyncWhilePositionChange,
            };
        }

        /// <summary>
        /// Rebuilds the nested model from a flat DTO, creating every nested object new. Members of
        /// those classes that the DTO does not carry keep whatever their constructors or
        /// initializers give them, not any earlier value.
        /// </summary>
        public static XSTradeStrategy Convert(XSTradeStrategyDTO dto)
        {
            // DateTime.Parse uses the current culture and throws if Date or TotalbarDate is null
            // or not a recognisable date; nothing here catches that. Under default styles, a
            // string carrying an offset or Z comes back converted to local time. The order of
            // assignments inside the initializers has no effect, since every value comes straight
            // from dto.
            return new XSTradeStrategy()
            {
                ID = dto.ID,
                Name = dto.Name,
                Type = dto.Type,
                StrategyLongShorte = dto.StrategyLongShorte,
                SymbolGroupType = dto.SymbolGroupType,
                SymbolGroupID = dto.SymbolGroupID,
                SymbolName = dto.SymbolName,
                Symbols = dto.Symbols,
                IsAutoExcuteNewSymbol = dto.IsAutoExcuteNewSymbol,
                IsFavorite = dto.IsFavorite,
                IsPush = dto.IsPush,
                PushToPhone = dto.PushToPhone,
                PushTarget = dto.PushTarget,
                ModifyTime = dto.ModifyTime,
                Notes = dto.Notes,
                LastExecuteTime = dto.LastExecuteTime,

                ScriptSetting = new BrideMex.Common.Script.XQScriptSetting()
                {
                    DateType = dto.DateType,
                    Date = DateTime.Parse(dto.Date),
                    Days = dto.Days,
                    Totalbar = dto.Totalbar,
                    TotalbarType = dto.TotalbarType,
                    TotalbarDate = DateTime.Parse(dto.TotalbarDate),
                    Freq = dto.Freq,
                    UseAdjustFreq = dto.UseAdjustFreq,

                    /* ScriptSetting下的其他内容对SDK无意义 */
                    Type = dto.ScriptType,
                    RealTimeSimTick = dto.RealTimeSimTick,
                    ExtendHours = dto.ExtendHours,
                    AutoTrade = dto.AutoTrade,
                    AutoTradeStart = dto.AutoTradeStart,
                    AutoTradeEnd = dto.AutoTradeEnd,
                    AutoTradePeriod = dto.AutoTradePeriod,
                    HistorySimTick = dto.HistorySimTick,
                    EnableHistory = dto.EnableHistory,

                    Script = new BrideMex.Common.Script.XQScript()
                    {
                        GroupID = dto.GroupID,
                        ScriptID = dto.ScriptID,

                        ScriptArgList = new BrideMex.Common.Script.XQScriptArgList()
                        {
                            ArgList = dto.ArgList,
                            Version = dto.Version
                        },
                    }                    
                },

                TradeParameter = new BrideMex.Common.Trade.XSTradeSetting()
                {
                    Account = new BrideMex.Common.Trade.TradeAccountSetting()
                    {
                        AccountID = dto.AccountID,
                        TSID = dto.TSID,
                        UID = dto.UID,
                        AccountName = dto.AccountName,
                        AccountType = dto.AccountType,
                        Condition = dto.Condition,
                        TradeFee = dto.TradeFee,
                        EnableRealDeal = dto.EnableRealDeal,
                        TradeType = dto.TradeType,
                        StopOnNetworkError = dto.StopOnNetworkError,
                        /* 收盘清仓参数 */
                        ClosingPosition = new BrideMex.Common.Trade.ClosingPositions()
                        {
                            Daily = dto.Daily,
                            TimeType = dto.TimeType,
                            Time = dto.ClosingTime,
                            BuyPrice = new BrideMex.Common.Trade.ClosingPriceSetting()
                            {
                                Type = dto.ClosingBuyPriceType,
                                Count = dto.ClosingBuyPriceCount
                            },
                            SellPrice = new BrideMex.Common.Trade.ClosingPriceSetting()
                            {
                                Type = dto.ClosingSellPriceType,
                                Count = dto.ClosingSellPriceCount
                            }
                        },
                        TrySubstitutingLimitPriceForMarketPrice = dto.TrySubstitutingLimitPriceForMarketPrice
                        /* /收盘清仓参数 */
                    },

                    SecuritySetting = new BrideMex.Common.Trade.TradeSecuritySetting()
                    {
                        EnableSecuritySetting = dto.EnableSecuritySetting,
                        LongShort = dto.LongShort,
                        MaxEntryPerSymbolDay = dto.MaxEntryPerSymbolDay,
                        MaxPositionChangePerMinute = dto.MaxPositionChangePerMinute,
                        MaxPositionPerSymbol = dto.MaxPositionPerSymbol,
                        MaxStrategyPosition = dto.MaxStrategyPosition,
                        MaxSymbols = dto.MaxSymbols,
                        MaxDailyTradeAmountPerSymbol = dto.MaxDailyTradeAmountPerSymbol,
                        MaxDailyTradeAmount = dto.MaxDailyTradeAmount,
                        TradeMaximumPerDay = dto.TradeMaximumPerDay
                    },

                    DefaultDeal = new BrideMex.Common.Trade.TradeDealSetting()
                    {
                        BuyPrice = new BrideMex.Common.Trade.PriceDealSetting()
                        {
                            Type = dto.BuyPriceType,
                            Count = dto.BuyPriceCount
                        },
                        SellPrice = new BrideMex.Common.Trade.PriceDealSetting()
                        {
                            Type = dto.SellPriceType,
                            Count = dto.SellPriceCount
                        }
                    },

                    SoundSetting = new BrideMex.Common.Trade.TradeSoundSetting()
                    {
                        IsSetBuySound = dto.IsSetBuySound,
                        IsSetSellSound = dto.IsSetSellSound,
                        BuySoundPath = dto.BuySoundPath,
                        SellSoundPath = dto.SellSoundPath
                    },

                    EnableInitPosition = dto.EnableInitPosition,
                    PositionSource = dto.PositionSource,
                    EnableUpdatePosition = dto.EnableUpdatePosition,
                    InitPosition = dto.InitPosition,
                    InventoryTradePosition = dto.InventoryTradePosition,

                    BackTestSetting = new BrideMex.Common.Trade.TradeBackTestSetting()
                    {
                        AdjustHolding = dto.AdjustHolding,
                        ReturnZero = dto.ReturnZero,
                        TradeCostType = dto.TradeCostType,
                        TradeCostValue = dto.TradeCostValue,
                        Type = dto.PositionType,
                        Value = dto.Value,
                        AccountPositions = dto.AccountPositions
                    },

                    IsPositionModified = dto.IsPositionModified,

                    IsAutoExecSymbolHasPosition = dto.IsAutoExecSymbolHasPosition,
                    IsAutoExecSymbolHasPosition_AccountHolding = dto.IsAutoExecSymbolHasPosition_AccountHolding,
                    IsAutoExecuteWhilePositionChange = dto.IsAutoExecuteWhilePositionChange,
                    IsAutoSyncWhilePositionChange = dto.IsAutoSyncWhilePositionChange
                }
            };
        }

        /// <summary>
        /// Deserializes JSON into a DTO without throwing. On success it returns true, with
        /// strategyDTO set and errMessage empty. On failure it returns false, with strategyDTO null
        /// and a message. It does not produce an XSTradeStrategy; pass the DTO to Convert for that.
        /// </summary>
        internal static bool FromJson(string sJson, out XSTradeStrategyDTO strategyDTO, out string errMessage)
        {
            // Both out parameters are set before the try, so they hold defined values on every
            // return path, including the catch.
            strategyDTO = null;
            errMessage = string.Empty;
            try
            {
                // Under Newtonsoft's default settings, unknown JSON properties are ignored and
                // missing ones leave the DTO's defaults in place. A partial object therefore
                // succeeds here and may fail later in Convert, for example at DateTime.Parse.
                strategyDTO = JsonConvert.DeserializeObject<XSTradeStrategyDTO>(sJson);
                // DeserializeObject returns null without throwing when the text is the JSON
                // literal null, so that case needs its own check.
                if (strategyDTO == null)
                {
                    errMessage = "Deserialize XSTradeStrategyDTO failed.";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Reached for malformed JSON, for type mismatches such as text where a number is
                // expected, and for a null sJson. The exception text is appended so the caller
                // sees the reason.
                errMessage = "Deserialize XSTradeStrategyDTO failed: " + ex.Message;
                return false;
            }
        }
    }
}
