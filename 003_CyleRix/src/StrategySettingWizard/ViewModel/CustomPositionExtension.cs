/*
 * Merges a user's custom position rows into an inventory list keyed by SymbolID. It logs custom
 * IDs that occur more than once, and the result keeps the inventory's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategySettingWizard.ViewModel
{
    internal static class CustomPositionExtension
    {
        /// <summary>
        /// Example: custom rows A, A, B with inventory rows B, C log "A(2次)". With
        /// takeInventoryIfNotFound true the result is custom B, then the Clone() of C; with false
        /// it is only custom B. Custom rows whose ID is absent from the inventory are always
        /// dropped.
        /// </summary>
        public static IList<ICustomPositionRowData> FilterByInventory(
            this IEnumerable<ICustomPositionRowData> customPosition,
            IEnumerable<ICustomPositionRowData> inventory,
            bool takeInventoryIfNotFound,
            Action<String> messageLogger = null)
        {
            var ids = customPosition.GroupBy((i) => i.SymbolID).ToArray();
            Tuple<String, int>[] duplicateIDs = ids.Where((i) => i.Count() > 1).Select((i) => Tuple.Create(i.Key, i.Count())).ToArray();
            if (duplicateIDs.Any())
            {
                IEnumerable<String> mSGs = duplicateIDs.Select((i) => $"{i.Item1}({i.Item2}次)");
                
                String message = String.Join(", ", mSGs);

                messageLogger?.Invoke("自訂部位ID重複: " + message);
            }
            // Only the first row of each duplicated ID is used from here on.
            Dictionary<String, ICustomPositionRowData> customPositionDictionary = ids.ToDictionary((i) => i.Key, (i) => i.First());

            return
                inventory.Select((i) => i.Clone())
                    .ToArray()
                    .Select(
                        (inv) =>
                        {
                            var id = inv.SymbolID;
                            ICustomPositionRowData customRow;
                            if (customPositionDictionary.TryGetValue(id, out customRow))
                            {
                                // The custom row itself is returned, not the result of Clone(), so
                                // the output shares that object with the input.
                                return customRow;
                            }
                            else if (takeInventoryIfNotFound)
                            {
                                return inv;
                            }
                            else
                            {
                                // Null marks the rows that the Where below removes.
                                return (ICustomPositionRowData)null;
                            }
                        })
                    .Where((i) => i != null)
                    .Select((i) => i)
                    .ToArray();
        }
    }
}
