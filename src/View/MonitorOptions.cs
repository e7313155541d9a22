/*
 * Win32 MONITOR_DEFAULTTO values: when no monitor matches, return null, the primary, or the
 * nearest.
 */
namespace Workstation.View
{
    internal enum MonitorOptions : uint
    {
        MONITOR_DEFAULTTONULL    = 0x00000000,
        MONITOR_DEFAULTTOPRIMARY = 0x00000001,
        MONITOR_DEFAULTTONEAREST = 0x00000002
    }
}
