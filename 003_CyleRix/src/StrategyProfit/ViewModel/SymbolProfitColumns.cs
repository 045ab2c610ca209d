/*
 * Builds the sortable column headers for the per-symbol profit grid and lets the user choose which
 * of them are shown. The constructor creates one SortableTitleManager keyed on SymbolID, then
 * appends nine titles, each paired with a comparer over one ISymbolProfitData value. Titles
 * gathers those same nine objects in display order, and ModifyFieldCommand uses that list for the
 * column-chooser dialog. The command then writes the dialog's answers back to each title's
 * IsVisible flag.
 */
using System.Collections.Generic;
using CyleRix.Properties;
using CyleRix.StrategyProfit.Interface;
using GalaSoft.MvvmLight.Command;
using CyleRix.StrategyProfit.View.Component;
using System.Linq;

namespace CyleRix.StrategyProfit.ViewModel
{
    
    public class SymbolProfitColumns
    {
        private RelayCommand _modifyFieldCommand;
        
        /// <summary>
        /// Created once in the constructor and exposed read-only through Manager, so every title
        /// appended below belongs to this single manager.
        /// </summary>
        private SortableTitleManager<ISymbolProfitData> _manager;
        public SortableTitleManager<ISymbolProfitData> Manager
        {
            get => _manager;
        }
        public ISortableTitle<ISymbolProfitData> SymbolName { get; }
        public ISortableTitle<ISymbolProfitData> StrategyPosition { get; }
        public ISortableTitle<ISymbolProfitData> RealPosition { get; }
        public ISortableTitle<ISymbolProfitData> IntradayProfit { get; }
        public ISortableTitle<ISymbolProfitData> Status { get; }
        public ISortableTitle<ISymbolProfitData> ValidEntructedBid { get; }
        public ISortableTitle<ISymbolProfitData> ValidEntructedAsk { get; }
        public ISortableTitle<ISymbolProfitData> BidDeal { get; }
        public ISortableTitle<ISymbolProfitData> AskDeal { get; }

        /// <summary>
        /// Each read builds a new array, but it always holds the same nine title objects. Its order
        /// (name, positions, profit, status, then entrusted and deal columns) differs from the
        /// order in which the constructor appends them, and it is the order the column chooser
        /// shows.
        /// </summary>
        public IEnumerable<ISortableTitle<ISymbolProfitData>> Titles => new[]
        {
            SymbolName,
            StrategyPosition,
            RealPosition,
            IntradayProfit,
            Status,
            ValidEntructedBid,
            ValidEntructedAsk,
            BidDeal,
            AskDeal,
        };

        /// <summary>
        /// The command is created on first read and reused afterwards.
        /// </summary>
        public RelayCommand ModifyFieldCommand
        {
            get => _modifyFieldCommand = _modifyFieldCommand ?? new RelayCommand(() =>
            {
                var headerNames = Titles.Select(i => i.HeaderName);
                var headerVisibles = Titles.Select(i => i.IsVisible);
                // Names and current visibility are both taken from Titles, so the chooser receives
                // them in one shared order; when it returns false, every IsVisible flag stays as
                // it was.
                if (!ColumnChooserUtility.ChooseColumn(headerNames, out var visiblesState, headerVisibles))
                    return;

                // Zip pairs the returned states with Titles by position and stops at the shorter
                // sequence, so the chooser's result must keep the input order.
                foreach (var (title, visible) in Titles.Zip(visiblesState, (title, visible) => (title, visible)))
                {
                    title.IsVisible = visible;
                }
            });
        }

        public SymbolProfitColumns()
        {
            // This comparer is used twice: as the manager's own comparer and as the SymbolName
            // column's comparer, so that column orders rows by SymbolID rather than by the
            // displayed name.
            var idComparer = Comparer<ISymbolProfitData>.Create(
                (l, r) => l.SymbolID.CompareTo(r.SymbolID));
            _manager = new SortableTitleManager<ISymbolProfitData>(idComparer);
            // The first argument of each Append call is a key string, the second a localized
            // header from Resources, and the third the comparer for that column.
            SymbolName = _manager.Append
            (
                "SymbolName",
                Resources.Symbol, 
                idComparer
            );
            
            ValidEntructedBid = _manager.Append
            (
                "ValidEntructedBid",
                Resources.ValidEntructedBid,
                Comparer<ISymbolProfitData>.Create((l, r) => l.ValidEntructedBid.CompareTo(r.ValidEntructedBid))
            );
            
            ValidEntructedAsk = _manager.Append
            (
                "ValidEntructedAsk",
                Resources.ValidEntructedAsk,
                Comparer<ISymbolProfitData>.Create((l, r) => l.ValidEntructedAsk.CompareTo(r.ValidEntructedAsk))
            );

            BidDeal = _manager.Append
            (
                "BidDeal",
                Resources.BidDeal,
                Comparer<ISymbolProfitData>.Create((l, r) => l.BidDeal.CompareTo(r.BidDeal))
            );
            AskDeal = _manager.Append
            (
                "AskDeal",
                Resources.AskDeal,
                Comparer<ISymbolProfitData>.Create((l, r) => l.AskDeal.CompareTo(r.AskDeal))
            );
            // The StrategyPosition column is titled with Resources.TargetPosition, and
            // IntradayProfit below uses Resources.Profit.
            StrategyPosition = _manager.Append
            (
                "StrategyPosition",
                Resources.TargetPosition,
                Comparer<ISymbolProfitData>.Create((l, r) => l.StrategyPosition.CompareTo(r.StrategyPosition))
            );
            
            RealPosition = _manager.Append
            (
                "RealPosition",
                Resources.RealPosition,
                Comparer<ISymbolProfitData>.Create((l, r) => l.RealPosition.CompareTo(r.RealPosition))
            );
            IntradayProfit = _manager.Append
            (
                "IntradayProfit",
                Resources.Profit,
                Comparer<ISymbolProfitData>.Create((l, r) => l.IntradayProfit.CompareTo(r.IntradayProfit))
            );
            Status = _manager.Append
            (
                "Status",
                Resources.Status,
                Comparer<ISymbolProfitData>.Create((l, r) => l.Status.CompareTo(r.Status))
            );
        }
    }
}
