/*
 * Sequential-layout mirror of the Win32 MINMAXINFO structure, so its five POINT fields marshal in
 * declared order.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Workstation.View
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO
    {
        public POINT ptReserved;

        public POINT ptMaxSize;

        public POINT ptMaxPosition;

        public POINT ptMinTrackSize;

        public POINT ptMaxTrackSize;
    };
}
