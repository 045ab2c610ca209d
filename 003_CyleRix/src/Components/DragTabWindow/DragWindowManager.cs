using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CyleRix.Components.Interface;

namespace CyleRix.Components.DragTabWindow
{
    /// <summary>
    /// Knows every window that holds strategy tabs (the main window and torn-off tab windows),
    /// brings them forward and carries a dragged tab window's tab into the window it is dropped on.
    /// </summary>
    public class DragWindowManager
    {
        private static readonly Lazy<DragWindowManager> _instance = new Lazy<DragWindowManager>(() => new DragWindowManager());
        private readonly List<ITabWindow> _windows = new List<ITabWindow>();

        public static DragWindowManager Instance { get { return _instance.Value; } }

        public IEnumerable<ITabWindow> AllWindows { get { return _windows.ToList(); } }

        public void Register(ITabWindow window)
        {
            if (!_windows.Contains(window))
            {
                _windows.Add(window);
            }
        }

        public void Unregister(ITabWindow window)
        {
            _windows.Remove(window);
        }

        public void SetWindowActivate(Window window)
        {
            if (window == null)
            {
                return;
            }
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
        }

        /// <summary>
        /// Brings the window above all others once, without keeping it on top.
        /// </summary>
        public void SetWindowTopmost(Window window)
        {
            if (window == null)
            {
                return;
            }
            SetWindowActivate(window);
            window.Topmost = true;
            window.Topmost = false;
        }

        /// <summary>
        /// Moves the tab window with the mouse until the button is released; while it is over a
        /// window that takes tabs, that window shows where the tab would go, and a release over its
        /// tab zone moves the tab there and closes the tab window.
        /// </summary>
        public void DragMove(TabWindow window)
        {
            IDragToTabWindow over = null;
            EventHandler moved = (s, e) =>
            {
                var mouse = MousePosition(window);
                var target = Targets(window).FirstOrDefault(t => t.IsDragMouseOver(mouse));
                if (over != null && over != target)
                {
                    over.OnDrageLeave();
                }
                if (target != null)
                {
                    target.OnDragEnter(mouse);
                    target.OnMouseLeaveTabControl(mouse);
                }
                over = target;
            };
            window.LocationChanged += moved;
            try
            {
                window.DragMove();
            }
            finally
            {
                window.LocationChanged -= moved;
            }

            if (over == null)
            {
                return;
            }
            var point = MousePosition(window);
            bool drop = over.IsDragMouseOverTabZone(point);
            over.OnDrageLeave();
            if (!drop)
            {
                return;
            }
            var item = window.TabItems.OfType<CloseEnabledTabItem>().FirstOrDefault();
            if (item == null)
            {
                return;
            }
            var header = item.Header?.ToString();
            var info = item.StrategyInfo;
            var content = item.Content;
            window.TabItems.Remove(item);
            item.Content = null;
            ((ITabWindow)over).AddTabItem(header, info, content, point);
            window.Close();
        }

        private IEnumerable<IDragToTabWindow> Targets(TabWindow dragged)
        {
            return _windows.Where(w => w != dragged).OfType<IDragToTabWindow>();
        }

        /// <summary>
        /// The mouse position on the screen in logical units of the window.
        /// </summary>
        private static Point MousePosition(Window window)
        {
            var p = System.Windows.Forms.Control.MousePosition;
            var source = PresentationSource.FromVisual(window);
            if (source?.CompositionTarget == null)
            {
                return new Point(p.X, p.Y);
            }
            return source.CompositionTarget.TransformFromDevice.Transform(new Point(p.X, p.Y));
        }
    }
}
