/*
 * A WPF filter bar that turns user input into two events. Each keystroke in the watermark text box
 * is forwarded as SearchCheng with the current text. A checked radio button whose Tag carries
 * state data is forwarded as StateFilter. Both events start with an empty delegate, so raising
 * them with no subscribers does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using BrideMex.Common.Events;
using CyleRix.MatchOrderInfo.Enums;
using CyleRix.MatchOrderInfo.Utility;
using CyleRix.MatchOrderInfo.Utility.Events;

namespace CyleRix.MatchOrderInfo.Views
{
  /// <summary>
  /// FilterBarView.xaml 的互動邏輯
  /// </summary>
  public partial class FilterBarView : UserControl
  {
    /// <summary>
    /// 查詢文字改變事件
    /// <para>每次鍵盤的輸入時觸發事件</para>
    /// </summary>
    public event SearchChangeEventHandler SearchCheng = delegate (object sender, SearchChangeEventArgs e) { };
    /// <summary>
    /// 狀態檢視改變事件
    /// <para>更新過濾條件欄位</para>
    /// </summary>
    public event StateFilterEventHandler StateFilter = delegate (object sender, StateFilterEventArgs e) { };
    public FilterBarView()
    {
      InitializeComponent();
    }
    private void Button_Click(object sender, RoutedEventArgs e)
    {
      AdjustColumnView view = new AdjustColumnView();
      // The column editor is hosted in a new fixed-size window created on each click.
      var tmpView = new Window { Title = "調整欄位", Content = view, Width = 520, Height = 600 };
      // ShowDialog blocks until the window closes, and its result is discarded.
      _ = tmpView.ShowDialog();
    }
    /// <summary>
    /// 輸入搜尋文字
    /// <para>觸發事件SearchCheng(object sender, SearchChangeEventArgs e)</para>
    /// </summary>
    private void WatermarkTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (!(sender is null))
      {
        // The text is read from the routed event's source rather than from sender.
        Xceed.Wpf.Toolkit.WatermarkTextBox textBox = e.Source as Xceed.Wpf.Toolkit.WatermarkTextBox;
        PushSearchCheng(this, textBox.Text);
      }
    }
    /// <summary>
    /// 推送事件 <b>SearchCheng</b>
    /// </summary>
    public void PushSearchCheng(object sender, string keyworld)
    {
      SearchChangeEventArgs eventNews = new SearchChangeEventArgs()
      {
        SearchText = keyworld
      };

      SearchCheng?.Invoke(sender, eventNews);
    }
    /// <summary>
    /// 改變檢視
    /// <para>過濾機制</para>
    /// </summary>
    public void PushStateFilter(object sender, StateFilterEnum state)
    {
      StateFilterEventArgs eventNews = new StateFilterEventArgs()
      {
        StateType = state
      };

      // No null check is needed here because the event always holds its empty initial delegate.
      StateFilter.Invoke(sender, eventNews);
    }
    private void RadioButton_Checked(object sender, RoutedEventArgs e)
    {
      RadioButton radioButton = sender as RadioButton;
      if (radioButton is null)
      {
        return;
      }

      StateElementData tag = radioButton.Tag as StateElementData;
      if (tag is null)
      {
        return;
      }

      // Only None and Trading raise StateFilter; any other state type returns without an event.
      if (tag.StateType == StateFilterEnum.None)
      {
        PushStateFilter(radioButton, StateFilterEnum.None);
        return;
      }
      else if (tag.StateType == StateFilterEnum.Trading)
      {
        PushStateFilter(radioButton, StateFilterEnum.Trading);
        return;
      }
    }
  }
}
