/*
 * Keeps the displayed profit and position figures of one strategy current. The constructor
 * subscribes to the service's profit-change and profit-clear events; SetStrategyID picks the
 * strategy, applies its current figures at once and starts a fresh producer-consumer queue.
 * Matching profit changes are queued, and each is handed to Update, which runs UpdateSync on the
 * UI dispatcher to read positions from the service and set the bound properties. A matching clear
 * replaces the queue and zeroes everything.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Threading.Tasks;
using CyleRix.StrategyProfit.Utility;
using CyleRix.StrategySettingWizard.Interface;
using JalriLia;
namespace CyleRix.StrategySettingWizard.ViewModel
{
    public class TradeMonitoringViewModel : ViewModelBase
    {
        private IPreviewSettingPagesService _service;
        private string _strategyID;
        /// <summary>
        /// Its IsUp = true holds only until the constructor's ResetUIData, which sets it false
        /// because 0 is not greater than 0.
        /// </summary>
        public ValueWithUpDown DayProfit { get; } = new ValueWithUpDown()
        {
            IsUp = true,
            Value = 0,
        };
        public ValueWithUpDown StrategyProfit { get; } = new ValueWithUpDown()
        {
            IsUp = false,
            Value = 0,
        };
        ProducerConsumerUtility<ProfitUpdate> _profitPCUtility;
        /// <summary>
        /// One queued event: the strategy ID plus both profit figures as reported by the service.
        /// </summary>
        private class ProfitUpdate
        {
            public string ID { get; set; }
            public decimal TotalProfit { get; set; }
            public decimal DayProfit { get; set; }

        }
        double _positionAmountsLong;
        public double PositionAmountsLong
        {
            get
            {
                return _positionAmountsLong;
            }
            set
            {
                Set(ref _positionAmountsLong, value);
            }
        }
        double _positionAmountsShort;
        public double PositionAmountsShort
        {
            get
            {
                return _positionAmountsShort;
            }
            set
            {
                Set(ref _positionAmountsShort, value);
            }
        }
        double _positionGoodsLong;
        public double PositionGoodsLong
        {
            get
            {
                return _positionGoodsLong;
            }
            set
            {
                Set(ref _positionGoodsLong, value);
            }
        }
        double _positionGoodsShort;
        public double PositionGoodsShort
        {
            get
            {
                return _positionGoodsShort;
            }
            set
            {
                Set(ref _positionGoodsShort, value);
            }
        }
        public TradeMonitoringViewModel(IPreviewSettingPagesService service)
        {
            _service = service;
            service.StrategyProfitChangeEvent += ChangeProfit;
            service.StrategyProfitClearEvent += ClearProfit;
            ResetUIData();
        }
        private void ValueConvert(ValueWithUpDown dataStructure, decimal value)
        {
            // IsUp is true only for strictly positive values: 12.5m gives true and 12.5, while 0
            // or -3m gives false.
            dataStructure.IsUp = value > 0;
            // Converting decimal to double may round values with many significant digits.
            dataStructure.Value = Convert.ToDouble(value);
        }
        void ResetUIData()
        {
            ValueConvert(StrategyProfit, 0);
            ValueConvert(DayProfit, 0);
            PositionAmountsLong = 0;
            PositionAmountsShort = 0;
            PositionGoodsLong = 0;
            PositionGoodsShort = 0;
        }
        private void UpdateSync(ProfitUpdate update)
        {
            // Profits come from the update itself, but positions are fetched from the service for
            // the same ID at the moment this runs.
            var news = _service.UpdatePositionValue(update.ID);
            ValueConvert(StrategyProfit, update.TotalProfit);
            ValueConvert(DayProfit, update.DayProfit);
            PositionAmountsLong = news.PositionAmountsLong;
            PositionAmountsShort = news.PositionAmountsShort;
            PositionGoodsLong = news.PositionGoodsLong;
            PositionGoodsShort = news.PositionGoodsShort;
        }
        private async Task Update(ProfitUpdate update)
        {
            // Returns a task that finishes once UpdateSync has run on the UI thread, where the
            // bound properties are changed.
            await DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
            {
                UpdateSync(update);
            });
        }
        private void ClearProfit(string strategyID)
        {
            // Events for any other strategy are ignored, as in ChangeProfit.
            if (_strategyID != strategyID)
            {
                return;
            }
            // The old queue is disposed before a new one is made, so this instance holds only one
            // queue reference at a time.
            _profitPCUtility?.Dispose();
            _profitPCUtility = new ProducerConsumerUtility<ProfitUpdate>(Update);
            ResetUIData();
        }
        private void ChangeProfit(string strategyID, decimal totalProfit, decimal dayProfit)
        {
            if (_strategyID != strategyID)
            {
                return;
            }
            // Only queues the update; the queue must already exist, which SetStrategyID or a
            // matching clear provides.
            _profitPCUtility.Produce(new ProfitUpdate
            {
                ID = strategyID,
                DayProfit = dayProfit,
                TotalProfit = totalProfit,
            });
        }
        public void SetStrategyID(string id)
        {
            _strategyID = id;
            // Initial figures are read and applied directly on the calling thread, bypassing the
            // queue.
            _service.UpdateTradeMonitoring(id, out decimal dayProfit, out decimal totalProfit);
            UpdateSync(new ProfitUpdate()
            {
                DayProfit = dayProfit,
                TotalProfit = totalProfit,
                ID = id,
            });
            // A new queue replaces any one tied to the previous strategy.
            _profitPCUtility?.Dispose();
            _profitPCUtility = new ProducerConsumerUtility<ProfitUpdate>(Update);
        }
    }
    /// <summary>
    /// Pairs a number with its direction; MvvmLight's Set raises PropertyChanged only when the
    /// stored value actually changes.
    /// </summary>
    public class ValueWithUpDown : GalaSoft.MvvmLight.ObservableObject
    {
        bool _isUp;
        double _value;
        public bool IsUp
        {
            get
            {
                return _isUp;
            }
            set
            {
                Set(ref _isUp, value);
            }
        }
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                Set(ref _value, value);
            }
        }
    }
}
