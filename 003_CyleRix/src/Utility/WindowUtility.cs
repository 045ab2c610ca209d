/*
 * Sets a window's corner rounding through the Desktop Window Manager and shows a window that
 * blocks only its owner. ShowDialogOnlyBlockParent disables the owner and locks its resizing. It
 * then lets ShowAndWaitHelper show the window without modality and run a nested dispatcher frame
 * until the window closes. After that it restores the owner's saved state and focus. A window with
 * no owner falls back to ShowDialog.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace CyleRix.Utility
{
    //参照：
    //https://stackoverflow.com/questions/3921309/how-to-implement-applicationmodal-for-a-wpf-window?rq=1
    //https://stackoverflow.com/questions/2096667/disable-a-window-from-another-window-in-wpf?rq=1
    //微软blog：
    //https://learn.microsoft.com/en-us/windows/win32/dwm/dwm-window-ncrendering-attributes
    internal static class WindowUtility
    {
        // Indicates a preference for the corners of a window.
        private enum DWMWINDOWATTRIBUTE
        {
            DWMWA_WINDOW_CORNER_PREFERENCE = 33,
        }
        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        private static extern long DwmSetWindowAttribute(
            IntPtr hwnd,
            DWMWINDOWATTRIBUTE attribute,
            ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute,
            uint cbAttribute);

        //需要使用底层直接操作windows API，否则如果使用WindowChrome不能满足预设比例需求，并且Chrome默认已处理双击最大化问题，且window.SourceInitialized 没有把窗口指针传代进来
        public static void SetWindowCornerPreference(IntPtr hwnd, DWM_WINDOW_CORNER_PREFERENCE pvAttribute)
        {
            DWM_WINDOW_CORNER_PREFERENCE corners = pvAttribute;

            // The attribute is passed by reference through the local copy. The byte count is
            // sizeof(uint), which is 4, so the call reads four bytes from corners.
            DwmSetWindowAttribute(hwnd,
                DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE,
                ref corners,
                sizeof(uint));
        }

        //借助dispatchFrame来控制显示新window时，并不Disable原有的windows，所以必须统一disable原始窗口
        //另参考：https://learn.microsoft.com/en-us/dotnet/api/system.windows.threading.dispatcher.pushframe?view=windowsdesktop-9.0&viewFallbackFrom=net-8.0
        internal sealed class ShowAndWaitHelper
        {
            /// <summary>Initializes a new instance of the <see cref="ShowAndWaitHelper"/> class.</summary>
            /// <param name="window">The window to show.</param>
            internal ShowAndWaitHelper(Window window)
            {
                if (window == null)
                {
                    throw new ArgumentNullException("panel");
                }

                _window = window;        
            }

            /// <summary>Show the dialog.</summary>
            internal void ShowAndWait()
            {
                // A helper can run only one wait at a time. A second call while the frame is still
                // pushed is rejected instead of nesting another frame.
                if (_dispatcherFrame is not null)
                {
                    throw new InvalidOperationException("Cannot call ShowAndWait while waiting for a previous call to ShowAndWait to return.");
                }

                // The handler is attached before Show, so a close that happens while the frame
                // runs ends the wait.
                _window.Closed += OnPanelClosed;
                _window.Show();

                // PushFrame does not return until the frame's Continue becomes false. Meanwhile it
                // keeps pumping dispatcher messages, so the shown window and the rest of the UI
                // stay responsive.
                _dispatcherFrame = new DispatcherFrame();
                Dispatcher.PushFrame(_dispatcherFrame);
            }

            private void OnPanelClosed(object source, EventArgs eventArgs)
            {
                // A close that arrives when no frame is active is ignored.
                if(_dispatcherFrame is null)
                {
                    return;
                }

                // Detaching the handler stops the window from keeping the helper alive and running
                // it again. Clearing the frame afterwards lets ShowAndWait be called again.
                _window.Closed -= OnPanelClosed;
                _dispatcherFrame.Continue = false;
                _dispatcherFrame = null;
            }
            private readonly Window _window;
            private DispatcherFrame? _dispatcherFrame;
        }
        public static void ShowDialogOnlyBlockParent(this Window window)
        {
            // The owner is the only window that gets disabled, so other top-level windows stay
            // usable.
            var parent = window.Owner;
            if (parent != null)
            {
                //一定要保留流程，否则意味着被创建的window要么BlurDisable，要么设置合适触发机制BlurEnable
                var isEnable = parent.IsEnabled;
                // The original IsEnabled and ResizeMode values are captured before they are
                // changed. They are written back in the finally block even if showing the window
                // throws.
                var resizeMode = parent.ResizeMode;
                parent.IsEnabled = false;
                parent.ResizeMode = ResizeMode.NoResize;
                //参考：https://learn.microsoft.com/en-us/dotnet/api/system.windows.window?view=windowsdesktop-9.0#understanding-the-modality-of-a-window
                try
                {
                    new ShowAndWaitHelper(window).ShowAndWait();
                }
                finally
                {
                    //参考：https://learn.microsoft.com/en-us/dotnet/api/system.windows.window.isenabled?view=windowsdesktop-9.0#remarks
                    parent.IsEnabled = isEnable;
                    parent.ResizeMode = resizeMode;
                }
                // Focus goes back to the owner after it is re-enabled.
                parent.Focus();
            }
            else
            {
                // With no owner there is nothing to block selectively, so a standard modal dialog
                // is used.
                window.ShowDialog();
            }
        }
    }
}
