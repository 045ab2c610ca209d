/*
 * Holds custom-position data exchanged between the program and the picker: per-symbol rows of
 * positions and prices, an argument bundle with lists and execution options, and a result carrying
 * rows with a time. The extension methods copy rows field by field and compare them. Clone goes
 * through CopyFrom, so the argument bundle can hold rows that are separate objects from the ones
 * it was built from.
 */
using System;
using System.Collections.Generic;

namespace CyleRix.StrategySettingWizard.Interface
{
    public class CustomPositionResult
    {
        public bool HasValue { get; set; }
        public IList<ICustomPositionRowData> Value { get; set; }
        public DateTime Time { get; set; }
    }

    public class CustomPositionRowData : ICustomPositionRowData
    {
        public string SymbolName{ get; set; }
        public string SymbolID { get; set; }
        public int? Position { get; set; }
        public double? Price { get; set; }
        public int? AccountPosition { get; set; }
        public double? AccountPrice { get; set; }
        public bool FromLastExecution { get; set; }
        public string CreatePositionTime { get; set; }
    }

    /// <summary>
    /// 程序与picker通讯信息体。
    /// 信息体要有自己的数据，而不是picker的引用，因为停止策略不管自定义持仓的回报。
    /// </summary>
    public class CustomPositionArgs
    {
        /// <summary>
        /// Starts as an empty array so readers can enumerate it without a null check; because
        /// arrays are fixed size, adding through this IList throws until a resizable list is
        /// assigned.
        /// </summary>
        public IList<ICustomPositionRowData> CustomPositions { get; set; } = new ICustomPositionRowData[0];
        public StrategySettingWizard.Enums.CustomPositionSource Source { get; set; }
        public StrategySettingWizard.Enums.CustomPositionOption Option { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Unlike CustomPositions, this list has no default and starts as null.
        /// </summary>
        public IList<ICustomPositionRowData> PositionsAsInventory { get; set; }
        public bool IsAutoExecuteSymbolHasPosition { get; set; }
        public bool IsAutoExecuteSymbolHasPosition_AccountHolding { get; set; }
        public bool IsAutoExecuteWhilePositionChange { get; set; }
        public DateTime LastInventoryUpdateTime { get; set; }
    }

    public static class Extension
    {
        /// <summary>
        /// Always returns a concrete CustomPositionRowData whatever T is, filled by CopyFrom with
        /// all eight properties.
        /// </summary>
        public static CustomPositionRowData Clone<T>(this T from) where T : ICustomPositionRowData
        {
            return new CustomPositionRowData().CopyFrom(from);
        }

        /// <summary>
        /// Overwrites every property of the target with the source's value and returns the target,
        /// so a call can be chained, as Clone does.
        /// </summary>
        public static T CopyFrom<T>(this T to, ICustomPositionRowData from) where T : ICustomPositionRowData
        {
            to.SymbolID = from.SymbolID;
            to.Position = from.Position;
            to.Price = from.Price;
            to.AccountPosition = from.AccountPosition;
            to.AccountPrice = from.AccountPrice;
            to.FromLastExecution = from.FromLastExecution;
            to.CreatePositionTime = from.CreatePositionTime;
            to.SymbolName = from.SymbolName;
            return to;
        }

        /// <summary>
        /// Only Position and Price are compared; lifted nullable equality treats two nulls as equal
        /// and null versus 0 as different, so Position 5 on both with Price null versus 10.0
        /// returns true. Changes to other properties do not count as modified.
        /// </summary>
        public static bool IsModified<T>(this T lhs, T rhs) where T : ICustomPositionRowData
        {
            return !(lhs.Position == rhs.Position && lhs.Price == rhs.Price);
        }
    }
}
