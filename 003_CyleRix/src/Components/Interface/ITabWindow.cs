/*
 * Contract for a window that hosts strategy tabs. Tabs are added either at an index or at a mouse
 * point, or removed, and callers can read the items, the tab index and whether this is the main
 * window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CyleRix.Interface;

namespace CyleRix.Components.Interface
{
  public interface ITabWindow
  {
    void AddTabItem(string tabHeader, StrategyInfo info, object content, int tabIndex);

    void AddTabItem(string tabHeader, StrategyInfo info, object content, Point mousePosition);

    void RemoveTabItem(TabItem tabItem);

    IEnumerable<object> AllItemsCollection { get; }

    ItemCollection TabItems { get; }

    int TabIndex { get; }

    bool IsMainWindow { get; }
  }
}
