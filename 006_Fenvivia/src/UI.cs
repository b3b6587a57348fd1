/*
 * Provides a control that creates its window handle as soon as it is constructed, so
 * handle-dependent calls such as BeginInvoke work without the control being shown or parented.
 * Also provides thin user32 wrappers for switching a window's always-on-top state.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Fenvivia
{
    public class AutoControl : Control
    {
        public AutoControl() { CreateHandle(); }
    }

    public class Win32API
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// These are the standard Win32 insert-after values for SetWindowPos, cast to handles when
        /// passed.
        /// </summary>
        public const int HWND_TOPMOST = -1;
        public const int HWND_NOTOPMOST = -2;

        public const int SWP_NOSIZE = 0x0001;
        public const int SWP_NOMOVE = 0x0002;
        public const int SWP_NOZORDER = 0x0004;
        public const int SWP_NOACTIVATE = 0x0010;
        public const int SWP_SHOWWINDOW = 0x0040;
        public const int SWP_HIDEWINDOW = 0x0080;
        public const int SWP_DRAWFRAME = 0x0020;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SetWindowPos(
            IntPtr hWnd,            // window handle
            IntPtr hWndInsertAfter,  // placement-order handle
            int X,                  // horizontal position
            int Y,                  // vertical position
            int cx,                 // width
            int cy,                 // height
            int uFlags              // window-positioning flags
            );

        public static void ShowWindowTopMost(IntPtr handle, bool enabled)
        {
            // The flags keep the current size and position and show the window without activating
            // it. Passing true places it above all non-topmost windows, and false removes that
            // status. SetForegroundWindow then brings the window to the front.
            SetWindowPos(handle, (IntPtr)(enabled ? HWND_TOPMOST : HWND_NOTOPMOST), 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE | SWP_SHOWWINDOW);
            SetForegroundWindow(handle);
        }
    }
}
