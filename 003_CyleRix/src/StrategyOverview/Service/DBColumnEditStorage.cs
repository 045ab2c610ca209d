/*
 * Stores the strategy-overview column settings under the user's data path and supplies the
 * built-in default column set. Each setting is a StrategyOverviewFieldSetting record whose primary
 * key is its description text, so that text identifies a column in storage as well as in
 * ColumnEditService's type map. TryLoad applies a version fix before reading, and it reports false
 * when nothing is stored, which makes the caller fall back to GetDefault. Save writes the records
 * as given.
 */
using System.Collections.Generic;
using System.Linq;
using BrideMex.Common.Attributes;
using BrideMex.Utilities.Storage;
using CyleRix.Components;
using CyleRix.StrategyOverview.Common;
using BrideMex;

namespace CyleRix.StrategyOverview.Service
{
    class StrategyOverviewFieldSetting : IColumnSetting
    {
        [StoragePrimaryKey]
        public string Description { get; set; }
        public bool IsChecked { get; set; }
        public bool IsEnabled { get; set; }
        public int OrderIndex { get; set; }
        /// <summary>
        /// New records are visible in the popup unless set otherwise.
        /// </summary>
        public bool IsVisibleInPopup { get; set; } = true;
    }
    public class DBColumnEditStorage : IColumnEditStorage
    {
        public DBColumnEditStorage()
        {
            _itemStorage = new StrategyDataStorage<StrategyOverviewFieldSetting>(BrideMexMgr.Instance.UserConfig.UserDataPath);
            _versionStorage = new VersionInfoReader(BrideMexMgr.Instance.UserConfig.UserDataPath);
        }
        public IList<IColumnSetting> GetDefault()
        {
            // Thirteen columns in display order, with OrderIndex equal to the array position, so
            // "損益" gets 5. The first three have IsEnabled false, the last four start unchecked,
            // and only the empty-text select column is hidden from the popup.
            return new[]
            {
                (Description: @"", IsEnabled: false, IsChecked : true, IsVisibleInPopup:false),
                (Description: @"動作", IsEnabled: false, IsChecked : true, IsVisibleInPopup:true),
                (Description: @"策略名稱", IsEnabled: false, IsChecked : true , IsVisibleInPopup:true),
                (Description: @"目標部位", IsEnabled: true, IsChecked : true, IsVisibleInPopup:true),
                (Description: @"實際部位", IsEnabled: true, IsChecked : true, IsVisibleInPopup:true),
                (Description: @"損益", IsEnabled: true, IsChecked : true, IsVisibleInPopup:true),
                (Description: @"狀態", IsEnabled: true, IsChecked : true, IsVisibleInPopup:true),
                (Description: @"帳號", IsEnabled: true, IsChecked : true, IsVisibleInPopup:true),
                (Description: @"策略排程", IsEnabled: true, IsChecked : true, IsVisibleInPopup:true),
                (Description: @"目標部位(多)", IsEnabled: true, IsChecked : false, IsVisibleInPopup:true),
                (Description: @"目標部位(空)", IsEnabled: true, IsChecked : false, IsVisibleInPopup:true),
                (Description: @"實際部位(多)", IsEnabled: true, IsChecked : false, IsVisibleInPopup:true),
                (Description: @"實際部位(空)", IsEnabled: true, IsChecked : false, IsVisibleInPopup:true),
            }.Select((e, i) => new StrategyOverviewFieldSetting()
            {
                Description = e.Description,
                IsChecked = e.IsChecked,
                IsEnabled = e.IsEnabled,
                OrderIndex = i,
                IsVisibleInPopup = e.IsVisibleInPopup
            }).ToArray<IColumnSetting>();
        }

        public void Save(IList<IColumnSetting> toSave)
        {
            // Copies the interface values into the concrete record type the storage is built for,
            // keeping each caller's OrderIndex.
            var mapped = toSave.Select(i => From(i));
            _itemStorage.SaveRange(mapped.ToArray());
        }

        public bool TryLoad(out IList<IColumnSetting> val)
        {
            // 必須在客戶讀檔前修正版本
            FieldColumnVersionFix.FixStrategyOverViewVersion(_versionStorage);
            // ToArray never yields null, so the result is simply whether any row was read. An
            // empty store gives false, and val is still set to the empty array.
            var readValue = _itemStorage.Load().ToArray();
            var result = readValue?.Any() == true;
            val = readValue;
            return result;
        }

        private static StrategyOverviewFieldSetting From(IColumnSetting i)
            => new StrategyOverviewFieldSetting()
            {
                Description = i.Description,
                IsChecked = i.IsChecked,
                IsEnabled = i.IsEnabled,
                OrderIndex = i.OrderIndex,
                IsVisibleInPopup = i.IsVisibleInPopup
            };

        private StrategyDataStorage<StrategyOverviewFieldSetting> _itemStorage;
        private VersionInfoReader _versionStorage;
    }
}
