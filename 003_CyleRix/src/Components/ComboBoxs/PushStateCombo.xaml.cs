/*
 * Sets up the XSPathButton in the combo's template as a push toggle and keeps the ComboBox Tag at
 * the string "On" or "Off". The button's look is set once the control has loaded. Opening the
 * drop-down copies the button's IsHighlight into Tag, and clicking the button writes the opposite
 * of its current IsHighlight.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CyleRix.Components.CustomerTabControl;

namespace CyleRix.Components.ComboBoxs
{
  /// <summary>
  /// PushStateCombo.xaml 的互動邏輯
  /// </summary>
  public partial class PushStateCombo : UserControl
  {
    public PushStateCombo()
    {
      InitializeComponent();
      Loaded += PushStateCombo_Loaded;
    }

    /// <summary>
    /// Runs on Loaded because the template parts can only be found after the template is applied;
    /// if PART_Button is not an XSPathButton, nothing is changed.
    /// </summary>
    private void PushStateCombo_Loaded(object sender, RoutedEventArgs e)
    {
      // 手動設定
      if (PushStateComboBox.Template.FindName("PART_Button", PushStateComboBox) is XSPathButton xsPathButton)
      {
        xsPathButton.SetButton(ImageType.PushToPhoneDisable, "推播");
        xsPathButton.Height = 16;
        xsPathButton.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
        xsPathButton.ToolTip = "點擊開啟推播";
        xsPathButton.Focusable = false;
        xsPathButton.IsTabStop = false;
      }
    }

    private void PushStateComboBox_DropDownOpened(object sender, EventArgs e)
    {
      // Without the template button there is no state to copy, so Tag keeps its previous value.
      if (!(PushStateComboBox.Template.FindName("PART_Button", PushStateComboBox) is XSPathButton
        xsPathButton)) return;

      if (xsPathButton.IsHighlight)
        PushStateComboBox.Tag = "On";
      else
        PushStateComboBox.Tag = "Off";
    }

    private void PART_Button_Click(object sender, RoutedEventArgs e)
    {
      if (!(sender is XSPathButton xsPathButton)) return;
      // Tag gets the inverse of IsHighlight at click time, e.g. a click while IsHighlight is false
      // sets "On".
      if (!(xsPathButton.IsHighlight))
        PushStateComboBox.Tag = "On";
      else
        PushStateComboBox.Tag = "Off";
    }
  }
}
