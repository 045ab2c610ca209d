/*
 * A Border used as a pane that shows whether it holds focus. A mouse press anywhere inside it is
 * caught in the preview phase, before children handle it, and it focuses the border, turns its
 * brush red and raises ControlFocus. Clearing the flag turns the brush gray again. Dispose walks
 * down the content through nested SplitContainers and Grids and disposes the IDisposable elements
 * it reaches. It then unhooks the mouse handler and drops the event subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel.Design;

namespace CyleRix.Components.Splitter
{
    public class SplitContainer : Border
    {
        private bool _isControlFocus;
        private bool _disposed = false;

        public SplitContainer()
        {
            Initialize();
        }

        /// <summary>
        /// 从当前容器接收到焦点事件
        /// </summary>
        public event EventHandler ControlFocus = null;

        public bool IsControlFocus
        {
            get { return _isControlFocus; }
            set
            {
                _isControlFocus = value;

                BorderBrush = value ? Brushes.Red : Brushes.Gray;
            }
        }

        public int Index { get; set; }

        /// <summary>
        /// Called from the constructor, and public, so each call resets the flag, Index and brush
        /// and subscribes the mouse handler once more.
        /// </summary>
        public bool Initialize()
        {
            _isControlFocus = false;

            InitializeBorder();

            return true;
        }

        private Border InitializeBorder()
        {
            BorderBrush = Brushes.Gray;
            Background = Brushes.Transparent;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            PreviewMouseDown += Border_PreviewMouseDown;

            Index = -1;

            return this;
        }

        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SetFocused();
        }

        public void SetFocused()
        {
            Focus();
            IsControlFocus = true;

            // Handlers receive null as the event arguments, not EventArgs.Empty.
            ControlFocus?.Invoke(this, null);
        }

        public void ReleaseChild(UIElement element)
        {
            if (element == null)
            {
                return;
            }

            if (element is SplitContainer)
            {
                // A SplitContainer's child is disposed and detached when it is IDisposable.
                // Otherwise only a Grid child is searched further, and any other child is left as
                // it is.
                var container = (element as SplitContainer);
                var backGrid = container.Child as Grid;
                var firstChild = container.Child as IDisposable;
                if (firstChild != null)
                {
                    firstChild.Dispose();
                    container.Child = null;
                }
                else if (backGrid != null)
                {
                    foreach (UIElement u in backGrid.Children)
                    {
                        ReleaseChild(u);
                    }
                }
            }
            else if (element is Grid)
            {
                // Grid children are disposed in place but are not removed from the Grid.
                foreach (UIElement u in (element as Grid).Children)
                {
                    ReleaseChild(u);
                }
            }
            else if (element is IDisposable)
            {
                (element as IDisposable).Dispose();
                element = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls do nothing. It is set even when disposing is false, in
            // which case nothing is released.
            if (_disposed) return;

            if (disposing)
            {
                // Passing this enters the SplitContainer branch of ReleaseChild, so the
                // container's child tree is released before the mouse handler is removed.
                ReleaseChild(this);

                PreviewMouseDown -= Border_PreviewMouseDown;
                ControlFocus = null;
            }

            _disposed = true;
        }
    }
}
