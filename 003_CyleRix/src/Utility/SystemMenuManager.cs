/*
 * Shows a window's native system menu at a point and carries out the chosen command. Menu entries
 * are enabled or grayed to match the window state, the menu is tracked so it returns the pick, and
 * the pick is posted back to the window as WM_SYSCOMMAND.
 */
using System;
using System.Windows;
using System.Windows.Interop;
 
namespace CyleRix.Utility
{
    /// <summary>
    /// Show the system menu for Window.
    /// </summary>
    public static class SystemMenuManager
    {
        public static void ShowMenu(Window targetWindow, System.Windows.Point menuLocation)
        {
            if (targetWindow == null)
            {
                throw new System.ArgumentNullException("TargetWindow is null.");
            }

            int xPoint;
            int yPoint;

            try
            {
                // Convert.ToInt32 rounds halves to the even integer: 10.5 gives 10 and 11.5 gives
                // 12.
                xPoint = Convert.ToInt32(menuLocation.X);
                yPoint = Convert.ToInt32(menuLocation.Y);
            }
            catch (OverflowException)
            {
                // An out-of-range coordinate opens the menu at the screen origin instead of
                // failing.
                xPoint = 0;
                yPoint = 0;
            }

            const UInt32 WM_SYSCOMMAND = 0x0112;
            const UInt32 TPM_LEFTALIGN = 0x0000;
            const UInt32 TPM_RETURNCMD = 0x0100;
            const UInt32 MF_BYPOSITION = 0x0400;
            const UInt32 MF_ENABLED = 0x0000;
            const UInt32 MF_GRAYED = 0x0001;
            const UInt32 RESTORE_POSITION = 0;
            const UInt32 MOVE_POSITION = 1;
            const UInt32 SIZE_POSITION = 2;
            const UInt32 MAXIMIZE_POSITION = 4;
            // Handle is zero until the native window exists, so the window must already be shown.
            IntPtr hwnd = new WindowInteropHelper(targetWindow).Handle;
            IntPtr hMenu = NativeMethods.GetSystemMenu(hwnd, false);

            if (targetWindow.WindowState == WindowState.Maximized)
            {
                NativeMethods.EnableMenuItem(hMenu, RESTORE_POSITION,  MF_BYPOSITION | MF_ENABLED);
                NativeMethods.EnableMenuItem(hMenu, MOVE_POSITION,     MF_BYPOSITION | MF_GRAYED);
                NativeMethods.EnableMenuItem(hMenu, SIZE_POSITION,     MF_BYPOSITION | MF_GRAYED);
                NativeMethods.EnableMenuItem(hMenu, MAXIMIZE_POSITION, MF_BYPOSITION | MF_GRAYED);
            }
            else
            {
                NativeMethods.EnableMenuItem(hMenu, RESTORE_POSITION,  MF_BYPOSITION | MF_GRAYED);
                NativeMethods.EnableMenuItem(hMenu, MOVE_POSITION,     MF_BYPOSITION | MF_ENABLED);
                NativeMethods.EnableMenuItem(hMenu, SIZE_POSITION,     MF_BYPOSITION | MF_ENABLED);
                NativeMethods.EnableMenuItem(hMenu, MAXIMIZE_POSITION, MF_BYPOSITION | MF_ENABLED);
            }

            // TPM_RETURNCMD makes the call return the chosen command ID, or 0 if the menu is
            // dismissed, instead of sending it; the point must be in screen coordinates.
            int command = NativeMethods.TrackPopupMenuEx(hMenu, TPM_LEFTALIGN | TPM_RETURNCMD, xPoint, yPoint, hwnd, IntPtr.Zero);

            if (command == 0)
            {
                return;
            }

            // Posting the ID lets the window's own WM_SYSCOMMAND handling perform the action.
            NativeMethods.PostMessage(hwnd, WM_SYSCOMMAND, new IntPtr(command), IntPtr.Zero);
        }
    }
}
