/*
 * Holds static converters between pairs of setting types used by the strategy wizard, plus a
 * one-way lookup from symbol group types to symbol states. Most converters are built by
 * DataConvert.Create from a dictionary that pairs each first-type value with one second-type
 * value. The rest are DataConvert instances given a forward lambda and a backward lambda.
 * PriceDealSetting calls the DefaultPrice converter for its price type, so changing that
 * dictionary changes PriceDealSetting too. The members share no mutable state.
 */
using System;
using System.Collections.Generic;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Trade;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.ViewModel;

namespace CyleRix.StrategySettingWizard.Utility
{
    public class WizardStrategyBuilder
    {
        #region Datas

        public static IDataConvert<StartTimeState, ScriptDateType> Time { get; } = DataConvert.Create(
            new Dictionary<StartTimeState, ScriptDateType>()
            {
                { StartTimeState.StartDate  , ScriptDateType.Date  },
                { StartTimeState.StartDays  , ScriptDateType.Count },
            });

        public static IDataConvert<PreExecuteState, ScriptDateType> PreExecuteTime { get; } = DataConvert.Create(
         new Dictionary<PreExecuteState, ScriptDateType>()
         {
                { PreExecuteState.Date , ScriptDateType.Date  },
                { PreExecuteState.Count , ScriptDateType.Count },
         });

        public static IDataConvert<CommissionType, TradeCondition> Commission { get; } = DataConvert.Create(
         new Dictionary<CommissionType, TradeCondition>()
         {
                { CommissionType.ROD, TradeCondition.ROD },
                { CommissionType.IOC, TradeCondition.IOC },
         });

        public static IDataConvert<TradeCostUnit, TradeCostValueType> TradeCost { get; } = DataConvert.Create(
         new Dictionary<TradeCostUnit, TradeCostValueType>()
         {
                { TradeCostUnit.Percentage, TradeCostValueType.Percentage },
                { TradeCostUnit.Dollar, TradeCostValueType.Value },
         });

        /// <summary>
        /// None stands for All here, while LongOnly and ShortOnly map to the single sides.
        /// </summary>
        public static IDataConvert<SafetyState, LongShortType> LongShort { get; } = DataConvert.Create(
        new Dictionary<SafetyState, LongShortType>()
        {
                { SafetyState.LongOnly, LongShortType.Long },
                { SafetyState.None, LongShortType.All },
                { SafetyState.ShortOnly, LongShortType.Short },
        });

        /// <summary>
        /// This pairing decides the Type that PriceDealSetting writes and the PriceType it reads
        /// back.
        /// </summary>
        public static IDataConvert<DefaultPriceType, DealPriceType> DefaultPrice { get; } = DataConvert.Create(
            new Dictionary<DefaultPriceType, DealPriceType>()
            {
                { DefaultPriceType.Trigger, DealPriceType.CustomPrice },
                { DefaultPriceType.MarketPrice, DealPriceType.AdjustPrice },
            });

        /// <summary>
        /// Copies the number across and converts only the price type, e.g. Value 5 with PriceType
        /// Trigger gives Count 5 and Type CustomPrice.
        /// </summary>
        public static IDataConvert<DefaultPrice, PriceDealSetting> PriceDealSetting { get; }
            = new DataConvert<DefaultPrice, PriceDealSetting>(
            (from) =>
            {
                return new PriceDealSetting()
                {
                    Count = from.Value,
                    Type = DefaultPrice.Convert(from.PriceType),
                };
            }
            , (to) =>
            {
                return new DefaultPrice()
                {
                    Value = to.Count,
                    PriceType = DefaultPrice.ConvertBack(to.Type),
                };
            });

