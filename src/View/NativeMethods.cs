using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;

namespace Workstation.View
{
    /// <summary>
    /// The user32 calls the windows make.
    /// </summary>
    internal static class NativeMethods
    {
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll")]
        internal static extern IntPtr MonitorFromPoint(POINT pt, MonitorOptions dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] MONITORINFO lpmi);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnableWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bEnable);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        /// <summary>
        /// Enables or disables the window's native handle, so it takes no input while a child
        /// window blocks it.
        /// </summary>
        internal static void SetNativeEnabled(Window window, bool isEnabled)
        {
            EnableWindow(new WindowInteropHelper(window).Handle, isEnabled);
        }

        /// <summary>
        /// The first window below parentHandle, at any depth, of the given window class;
        /// IntPtr.Zero when there is none.
        /// </summary>
        internal static IntPtr FindDescendantByClassName(string className, IntPtr parentHandle)
        {
            IntPtr found = IntPtr.Zero;
            EnumChildWindows(parentHandle, (hWnd, lParam) =>
            {
                var windowClass = new StringBuilder(256);
                GetClassName(hWnd, windowClass, windowClass.Capacity);
                if (windowClass.ToString() != className)
                {
                    return true;
                }
                found = hWnd;
                return false;
            }, IntPtr.Zero);
            return found;
        }
    }
}
