namespace CyleRix.Components.MessageBox
{
  /// <summary>
  /// Cancel covers closing the popup without pressing a button.
  /// </summary>
  public enum TrialPopupMessageBoxResult
  {
    /// <summary>
    /// 沒有反應
    /// </summary>
    Cancel,

    /// <summary>
    /// 按下購買按鈕
    /// </summary>
    Buy,

    /// <summary>
    /// 按下了解更多按鈕
    /// </summary>
    LearnMore
  }

  /// <summary>
  /// Same as the popup result, plus Confirm for the extra button.
  /// </summary>
  public enum TrialWarningMessageBoxResult
  {
    /// <summary>
    /// 沒有反應
    /// </summary>
    Cancel,

    /// <summary>
    /// 按下購買按鈕
    /// </summary>
    Buy,

    /// <summary>
    /// 按下了解更多按鈕
    /// </summary>
    LearnMore,

    /// <summary>
    /// 按下確認鈕
    /// </summary>
    Confirm
  }
}
