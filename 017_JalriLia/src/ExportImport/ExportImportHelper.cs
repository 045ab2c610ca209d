/*
 * Writes strategies and their tree-view nodes into one storage file and reads both back, blanking
 * the account identifiers in each direction. Export replaces the node records only after the
 * strategy DTOs have saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrideMex.Common;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Utilities.Storage;
using JalriLia.DataTransferObject;

namespace JalriLia.ExportImport
{
    internal static class ExportImportHelper
    {
        public static bool Export(List<XSTradeStrategy> strategies, List<StrategyTreeItemSource> nodes, string filepath)
        {
            var dest_storage = new StrategyDataStorage<XSTradeStrategyDTO>(filepath);
            // Existing DTO records are removed first, so the file holds only this export's
            // strategies.
            dest_storage.DeleteAll();
            // Select is lazy, so the account fields are blanked only when SaveRange enumerates the
            // sequence.
            var converted_strategies = XSTradeStrategyDTOConverter.Convert(strategies).Select(o => {
                o.AccountID = string.Empty;
                o.TSID = string.Empty;
                o.UID = string.Empty;

                return o;
            });
            // If the strategies fail to save, the node records are left untouched and false is
            // returned.
            if (dest_storage.SaveRange(converted_strategies))
            {
                StrategyDataStorage<StrategyTreeItemSource> treeItemSourceStorage = new StrategyDataStorage<StrategyTreeItemSource>(filepath);
                treeItemSourceStorage.DeleteAll();
                return treeItemSourceStorage.SaveRange(nodes);
            }
            return false;
        }

        public static bool Import(out List<XSTradeStrategy> strategies, out List<StrategyTreeItemSource> nodes, string filepath)
        {
            strategies = new List<XSTradeStrategy>();
            nodes = new List<StrategyTreeItemSource>();
            // A missing file returns false, and both out lists have already been set to empty
            // lists rather than null.
            if (!File.Exists(filepath))
                return false;

            var sourceStorage = new StrategyDataStorage<XSTradeStrategyDTO>(filepath);
            var treeItemSourceStorage = new StrategyDataStorage<StrategyTreeItemSource>(filepath);
            strategies = XSTradeStrategyDTOConverter.Convert(sourceStorage.Load()).Select(o => {
                o.TradeParameter.Account.AccountID = string.Empty;
                o.TradeParameter.Account.TSID = string.Empty;
                o.TradeParameter.Account.UID = string.Empty;

                return o; }).ToList();
            nodes = treeItemSourceStorage.Load().ToList();

            return true;
        }
    }
}
