/*
 * Hosts a progress window that starts the view model's full compile on a background task as soon
 * as it is constructed. Any exception from the run has its stack trace shown in a message box, and
 * the window then closes itself through the dispatcher. The history list stays pinned to the
 * bottom only while the user is already scrolled to the end. The system menu's close item is
 * grayed when the window is shown, so the run cannot be closed from there.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;

namespace XSLynxCompileForm.ClientEnd;

/// <summary>
/// Interaction logic for TinyWindow.xaml
/// </summary>
public partial class TinyWindow : Window {
    public TinyWindow(TinyWindowViewModel ctx) {
        InitializeComponent();
        this.DataContext = ctx;

        // Scrolls only when the view already sits at the bottom, so a user who scrolled up to read
        // older entries is not pulled away.
        ctx.History.CollectionChanged += (sender, e) => {
            if (history.VerticalOffset == history.ScrollableHeight) {
                history.ScrollToBottom();
            }
        };

        // The task is never awaited, so the constructor returns at once and the window stays
        // responsive while compiling.
        var task = Task.Run(async () => {
            try {
                try {
                    await ctx.CompileAllAsync();
                } catch (Exception ex) {
                    MessageBox.Show(ex.StackTrace, ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            } finally {
                // The finally block runs after success, failure or cancellation alike. Close is
                // marshalled to the UI thread because this code runs on a pool thread.
                await this.Dispatcher.BeginInvoke(Close);
            }
        });
    }

    [DllImport("user32.dll")]
    private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

    [DllImport("user32.dll")]
    private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
    // Disable window-close button.
    protected override void OnSourceInitialized(EventArgs e) {
        base.OnSourceInitialized(e);
        var handle = (PresentationSource.FromVisual(this) as HwndSource);
        if (handle != null) {
            // Acts only on WM_SHOWWINDOW and leaves handled false, so every message still reaches
            // normal processing.
            handle.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) => {
                if (msg == WM_SHOWWINDOW) {
                    var hMenu = GetSystemMenu(hwnd, false);
                    if (hMenu != IntPtr.Zero) {
                        EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);
                    }
                }
                return IntPtr.Zero;
            });
        }
    }

    const uint MF_BYCOMMAND = 0x00000000;
    const uint MF_GRAYED = 0x00000001;
    const uint MF_ENABLED = 0x00000000;

    const uint SC_CLOSE = 0xF060;
    const int WM_SHOWWINDOW = 0x00000018;
    const int WM_CLOSE = 0x10;
}
