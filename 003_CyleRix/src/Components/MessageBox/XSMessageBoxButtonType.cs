namespace CyleRix.Components.MessageBox
{
  /// <summary>
  /// 按鈕類型設定
  /// </summary>
  public enum XSMessageBoxButtonType
  {
    /// <summary>
    /// 只有確認按鈕
    /// </summary>
    Confirm,

    /// <summary>
    /// 只有取消按鈕
    /// </summary>
    Cancel,

    /// <summary>
    /// 有確認和取消按鈕
    /// </summary>
    ConfirmCancel,

    /// <summary>
    /// 有同意和不同意按鈕
    /// </summary>
    AgreeDisAgree,

    /// <summary>
    /// 是否腳本我原本就個別有用
    /// </summary>
    ScriptIsUsingByIndicator_YesNo,

    /// <summary>
    /// 有保留修改與確認按鈕
    /// </summary>
    KeepModify,
  }
}