        public static IDataConvert<EnabledValue<BackTestSource>, Tuple<bool, BackTestPositionType, int>> BackTestSource { get; }
            = new DataConvert<EnabledValue<BackTestSource>, Tuple<bool, BackTestPositionType, int>>(
            (from) =>
            {
                // Only FromAccount maps to FromCurrentPosition. Every other SourceType becomes
                // FromFuturesValue.
                BackTestPositionType source = from.Value.SourceType == ModifySource.FromAccount ? BackTestPositionType.FromCurrentPosition : BackTestPositionType.FromFuturesValue;
                int securityAmt = from.Value.Value;

                return new Tuple<bool, BackTestPositionType, int>(from.IsEnabled, source, securityAmt);
            }
            , (to) =>
            {
                bool isEnabled = to.Item1;
                BackTestPositionType positionType = to.Item2;
                int securityAmt = to.Item3;

                // A new BackTestSource is created up front so that Value.Value and SourceType can
                // be assigned on it below.
                EnabledValue<BackTestSource> result = new EnabledValue<BackTestSource>() { Value = new BackTestSource() };

                result.IsEnabled = isEnabled;
                result.Value.Value = securityAmt;

                // A position type matching neither case leaves SourceType as new BackTestSource
                // set it. For example, (true, FromFuturesValue, 3) gives IsEnabled true, Value 3
                // and SourceType FromValue.
                switch (positionType)
                {
                    case BackTestPositionType.FromCurrentPosition:
                        result.Value.SourceType = ModifySource.FromAccount;
                        break;

                    case BackTestPositionType.FromFuturesValue:
                        result.Value.SourceType = ModifySource.FromValue;
                        break;
                }


                return result;
            });

        /// <summary>
        /// Packs the enabled flag into the sign of one int: enabled 5 gives 5 and disabled 5 gives
        /// -5. Converting -5 back gives disabled with value 5.
        /// </summary>
        public static IDataConvert<EnabledValue<int>, int> SecurityValue { get; } = new DataConvert<EnabledValue<int>, int>(
            (from) =>
            {
                return from.IsEnabled ? from.Value : -from.Value;
            }
            , (to) =>
            {
                // Zero is not positive, so 0 comes back as disabled with value 0, even when it was
                // produced from an enabled 0.
                var isEnabled = to > 0;

                return new EnabledValue<int>()
                {
                    IsEnabled = isEnabled,
                    Value = isEnabled ? to : -to
                };
            });

        /// <summary>
        /// Same long/short targets as LongShort but keyed by TransactionDirection, with None again
        /// standing for All.
        /// </summary>
        public static IDataConvert<TransactionDirection, LongShortType> Direction { get; } = DataConvert.Create(
            new Dictionary<TransactionDirection, LongShortType>()
            {
                { TransactionDirection.None, LongShortType.All },
                { TransactionDirection.Long, LongShortType.Long },
                { TransactionDirection.Short, LongShortType.Short },
            });

        public static IDataConvert<ClosingTimeType, ClosePositionType> ClosePosition { get; } = DataConvert.Create(
            new Dictionary<ClosingTimeType, ClosePositionType>()
            {
                {ClosingTimeType.SettlementTime,ClosePositionType.FixedTime }
                , {ClosingTimeType.ClosingTime,ClosePositionType.SecondBeforeClosing }
            });


        public static IDataConvert<ClosingPriceType, ClosePositionPriceType> ClosingPrice { get; } = DataConvert.Create(
            new Dictionary<ClosingPriceType, ClosePositionPriceType>()
            {
                {ClosingPriceType.LowerLimit,ClosePositionPriceType.DownLimit }
                , {ClosingPriceType.Lastest,ClosePositionPriceType.Lastest }
                , {ClosingPriceType.Market,ClosePositionPriceType.Market }
                , {ClosingPriceType.RangedMarket,ClosePositionPriceType.RangedMarket }
                , {ClosingPriceType.UpLimit,ClosePositionPriceType.UpLimit }
            });

