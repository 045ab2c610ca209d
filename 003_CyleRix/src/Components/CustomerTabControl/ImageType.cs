namespace CyleRix.Components.CustomerTabControl
{
  /// <summary>
  /// ScheduleEnable is value 0. XSPathButton.OnApplyTemplate uses it to mean that no image should
  /// be applied.
  /// </summary>
  public enum ImageType
  {
    ScheduleEnable,
    ScheduleDisable,
    FavorEnable,
    FavorDisable,
    PushToPhoneEnable,
    PushToPhoneDisable,
    Regression,
    EditEnable,
    EditDisable,
    ColumnEdit,
    LayoutUpExpandDisable,
    LayoutEvenDisable,
    LayoutDownExpandDisable,
    LayoutUpExpandEnable,
    LayoutEvenEnable,
    LayoutDownExpandEnable,
    PushToPhoneMSN_On,
    PushToPhoneMSN_Off,
    PushToPhone_On,
    PushToPhone_Off,
    PushToMSN_On,
    PushToMSN_Off,
  }
}
