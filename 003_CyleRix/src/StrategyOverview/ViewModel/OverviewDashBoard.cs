/*
 * Holds the dashboard's aggregate figures as bindable properties. Every setter goes through
 * MvvmLight's Set, which stores the value and raises PropertyChanged under the property's own name
 * only when the value actually changes. Assigning an equal value therefore triggers no refresh.
 * Position, count and rate figures are int, while the three amounts are long.
 */
using BrideMex.Utilities.MVVM;
using CyleRix.StrategyOverview.Common;

namespace CyleRix.StrategyOverview.ViewModel
{
    class OverviewDashBoard : GalaSoft.MvvmLight.ViewModelBase, IOverviewDashBoard, IOverviewDashBoardMutable
    {
        int _profit;
        int _longPosition;
        int _roi;
        int _averageROI;
        int _maxStrategyProfitRate;
        int _maxStrategyLossRate;
        int _filledPosition;
        int _executingCount;
        int _shortPosition;
        int _shortFilledPosition;
        /// <summary>
        /// Backing fields for LongAmount and ShortAmount. Change notifications carry the property
        /// names, not these field names.
        /// </summary>
        long _longProfit;
        long _shortProfit;
        int _netPosition;
        long _netprofit;

        public int Profit
        {
            get => _profit;
            set { Set(ref _profit, value); }
        }

        public int ROI
        {
            get => _roi;
            set { Set(ref _roi, value); }
        }

        public int AverageROI
        {
            get => _averageROI;
            set { Set(ref _averageROI, value); }
        }

        public int MaxStrategyProfitRate
        {
            get => _maxStrategyProfitRate;
            set { Set(ref _maxStrategyProfitRate, value); }
        }

        public int MaxStrategyLossRate
        {
            get => _maxStrategyLossRate;
            set { Set(ref _maxStrategyLossRate, value); }
        }

        public int ExecutingCount
        {
            get => _executingCount;
            set { Set(ref _executingCount, value); }
        }

        public int LongPosition
        {
            get => _longPosition;
            set { Set(ref _longPosition, value); }
        }
        public int FilledPosition
        {
            get => _filledPosition;
            set { Set(ref _filledPosition, value); }
        }
        
        public int ShortPosition
        {
            get => _shortPosition;
            set { Set(ref _shortPosition, value); }
        }
        public int ShortFilledPosition
        {
            get => _shortFilledPosition;
            set { Set(ref _shortFilledPosition, value); }
        }

        public long LongAmount
        {
            get => _longProfit;
            set { Set(ref _longProfit, value); }
        }

        public long ShortAmount
        {
            get => _shortProfit;
            set { Set(ref _shortProfit, value); }
        }

        /// <summary>
        /// NetPosition and NetAmount are plain stored values. Nothing in this class computes them
        /// from the long and short figures, so a writer must set them together with those figures.
        /// </summary>
        public int NetPosition
        {
            get => _netPosition;
            set { Set(ref _netPosition, value); }
        }

        public long NetAmount
        {
            get => _netprofit;
            set { Set(ref _netprofit, value); }
        }
    }
}
