/*
 * Stores the symbol profit column settings as SymbolProfitFieldSetting records under the user data
 * path and supplies a built-in default column list. TryLoad runs a version fix against the stored
 * data before each load.
 */
using System.Collections.Generic;
using System.Linq;
using CyleRix.Components;
using CyleRix.StrategyProfit.Interface;
using BrideMex.Utilities.Storage;
using BrideMex.Common.Attributes;

namespace CyleRix.StrategyProfit.Service
{
    internal class SymbolProfitFieldSetting : IColumnSetting
    {
        /// <summary>
        /// The storage key is the column description, so each record is identified by its text.
        /// </summary>
        [StoragePrimaryKey]
        public string Description { get; set; }
        public bool IsChecked { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsVisibleInPopup { get; set; }
        public int OrderIndex { get; set; }
    }

    public class DBColumnEditStorage : IColumnEditStorage
    {
        StrategyDataStorage<SymbolProfitFieldSetting> _itemStorage;
        VersionInfoReader _versionStorage;

        public DBColumnEditStorage()
        {
            _itemStorage = new StrategyDataStorage<SymbolProfitFieldSetting>(BrideMex.BrideMexMgr.Instance.UserConfig.UserDataPath);
            _versionStorage = new VersionInfoReader(BrideMex.BrideMexMgr.Instance.UserConfig.UserDataPath);
        }

        /// <summary>
        /// In the defaults, the first three rows have IsEnabled false and the rest true. Every row
        /// starts checked. OrderIndex comes from the array position, so the third row gets 2.
        /// </summary>
        public IList<IColumnSetting> GetDefault()
        {
            (string Description, bool Enable, bool IsChecked, bool IsVisibleInPopup)[] rows= new (string Description, bool Enable, bool IsChecked, bool IsVisibleInPopup)[]
            {
                ("",false,true,false),
                ("操作",false,true,true),
                ("商品",false,true,true),
                ("目標部位",true,true,true),
                ("實際部位",true,true,true),
                ("損益",true,true,true),
                ("狀態",true,true,true),
                ("剩餘買進委託",true,true,true),
                ("剩餘賣出委託",true,true,true),
                ("買進成交",true,true,true),
                ("賣出成交",true,true,true),
            };

            return rows.Select((e, i) =>
            {
                (string Description, bool Enable, bool IsChecked, bool IsVisibleInPopup) = e;
                return (IColumnSetting)new SymbolProfitFieldSetting
                {
                    Description = Description,
                    IsChecked = IsChecked,
                    IsEnabled = Enable,
                    IsVisibleInPopup = IsVisibleInPopup,
                    OrderIndex = i
                };
            }).ToArray();
           
        }

        public void Save(IList<IColumnSetting> toSave)
        {
            // Each incoming setting is copied into the concrete type, because the item storage is
            // typed to SymbolProfitFieldSetting.
            SymbolProfitFieldSetting[] arrSetting = toSave.Select(From).ToArray();
            _itemStorage.SaveRange(arrSetting);
        }

        public bool TryLoad(out IList<IColumnSetting> val)
        {
            // Applies the version fix to stored data before reading, on every call.
            FieldColumnVersionFix.FixSymbolProfitVersion(_versionStorage);
            SymbolProfitFieldSetting[] items = _itemStorage.Load().ToArray();
            // An empty store returns false so the caller falls back to defaults. val is still
            // assigned the empty array.
            bool hasValue = items != null && items.Any();
            val = items;
            return hasValue;
        }

        /// <summary>
        /// Copies all five fields, keeping the caller's OrderIndex unchanged.
        /// </summary>
        private static SymbolProfitFieldSetting From(IColumnSetting i)
        {
            return new SymbolProfitFieldSetting
            {
                Description = i.Description,
                IsChecked = i.IsChecked,
                IsEnabled = i.IsEnabled,
                IsVisibleInPopup = i.IsVisibleInPopup,
                OrderIndex = i.OrderIndex
            };
        }
    }
}
