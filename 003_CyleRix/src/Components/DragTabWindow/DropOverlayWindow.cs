using System.Windows;
using System.Windows.Media;

namespace CyleRix.Components.DragTabWindow
{
    /// <summary>
    /// A see-through window laid over the tab control a dragged tab would drop into.
    /// </summary>
    public class DropOverlayWindow : Window
    {
        public DropOverlayWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            IsHitTestVisible = false;
            Background = new SolidColorBrush(Color.FromArgb(0x40, 0x1d, 0x4b, 0xa4));
        }

        /// <summary>
        /// True when the screen point (logical units) lies on the overlay.
        /// </summary>
        public bool IsMouseOverTabTarget(Point mousePosition)
        {
            return mousePosition.X >= Left && mousePosition.X <= Left + Width
                && mousePosition.Y >= Top && mousePosition.Y <= Top + Height;
        }
    }
}
