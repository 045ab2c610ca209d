namespace CyleRix.Components.CustomerTabControl
{
  /// <summary>
  /// ScheduleEnable is value 0, so a button built from an IConType also holds it; XSPathButton
  /// tells the two apart by how it was built.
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
