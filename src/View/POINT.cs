using System.Runtime.InteropServices;

namespace Workstation.View
{
    /// <summary>
    /// Native POINT, in screen pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;

        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
