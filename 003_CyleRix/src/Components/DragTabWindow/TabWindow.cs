using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrideMex.Common.Enums;
using CyleRix.Components.Interface;
using CyleRix.Components.XSWindow;
using CyleRix.Interface;
using CyleRix.Modules;

namespace CyleRix.Components.DragTabWindow
{
    /// <summary>
    /// A window holding one strategy tab torn off the main window. Dragging it over a main
    /// window's tab control and releasing it there puts the tab back (DragWindowManager).
    /// </summary>
    public class TabWindow : DpiAwareWindow, ITabWindow
    {
        private static readonly Color ExecutingColor = (Color)ColorConverter.ConvertFromString("#ed843e");
        private static readonly Color ReadyColor = (Color)ColorConverter.ConvertFromString("#1d4ba4");

        private readonly DragSupportTabControl _tab;
        private readonly Border _frame;

        public TabWindow()
        {
            _tab = new DragSupportTabControl(false);
            _frame = new Border { BorderThickness = new Thickness(4), Child = _tab };
            Content = _frame;
            // Registering lets the manager find the window as a drag target. It is unregistered on
            // close so that a closed window is never found.
            DragWindowManager.Instance.Register(this);
            Closed += (s, e) => DragWindowManager.Instance.Unregister(this);
        }

        public string StrategyID { get; set; }

        /// <summary>
        /// The strategy of the window's tab.
        /// </summary>
        public StrategyInfo StrategyInfo
        {
            // This is null when the window holds no tab.
            get { return _tab.Items.OfType<CloseEnabledTabItem>().FirstOrDefault()?.StrategyInfo; }
        }

        /// <summary>
        /// This hides Control.TabIndex, so it has no effect on keyboard focus order.
        /// </summary>
        public new int TabIndex { get; set; }

        public bool IsMainWindow { get { return false; } }

        public IEnumerable<object> AllItemsCollection { get { return _tab.Items.Cast<object>(); } }

        public ItemCollection TabItems { get { return _tab.Items; } }

        public void AddTabItem(string tabHeader, StrategyInfo info, object content, int tabIndex)
        {
            var item = new CloseEnabledTabItem { Header = tabHeader, Content = content, StrategyInfo = info };
            _tab.Items.Add(item);
            _tab.SelectedItem = item;
            if (info != null)
            {
                SplitPageCreator.Instance.SetSplitPage(content, info);
            }
        }

        public void AddTabItem(string tabHeader, StrategyInfo info, object content, Point mousePosition)
        {
            // The mouse position is not used here. The tab is always appended.
            AddTabItem(tabHeader, info, content, _tab.Items.Count);
        }

        public void RemoveTabItem(TabItem tabItem)
        {
            _tab.RemoveTabItem(tabItem);
            // The window closes together with its last tab.
            if (_tab.Items.Count == 0)
            {
                Close();
            }
        }

        /// <summary>
        /// Frames the window in the colour of the strategy's state: orange while it runs.
        /// </summary>
        public void SetBorderColor(string guid, StrategyState state)
        {
            // A window with no StrategyID takes any strategy's state. One with an ID ignores other
            // strategies.
            if (StrategyID != null && StrategyID != guid)
            {
                return;
            }
            // Both Executing and OnTime count as running. Every other state gets the ready colour.
            bool running = state == StrategyState.Executing || state == StrategyState.OnTime;
            _frame.BorderBrush = new SolidColorBrush(running ? ExecutingColor : ReadyColor);
        }

        /// <summary>
        /// A torn-off tab does not outlive the user's session.
        /// </summary>
        public void Logout()
        {
            Close();
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Nothing is dragged when a child element already handled the press or the button is
            // no longer down.
            if (e.Handled || e.ButtonState != System.Windows.Input.MouseButtonState.Pressed)
            {
                return;
            }
            DragWindowManager.Instance.DragMove(this);
        }
    }
}
