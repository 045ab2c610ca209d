/*
 * Renames stored column descriptions from an old label to a new one, once per user data folder,
 * using version numbers kept by VersionInfoReader. Each public Fix method reads a version string
 * under its key and parses it. It then runs each numbered update step whose number is above that
 * version and collects the success flag of each step. The matching private Update method loads
 * every row from a StrategyDataStorage over the user data path and issues where-clause updates on
 * the Description column. The new version is written back only when no step reported false, so a
 * failed step is tried again on the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex;
using BrideMex.Common.Enums;
using BrideMex.Utilities.Storage;
using CyleRix.StrategyOverview.Service;
using CyleRix.StrategyProfit.Service;

namespace CyleRix.Components
{
    public class FieldColumnVersionFix
    {
        /// <summary>
        /// Target versions: a stored version below this value triggers the steps not yet applied,
        /// and after success this value is what gets stored.
        /// </summary>
        private static int _currentSymbolProfitVersion = 1;
        private static int _currentStrategyOverViewVersion = 1;

        public static void FixSymbolProfitVersion(VersionInfoReader versionStorage)
        {
            var version = string.Empty;
            versionStorage.Get(VersionInfoKey.Interactive_FieldVersion, out version);
            int currentVersion = -1;
            // TryParse overwrites the -1 with 0 when the text doesn't parse, so an absent or empty
            // stored version counts as version 0 and step 1 runs. A stored "1" skips everything,
            // and a stored "-2" fails the >= 0 check and also skips.
            int.TryParse(version, out currentVersion);
            if (currentVersion < _currentSymbolProfitVersion && currentVersion >= 0)
            {
                var itemStorage = new StrategyDataStorage<SymbolProfitFieldSetting>(BrideMexMgr.Instance.UserConfig.UserDataPath);
               
                List<bool> isSuccessList = new List<bool>();

                if (currentVersion < 1)
                {
                    // 將[策略部位]描述修改為[目標部位]
                    var result = UpdateSymbolProfitVersion1(itemStorage);
                    isSuccessList.Add(result);
                }

                if (isSuccessList.Contains(false))
                {
                    // Returning here leaves the stored version as it was, so the whole fix runs
                    // again at the next call.
                    return;
                }

                // The new version is written through a fresh reader on the user data path, not
                // through the instance passed in.
                var newVersionStorage = new VersionInfoReader(BrideMexMgr.Instance.UserConfig.UserDataPath);
                newVersionStorage.Update(VersionInfoKey.Interactive_FieldVersion, _currentSymbolProfitVersion.ToString());
            }
        }

        public static void FixStrategyOverViewVersion(VersionInfoReader versionStorage)
        {
            var version = string.Empty;
            // This method reads the SymbolProfitVersion key, and the write below uses the same
            // key, so its progress is tracked apart from Interactive_FieldVersion above.
            versionStorage.Get(VersionInfoKey.SymbolProfitVersion, out version);
            int currentVersion = -1;
            int.TryParse(version, out currentVersion);
            if (currentVersion < _currentStrategyOverViewVersion && currentVersion >= 0)
            {
                var itemStorage = new StrategyDataStorage<StrategyOverviewFieldSetting>(BrideMexMgr.Instance.UserConfig.UserDataPath);
                List<bool> isSuccessList = new List<bool>();

                if (currentVersion < 1)
                {
                    // 將[策略部位]修改為[目標部位], [策略部位(多)]修改為[目標部位(多)], [策略部位(空)]修改為[目標部位(空)]
                    var result = UpdateStrategyOverViewVersion1(itemStorage);
                    isSuccessList.Add(result);
                }

                if (isSuccessList.Contains(false))
                {
                    return;
                }

                var newVersionStorage = new VersionInfoReader(BrideMexMgr.Instance.UserConfig.UserDataPath);
                newVersionStorage.Update(VersionInfoKey.SymbolProfitVersion, _currentStrategyOverViewVersion.ToString());
            }
        }


        private static bool UpdateSymbolProfitVersion1(StrategyDataStorage<SymbolProfitFieldSetting> itemStorage)
        {
            // The result stays false when no loaded row has the old description, which makes the
            // caller skip the version write. At the first match, one Update is issued whose where
            // clause selects the old description, and then the loop stops. The return value of
            // that Update becomes the result.
            bool result = false;
            var datas = itemStorage.Load().ToArray();
            foreach (var data in datas)
            {
                if (data.Description == "策略部位")
                {
                    string[] columnNames = { "Description" };
                    string[] columnValues = { "目標部位" };
                    string[] whereColumnNames = { "Description" };
                    string[] whereColumnValues = { "策略部位" };
                    result = itemStorage.Update("SymbolProfitFieldSetting", columnNames, columnValues, whereColumnNames, whereColumnValues);
                    break;
                }
            }
            return result;
        }

        private static bool UpdateStrategyOverViewVersion1(StrategyDataStorage<StrategyOverviewFieldSetting> itemStorage)
        {
            // Every row carrying one of the three old labels gets its own Update call, and the
            // return value of Update is ignored. The result becomes true once any row matched.
            // With no match it stays false and the caller keeps the old version.
            bool result = false;
            var datas = itemStorage.Load().ToArray();
            foreach (var data in datas)
            {
                if (data.Description == "策略部位")
                {
                    string[] columnNames = { "Description" };
                    string[] columnValues = { "目標部位" };
                    string[] whereColumnNames = { "Description" };
                    string[] whereColumnValues = { "策略部位" };
                    itemStorage.Update("StrategyOverviewFieldSetting", columnNames, columnValues, whereColumnNames, whereColumnValues);
                    result = true;
                }
                else if (data.Description == "策略部位(多)")
                {
                    string[] columnNames = { "Description" };
                    string[] columnValues = { "目標部位(多)" };
                    string[] whereColumnNames = { "Description" };
                    string[] whereColumnValues = { "策略部位(多)" };
                    itemStorage.Update("StrategyOverviewFieldSetting", columnNames, columnValues, whereColumnNames, whereColumnValues);
                    result = true;
                }
                else if (data.Description == "策略部位(空)")
                {
                    string[] columnNames = { "Description" };
                    string[] columnValues = { "目標部位(空)" };
                    string[] whereColumnNames = { "Description" };
                    string[] whereColumnValues = { "策略部位(空)" };
                    itemStorage.Update("StrategyOverviewFieldSetting", columnNames, columnValues, whereColumnNames, whereColumnValues);
                    result = true;
                }
            }
            return result;
        }
    }
}
