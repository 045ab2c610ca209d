/*
 * Tracks profit and loss for one symbol from a stream of deal details. Deals are added to
 * SectionDetails through AddDealDetail. A Calculate method then folds the C-section deals into the
 * running _holdingCount and _holdingCost accumulators and recomputes SectionCProfit (or
 * TotalProfit) against the current price, using the lot size, initial position and history taken
 * from ProfitData. ReCalculateProfit picks the fee variant and then clears SectionDetails, so each
 * later call adds only newer deals. ProfitData must be set before any calculation or HasPosition
 * call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex.Common.BianryDataFormat;

namespace BrideMex.Common.XSTradeProfit
{
    public class SymbolProfit
    {
        /// <summary>
        /// 總損益
        /// </summary>
        public decimal TotalProfit { get; set; }

        /// <summary>
        /// 當沖損益
        /// </summary>
        public decimal SectionCProfit { get; set; }

        /// <summary>
        /// 所有成交筆數總合
        /// </summary>
        private decimal _totalDealCount { get; set; }

        /// <summary>
        /// 總成本
        /// </summary>
        private decimal _totalCoast { get; set; }

        /// <summary>
        /// 當沖持有成交筆數
        /// </summary>
        private decimal _holdingCount { get; set; }

        /// <summary>
        /// 當沖總成本
        /// </summary>
        private decimal _holdingCost { get; set; }

        /// <summary>
        /// 是否已訂閱商品
        /// </summary>
        [JsonIgnore]
        public bool SubscribDone { get; set; }

        /// <summary>
        /// 是否使用初始部位的費用，若為true，當沖區間計算費用不扣除初始部位的費用
        /// 若為false， 當沖區間計算費用則扣除初始部位的費用
        /// </summary>
        [JsonIgnore]
        public bool UseInitPosition { get; set; }

        /// <summary>
        /// Source of LotMultiplier, InitPosition, InitPositionPrice, InitPositionFee and
        /// HistoryProfit for the calculations. The parameterless constructor leaves it null.
        /// </summary>
        [JsonIgnore]
        public SymbolProfitData ProfitData { get; set; }

        public SymbolExecStateEnum State { get; set; } = SymbolExecStateEnum.Stop;

        /// <summary>
        /// Starts at int.MinValue and is replaced by the price passed to ReCalculateProfit once
        /// that method runs on a stopped symbol.
        /// </summary>
        public decimal PrePrice { get; set; } = int.MinValue;

        /// <summary>
        /// Pending deals, serialized as Details. The calculations read them and ReCalculateProfit
        /// clears them afterward, so the accumulators become the only record of earlier deals.
        /// </summary>
        [JsonProperty("Details")]
        public List<DealDetail> SectionDetails { get; set; } = new List<DealDetail>();

        public SymbolProfit(SymbolProfitData profitData)
        {
            this.ProfitData = profitData;
        }

        public SymbolProfit()
        {
        }

        /// <summary>
        /// True when a C-section count has built up, deals are pending, or ProfitData has a nonzero
        /// initial position. _holdingCount is a net signed quantity, so an equal buy and sell leave
        /// it at 0.
        /// </summary>
        public bool HasPosition()
        {
            return _holdingCount != 0 || SectionDetails.Count != 0 || (this.ProfitData.InitPosition != 0);
        }

        /// <summary>
        /// Copies values from ProfitData by name. For each writable public property here, the
        /// public field of the same name on SymbolProfitData is read and converted to the property
        /// type with Convert.ChangeType. Properties without a matching field are skipped, and a
        /// value that cannot be converted throws. The private accumulator properties are never
        /// visited, because GetProperties returns only public ones.
        /// </summary>
        public void CopyValuefromSymbolProfitData()
        {
            var properties = this.GetType().GetProperties();

            foreach (var item in properties)
            {
                if (item == null)
                {
                    continue;
                }

                if (!item.CanWrite)
                {
                    continue;
                }

                var field = typeof(SymbolProfitData).GetField(item.Name);
                if (field == null)
                {
                    continue;
                }
                var copyValue = field.GetValue(this.ProfitData);

                item.SetValue(this, Convert.ChangeType(copyValue, item.PropertyType));
            }
        }

        /// <summary>
        /// 重新計算損益
        /// 執行面由stop->start 重新計算，將暫停執行的損益補資料到資料集
        /// 損益數值會根據前一筆價格,目前最新成交價格，最新價格 做重新計算
        /// </summary>
        /// <param name="currentPrice">當前價格</param>
        public void ReCalculateProfit(decimal currentPrice, FeeType feeType, decimal fee)
        {
            // While the symbol is not stopped, nothing is recomputed. Pending deals are simply
            // discarded, so they never reach the accumulators.
            if (this.State != SymbolExecStateEnum.Stop)
            {
                this.SectionDetails.Clear();
                return;
            }

            // The fee is given in percent, so 0.1425 becomes a rate of 0.001425. Passing digit 0
            // rounds each fee to whole units.
            if (feeType == FeeType.PercentFee)
            {
                this.CalculateSectionCProfit_PercentFee(currentPrice, fee / 100, 0);
            }
            else if (feeType == FeeType.PriceFee)
            {
                this.CalculateSectionCProfit_FixFee(currentPrice, fee);
            }
            else
            {
                this.CalculateSectionCProfit(currentPrice);
            }

            // Clearing after the fold keeps the next call from adding the same deals to
            // _holdingCount and _holdingCost a second time.
            this.SectionDetails.Clear();
            this.PrePrice = currentPrice;
        }

        /// <summary>
        /// Fixed fee per lot: fee times |Qty| is added to cost without LotMultiplier. The fee is
        /// then charged on the absolute initial position and again on the absolute net position
        /// left open.
        /// </summary>
        internal decimal CalculateTotalProfit_FixFee(decimal currentPrice, decimal fee)
        {
            _holdingCount += this.GetCaculateArea(this.SectionDetails).Select(s => s.Qty).Sum();

            _holdingCost += this.ProfitData.LotMultiplier * this.GetCaculateArea(this.SectionDetails).Select(s => s.Price * s.Qty).Sum();
            _holdingCost += this.GetCaculateArea(this.SectionDetails).Select(s => fee * s.Qty * Math.Sign(s.Qty)).Sum();

            TotalProfit = _holdingCount * currentPrice * this.ProfitData.LotMultiplier - _holdingCost;
            TotalProfit += this.ProfitData.InitPosition * (currentPrice - (decimal)this.ProfitData.InitPositionPrice) * this.ProfitData.LotMultiplier;
            TotalProfit -= Math.Abs(this.ProfitData.InitPosition) * fee;
            TotalProfit -= Math.Abs((this.ProfitData.InitPosition + _holdingCount)) * fee;

            return TotalProfit;
        }

        /// <summary>
        /// Percent-fee total where each deal's fee is rounded separately; for example, price 100,
        /// rate 0.001425, Qty -2 and multiplier 1000 give 285. Closing fees are estimated on the
        /// initial position at its own price and on the net open position at currentPrice.
        /// </summary>
        internal decimal CalculateTotalProfit_PercentFee(decimal currentPrice, decimal fee, int digit)
        {
            var detailsCaculateArea = this.SectionDetails.Where(s => s.Sec == Sections.C);

            _holdingCount += detailsCaculateArea.Select(s => s.Qty).Sum();

            _holdingCost += detailsCaculateArea.Select(s => s.Price * s.Qty).Sum() * this.ProfitData.LotMultiplier;
            _holdingCost += detailsCaculateArea.Select(s => Math.Round(s.Price * fee * Math.Abs(s.Qty) * this.ProfitData.LotMultiplier, digit, MidpointRounding.AwayFromZero)).Sum();

            TotalProfit = _holdingCount * currentPrice * this.ProfitData.LotMultiplier - _holdingCost;
            TotalProfit += this.ProfitData.InitPosition * (currentPrice - (decimal)this.ProfitData.InitPositionPrice) * this.ProfitData.LotMultiplier;
            TotalProfit -= Math.Round(this.ProfitData.LotMultiplier * (decimal)this.ProfitData.InitPositionPrice * fee * Math.Abs(this.ProfitData.InitPosition), digit, MidpointRounding.AwayFromZero);
            TotalProfit -= Math.Round(currentPrice * Math.Abs((this.ProfitData.InitPosition + _holdingCount)) * fee * this.ProfitData.LotMultiplier, digit, MidpointRounding.AwayFromZero);

            return TotalProfit;
        }

        /// <summary>
        /// Uses every pending deal regardless of section, with its own pair of accumulators, so it
        /// leaves the C-section counters untouched.
        /// </summary>
        internal decimal CalculateTotalProfit(decimal currentPrice)
        {
            this._totalDealCount += this.SectionDetails.Select(s => s.Qty).Sum();
            this._totalCoast += this.SectionDetails.Select(s => s.Price * s.Qty).Sum();

            TotalProfit = (this._totalDealCount * currentPrice - this._totalCoast) * this.ProfitData.LotMultiplier;
            return TotalProfit;
        }

        /// <summary>
        /// Example: buying 2 at 100 and selling 1 at 110 gives count 1 and cost 90. At price 105
        /// that is 15, and times a multiplier of 1000 it is 15000, with no initial position.
        /// HistoryProfit is added only when UseInitPosition is false.
        /// </summary>
        internal decimal CalculateSectionCProfit(decimal currentPrice)
        {
            var detailsCaculateArea = GetCaculateRealTimeArea(this.SectionDetails); ;

            _holdingCount += detailsCaculateArea.Select(s => s.Qty).Sum();

            _holdingCost += detailsCaculateArea.Select(s => s.Price * s.Qty).Sum();

            SectionCProfit = _holdingCount * currentPrice - _holdingCost;
            SectionCProfit += this.ProfitData.InitPosition * (currentPrice - (decimal)this.ProfitData.InitPositionPrice);
            SectionCProfit *= this.ProfitData.LotMultiplier;

            if (!this.UseInitPosition)
            {
                SectionCProfit += this.ProfitData.HistoryProfit;
            }

            return SectionCProfit;
        }

        /// <summary>
        /// Same fold as CalculateSectionCProfit, but the cost is already in money units (multiplied
        /// by LotMultiplier) and includes rounded per-deal percent fees. The closing fee is
        /// estimated on the net open position including InitPosition. Without UseInitPosition,
        /// history profit is added and the rounded initial-position fee is removed.
        /// </summary>
        internal decimal CalculateSectionCProfit_PercentFee(decimal currentPrice, decimal fee, int digit)
        {
            var detailsCaculateArea = GetCaculateRealTimeArea(this.SectionDetails); ;

            _holdingCount += detailsCaculateArea.Select(s => s.Qty).Sum();

            _holdingCost += detailsCaculateArea.Select(s => s.Price * s.Qty).Sum() * this.ProfitData.LotMultiplier;
            _holdingCost += detailsCaculateArea.Select(s => Math.Round(s.Price * fee * Math.Abs(s.Qty) * this.ProfitData.LotMultiplier, digit, MidpointRounding.AwayFromZero)).Sum();

            SectionCProfit = _holdingCount * currentPrice * this.ProfitData.LotMultiplier - _holdingCost;
            SectionCProfit += this.ProfitData.InitPosition * (currentPrice - (decimal)this.ProfitData.InitPositionPrice) * this.ProfitData.LotMultiplier;
            SectionCProfit -= Math.Round(currentPrice * Math.Abs((this.ProfitData.InitPosition + _holdingCount)) * fee * this.ProfitData.LotMultiplier, digit, MidpointRounding.AwayFromZero);

            if (!this.UseInitPosition)
            {
                SectionCProfit += this.ProfitData.HistoryProfit;
                SectionCProfit -= Math.Round((decimal)this.ProfitData.InitPositionFee, digit, MidpointRounding.AwayFromZero);
            }

            return SectionCProfit;
        }

        /// <summary>
        /// Fixed-fee variant: each C-section deal adds fee times |Qty| to cost, and one fee per lot
        /// of net open position is subtracted. Without UseInitPosition, the absolute
        /// InitPositionFee is removed and HistoryProfit is added.
        /// </summary>
        internal decimal CalculateSectionCProfit_FixFee(decimal currentPrice, decimal fee)
        {
            var detailsCaculateArea = GetCaculateRealTimeArea(this.SectionDetails); ;

            _holdingCount += detailsCaculateArea.Select(s => s.Qty).Sum();

            _holdingCost += this.ProfitData.LotMultiplier * detailsCaculateArea.Select(s => s.Price * s.Qty).Sum();
            _holdingCost += detailsCaculateArea.Select(s => fee * s.Qty * Math.Sign(s.Qty)).Sum();

            SectionCProfit = _holdingCount * currentPrice * this.ProfitData.LotMultiplier - _holdingCost;
            SectionCProfit += this.ProfitData.InitPosition * (currentPrice - (decimal)this.ProfitData.InitPositionPrice) * this.ProfitData.LotMultiplier;
            SectionCProfit -= Math.Abs((this.ProfitData.InitPosition + _holdingCount)) * fee;

            if (!this.UseInitPosition)
            {
                SectionCProfit -= Math.Abs((decimal)this.ProfitData.InitPositionFee);
                SectionCProfit += this.ProfitData.HistoryProfit;
            }

            return SectionCProfit;
        }

        #region 計算反應區間

        /// <summary>
        /// 取得計算損益的區間 (C區間)
        /// </summary>
        internal IEnumerable<DealDetail> GetCaculateRealTimeArea(List<DealDetail> allList)
        {
            // A lazy filter that reads the list only when enumerated, so each Sum over its result
            // re-scans SectionDetails.
            return allList.Where(s => s.Sec == Sections.C);
        }

        /// <summary>
        /// 取得計算損益的區間 (A、B、C區間)
        /// </summary>
        internal IEnumerable<DealDetail> GetAllCaculateArea(List<DealDetail> allList)
        {
            return allList.Where(s => s.Sec == Sections.A || s.Sec == Sections.B || s.Sec == Sections.C);
        }

        /// <summary>
        /// Returns the same C-only sequence as GetCaculateRealTimeArea.
        /// </summary>
        internal IEnumerable<DealDetail> GetCaculateArea(List<DealDetail> allList)
        {
            return GetCaculateRealTimeArea(allList);
        }
        #endregion

        public void Merge(SymbolProfit other)
        {
        }

        /// <summary>
        /// Appends deals for the next calculation. Nothing happens if SectionDetails is null, while
        /// a null details argument throws from AddRange.
        /// </summary>
        public void AddDealDetail(List<DealDetail> details)
        {
            this.SectionDetails?.AddRange(details);
        }
    }
}