        /// <summary>
        /// Converts a six-character hhmmss string to a TimeSpan and back. For example, "093015"
        /// gives 9:30:15 and 9:30:15 gives "093015".
        /// </summary>
        public static IDataConvert<string, TimeSpan> FixedTime { get; } = new DataConvert<string, TimeSpan>(
            (from) =>
            {
                // A null string, or one whose length is not exactly six, yields zero instead of an
                // error. Six characters that are not all digits still make int.Parse throw.
                if ( from == null || from.Length != 6 )
                    return new TimeSpan(0,0,0);

                var hour = int.Parse(from.Substring(0, 2));
                var minute = int.Parse(from.Substring(2, 2));
                var secode = int.Parse(from.Substring(4, 2));

                // The TimeSpan constructor accepts hours above 23, so "250000" gives 1 day 1 hour.
                return new TimeSpan(hour, minute, secode);
            }
            , (to) =>
            {
                var format = "00";
                // Only the hour, minute and second components are written and days are dropped, so
                // 1 day 1 hour becomes "010000".
                return to.Hours.ToString(format) + to.Minutes.ToString(format) + to.Seconds.ToString(format);
            });

        /// <summary>
        /// The enum values are fully qualified because inside this class the simple name
        /// CustomPositionSource refers to this property.
        /// </summary>
        public static IDataConvert<InitPositionSource, CustomPositionSource> CustomPositionSource { get; } = DataConvert.Create(
            new Dictionary<InitPositionSource, CustomPositionSource>()
            {
                {InitPositionSource.FromShares,CyleRix.StrategySettingWizard.Enums.CustomPositionSource.AsInventory}
                ,{InitPositionSource.FromTrade,CyleRix.StrategySettingWizard.Enums.CustomPositionSource.LastExec}
                ,{InitPositionSource.FromDefault,CyleRix.StrategySettingWizard.Enums.CustomPositionSource.Default}
            });

        /// <summary>
        /// With both bool values as keys, every bool has a mapping.
        /// </summary>
        public static IDataConvert<bool, CustomPositionOption> CustomPositionOption { get; } = DataConvert.Create(
            new Dictionary<bool, CustomPositionOption>()
            {
                {false ,StrategySettingWizard.Enums.CustomPositionOption.FixedValue }
                ,{true,StrategySettingWizard.Enums.CustomPositionOption.UpdateWhenDeal }
            });

        #endregion Datas

        #region ConverToOriginType

        public static HashSet<SymbolGroupType> EnabledExecuteWhenAddNewSymbol { get; } = new HashSet<SymbolGroupType>()
        {
           SymbolGroupType.ByPreferred,SymbolGroupType.ByFolder
        };

        /// <summary>
        /// Several group types share SymbolState.SymbolGroup, so this table is many-to-one and can
        /// only be read from group type to state.
        /// </summary>
        private static Dictionary<SymbolGroupType, SymbolState> _symbol = new Dictionary<SymbolGroupType, SymbolState>()
        {
            { SymbolGroupType.ByFolder, SymbolState.File },
            { SymbolGroupType.Filter, SymbolState.FilterStock },
            { SymbolGroupType.Inventory, SymbolState.Inventory },
            { SymbolGroupType.Symbol, SymbolState.Symbol },
            { SymbolGroupType.ByPreferred, SymbolState.SymbolGroup },
            { SymbolGroupType.ByCategory, SymbolState.SymbolGroup },
            { SymbolGroupType.SINGLE_WARRANT_DEPEND_ON, SymbolState.SymbolGroup },
            { SymbolGroupType.COMBINATION_WARRANT_DEPEND_ON, SymbolState.SymbolGroup },
            { SymbolGroupType.CUSTOM_INDEX_LIST, SymbolState.SymbolGroup },
        };

        public static CyleRix.StrategySettingWizard.Enums.SymbolState ConverSymbol(BrideMex.Common.Enums.SymbolGroupType type)
        {
            // Group types that are absent from _symbol fall back to SymbolState.Symbol instead of
            // throwing.
            if ( _symbol.TryGetValue(type, out var orignalType) )
            {
                return orignalType;
            }

            return CyleRix.StrategySettingWizard.Enums.SymbolState.Symbol;
        }

        #endregion ConverToOriginType

        public const int SecurityDefaultValue = 0;
    }
}
