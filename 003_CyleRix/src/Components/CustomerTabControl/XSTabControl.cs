/*
 * TabControl that wraps added content in XSTabItem tabs and keeps a list of extra elements to dock
 * on the right of the template's TabDockPanel. Those elements are placed only in OnApplyTemplate,
 * so AddButton must be called before the template is applied.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CyleRix.Components.CustomerTabControl
{
  //XSTabControl的使用方法
  //DefaultStyle只做最簡單的Setter定義
  //想解法在Xaml上動手腳的可參考XSPathButton CS檔 Xaml
  [TemplatePart(Name = "TabDockPanel", Type = typeof(DockPanel))]
  public class XSTabControl : TabControl
  {
    #region Field

    private DockPanel _dockPanel;

    // 在Template塞Panel後進入控制
    private List<FrameworkElement> _buttonList;

    #endregion Field

    #region Constructor

    public XSTabControl()
    {
      DefaultStyleKey = typeof(XSTabControl);
      _buttonList = new List<FrameworkElement>();
    }

    #endregion Constructor

    #region Override

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      _dockPanel = GetTemplateChild("TabDockPanel") as DockPanel;

      // 從list最後一筆丟到DockPanel上
      for (int index = _buttonList.Count - 1; index >= 0; index--)
      {
        _buttonList[index].HorizontalAlignment = HorizontalAlignment.Right;
        _buttonList[index].Margin = new Thickness(0, 0, 3, 0);
        DockPanel.SetDock(_buttonList[index], Dock.Right);
        _dockPanel.Children.Add(_buttonList[index]);
      }
    }

    #endregion Override

    #region Public Method

    public void AddTabItem(string tabHeader, object content)
    {
      var item = new XSTabItem();
      item.Header = tabHeader;
      item.Content = content;
      Items.Add(item);
    }

    public void AddButton(FrameworkElement button)
    {
      // Null elements are ignored, so they never reach the panel.
      if (button == null) return;
      _buttonList.Add(button);
    }

    #endregion Public Method
  }
}
