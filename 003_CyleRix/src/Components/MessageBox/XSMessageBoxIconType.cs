namespace CyleRix.Components.MessageBox
{
    /// <summary>
    /// 對話框左方圖形
    /// </summary>
    public enum XSMessageBoxIconType
    {
      /// <summary>
      /// 成功的勾勾
      /// </summary>
      Success,
      
      /// <summary>
      /// 警告但不致命
      /// </summary>
      Alert,

      /// <summary>
      /// 很重要的警告
      /// </summary>
      Warning,

      /// <summary>
      /// 沒有任何Icon
      /// </summary>
      None,

      /// <summary>
      /// 提示編輯
      /// </summary>
      EditTip,

      Question,
    }
}
