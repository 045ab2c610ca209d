using System;
using System.Windows;
using System.Windows.Media;

namespace CyleRix.Components.XSWindow
{
    /// <summary>
    /// Carries the DPI scale of the monitor a window has moved to.
    /// </summary>
    public class DpiScaleChangedEventArgs : EventArgs
    {
        public double OldDpiScale { get; set; }
        public double NewDpiScale { get; set; }
    }

    public delegate void DpiScaleChangedEventHandler(object sender, DpiScaleChangedEventArgs e);

    /// <summary>
    /// Base of the program's windows: tells its subscribers when the window's DPI scale changes
    /// (moved to a monitor of another scale), so they can resize what they draw themselves.
    /// </summary>
    public class DpiAwareWindow : Window
    {
        public event DpiScaleChangedEventHandler DpiScaleChanged;

        /// <summary>
        /// The scale of the monitor the window is on (1 = 96 DPI).
        /// </summary>
        public double CurrentDpiScale { get; private set; } = 1;

        /// <summary>
        /// The scale of the primary monitor when the program started.
        /// </summary>
        public static double SystemDpiScale
        {
            get
            {
                using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    return g.DpiX / 96.0;
                }
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            CurrentDpiScale = VisualTreeHelper.GetDpi(this).DpiScaleX;
        }

        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            base.OnDpiChanged(oldDpi, newDpi);
            CurrentDpiScale = newDpi.DpiScaleX;
            DpiScaleChanged?.Invoke(this, new DpiScaleChangedEventArgs { OldDpiScale = oldDpi.DpiScaleX, NewDpiScale = newDpi.DpiScaleX });
        }
    }
}
