/*
 * Holds dashboard figures for binding: positions and counts as int, amounts as long. Each setter
 * goes through ViewModelBase.Set, which raises PropertyChanged only when the value actually
 * changes, so bound views update only on real changes.
 */
namespace CyleRix.StrategyProfit.ViewModel
{
  public class DashBoard : GalaSoft.MvvmLight.ViewModelBase
  {
    int _profit;
    public int Profit 
    {
      get => this._profit;
      set => this.Set(ref this._profit, value);
    }

    int _longPosition;
    public int LongPosition
    {
      get => this._longPosition;
      set => this.Set(ref this._longPosition, value);
    }

    int _roi;
    public int ROI
    {
      get => this._roi;
      set => this.Set(ref this._roi, value);
    }

    int _averageROI;
    public int AverageROI
    {
      get => this._averageROI;
      set => this.Set(ref this._averageROI, value);
    }

    int _maxStrategyProfitRate;
    public int MaxStrategyProfitRate
    {
      get => this._maxStrategyProfitRate;
      set => this.Set(ref this._maxStrategyProfitRate, value);
    }

    int _maxStrategyLossRate;
    public int MaxStrategyLossRate
    {
      get => this._maxStrategyLossRate;
      set => this.Set(ref this._maxStrategyLossRate, value);
    }

    int _filledPosition;
    public int FilledPosition
    {
      get => this._filledPosition;
      set => this.Set(ref this._filledPosition, value);
    }

    int _executingCount;
    public int ExecutingCount
    {
      get => this._executingCount;
      set => this.Set(ref this._executingCount, value);
    }

    int _shortPosition;
    public int ShortPosition
    {
      get => this._shortPosition;
      set => this.Set(ref this._shortPosition, value);
    }

    int _shortFilledPosition;
    public int ShortFilledPosition
    {
      get => this._shortFilledPosition;
      set => this.Set(ref this._shortFilledPosition, value);
    }

    /// <summary>
    /// This backing field belongs to LongAmount.
    /// </summary>
    long _longProfit;
    public long LongAmount
    {
      get => this._longProfit;
      set => this.Set(ref this._longProfit, value);
    }

    /// <summary>
    /// This backing field belongs to ShortAmount.
    /// </summary>
    long _shortProfit;
    public long ShortAmount
    {
      get => this._shortProfit;
      set => this.Set(ref this._shortProfit, value);
    }

    int _netPosition;
    public int NetPosition
    {
      get => this._netPosition;
      set => this.Set(ref this._netPosition, value);
    }

    /// <summary>
    /// This backing field belongs to NetAmount.
    /// </summary>
    long _netprofit;
    public long NetAmount
    {
      get => this._netprofit;
      set => this.Set(ref this._netprofit, value);
    }
  }
}
