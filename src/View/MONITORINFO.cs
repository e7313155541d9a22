using System.Runtime.InteropServices;

namespace Workstation.View
{
    /// <summary>
    /// Native MONITORINFO. A class, so GetMonitorInfo fills it through the reference; cbSize must
    /// hold the structure size before the call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class MONITORINFO
    {
        public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

        public RECT rcMonitor;

        public RECT rcWork;

        public int dwFlags;
    }

    /// <summary>
    /// Native RECT, in screen pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;

        public int Top;

        public int Right;

        public int Bottom;
    }
}
